/*
 * Schedules and cancels device reminders through ELANManager; the first constructed instance
 * becomes Singleton and any later construction throws.
 */
using System;

public class NotificationManager
{
	public NotificationManager()
	{
		if (Singleton == null)
		{
			Singleton = this;
			OnCreate();
		}
		else
		{
			throw new Exception();
		}
	}

	public static NotificationManager Singleton
	{
		get;
		private set;
	}

	void OnCreate()
	{
	}

	public void OnUpdate()
	{
	}

	public void RemoveAllLocalNotifications()
	{
		ELANManager.CancelAllNotifications();
	}

	public void AddLocalNotifications(string str, DateTime date)
	{
		string prefix = string.Empty;
		// When ZalsaRixSDK is enabled, the title key becomes ZalsarixNotificationTitle.
		if (ZalsaRixSDK.IsEnable())
		{
			prefix = "Zalsarix";
		}

		string title = Localization.Get(prefix + "NotificationTitle");

		// Delay is the whole number of seconds until date, truncated: a date 90.7 seconds ahead
		// gives 90.
		ELANManager.sendParametrizedNotification(new ELANNotification()
		{
			message = str,
			title = title,
			useSound = true,
			useVibration = true,
			delay = (int)(date - DateTime.Now).TotalSeconds,
		});
	}
}
