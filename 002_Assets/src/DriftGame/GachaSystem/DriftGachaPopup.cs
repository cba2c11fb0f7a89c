/*
 * Runs the gacha reveal for the drift game. SetParameters readies the image holder with a fully
 * transparent image. The GachaAnim coroutine then cycles skin sprites with a slowing tick, selects
 * the last skin and shows a rarity-specific result. While it runs, the back button, the main
 * button and the result text are hidden, and they return only when the coroutine finishes. OnClose
 * resets the text colour, which the rarity branch may have changed.
 */
using System.Collections;
using System.Collections.Generic;
using CaldeLin;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class DriftGachaPopup : GachaPopup
{
    [SerializeField] private Image _image;
    [SerializeField] private CanvasGroup _buttonCanvasGroup;
    [SerializeField] private Image _glow;

    public override void SetParameters(SkinData unlockedSkin)
    {
        base.SetParameters(unlockedSkin);
        SetUIElementsActive(true, true, true, false);
        _image.transform.parent.gameObject.SetActive(true);
        // With alpha zero the image's parent stays active but shows nothing until GachaAnim sets
        // the colour to white after its first short wait.
        _image.color = new Color(1,1,1,0);
    }
    
    protected override IEnumerator GachaAnim(IEnumerator<SkinData> skinIterator, int ticks)
    {
        popupView.SetBackButtonActive(false);
        _buttonCanvasGroup.alpha = 0;
        _mainButton.interactable = false;
        _contentTextUI.text = string.Empty;
        _contentTextUI.canvasRenderer.SetAlpha(0);

        LocalizationManager.instance.SetStringToText(LocalizationKey.SLOT_MACHINE_TITLE_TEXT, _titleTextUI);
        LocalizationManager.instance.SetStringToText(LocalizationKey.CLOSE_POPUP, _mainBtnText);
        // WaitForSecondsRealtime uses unscaled time, so the reveal keeps running even when the
        // time scale is zero.
        yield return new WaitForSecondsRealtime(0.15f);
        
        _image.color = Color.white;

        var soundMgr = SoundManager.instance;
        for (int i = 0; i < ticks; i++)
        {
            // The delay grows linearly from 0.005 s to just under 0.4 s across the ticks, so the
            // spin slows toward the end. With 20 ticks, tick 10 waits about 0.2 s and tick 19
            // about 0.375 s.
            float delay = Mathf.Lerp(0.005f, 0.4f, (float)i/ticks);
            // The result of MoveNext is not checked; whatever skin is Current after the last tick
            // is the one selected below.
            skinIterator.MoveNext();
            var skinData = skinIterator.Current as DriftSkinData;
            _image.sprite = skinData.Sprite;

            soundMgr.PlaySfx("tick_gacha", true, 1f, false, true);
            yield return new WaitForSecondsRealtime(delay);
        }
        
        soundMgr.PlaySfx("unlock", true, 1f, false, true);
        SkinManager.instance.SetSelectedSkin(skinIterator.Current);
        if(skinIterator.Current is IRarityClassifiable rare)
        {
            var rarity = rare.GetRarity();
            switch (rarity)
            {
                case SkinRarity.COMMON:
                    LocalizationManager.instance.SetStringToText(LocalizationKey.GACHA_RESULT_COMMON, _contentTextUI);
                    break;
                case SkinRarity.RARE:
                    LocalizationManager.instance.SetStringToText(LocalizationKey.GACHA_RESULT_RARE, _contentTextUI);
                    break;
                case SkinRarity.EPIC:
                    LocalizationManager.instance.SetStringToText(LocalizationKey.GACHA_RESULT_EPIC, _contentTextUI);
                    break;
                default:
                    LocalizationManager.instance.SetStringToText(LocalizationKey.GACHA_RESULT, _contentTextUI);
                    break;
            }
            // The rarity colour stays on the text until OnClose sets it back to black.
            _contentTextUI.color = RarityManager.instance.GetRarityColor(rarity);
        }
        else
        {
            _contentTextUI.text = string.Empty;
        }
        _contentTextUI.canvasRenderer.SetAlpha(1);
        _buttonCanvasGroup.alpha = 1;
        // The button and text are restored only here, so the player cannot act or go back until
        // every tick has run.
        _mainButton.interactable = true;
        _skinterator = null;
        popupView.SetBackButtonActive(true);
    }
    
    public override void OnClose()
    {
        _contentTextUI.color = Color.black;
    }
}
