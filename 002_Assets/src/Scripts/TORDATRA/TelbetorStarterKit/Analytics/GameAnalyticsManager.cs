/*
 * A singleton component that initializes the GameAnalytics SDK when it starts.
 */
using TORDATRA.TelbetorStarterKit;
public class GameAnalyticsManager : SingletonMB<GameAnalyticsManager>
{
	void Start()
	{
		GameAnalyticsSDK.GameAnalytics.Initialize();
	}
}
