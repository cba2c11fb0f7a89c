/*
 * Shows the daily gift calendar. OnShow writes the title, description and button text and creates
 * one row per configured reward. It then either animates the claim button when a reward is waiting
 * or starts a countdown that updates once per second. When the countdown reaches zero it enables
 * the gift, destroys the rows and calls OnShow again to rebuild the popup in its claimable state.
 * The main button claims only while its label matches the claim text, and it raises onReward with
 * the row of the step just claimed.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class SGDailyGiftPopup : DailyGiftPopup
{
    public static event Action<SGDailyGiftItem> onReward;

    [SerializeField] private Animator _claimBtnAnimator;
    [SerializeField] private LocalizationKey _notReadyDescriptionText;
    bool _isFocused = false;
    
    protected override void OnShow()
    {
        _isFocused = true;

        AdaptUI();

        SetUIElementsActive(true, true, true, false);
        _verticalLayoutGroup.gameObject.SetActive(true);

        // Rows are created fresh on each OnShow; OnClose and DestroyInstantiatedItems destroy
        // them.
        _items = new DailyGiftItem[_dailyGift.dailyGiftRewards.Length];
        for (int i = 0; i < _items.Length; i++)
        {
            _items[i] = Instantiate(_dailyGiftItemPrefab, _verticalLayoutGroup);
            // Rows get 1-based day numbers and the current step plus one, so step 0 marks day 1 as
            // the current day.
            _items[i].SetParameters(i + 1, _dailyGift.dailyGiftRewards[i], _dailyGift.GetCurrentRewardStep() + 1, _dailyGift.GetTimeSpanUntilNextReward());
        }
        if (_dailyGift.HasReward()) _claimBtnAnimator.SetBool("ShouldBeat", true);
        else StartCoroutine(UpdateTextCoroutine());
    }
    
    IEnumerator UpdateTextCoroutine()
    {
		// OnClose sets _isFocused to false, which ends the countdown chain at its next tick.
		if (!_isFocused)
			yield break;
        var dailyGiftTimeSpan = _dailyGift.GetTimeSpanUntilNextReward();
        if (dailyGiftTimeSpan <= TimeSpan.Zero)
        {
            if (!_dailyGift.HasReward())
            {
                _dailyGift.EnableDailyGift();
            }
			DestroyInstantiatedItems();
			OnShow();
			yield break;

        }
        string formatedTimeSpan = string.Format("{0:00}:{1:00}:{2:00}", dailyGiftTimeSpan.Hours, dailyGiftTimeSpan.Minutes, dailyGiftTimeSpan.Seconds);
        LocalizationManager.instance.SetStringToText(_notReadyDescriptionText, _contentTextUI, formatedTimeSpan);
        // WaitForSeconds uses scaled time. After each wait a new coroutine is started for the next
        // second instead of looping in this one.
        yield return new WaitForSeconds(1);
        StartCoroutine(UpdateTextCoroutine());
    }

    private void AdaptUI()
    {
        LocalizationManager.instance.SetStringToText(_titleTextId, _titleTextUI);
        if (_dailyGift.HasReward()) LocalizationManager.instance.SetStringToText(_descriptionTextId, _contentTextUI);
        else
        {
            var dailyGiftTimeSpan = _dailyGift.GetTimeSpanUntilNextReward();
            string formatedTimeSpan = string.Format("{0:00}:{1:00}:{2:00}", dailyGiftTimeSpan.Hours, dailyGiftTimeSpan.Minutes, dailyGiftTimeSpan.Seconds);
            LocalizationManager.instance.SetStringToText(_notReadyDescriptionText, _contentTextUI, formatedTimeSpan);
        }
        LocalizationKey cachedButtonTextId = _buttonTextId;
        if (!_dailyGift.HasReward()) cachedButtonTextId = _closeButtonTextId;
        LocalizationManager.instance.SetStringToText(cachedButtonTextId, _mainBtnText);

    }

    public override void OnMainButtonPressed()
    {
		// The visible label decides the action. AdaptUI shows the claim text only when a reward is
		// available and the close text otherwise, so pressing the button during the countdown
		// claims nothing.
		if (_mainBtnText.text == LocalizationManager.instance.HardGetLocalizedString(_buttonTextId))
		{
            // The step is read before GiveReward so the event receives the row just claimed; step
            // 2 passes the third row.
            int claimedStep = _dailyGift.currentStep;
            _dailyGift.GiveReward();
            if (onReward != null)
            {
                if(_items != null)
                {
                    onReward((SGDailyGiftItem)_items[claimedStep]);
                }
            }
        }

    }

    private void DestroyInstantiatedItems()
    {
		foreach (var item in _items)
		{
			Destroy(item.gameObject);
		}
		_items = null;
    }

    public override void OnClose()
    {
        _isFocused = false;
        foreach (var item in _items)
        {
            Destroy(item.gameObject);
        }
        _items = null;
        _claimBtnAnimator.SetBool("ShouldBeat", false);
    }
}
