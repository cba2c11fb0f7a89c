using System.Collections;
using System.IO;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Hands share texts and screenshots to the device's share sheet.
	/// </summary>
	public class ViralityManager : SingletonMB<ViralityManager>
	{
		private const string SCREENSHOT_FILE_NAME = "SpinnyGunScreenshot.png";

		#region Fields

		[SerializeField]
		private string _storeUrl;

		/// <summary>The game's title without white spaces (a hashtag).</summary>
		[SerializeField]
		private string _nonWsTitle;

		/// <summary>Formatted with the score ({0}), the game title ({1}) and the store url ({2}).</summary>
		[SerializeField]
		private LocalizationKey _scoreShareLocalizationKey;

		#endregion


		#region Properties

		public string storeUrl
		{
			get { return _storeUrl; }
		}

		public string nonWsTitle
		{
			get { return _nonWsTitle; }
		}

		#endregion


		#region Sharing

		public void Share(int score)
		{
			Share(GetScoreText(score));
		}

		public void Share(string text)
		{
			new NativeShare().SetText(text).Share();
		}

		/// <summary>Takes a screenshot and shares it with the current score's text.</summary>
		public void CaptureScreenshot()
		{
			StartCoroutine(CaptureAndShareScreenshot());
		}

		private IEnumerator CaptureAndShareScreenshot()
		{
			ScreenCapture.CaptureScreenshot(SCREENSHOT_FILE_NAME);

			// The screenshot is written at the end of the frame
			yield return new WaitForEndOfFrame();

			new NativeShare()
				.AddFile(Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE_NAME))
				.SetText(GetScoreText(StatsManager.instance.currentScore))
				.Share();
		}

		private string GetScoreText(int score)
		{
			return string.Format(LocalizationManager.instance.HardGetLocalizedString(_scoreShareLocalizationKey), score, _nonWsTitle, _storeUrl);
		}

		#endregion
	}
}
