// Input (J5): a tap against a drag or a long press, GUI buttons acting on the same button, the back key per scene,
// rotation within limits.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class InputTests : GameTest
{
	static Vector2 GuiPoint(string method)
	{
		// The screen point of the centre of the named button's collider, projected through
		// InputManager's guiCam.
		return Play.ScreenPoint(Play.FindButton(method).GetComponent<Collider>().bounds.center, InputManager.instance.guiCam);
	}

	static void ZoomIn()
	{
		// Waits a second before tapping OnPlay, then waits until the camera has stopped changing
		// and has left the world view.
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnPlay"));
		Until(() => !CameraController.instance.isViewChanging && !CameraController.instance.isWorldView, "zoomed in");
	}

	static Vector2 LevelItemPoint()
	{
		// Item [4][0] of the main menu manager; the test below registers a scene named 5-1, built
		// as 1-1, for a tap on it to load.
		return Play.ScreenPoint(MainMenuManager.instance[4][0].GetComponent<Collider>().bounds.center);
	}

	// a touch that moved less than the input's distance within its time (`timeFactor` ms of the wall clock) is a tap
	[Fact]
	public void LevelItemStartsOnATapButNotAfterADragOrALongPress()
	{
		BootToMenu();
		Host.RegisterScene("5-1", () => Scenes.BuildLevel_1_1());
		ZoomIn();
		Vector2 item = LevelItemPoint();
		Play.Touch(item, TouchPhase.Began);
		// A move of 40 pixels sets hasMoved, so the release is no tap and the menu stays; the
		// later move of 3 by 2 leaves hasMoved false and the level loads into GameScene.
		Play.Touch(item + new Vector2(40f, 0f), TouchPhase.Moved, new Vector2(40f, 0f));
		Play.Touch(item + new Vector2(40f, 0f), TouchPhase.Ended);
		Assert.True(InputManager.instance.hasMoved);
		Play.StepSeconds(0.5f);
		Assert.Equal("MenuScene", Application.loadedLevelName);

		Play.Touch(item, TouchPhase.Began);
		Play.Touch(item + new Vector2(3f, 2f), TouchPhase.Moved, new Vector2(3f, 2f));
		Play.Touch(item + new Vector2(3f, 2f), TouchPhase.Ended);
		Assert.False(InputManager.instance.hasMoved);
		Until(() => Application.loadedLevelName == "GameScene", "tapped level loads");

		// a menu whose input allows no time for a tap: any touch is held too long, instead of waiting on the wall clock
		Host.RegisterScene("MenuScene", () =>
		{
			Scenes.BuildMenu();
			Object.FindObjectOfType<InputManager>().timeFactor = -1;
		});
		SceneLoader.LoadScene(SceneType.MENU);
		Until(() => Application.loadedLevelName == "MenuScene" && InputManager.instance.isEnabled, "menu again");
		ZoomIn();
		item = LevelItemPoint();
		Play.Touch(item, TouchPhase.Began);
		// The finger never moves, yet hasMoved is set, because with timeFactor -1 the touch counts
		// as held too long and the menu stays.
		Play.Touch(item, TouchPhase.Stationary);
		Play.Touch(item, TouchPhase.Ended);
		Assert.True(InputManager.instance.hasMoved);
		Play.StepSeconds(0.5f);
		Assert.Equal("MenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void GuiButtonActsOnlyWhenReleasedOnTheButtonPressed()
	{
		BootToMenu();
		Play.StepSeconds(1f);
		// Pressed on Settings and released on Play: neither acts, so the main menu popup stays and
		// the camera does not start changing; a press and release both on Settings opens its
		// popup.
		Play.Touch(GuiPoint("OnSettings"), TouchPhase.Began);
		Play.Touch(GuiPoint("OnPlay"), TouchPhase.Ended);
		Play.Step();
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
		Assert.False(CameraController.instance.isViewChanging);
		Play.Touch(GuiPoint("OnSettings"), TouchPhase.Began);
		Play.Touch(GuiPoint("OnSettings"), TouchPhase.Ended);
		Assert.IsType<SettingsPopup>(PopupManager.instance.currentPopup);
	}

	[Fact]
	public void BackKeyInTheMenuHidesAPopupOpensTheMainMenuAndZoomsOut()
	{
		BootToMenu();
		Until(() => InputManager.instance.isEnabled, "menu takes input");
		Play.TapButton("OnSettings");
		Play.StepSeconds(1f);
		// Back first hides the settings popup and brings back the main menu popup; after zooming
		// in, Back zooms out with no popup up, and a further Back opens the main menu popup.
		Back();
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
		ZoomIn();
		Back();
		Until(() => !CameraController.instance.isViewChanging && CameraController.instance.isWorldView, "zoomed out");
		Assert.False(PopupManager.instance.isPopup);
		Back();
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
	}

	[Fact]
	public void BackKeyInALevelClosesThePauseAndLeavesTheWinPopupForTheMenu()
	{
		StartLevel();
		// Back opens the pause popup; a second Back closes it and unpauses; on the win popup Back
		// goes to the menu scene.
		Back();
		Assert.IsType<PausePopup>(PopupManager.instance.currentPopup);
		Play.StepSeconds(1f);
		Back();
		Assert.False(PopupManager.instance.isPopup);
		Assert.False(GameManager.instance.isPaused);
		FinishLevel();
		Back();
		Until(() => Application.loadedLevelName == "MenuScene", "back to the menu");
	}

	[Fact]
	public void BackKeyInTheOpeningAsksToExitAndThenClosesTheQuestion()
	{
		// Plain Boot, with no level finished before, unlike BootToMenu; Back asks to exit, and a
		// second Back closes the question with no quit requested.
		Boot();
		Until(() => Popup<MainMenuPopup>() != null, "opening");
		Play.StepSeconds(1f);
		Back();
		Assert.IsType<ExitPopup>(PopupManager.instance.currentPopup);
		Play.StepSeconds(1f);
		Back();
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
		Assert.False(Host.QuitRequested);
	}

	// a lit mirror turns so that it reflects the beam towards the finger, within its limits around its start angle
	[Fact]
	public void TurnedMirrorFollowsADragWithinItsLimits()
	{
		StartLevel(change: level =>
		{
			MirrorObject placed = level.GetComponentInChildren<MirrorObject>();
			// A start angle of 150 with limits -30 and 30 gives an allowed range of 120 to 180
			// degrees.
			placed.transform.localRotation = Quaternion.Euler(0f, 150f, 0f);
			ControlProxy control = placed.GetComponent<ControlProxy>();
			control.controlCaps = ControlType.ROTATION;
			control.downLimits = -30f;
			control.upLimits = 30f;
		});
		Transform mirror = Object.FindObjectOfType<MirrorObject>().transform;
		Play.AimAtMirror();
		Until(() => Object.FindObjectOfType<MirrorObject>().objectState == LevelObjectState.ACTIVATED, "the mirror is lit");
		Play.Drag(Scenes.MirrorAim, Scenes.MirrorAim + Vector3.forward * 100f, 1);
		// A drag forward turns it to between 152 and 170; a drag to the right stops at the upper
		// limit of 180, and one back at the lower limit of 120.
		Assert.InRange(mirror.localRotation.eulerAngles.y, 152f, 170f);
		Play.Drag(Scenes.MirrorAim, Scenes.MirrorAim + Vector3.right * 100f);
		Assert.Equal(180f, mirror.localRotation.eulerAngles.y, 2);
		Play.Drag(Scenes.MirrorAim, Scenes.MirrorAim + Vector3.back * 100f);
		Assert.Equal(120f, mirror.localRotation.eulerAngles.y, 2);
	}

	// a gamepad's stick pushed up turns the player's beam, recast every frame, up the screen
	[Fact]
	public void StickTurnsThePlayerTowardsItsDirection()
	{
		StartLevel();
		Play.AimAtMirror();
		ControlProxy control = Player.instance.GetComponent<ControlProxy>();
		// Ninety frames with the stick held up, recasting the player's beam each frame; the beam's
		// horizontal part must then lie within 10 degrees of Vector3.forward.
		for (int i = 0; i < 90; i++)
		{
			control.GamepadToTouchControl(Vector2.up);
			Player.instance.initialBeam.Act();
			Play.Step();
		}
		Vector3 beam = Player.instance.initialBeam.direction;
		Assert.True(Vector3.Angle(Vector3.forward, new Vector3(beam.x, 0f, beam.z)) < 10f, "beam " + beam);
	}

	// a lit mirror on rails shorter than one segment grows its rails and then moves along them
	[Fact]
	public void ShortRailsGrowAndLetTheLitMirrorMove()
	{
		StartLevel(change: level =>
		{
			MirrorObject placed = level.GetComponentInChildren<MirrorObject>();
			ControlProxy control = placed.GetComponent<ControlProxy>();
			control.controlCaps = ControlType.MOVING;
			// Two waypoints, the right one at index 1; after a drag of 40 to the right the mirror
			// stands at x 15, matching the 15 given for WP1, not beyond it.
			control.waypoints = new[] { Build.Child<WaypointProxy>(level.transform, "WP0", -15f), Build.Child<WaypointProxy>(level.transform, "WP1", 15f) };
			control.RightWPIndex = 1;
			placed.gameObject.AddComponent<MovingRailsProxy>()._pathSegmentGO = Build.Go("RailSegment", level.transform).transform;
		});
		Transform mirror = Object.FindObjectOfType<MirrorObject>().transform;
		Play.AimAtMirror();
		Until(() => Object.FindObjectOfType<MirrorObject>().objectState == LevelObjectState.ACTIVATED, "the mirror is lit");
		Play.StepSeconds(1f);
		// A second after the mirror is lit, the rails are not in motion, so the drag below starts
		// from rest.
		Assert.False(mirror.GetComponent<MovingRailsProxy>().isInMotion);
		Play.Drag(Scenes.MirrorAim, Scenes.MirrorAim + Vector3.right * 40f);
		Assert.Equal(15f, mirror.position.x, 1);
	}

	// touches put the reminder off, but not past the forced one
	[Fact]
	public void TouchesPutOffTheReminderButNotPastTheForcedOne()
	{
		StartLevel();
		// A tap on the player first, then one away from it every ten seconds, at s = 0, 10, ...
		// 100, stepping one second at a time for up to 110 seconds.
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		int shownAt = -1;
		for (int s = 0; s < 110 && shownAt < 0; s++)
		{
			if (s % 10 == 0)
				Play.Tap(new Vector3(0f, 0f, 300f));
			Play.StepSeconds(1f);
			if (GameGUI.instance.reminder.activeSelf)
				shownAt = s;
		}
		// The reminder must appear between 95 and 105 seconds despite the taps, which put off the
		// ordinary reminder but not the forced one.
		Assert.InRange(shownAt, 95, 105);
	}
}
