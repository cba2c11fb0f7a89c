/*
 * Tracks whether a cross-promo square counts as shown. While any popup is open the square is
 * hidden, and when that popup closes it is shown again if the last game-over ad was a cross-promo.
 * While enabled, the component listens only for the popup show event; after a show it listens only
 * for the close, so each show/close pair toggles it once.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class CrossPromoSquare : MonoBehaviour
	{
		bool _isShowingSquare;

		Camera _uiCamera;

		void Awake()
		{
			_uiCamera = GetComponentInParent<Canvas>().rootCanvas.worldCamera;
		}

		void OnEnable()
		{
			PopupView.onPopupShow += OnPopupShow;
		}

		void OnPopupShow()
		{
			Hide();

			PopupView.onPopupShow -= OnPopupShow;
			PopupView.onPopupClose += OnPopupClose;
		}

		void OnPopupClose()
		{
			PopupView.onPopupClose -= OnPopupClose;
			PopupView.onPopupShow += OnPopupShow;

			if (GameOverManager.instance.lastAd == GameOverAd.CrossPromo)
			{
				Show();
			}
		}

		void OnDisable()
		{
			PopupView.onPopupShow -= OnPopupShow;
			PopupView.onPopupClose -= OnPopupClose;
			Hide();
		}

		public void Show()
		{
			if (AdsManager.instance.IsAdsDisabled())
			{
				return;
			}

			_isShowingSquare = true;

			// With no UI camera, as on an overlay canvas, the world position is taken directly as
			// the screen position.
			Vector2 position = _uiCamera != null ? _uiCamera.WorldToScreenPoint(transform.position) : transform.position;
		}

		public void Hide()
		{
			if (_isShowingSquare)
			{
				_isShowingSquare = false;
			}
		}
	}
}
