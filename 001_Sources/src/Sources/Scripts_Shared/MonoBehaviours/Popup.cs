/*
 * Base class for popups driven by a PopupView. Initialize stores the view and calls OnInitialize,
 * and Show calls OnShow. Subclasses override these hooks to fill texts, choose which elements are
 * visible, and react to buttons or closing. Each hook is an empty virtual by default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public abstract class Popup : MonoBehaviour
	{
		[SerializeField]
		protected Text _titleTextUI;
		[SerializeField]
		protected Text _contentTextUI;
		[SerializeField]
		protected Button _mainButton;
		[SerializeField]
		protected Button _additionalButton;
		[SerializeField]
		protected Text _mainBtnText;
		[SerializeField]
		protected Text _additionalBtnText;
		/// <summary>
		/// Set per popup in the inspector, read through backButtonMode, and defaulting to
		/// MainButton.
		/// </summary>
		[SerializeField]
		PopupBackButtonMode _backButtonMode = PopupBackButtonMode.MainButton;
		public PopupBackButtonMode backButtonMode
		{
			get { return _backButtonMode; }
		}

		protected PopupView popupView { get; private set; }

		public void Initialize(PopupView popupView)
		{
			this.popupView = popupView;
			OnInitialize();
		}

		public void Show()
		{
			OnShow();
		}

		protected virtual void OnInitialize()
		{
			// Do nothing
		}

		protected virtual void OnShow()
		{
			// Do nothing
		}

		public virtual void OnMainButtonPressed()
		{
			//Do nothing
		}

		public virtual void OnAdditionalButtonPressed()
		{
			//Do nothing
		}

		public virtual void OnClose()
		{
			//Do nothing
		}

		/// <summary>
		/// Each argument turns one element on or off, and missing references are skipped, so popups
		/// without a title or a second button can still call this.
		/// </summary>
		protected void SetUIElementsActive(bool title, bool text, bool mainButton, bool additionalButton)
		{
			if (_titleTextUI != null)
			{
				_titleTextUI.gameObject.SetActive(title);
			}

			if (_contentTextUI != null)
			{
				_contentTextUI.gameObject.SetActive(text);
			}

			if (_mainButton != null)
			{
				// The main button's parent is activated even when the button itself is hidden,
				// which keeps the container of both buttons visible.
				_mainButton.transform.parent.gameObject.SetActive(true);
			}

			if (_mainButton != null)
			{
				_mainButton.gameObject.SetActive(mainButton);
			}

			if (_additionalButton != null)
			{
				_additionalButton.gameObject.SetActive(additionalButton);
			}
		}
	}
}
