/*
 * Renders one day row of the daily gift list and records the currency that row grants, exposed
 * through GetCurrencyReward and GetCoinPosition. SetParameters sets the day label and amount from
 * a currency reward or a secret gift reward. It then picks one of three looks by comparing the
 * row's day with the current reward day and the time left: upcoming, claimable or taken. Finally,
 * a secret gift whose gun is not yet rewarded hides the amount and the taken icon, shows the
 * secret gun object and reports a currency reward of zero.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class SGDailyGiftItem : DailyGiftItem
{
    [SerializeField] private Image _dayBulletBackground;
    [SerializeField] private Image _dailyGiftItemBackground;
    [SerializeField] private Image _coinIcone;
    [SerializeField] private GameObject _rewardAmount;
    [SerializeField] private GameObject _rewardTakenIcon;
    [SerializeField] private Color _pastColor;
    [SerializeField] private Color _pastTextColor;
    [SerializeField] private Color _notPastColor;
    [SerializeField] private Color _notPastTextColor;

    [SerializeField] private GameObject _secretGunObject;
    [SerializeField] private LocalizedText _secretGunText;
    [SerializeField] private Image _secretGunBackground;

    private int _currencyReward;
    
    public int GetCurrencyReward() => _currencyReward;

    public override void SetParameters(int day, DailyGiftReward reward, int currentDayReward, TimeSpan timeSpanUntilReward)
    {
        // Hidden by default; only the final secret-gift check turns it on.
        _secretGunObject.SetActive(false);
        var secretGiftReward = reward as SGSecretGiftReward;

        if (_dayText != null)
        {
            LocalizationManager.instance.SetStringToText(_formatLocalizationId, _dayText, day);
        }
        // Both reward casts run only when _currencyText is assigned. Otherwise _currencyReward
        // keeps its previous value, which is 0 on a fresh row.
        CurrencyReward currencyReward = null;
        if (_currencyText != null)
        {
            currencyReward = reward as CurrencyReward;
            if (currencyReward != null)
            {
                _currencyText.text = "+ " + currencyReward.amount.ToString();
                _currencyReward = currencyReward.amount;
            }
        }

        // A reward of neither type leaves both the text and _currencyReward unchanged.
        SGSecretGiftReward sgSecretGiftReward = null;

        if (_currencyText != null)
        {
            sgSecretGiftReward = reward as SGSecretGiftReward;
            if (sgSecretGiftReward != null)
            {
                _currencyText.text = "+ " + sgSecretGiftReward.amount.ToString();
                _currencyReward = sgSecretGiftReward.amount;
            }
        }

        // Days are 1-based, and the popup passes the current step plus one. With currentDayReward
        // 3, day 4 and later look upcoming, and days 1 and 2 look taken. Day 3 is claimable once
        // the span is zero or less, looks upcoming while under a day remains, and falls to taken
        // at a day or more.
        if (day > currentDayReward)
        {
            SetNotPastBackground();
            SetRewardNotReadyElements();
        }

        //Next dailygift day
        //Reward COLLECTABLE
        else if (day == currentDayReward && timeSpanUntilReward <= TimeSpan.Zero)
        {
            SetPastBackground();
            SetRewardReadyElements();
        }
        //Next dailygift day
        //Reward UNCOLLECTABLE
        else if (day == currentDayReward && timeSpanUntilReward > TimeSpan.Zero && timeSpanUntilReward < TimeSpan.FromDays(1))
        {
            SetNotPastBackground();
            SetRewardNotReadyElements();
        }
        //Past dailygift day
        //Reward TAKEN
        else
        {
            SetPastBackground();
            SetRewardTakenElements();
        }

        if (secretGiftReward != null)
        {
            // This overrides the state-based elements, so an unrewarded secret gun looks the same
            // in every branch and adds no currency.
            if (!secretGiftReward.IsGunGiftRewarded())
            {
                _rewardAmount.SetActive(false);
                _rewardTakenIcon.SetActive(false);
                _secretGunObject.SetActive(true);
                _currencyReward = 0;
            }
        }
    }

    private void SetPastBackground()
    {
        _dailyGiftItemBackground.color = _pastColor;
        _dayBulletBackground.color = _pastColor;
        _dayText.color = _pastTextColor;
        _currencyText.color = _pastTextColor;
        // Past rows reuse the past text colour for the secret gun background.
        _secretGunBackground.color = _pastTextColor;
        _secretGunText.color = _pastTextColor;
    }

    private void SetNotPastBackground()
    {
        _dailyGiftItemBackground.color = _notPastColor;
        _dayBulletBackground.color = _notPastColor;
        _dayText.color = _notPastTextColor;
        _currencyText.color = _notPastTextColor;
        // Upcoming rows use a fixed opaque colour built from 0–255 components instead of a
        // serialized field.
        _secretGunBackground.color = new Color(224 / 255f, 53 / 255f, 255 / 255f, 1);
        _secretGunText.color = _notPastTextColor;
    }

    private void SetRewardTakenElements()
    {
        _rewardAmount.SetActive(false);
        _rewardTakenIcon.SetActive(true);
    }

    private void SetRewardReadyElements()
    {
        _rewardAmount.SetActive(true);
        _rewardTakenIcon.SetActive(false);
    }

    private void SetRewardNotReadyElements()
    {
        _rewardAmount.SetActive(true);
        _rewardTakenIcon.SetActive(false);
    }

    /// <summary>
    /// World position of the coin icon, read from its transform.
    /// </summary>
    public Vector3 GetCoinPosition()
    {
        return _coinIcone.transform.position;
    }
}
