// Achievements (J12): cumulative progress, done once, per-object counting, the splash queue and "everything".
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	[Fact]
	public void CumulativeProgressAddsUpAcrossARestartAndCompletesOnce()
	{
		BootToMenu();
		Play.StepSeconds(4f);
		AchManager.instance.UpdateAchievement(9, "AchFireflies");
		Assert.False(AchManager.instance.IsAchievementDone("AchFireflies"));
		Assert.False(AchManager.instance.achievmentGui.gameObject.activeSelf);
		RestartToMenu();
		Play.StepSeconds(4f);
		Assert.Equal(9, AchManager.instance.achievmentsDB["AchFireflies"].progress);
		AchManager.instance.UpdateAchievement("AchFireflies");
		Assert.True(AchManager.instance.IsAchievementDone("AchFireflies"));
		Assert.True(AchManager.instance.achievmentGui.gameObject.activeSelf);
		AchManager.instance.UpdateAchievement("AchFireflies");
		AchManager.instance.AchievementDone("AchFireflies");
		Assert.Equal(10, SaveManager.GetAchProgress("AchFireflies"));
	}

	[Fact]
	public void AnObjectCountsOnceEvenAfterARestart()
	{
		BootToMenu();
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
		foreach (AchievementDescription a in all)
		{
			Assert.False(AchManager.instance.IsAchievementDone("AchEverything"));
			if (a.name != "AchEverything")
				AchManager.instance.AchievementDone(a.name);
		}
		Assert.True(AchManager.instance.IsAchievementDone("AchEverything"));
		Assert.Equal(all.Length, AchManager.instance.doneAchievements.Length);
	}
}
