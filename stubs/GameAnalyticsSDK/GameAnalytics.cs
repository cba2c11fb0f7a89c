// Stand-in for the GameAnalytics Unity SDK (namespace GameAnalyticsSDK): the calls the game makes.
// Nothing is sent anywhere: initializing and logging an event print what the SDK would send.
using System.Collections.Generic;
using System.Linq;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static bool initialized { get; private set; }

		/// <summary>The design events logged since start, in order (event id, then its fields or null).</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static void Initialize()
		{
			initialized = true;
			UnityEngine.Debug.Log("[GameAnalytics] initialized");
		}

		public static void NewDesignEvent(string eventName, IDictionary<string, object> fields)
		{
			loggedEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, fields));

			string printedFields = fields == null ? string.Empty : " {" + string.Join(", ", fields.Select(f => f.Key + ": " + f.Value)) + "}";
			UnityEngine.Debug.Log("[GameAnalytics] design event: " + eventName + printedFields);
		}
	}
}
