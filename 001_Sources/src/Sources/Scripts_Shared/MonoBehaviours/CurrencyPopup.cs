/*
 * Popup showing a currency amount that must be set through SetAmount before Show. The amount goes
 * into the reward text when that key exists, or is shown as a bare number otherwise, and the title
 * and additional button are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class CurrencyPopup : Popup
	{
		[SerializeField]
		protected LocalizationKey _rewardTextId;
		[SerializeField]
		protected LocalizationKey _buttonTextId;

		protected int _currencyAmount;

		public void SetAmount(int amount)
		{
			_currencyAmount = amount;
		}

		protected void Format(Text text)
		{
			if (LocalizationManager.instance.IsKeyExistant(_rewardTextId))
			{
				LocalizationManager.instance.SetStringToText(_rewardTextId, text, _currencyAmount);
			}
			else
			{
				// For example, an amount of 50 with no reward key displays just "50".
				LocalizationManager.instance.SetStringUnTranslated(_currencyAmount.ToString(), text);
			}
		}

		#region implemented abstract & virtual members

		protected override void OnShow()
		{
			Format(_contentTextUI);
			LocalizationManager.instance.SetStringToText(_buttonTextId, _mainBtnText);

			SetUIElementsActive(false, true, true, false);
		}

		#endregion
	}
}
