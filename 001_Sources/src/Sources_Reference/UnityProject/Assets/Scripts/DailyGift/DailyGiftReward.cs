using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The reward of one day of the daily gift.
	/// </summary>
	public abstract class DailyGiftReward : ScriptableObject
	{
		public abstract void GiveReward(int step);
	}
}
