/*
 * Runs a level session. Awake caches localised texts and profile state, and Start loads the level
 * scene additively, then fades in and logs the start. Timing stays paused until StartCount;
 * OnPause and OnResume shift the start times by the paused span, so play time and reminder
 * intervals leave out pauses. UnloadWithFade disables input, fades to black and then loads the
 * next scene.
 */
using UnityEngine;

using System.Collections;
using System;

public class GameManager : SingleScript<GameManager> 
{
	public MeshRenderer fadeRenderer;
	public TextMesh levelTitle;

	public event Action LevelComplete_Event;

	/// <summary>
	/// Alpha change per second, so a full fade takes about one second.
	/// </summary>
	readonly float FADE_SPEED = 1f;
	readonly float REMIND_BY_CONTROLS_TIME = 15f;		//how often to show control hints
	readonly float REMIND_FORCE_TIME = 100f;

	public bool isPaused 
	{
		get { return _isPaused; }
	}
	
	public bool isUnloading 
	{
		get;
		private set;
	}

	public string starsTxt 
	{
		get;
		private set;
	}

	public string timeTxt 
	{
		get;
		private set;
	}

	public string totalTxt 
	{
		get;
		private set;
	}

	public string recordTxt 
	{
		get;
		private set;
	}

	public bool wasComleted 
	{
		get;
		private set;
	}

	public bool wasEnough 
	{
		get;
		private set;
	}

	public LevelState cachedLevelState 
	{
		get;
		private set;
	}

	public bool isFinished 
	{
		get;
		private set;
	}
	
	public float playTime 
	{
		// Meaningful only after OnComplete sets _endTime.
		get { return _endTime - _startTime; }
	}

	int _launchAmount;

	float _startTime;
	float _startPauseTime;
	float _endTime;

	float _remindControlsStart;
	float _remindControlsPause;
	
	float _remindForceStart;
	float _remindForcePause;

	/// <summary>
	/// Starts paused, so there are no reminders and no timing before StartCount.
	/// </summary>
	bool _isPaused = true;

	void Awake()
	{
		InitialiseInstance();

		levelTitle.text = LocaleManager.GetText("LevelName") + ' ' + (PlayerProfile.currentLevel.Value + 1);
	
		starsTxt = LocaleManager.GetText("Stars");
		timeTxt = LocaleManager.GetText("Time");
		totalTxt = LocaleManager.GetText("Total");
		recordTxt = LocaleManager.GetText("Record");
	
		// Taken when the level loads, before play starts in this scene.
		wasComleted = PlayerProfile.isCurrentWorldCompleted;
		wasEnough = PlayerProfile.starsEnoughForCurrentWorld;
		cachedLevelState = PlayerProfile.currentLevelStatus.levelState;
	}

	void Start() 
	{
		StartCoroutine(LoadLevel());
	}

	void Update()
	{
		if (!_isPaused)
		{
			if (Time.time - _remindControlsStart >= REMIND_BY_CONTROLS_TIME)
			{
				GameGUI.instance.ShowReminder();
				
				_remindControlsStart = Time.time;
				_remindForceStart = Time.time;
			}
			
			// Fires only if ResetRemindTimer keeps postponing the controls reminder for 100
			// seconds; showing either reminder restarts both timers.
			if (Time.time - _remindForceStart >= REMIND_FORCE_TIME)
			{
				GameGUI.instance.ShowReminder();

				_remindForceStart = Time.time;
				_remindControlsStart = Time.time;
			}
		}
	}

	public void OnPause()
	{
		_startPauseTime = Time.time;

		_remindControlsPause = Time.time;
		_remindForcePause = Time.time;

		// Cancels the pending title hide scheduled by FadeUp, so the title stays shown while
		// paused.
		CancelInvoke("HideTitle");
		ShowTitle();

		_isPaused = true;
	}

