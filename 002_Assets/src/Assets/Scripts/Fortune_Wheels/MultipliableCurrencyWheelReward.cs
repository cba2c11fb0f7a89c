using System;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A coin slice (currencyAmount coins) or a multiplier slice (multiplier times the coins won by the spin before,
	/// which the wheel copies into currencyAmount).
	/// </summary>
	[Serializable]
	public class MultipliableCurrencyWheelReward : FortuneWheelReward
	{
		public int currencyAmount;
		public int multiplier = 1;

		[NonSerialized]
		public int firstMultiplierIndex;

		public int totalAmount
		{
			get { return currencyAmount * multiplier; }
		}

		public override void Claim()
		{
			StatsManager.instance.AddCurrency(totalAmount);
		}

		public override string ToString()
		{
			return multiplier > 1 ? "x" + multiplier : currencyAmount.ToString();
		}
	}
}
