/*
 * Sells a VIP subscription and, after a successful purchase, chains reveal popups for its skins.
 * OnInitialize resolves the item and wires the buy button, and OnShow fills the price and reward
 * texts. On success the inventory page is focused and the main skin popup is queued. Each later
 * popup close shows the next additional skin, then an optional subscription gift popup, and
 * finally selects the main skin. Every step unsubscribes itself from PopupView.onPopupClose before
 * the next step subscribes, so each close advances the chain by one step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGPremiumPopup : Popup
{
 
    [SerializeField]
    protected string _shopItemId;

    [SerializeField]
    private GameObject subscriptionGameObject;
    [SerializeField]
    private Button _buttonSubscription;


    [SerializeField] 
    protected LocalizedText _mainButtonTextContainer;

    [SerializeField] 
    protected LocalizedText _privacyTermTextContainer;

    [SerializeField] 
    protected Text __fourthBulletPointTextContainer;

    [SerializeField] 
    private LocalizationKey _closeButtonLocalizationKey;

    [SerializeField] 
    private SGSubscriptionReward _subscriptionReward;

    private SGVipItem _shopItem;
    
    private PageView _pageView;

    protected override void OnInitialize()
    {
        _shopItem = ShopManager.instance.GetItem<SGVipItem>(_shopItemId);
        _buttonSubscription.onClick.AddListener(OnBuyButton);
    }

    public void FormatTexts()
    {
        // The main button gets the price string as {0}, and the privacy text gets the price as {0}
        // and the reward amount as {1}. The bullet then reads, for example, "+500" for an amount
        // of 500.
        _mainButtonTextContainer.text = string.Format(_mainButtonTextContainer.GetLocalizedString(), _shopItem.GetPriceString());
        _privacyTermTextContainer.text = string.Format(_privacyTermTextContainer.GetLocalizedString(), _shopItem.GetPriceString(), _subscriptionReward.amount);
        __fourthBulletPointTextContainer.text = string.Format("+{0}", _subscriptionReward.amount);
    }

    protected override void OnShow()
    {
        LocalizationManager.instance.SetStringToText(_closeButtonLocalizationKey, _mainBtnText);
        SetUIElementsActive(false , false, true, false);
        subscriptionGameObject.SetActive(true);
        FormatTexts();
    }

    public override void OnClose()
    {
        subscriptionGameObject.SetActive(false);
    }

    private void OnBuyButton()
    {
        _shopItem.Buy(PurchaseCallback, true);
    }

    private void PurchaseCallback(bool result)
    {
        if (result)
        {
            FocusShopPage();
            var popup = PopupView.GetPopup<SGSkinPopup>();
            popup.SetParameters(_shopItem.skin);
            PopupView.QueuePopup(popup);
            PopupView.onPopupClose += OnCloseFirstSkinPopup;
        }
    }

    private void FocusShopPage()
    {
        if (_pageView == null)
        {
            _pageView = FindObjectOfType<PageView>();
        }

        if (_pageView != null && _pageView.gameObject.activeInHierarchy)
        {
            _pageView.Focus("SGInventoryPage");
        }
        else
        {
            if (_pageView == null)
            {
                _pageView = transform.root.GetComponentInChildren<PageView>(true);
            }
            // With no active PageView, the search widens to inactive children of the root, then
            // footer button 3 is pressed and menu mode is set.
            _pageView.OnButtonFooterClicked(3);
            MainProcess.instance.SetMode(MainProcess.MainProcessMode.MENU);
        }
    }

    private void OnCloseFirstSkinPopup()
    {
        PopupView.onPopupClose -= OnCloseFirstSkinPopup;
        MainProcess.instance.StartCoroutine(DelayedSkinPopup());
    }

    private IEnumerator DelayedSkinPopup()
    {
        // Waits a frame so the next popup is shown outside the close event that started this
        // coroutine.
        yield return null;
        var skinPopup = PopupView.GetPopup<SGSkinPopup>();
        skinPopup.SetParameters(_shopItem.additionnalSkins[currentShowedAdditionalSkin]);
        PopupView.ShowPopup<SGSkinPopup>();

        yield return null;

        // Example with two additional skins: the first close shows index 0 and the counter becomes
        // 1, so OnCloseFirstSkinPopup is re-armed. The second close shows index 1, the counter
        // reaches 2, which equals Count, so it resets to 0 and OnCloseSkinPopup is armed instead.
        currentShowedAdditionalSkin++;

        if (currentShowedAdditionalSkin == _shopItem.additionnalSkins.Count)
        {
            currentShowedAdditionalSkin = 0;
            PopupView.onPopupClose += OnCloseSkinPopup;
        }
        else
        {
            PopupView.onPopupClose += OnCloseFirstSkinPopup;
        }
    }

    private IEnumerator DelayedCurrencyPopup()
    {
        yield return null;
        PopupView.ShowPopup<SGSubscriptionGiftPopup>();

        yield return null;
        // Closing the gift popup runs OnCloseSkinPopup again, which rechecks the reward flag and
        // reselects the main skin.
        PopupView.onPopupClose += OnCloseSkinPopup;
    }

    private void OnCloseSkinPopup()
    {
        PopupView.onPopupClose -= OnCloseSkinPopup;
        if (SGVipItem.shouldReceiveSubscriptionReward)
        {
            MainProcess.instance.StartCoroutine(DelayedCurrencyPopup());
        }
        SkinManager.instance.SetSelectedSkin(_shopItem.skin);
    }

    private int currentShowedAdditionalSkin;
}
