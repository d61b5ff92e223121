// Achievements (J12): cumulative progress, done once, per-object counting, the splash queue, "everything" and the Google Play sign-in.
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	[Fact]
	public void CumulativeProgressAddsUpAcrossARestartAndCompletesOnce()
	{
		BootToMenu();
		Play.StepSeconds(4f);
		// Nine steps of progress at once leave the achievement open; the lines below show that one
		// more step, ten in all, completes it and shows the splash.
		AchManager.instance.UpdateAchievement(9, "AchFireflies");
		Assert.False(AchManager.instance.IsAchievementDone("AchFireflies"));
		Assert.False(AchManager.instance.achievmentGui.gameObject.activeSelf);
		// The progress of 9 must outlive the restart and is read back from the achievements
		// database once the menu has loaded again.
		RestartToMenu();
		Play.StepSeconds(4f);
		Assert.Equal(9, AchManager.instance.achievmentsDB["AchFireflies"].progress);
		AchManager.instance.UpdateAchievement("AchFireflies");
		Assert.True(AchManager.instance.IsAchievementDone("AchFireflies"));
		Assert.True(AchManager.instance.achievmentGui.gameObject.activeSelf);
		// Another update and another AchievementDone on a finished achievement leave the saved
		// progress at 10, so completion happens once.
		AchManager.instance.UpdateAchievement("AchFireflies");
		AchManager.instance.AchievementDone("AchFireflies");
		Assert.Equal(10, SaveManager.GetAchProgress("AchFireflies"));
	}

	[Fact]
	public void AnObjectCountsOnceEvenAfterARestart()
	{
		BootToMenu();
		// Progress counts distinct object names: mirror-2 reported twice counts once, giving 2;
		// after the restart mirror-1 is still known and adds nothing, while mirror-3 makes 3.
		new Achievement("AchMIRROR", "mirror-1").ReportToAchievementManager();
		var twice = new Achievement("AchMIRROR", "mirror-2");
		twice.ReportToAchievementManager();
		twice.ReportToAchievementManager();
		Assert.Equal(2, SaveManager.GetAchProgress("AchMIRROR"));
		RestartToMenu();
		new Achievement("AchMIRROR", "mirror-1").ReportToAchievementManager();
		new Achievement("AchMIRROR", "mirror-3").ReportToAchievementManager();
		Assert.Equal(3, SaveManager.GetAchProgress("AchMIRROR"));
	}

	[Fact]
	public void SplashesQueueOneAfterAnother()
	{
		BootToMenu();
		Play.StepSeconds(4f);
		// Two completions in a row: the first title is still up after three seconds, and the
		// second replaces it within the next three, so the second splash waits its turn.
		AchManager.instance.AchievementDone("AchWorldCompleted1");
		AchManager.instance.AchievementDone("AchWorldCompleted2");
		TextMesh title = AchManager.instance.achievmentGui.achievmentTitle;
		Assert.Equal(LocaleManager.GetText("AchWorldCompleted1.title"), title.text);
		Play.StepSeconds(3f);
		Assert.Equal(LocaleManager.GetText("AchWorldCompleted1.title"), title.text);
		Until(() => title.text == LocaleManager.GetText("AchWorldCompleted2.title"), "second splash", 3f);
	}

	[Fact]
	public void EverythingIsDoneRightAfterTheLastOther()
	{
		BootToMenu();
		AchievementDescription[] all = AchManager.instance.allAchievments;
		// The check comes before each completion, so AchEverything must stay open until every
		// other achievement is done and then be done with no call of its own, which makes the done
		// list as long as the full list.
		foreach (AchievementDescription a in all)
		{
			Assert.False(AchManager.instance.IsAchievementDone("AchEverything"));
			if (a.name != "AchEverything")
				AchManager.instance.AchievementDone(a.name);
		}
		Assert.True(AchManager.instance.IsAchievementDone("AchEverything"));
		Assert.Equal(all.Length, AchManager.instance.doneAchievements.Length);
	}

	// the list's Google Play button opens the sign-in; once the player is in, what was done offline is sent to the service
	[Fact]
	public void GoogleSignInFailsOfflineAndOnceConnectedReportsLocallyDoneAchievements()
	{
		BootToMenu(true);
		AchManager.instance.AchievementDone("AchWorldCompleted0");
		// An entry under the achievement's service id is put into GooglePlayManager, so the report
		// made on connection has a state to change to unlocked.
		string id = AchManager.instance.achievmentsDB["AchWorldCompleted0"].id;
		GooglePlayManager.instance.achievements[id] = new GPAchievement { id = id };
		// With no player signed in, the list's button opens the sign-in popup; offline, OnGPlus
		// gives a fail popup, and once reachable the same button plus the simulated connection
		// lead to the list, one child per achievement.
		Assert.True(Play.TapButton("OnGameCenter"));
		Assert.True(Play.TapButton("OnAch"));
		Assert.IsType<GooglePopup>(PopupManager.instance.currentPopup);
		Host.Reachability = NetworkReachability.NotReachable;
		Assert.True(Play.TapButton("OnGPlus"));
		Assert.IsType<FailPopup>(PopupManager.instance.currentPopup);
		Assert.True(Play.TapButton("OnOK"));
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.True(Play.TapButton("OnGPlus"));
		GooglePlayConnection.instance.TestConnectPlayer();
		Play.StepSeconds(0.5f);
		AchievmentsPopup list = Assert.IsType<AchievmentsPopup>(PopupManager.instance.currentPopup);
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.instance.achievements[id].state);
		Assert.Equal(AchManager.instance.allAchievments.Length, list.parent.childCount);
	}
}
