// Stand-in for the Android local-notification plugin (Simple Android Notifications, customized): the parameters
// of a custom notification.
using System;
using UnityEngine;

public class NotificationParams
{
	public int Id;
	public TimeSpan Delay;
	public string Title;
	public string Message;
	public string Ticker;
	public bool Sound;
	public bool Vibrate;
	public bool Light;
	public Color SmallIconColor;
	public string LargeIcon;
}
