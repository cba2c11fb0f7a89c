/*
 * A UI Text whose string comes from a localization key and is refreshed when the language changes.
 * In play mode it subscribes to the manager's language-change event in Awake, and it also
 * refreshes on every enable. A refresh is skipped when the language matches the one applied last.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class LocalizedText : Text
	{
		#region Fields

		[SerializeField]
		[FormerlySerializedAs("_localizationId")]
		private LocalizationKey _localizationId;

		[SerializeField]
		[Tooltip("If checked, the text string should be filled manually and will not be based on the Localization Id.")]
		private bool _disableTranslation = false;

		/// <summary>
		/// Holds the last language applied; starting empty means the first refresh with any
		/// non-empty language id assigns the text.
		/// </summary>
		private string _prevLanguage = string.Empty;

		#endregion


		#region Mono

		protected override void Awake()
		{
			base.Awake();

			if (Application.isPlaying && LocalizationManager.instance != null)
			{
				LocalizationManager.instance.onLanguageChanged += UpdateText;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if (LocalizationManager.instance != null)
			{
				UpdateText(LocalizationManager.instance.languageID);
			}
		}

		#endregion


		#region Implementation

		private void UpdateText(string language)
		{
			// Possible to be destroyed at this point, do nothing if so
			if (this == null)
			{
				return;
			}

			// A text with translation disabled keeps its manual string, and a language equal to
			// the last one means the text is already current.
			if (_disableTranslation || language.Equals(_prevLanguage))
			{
				return;
			}

			_prevLanguage = language;

			text = LocalizationManager.instance.HardGetLocalizedString(_localizationId);
		}

		/// <summary>
		/// Returns the translated string without assigning it; DynamicFontInitializer uses this to
		/// know which characters to rasterize.
		/// </summary>
		public string GetLocalizedString()
		{
			return LocalizationManager.instance.HardGetLocalizedString(_localizationId);
		}

		#endregion
	}
}
