// One test per job (JOBS.md J1..J19), each run the way its user runs it: from SceneLoader on the stand-in engine.
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class JobTests : GameTest
{
	[Fact]
	public void J01_FirstLaunchSetsUpTheManagersAndOpensTheOpening()
	{
		Boot();
		Until(() => Application.loadedLevelName == "CSOpening", "opening scene");
		Assert.NotNull(AchManager.instance.achievmentsDB);
		Assert.True(PurchaseManager.purchaseItems.ContainsKey("Unlock"));
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void J02_OpeningPlayRunsTheCutsceneIntoLevel1_1()
	{
		Boot();
		Until(() => Popup<MainMenuPopup>() != null, "main menu popup in the opening");
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnPlay"));
		Assert.False(CSOpenCutscene.instance.isFinished);
		Until(() => Application.loadedLevelName == "GameScene" && !LevelDummyHolder.isNull, "level 1-1 after the cutscene", 15f);
		Assert.Equal(0, PlayerProfile.currentLevel.Value);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void J04_LevelLoadShowsTitleFadesInAndTakesTouches()
	{
		StartLevel();
		Assert.Equal(LocaleManager.GetText("LevelName") + " 1", GameManager.instance.levelTitle.text);
		Assert.False(GameManager.instance.fadeRenderer.gameObject.activeSelf);
		Play.StepSeconds(2f);
		Assert.False(GameManager.instance.levelTitle.gameObject.activeSelf);
		Host.PressKey(KeyCode.Escape);
		Play.Step();
		Assert.IsType<PausePopup>(PopupManager.instance.currentPopup);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void J06_BeamReflectsOffTheMirrorThroughTheStarToTheBud()
	{
		StartLevel();
		LightTheBud();
		Assert.True(Player.instance.notSleeping);
		Assert.Equal(LevelObjectState.ACTIVATED, Object.FindObjectOfType<MirrorObject>().objectState);
		Assert.Equal(1, StarsManager.StarsCount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void J07_TappingTheLitBudWinsRecordsAndSaves()
	{
		StartLevel();
		WinPopup win = FinishLevel();
		Until(() => win.firstRowTotal.text == GameManager.instance.totalTxt, "total score shown", 20f);
		Assert.Equal(1, SaveManager.GetStarsForLevel(0, 0));
		Assert.Equal(LevelState.OPENED, SaveManager.GetLevelCompleteness(0, 1));
		Assert.True(SaveManager.GetTimeForLevel(0, 0) < 20f);
		int score = 100 + Mathf.Min(300, (int)ScoreManager.GetScoreForTime(GameManager.instance.playTime, PlayerProfile.currentLevel));
		Assert.Equal(score.ToString(), win.secondRow.text);
		Assert.True(Play.TapButton("OnNext"));
		Until(() => PlayerProfile.currentLevel.Value == 1, "next level chosen");
		Assert.Empty(Host.Errors);
	}
}
