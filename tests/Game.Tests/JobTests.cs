// One test per job (JOBS.md J1..J19), each run the way its user runs it: from SceneLoader on the stand-in engine.
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static TutorialTests;

/// <summary>
/// Each fact reaches its job through the game's own entry points, such as Boot, BootToMenu,
/// StartLevel or a button tap. Saved state a test needs, like completed levels or harvested energy,
/// is written before the boot or level start that reads it.
/// </summary>
public class JobTests : GameTest
{
	[Fact]
	public void J01_FirstLaunchSetsUpTheManagersAndOpensTheOpening()
	{
		Boot();
		// Until is given a condition, a label for what is awaited and, in some calls, a limit in
		// seconds. Here a first launch must end up in the opening scene with no tap at all.
		Until(() => Application.loadedLevelName == "CSOpening", "opening scene");
		// Boot alone must fill both managers. RestoredUnlockUnlocksEverything relies on the Unlock
		// entry being in the purchase table.
		Assert.NotNull(AchManager.instance.achievmentsDB);
		Assert.True(PurchaseManager.purchaseItems.ContainsKey("Unlock"));
	}

	[Fact]
	public void J02_OpeningPlayRunsTheCutsceneIntoLevel1_1()
	{
		Boot();
		Until(() => Popup<MainMenuPopup>() != null, "main menu popup in the opening");
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnPlay"));
		// Right after the tap the cutscene is still running, so the level below is reached through
		// the cutscene and not through a direct load.
		Assert.False(CSOpenCutscene.instance.isFinished);
		// The level counts as loaded only when the scene is GameScene and LevelDummyHolder is no
		// longer null. The 15-second limit leaves room for the cutscene to play out.
		Until(() => Application.loadedLevelName == "GameScene" && !LevelDummyHolder.isNull, "level 1-1 after the cutscene", 15f);
		// currentLevel is a pair of world and level indices counted from zero, so level 1-1 has
		// Value 0.
		Assert.Equal(0, PlayerProfile.currentLevel.Value);
		Until(() => InputManager.instance.isEnabled, "the first level takes touches");
	}

	[Fact]
	public void J03_WorldMapShowsSavedProgressMovesBetweenWorldsAndStartsALevel()
	{
		BootToMenu();
		// Scene names count world and level from one, while the menu indexer counts from zero.
		// Tapping menu[4][0] later loads "5-1", which is registered here to build level 1-1's
		// contents.
		Host.RegisterScene("5-1", () => Scenes.BuildLevel_1_1());
		MainMenuManager menu = MainMenuManager.instance;
		CameraController cam = CameraController.instance;
		// With the progress BootToMenu starts from, 1-1 is completed with one star, 1-2 is open
		// and 1-3 is closed.
		Assert.Equal(LevelState.COMPLETED, menu[0][0].levelState);
		Assert.Equal(1, menu[0][0].GetStarsCount());
		Assert.Equal(LevelState.OPENED, menu[0][1].levelState);
		Assert.Equal(LevelState.CLOSED, menu[0][2].levelState);
		// The map opens on the last world the profile has reached. The OnPrev and OnNext steps
		// below show that this is world index 4.
		Assert.Equal(PlayerProfile.lastAvailWorld, menu.currentWorldNum);
		Assert.True(cam.isWorldView);
		Assert.True(Play.TapButton("OnPlay"));
		// Every view change is animated, so each tap that moves the camera is followed by a wait
		// for isViewChanging to clear before the next check.
		Until(() => !cam.isViewChanging && !cam.isWorldView, "zoomed in on the world");
		Assert.True(Play.TapButton("OnBack"));
		Until(() => !cam.isViewChanging && cam.isWorldView, "zoomed out");
		Assert.True(Play.TapButton("OnPrev"));
		Until(() => !cam.isViewChanging, "moved");
		Assert.Equal(3, menu.currentWorldNum);
		Assert.True(Play.TapButton("OnNext"));
		Until(() => !cam.isViewChanging, "moved back");
		Assert.Equal(4, menu.currentWorldNum);
		// Back from the zoomed-out map returns to the main menu popup, whereas the earlier Back
		// only zoomed out.
		Assert.True(Play.TapButton("OnBack"));
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnPlay"));
		Until(() => !cam.isViewChanging && !cam.isWorldView, "zoomed in again");
		// Tapping the second level of world index 4 must leave the menu scene loaded, and half a
		// second gives any load time to begin.
		Play.Tap(menu[4][1].gameObject);
		Play.StepSeconds(0.5f);
		Assert.Equal("MenuScene", Application.loadedLevelName);
		Play.Tap(menu[4][0].gameObject);
		Until(() => Application.loadedLevelName == "GameScene" && !LevelDummyHolder.isNull, "level chosen on the map loads");
		Assert.Equal(new System.Collections.Generic.KeyValuePair<int, int>(4, 0), PlayerProfile.currentLevel);
	}

