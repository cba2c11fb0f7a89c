using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The footer's buttons: a click on the button of index i focuses the PageView's page i.
	/// </summary>
	public class FooterButtonManager : MonoBehaviour
	{
		[SerializeField]
		PageView _pageView;
		[SerializeField]
		Button[] _buttons;

		void Awake()
		{
			for (int i = 0; i < _buttons.Length; i++)
			{
				int index = i;
				_buttons[i].onClick.AddListener(() => OnButtonClicked(index));
			}
		}

		public void OnButtonClicked(int index)
		{
			_pageView.OnButtonFooterClicked(index);
		}
	}
}
