using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class SettingsPopup : Popup
	{
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
		[SerializeField]
		GameObject _settingsBtns;

		[SerializeField]
		Transform _parentChangeLanguage;
		[SerializeField]
		ChangeLanguageItem _templateFlag;
#pragma warning restore CS0649 // Field is never assigned to, and will always have its default value null

		/// <summary>
		/// It stocks the instantiated flag used to change language
		/// </summary>
		List<ChangeLanguageItem> instantiatedItems = new List<ChangeLanguageItem>();

		protected override void OnShow()
		{
			LocalizationManager.instance.SetStringToText(LocalizationKey.Common_Settings, _titleTextUI);
			LocalizationManager.instance.SetStringToText(LocalizationKey.Popup_Close, _mainBtnText);

			SetUIElementsActive(true, false, true, false);

			_settingsBtns.SetActive(true);

			_parentChangeLanguage.gameObject.SetActive(LocalizationManager.instance.canChangeLanguage);
		}

		protected override void OnInitialize()
		{
			// Flags are built once, at initialize. When language change is off, none are created
			// and the panel stays hidden.
			if (LocalizationManager.instance.canChangeLanguage)
			{
				var supportedlang = LocalizationManager.instance.supportedLanguages;

				//Already instantiated one during prefabs creation
				instantiatedItems.Add(_templateFlag);
				//Instantiate all the rest of language flag
				for (int i = instantiatedItems.Count; i < supportedlang.Length; i++)
				{
					// Starts at 1 because the template is reused as the first flag, giving one
					// item per supported language.
					instantiatedItems.Add(Instantiate(_templateFlag, _parentChangeLanguage));
				}

				//Init all language 
				for (int i = 0; i < instantiatedItems.Count; i++)
				{
					// Item i maps to supportedLanguages[i], so the flag order follows that array.
					instantiatedItems[i].SetItem(supportedlang[i].flagSprite, supportedlang[i].languageCode, OnClickLanguage);
				}

				//Select the current language
				SetLanguageSelected(LocalizationManager.instance.languageID);

				//Calculate total height of the layout
				var grid = _parentChangeLanguage.GetComponent<GridLayoutGroup>();
				// Float division makes a partial row count as a row, e.g. 5 flags with
				// constraintCount 3 give 2 rows.
				float rowCount = Mathf.Ceil(instantiatedItems.Count / (float)grid.constraintCount);
				// Rows, plus the gaps between them, plus vertical padding. For example, 2 rows
				// with cell 100, spacing 10 and padding 20 and 20 give 250.
				float size = grid.cellSize.y * rowCount + (grid.spacing.y * (rowCount - 1)) + grid.padding.bottom + grid.padding.top;
				_parentChangeLanguage.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
			}

			base.OnInitialize();
		}

		/// <summary>
		/// To do when selecting a language
		/// </summary>
		/// <param name="id">ID language - see LocalizationManager, supportedLanguages </param>
		void OnClickLanguage(string id)
		{
			// The manager switches the language first, then the flags are updated to match.
			LocalizationManager.instance.ChangeLanguage(id);

			SetLanguageSelected(id);
		}

		/// <summary>
		/// Change the selection status of languages flags
		/// </summary>
		/// <param name="idSelected">Id of the selected language</param>
		void SetLanguageSelected(string idSelected)
		{
			foreach (var item in instantiatedItems)
			{
				item.SetItemSelected(item.GetIDLanguage() == idSelected);
			}
		}

		public override void OnClose()
		{
			// Hidden on close. OnShow turns it back on only when language change is allowed.
			_parentChangeLanguage.gameObject.SetActive(false);
		}
	}
}
