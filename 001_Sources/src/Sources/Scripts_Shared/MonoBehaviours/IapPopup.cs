/*
 * Popup for in-app purchase feedback. It opens in loading mode by default, or in error mode
 * through ShowErrorPopup, and UpdatePopup later swaps its text for the outcome. _type returns to
 * Purchase on close, so only the show that follows ShowErrorPopup uses the error text.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class IapPopup : Popup
	{
		[SerializeField]
		protected LocalizationKey _loadingTextId;
		[SerializeField]
		protected LocalizationKey _errorTextId;
		[SerializeField]
		protected LocalizationKey _restoreTextId;
		[SerializeField]
		protected LocalizationKey _purchaseTextId;
		[SerializeField]
		protected LocalizationKey _buttonTextId;
		[SerializeField]
		protected LocalizationKey _restoreFailedId;


		IapPopupType _type;

		public void ShowErrorPopup()
		{
			_type = IapPopupType.Error;
			PopupView.ShowPopup<IapPopup>();
		}

		#region implemented abstract & virtual members

		protected override void OnShow()
		{
			bool isError = _type == IapPopupType.Error;

			LocalizationManager.instance.SetStringToText(isError ? _errorTextId : _loadingTextId, _contentTextUI);
			LocalizationManager.instance.SetStringToText(_buttonTextId, _mainBtnText);

			// In loading mode only the text is visible; the main button appears at once for an
			// error, or later when UpdatePopup runs.
			SetUIElementsActive(false, true, isError, false);
		}

		#endregion

		public void UpdatePopup(IapPopupType type)
		{
			LocalizationKey textId;
			switch (type)
			{
				case IapPopupType.Purchase:
					textId = _purchaseTextId;
					break;
				case IapPopupType.Restore:
					textId = _restoreTextId;
					break;
				case IapPopupType.Error:
					textId = _errorTextId;
					break;
				case IapPopupType.RestoreFailed:
					textId = _restoreFailedId;
					break;
				// Any type not listed falls back to the error text.
				default:
					textId = _errorTextId;
					break;
			}

			LocalizationManager.instance.SetStringToText(textId, _contentTextUI);
			// Every update shows the main button, whatever the type.
			_mainButton.gameObject.SetActive(true);
		}

		public override void OnClose()
		{
			_type = IapPopupType.Purchase;
		}
	}
}
