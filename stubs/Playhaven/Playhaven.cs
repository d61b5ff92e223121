// Stand-in for the Playhaven ads SDK (Playhaven, PlayhavenManager, PlayhavenReward): requests are recorded; a reward reaches the game only when a test fires one.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Playhaven
{
	private static string _token;
	public static int appOpenRequests { get; private set; }
	public static readonly List<string> contentRequests = new List<string>();

	static Playhaven()
	{
		Host.OnReset += ResetStandIn;
	}

	public static void init(string token, string secret, string projectNumber)
	{
		_token = token;
	}

	public static void requestAppOpen()
	{
		if (Initialised())
			appOpenRequests++;
	}

	public static void sendContentRequest(string placement, bool showsOverlayImmediately, bool animated, object customData)
	{
		if (Initialised())
			contentRequests.Add(placement);
	}

	private static void ResetStandIn()
	{
		_token = null;
		appOpenRequests = 0;
		contentRequests.Clear();
	}

	private static bool Initialised()
	{
		if (_token == null)
			Debug.LogWarning("Playhaven: request before init");
		return _token != null;
	}
}

public class PlayhavenReward
{
	public string name;
	public int quantity;
}

public static class PlayhavenManager
{
	public static event Action<PlayhavenReward> unlockedRewardEvent;

	static PlayhavenManager()
	{
		Host.OnReset += () => unlockedRewardEvent = null;
	}

	// test control: the ad server unlocks a reward
	public static void TestUnlockReward(string name, int quantity)
	{
		if (unlockedRewardEvent != null)
			unlockedRewardEvent(new PlayhavenReward { name = name, quantity = quantity });
	}
}
