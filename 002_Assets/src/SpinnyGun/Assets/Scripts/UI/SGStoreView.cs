/*
 * Builds and drives the skin store screen. It opens when the game enters Play mode and closes on
 * any other mode. It fills each configured container with item views for the skins of its pool and
 * rarity. On selection it moves the highlight and fills the name, ammo and power labels. Opening
 * keeps the canvas hidden for a short real-time delay before showing it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class SGStoreView : StoreView
{
    /// <summary>
    /// One store section: skins come from the pool named poolName, are filtered by rarity, and
    /// their item views are parented under parent.
    /// </summary>
    [Serializable]
    public struct SkinContainer
    {
        public string poolName;
        public SkinRarity rarity;
        public Transform parent;
    }

    [SerializeField]
    private SkinContainer[] _containers;
    [SerializeField]
    private Text _weaponName;
    [SerializeField]
    private Text _ammoCount;
    [SerializeField]
    private Text _powerAmount;

    private Canvas _canvas;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        MainProcess.onModeChanged += OnModeChanged;
        
        _canvas = GetComponent<Canvas>();
    }

    private void OnModeChanged(Mode newMode, Mode previousMode)
    {
        if (newMode.id == (int)EGameMode.Play)
            Open();
        else
            Close();
    }

    protected override void OnPopulateWithItems()
    {
        foreach (var container in _containers)
        {
            SkinItemView defaultItem = null;

            foreach (var skin in SkinManager.instance.GetSkins(container.poolName))
            {
                // Skins that do not implement IRarityClassifiable pass the filter, so they appear
                // in every container that reads their pool.
                var classifiable = skin as IRarityClassifiable;
                if (classifiable != null && classifiable.GetRarity() != container.rarity)
                    continue;

                var instance = Instantiate(_skinItemPrefab);
                instance.transform.SetParent(container.parent, false);

                if (SkinManager.instance.IsDefault(skin))
                    defaultItem = instance;

                instance.Init(skin);
            }

            // The default skin is moved to the front of its container only after all items are
            // placed.
            if (defaultItem != null)
                defaultItem.transform.SetAsFirstSibling();
        }
    }

    protected override void OnSkinSelected(SkinItemView item)
    {
        base.OnSkinSelected(item);

        // The highlight is moved under the chosen item's container and made first sibling, so it
        // draws before the items.
        _itemSelection.SetParent(item.transform.parent);
        _itemSelection.SetAsFirstSibling();

        var skin = item.data as SGSkinData;

        LocalizationManager.instance.SetStringToText(skin.displayNameKey, _weaponName);
        _ammoCount.text = string.Format("Ammo: {0}", skin.gunData.capacity);
        _powerAmount.text = string.Format("Power: {0}", skin.fireRate);
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        _canvas.enabled = false;

        StartCoroutine(DelayedOpen());
    }

    private IEnumerator DelayedOpen()
    {
        // Real-time wait, so the delay still passes when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.3f);

        _canvas.enabled = true;
    }
}
