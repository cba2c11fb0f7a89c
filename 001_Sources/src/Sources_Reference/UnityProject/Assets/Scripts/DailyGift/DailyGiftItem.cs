/*
 * One row of the daily gift list. Both overloads write the 1-based day into a localized format
 * and, for currency rewards, write the amount; other reward types leave the currency text as it
 * is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class DailyGiftItem : MonoBehaviour
	{
		[SerializeField]
		protected Text _dayText;
		/// <summary>
		/// This key is stored as an int and passed to the localization call along with the day as
		/// the format argument.
		/// </summary>
		[SerializeField]
		protected int _formatLocalizationId;
		[SerializeField]
		protected Text _currencyText;

		public virtual void SetParameters(int day, DailyGiftReward reward, bool isToday)
		{
			if (_dayText != null)
			{
				LocalizationManager.instance.SetStringToText(_formatLocalizationId, _dayText, day);
			}

			CurrencyReward currencyReward;
			if (_currencyText != null)
			{
				// The as cast yields null both for non-currency rewards and for a null reward, so
				// either one skips the assignment.
				if ((currencyReward = reward as CurrencyReward) != null)
				{
					_currencyText.text = currencyReward.amount.ToString();
				}
			}
		}

		public virtual void SetParameters(int day, DailyGiftReward reward, int currentDayReward, TimeSpan timeSpanUntilReward)
		{
			if (_dayText != null)
			{
				LocalizationManager.instance.SetStringToText(_formatLocalizationId, _dayText, day);
			}

			CurrencyReward currencyReward;
			if (_currencyText != null)
			{
				if ((currencyReward = reward as CurrencyReward) != null)
				{
					_currencyText.text = currencyReward.amount.ToString();
				}
			}
		}
	}
}
