// Stand-in for the ELAN local notifications plugin: the scheduled notifications are kept in memory until cancelled.
using System.Collections.Generic;

public static class ELANManager
{
	public class Notification
	{
		public string message;
		public long delaySeconds;
	}

	public static readonly List<Notification> scheduled = new List<Notification>();

	static ELANManager()
	{
		UnityEngine.Host.OnReset += scheduled.Clear;
	}

	public static void SendNotification(string title, string message, long delaySeconds)
	{
		scheduled.Add(new Notification { message = message, delaySeconds = delaySeconds });
	}

	public static void CancelAllNotifications()
	{
		scheduled.Clear();
	}
}
