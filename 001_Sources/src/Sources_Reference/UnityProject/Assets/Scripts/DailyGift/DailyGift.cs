using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A calendar of daily rewards, one a day, kept in PlayerPrefs.
	/// currentStep is the index of the next day to claim; it is ready once a calendar day has passed since the last claim.
	/// Missing a day starts the calendar again at its first day; after the last day it starts again too.
	/// </summary>
	[CreateAssetMenu(fileName = "DailyGift", menuName = "Daily Reward/Daily Gift", order = 0)]
	public class DailyGift : ScriptableObject
	{
		private const string CURRENT_STEP_KEY = "dailyGiftStep";
		private const string HAS_REWARD_KEY = "dailyGiftHasReward";
		private const string LAST_SESSION_KEY = "dailyGiftLastSession";

		private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		[SerializeField]
		private DailyGiftReward[] _dailyGiftRewards;

		public DailyGiftReward[] dailyGiftRewards
		{
			get { return _dailyGiftRewards; }
		}

		public int currentStep
		{
			get { return PlayerPrefs.GetInt(CURRENT_STEP_KEY, 0); }
			private set { PlayerPrefs.SetInt(CURRENT_STEP_KEY, value); }
		}

		// Local time of the last claim (the epoch when nothing was ever claimed).
		private DateTime lastSession
		{
			get { return EPOCH.AddSeconds(PlayerPrefs.GetInt(LAST_SESSION_KEY, 0)).ToLocalTime(); }
		}

		public int GetCurrentRewardStep()
		{
			return currentStep;
		}

		public bool IsFirstSession()
		{
			return !PlayerPrefs.HasKey(HAS_REWARD_KEY);
		}

		public bool HasReward()
		{
			return PlayerPrefs.GetInt(HAS_REWARD_KEY, 0) != 0;
		}

		public void HasReward(bool hasReward)
		{
			PlayerPrefs.SetInt(HAS_REWARD_KEY, hasReward ? 1 : 0);
		}

		public void EnableDailyGift()
		{
			HasReward(true);
			RegularUpdateDailyGift();
		}

		public void RegularUpdateDailyGift()
		{
			if (GetDaysSinceLastSession() > 1)
			{
				currentStep = 0;
			}
		}

		public int GetDaysSinceLastSession()
		{
			return (DateTime.Now.Date - lastSession.Date).Days;
		}

		// Zero once the next reward is ready.
		public TimeSpan GetTimeSpanUntilNextReward()
		{
			TimeSpan remainingTime = lastSession.Date.AddDays(1) - DateTime.Now;
			return remainingTime > TimeSpan.Zero ? remainingTime : TimeSpan.Zero;
		}

		public void GiveReward()
		{
			int step = currentStep;

			_dailyGiftRewards[step].GiveReward(step);

			currentStep = (step + 1) % _dailyGiftRewards.Length;
			PlayerPrefs.SetInt(LAST_SESSION_KEY, (int)(DateTime.UtcNow - EPOCH).TotalSeconds);
			HasReward(false);
			PlayerPrefs.Save();
		}
	}
}