	[Fact]
	public void J04_LevelLoadShowsTitleFadesInAndTakesTouches()
	{
		StartLevel();
		// The title is the localised LevelName text followed by the level's number counted from
		// one.
		Assert.Equal(LocaleManager.GetText("LevelName") + " 1", GameManager.instance.levelTitle.text);
		Assert.False(GameManager.instance.fadeRenderer.gameObject.activeSelf);
		Play.StepSeconds(2f);
		Assert.False(GameManager.instance.levelTitle.gameObject.activeSelf);
		// The tap comes 2 s into the level. After 14 more seconds no reminder shows, and one must
		// appear within the next 2 s, which matches the 15 s without a touch that the wait's label
		// names.
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		Play.StepSeconds(14f);
		Assert.False(GameGUI.instance.reminder.activeSelf);
		Until(() => GameGUI.instance.reminder.activeSelf, "a reminder after 15 s without a touch", 2f);
		// Back during play must open the pause popup.
		Back();
		Assert.IsType<PausePopup>(PopupManager.instance.currentPopup);
	}

	[Fact]
	public void J05_TapWakesThePlayerAndADragTurnsItTowardsTheFinger()
	{
		StartLevel();
		Transform player = Player.instance.transform;
		// The tap lands 30 units above the player's position.
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		Play.StepSeconds(1f);
		Assert.True(Player.instance.notSleeping);
		Assert.Equal(Player.instance.GetComponent<ControlProxy>(), InputManager.instance.currentActivated);
		// Only the horizontal heading is compared. y is zeroed on both the aim and the beam
		// direction, so a vertical tilt of the beam does not count against the 5-degree limit.
		Vector3 aim = Scenes.MirrorAim - Scenes.PlayerPos;
		aim.y = 0f;
		Play.Drag(Scenes.PlayerPos, Scenes.MirrorAim, 12);
		Play.StepSeconds(1f);
		Vector3 forward = Player.instance.initialBeam.direction;
		forward.y = 0f;
		Assert.InRange(Vector3.Angle(forward, aim), 0f, 5f);
	}

	[Fact]
	public void J06_BeamReflectsOffTheMirrorThroughTheStarToTheBud()
	{
		StartLevel();
		Assert.True(Play.LightLevel_1_1());
		Assert.True(Player.instance.notSleeping);
		MirrorObject mirror = Object.FindObjectOfType<MirrorObject>();
		Assert.Equal(LevelObjectState.ACTIVATED, mirror.objectState);
		BeamObject beam = Player.instance.initialBeam;
		Assert.Same(mirror, beam.targetObject);
		// The reflection must obey the mirror law to within half a degree. For example, a beam
		// going (1,0,0) onto a hit normal of (-1,0,0) must leave going (-1,0,0).
		Assert.True(Vector3.Angle(Vector3.Reflect(beam.direction, beam.currentHitInfo.normal), beam.reflection.direction) < 0.5f);
		Assert.Same(Object.FindObjectOfType<BudObject>(), beam.reflection.targetObject);
		// The reflected beam passing through the level's star is what puts the count at 1.
		Assert.Equal(1, StarsManager.StarsCount);
	}

	[Fact]
	public void J07_TappingTheLitBudWinsRecordsAndSaves()
	{
		StartLevel();
		WinPopup win = FinishLevel();
		// The total caption may take up to 20 s to appear, and the record caption then has 2 more
		// seconds.
		Until(() => win.firstRowTotal.text == GameManager.instance.totalTxt, "total score shown", 20f);
		Until(() => win.textRecord.text == GameManager.instance.recordTxt, "a faster finish is a record", 2f);
		Assert.Equal(1, SaveManager.GetStarsForLevel(0, 0));
		// Completing 1-1 opens 1-2, level index 1, in the save.
		Assert.Equal(LevelState.OPENED, SaveManager.GetLevelCompleteness(0, 1));
		Assert.True(SaveManager.GetTimeForLevel(0, 0) < 20f);
		// The second row is 100 for the one star plus the time score capped at 300. A time score
		// of 180 gives 280, and one of 450 gives 100 + 300 = 400.
		int score = 100 + Mathf.Min(300, (int)ScoreManager.GetScoreForTime(GameManager.instance.playTime, PlayerProfile.currentLevel));
		Assert.Equal(score.ToString(), win.secondRow.text);
		Assert.True(Play.TapButton("OnNext"));
		Until(() => PlayerProfile.currentLevel.Value == 1, "next level chosen");
	}

