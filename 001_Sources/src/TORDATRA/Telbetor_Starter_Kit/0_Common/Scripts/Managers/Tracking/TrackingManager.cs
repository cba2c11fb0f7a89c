using System.Collections.Generic;
using GameAnalyticsSDK;

namespace TORDATRA.TelbetorStarterKit.Tracking
{
	/// <summary>
	/// Sends the game's events to the analytics SDK.
	/// </summary>
	public class TrackingManager : SingletonMB<TrackingManager>
	{
		public void LogEvent(string eventName, Dictionary<string, object> parameters)
		{
			GameAnalytics.NewDesignEvent(eventName, parameters);
		}
	}
}
