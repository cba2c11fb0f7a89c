/*
 * Pauses the current mode while the pause popup is open and resumes it on close, but only when
 * that mode is a GameMode<SpinnyGunMode>. OnShow shows the pause buttons and hides the credits,
 * restore-purchase, GDPR and rate-us objects. OnClose reactivates those four objects before the
 * base close.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGPausePopup : Popup
{
    [SerializeField] private GameObject _pauseBtns;
    [SerializeField] private GameObject _credits;
    [SerializeField] private GameObject _restorePurchase;
    [SerializeField] private GameObject _GDPR;
    [SerializeField] private GameObject _rateUs;

    protected override void OnShow()
    {
        var sgGameMode = MainProcess.instance.currentMode() as GameMode<SpinnyGunMode>;
        if (sgGameMode != null)
        {
            sgGameMode.Pause();
        }

        LocalizationManager.instance.SetStringToText(LocalizationKey.PAUSE_POPUP_TITLE_TEXT, _titleTextUI);
        LocalizationManager.instance.SetStringToText(LocalizationKey.OK, _mainBtnText);
        SetUIElementsActive(true, false, true, false);
        _pauseBtns.SetActive(true);
        _credits.SetActive(false);
        _restorePurchase.SetActive(false);
        _GDPR.SetActive(false);
        _rateUs.SetActive(false);
    }

    public override void OnClose()
    {
        _credits.SetActive(true);
        _restorePurchase.SetActive(true);
        _GDPR.SetActive(true);
        _rateUs.SetActive(true);
        base.OnClose();
        // The mode is looked up again on close, so whichever mode is current at that moment is the
        // one continued.
        var sgGameMode = MainProcess.instance.currentMode() as GameMode<SpinnyGunMode>;
        if (sgGameMode != null)
        {
            sgGameMode.Continue();
        }
    }
}
