/*
 * Button that, when clicked, asks the nearest parent PageView to focus the page with the
 * configured id.
 */
using UnityEngine;

public class PageAccessorButton : TORDATRA.TelbetorStarterKit.ButtonController
{
	[SerializeField]
	string _pageId;

	TORDATRA.TelbetorStarterKit.PageView _pageView;

	protected override void Awake()
	{
		base.Awake();
		_pageView = GetComponentInParent<TORDATRA.TelbetorStarterKit.PageView>();
		_button.onClick.AddListener(() =>
		{
			_pageView.Focus(_pageId);
		});
	}
}
