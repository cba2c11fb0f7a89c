/*
 * Popup with strings supplied by the caller. SetTexts stores them and OnShow writes them in,
 * hiding the title, content text or second button whose string is null. The main button is always
 * shown, labelled OK when no text was given.
 */
namespace TORDATRA.TelbetorStarterKit
{
	public sealed class SimplePopup : Popup
	{
		string _title;
		string _text;
		string _mainBtn;
		string _additionalBtn;

		public void SetTexts(string title, string text, string mainBtnText, string additionalBtnText)
		{
			_title = title;
			_text = text;
			_mainBtn = mainBtnText;
			_additionalBtn = additionalBtnText;
		}

		#region implemented abstract & virtual members

		protected override void OnShow()
		{
			_titleTextUI.text = _title;
			_contentTextUI.text = _text;
			_mainBtnText.text = _mainBtn ?? "OK";
			_additionalBtnText.text = _additionalBtn;

			SetUIElementsActive(_title != null, _text != null, true, _additionalBtn != null);
		}

		#endregion
	}
}
