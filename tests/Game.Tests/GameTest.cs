// Base of the tests: a fresh stand-in engine and fresh game statics for every test; a restart keeps only the saved prefs.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	protected GameTest()
	{
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Host.Reset(true);
		ResetGameStatics();
	}

	// quits and starts again: the engine and the game's statics go, the PlayerPrefs file stays
	protected static void Restart()
	{
		Host.Reset(false);
		ResetGameStatics();
	}

	// the static state of the game's own classes (singletons, caches, static events) as at process start:
	// taken once after their static initialisers ran; a collection that started empty starts empty again
	static readonly List<KeyValuePair<FieldInfo, object>> _initialStatics = InitialStatics();

	static List<KeyValuePair<FieldInfo, object>> InitialStatics()
	{
		Assembly game = typeof(SceneLoader).Assembly;
		var types = new HashSet<Type>();
		foreach (Type t in game.GetTypes())
			for (Type b = t; b != null && b.Assembly == game; b = b.BaseType)
				if (!b.ContainsGenericParameters)
					types.Add(b);
		var list = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type t in types)
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					list.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		}
		return list;
	}

	static void ResetGameStatics()
	{
		foreach (KeyValuePair<FieldInfo, object> s in _initialStatics)
			s.Key.SetValue(null, s.Value is ICollection c && c.Count == 0 ? Activator.CreateInstance(c.GetType()) : s.Value);
	}

	// the game as its user starts it: the host's scenes and prefabs, then SceneLoader
	protected static void Boot()
	{
		Scenes.RegisterAll();
		Application.LoadLevel(Scenes.First);
	}

	// a player who has finished 1-1 before: the game starts at the menu
	protected static void BootToMenu(bool online = false)
	{
		PlayerProfile.CompleteLevel(0, 0, 1, 20f);
		Restart();
		if (online)
			Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Boot();
		Until(() => Application.loadedLevelName == "MenuScene" && Popup<MainMenuPopup>() != null, "menu with its popup");
	}

	// level 1-1 loaded as the world map loads it, ready for touches
	protected static void StartLevel(bool online = false)
	{
		BootToMenu(online);
		PlayerProfile.instance.SetCurrentLevel(0, 0);
		SceneLoader.LoadScene(SceneType.LEVEL);
		Until(() => !LevelDummyHolder.isNull && InputManager.instance.isEnabled, "level 1-1 takes touches", 15f);
	}

	// wakes the player and turns its beam onto the mirror, whose reflection lights the star and the bud
	protected static BudObject LightTheBud()
	{
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		Play.StepSeconds(1f);
		Play.Drag(Scenes.PlayerPos, Scenes.MirrorAim, 12);
		BudObject bud = Object.FindObjectOfType<BudObject>();
		Until(() => bud.objectState == LevelObjectState.ACTIVATED, "the reflection lights the bud");
		return bud;
	}

	protected static WinPopup FinishLevel()
	{
		LightTheBud();
		Play.StepSeconds(0.5f);
		Play.Tap(Scenes.BudPos + Vector3.up * 30f);
		Until(() => Popup<WinPopup>() != null, "win popup", 15f);
		return Popup<WinPopup>();
	}

	protected static void Until(Func<bool> done, string what, float seconds = 10f)
	{
		if (!Play.StepUntil(done, seconds))
			Assert.Fail(what + " (scene " + Application.loadedLevelName + ")" + (Host.Errors.Count > 0 ? "; first error: " + Host.Errors[0] : ""));
	}

	protected static T Popup<T>() where T : PopupBase
	{
		return PopupManager.instance.currentPopup as T;
	}
}
