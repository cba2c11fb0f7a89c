/*
 * Currency popup for the subscription bonus, whose amount is taken from the serialized reward
 * asset at initialization. The reward is only granted, and the daily receipt recorded, when the
 * popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGSubscriptionGiftPopup : CurrencyPopup
{
    [SerializeField]
    protected LocalizationKey _titleTextId;

    [SerializeField]
    private SGSubscriptionReward _subscriptionReward;

    [SerializeField]
    private Image _coinImg;

    public SGSubscriptionReward SubscriptionReward()
    {
        return _subscriptionReward;
    }

    protected override void OnInitialize()
    {
        _currencyAmount = _subscriptionReward.amount;
    }


    protected override void OnShow()
    {
        Format(_contentTextUI);
        LocalizationManager.instance.SetStringToText(_buttonTextId, _mainBtnText);
        LocalizationManager.instance.SetStringToText(_titleTextId, _titleTextUI);
        SetUIElementsActive(true, true, true, false);

        _coinImg.gameObject.SetActive(true);
    }

    public override void OnClose()
    {
        _subscriptionReward.GiveReward();
        SGVipItem.HasReceiveDailySubscriptionReward();
        _coinImg.gameObject.SetActive(false);
    }
}
