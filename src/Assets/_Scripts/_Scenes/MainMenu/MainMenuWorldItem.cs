/*
 * One world island on the main-menu map. ConfigureWorld stores the world number and collects level
 * anchor transforms from the model's "Levels" child. It then instantiates 25 level items on them,
 * adding a fly pickup to each open, unharvested level. It also toggles the sun and the light or
 * dark quality preset. SetLevelState forwards each level's state and stars and records the last
 * opened level. The switch methods toggle level colliders and info.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuWorldItem : CustomBehaviour
{
	#region Public Members

	public Transform modelTransfom;
	public GameObject mainSun;
	public QualityHelper qHelper;
	public GameObject disObject;
	public MeshRenderer[] fadeRenderrer;
	public int number { get; private set; }

	/// <summary>
	/// Pointer to the next world item
	/// </summary>
	public MainMenuWorldItem next { get; private set; }

	/// <summary>
	/// Pointer to the previous world item
	/// </summary>
	public MainMenuWorldItem prev { get; private set; }

	/// <summary>
	/// Index of latest opened level
	/// </summary>
	public int openedLevel { get; private set; }

	/// <summary>
	/// Bounding approximation for fast camera focusing on current world item
	/// </summary>
	public CameraBounds bounds { get; private set; }
	
	public MainMenuLevelItem this[int index] { get { return _levelItems[index]; } }
	public MainMenuLevelItem[] levelItems { get { return _levelItems; } }
	
	/// <summary>
	/// World zoom position.
	/// </summary>
	public Vector3 remoteness { get { return new Vector3(transform.position.x, 0f, 1133f); } }

	/// <summary>
	/// World move position.
	/// </summary>
	public Vector3 proximity { get { return new Vector3(transform.position.x, 0f, 550f); } }

	#endregion

	#region Private Members

	/// <summary>
	/// CreateLevels indexes _levelItemsRoots up to this count, so the "Levels" child needs at least
	/// 25 children.
	/// </summary>
	private const int MAX_LEVEL_COUNT = 25;
	private MainMenuLevelItem[] _levelItems;
	private List<Transform> _levelItemsRoots = new List<Transform>();

	#endregion

	#region MonoBehaviour
	void Awake()
	{
		// Bounds are centred on the world's x, 237 units to each side. For a world at x = -761.5,
		// left is -524.5 and right is -998.5.
		bounds = new CameraBounds
			{
				left = transform.position.x + 237f,
				right = transform.position.x - 237f,
				top = 170f,
				bottom = -150f
			};
	}
	#endregion

	#region Public Methods

	public void SetNext(MainMenuWorldItem nextWorld)
	{
		next = nextWorld;
	}

	public void SetPrev(MainMenuWorldItem prevWorld)
	{
		prev = prevWorld;
	}
	#endregion

	#region Private Methods

	void ParseWorld()
	{
		Transform levels = modelTransfom.FindChild("Levels");
		// The child order under "Levels" decides which anchor belongs to which level index.
		foreach (Transform child in levels)
		{
			_levelItemsRoots.Add(child);
		}
	}
	void CreateLevels()
	{
		_levelItems = new MainMenuLevelItem[MAX_LEVEL_COUNT];
		string path = MainMenuManager.GetPath();
		for (int i = 0; i < MAX_LEVEL_COUNT; i++)
		{
			string levelItemName = "LevelItem_" + (i + 1);
			Vector3 pos = _levelItemsRoots[i].position;
			GameObject levelItem = Instantiate(Resources.Load(path + "level"), pos, Quaternion.identity) as GameObject;
			_levelItems[i] = levelItem.GetComponent<MainMenuLevelItem>();
			_levelItems[i].name = levelItemName;
			_levelItems[i].transform.parent = _levelItemsRoots[i];
			// The fly is parented to the level item, so it moves and is destroyed with that item.
			if (PlayerProfile.instance[number][i].levelState != LevelState.CLOSED &&
			    !PlayerProfile.instance[number][i].flyHarvested)
			{
				var t = (Instantiate(Resources.Load("Prefabs/Fly"), pos, Quaternion.identity) as GameObject).transform;
				t.parent = _levelItems[i].transform;
			}
		}
	}

	public void ConfigureWorld(int wNumber)
	{
		// number must be set before CreateLevels, which reads the profile entries for this world.
		number = wNumber;
		ParseWorld();
		CreateLevels();
		
		// The sun is shown only for a full world when no world-completion sequence is running.
		mainSun.SetActive(PlayerProfile.IsWorldFull(wNumber) && CSCompleteWorld.worldCompleted == OpenWorld.NONE);
		
		if (PlayerProfile.IsWorldFull(wNumber))
		{
			// Full worlds hide the Dark preset, and other worlds hide Light, leaving the matching
			// one active.
			qHelper.enabledPreset.Find("Dark").gameObject.SetActive(false);
		}
		else
		{
			qHelper.enabledPreset.Find("Light").gameObject.SetActive(false);
		}
	}

	public void SetLevelState(int levelNum, LevelState state, int starsCount)
	{
		if (_levelItems[levelNum] != null)
		{
			_levelItems[levelNum].SetLevelState(state, number, levelNum);
			_levelItems[levelNum].SetStarsCount(starsCount);

			if (state != LevelState.CLOSED)
			{
				if (state == LevelState.OPENED)
				{
					// SetProgress walks levels in ascending order, so the highest-numbered OPENED
					// level wins.
					openedLevel = levelNum;
				}

				// Open or completed levels get a one-based label, for example index 0 shows "1".
				_levelItems[levelNum].SetLevelNameGUI((levelNum + 1).ToString());
			}
			else
			{
				_levelItems[levelNum].levelInfo.SetActive(false);
			}
		}
	}

	public void SwitchLevelsOn()
	{
		for (int i = 0; i < MAX_LEVEL_COUNT; i++)
		{
			// Closed levels stay without collider and info.
			if (PlayerProfile.instance[number][i].levelState != LevelState.CLOSED)
			{
				_levelItems[i].collider.enabled = true;
				_levelItems[i].levelInfo.SetActive(true);
			}
		}
	}

	public void SwitchLevelsOff()
	{
		for (int i = 0; i < MAX_LEVEL_COUNT; i++)
		{
			_levelItems[i].collider.enabled = false;
			_levelItems[i].levelInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Fade renderer materials
	/// </summary>
	/// <param name="value">0 - full transparency, 1 - full visible</param>
	public void SetStuffFade(float value)
	{
		for (int i = 0; i < fadeRenderrer.Length; i++)
		{
			// sharedMaterial changes the material asset used by every renderer sharing it, not
			// only this world.
			fadeRenderrer[i].sharedMaterial.SetFloat("_Val", value);
		}
	}
	#endregion
}
