/*
 * Static front for game analytics. Each public Log or End method builds an event name and optional
 * string arguments, then goes through one of four private helpers. Those helpers forward to the
 * single NerdFlurry instance only while a connection is reachable. SetUp opens the session through
 * Configure, and OnLevelLoaded retries Configure until it has worked once. The timed "LaunchGame"
 * event opens with each session start and ends before each session end.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnalyticsManager
{
	/// <summary>
	/// The one tracker that every session and event call goes through.
	/// </summary>
	static private NerdFlurry _nf = new NerdFlurry();
	/// <summary>
	/// Only Configure sets this, and nothing here clears it, so ending the session in OnPause does
	/// not make OnLevelLoaded configure again.
	/// </summary>
	static private bool _isConfigured = false;

	static public void SetUp()
	{
		Configure();
	}

	static public void Terminate()
	{
		EndEventSimple("LaunchGame");
		_nf.EndSession();
	}

	static public void OnPause(bool pause)
	{
		if(pause)
		{
			EndEventSimple("LaunchGame");
			_nf.EndSession();
		}
		else
		{
			// Resuming restarts the session and reopens the timed LaunchGame event that the pause
			// branch ended; unlike Configure, this StartSession has no reachability check.
			_nf.StartSession(GlobalConfig.FLURRY_API_KEY_ANDROID);
			LogEventSimple("LaunchGame", true);
		}
	}

	static public void OnLevelLoaded(int level)
	{
		if (!_isConfigured) // analytics sometimes fails to configure
		{
			// Configure only starts a session while a connection is reachable, so each level load
			// retries until one attempt succeeds.
			Configure();
		}
	}

	static private void Configure()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			_nf.StartSession(GlobalConfig.FLURRY_API_KEY_ANDROID);
			_isConfigured = true;
			LogEventSimple("LaunchGame", true);
		}
	}

	static public void LogEventSimple(string eventType, bool timed = false)
	{
		_logSimpleImpl(eventType, timed);
	}

	static public void LogEventWithArgs(string eventType, Dictionary<string, string> args, bool timed = false)
	{
		_logWithArgsImpl(eventType, args, timed);
	}

	static public void LogLevelStart(string levelName, int times)
	{
		// This is opened as a timed event, so EndLevelStart must get the same times value for
		// _getName to give the same name and close it.
		Dictionary<string, string> args = new Dictionary<string, string> {	{"Level", levelName}};
		_logWithArgsImpl(_getName(times), args, true);
	}

	public static void EndLevelStart(int times)
	{
		_endSimpleImpl(_getName(times));
	}

	private static string _getName(int times)
	{
		// Values 1 and 2 get their own names, and any other value, such as 5 or 0, gives "Launch
		// level 3+ time".
		if (times == 1)
		{
			return "Launch level 1st time";
		}
		else if (times == 2)
		{
			return "Launch level 2nd time";
		}
		return "Launch level 3+ time";
	}

	static public void LogLevelFinish(string levelName, int stars)
	{
		Dictionary<string, string> args = new Dictionary<string, string> {	{"Level", levelName}, {"Stars", stars.ToString()}};
		_logWithArgsImpl("Level finish", args);
	}

	static public void LogStartTutorialStage(string stage)
	{
		Dictionary<string, string> args = new Dictionary<string, string> {	{"Tutorial", stage}};
		_logWithArgsImpl("Tutorial stage", args, true);
	}

	static public void LogFinishTutorialStage(string stage)
	{
		// Every stage shares the name "Tutorial stage", which LogStartTutorialStage opens as
		// timed; the stage is carried only in the "Tutorial" argument.
		Dictionary<string, string> args = new Dictionary<string, string> { {"Tutorial", stage}};
		_endWithArgsImpl("Tutorial stage", args);
	}

	static public void EndEventSimple(string eventType)
	{
		_endSimpleImpl(eventType);
	}

	static public void EndEventWithArgs(string eventType, Dictionary<string, string> args)
	{
		_endWithArgsImpl(eventType, args);
	}

	static public void LogButtonPressed(string buttonName)
	{
		// For example, "Play" becomes "Play button pressed".
		_logSimpleImpl(buttonName + " button pressed");
	}

	static public void LogPurchaseTrying(string purchaseID, string buyFrom)
	{
		Dictionary<string, string> args = new Dictionary<string, string> { {"PurchaseID", purchaseID}, {"BuyFrom", buyFrom} };
		_logWithArgsImpl("Try to purchase item from", args);
	}

	static public void LogPurchaseSuccessful(string id)
	{
		_logSimpleImpl(id + " Successful");
	}

	static public void LogPurchaseCancelled(string note)
	{
		Dictionary<string, string> args = new Dictionary<string, string> { {"Note", note } };
		_logWithArgsImpl("Item purchase Cancelled", args);
	}

	static public void LogPurchaseFailed(string error)
	{
		Dictionary<string, string> args = new Dictionary<string, string> { {"Error", error} };
		_logWithArgsImpl("Item purchase Failed", args);
	}

	static public void MissionCompteleEvent(int missionID, int stars)
	{
		Dictionary<string, string> args = new Dictionary<string, string> { {"MissionID", missionID.ToString()}, {"Stars", stars.ToString()}};
		_logWithArgsImpl("Mission completed", args);
	}

	static public void LogFacebook(string action)
	{
		Dictionary<string, string> args = new Dictionary<string, string> { {"ACTION:", action}};
		_logWithArgsImpl("Facebook", args);
	}

	static public void LogTwitter(string action)
	{
		Dictionary<string, string> args = new Dictionary<string, string> { { "ACTION:", action } };
		_logWithArgsImpl("Twitter", args);
	}

	/// <summary>
	/// These four helpers hold the only reachability test, so any log or end call made while
	/// offline never reaches _nf.
	/// </summary>
	static private void _logSimpleImpl(string eventType, bool timed = false)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			_nf.LogEvent(eventType, timed);
		}
	}

	static private void _logWithArgsImpl(string eventType, Dictionary<string, string> args, bool timed = false)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{	
			_nf.LogEvent(eventType, args, timed);
		}
	}
	static private void _endSimpleImpl(string eventType)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			_nf.EndTimedEvent(eventType);
		}
	}

	static private void _endWithArgsImpl(string eventType, Dictionary<string, string> args)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			_nf.EndTimedEvent(eventType, args);
		}
	}
}
