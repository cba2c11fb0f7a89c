using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;

/// <summary>
/// The VIP subscription. While it is valid its skins are unlocked and a coin gift is due once a day
/// (the day of the last gift is kept in the PlayerPrefs).
/// </summary>
[CreateAssetMenu(fileName = "VipItem", menuName = "SG/Vip Item", order = 3)]
public class SGVipItem : ShopItem
{
    private const string LAST_REWARD_DAY_KEY = "last_subscription_reward";
    private const string LAST_REWARD_YEAR_KEY = "year_subscription_reward";

    [SerializeField]
    private SkinData _skin;
    [SerializeField]
    private List<SkinData> _additionnalSkins = new List<SkinData>();

    public SkinData skin { get { return _skin; } }
    public List<SkinData> additionnalSkins { get { return _additionnalSkins; } }

    public static string subscriptionID { get; private set; }
    public static bool isSubscribed { get; private set; }

    /// <summary>
    /// True while subscribed, if today's gift has not been received yet.
    /// </summary>
    public static bool shouldReceiveSubscriptionReward
    {
        get
        {
            DateTime today = DateTime.Now;

            return isSubscribed
                && (PlayerPrefs.GetInt(LAST_REWARD_YEAR_KEY, 0) != today.Year
                    || PlayerPrefs.GetInt(LAST_REWARD_DAY_KEY, 0) != today.DayOfYear);
        }
    }

    public static void HasReceiveDailySubscriptionReward()
    {
        DateTime today = DateTime.Now;

        PlayerPrefs.SetInt(LAST_REWARD_DAY_KEY, today.DayOfYear);
        PlayerPrefs.SetInt(LAST_REWARD_YEAR_KEY, today.Year);
        PlayerPrefs.Save();
    }

    public override void Initialize()
    {
        base.Initialize();

        subscriptionID = id;
        OnCheckSubscription(IapManager.instance.IsSubscriptionValid(id));

        if (shouldReceiveSubscriptionReward)
        {
            ShopManager.instance.StartCoroutine(ShowSubscriptionGiftPopup());
        }
    }

    /// <summary>
    /// Applies the subscription state: the VIP skins are unlocked while subscribed and locked again otherwise.
    /// </summary>
    public void OnCheckSubscription(bool subscribed)
    {
        isSubscribed = subscribed;

        SetSkinUnlocked(_skin, subscribed);

        foreach (SkinData additionnalSkin in _additionnalSkins)
        {
            SetSkinUnlocked(additionnalSkin, subscribed);
        }
    }

    protected override void OnPurchased()
    {
        OnCheckSubscription(IapManager.instance.IsSubscriptionValid(id));
    }

    private void SetSkinUnlocked(SkinData vipSkin, bool unlocked)
    {
        if (vipSkin.isUnlocked == unlocked)
            return;

        if (unlocked)
        {
            SkinManager.instance.UnlockSkin(vipSkin, false);
        }
        else
        {
            SkinManager.instance.LockSkin(vipSkin);
        }
    }

    private IEnumerator ShowSubscriptionGiftPopup()
    {
        while (!PopupView.isInitialized)
        {
            yield return null;
        }

        PopupView.QueuePopup(PopupView.GetPopup<SGSubscriptionGiftPopup>());
    }
}
