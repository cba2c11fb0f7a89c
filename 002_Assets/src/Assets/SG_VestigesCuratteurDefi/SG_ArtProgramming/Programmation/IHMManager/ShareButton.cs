using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A button that shares GetText() through the device's share sheet.
	/// By default the text is the share key's text formatted with the game title ({0}) and the store url ({1}).
	/// </summary>
	public class ShareButton : ButtonController
	{
		[SerializeField]
		protected LocalizationKey _shareLocalizationKey;

		protected override void Awake()
		{
			base.Awake();
			_button.onClick.AddListener(OnShareButtonClicked);
		}

		protected virtual string GetText()
		{
			var viral = ViralityManager.instance;
			return string.Format(LocalizationManager.instance.HardGetLocalizedString(_shareLocalizationKey), viral.nonWsTitle, viral.storeUrl);
		}

		private void OnShareButtonClicked()
		{
			ViralityManager.instance.Share(GetText());
		}
	}
}
