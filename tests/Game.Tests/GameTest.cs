// Base of the tests: a fresh stand-in engine and fresh game statics for every test, which ends with no error;
// a restart keeps only the saved prefs.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Sdk;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// On the base class, so the error check runs after every test in every derived class.
/// </summary>
[GameTest.NoErrors]
public abstract class GameTest
{
	// every test ends with no error thrown in the game's code
	public class NoErrorsAttribute : BeforeAfterTestAttribute
	{
		public override void After(MethodInfo test)
		{
			// Runs after the test body, so an error thrown at any point in the test fails it, even
			// when the test's own asserts passed.
			Assert.Empty(Host.Errors);
		}
	}

	protected GameTest()
	{
		// One folder per test process, so two runs at the same time never share a PlayerPrefs
		// file.
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		// The constructor passes true where Restart passes false, the restart that keeps the
		// PlayerPrefs file.
		Host.Reset(true);
		// Statics are reset after the engine, so each test starts with the game's singletons and
		// caches at their process-start values.
		ResetGameStatics();
	}

	public void Dispose()
	{
	}

	// quits and starts again: the engine and the game's statics go, the PlayerPrefs file stays
	protected static void Restart()
	{
		Host.Reset(false);
		ResetGameStatics();
	}

	protected static void RestartToMenu()
	{
		Restart();
		Boot();
		Until(() => Application.loadedLevelName == "MenuScene", "menu after restart");
	}

	// the static state of the game's own classes (singletons, caches, static events) as at process start:
	// taken once after their static initialisers ran; a collection that started empty starts empty again
	static readonly List<KeyValuePair<FieldInfo, object>> _initialStatics = InitialStatics();

	/// <summary>
	/// Base types are walked as well because a closed generic base such as X&lt;Y&gt; is not
	/// returned by GetTypes. Open generic types are skipped, since their static fields cannot be
	/// read or set.
	/// </summary>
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
			// Static constructors run first, so the snapshot holds the initialisers' values and
			// not the field defaults.
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			// Const fields have no storage to reset. Readonly statics are left out, so their
			// values carry over from test to test.
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					list.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		}
		return list;
	}

	static void ResetGameStatics()
	{
		// An empty collection is replaced by a new one of the same type, which needs a
		// parameterless constructor. Any other reference, a filled collection included, is put
		// back as the same object, so changes made inside it persist.
		foreach (KeyValuePair<FieldInfo, object> s in _initialStatics)
			s.Key.SetValue(null, s.Value is ICollection c && c.Count == 0 ? Activator.CreateInstance(c.GetType()) : s.Value);
	}

	// the game as its user starts it: the host's scenes and prefabs, then SceneLoader
	protected static void Boot()
	{
		Scenes.RegisterAll();
		Application.LoadLevel(Scenes.First);
	}

	// world 1's first `count` levels finished, each with a star in 20 s
	protected static void CompleteLevels(int count)
	{
		for (int i = 0; i < count; i++)
			PlayerProfile.CompleteLevel(0, i, 1, 20f);
	}

	// a player who has finished 1-1 before: the game starts at the menu
	protected static void BootToMenu(bool online = false)
	{
		// Progress is saved before the restart so the fresh game reads it from the kept prefs and
		// boots to the menu.
		CompleteLevels(1);
		Restart();
		if (online)
			Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Boot();
		Until(() => Application.loadedLevelName == "MenuScene" && Popup<MainMenuPopup>() != null, "menu with its popup");
	}

	// level 1-`level + 1` (built as 1-1, then changed by `change` before its objects wake) loaded as the world map loads it, ready for touches
	protected static void StartLevel(int level = 0, Action<GameObject> change = null, bool online = false)
	{
		BootToMenu(online);
		// The scene is named after the level, e.g. level 2 registers "1-3".
		Host.RegisterScene("1-" + (level + 1), () =>
		{
			GameObject built = Scenes.BuildLevel_1_1();
			if (change != null)
				change(built);
		});
		PlayerProfile.instance.SetCurrentLevel(0, level);
		SceneLoader.LoadScene(SceneType.LEVEL);
		// Loading a level can take longer than the default 10 s.
		Until(() => !LevelDummyHolder.isNull && InputManager.instance.isEnabled, "level takes touches", 15f);
	}

	// lights level 1-1's bud and star, then taps the bud
	protected static WinPopup FinishLevel()
	{
		Assert.True(Play.LightLevel_1_1(), "the reflection lights the bud and the star");
		Play.Tap(Scenes.BudPos + Vector3.up * 30f);
		Until(() => Popup<WinPopup>() != null, "win popup", 15f);
		return Popup<WinPopup>();
	}

	protected static void Back()
	{
		Host.PressKey(KeyCode.Escape);
		Play.Step();
	}

	protected static void Until(Func<bool> done, string what, float seconds = 10f)
	{
		// The failure message names the current scene and the first recorded error.
		if (!Play.StepUntil(done, seconds))
			Assert.Fail(what + " (scene " + Application.loadedLevelName + ")" + (Host.Errors.Count > 0 ? "; first error: " + Host.Errors[0] : ""));
	}

	protected static bool Playing(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
	}

	protected static T Popup<T>() where T : PopupBase
	{
		// Null when no popup is open or the open popup is of another type.
		return PopupManager.instance.currentPopup as T;
	}
}
