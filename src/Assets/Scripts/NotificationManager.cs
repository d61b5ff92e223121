/*
 * Schedules four local notifications when the app pauses, each seven days after the one before.
 * Setting up or resuming cancels every pending notification.
 */
using UnityEngine;
using System;

public class NotificationManager : MonoBehaviour
{
	private const int INTERVAL = 7;
	private const string TITLE = "God of Light";

	public static void SetUp()
	{
		ELANManager.CancelAllNotifications();
	}

	public static void OnPause(bool pause)
	{
		if (pause)
		{
			var now = DateTime.Now;
			var targetDate = now.AddDays(INTERVAL);
			// Both shifts end at 19:00. At 23:30, adding 11 hours gives 10:30 the next day, and
			// Hour + 9 gives 19:00. At 8:15, adding 2 hours gives 10:15, which becomes 19:00.
			// Hours 10 to 21 keep the current time of day.
			if (targetDate.Hour >= 22)
			{
				targetDate = targetDate.AddHours(34 - targetDate.Hour);
				targetDate = new DateTime(targetDate.Year, targetDate.Month, targetDate.Day, targetDate.Hour + 9, 0, 0);
			}
			else if (targetDate.Hour < 10)
			{
				targetDate = targetDate.AddHours(10 - now.Hour);
				targetDate = new DateTime(targetDate.Year, targetDate.Month, targetDate.Day, targetDate.Hour + 9, 0, 0);
			}
			// The integer Range(1, 4) picks text key 1, 2 or 3, and the delay is in seconds from
			// now.
			ELANManager.SendNotification(TITLE, LocaleManager.GetText("LocalNotification" + UnityEngine.Random.Range(1, 4)), (long)(targetDate - now).TotalSeconds);

			// Later delays are still measured from now, so they grow by seven days each time.
			for (int i = 0; i < 3; i++)
			{
				targetDate = targetDate.AddDays(INTERVAL);
				ELANManager.SendNotification(TITLE, LocaleManager.GetText("LocalNotification" + UnityEngine.Random.Range(1, 4)), (long)(targetDate - now).TotalSeconds);
			}
		}
		else
		{
			SetUp();
		}
	}

	public void LaunchByLocalNotification()
	{
	}

	public void LaunchByRemoteNotification()
	{
	}
}
