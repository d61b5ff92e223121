// Starts the game from SceneLoader on the stand-in engine and plays level 1-1 like a player, saying what happens.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Main drives the run through Play, and Watch runs after every step via Play.OnFrame. The static
/// fields hold what Watch last saw, so only changes get printed.
/// </summary>
public static class Program
{
	static string _scene;
	static PopupBase _popup;
	/// <summary>
	/// The last seen state of each level object; it is filled on a level's first watched frame and
	/// cleared on each scene change.
	/// </summary>
	static readonly Dictionary<LevelObject, LevelObjectState> _states = new Dictionary<LevelObject, LevelObjectState>();
	static int _stars;
	static bool _awake;

	public static int Main(string[] args)
	{
		// Resources and save data are both looked up under the program's own directory.
		Host.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Host.PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "SaveData");
		if (Array.IndexOf(args, "--reset") >= 0)
		{
			// With --reset, all saved preferences are wiped before any scene loads, so the game
			// starts with no saved progress.
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
		Scenes.RegisterAll();
		// The hook is set before the first load, so every later step is watched.
		Play.OnFrame = Watch;
		Application.LoadLevel(Scenes.First);
		// Loading does not step the game, so Watch is called once by hand to record the first
		// scene.
		Watch();
		// The run waits up to 5 s for either the opening or the menu, and the branch below is
		// chosen by which of them loaded.
		Play.StepUntil(() => _scene == "CSOpening" || _scene == "MenuScene", 5f);

		if (_scene == "MenuScene")
		{
			PrintProgress("saved progress");
			Play.StepSeconds(1.5f);
			PrintMap();
			EnterLevelFromMenu();
		}
		else
		{
			Play.StepSeconds(1f);
			Play.TapButton("OnPlay");
			Say("the opening cutscene plays");
		}

		// The level is ready once a LevelDummyHolder exists and input is enabled, with a limit of
		// 15 s.
		if (!Play.StepUntil(() => !LevelDummyHolder.isNull && InputManager.instance.isEnabled, 15f))
			return Fail("level 1-1 does not take touches");
		Play.StepSeconds(1f);

		Say("tap the sleeping player, then turn its beam onto the mirror");
		if (!Play.LightLevel_1_1())
			return Fail("the reflection does not reach the bud");

		Say("tap the bud");
		Play.Tap(Scenes.BudPos + Vector3.up * 30f);
		if (!Play.StepUntil(() => _popup is WinPopup, 15f))
			return Fail("no win popup");
		WinPopup win = (WinPopup)_popup;
		// Waits up to 20 s until the popup's first row shows GameManager's total text.
		Play.StepUntil(() => win.firstRowTotal.text == GameManager.instance.totalTxt, 20f);
		Play.StepSeconds(1.5f);
		Say("level stars " + StarsManager.StarsCount + ", time " + GameManager.instance.playTime.GetTimeStringFromSeconds()
			+ ", win popup counted: " + win.firstRowTotal.text + " " + win.secondRow.text);

		Play.TapButton("OnMenu");
		if (!Play.StepUntil(() => _scene == "MenuScene", 10f))
			return Fail("no way back to the menu");
		Play.StepSeconds(2f);
		PrintProgress("saved");
		PrintMap();
		Host.SendToAll("OnApplicationQuit");
		// The exit code is 0 only when the host recorded no errors; otherwise Fail returns 1.
		return Host.Errors.Count == 0 ? 0 : Fail(Host.Errors.Count + " errors");
	}

