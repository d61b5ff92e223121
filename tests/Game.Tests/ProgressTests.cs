// Saved progress, level completion and score: the rules J1, J3, J7 and J16 (sharing, leaderboard) rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	[Fact]
	public void ProgressSurvivesRestartThroughPlayerProfile()
	{
		// The arguments are world, level, stars and time: here 1-3 is completed with 2 stars in 40
		// s.
		PlayerProfile.CompleteLevel(0, 2, 2, 40f);
		PlayerProfile.HarvestFly(1, 3);
		PlayerProfile.instance.SetCurrentLevel(0, 2);
		Restart();

		LevelStates[] world0 = PlayerProfile.instance[0];
		Assert.Equal(LevelState.COMPLETED, world0[2].levelState);
		Assert.Equal(2, world0[2].gotStars);
		Assert.Equal(40f, world0[2].time);
		// Completing a level opens only the next one, so 1-4 is open and 1-5 stays closed. 1-1
		// reads as open though it was never completed here.
		Assert.Equal(LevelState.OPENED, world0[3].levelState);
		Assert.Equal(LevelState.CLOSED, world0[4].levelState);
		Assert.Equal(LevelState.OPENED, world0[0].levelState);
		Assert.True(PlayerProfile.instance[1][3].flyHarvested);
		Assert.False(PlayerProfile.instance[1][2].flyHarvested);
		Assert.True(world0[6].flyHarvested && !world0[7].flyHarvested);
		// A level that was never finished keeps float.MaxValue as its time, so any real finish is
		// faster.
		Assert.Equal(float.MaxValue, world0[3].time);
		// isFirstLaunch stays true here, where 1-1 was never completed.
		// CompletingAgainRecordsOnlyWhatIsBetter completes 1-1 and expects it to be false.
		Assert.True(PlayerProfile.isFirstLaunch);
		// The current level set before the restart is not kept; it reads (0,0) again.
		Assert.Equal(new KeyValuePair<int, int>(0, 0), PlayerProfile.currentLevel);
	}

	[Fact]
	public void CompletingAgainRecordsOnlyWhatIsBetter()
	{
		PlayerProfile.CompleteLevel(0, 0, 2, 30f);
		// The worse run, 1 star in 50 s, changes neither the stars nor the time. The 3-star, 20 s
		// run then replaces both, and the save holds them after the restart.
		PlayerProfile.CompleteLevel(0, 0, 1, 50f);
		Assert.Equal(2, PlayerProfile.instance[0][0].gotStars);
		Assert.Equal(30f, PlayerProfile.instance[0][0].time);
		PlayerProfile.CompleteLevel(0, 0, 3, 20f);
		Restart();
		Assert.Equal(3, SaveManager.GetStarsForLevel(0, 0));
		Assert.Equal(20f, SaveManager.GetTimeForLevel(0, 0));
		Assert.False(PlayerProfile.isFirstLaunch);
	}

	[Fact]
	public void LastLevelOfAWorldOpensNothingAndCompletesTheWorld()
	{
		// Index 24 is world 1's last level, and completing it opens nothing in world 2.
		PlayerProfile.CompleteLevel(1, 24, 1, 10f);
		Assert.True(PlayerProfile.IsWorldComplited(1));
		Assert.Equal(LevelState.CLOSED, PlayerProfile.instance[2][1].levelState);
		// The count stays 0 while world 0 is unfinished, even though world 1 is complete, and
		// becomes 2 once both are complete.
		Assert.Equal(0, PlayerProfile.CompletedWorlds);
		PlayerProfile.CompleteLevel(0, 24, 3, 10f);
		Assert.Equal(2, PlayerProfile.CompletedWorlds);
		// Stars add up across worlds: 1 + 3 = 4.
		Assert.Equal(4, PlayerProfile.starsAmount);
	}

	[Fact]
	public void ScoreComesFromStarsAndReferenceTime()
	{
		ScoreManager.instance.Load();
		// 1-1's reference time is 15 s: finishing in it gives 200, in four times it 100; each star 100
		Assert.Equal(400, ScoreManager.GetScoreForLevel(2, 15f, new KeyValuePair<int, int>(0, 0)));
		Assert.Equal(100, ScoreManager.GetScoreForLevel(0, 60f, new KeyValuePair<int, int>(0, 0)));

		PlayerProfile.CompleteLevel(0, 0, 2, 15f);
		// UpdateScore(0) sums world 0. The 2-star, 15 s finish gives 400, and ScoreHasChanged(0)
		// reports the change.
		ScoreManager.instance.UpdateScore(0);
		Assert.Equal(400, ScoreManager.instance[0].curScore);
		Assert.True(ScoreManager.instance.ScoreHasChanged(0));
		// A worse repeat of 1 star in 60 s leaves the world score at 400 and reports no change.
		PlayerProfile.CompleteLevel(0, 0, 1, 60f);
		ScoreManager.instance.UpdateScore(0);
		Assert.False(ScoreManager.instance.ScoreHasChanged(0));
		Assert.Equal(400, PlayerProfile.GetScoreForLevel(0, 0));
	}

}

