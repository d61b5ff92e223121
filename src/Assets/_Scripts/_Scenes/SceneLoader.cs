/*
 * Starts the game's services and switches its scenes. Start sets up the managers, then loads the
 * opening on first launch and the menu otherwise. The object is kept across loads and passes app
 * pause and quit on to the managers. The static LoadScene records the old and new scene types,
 * raises both events with (new, old), then loads the scene by name.
 */
using UnityEngine;
using System;

public class SceneLoader : MonoBehaviour
{
	#region Public Members

	public static event Action<SceneType, SceneType> StartScene_Event;
	public static event Action<SceneType, SceneType> StartScene2_Event;

	public static SceneType prevSceneType { get; private set; }

	#endregion

	#region Private Members

	/// <summary>
	/// LoadScene indexes this by (int)SceneType, so each scene type's value must equal its name's
	/// position here, and any value outside 0 to 3 throws.
	/// </summary>
	private static readonly string[] _sceneNames = { "SceneLoader", "CSOpening", "MenuScene", "GameScene" };

	private static SceneType _curSceneType = SceneType.NONE;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// Resetting to NONE makes the first LoadScene report NONE as the previous scene.
		_curSceneType = SceneType.NONE;
	}

	void Start()
	{
		AnalyticsManager.SetUp();
		NotificationManager.SetUp();
		PurchaseManager.SetUp();
		PlayhavenWrapper.instance.Load();
		SocialManager.instance.Load();
		ResourcesManager.instance.Load();
		AchManager.instance.Load();
		ScoreManager.instance.Load();

		LoadScene(PlayerProfile.isFirstLaunch ? SceneType.OPENING : SceneType.MENU);
	}

	void OnLevelWasLoaded(int level)
	{
		AnalyticsManager.OnLevelLoaded(level);
	}

	void OnApplicationPause(bool pause)
	{
		AnalyticsManager.OnPause(pause);
		NotificationManager.OnPause(pause);
		PlayhavenWrapper.OnPause(pause);
		FireflyManager.OnPause(pause);
		AchManager.OnPause(pause);
		ScoreManager.OnPause(pause);
	}

	void OnApplicationQuit()
	{
		AnalyticsManager.Terminate();
		PurchaseManager.Terminate();
		FireflyManager.Terminate();
		ScoreManager.Terminate();
	}

	#endregion

	#region Public Methods

	public static void LoadScene(SceneType scene)
	{
		prevSceneType = _curSceneType;
		_curSceneType = scene;

		if (StartScene_Event != null)
			StartScene_Event(scene, prevSceneType);

		if (StartScene2_Event != null)
			StartScene2_Event(scene, prevSceneType);

		Application.LoadLevel(_sceneNames[(int)scene]);
	}

	#endregion
}