	// Play zooms into the current world; the map's back and previous buttons lead to world 1, whose level 1-1 is tapped
	static void EnterLevelFromMenu()
	{
		// After each tap, the run waits up to 5 s for the camera to stop changing view.
		Func<bool> still = () => !CameraController.instance.isViewChanging;
		Play.TapButton("OnPlay");
		Play.StepUntil(still, 5f);
		// The loop repeats until the world index reaches 0; in world view it taps OnPrev, and
		// otherwise it taps OnBack.
		while (MainMenuManager.instance.currentWorldNum > 0)
		{
			Play.TapButton(CameraController.instance.isWorldView ? "OnPrev" : "OnBack");
			Play.StepUntil(still, 5f);
		}
		// If the camera still shows the world view, leaving it and pressing Play zooms into the
		// map of world 1.
		if (CameraController.instance.isWorldView)
		{
			Play.TapButton("OnBack");
			Play.TapButton("OnPlay");
			Play.StepUntil(still, 5f);
		}
		Say("tap level 1-1 on the map of world 1");
		// Index [0][0] is world 1, level 1.
		Play.Tap(MainMenuManager.instance[0][0].gameObject);
	}

	static void PrintMap()
	{
		var line = "world map 1:";
		for (int i = 0; i < 4; i++)
			line += " 1-" + (i + 1) + " " + MainMenuManager.instance[0][i].levelState + " " + new string('*', MainMenuManager.instance[0][i].GetStarsCount()) + ";";
		Say(line);
	}

	static void Say(string text)
	{
		// Each line is stamped with the game time to one decimal, e.g. "[12.3s] ".
		Console.WriteLine("[" + Time.time.ToString("0.0") + "s] " + text);
	}

	static int Fail(string why)
	{
		Say("FAILED: " + why);
		return 1;
	}

	static void PrintProgress(string what)
	{
		var line = what + ":";
		// Shows saved progress for the first three levels of world 0, labelled 1-1 to 1-3. The
		// time is appended only when the saved time is above 0.
		for (int i = 0; i < 3; i++)
			line += " 1-" + (i + 1) + " " + SaveManager.GetLevelCompleteness(0, i) + " (" + SaveManager.GetStarsForLevel(0, i) + " stars"
				+ (SaveManager.GetTimeForLevel(0, i) > 0f ? ", " + SaveManager.GetTimeForLevel(0, i).GetTimeStringFromSeconds() : "") + ");";
		Say(line);
	}

	// what a player would notice, frame by frame
	static void Watch()
	{
		if (_scene != Application.loadedLevelName)
		{
			_scene = Application.loadedLevelName;
			Say("scene " + _scene + " loaded");
			// Clearing the states makes the next GameScene frame take a fresh snapshot of the
			// level's objects.
			_states.Clear();
		}
		PopupBase popup = PopupManager.instance.currentPopup;
		// Only a newly shown, non-null popup is announced; a closed popup still sets _popup to
		// null.
		if (popup != _popup && popup != null)
			Say("popup " + popup.GetType().Name + " shown");
		_popup = popup;
		if (_scene != "GameScene" || LevelDummyHolder.isNull)
			return;
		// An empty table marks the level's first watched frame: the objects' states are recorded,
		// and the awake and star trackers are reset.
		if (_states.Count == 0)
		{
			Say("level " + ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1) + " added, title \"" + GameManager.instance.levelTitle.text + "\"");
			_awake = false;
			_stars = 0;
			foreach (LevelObject o in UnityEngine.Object.FindObjectsOfType<LevelObject>())
				_states[o] = o.objectState;
		}
		if (!_awake && Player.instance.notSleeping)
		{
			_awake = true;
			Say("the player wakes and shoots its beam");
		}
		// The keys are copied because values are written inside the loop, and changing the
		// dictionary while enumerating its keys would throw.
		foreach (LevelObject o in new List<LevelObject>(_states.Keys))
			if (o && o.objectState != _states[o])
			{
				_states[o] = o.objectState;
				// ACTIVATED is printed as "lit"; any other state prints its name in lower case.
				Say(o.name + " " + (o.objectState == LevelObjectState.ACTIVATED ? "lit" : o.objectState.ToString().ToLower()));
			}
		// Star changes are reported only while StarsManager.canSet holds.
		if (StarsManager.StarsCount != _stars && StarsManager.canSet)
		{
			_stars = StarsManager.StarsCount;
			Say("stars lit: " + _stars);
		}
	}
}
