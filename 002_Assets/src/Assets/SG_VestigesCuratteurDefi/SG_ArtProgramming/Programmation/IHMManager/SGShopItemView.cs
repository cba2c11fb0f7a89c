/*
 * Renders one shop entry from a ShopItemData and forwards clicks to the caller's handler along
 * with that data. Rewarded video entries use a localized free label, a sprite override and the ad
 * reward amount. Other entries read their sprite and price from the shop manager, and currency
 * entries also show their amount. The image is then resized depending on whether the reward line
 * is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;

public class SGShopItemView : MonoBehaviour
{
    [SerializeField]
    private Image thisItemImage = null;

    [SerializeField]
    private RectTransform _imageRectTransform = null;

    [SerializeField]
    private Text thisItemPriceText = null;

    [SerializeField]
    private GameObject _currencyRewardGameObject = null;

    [SerializeField]
    private Text thisItemContent = null;

    [SerializeField]
    private Image filterAlreadyBought = null;

    [SerializeField]
    private Image backgroundItem = null;

    private Action<ProductDesc, SGShopItemView> _todoWhenClick;

    public ProductDesc _thisItem;

    private Action<ShopItemData> _onClicked;
    private ShopItemData _data = null;

    [SerializeField]
    private LocalizationKey _freeLocalizationKey = LocalizationKey._NONE;

    public void OnClick()
    {
        // Does nothing until SetData has supplied a handler.
        _onClicked?.Invoke(_data);
    }

    public void SetData(ShopItemData data, Action<ShopItemData> onClicked, Sprite backgroundImage)
    {
        _data = data;
        _onClicked = onClicked;
        backgroundItem.sprite = backgroundImage;

        if (data.type == ShopItemType.RewardedVideo)
        {
            LocalizationManager.instance.SetStringToText(_freeLocalizationKey, thisItemPriceText);
            thisItemImage.sprite = data.spriteOverride;
            thisItemContent.text = AdsManager.instance.rewardedVideoCurrency.ToString();
        }
        else
        {
            // data.shopItemId must name an item the shop manager knows, and currency entries must
            // resolve to a CurrencyItem.
            var item = ShopManager.instance.GetItem(data.shopItemId);
            thisItemImage.sprite = item.sprite;

            LocalizationManager.instance.SetStringUnTranslated(item.GetPriceString(), thisItemPriceText);

            if (data.type == ShopItemType.Currency)
            {
                var currencyItem = item as CurrencyItem;
                thisItemContent.text = currencyItem.amount.ToString();
            }
        }

        // No-ads entries hide the reward line and inset the image 20 units at the bottom and top.
        // All other entries keep the line and use 80 at the bottom and 30 at the top, leaving room
        // for it below.
        if (data.type == ShopItemType.NoAds)
        {
            _currencyRewardGameObject.SetActive(false);
            _imageRectTransform.offsetMin = new Vector2(_imageRectTransform.offsetMin.x, 20);
            _imageRectTransform.offsetMax = new Vector2(_imageRectTransform.offsetMax.x, -20);
        }
        else
        {
            _currencyRewardGameObject.SetActive(true);
            _imageRectTransform.offsetMin = new Vector2(_imageRectTransform.offsetMin.x, 80);
            _imageRectTransform.offsetMax = new Vector2(_imageRectTransform.offsetMax.x, -30);
        }

        // The already-bought filter is always hidden here.
        filterAlreadyBought.gameObject.SetActive(false);
    }
}
