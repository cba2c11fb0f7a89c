/*
 * Popup listing each daily gift reward as an item instantiated under a layout, with the current
 * step marked, and granting the reward from the main button. SetDailyGiftData must be called
 * before Show. OnShow creates the items and OnClose destroys them, so each show/close pair leaves
 * no items behind.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class DailyGiftPopup : Popup
	{
		[SerializeField]
		protected LocalizationKey _titleTextId;
		[SerializeField]
		protected LocalizationKey _descriptionTextId;
		[SerializeField]
		protected LocalizationKey _buttonTextId;
		[SerializeField]
		protected LocalizationKey _closeButtonTextId;
		[SerializeField]
		protected DailyGiftItem _dailyGiftItemPrefab;
		[SerializeField]
		protected Transform _verticalLayoutGroup;

		protected DailyGift _dailyGift;

		protected DailyGiftItem[] _items;

		public void SetDailyGiftData(DailyGift dailyGift)
		{
			_dailyGift = dailyGift;
		}

		#region implemented abstract & virtual members

		protected override void OnShow()
		{
			LocalizationManager.instance.SetStringToText(_titleTextId, _titleTextUI);
			LocalizationManager.instance.SetStringToText(_descriptionTextId, _contentTextUI);

			// The main button reads as claim when a reward is available and as close otherwise;
			// OnMainButtonPressed depends on this label.
			if (_dailyGift.HasReward())
			{
				LocalizationManager.instance.SetStringToText(_buttonTextId, _mainBtnText);
			}
			else
			{
				LocalizationManager.instance.SetStringToText(_closeButtonTextId, _mainBtnText);
			}

			SetUIElementsActive(true, true, true, false);

			_items = new DailyGiftItem[_dailyGift.dailyGiftRewards.Length];
			for(int i = 0; i < _items.Length; i++)
			{
				_items[i] = Instantiate(_dailyGiftItemPrefab, _verticalLayoutGroup);
				// Day labels are 1-based while currentStep is compared with the 0-based index, so
				// step 0 marks day 1.
				_items[i].SetParameters(i + 1, _dailyGift.dailyGiftRewards[i], i == _dailyGift.currentStep);
			}
			_verticalLayoutGroup.gameObject.SetActive(true);
		}

		public override void OnMainButtonPressed()
		{
			// The reward is given only when the shown label equals the claim string, so a
			// close-labelled button grants nothing.
			if (_mainBtnText.text == LocalizationManager.instance.HardGetLocalizedString(_buttonTextId))
			{
				_dailyGift.GiveReward();
			}
		}

		public override void OnClose()
		{
			// Assumes OnShow already filled _items for this show.
			for(int i = 0; i < _items.Length; i++)
			{
				Destroy(_items[i].gameObject);
			}
			_items = null;
		}

		#endregion
	}
}
