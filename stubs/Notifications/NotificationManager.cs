// Stand-in for the Android local-notification plugin (Simple Android Notifications, customized with a scheduled-id
// list and CancelAllNotifications). Nothing reaches a device: scheduling records the notification and prints it with
// its delay, cancelling clears the record and prints it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationManager
{
	private static readonly List<NotificationParams> _scheduled = new List<NotificationParams>();

	/// <summary>The notifications scheduled and not cancelled, in the order they were sent.</summary>
	public static IReadOnlyList<NotificationParams> scheduled => _scheduled;

	public static bool initialized { get; private set; }

	public static void Init()
	{
		initialized = true;
		Debug.Log("[Notifications] initialized (permission to notify asked)");
	}

	/// <summary>Schedules a notification; its id is one that neither scheduledIds nor a pending notification holds.</summary>
	public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, bool withAppIcon, List<int> scheduledIds)
	{
		int id;
		do
		{
			id = UnityEngine.Random.Range(0, int.MaxValue);
		}
		while (scheduledIds.Contains(id) || _scheduled.Exists(n => n.Id == id));

		return SendCustom(new NotificationParams
		{
			Id = id,
			Delay = delay,
			Title = title,
			Message = message,
			Ticker = message,
			Sound = true,
			Vibrate = true,
			Light = true,
			SmallIconColor = smallIconColor,
			LargeIcon = withAppIcon ? "app_icon" : string.Empty
		});
	}

	public static int SendCustom(NotificationParams notificationParams)
	{
		_scheduled.RemoveAll(n => n.Id == notificationParams.Id);
		_scheduled.Add(notificationParams);
		Debug.Log(string.Format("[Notifications] scheduled #{0} in {1:c}: {2} - {3}", notificationParams.Id, notificationParams.Delay, notificationParams.Title, notificationParams.Message));
		return notificationParams.Id;
	}

	public static void CancelAllNotifications()
	{
		Debug.Log(string.Format("[Notifications] cancelled all ({0} scheduled)", _scheduled.Count));
		_scheduled.Clear();
	}
}
