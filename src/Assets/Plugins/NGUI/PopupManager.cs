/*
 * Keeps a stack of open popups, with the newest at index 0. ShowPopup loads a popup prefab from
 * Resources by its enum name and places each new one 40 units higher than the last. It disables
 * the popups underneath it. HidePopup re-enables and refreshes the new top popup.
 * PopupFirstShownEvent fires true when the first popup opens and false when the last one closes.
 * Every scene start closes all popups.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : NonScriptableSingleton<PopupManager>
{
	public static System.Action<bool> PopupFirstShownEvent;
	public static GolButton selectedButton;
	#region Public Members
	
	public PopupManager()
	{
		// Subscribing here means every scene start calls CloseAll, so no popup survives a scene
		// change.
		SceneLoader.StartScene_Event += SceneLoadHandler;
	}

	public bool isPopup { get { return _activePopups.Count > 0; } }

	/// <summary>
	/// Current top level popup (for input)
	/// </summary>
	public PopupBase currentPopup
	{
		get
		{
			if (isPopup)
			{
				// ShowPopup inserts at the front, so index 0 is always the most recently shown
				// popup still open.
				return _activePopups[0];
			}
			return null;
		}
	}

	public bool isFaiding
	{
		get { return _isFaiding; }
		set { _isFaiding = value; }
	}
	#endregion

	#region Private Members

	private bool _isFaiding;
	private List<PopupBase> _activePopups = new List<PopupBase>();
	private Vector3 _popupPos = new Vector3(0f, 400f, 0f);
	private float _stepHeight = 40f;
	#endregion

	#region Public Methods

	public PopupBase ShowPopup(PopupTypes popupType, bool withFade = true)
	{
		//Calculate sublayering position
		Vector3 pos = _popupPos;
		// Stacked popups rise by _stepHeight. For example, with two popups already open the new
		// one sits at y = 400 + 2 * 40 = 480.
		pos.y += _activePopups.Count * _stepHeight;
		GameObject popupGO = Instantiate(Resources.Load("Prefabs/Popups/" + popupType), pos, Quaternion.identity) as GameObject;
		PopupBase newPopup = popupGO.GetComponent<PopupBase>();
		newPopup.Open(withFade);
		// Open runs before the insert, and the count check below already includes the new popup.
		// So a count of 1 means it is the first popup.
		_activePopups.Insert(0, newPopup);

		if (_activePopups.Count > 1)
		{
			//New popup from actually popup - disable others
			for (int i = 1; i < _activePopups.Count; i++)
			{
				_activePopups[i].DisableStuff();
			}
		}
		else
		{
			//Popup shown first time
			if (PopupFirstShownEvent != null)
				PopupFirstShownEvent(true);
		}

		return newPopup;
	}

	public PopupBase ShowPopup(PopupTypes popupType, Dictionary<string, string> args, bool withFade = true)
	{
		PopupBase popup = ShowPopup(popupType, withFade);
		// Arguments are applied after Open, once the popup is on the stack.
		popup.ParseArgs(args);
		return popup;
	}

	public PopupBase ShowPopup(PopupTypes popupType, object[] args, bool withFade = true)
	{
		PopupBase popup = ShowPopup(popupType, withFade);
		popup.ParseArgs(args);
		return popup;
	}


	public PopupBase ShowFailPopup(FailPopupTypes popupType, bool withFade = true)
	{
		// The FAIL prefab's PopupBase must be a FailPopup for SetUp to be reached.
		PopupBase popup = ShowPopup(PopupTypes.FAIL, withFade);
		(popup as FailPopup).SetUp(popupType);
		return popup;
	}

	public void HidePopup(PopupBase popup, bool withFade = true)
	{
		// Removing before the count check means the count already excludes this popup, so the
		// popup exposed underneath becomes index 0.
		_activePopups.Remove(popup);
		popup.Close(withFade);

		if (_activePopups.Count > 0)
		{
			//We have actual active popup
			_activePopups[0].EnableStuff();
			_activePopups[0].RefreshGUI();
		}
		else
		{
			//All popups closed
			if (PopupFirstShownEvent != null)
				PopupFirstShownEvent(false);
		}
	}

	public void HideCurrentPopup(bool withFade = true)
	{
		if (isPopup)
		{
			HidePopup(_activePopups[0], withFade);
		}
	}


	public void CloseAll()
	{
		// Closes popups top-down without fade. The false event fires once, when the list becomes
		// empty.
		while (_activePopups.Count > 0)
		{
			PopupBase popup = _activePopups[0];
			_activePopups.RemoveAt(0);
			popup.Close(false);

			if (_activePopups.Count == 0 && PopupFirstShownEvent != null)
				PopupFirstShownEvent(false);
		}
	}

	void SceneLoadHandler(SceneType cur, SceneType prev)
	{
		CloseAll();
	}

	#endregion
}
