using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The registry of the views below it. On Awake it initializes them all, and opens those the scene left active.
	/// The device back key goes to the popup view if a popup shows, else to the view opened last (which may pass it on).
	/// </summary>
	public class ViewManager : SingletonMB<ViewManager>
	{
		View[] _views;
		readonly List<View> _openViews = new List<View>();

		public float viewportWidth
		{
			get { return ((RectTransform)transform).rect.width; }
		}

		public float viewportHeight
		{
			get { return ((RectTransform)transform).rect.height; }
		}

		protected override void OnAwake()
		{
			_views = GetComponentsInChildren<View>(true);

			foreach (View view in _views)
			{
				view.Initialize(this);
			}

			foreach (View view in _views)
			{
				if (view.gameObject.activeSelf)
				{
					view.Open();
				}
			}
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				PopupView popupView = GetView<PopupView>();
				if (popupView != null && popupView.isOpen)
				{
					popupView.OnBackButton();
				}
				else if (_openViews.Count > 0)
				{
					_openViews[_openViews.Count - 1].OnBackButton();
				}
			}
		}

		public T GetView<T>() where T : View
		{
			foreach (View view in _views)
			{
				T typedView = view as T;
				if (typedView != null)
				{
					return typedView;
				}
			}
			return null;
		}

		public void Open(View view)
		{
			view.Open();
		}

		public void Open<T>() where T : View
		{
			GetView<T>().Open();
		}

		public void Close(View view)
		{
			view.Close();
		}

		public void Close<T>() where T : View
		{
			GetView<T>().Close();
		}

		internal void PassBackButton(View view)
		{
			int index = _openViews.IndexOf(view);
			if (index > 0)
			{
				_openViews[index - 1].OnBackButton();
			}
		}

		internal void OnViewOpened(View view)
		{
			_openViews.Remove(view);
			_openViews.Add(view);
		}

		internal void OnViewClosed(View view)
		{
			_openViews.Remove(view);
		}
	}
}
