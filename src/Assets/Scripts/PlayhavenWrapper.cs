/*
 * Starts the Playhaven SDK, requests an app open on load and on every resume, and turns unlocked
 * rewards into game effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayhavenWrapper : NonScriptableSingleton<PlayhavenWrapper> 
{
	public void Load()
	{
		Playhaven.init(GlobalConfig.PH_TOKEN, GlobalConfig.PH_SECRET, "YOUR_PROJECT_NUMBER");
		Playhaven.requestAppOpen();
		// Each call adds the handler again, so Load should run once.
		PlayhavenManager.unlockedRewardEvent += OnRewardGivenHandler;
	}
	public void OpenPlacement(string placementID)
	{
		Playhaven.sendContentRequest(placementID, true, true, null);
	}

	public static void OnPause(bool pause)
	{
		if (!pause)
		{
			Playhaven.requestAppOpen();
		}
	}

	void OnRewardGivenHandler(PlayhavenReward reward)
	{
		// Only "firefly" rewards are handled, and any other reward name is ignored.
		switch (reward.name)
		{
			case "firefly":
				FireflyManager.SuckFliesForAd(reward.quantity);
				PopupManager.instance.ShowPopup(PopupTypes.R_FLIES);
				break;
		}
	}

	static Dictionary<string, int> tz;
}
