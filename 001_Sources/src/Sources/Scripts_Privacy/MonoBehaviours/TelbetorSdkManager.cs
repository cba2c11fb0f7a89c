using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The GDPR consent flow: until the player has answered, the consent popup is shown at start (onShowGdprPopup);
	/// the answer is kept and announced (onGdprConsent).
	/// </summary>
	public class TelbetorSdkManager : SingletonMB<TelbetorSdkManager>
	{
		private const string GDPR_CONSENT_KEY = "GdprConsent";

		public static event Action onShowGdprPopup;
		public static event Action<bool> onGdprConsent;

		public bool isShowingGdprPopup { get; private set; }

		void Start()
		{
			if (!PlayerPrefs.HasKey(GDPR_CONSENT_KEY))
			{
				ShowGdprPopup();
			}
		}

		private void ShowGdprPopup()
		{
			isShowingGdprPopup = true;

			if (onShowGdprPopup != null)
			{
				onShowGdprPopup();
			}
		}

		/// <summary>The consent popup's answer.</summary>
		public void SetGdprConsent(bool consent)
		{
			PlayerPrefs.SetInt(GDPR_CONSENT_KEY, consent ? 1 : 0);
			PlayerPrefs.Save();
			isShowingGdprPopup = false;

			if (onGdprConsent != null)
			{
				onGdprConsent(consent);
			}
		}
	}
}
