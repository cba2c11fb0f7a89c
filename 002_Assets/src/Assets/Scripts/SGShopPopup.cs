/*
 * Lists shop offers built from serialized ShopItemData and routes each click to a coin purchase, a
 * no-ads purchase or a rewarded video. The item views are instantiated once, on first show, into
 * the container found on _shopSpecificGameObject. Every outcome brings this shop back by
 * re-queuing it one frame later. A successful coin purchase first queues a CurrencyPopup showing
 * the amount and raises onCoinsBought when that popup appears.
 */
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;

public class SGShopPopup : Popup
{
    public static event Action<int> onCoinsBought;

    [SerializeField] private ShopItemData[] _items;
    [SerializeField] private GameObject prefabIAPItem;
    [SerializeField] private Sprite _backgroundImage;

    private ShopItemsContainer shopItems;

    [SerializeField] GameObject _shopSpecificGameObject;

    [SerializeField] private LocalizationKey _closebuttonLocalizationKey;
    [SerializeField] private LocalizationKey _coinPopupTitleLocalizationKey;

    private GameObject _noAdsItem;

    private int _buyingCoinsAmount;

    private bool _isInitialized;

    void Init()
    {
        // This guard keeps repeated shows from instantiating the item views again.
        if (_isInitialized) { return; }
        //Find your container in the scene then pass it in the SetData function
        shopItems = _shopSpecificGameObject.GetComponent<ShopItemsContainer>();
        for (int i = 0; i < _items.Length; i++)
        {

            // The no-ads offer is skipped if it is already owned at build time. Otherwise its view
            // is kept in _noAdsItem so OnShow can remove it after a later purchase.
            if (_items[i].type == ShopItemType.NoAds && AdsManager.instance.hasBoughtNoAds)
            {
                continue;
            }
            var go = Instantiate(prefabIAPItem, shopItems.containerItems);
            SGShopItemView itemView = go.GetComponent<SGShopItemView>();
            itemView.SetData(_items[i], OnClickedItem , _backgroundImage);
            shopItems.items.Add(itemView);

            if (_items[i].type == ShopItemType.NoAds)
            {
                _noAdsItem = go;
            }
        }
        _isInitialized = true;
    }

    private void OnClickedItem(ShopItemData itemData)
    {
        if (itemData.type == ShopItemType.CoinBag)
        {
            var currencyItem = ShopManager.instance.GetItem<CurrencyItem>(itemData.shopItemId);
            // The amount is kept for the currency popup and the event: a bag of 1000 coins leads
            // to CurrencyPopup.SetAmount(1000) and onCoinsBought(1000).
            _buyingCoinsAmount = currencyItem.amount;
            currencyItem.Buy(OnCoinsBought, true);
        }
        else if (itemData.type == ShopItemType.NoAds)
        {
            ShopManager.instance.GetItem(itemData.shopItemId).Buy(Queue , true);
        }
        else if (itemData.type == ShopItemType.RewardedVideo)
        {
            AdsManager.instance.ShowCurrencyRewardedVideo(Queue);
        }
        
    }

    void OnCoinsBought(bool result)
    {
        if (!result)
        {
            Queue(false);
            return;
        }
        StartCoroutine(QueueCurrencyPopup());
    }

    IEnumerator QueueCurrencyPopup()
    {
        yield return null;
        CurrencyPopup popupCurrency = PopupView.GetPopup<CurrencyPopup>();
        popupCurrency.SetAmount(_buyingCoinsAmount);
        PopupView.QueuePopup(popupCurrency);
        // The handler removes itself, so it runs only for the next popup shown.
        PopupView.onPopupShow += OnCurrencyPopupShow;
    }

    private void OnCurrencyPopupShow()
    {
        PopupView.onPopupShow -= OnCurrencyPopupShow;
        if (onCoinsBought != null)
        {
            onCoinsBought (_buyingCoinsAmount);
        }
        Queue(true);
    }

    /// <summary>
    /// The result is ignored, so success and failure both bring the shop back.
    /// </summary>
    void Queue(bool result)
    {
        StartCoroutine(QueueInternal());
    }
    

    IEnumerator QueueInternal()
    {
        yield return null;
        PopupView.QueuePopup(this);
    }

    protected override void OnShow()
    {
        Init();
        if (_noAdsItem != null)
        {
            if (AdsManager.instance.hasBoughtNoAds)
            {
                Destroy(_noAdsItem);
                _noAdsItem = null;
            }
        }
        _shopSpecificGameObject.SetActive(true);
        LocalizationManager.instance.SetStringToText(_coinPopupTitleLocalizationKey, _titleTextUI);
        LocalizationManager.instance.SetStringToText(_closebuttonLocalizationKey, _mainBtnText);
        SetUIElementsActive(true, false, true, false);
    }

    public override void OnClose()
    {
        base.OnClose();
        _shopSpecificGameObject.SetActive(false);
    }
}
