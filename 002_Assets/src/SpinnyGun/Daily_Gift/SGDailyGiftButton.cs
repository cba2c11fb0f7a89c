/*
 * Drives the daily gift button in the menu. UpdateText readies the gift when at least a day has
 * passed since the last session; otherwise it shows a countdown, and it colours the text, icon and
 * pastille to match. Start opens the gift popup one frame later when a reward is waiting, except
 * in a first session or while a subscription reward is pending. It also tracks a daily window in
 * PlayerPrefs that ends at 9:00 local time the next day. A later session in that window that has
 * not refreshed the gift raises a flag, and Update then opens the premium popup once the popup
 * view is initialised, unless the player is subscribed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class SGDailyGiftButton : DailyGiftButton<SGDailyGiftPopup>
{
    const string NEXT_FIRST_DAILY_SESSION = "nextDay";
    const string VIP_OFFER_POPUP_FLAG = "vipOfferFlag";

    [SerializeField]
    private LocalizedText _text;
    [SerializeField]
    private LocalizationKey _readyKey;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Color _readyColor;
    [SerializeField]
    private Color _notReadyColor;

    [SerializeField] private GameObject _pastille;
    private Animator _animator;

    private bool _hasCheckedNumberOfDailySession = false;

    private readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private bool shouldOpenPremium = false;

    public override void UpdateText()
    {
        int daysSinceLastSession = _dailyGift.GetDaysSinceLastSession();
        // A day or more since the last session means a reward is due. If none is stored yet it is
        // enabled; otherwise the existing gift gets its regular update.
        if (daysSinceLastSession >= 1)
        {
            if (!_dailyGift.HasReward())
            {
                _dailyGift.EnableDailyGift();
            }
            else
            {
                _dailyGift.RegularUpdateDailyGift();
            }
            LocalizationManager.instance.SetStringToText(_readyKey, _text);
            _text.color = _readyColor;
            _icon.color = _readyColor;
            _pastille.SetActive(true);
           
        }
        else
        {
            var timespan = _dailyGift.GetTimeSpanUntilNextReward();
            _dailyGift.HasReward(false);
          
            // Only hours, minutes and seconds are shown, two digits each, so 5 h 3 min 9 s shows
            // 05:03:09; whole days in the span do not appear.
            LocalizationManager.instance.SetStringUnTranslated(string.Format("{0:00}:{1:00}:{2:00}", timespan.Hours, timespan.Minutes, timespan.Seconds), _text);
            
            _text.color = _notReadyColor;
            _icon.color = _notReadyColor;
            _pastille.SetActive(false);
        }
    }

    IEnumerator WaitThenOpenPopup()
    {
        // Yielding once defers ShowPopup to the next frame instead of opening the popup inside
        // Start.
        yield return null;
        ShowPopup();
    }

    protected override void Start()
    {
        // The first-session state is read before base.Start runs, so anything base.Start changes
        // does not affect the popup decision below.
        bool isFirstSession = _dailyGift.IsFirstSession();

        base.Start();
        if(!isFirstSession && _dailyGift.HasReward() && !SGVipItem.shouldReceiveSubscriptionReward)
        {
            // The coroutine is hosted by MainProcess, not by this button.
            MainProcess.instance.StartCoroutine(WaitThenOpenPopup());
        }

        if (_hasCheckedNumberOfDailySession) return;
        _hasCheckedNumberOfDailySession = true;

        // Seconds since the Unix epoch in UTC, cast to int because PlayerPrefs stores it with
        // SetInt.
        var epoch = (int)(DateTime.UtcNow - EPOCH).TotalSeconds;
        var nextFirstDailySession = PlayerPrefs.GetInt(NEXT_FIRST_DAILY_SESSION, 0);

        if (epoch >= nextFirstDailySession)
        {
            var now = DateTime.Now;
            // The next window boundary is tomorrow at 9:00 local time, stored as UTC seconds. A
            // session at 23:00 sets it ten hours ahead; a session at 8:00 sets it 25 hours ahead.
            var tomorrowAtNine = new DateTime(now.Year, now.Month, now.Day, 9, 00, 0).AddDays(1);
            PlayerPrefs.SetInt(NEXT_FIRST_DAILY_SESSION, (int)(tomorrowAtNine.ToUniversalTime() - EPOCH).TotalSeconds);
            // Starting a new window clears the flag, so the VIP offer can trigger once within it.
            PlayerPrefs.SetInt(VIP_OFFER_POPUP_FLAG, 0);
        }
        else
        {
            bool hasShownVipOffer = PlayerPrefs.GetInt(VIP_OFFER_POPUP_FLAG, 0) != 0;
            if (hasShownVipOffer) return;

            var daysSinceLastSession = _dailyGift.GetDaysSinceLastSession();
            if (daysSinceLastSession < 1) // if player didn't already get the reward refresh
            {
                // The flag is set even for subscribers, so later sessions in the same window
                // return early at the check above.
                PlayerPrefs.SetInt(VIP_OFFER_POPUP_FLAG, 1);

                // if not already premium => VIP OFFER POPUP!!!!
                if (!SGVipItem.isSubscribed)
                {
                    shouldOpenPremium = true;
                }
            }
        }
    }

    void Update()
    {
        // The flag is cleared before showing, so the premium popup opens only once, and only after
        // PopupView reports it is initialised.
        if (shouldOpenPremium && PopupView.isInitialized)
        {
            shouldOpenPremium = false;
            PopupView.ShowPopup<SGPremiumPopup>();
        }
    }

    public DailyGift GetDailyGiftReference()
    {
        return _dailyGift;
    }
}
