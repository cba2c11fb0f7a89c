using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Shares the best score: the share key's text formatted with the score ({0}), the game title ({1}) and the store url ({2}).
	/// </summary>
	public class ScoreShareButton : ShareButton
	{
		protected override string GetText()
		{
			var viral = ViralityManager.instance;
			return string.Format(LocalizationManager.instance.HardGetLocalizedString(_shareLocalizationKey), StatsManager.instance.bestScore, viral.nonWsTitle, viral.storeUrl);
		}
	}
}
