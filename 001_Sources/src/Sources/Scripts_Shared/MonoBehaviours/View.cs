using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A screen of the ViewManager. Open shows it (OnOpen); Close hides it once CloseUI has played (OnClose first).
	/// Each view decides itself when it opens, mostly from the mode changes of MainProcess.
	/// </summary>
	public abstract class View : MonoBehaviour
	{
		#region Fields

		protected ViewManager _viewController;

		bool _isOpen;
		public bool isOpen
		{
			get { return _isOpen; }
		}

		#endregion


		// Called once by the ViewManager when it registers its views.
		public void Initialize(ViewManager viewManager)
		{
			_viewController = viewManager;
			OnInitialize();
		}

		public void Open()
		{
			if (_isOpen)
			{
				return;
			}

			_isOpen = true;
			gameObject.SetActive(true);
			_viewController.OnViewOpened(this);
			OnOpen();
		}

		public void Close()
		{
			if (!_isOpen)
			{
				return;
			}

			_isOpen = false;
			_viewController.OnViewClosed(this);
			OnClose();
			StartCoroutine(CloseCoroutine(CloseUI()));
		}

		IEnumerator CloseCoroutine(IEnumerator closeUI)
		{
			while (closeUI.MoveNext())
			{
				yield return closeUI.Current;
			}

			if (!_isOpen)
			{
				gameObject.SetActive(false);
			}
		}


		#region Overridables

		protected virtual void OnInitialize() { }

		protected virtual void OnOpen() { }

		protected virtual void OnClose() { }

		// Plays the closing of the view; the view is hidden when it ends.
		protected virtual IEnumerator CloseUI()
		{
			yield break;
		}

		// The device back key: a view that does not handle it passes it to the view opened before it.
		public virtual void OnBackButton()
		{
			_viewController.PassBackButton(this);
		}

		#endregion
	}
}
