/*
 * Controls the main-menu navigation buttons. Show activates back, and next or prev only in world
 * view when a further world exists. Hide turns every button and gamepad hint off. Back leaves
 * world view for the main-menu popup, or otherwise zooms the camera out.
 */
using UnityEngine;

public class MenuGUI : SingleScript<MenuGUI>
{
	public GameObject backButton;
	public GameObject nextButton;
	public GameObject prevButton;

	public GameObject gamepadHintLevels;

	public GameObject gamepadHintWorlds;

	private bool _isShowing;

	public bool isShowing { get { return _isShowing; } }
	#region Unity
	void Awake()
	{
		base.InitialiseInstance();
	}

	void Start()
	{

	}

	#endregion

	#region Private Methods

	void OnBack()
	{
		// In world view, back returns to the main-menu popup. When zoomed into a world, it zooms
		// out instead.
		if (CameraController.instance.isWorldView)
		{
		    Hide();
			PopupManager.instance.ShowPopup(PopupTypes.MAIN_MENU);
		
		}
		else
		{
			CameraController.instance.OutZoom();
		}
	}

	void OnNext()
	{
		CameraController.instance.MoveToNext();
	}

	void OnPrev()
	{
		CameraController.instance.MoveToPrev();
	}
	#endregion

	#region Public Methods

	public void Hide()
	{
		_isShowing = false;
		backButton.SetActive(false);
		nextButton.SetActive(false);
		prevButton.SetActive(false);
		gamepadHintLevels.SetActive(false);
		gamepadHintWorlds.SetActive(false);
	}

	/// <summary>
	/// Show only activates buttons and never deactivates next or prev, so those stay as they were
	/// until Hide runs.
	/// </summary>
	public void Show()
	{
		_isShowing = true;
		backButton.SetActive(true);

		// next appears when the current world index is below the last world's number, for example
		// world 2 of 0..4.
		if (MainMenuManager.instance.currentWorldNum < MainMenuManager.instance.lastWorld.number &&
		    CameraController.instance.isWorldView)
		{
			nextButton.SetActive(true);
		}

		if (MainMenuManager.instance.currentWorldNum > 0 && CameraController.instance.isWorldView)
		{
			prevButton.SetActive(true);
		}
	}

	#endregion

}