public class FinishTests : GameTest
{
	// after a better finish J07 shows "record"; a worse one shows none and keeps the best
	[Fact]
	public void WorseFinishShowsNoRecordAndKeepsTheBest()
	{
		// A best of 3 stars in 1 s is saved first, so the one-star finish that FinishLevel makes
		// is worse on both counts.
		PlayerProfile.CompleteLevel(0, 0, 3, 1f);
		StartLevel();
		WinPopup win = FinishLevel();
		Until(() => win.firstRowTotal.text == GameManager.instance.totalTxt, "total score shown", 20f);
		// The extra second gives any record caption time to appear before its absence is checked.
		Play.StepSeconds(1f);
		Assert.NotEqual(GameManager.instance.recordTxt, win.textRecord.text);
		Assert.Equal(3, SaveManager.GetStarsForLevel(0, 0));
		Assert.Equal(1f, SaveManager.GetTimeForLevel(0, 0));
	}

	// 1-25 won, back to the menu, where world 1's completion is shown
	static void CompleteWorld1(bool online = false)
	{
		// CompleteLevels(24) completes 1-1 to 1-24, so StartLevel(24) plays 1-25, world 0's last
		// level.
		CompleteLevels(24);
		StartLevel(24, online: online);
		FinishLevel();
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnMenu"));
		Until(() => Popup<CompletePopup>() != null, "world completion in the menu", 15f);
		Play.StepSeconds(1f);
	}

	[Fact]
	public void FinishingAWorldsLastLevelCelebratesItAndMovesOnToTheNextWorld()
	{
		CompleteWorld1();
		// World index 0 is titled with the World1Name text.
		Assert.Equal(LocaleManager.GetText("World1Name"), Popup<CompletePopup>().titleLabel.text);
		Assert.True(PlayerProfile.IsWorldComplited(0));
		Assert.True(Play.TapButton("OnFacebook"));
		// Offline, sharing fails with the FacebookFail popup.
		Assert.Equal(LocaleManager.GetText("FacebookFail"), Popup<FailPopup>().titleText.text);
		Play.StepSeconds(1f);
		// The first OK answers the fail popup, and the second the completion popup.
		Assert.True(Play.TapButton("OnOK"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnOK"));
		Until(() => CSCompleteWorld.worldCompleted == OpenWorld.NONE && InputManager.instance.isEnabled, "moved on", 10f);
		// After the celebration the map stands on world index 1.
		Assert.Equal(1, MainMenuManager.instance.currentWorldNum);
	}

	[Fact]
	public void SharingACompletedWorldOnFacebookAsksForLoginFirstThenPostsItsLink()
	{
		CompleteWorld1(true);
		SPFacebook fb = SPFacebook.instance;
		Assert.True(Play.TapButton("OnFacebook"));
		// The first tap only requests a login and posts nothing. After TestLogIn, a second tap
		// posts FB_LINK exactly once.
		Assert.Single(fb.loginRequests);
		Assert.Empty(fb.postedLinks);
		fb.TestLogIn();
		Assert.True(Play.TapButton("OnFacebook"));
		Assert.Equal(new[] { SocialManager.FB_LINK }, fb.postedLinks);
	}

	// signed in to Google Play during a level, a better world score is submitted to the world's board after the win
	[Fact]
	public void WinSubmitsTheBetterWorldScoreToItsLoadedLeaderboard()
	{
		StartLevel(1, online: true);
		GooglePlayManager.instance.TestAddLeaderBoard("LEADERBOARD_ID_1");
		GooglePlayConnection.instance.TestConnectPlayer();
		// One frame is stepped so that the connection is taken up before the board's score is
		// read.
		Play.Step();
		// best is kept and read again after the win, so the submission must update this same score
		// object.
		GPScore best = GooglePlayManager.instance.GetLeaderBoard("LEADERBOARD_ID_1").GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
		long before = best.score;
		FinishLevel();
		Until(() => best.score > before, "the new world score submitted", 20f);
		// Level index 1 lies in world 0, so the submitted value is world 0's current score.
		Assert.Equal(ScoreManager.instance[0].curScore, best.score);
	}
}
