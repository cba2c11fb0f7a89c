/*
 * A daily-gift reward asset that grants a chosen gun skin the first time it is claimed and
 * currency on every later claim. A PlayerPrefs flag records whether the skin was granted.
 * GiveReward reads that flag to pick a path. UnlockSkinAndGoToStore unlocks and selects the skin,
 * queues a skin popup, focuses the inventory page and then sets the flag to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TORDATRA.TelbetorStarterKit;
using static SGSkinData;
// implementation of the DailyGiftReward class

[CreateAssetMenu(fileName = "SGSecretGiftReward", menuName = "Daily Reward/Spinny Gun Secret Reward", order = 1)]
public class SGSecretGiftReward : DailyGiftReward
{
    /// <summary>
    /// PlayerPrefs key that holds 0 until the skin has been given and 1 afterwards.
    /// </summary>
    private const string HAS_GUN_REWARD = "hasRewardGun";

    private PageView _pageView;

    
    public SkinData skinToUnlock;
    
    [SerializeField]
    private int _amount;

    [SerializeField]
    private string _sound;

    private InventoryPage _inventoryPage;

    public int amount
    {
        get => _amount;
    }

    /// <summary>
    /// Give the reward
    /// </summary>
    public override void GiveReward(int step)
    {
        // The PageView is found once and cached, because UnlockSkinAndGoToStore needs it to focus
        // the inventory page.
        if (_pageView == null)
        {
            _pageView = FindObjectOfType<PageView>();
        }

        // On a first claim the key is seeded with 0, so the skin branch runs.
        if (!PlayerPrefs.HasKey(HAS_GUN_REWARD))
        {
            PlayerPrefs.SetInt(HAS_GUN_REWARD, 0);
        }
        
        if (PlayerPrefs.GetInt(HAS_GUN_REWARD) == 0)
        {
            
            UnlockSkinAndGoToStore();
        }
        else
        {
            GiveNormalReward();
        }
    }

    public bool IsGunGiftRewarded()
    {
        // An unwritten key reads as 0, so this reports false before any claim.
        return !(PlayerPrefs.GetInt(HAS_GUN_REWARD) == 0);
    }

    private void GiveNormalReward()
    {
        StatsManager.instance.AddCurrency(_amount, false);
        
        CurrencyPopup popup = PopupView.GetPopup<CurrencyPopup>();
        popup.SetAmount(_amount);
        PopupView.QueuePopup(popup);
        
        
        // The sound is optional; an empty name skips playback.
        if (!string.IsNullOrEmpty(_sound))
            SoundManager.instance.PlaySfx(_sound, true, 1f, false, true);
    }

    private void UnlockSkinAndGoToStore()
    {
        SkinManager.instance.UnlockSkin(skinToUnlock, true);
        
        SkinManager.instance.SetSelectedSkin(skinToUnlock);
        
        SGSkinPopup popup = PopupView.GetPopup<SGSkinPopup>();
        popup.SetParameters(skinToUnlock);
        
        PopupView.QueuePopup(popup);
        
        _pageView.Focus("SGInventoryPage");

        PlayerPrefs.SetInt(HAS_GUN_REWARD, 1);
    }
    
}
