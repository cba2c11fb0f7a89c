using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The button that opens the daily gift popup T. Its text (ready, or the time left) is refreshed every second.
	/// </summary>
	public abstract class DailyGiftButton<T> : ButtonController where T : DailyGiftPopup
	{
		[SerializeField]
		protected DailyGift _dailyGift;

		private bool _isStarted;

		protected override void Awake()
		{
			base.Awake();

			_button.onClick.AddListener(ShowPopup);
		}

		protected virtual void Start()
		{
			LocalNotificationManager.SetDataDailyGift(_dailyGift);

			_isStarted = true;
			StartUpdatingText();
		}

		protected virtual void OnEnable()
		{
			if (_isStarted)
			{
				StartUpdatingText();
			}
		}

		public abstract void UpdateText();

		public void ShowPopup()
		{
			PopupView.GetPopup<T>().SetDailyGiftData(_dailyGift);
			PopupView.ShowPopup<T>();
		}

		private void StartUpdatingText()
		{
			UpdateText();
			StartCoroutine(UpdateTextCoroutine());
		}

		private IEnumerator UpdateTextCoroutine()
		{
			while (true)
			{
				yield return new WaitForSecondsRealtime(1f);
				UpdateText();
			}
		}
	}
}
