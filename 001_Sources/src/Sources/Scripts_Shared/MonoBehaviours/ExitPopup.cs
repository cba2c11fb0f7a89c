/*
 * Confirmation popup asking whether to quit, with Yes as the main button and No as the additional
 * one; the main button quits the application.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class ExitPopup : Popup
	{
		#region implemented abstract & virtual members

		protected override void OnShow()
		{
			LocalizationManager.instance.SetStringToText(LocalizationKey.Common_Quit, _contentTextUI);
			LocalizationManager.instance.SetStringToText(LocalizationKey.Common_Yes, _mainBtnText);
			LocalizationManager.instance.SetStringToText(LocalizationKey.Common_No, _additionalBtnText);


			SetUIElementsActive(false, true, true, true);
		}

		public override void OnMainButtonPressed()
		{
			Application.Quit();
		}

		#endregion
	}
}
