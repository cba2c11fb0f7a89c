using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Gives the texts of the current language. They are read from Localization.txt (shipped beside this file, copied
	/// under Data/ next to the game's assembly): a header line "KEY", then one language code a column; then one line a
	/// key, its name then its text in each language, tab-separated.
	/// </summary>
	public class LocalizationManager : SingletonMB<LocalizationManager>
	{
		[Serializable]
		public class SupportedLanguage
		{
			public string languageCode;
			public Sprite flagSprite;
		}

		private const string LANGUAGE_PREFS_KEY = "LocalizationLanguageID";
		private const string DATA_FILE_NAME = "Localization.txt";

		#region Fields

		[SerializeField]
		private SupportedLanguage[] _supportedLanguages;

		[SerializeField]
		private string _defaultLanguage = "en";

		[SerializeField]
		private bool _canChangeLanguage = true;

		public event Action<string> onLanguageChanged;

		/// <summary>The texts, by language code then by key.</summary>
		private Dictionary<string, Dictionary<LocalizationKey, string>> _texts;

		private string _languageID;

		/// <summary>The texts set through SetStringToText, by Text id: they are set again when the language changes.</summary>
		private readonly Dictionary<int, LocalizedUIText> _localizedUITexts = new Dictionary<int, LocalizedUIText>();

		#endregion


		#region Properties

		public SupportedLanguage[] supportedLanguages
		{
			get { return _supportedLanguages; }
		}

		public bool canChangeLanguage
		{
			get { return _canChangeLanguage && _supportedLanguages.Length > 1; }
		}

		public string languageID
		{
			get
			{
				if (_languageID == null)
				{
					_languageID = PlayerPrefs.GetString(LANGUAGE_PREFS_KEY, _defaultLanguage);
				}

				return _languageID;
			}
		}

		// Loaded on first use: texts may ask for their string before this manager's Awake.
		private Dictionary<LocalizationKey, string> currentTexts
		{
			get
			{
				if (_texts == null)
				{
					_texts = LoadTexts();
				}

				return _texts[languageID];
			}
		}

		#endregion


		#region Language

		public void ChangeLanguage(string languageCode)
		{
			_languageID = languageCode;
			PlayerPrefs.SetString(LANGUAGE_PREFS_KEY, languageCode);
			PlayerPrefs.Save();

			if (onLanguageChanged != null)
			{
				onLanguageChanged(languageCode);
			}

			foreach (LocalizedUIText localizedUIText in _localizedUITexts.Values)
			{
				localizedUIText.ReloadText();
			}
		}

		#endregion


		#region Strings

		/// <summary>The text of the key in the current language; the key's name when it has none.</summary>
		public string HardGetLocalizedString(LocalizationKey key)
		{
			string text;
			return currentTexts.TryGetValue(key, out text) ? text : key.ToString();
		}

		public string HardGetLocalizedString(int id)
		{
			return HardGetLocalizedString((LocalizationKey)id);
		}

		public bool IsKeyExistant(LocalizationKey key)
		{
			return currentTexts.ContainsKey(key);
		}

		/// <summary>Sets the key's text, formatted with args when there are some; it is set again on a language change.</summary>
		public void SetStringToText(LocalizationKey key, Text text, params object[] args)
		{
			var localizedUIText = new LocalizedUIText(key, args.Length > 0 ? args : null, text);
			_localizedUITexts[localizedUIText.GetID()] = localizedUIText;
			localizedUIText.ReloadText();
		}

		public void SetStringToText(int id, Text text, params object[] args)
		{
			SetStringToText((LocalizationKey)id, text, args);
		}

		/// <summary>Sets a text as it is: a language change leaves it alone.</summary>
		public void SetStringUnTranslated(string str, Text text)
		{
			_localizedUITexts.Remove(text.GetInstanceID());
			text.text = str;
		}

		#endregion


		#region Data

		private static Dictionary<string, Dictionary<LocalizationKey, string>> LoadTexts()
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(LocalizationManager).Assembly.Location), "Data", DATA_FILE_NAME);
			string[] lines = File.ReadAllLines(path);

			string[] languageCodes = lines[0].Split('\t');
			var texts = new Dictionary<string, Dictionary<LocalizationKey, string>>();
			for (int column = 1; column < languageCodes.Length; column++)
			{
				texts.Add(languageCodes[column], new Dictionary<LocalizationKey, string>());
			}

			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Length == 0)
				{
					continue;
				}

				string[] cells = lines[i].Split('\t');
				var key = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), cells[0]);
				for (int column = 1; column < languageCodes.Length; column++)
				{
					texts[languageCodes[column]].Add(key, cells[column]);
				}
			}

			return texts;
		}

		#endregion
	}
}
