using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The unlimited wheel: a free spin every fixed period (kept in PlayerPrefs), and a spin for each rewarded video.
	/// A spin gives its reward at once.
	/// </summary>
	[CreateAssetMenu(fileName = "UnlimitedFortuneWheelContainer", menuName = "Fortune Wheel/Unlimited Fortune Wheel Container", order = 2)]
	public class UnlimitedFortuneWheelContainer : ScriptableObject
	{
		private const string LAST_FREE_SPIN_KEY = "unlimitedWheelLastFreeSpin";

		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		[SerializeField] private FortuneWheel _wheel;
		[SerializeField] private float _freeSpinPeriodInHours = 4f;

		[NonSerialized] private bool _hasRewardedSpin;

		public FortuneWheel wheel
		{
			get { return _wheel; }
		}

		public bool IsFreeSpinAvailable()
		{
			return _hasRewardedSpin || GetRemainingTimeUntilNextFreeSpin() <= TimeSpan.Zero;
		}

		public TimeSpan GetRemainingTimeUntilNextFreeSpin()
		{
			DateTime nextFreeSpin = EPOCH.AddSeconds(PlayerPrefs.GetInt(LAST_FREE_SPIN_KEY, 0)).AddHours(_freeSpinPeriodInHours);
			TimeSpan remainingTime = nextFreeSpin - DateTime.UtcNow;

			return remainingTime > TimeSpan.Zero ? remainingTime : TimeSpan.Zero;
		}

		public FortuneWheelReward Spin()
		{
			if (_hasRewardedSpin)
			{
				_hasRewardedSpin = false;
			}
			else
			{
				PlayerPrefs.SetInt(LAST_FREE_SPIN_KEY, (int)(DateTime.UtcNow - EPOCH).TotalSeconds);
				PlayerPrefs.Save();
			}

			FortuneWheelReward reward = _wheel.Spin();
			reward.Claim();

			return reward;
		}

		/// <summary>
		/// Plays a rewarded video that earns one spin. Returns false when no video can be shown.
		/// </summary>
		public bool WatchRewardedVideo(Action<bool> onComplete)
		{
			return AdsManager.instance.ShowRewardedVideo(result =>
			{
				_hasRewardedSpin = result;
				onComplete(result);
			});
		}
	}
}
