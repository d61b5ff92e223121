// Stand-in for the NerdFlurry analytics plugin: whether a session is open, and events (timed ones until ended) recorded in memory (static, shared by every NerdFlurry).
using System.Collections.Generic;

public class NerdFlurry
{
	public class LoggedEvent
	{
		public string name;
		public Dictionary<string, string> parameters;
		public bool timed;
		public bool ended;
	}

	public static readonly List<LoggedEvent> events = new List<LoggedEvent>();
	public static bool isSessionOpen { get; private set; }

	static NerdFlurry()
	{
		UnityEngine.Host.OnReset += ResetStandIn;
	}

	public void StartSession(string apiKey)
	{
		isSessionOpen = true;
	}

	public void EndSession()
	{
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

	public void EndTimedEvent(string eventName, Dictionary<string, string> parameters = null)
	{
		LoggedEvent open = events.FindLast(e => e.name == eventName && e.timed && !e.ended);
		if (open != null)
			open.ended = true;
	}

	private static void ResetStandIn()
	{
		events.Clear();
		isSessionOpen = false;
	}
}
