/*
 * The first spin picks a currency reward and the bonus spin picks a multiplier reward carrying
 * that earlier amount. Clear builds the combined reward list once, currency entries first and then
 * multipliers; until Clear runs, GetAvailableRewards returns null.
 */
using UnityEngine;

using System.Collections.Generic;

namespace TORDATRA.TelbetorStarterKit
{
	[CreateAssetMenu(fileName = "MultipliedCurrencyWheel", menuName = "Fortune Wheel/Multiplied Currency Wheel", order = 1)]
	public class MultipliedCurrencyWheel : FortuneWheel
	{
		protected FortuneWheelReward[] _rewards;

		[SerializeField] protected MultipliableCurrencyWheelReward[] _currencyRewards;
		[SerializeField] protected MultipliableCurrencyWheelReward[] _multiplierRewards;

		protected MultipliableCurrencyWheelReward _lastReward;

		public override void Clear()
		{
			base.Clear();

			if (_rewards == null)
			{
				_rewards = new FortuneWheelReward[_currencyRewards.Length + _multiplierRewards.Length];
				for (int i = 0; i < _currencyRewards.Length; i++)
				{
					// Each currency reward learns where the multipliers start in the combined
					// list. For example, 4 currency and 3 multiplier rewards give 4.
					_currencyRewards[i].firstMultiplierIndex = _currencyRewards.Length;
					_rewards[i] = _currencyRewards[i];
				}

				for (int i = 0; i < _multiplierRewards.Length; i++)
					_rewards[_currencyRewards.Length + i] = _multiplierRewards[i];
			}

			_lastReward = null;
		}

		public override IList<FortuneWheelReward> GetAvailableRewards()
		{
			return _rewards;
		}

		protected override FortuneWheelReward OnSpin()
		{
			if (!bonusSpinFlag)
			{
				var reward = RandomPicker.Pick(_currencyRewards);
				_lastReward = reward;
				return reward;
			}
			else
			{
				var reward = RandomPicker.Pick(_multiplierRewards);
				// This relies on a first spin since Clear having set _lastReward.
				reward.currencyAmount = _lastReward.currencyAmount;
				return reward;
			}
		}
	}
}
