using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The home screen's pages (the Pages below it, in order: the footer buttons' indices, see Footers).
	/// One page shows at a time; focusing a page sets its mode (if it has one). The view opens in the modes of its pages
	/// and closes in the others. The back key goes back to the start page, and on the start page asks to quit.
	/// </summary>
	public class PageView : View
	{
		#region Fields

		Page[] _pages;
		Page _currentPage;

		#endregion


		protected override void OnInitialize()
		{
			_pages = GetComponentsInChildren<Page>(true);

			for (int i = 0; i < _pages.Length; i++)
			{
				_pages[i].Initialize(this, i);
				_pages[i].gameObject.SetActive(false);
			}

			ShowPage(_pages[(int)Footers.Start]);

			MainProcess.onModeChanged += OnModeChanged;
		}

		void OnDestroy()
		{
			MainProcess.onModeChanged -= OnModeChanged;
		}

		public void Focus(string pageId)
		{
			foreach (Page page in _pages)
			{
				if (page.id == pageId)
				{
					ShowPage(page);

					if (page.modeId >= 0 && MainProcess.instance.currentMode().id != page.modeId)
					{
						MainProcess.instance.SetMode(page.modeId);
					}
					return;
				}
			}
		}

		public void OnButtonFooterClicked(int index)
		{
			Focus(_pages[index].id);
		}

		public override void OnBackButton()
		{
			if (_currentPage != _pages[(int)Footers.Start])
			{
				OnButtonFooterClicked((int)Footers.Start);
			}
			else
			{
				PopupView.ShowPopup<ExitPopup>();
			}
		}

		void ShowPage(Page page)
		{
			if (_currentPage != null)
			{
				_currentPage.Hide();
				_currentPage.gameObject.SetActive(false);
			}

			_currentPage = page;
			page.gameObject.SetActive(true);
			page.Focus();
		}

		void OnModeChanged(Mode newMode, Mode previousMode)
		{
			foreach (Page page in _pages)
			{
				if (page.modeId == newMode.id)
				{
					Open();
					return;
				}
			}

			Close();
		}
	}
}
