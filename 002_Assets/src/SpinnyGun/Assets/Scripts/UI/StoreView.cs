/*
 * Subclasses create the tiles in OnPopulateWithItems. The view then collects every SkinItemView
 * under it, inactive ones included, and subscribes to SkinManager's static selection, unlock and
 * lock events. A selection event for another category is ignored; for this category, the shared
 * selection frame moves onto the matching tile. An unlock or lock event refreshes every tile that
 * shows that skin. OnDestroy removes the subscriptions, because the static events would otherwise
 * keep calling a destroyed view.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A view listing the skins of a category as SkinItemViews: the selection frame follows the selected skin
    /// and the tiles follow the skins' lock state.
    /// </summary>
    public abstract class StoreView : View
    {
        [SerializeField]
        protected string _category;
        [SerializeField]
        protected SkinItemView _skinItemPrefab;
        [SerializeField]
        protected RectTransform _itemSelection;

        private SkinItemView[] _skinItems;

        #region implemented abstract & virtual members

        protected override void OnInitialize()
        {
            // The tiles must exist before the lookup below, or _skinItems would miss them.
            OnPopulateWithItems();

            _skinItems = GetComponentsInChildren<SkinItemView>(true);

            SkinManager.onSkinSelected += SkinSelectionCallback;
            SkinManager.onSkinUnlocked += OnSkinUnlocked;
            SkinManager.onSkinLocked += OnSkinLocked;

            // Applies the stored selection at once, because no event reports it at start.
            SkinSelectionCallback(SkinManager.instance.GetSelectedSkin(_category), _category);
        }

        protected virtual void OnDestroy()
        {
            SkinManager.onSkinSelected -= SkinSelectionCallback;
            SkinManager.onSkinUnlocked -= OnSkinUnlocked;
            SkinManager.onSkinLocked -= OnSkinLocked;
        }

        #endregion

        protected abstract void OnPopulateWithItems();

        protected virtual void OnSkinSelected(SkinItemView item)
        {
            item.RefreshLockStatus();

            _itemSelection.SetParent(item.transform);
            // As the last sibling, the frame draws over the tile's own children; a zero local
            // position puts it on the tile's pivot.
            _itemSelection.SetAsLastSibling();
            _itemSelection.localPosition = Vector3.zero;
        }

        private void SkinSelectionCallback(SkinData selectedSkin, string skinCategory)
        {
            if (skinCategory != _category)
                return;

            foreach (SkinItemView item in _skinItems)
            {
                if (item.data == selectedSkin)
                {
                    OnSkinSelected(item);
                    return;
                }
            }
        }

        private void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha)
        {
            RefreshLockStatus(unlockedSkin);
        }

        private void OnSkinLocked(SkinData lockedSkin)
        {
            RefreshLockStatus(lockedSkin);
        }

        private void RefreshLockStatus(SkinData skin)
        {
            foreach (SkinItemView item in _skinItems)
            {
                if (item.data == skin)
                {
                    item.RefreshLockStatus();
                }
            }
        }
    }
}
