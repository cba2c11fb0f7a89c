using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The store tile of a premium gun. Once the gun is unlocked a click selects it like any skin tile;
/// while it is locked a click lets the player try it: the gun is shown (selected without being kept)
/// in the SGPremiumSkinTestPopup, and the previous gun comes back when the popup closes without an unlock.
/// </summary>
public class SGPremiumItemView : SkinItemView
{
    private const string GUN_CATEGORY = "Gun";

    [SerializeField]
    private string _shopItemId;

    private SGPremiumGunItem _item;
    private bool _isTrying;

    private void Start()
    {
        _item = ShopManager.instance.GetItem<SGPremiumGunItem>(_shopItemId);
        Init(_item.skin);
    }

    protected override void OnClick()
    {
        if (data.isUnlocked)
        {
            base.OnClick();
            return;
        }

        SkinManager.instance.SetSelectedSkin(data);
        _isTrying = true;

        var popup = PopupView.GetPopup<SGPremiumSkinTestPopup>();
        popup.SetParameters(_item, this);
        PopupView.ShowPopup<SGPremiumSkinTestPopup>();
    }

    public override void RefreshLockStatus()
    {
        base.RefreshLockStatus();

        if (_isTrying)
        {
            _isTrying = false;

            if (!data.isUnlocked)
            {
                SkinManager.instance.SetSelectedSkin(SkinManager.instance.GetSelectedSkin(GUN_CATEGORY));
            }
        }
    }
}
