using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// A premium gun: bought in-app, or unlocked after watching a number of rewarded videos
/// (the count of watched videos is kept in the PlayerPrefs).
/// </summary>
[CreateAssetMenu(fileName = "PremiumGunItem", menuName = "SG/Premium Gun Item", order = 4)]
public class SGPremiumGunItem : ShopItem
{
    private const string VIDEO_PROGRESSION_KEY_PREFIX = "premium_videos_";

    [SerializeField]
    private SkinData _skin;
    [SerializeField]
    private int _videoAmount;

    public SkinData skin { get { return _skin; } }
    public int videoAmount { get { return _videoAmount; } }

    public int GetCurrentVideoProgression()
    {
        return PlayerPrefs.GetInt(VIDEO_PROGRESSION_KEY_PREFIX + id, 0);
    }

    public int GetRemainingVideoAmount()
    {
        return _videoAmount - GetCurrentVideoProgression();
    }

    /// <summary>
    /// Shows a rewarded video; a watched one counts towards the unlock, and the last one unlocks the gun
    /// before the callback is told. Returns false if no video could be shown.
    /// </summary>
    public bool WatchVideoToUnlock(Action<bool> callback)
    {
        return AdsManager.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                PlayerPrefs.SetInt(VIDEO_PROGRESSION_KEY_PREFIX + id, GetCurrentVideoProgression() + 1);
                PlayerPrefs.Save();

                if (GetRemainingVideoAmount() <= 0)
                {
                    SkinManager.instance.UnlockSkin(_skin, false);
                }
            }

            callback(result);
        });
    }

    protected override void OnPurchased()
    {
        SkinManager.instance.UnlockSkin(_skin, false);
    }
}