	[Fact]
	public void J08_PausePopupPausesResumesAndLeavesForTheMenu()
	{
		StartLevel();
		Assert.True(Play.TapButton("OnPause"));
		Assert.IsType<PausePopup>(PopupManager.instance.currentPopup);
		Assert.True(GameManager.instance.isPaused);
		// While paused the game GUI object is inactive, and resuming must reactivate it.
		Assert.False(GameGUI.instance.gameObject.activeSelf);
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnResume"));
		Assert.False(GameManager.instance.isPaused);
		Assert.True(GameGUI.instance.gameObject.activeSelf);
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnPause"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnMenu"));
		Until(() => Application.loadedLevelName == "MenuScene", "back to the menu");
	}

	[Fact]
	public void J09_FireflyShowsTheSolutionAndDrainsEnergyWhileHeld()
	{
		// Completing seven levels takes the profile past 1-7, and 5 energy is saved before the
		// level starts so that the level reads it.
		CompleteLevels(7);
		SaveManager.SaveHarvestedEnergy(5);
		StartLevel();
		Assert.Equal(5, FireflyManager.instance.energy);
		Play.Tap(GameGUI.instance.fireflyButtonCollider.gameObject);
		FireflyController fly = FireflyManager.firefly;
		Assert.NotNull(fly);
		Assert.False(GameGUI.instance.fireflyIcon.activeSelf);
		int ghost = LayerMask.NameToLayer("Ghost");
		// Summoning the firefly hides its button icon and puts at least one mesh on the Ghost
		// layer.
		Assert.Contains(Object.FindObjectsOfType<MeshRenderer>(), r => r.gameObject.layer == ghost);
		Play.StepSeconds(1f);
		// The touch begins at the firefly's own screen point, so the gesture takes hold of it.
		Vector2 at = Play.ScreenPoint(fly.transform.position);
		Play.Touch(at, TouchPhase.Began);
		// Ten Moved touches, each with a delta of (20,-10), carry the finger 200 px right and 100
		// px down.
		for (int i = 1; i <= 10; i++)
			Play.Touch(at + new Vector2(20f * i, -10f * i), TouchPhase.Moved, new Vector2(20f, -10f));
		// Seventy-five Stationary touches keep the firefly held. The drain is checked as a range
		// of 2 to 3, but the energy left must equal 5 minus exactly what was recorded as wasted.
		for (int i = 0; i < 75; i++)
			Play.Touch(at + new Vector2(200f, -100f), TouchPhase.Stationary);
		Play.Touch(at + new Vector2(200f, -100f), TouchPhase.Ended);
		Assert.InRange(FireflyManager.wastedEnergy, 2, 3);
		Assert.Equal(5 - FireflyManager.wastedEnergy, FireflyManager.instance.energy);
	}

	[Fact]
	public void J10_BuyingAPackIsRefusedByTheUnpaidStore()
	{
		Assert.NotNull(ShopTests.OpenShop());
		int energy = FireflyManager.instance.energy;
		// No payment was scheduled, so buying pack 2 must end in the store-failure popup with
		// neither energy nor the bought count changed.
		Assert.True(Play.TapButton("OnProduct2"));
		Until(() => Popup<FailPopup>() != null, "fail popup");
		Assert.Equal(LocaleManager.GetText("GooglePlayFail"), Popup<FailPopup>().titleText.text);
		Assert.Equal(energy, FireflyManager.instance.energy);
		Assert.Equal(0, SaveManager.GetBoughtFlies("FFEnergyPack2"));
	}

	[Fact]
	public void J11_MusicSwitchedOffInSettingsStaysOffAfterARestart()
	{
		BootToMenu();
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnSettings"));
		Play.StepSeconds(0.5f);
		Assert.True(Play.TapButton("OnMusic"));
		// The music switch takes effect at once, before any time is stepped.
		Assert.False(SoundManager.CanPlayMusic);
		Play.StepSeconds(1f);
		Assert.False(Playing("Epic"));
		// After the restart music stays off, while sounds, which were never touched, stay on.
		RestartToMenu();
		Assert.False(SoundManager.CanPlayMusic);
		Assert.True(SoundManager.CanPlaySounds);
		Assert.False(Playing("Epic"));
	}

	[Fact]
	public void J12_AchievementSplashesIsSavedAndListed()
	{
		BootToMenu();
		Play.StepSeconds(4f);
		// The achievement is triggered directly rather than by play, 4 s after the menu is
		// reached.
		AchManager.instance.AchievementDone("AchWorldCompleted0");
		AchievmentsGUI gui = AchManager.instance.achievmentGui;
		Assert.True(gui.gameObject.activeSelf);
		Assert.Equal(LocaleManager.GetText("AchWorldCompleted0.title"), gui.achievmentTitle.text);
		// The splash's position on showing is kept. It must differ 1 s later and equal that
		// position again 5 s after showing.
		Vector3 shown = gui.transform.localPosition;
		Play.StepSeconds(1f);
		Assert.NotEqual(shown, gui.transform.localPosition);
		// The progress is saved at the moment of the splash, not when it hides.
		Assert.Equal(1, SaveManager.GetAchProgress("AchWorldCompleted0"));
		Play.StepSeconds(4f);
		Assert.Equal(shown, gui.transform.localPosition);
		Assert.True(Play.TapButton("OnGameCenter"));
		AchievmentsPopup list = Popup<AchievmentsPopup>();
		Assert.NotNull(list);
		// The list title ends with done over total. For example, with 20 achievements it would end
		// "1/20".
		Assert.EndsWith("1/" + AchManager.instance.allAchievments.Length, list.titleText.text);
	}

	[Fact]
	public void J13_MusicPlaysInTheMenuAndAButtonSoundsOnceAndGoes()
	{
		BootToMenu();
		Play.StepSeconds(1f);
		Assert.True(Playing("Epic"));
		Assert.True(Play.TapButton("OnSettings"));
		// Right after the tap exactly one playing source holds the Button clip.
		Assert.Single(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "Button");
		Play.StepSeconds(2f);
		// Two seconds later no source holds that clip at all, playing or not. Sources without a
		// clip are skipped.
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "Button");
	}

	[Fact]
	public void J14_TutorialStepsFollowThePlayersActions()
	{
		StartLevel();
		GameObject mirror = Object.FindObjectOfType<MirrorObject>().gameObject;
		// The two steps are chained through nextStep. Tap ends when the player gets TOUCH_BEGAN,
		// and Light ends when the mirror reports ACTIVATION_COMPLETE.
		TutorialSetDefault set = TutorialSet();
		TutorialStep tap = Step(set, "Tap", On(Player.instance.gameObject, TutorialEventType.TOUCH_BEGAN, TutorialEventGoal.DEACTIVATE, true));
		TutorialStep light = tap.nextStep = Step(set, "Light", On(mirror, TutorialEventType.ACTIVATION_COMPLETE, TutorialEventGoal.DEACTIVATE, true));
		StartTutorial(set, tap);
		// Only the active step's model is shown: the first step's model is visible and the second
		// step's is hidden until the tap.
		Assert.True(tap.isActive && tap.resources.modelObject.activeSelf);
		Assert.False(light.resources.modelObject.activeSelf);
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		Assert.False(tap.isActive || tap.resources.modelObject.activeSelf);
		Assert.True(light.isActive && light.resources.modelObject.activeSelf);
		Play.Drag(Scenes.PlayerPos, Scenes.MirrorAim, 12);
		Until(() => !light.isActive, "second step completed by the lit mirror");
		Assert.False(light.resources.modelObject.activeSelf);
	}

	[Fact]
	public void J15_RatePopupAfterTenLevelsOpensTheStorePage()
	{
		// Ten completed levels are enough for the rate popup, which must appear on the way back to
		// the menu.
		CompleteLevels(10);
		StartLevel();
		Assert.True(Play.TapButton("OnPause"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnMenu"));
		Until(() => Popup<RatePopup>() != null, "rate popup back in the menu");
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnOk"));
		// OnOk must open a store page through Host and save the rate state as set.
		Assert.Contains(Host.OpenedUrls, u => u.Contains("play.google.com"));
		Assert.True(SaveManager.GetRateState());
	}

	[Fact]
	public void J16_BackKeyOnTheMainMenuAsksToExitAndQuits()
	{
		BootToMenu();
		// Back is sent only after the menu takes input.
		Until(() => InputManager.instance.isEnabled, "menu takes input");
		Back();
		Assert.IsType<ExitPopup>(PopupManager.instance.currentPopup);
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnOK"));
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void J17_ServicesLogScheduleAndRewardFromAds()
	{
		// The true argument boots the game online, as OpenShop does in ShopTests.
		BootToMenu(true);
		Assert.Contains("main_menu", Playhaven.contentRequests);
		int energy = FireflyManager.instance.energy;
		// A firefly reward of 5 adds exactly 5 to energy and shows the reward popup.
		PlayhavenManager.TestUnlockReward("firefly", 5);
		Assert.Equal(energy + 5, FireflyManager.instance.energy);
		Assert.IsType<RewardFliesPopup>(PopupManager.instance.currentPopup);
		Assert.True(NerdFlurry.isSessionOpen);
		Host.SendToAll("OnApplicationPause", true);
		// Pausing the app must schedule four notifications, each with a message. The first must be
		// at least 7·24·3600 − 24·3600 = 518400 s, that is six days, away.
		Assert.Equal(4, ELANManager.scheduled.Count);
		Assert.All(ELANManager.scheduled, n => Assert.False(string.IsNullOrEmpty(n.message)));
		Assert.True(ELANManager.scheduled[0].delaySeconds >= 7 * 24 * 3600 - 24 * 3600);
		Host.SendToAll("OnApplicationPause", false);
		// Resuming clears every scheduled notification.
		Assert.Empty(ELANManager.scheduled);
		Assert.Contains(NerdFlurry.events, e => e.name == "Go to main menu");
	}

	[Fact]
	public void J18_HaloGlowsUpToFullSizeInItsTimeAndBackToActive()
	{
		var go = new GameObject("Lit");
		var halo = go.AddComponent<HaloProxy>();
		// The halo goes from initialSize 0 to fullSize 200 over 1 s on GlowUp, then to activeSize
		// 100 over 2 s on GlowDown.
		halo.Setup(new HaloProxyParams { activationTime = 1f, initialSize = 0f, activeSize = 100f, fullSize = 200f, deactivationTime = 2f });
		// Single requires exactly one HALORenderNode mesh. Its size is read as the distance
		// between its first two vertices.
		MeshFilter node = Object.FindObjectsOfType<MeshFilter>().Single(f => f.name == "HALORenderNode");
		System.Func<float> size = () => (node.mesh.vertices[1] - node.mesh.vertices[0]).magnitude;
		bool activated = false;
		halo.Activate_Event += () => activated = true;
		halo.GlowUp();
		Play.StepSeconds(0.5f);
		// Halfway through activation the size must be 130 to 170. That range excludes 100, the
		// midpoint of 0 to 200, but holds 150, the midpoint of 100 to 200.
		Assert.InRange(size(), 130f, 170f);
		Assert.False(activated);
		Play.StepSeconds(0.6f);
		// After 1.1 s in all, the Activate_Event has fired and the size is exactly 200.
		Assert.True(activated && halo.isActivated);
		Assert.Equal(200f, size(), 0.01f);
		halo.GlowDown();
		Play.StepSeconds(1f);
		// One second into the 2 s deactivation the size must again be 130 to 170, a range that
		// holds 150, the midpoint of 200 and 100. After 2.1 s it rests at activeSize.
		Assert.InRange(size(), 130f, 170f);
		Play.StepSeconds(1.1f);
		Assert.Equal(100f, size(), 0.01f);
	}

	[Fact]
	public void J19_PathNavigatorWalksItsPointsToTheLast()
	{
		var go = new GameObject("walker");
		go.AddComponent<PathNavigator>().Speed = 100f;
		Host.Step(0.02f);
		// The path runs 100 units along x, then 50 along z, 150 units in all. At a Speed of 100
		// that takes 1.5 s, well within the 120 steps of 0.05 s, or 6 s, that follow.
		go.SendMessage("SetPath", new[] { new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(100f, 0f, 50f) });
		bool passedCorner = false;
		for (int i = 0; i < 120; i++)
		{
			Host.Step(0.05f);
			// The corner only has to be passed within 1 unit at some step, but the final position
			// must be the last point exactly.
			passedCorner |= Vector3.Distance(go.transform.position, new Vector3(100f, 0f, 0f)) < 1f;
		}
		Assert.True(passedCorner);
		Assert.Equal(new Vector3(100f, 0f, 50f), go.transform.position);
	}
}
