/*
 * Builds the main-menu world map and restores progress from the player profile. Awake creates one
 * world item per world from the quality-specific prefab path. It links the worlds and pushes each
 * level's state and stars, picks the current world, and sets up the camera. Then it shows either
 * the menu GUI or the main-menu popup. Only the current world's collider stays enabled, and levels
 * of the other worlds are switched off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MainMenuManager : SingleScript<MainMenuManager>
{
	#region Public Members

	/// <summary>
	/// EnableMainMenuOnLoad stores the negation. When this is true, Awake skips the main-menu popup
	/// and may show MenuGUI directly.
	/// </summary>
	public static bool isMainMenuDisabled { get; private set; }

	public MainMenuWorldItem this[int index] { get { return _worldItems[index]; } }

	public int currentWorldNum { get { return _curWorldNum; } }
	public MainMenuWorldItem currentWorld { get { return _worldItems[_curWorldNum]; } }

	public MainMenuWorldItem lastWorld { get { return _worldItems[_worldItems.Length - 1]; } }
	#endregion

	#region Private Members

	private int _curWorldNum = 0;

	/// <summary>
	/// Sized by PlayerProfile.WORLDS_AMOUNT, and CreateScene reads one x position per slot from its
	/// five-entry table.
	/// </summary>
	private MainMenuWorldItem[] _worldItems = new MainMenuWorldItem[PlayerProfile.WORLDS_AMOUNT];

	#endregion
	
	#region MonoBehaviour
	void Awake()
	{
		InitialiseInstance();

		// CreateScene must run before LoadProgressFromProfile, because SetProgress configures the
		// world items instantiated here.
		CreateScene();

		LoadProgressFromProfile();

		if (isMainMenuDisabled)
		{
			// The menu GUI and analytics run only when no world-completion sequence is pending.
			if (CSCompleteWorld.worldCompleted == OpenWorld.NONE)
			{
				MenuGUI.instance.Show();
				var args = new Dictionary<string, string>();
				// The analytics value is one-based: world index 0 is logged as "1".
				args.Add("TREE_NAME: ", (MainMenuManager.instance.currentWorldNum + 1).ToString());
				AnalyticsManager.LogEventWithArgs("Go to level select menu", args);
                PlayhavenWrapper.instance.OpenPlacement("level_select_" + (PlayerProfile.currentLevel.Key + 1));
			}
		}
		else
		{
			PopupManager.instance.ShowPopup(PopupTypes.MAIN_MENU, false);

		}
		SoundManager.PlayMusic("Epic", false, true);

	}

	void Start()
	{
	
	}

	void OnDestroy()
	{
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Yields world items in index order, which lets foreach walk the worlds on this manager.
	/// </summary>
	public System.Collections.IEnumerator GetEnumerator()
	{
		for (int i = 0; i < _worldItems.Length; i++)
		{
			yield return _worldItems[i];
		}
	}

	public void LoadProgressFromProfile()
	{
		SetProgress();
		bool shouldZoom = false;

		if (CSCompleteWorld.worldCompleted == OpenWorld.NONE)
		{
			if (SceneLoader.prevSceneType == SceneType.NONE)
			{
				// On a fresh launch (no previous scene), the current level becomes the first level
				// of the last available world.
				PlayerProfile.instance.SetCurrentLevel(PlayerProfile.lastAvailWorld, 0);
			}
			else
			{
				if (!PlayerProfile.isCurrentWorldCompleted)
				{
					// Returning to an unfinished world selects the level just after the completed
					// ones. For example, 3 completed levels select index 3, and the camera then
					// zooms to it.
					PlayerProfile.instance.SetCurrentLevel(PlayerProfile.currentLevel.Key,
					                                                               PlayerProfile.completedLevelsForCurrentWorld.
					                                                               Length);
					shouldZoom = true;
				}
			}

			SetCurrentWorld(PlayerProfile.currentLevel.Key);
			SwitchWorldLevels();
		}
		else
		{
			SetCurrentWorld(PlayerProfile.currentLevel.Key);
			// During a world-completion sequence, the levels of every world, the current one
			// included, are switched off.
			SwitchWorldLevels(true);
		}

		
		if (shouldZoom)
		{
			CameraController.instance.SetUp(PlayerProfile.currentLevel.Key,
			                                              PlayerProfile.currentLevel.Value);
		}
		else
		{
			CameraController.instance.SetUp(false);
		}
	}

	public void SetCurrentWorld(int index)
	{
		// The old world's collider is turned off before the new one is turned on, so only the
		// current world is touchable. An index of the current world simply leaves its collider on.
		_worldItems[_curWorldNum].collider.enabled = false;
		
		_curWorldNum = index;
		
		_worldItems[_curWorldNum].collider.enabled = true;
	}

	public static void EnableMainMenuOnLoad(bool value)
	{
		isMainMenuDisabled = !value;
	}

	public static string GetPath()
	{
		return Platform.hardwareLevel == HardwareLevel.LOW ? "Prefabs/MenuLow/" : "Prefabs/MenuNorm/";
	}

	#endregion

	#region Private Methods

	void CreateScene()
	{
		// One x offset per world prefab, so WORLDS_AMOUNT above five would run past this table.
		var xPositions = new float[] { 0f, -761.5f, -1497.8f, -2238f, -3020 };
		string path = GetPath();

		for (int i = 0; i < _worldItems.Length; i++)
		{
			GameObject world = Instantiate(Resources.Load(path + "w_" + i), new Vector3(xPositions[i], 0, 0), Quaternion.identity) as GameObject;
			_worldItems[i] = world.GetComponent<MainMenuWorldItem>();
		}

		Instantiate(Resources.Load(path + "sky"), new Vector3(-1130f, 121f, -3547f), Quaternion.Euler(new Vector3(270, 0, 0)));
		GameObject stars = Instantiate(Resources.Load(path + "stars"), new Vector3(-375f, 1586f, -18484f), Quaternion.identity) as GameObject; 
		// The camera controller receives the stars renderer and its first child as the comets
		// object.
		CameraController.instance.skyStarsRenderer = stars.renderer as MeshRenderer;
		CameraController.instance.comets = stars.transform.GetChild(0).gameObject;
	}

	void SetProgress()
	{
		for (int i = 0; i < _worldItems.Length; i++)
		{
			//Attaching
			_worldItems[i].ConfigureWorld(i);
			// Builds a doubly linked chain: the first world has no prev and the last has no next.
			_worldItems[i].SetNext((i < _worldItems.Length - 1) ? _worldItems[i + 1] : null);
			_worldItems[i].SetPrev(i > 0 ? _worldItems[i - 1] : null);

			LevelStates[] levels = PlayerProfile.instance[i];
			for (int j = 0, jj = levels.Length; j < jj; j++)
			{
				LevelState state = levels[j].levelState;
				int stars = levels[j].gotStars;
				// ConfigureWorld ran just above, so the level items exist before their states are
				// set.
				_worldItems[i].SetLevelState(j, state, stars);
			}
		}
	}

	private void SwitchWorldLevels(bool all = false)
	{
		for (int i = 0; i < _worldItems.Length; i++)
		{
			// The current world keeps its levels interactive unless all is true.
			if (all || i != _curWorldNum)
			{
				_worldItems[i].SwitchLevelsOff();
			}
		}
	}
	#endregion

}
