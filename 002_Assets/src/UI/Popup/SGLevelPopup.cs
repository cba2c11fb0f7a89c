/*
 * Shows the level-up popup. One SetParameters overload prepares a plain level-up; the other also
 * shows the unlocked gun sprite. Both write the title, level title, level number and badge before
 * the popup is shown. OnShow chooses which elements are visible, and a temporary display hides the
 * main button and closes itself after two seconds. The public static isPlayerUnlockingASkin is
 * raised while a skin-unlock popup is shown and lowered on close, and other classes can read it.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SGLevelPopup : Popup
{
    [SerializeField] private Text _levelNumber;
    [SerializeField] private Text _levelText;
    public static bool isPlayerUnlockingASkin = false;
    private bool _isUnlockingSkin;
    [SerializeField] private Image _gunImage;
    [SerializeField] private LocalizationKey _levelUpTitle;
    [SerializeField] private GameObject _sgLevelUpGameObject;
    [SerializeField] private GameObject _shareButton;
    [SerializeField]
    private Image _badgeIcon;

    private bool _temporaryDisplay = false;

    protected override void OnShow()
    {
        // The main button is hidden for temporary displays, because DelayedClose closes those
        // popups on its own.
        SetUIElementsActive(true, false, !_temporaryDisplay, false);
        _shareButton.SetActive(true);
        // Forces canvas layouts to update after the texts set in SetParameters, before the
        // elements below are toggled.
        Canvas.ForceUpdateCanvases();
        if (_isUnlockingSkin)
        {
            isPlayerUnlockingASkin = true;
            _gunImage.gameObject.SetActive(true);
        }
        else
        {
            _gunImage.gameObject.SetActive(false);
        }

        _sgLevelUpGameObject.SetActive(true);

        if (_temporaryDisplay)
        {
            StartCoroutine(DelayedClose());
        }
    }

    public void SetParameters(int levelBeforeNextSkin, SGSkinData nextSkin, bool temporaryDisplay = false)
    {
        _isUnlockingSkin = false;
        SetCommonParameters(temporaryDisplay);
        RefreshBadge();
    }

    private void SetCommonParameters(bool temporaryDisplay = false)
    {
        LocalizationManager.instance.SetStringToText(LocalizationKey.OK, _mainBtnText);
        LocalizationManager.instance.SetStringToText(_levelUpTitle, _titleTextUI);


        ProgressionManager.instance.GetLevelTitle(_levelText);

        _levelNumber.text = ProgressionManager.instance.GetLevel().ToString();
        _temporaryDisplay = temporaryDisplay;


    }

    public void SetParameters(SGSkinData unlockedSkin, bool temporaryDisplay = false)
    {
        _isUnlockingSkin = true;
        SetCommonParameters(temporaryDisplay);
        RefreshBadge();

        _gunImage.sprite = unlockedSkin.sprite;
    }

    IEnumerator DelayedClose()
    {
        // This is a scaled-time wait, so the popup stays open while the time scale is zero.
        yield return new WaitForSeconds(2);
        popupView.ClosePopup();
    }

    private void RefreshBadge()
    {
        int level = ProgressionManager.instance.GetLevel();
        LevelBadgeManager.LevelBadge[] badges = LevelBadgeManager.instance.GetLevelBadges();
        // Scans from the last badge down and takes the first one whose level has been reached.
        // With badges at levels 1, 5 and 10 and a current level of 7, the level-5 badge is chosen.
        // If no badge's level has been reached, the icon keeps its previous sprite.
        for (int i = badges.Length - 1; i >= 0; i--)
        {
            if (level >= badges[i].levelToUnlock)
            {
                _badgeIcon.sprite = badges[i].badge;
                break;
            }
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        _shareButton.SetActive(false);
        if (isPlayerUnlockingASkin)
        {
            isPlayerUnlockingASkin = false;

        }
        _sgLevelUpGameObject.SetActive(false);
    }
}
