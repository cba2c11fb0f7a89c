/*
 * Daily gift reward asset that adds a fixed currency amount, then queues the currency popup set to
 * that amount.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	[CreateAssetMenu(fileName = "CurrencyReward", menuName = "Daily Reward/Currency", order = 0)]
	public class CurrencyReward : DailyGiftReward
	{
		[SerializeField]
		private int _amount;

		public int amount
		{
			get { return _amount; }
		}

		public override void GiveReward(int step)
		{
			StatsManager.instance.AddCurrency(_amount, false);

			CurrencyPopup popup = PopupView.GetPopup<CurrencyPopup>();
			popup.SetAmount(_amount);
			// Queued, the popup waits until earlier popups close; if it is already showing or
			// queued, it is not added again.
			PopupView.QueuePopup(popup);
		}
	}
}
