using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The store tile of a premium gun. Once the gun is unlocked a click selects it like any skin tile.
/// While it is locked a click opens the SGPremiumSkinTestPopup for it, where the player can try the gun:
/// while the popup shows, the gun is selected without being kept (SkinManager keeps only unlocked skins),
/// and when the popup closes without an unlock the kept gun comes back.
/// </summary>
public class SGPremiumItemView : SkinItemView
{
    private const string GUN_CATEGORY = "Gun";

    // The tile whose gun the test popup shows.
    private static SGPremiumItemView _testedView;

    [SerializeField]
    private string _shopItemId;

    private SGPremiumGunItem _item;
    private bool _isTrying;

    private void Start()
    {
        _item = ShopManager.instance.GetItem<SGPremiumGunItem>(_shopItemId);
        Init(_item.skin);

        SGPremiumSkinTestPopup.onShow += OnTestPopupShow;
    }

    private void OnDestroy()
    {
        SGPremiumSkinTestPopup.onShow -= OnTestPopupShow;
    }

    protected override void OnClick()
    {
        if (data.isUnlocked)
        {
            base.OnClick();
            return;
        }

        _testedView = this;

        var popup = PopupView.GetPopup<SGPremiumSkinTestPopup>();
        popup.SetParameters(_item, this);
        PopupView.ShowPopup<SGPremiumSkinTestPopup>();
    }

    private void OnTestPopupShow(Vector3 gunPosition)
    {
        if (_testedView != this || data.isUnlocked)
            return;

        SkinManager.instance.SetSelectedSkin(data);
        _isTrying = true;
    }

    public override void RefreshLockStatus()
    {
        base.RefreshLockStatus();

        if (!_isTrying)
            return;

        _isTrying = false;

        if (!data.isUnlocked)
        {
            SkinManager.instance.SetSelectedSkin(SkinManager.instance.GetSelectedSkin(GUN_CATEGORY));
        }
    }
}
