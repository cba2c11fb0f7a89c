using System;
using System.Collections.Generic;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The view that shows the popups below it, one at a time. ShowPopup shows a popup at once (in place of the one
	/// showing); QueuePopup shows it when the popups before it have closed. The popups' main and additional buttons
	/// call OnMainButtonPressed / OnAdditionalButtonPressed, which close the popup after it handled the press.
	/// </summary>
	public class PopupView : View
	{
		#region Events

		public static event Action onPopupShow;
		public static event Action onPopupClose;
		// true for the main button, false for the additional one
		public static event Action<bool> onButtonPressed;

		#endregion

		#region Fields

		static PopupView _instance;

		public static bool isInitialized
		{
			get { return _instance != null; }
		}

		Popup[] _popups;
		readonly Queue<Popup> _queue = new Queue<Popup>();
		Popup _currentPopup;
		bool _isBackButtonActive;

		#endregion


		protected override void OnInitialize()
		{
			_instance = this;
			_popups = GetComponentsInChildren<Popup>(true);

			foreach (Popup popup in _popups)
			{
				popup.Initialize(this);
				popup.gameObject.SetActive(false);
			}
		}

		public static T GetPopup<T>() where T : Popup
		{
			foreach (Popup popup in _instance._popups)
			{
				T typedPopup = popup as T;
				if (typedPopup != null)
				{
					return typedPopup;
				}
			}
			return null;
		}

		public static void ShowPopup<T>() where T : Popup
		{
			_instance.Show(GetPopup<T>());
		}

		public static void QueuePopup(Popup popup)
		{
			if (popup == _instance._currentPopup || _instance._queue.Contains(popup))
			{
				return;
			}

			if (_instance._currentPopup == null)
			{
				_instance.Show(popup);
			}
			else
			{
				_instance._queue.Enqueue(popup);
			}
		}

		void Show(Popup popup)
		{
			if (_currentPopup != null)
			{
				// The replaced popup stays active behind, disabled, so that its callbacks can still queue it again
				_currentPopup.enabled = false;
				_currentPopup.OnClose();
			}

			_currentPopup = popup;
			_isBackButtonActive = true;
			Open();
			popup.gameObject.SetActive(true);
			popup.enabled = true;
			popup.Show();

			if (onPopupShow != null)
			{
				onPopupShow();
			}
		}

		public void ClosePopup()
		{
			Popup popup = _currentPopup;
			_currentPopup = null;
			popup.gameObject.SetActive(false);
			popup.OnClose();

			if (onPopupClose != null)
			{
				onPopupClose();
			}

			if (_currentPopup == null)
			{
				if (_queue.Count > 0)
				{
					Show(_queue.Dequeue());
				}
				else
				{
					Close();
				}
			}
		}

		public void OnMainButtonPressed()
		{
			Popup popup = _currentPopup;
			popup.OnMainButtonPressed();
			if (onButtonPressed != null)
			{
				onButtonPressed(true);
			}

			if (_currentPopup == popup)
			{
				ClosePopup();
			}
		}

		public void OnAdditionalButtonPressed()
		{
			Popup popup = _currentPopup;
			popup.OnAdditionalButtonPressed();
			if (onButtonPressed != null)
			{
				onButtonPressed(false);
			}

			if (_currentPopup == popup)
			{
				ClosePopup();
			}
		}

		public void SetBackButtonActive(bool active)
		{
			_isBackButtonActive = active;
		}

		public override void OnBackButton()
		{
			if (!_isBackButtonActive)
			{
				return;
			}

			switch (_currentPopup.backButtonMode)
			{
				case PopupBackButtonMode.MainButton:
					OnMainButtonPressed();
					break;
				case PopupBackButtonMode.AdditionalButton:
					OnAdditionalButtonPressed();
					break;
			}
		}
	}
}
