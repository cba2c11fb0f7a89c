// Stand-in for the IronSource ad mediation SDK's IronSource agent (global namespace): the calls the game makes.
// No ad network is reached. A rewarded video is available (unless the host says none is) and "shown" at once: the SDK
// prints it and reports it watched (IronSourceEvents rewarded, then closed). An interstitial is "shown" by printing it.
using UnityEngine;

public class IronSource
{
	static readonly IronSource _agent = new IronSource();

	public static IronSource Agent
	{
		get { return _agent; }
	}

	public void validateIntegration()
	{
		Debug.Log("[IronSource stand-in] validateIntegration: no ad network to validate.");
	}

	/// <summary>Host: whether a rewarded video can be shown (false stands for a device with no video to show).</summary>
	public static bool rewardedVideoAvailable = true;

	public bool isRewardedVideoAvailable()
	{
		return rewardedVideoAvailable;
	}

	public void showRewardedVideo()
	{
		Debug.Log("[IronSource stand-in] Rewarded video shown and watched.");
		IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement());
		IronSourceEvents.RaiseRewardedVideoAdClosed();
	}

	public void showInterstitial()
	{
		Debug.Log("[IronSource stand-in] Interstitial shown.");
	}
}
