/*
 * A level button on the main-menu world map. SetLevelState shows the model for its state and
 * remembers world and level ids. SetStarsCount adds or removes star objects under sibling star
 * roots. A touch that begins on the item and ends without movement selects the level. Selecting
 * stores the level in the profile, hides the menu, locks input and fades out toward the LEVEL
 * scene. If the world is not available, the unlock popup is shown instead.
 */
using UnityEngine;

public class MainMenuLevelItem : InputListener
{
	private const int MAX_STAR_COUNT = 3;
	public static GameObject selector;
	#region Public Members

	public GameObject starItemPrefab;
	public TextMesh textMesh;
	public GameObject levelInfo;
	public GameObject[] stateModels;
	public Animation anim;

	public LevelState levelState { get { return _levelState; } }

	#endregion

	#region Private Members

	private LevelState _levelState;
	private int _worldId;
	private int _levelId;
	private bool _isTouched;
	private int _stars;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		// Touch end is a global event, so the handler depends on _isTouched, set by onTouchBegan,
		// to know the touch began on this item.
		InputManager.instance.TouchEnded_Event += TouchEndedHandler;
	}

	#endregion

	#region Public Methods

	public void SetLevelNameGUI(string name)
	{
		textMesh.text = name;
	}

	public void SetLevelState(LevelState state, int world, int level)
	{
		_levelState = state;
		
		_worldId = world; _levelId = level;
		
		// The state's enum value indexes stateModels, so the array order must match the LevelState
		// values. Only the chosen model is activated here.
		stateModels[(int) state].SetActive(true);
		if (state == LevelState.OPENED)
		{
			anim.Play();
		}
	}

	public void SetStarsCount(int count)
	{
		// Counts outside 0..3 are ignored, and so is a count equal to the stored one. _stars
		// starts at 0, so a first call with 0 changes nothing.
		if (count >= 0 && count <= MAX_STAR_COUNT)
		{
			if (count != _stars)
			{
				_stars = count;
				Transform levelRoot = transform.parent;
				
				for (int i = 0; i < MAX_STAR_COUNT; i++)
				{
					// Star roots are siblings named after the level root. For a parent named
					// "Level_3", the names are "Level_3_S01" to "Level_3_S03".
					string name = levelRoot.name + "_S" + (i + 1).ToString("00");
					Transform root = levelRoot.FindChild(name);
					
					if (root != null)
					{
						// Each root holds at most one star. A star is added for indices below
						// count when the root is empty, and the first child is destroyed for
						// indices at or above count.
						if (i < count && root.childCount == 0)
						{
							GameObject go = Instantiate(starItemPrefab,root.position,root.localRotation)as GameObject;
							go.name = root.name + "_StarItem";
							go.transform.parent = root;
						}
						else 
						if (i >= count && root.childCount != 0)
						{
							Transform child = root.GetChild(0);
							Destroy(child.gameObject);
						}
					}
					else
					{
						Debug.LogError("Can't fing star root");
					}
				}
			}
		}
	}

	public int GetStarsCount()
	{
		return _stars;
	}

	#endregion

	#region InputListener

	protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true)
	{
		_isTouched = isReallyTouched;
	}

	#endregion

	#region Protected Methods

	private void TouchEndedHandler(iPhoneTouch t)
	{
		// A press needs all three: the touch began here, the camera allows loading, and the finger
		// did not move, so drags do not select levels.
		if (_isTouched &&
		    !CameraController.instance.loadingForbidden &&
		    !InputManager.instance.hasMoved)
		{
			OnLevelItemPressed();
		}
		// Cleared on every touch end, so the next press must begin on this item again.
		_isTouched = false;
	}

	private void ShooseLevelstuff()
	{
		MenuGUI.instance.Hide();
		InputManager.instance.SetEnable(false);
		CameraController.instance.UnloadWithFade(SceneType.LEVEL);
		SoundManager.PlaySound(this, "LevelSel");
		SoundManager.StopMusic("Epic", true);
	}

	void OnLevelItemPressed()
	{
		if (PlayerProfile.IsWorldAvailable(_worldId))
		{
			// In an available world, closed levels ignore presses.
			if (_levelState != LevelState.CLOSED)
			{
				PlayerProfile.instance.SetCurrentLevel(_worldId, _levelId);
				ShooseLevelstuff();
			}
		}
		else
		{
			PopupManager.instance.ShowPopup(PopupTypes.UNLOCK);
		}
	}

	#endregion
}
