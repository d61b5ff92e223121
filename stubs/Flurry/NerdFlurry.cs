// Stand-in for the NerdFlurry analytics plugin: sessions, events, timed events and their ends recorded in memory (static, shared by every NerdFlurry).
using System.Collections.Generic;

public class NerdFlurry
{
	public class LoggedEvent
	{
		public string name;
		public Dictionary<string, string> parameters;
		public bool timed;
		public bool ended;
		public Dictionary<string, string> endParameters;
	}

	public static readonly List<string> sessionKeys = new List<string>();
	public static readonly List<LoggedEvent> events = new List<LoggedEvent>();
	public static int endedSessions { get; private set; }
	public static bool isSessionOpen { get; private set; }

	static NerdFlurry()
	{
		UnityEngine.Host.OnReset += ResetStandIn;
	}

	public void StartSession(string apiKey)
	{
		sessionKeys.Add(apiKey);
		isSessionOpen = true;
	}

	public void EndSession()
	{
		if (isSessionOpen)
			endedSessions++;
		isSessionOpen = false;
	}

	public void LogEvent(string eventName, bool isTimed)
	{
		LogEvent(eventName, null, isTimed);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		events.Add(new LoggedEvent { name = eventName, parameters = parameters, timed = isTimed });
	}

	public void EndTimedEvent(string eventName)
	{
		EndTimedEvent(eventName, null);
	}

	public void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		LoggedEvent open = events.FindLast(e => e.name == eventName && e.timed && !e.ended);
		if (open != null)
		{
			open.ended = true;
			open.endParameters = parameters;
		}
	}

	public static void ResetStandIn()
	{
		sessionKeys.Clear();
		events.Clear();
		endedSessions = 0;
		isSessionOpen = false;
	}
}
