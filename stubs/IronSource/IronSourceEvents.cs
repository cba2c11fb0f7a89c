// Stand-in for the IronSource SDK's IronSourceEvents (global namespace): the rewarded-video events the game
// listens to. The Raise methods are the stand-in SDK's own (IronSource.showRewardedVideo raises them).
using System;

public static class IronSourceEvents
{
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement)
	{
		if (onRewardedVideoAdRewardedEvent != null)
		{
			onRewardedVideoAdRewardedEvent(placement);
		}
	}

	internal static void RaiseRewardedVideoAdClosed()
	{
		if (onRewardedVideoAdClosedEvent != null)
		{
			onRewardedVideoAdClosedEvent();
		}
	}
}
