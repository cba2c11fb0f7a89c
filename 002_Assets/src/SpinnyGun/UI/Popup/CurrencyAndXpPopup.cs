/*
 * Shows a reward message for currency, XP or both. SetAmounts must be called before the popup is
 * shown, because OnShow builds the content text from the stored amounts and also sets the button
 * label.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyAndXpPopup : Popup
{
    [SerializeField] protected LocalizationKey _currencyRewardTextId;
    [SerializeField] protected LocalizationKey _xpRewardTextId;
    [SerializeField] protected LocalizationKey _xpAndCoinsRewardTextId;
    [SerializeField] protected LocalizationKey _buttonTextId;

    protected string _format;
    protected int _currencyAmount;
    protected int _xpAmount;

    public void SetAmounts(int currencyAmount, int xpAmount)
    {
        _currencyAmount = currencyAmount;
        _xpAmount = xpAmount;
    }

    protected void Format(Text text)
    {
        // Zero counts as absent. Both non-zero picks the combined text with XP first, and XP alone
        // picks the XP text. Anything else, including both zero, falls back to the currency text,
        // so (50, 0) shows the currency text with 50.
        if (_xpAmount != 0 && _currencyAmount != 0)
        {
            LocalizationManager.instance.SetStringToText(_xpAndCoinsRewardTextId, text, _xpAmount, _currencyAmount);
        }
        else if (_xpAmount != 0)
        {
            LocalizationManager.instance.SetStringToText(_xpRewardTextId, text, _xpAmount);
        }
        else
        {
            LocalizationManager.instance.SetStringToText(_currencyRewardTextId, text, _currencyAmount);
        }
    }

    protected override void OnShow()
    {
        Format(_contentTextUI);
        LocalizationManager.instance.SetStringToText(_buttonTextId, _mainBtnText);
        SetUIElementsActive(false, true, true, false);
    }
}
