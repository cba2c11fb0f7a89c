/*
 * Lists the skins still to be unlocked by levelling up. OnShow sets the titles and adds one recap
 * row for each skin whose unlock level is above the current level and that is not yet unlocked. If
 * no skin qualifies, it shows an all-unlocked message instead. OnClose destroys the rows and hides
 * their parent, so each showing rebuilds the list from scratch.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGLevelRecapPopup : Popup
{
    [SerializeField]
    private Transform _itemsParent;
    [SerializeField]
    private SGLevelRecapItem _sgLevelRecapItem;
    [SerializeField] private LocalizationKey _levelRecapTitle;
    [SerializeField] private LocalizationKey _allSkinsUnlockTitle;
    protected override void OnShow()
    {
        base.OnShow();
        LocalizationManager.instance.SetStringToText(_levelRecapTitle, _titleTextUI);
        LocalizationManager.instance.SetStringToText(LocalizationKey.OK, _mainBtnText);
        bool atLeastOneSkinLeft = InstantiateItems();
        if(!atLeastOneSkinLeft)
        {
            _itemsParent.gameObject.SetActive(false);
            LocalizationManager.instance.SetStringToText(_allSkinsUnlockTitle, _contentTextUI);
        }
        else
        {
            _itemsParent.gameObject.SetActive(true);
        }
        // The content text is visible only in the all-unlocked case, where it carries the message.
        SetUIElementsActive(true, !atLeastOneSkinLeft, true, false);

    }

    private bool InstantiateItems()
    {
        int currentLevel = ProgressionManager.instance.GetLevel();
        bool atLeastOneSkinLeft = false;
        for (int i = 0; i < ProgressionManager.instance.skinsToUnlock.Length; i++)
        {
            int skinLevel = ProgressionManager.instance.skinsToUnlock[i].levelToUnlock;
            // A skin that is already unlocked is skipped even if its level has not been reached,
            // and so is a skin whose unlock level equals the current level.
            if(currentLevel < skinLevel && !ProgressionManager.instance.skinsToUnlock[i].skin.isUnlocked)
            {
                atLeastOneSkinLeft = true;
                LevelBadgeManager.LevelBadge badge = LevelBadgeManager.instance.GetBadgeFromLevel(skinLevel);
                // The skin entry is cast to SGSkinData here for its sprite and again below for its
                // rarity colour.
                Sprite gunSprite = (ProgressionManager.instance.skinsToUnlock[i].skin as SGSkinData).sprite;
                SGLevelRecapItem item = Instantiate(_sgLevelRecapItem, _itemsParent);
                Color skinColor = RarityManager.instance.GetRarityColor((ProgressionManager.instance.skinsToUnlock[i].skin as SGSkinData).Rarity);
                item.SetParameters(skinLevel, badge.badge, gunSprite, skinColor);
            }
        }

        return atLeastOneSkinLeft;
    }

    private void CleanItems()
    {
        // Children are collected into an array first and then destroyed in a second pass, so the
        // destroy loop works on a fixed set.
        Transform[] children = new Transform[_itemsParent.childCount];

        for (int i = 0; i < _itemsParent.childCount; i++)
        {
            children[i] = _itemsParent.GetChild(i);
        }
        for (int i = 0; i < children.Length; i++)
        {
            Destroy(children[i].gameObject);
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        CleanItems();
        _itemsParent.gameObject.SetActive(false);
    }
}
