using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// An on/off setting button: a click toggles the setting; the off indicator shows while the setting is off.
	/// </summary>
	public abstract class ToggleButton : ButtonController
	{
		[SerializeField]
		GameObject _offIndicator;

		protected override void Awake()
		{
			base.Awake();
			_button.onClick.AddListener(OnClick);
		}

		void OnEnable()
		{
			Refresh();
		}

		void OnClick()
		{
			OnToggle();
			Refresh();
		}

		void Refresh()
		{
			_offIndicator.SetActive(!GetValue());
		}

		protected abstract bool GetValue();

		protected abstract void OnToggle();
	}
}
