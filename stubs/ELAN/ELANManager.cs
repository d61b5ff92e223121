// Stand-in for the ELAN local notifications plugin: notifications scheduled and cancelled are recorded in memory.
using System.Collections.Generic;

public static class ELANManager
{
	public class Notification
	{
		public string title;
		public string message;
		public long delaySeconds;
	}

	public static readonly List<Notification> scheduled = new List<Notification>();
	public static readonly List<Notification> cancelled = new List<Notification>();

	static ELANManager()
	{
		UnityEngine.Host.OnReset += ResetStandIn;
	}

	public static void SendNotification(string title, string message, long delaySeconds)
	{
		scheduled.Add(new Notification { title = title, message = message, delaySeconds = delaySeconds });
	}

	public static void CancelAllNotifications()
	{
		cancelled.AddRange(scheduled);
		scheduled.Clear();
	}

	public static void ResetStandIn()
	{
		scheduled.Clear();
		cancelled.Clear();
	}
}
