/*
 * Keeps the player XP bar and its popups in step with progression and game events. Handlers are
 * hooked up in Awake and removed in OnDestroy, so the two lists must stay matched. Outside play,
 * level-ups and skin unlocks show or queue popups, and XP gains animate the bar. During play a
 * skin unlock is only stored. Its popup is shown a few seconds after game over or the end of the
 * boss reward, when the bar is also refreshed and made interactive again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class SGXpView : View
{
    [SerializeField]
    private PlayerXPBar _xpBar;
    [SerializeField]
    private float _xpAnimationDuration = 1.5f;
    [SerializeField]
    private UISpawnAndMoveAnimation _xpAnimation;
    [SerializeField]
    private CanvasGroup _playerXpCanvas;
    [SerializeField]
    private Canvas _canvas;
    [SerializeField]
    private Button _button;
    private bool _shouldDisplayUnlockedGunOnGameOver;
    private SGSkinData _skinToUnlockOnGameOver;

    private void Awake()
    {
        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        ProgressionManager.onXpIncremented += OnXpIncremented;
        ProgressionManager.onXPSkinUnlocked += OnXPSkinUnlocked;
        SGAchievementsPage.onClaim += OnAchievementsClaimed;
        ProgressionManager.onGlobalMissionClaimed += OnGlobalMissionClaimed;
        SpinnyGunMode.onGameOver += OnGameOver;
        SpinnyGunMode.onPlay += OnPlay;
        // The end of the boss reward is handled the same way as a game over.
        SpinnyGunMode.onBossRewardEnd += OnGameOver;
        _button.onClick.AddListener(ShowLevelRecapPopup);            
    }

    private void OnPlay()
    {
        // The XP panel cannot be used while a run is in progress; OnGameOver turns it back on.
        _playerXpCanvas.interactable = false;
    }

    private void ShowLevelRecapPopup()
    {
        PopupView.ShowPopup<SGLevelRecapPopup>();
    }

    private void RefreshXpBar()
    {
        _xpBar.Refresh();
    }

    private void OnDestroy()
    {
        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
        ProgressionManager.onXpIncremented -= OnXpIncremented;
        ProgressionManager.onXPSkinUnlocked -= OnXPSkinUnlocked;
        SGAchievementsPage.onClaim -= OnAchievementsClaimed;
        ProgressionManager.onGlobalMissionClaimed -= OnGlobalMissionClaimed;
        SpinnyGunMode.onGameOver -= OnGameOver;
        SpinnyGunMode.onPlay -= OnPlay;
        SpinnyGunMode.onBossRewardEnd -= OnGameOver;
    }

    private void OnGlobalMissionClaimed(GlobalMissionReward reward)
    {
        _xpAnimation.SpawnAndMove(reward.Rewards[0].XpReward, transform.position, false);
    }

    private void OnPlayerLevelUp(int level)
    {
        // The bar animation starts at once, even during play or while a skin popup is in progress;
        // only the popup below is skipped.
        StartCoroutine(_xpBar.LevelUpCoroutine(0, level - 1));

        if (SGLevelPopup.isPlayerUnlockingASkin)
            return;

        int levelsBeforeNextSkin = ProgressionManager.instance.GetLevelsBeforeNextUnlockableSkin();
        SkinData playerXpSkin = ProgressionManager.instance.GetNextUnlockableSkin();
        var levelPopup = PopupView.GetPopup<SGLevelPopup>();
        // The level popup appears only outside play. It is shown directly when no popup is open,
        // and otherwise queued behind the open one.
        if(!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            levelPopup.SetParameters(levelsBeforeNextSkin, playerXpSkin as SGSkinData, false);
            if(!ViewManager.instance.GetView<PopupView>().isOpen)
            {
                PopupView.ShowPopup<SGLevelPopup>();
            }
            else
            {
                PopupView.QueuePopup(levelPopup);
            }
        }
    }

    private void OnXpIncremented(int newXpAmount)
    {
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            // XP gained during play is not animated here; the bar catches up through RefreshXpBar
            // at game over.
            StartCoroutine(_xpBar.XpIncrementedCoroutine(_xpAnimationDuration, newXpAmount));
        }
    }

    private void OnAchievementsClaimed(ProgressionReward reward)
    {
        _xpAnimation.SpawnAndMove(reward.XpReward, transform.position, false);
    }

    private void OnXPSkinUnlocked(SkinData skin)
    {
        var popup = PopupView.GetPopup<SGLevelPopup>();
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            popup.SetParameters(skin as SGSkinData, false);
            PopupView.ShowPopup<SGLevelPopup>();
        }

        // Outside play the unlocked skin is equipped at once, and its skin popup is queued after
        // the level popup shown above. The inventory page is also focused. During play the skin is
        // kept in the two fields below until OnGameOver.
        if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
        {
            SkinManager.instance.SetSelectedSkin(skin);
            var skinPopup = PopupView.GetPopup<SGSkinPopup>();
            skinPopup.SetParameters(skin);
            PopupView.QueuePopup(skinPopup);

            var page = transform.parent.GetComponentInChildren<PageView>();
            page.Focus("SGInventoryPage");
        }
        else
        {
            _shouldDisplayUnlockedGunOnGameOver = true;
            _skinToUnlockOnGameOver = skin as SGSkinData;
        }
    }

    private void OnGameOver(bool isNewBestScore)
    {
        _playerXpCanvas.interactable = true;
                    
        RefreshXpBar();

        if (_shouldDisplayUnlockedGunOnGameOver)
        {
            // The flag is cleared before the coroutine starts, so a second game-over event does
            // not show the popup again.
            _shouldDisplayUnlockedGunOnGameOver = false;
            StartCoroutine(DelayedSkinPopup(_skinToUnlockOnGameOver));
        }
    }

    private IEnumerator DelayedSkinPopup(SGSkinData gun)
    {
        // Scaled-time wait of 2.6 seconds before the stored skin's popup is shown.
        yield return new WaitForSeconds(2.6f);
        
        var skinPopup = PopupView.GetPopup<SGSkinPopup>();
        skinPopup.SetParameters(_skinToUnlockOnGameOver);
        PopupView.ShowPopup<SGSkinPopup>();
    }
}
