// The rate popup (J15): after ten levels, "later" waits five menu visits, "never" stops it.
using UnityEngine;
using Xunit;

public class RateTests : GameTest
{
	/// <summary>
	/// Shown runs the rate check and reports whether a RatePopup is up. When it is, a second passes
	/// before its buttons are tapped.
	/// </summary>
	static bool Shown()
	{
		RateManager.instance.CheckRatePopup();
		bool shown = Popup<RatePopup>() != null;
		if (shown)
			Play.StepSeconds(1f);
		return shown;
	}

	[Fact]
	public void LaterWaitsFiveMenuVisitsAndNeverStopsIt()
	{
		CompleteLevels(9);
		BootToMenu();
		Assert.False(Shown());
		PlayerProfile.CompleteLevel(0, 9, 1, 20f);
		// The tenth completed level makes the popup due.
		Assert.True(Shown());
		Assert.True(Play.TapButton("OnLater"));
		for (int i = 0; i < 4; i++)
		{
			RateManager.instance.IncreaseTransitionCounter();
			Assert.False(Shown());
		}
		RateManager.instance.IncreaseTransitionCounter();
		// After Later, four menu transitions are not enough and the fifth shows it.
		Assert.True(Shown());
		Assert.True(Play.TapButton("OnCancel"));
		Assert.Empty(Host.OpenedUrls);
		// After Cancel, neither a restart nor five more transitions bring the popup back.
		Restart();
		for (int i = 0; i < 5; i++)
			RateManager.instance.IncreaseTransitionCounter();
		BootToMenu();
		Assert.False(Shown());
	}
}