	public void OnResume()
	{
		// Paused at t=20 and resumed at t=25, a start of 10 becomes 15, so the 5 paused seconds
		// are excluded.
		_startTime += Time.time - _startPauseTime;

		_remindControlsStart += Time.time - _remindControlsPause;
		_remindForceStart += Time.time - _remindForcePause;

		HideTitle();
		_isPaused = false;
	}

	public void ResetRemindTimer()
	{
		_remindControlsStart = Time.time;
	}

	public void OnComplete()
	{
		isFinished = true;

		_endTime = Time.time;

		string levelName = ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1);

		AnalyticsManager.EndLevelStart(_launchAmount);
		AnalyticsManager.LogLevelFinish(levelName, StarsManager.StarsCount); 

		if (LevelComplete_Event != null)
			LevelComplete_Event();
	}

	public void OnFinish()
	{
		string levelName = ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1);

		AnalyticsManager.EndLevelStart(_launchAmount);
		AnalyticsManager.LogLevelFinish(levelName, -1); 
	}

	public void UnloadWithFade(SceneType scene)
	{
		InputManager.instance.SetEnable(false);

		StartCoroutine(FadeDown(scene));
	}

	public void StartCount()
	{
		_startTime = Time.time;

		_remindControlsStart = Time.time;
		_remindForceStart = Time.time;

		_isPaused = false;
	}

	void ShowTitle()
	{
		levelTitle.gameObject.SetActive(true);
	}

	void HideTitle()
	{
		levelTitle.gameObject.SetActive(false);
	}

	void LateConfigure()
	{
		SoundManager.PlaySound(this, "LevelStart");

		// The launch count is incremented and saved before it is logged; OnComplete and OnFinish
		// report the same count.
		_launchAmount = SaveManager.GetLevelLaunchAmount(PlayerProfile.currentLevel) + 1;
		SaveManager.SaveLevelLaunchAmount(PlayerProfile.currentLevel, _launchAmount);

		string levelName = ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1);
		AnalyticsManager.LogLevelStart(levelName, _launchAmount); 
	}

	IEnumerator LoadLevel() 
	{
		int worldIndex = PlayerProfile.currentLevel.Key + 1;
		int levelIndex = PlayerProfile.currentLevel.Value + 1;

		// The scene name is built from 1-based world and level numbers.
		AsyncOperation levelLoadOp = Application.LoadLevelAdditiveAsync(ValuesConverter.LevelName(worldIndex, levelIndex));
		
		while(levelLoadOp.progress < 1f) yield return null;

		// Waits one more frame after loading before fading in and configuring.
		yield return null;
		StartCoroutine(FadeUp());
		LateConfigure();
	}

	IEnumerator FadeUp()
	{
		yield return new WaitForEndOfFrame();

		float alfa = 1f;

		while(true)
		{
			if (alfa > 0)
			{
				fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alfa));
				yield return null;
			}
			else
			{
				fadeRenderer.gameObject.SetActive(false);

				{
					// Input stays disabled only on the level with key 0 and value 6, and only
					// while profile entry [0][6] is not completed.
					if (PlayerProfile.currentLevel.Value != 6 || PlayerProfile.currentLevel.Key != 0 || PlayerProfile.instance[0][6].levelState == LevelState.COMPLETED)
						InputManager.instance.SetEnable(true);
				}
			
				// The title hides 1.5 seconds after the fade ends; OnPause cancels this.
				Invoke("HideTitle", 1.5f);
				yield break;
			}

			// At 60 frames per second, alpha drops by about 0.017 each frame.
			alfa -= (Time.deltaTime * FADE_SPEED);
		}
	}

	IEnumerator FadeDown(SceneType scene)
	{
		isUnloading = true;

		fadeRenderer.gameObject.SetActive(true);
		
		float alfa = 0f;

		while(true)
		{
			if (alfa < 1f)
			{
				fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alfa));
				yield return null;
			}
			else
			{
				SceneLoader.LoadScene(scene);
				yield break;
			}

			alfa += (Time.deltaTime * FADE_SPEED);
		}		
	}
}
