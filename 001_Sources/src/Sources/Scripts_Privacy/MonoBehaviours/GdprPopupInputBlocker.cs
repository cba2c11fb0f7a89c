/*
 * Enables a blocking canvas while the GDPR popup is up and disables it once consent is answered,
 * whatever the answer; on Android the object destroys itself in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	[RequireComponent(typeof(Image))]
	public class GdprPopupInputBlocker : MonoBehaviour
	{
		private Canvas _canvas;

		void Awake()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Destroy(gameObject);
				return;
			}

			_canvas = GetComponent<Canvas>();
			_canvas.enabled = false;

			TelbetorSdkManager.onShowGdprPopup += BlockInputs;
			TelbetorSdkManager.onGdprConsent += AllowInputs;

			// Covers a popup that was already showing before these subscriptions were made.
			if (TelbetorSdkManager.instance.isShowingGdprPopup)
			{
				BlockInputs();
			}
		}

		void AllowInputs(bool consent)
		{
			_canvas.enabled = false;
		}

		void BlockInputs()
		{
			_canvas.enabled = true;
		}
	}
}
