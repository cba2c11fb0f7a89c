/*
 * Builds the share message for a skin by formatting a localized rarity label, the localized skin
 * name, a title and a store link into the text for _shareLocalizationKey. SetParameters stores the
 * skin that GetText reads later.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGSkinShareButton : ShareButton
{
    protected SGSkinData _currentSkinData;

    protected override string GetText()
    {
        string displayName = string.Empty;
        string skinName = string.Empty;

        var skinData = _currentSkinData;

        // Without skin data, both the rarity label and the skin name stay empty strings.
        if(skinData != null)
        {
            switch(skinData.Rarity)
            {
                case SkinRarity.Common:
                    displayName = LocalizationManager.instance.HardGetLocalizedString((int)LocalizationKey._1016_RARITY_SKIN_COMMON);
                    break;
                case SkinRarity.Rare:
                    displayName = LocalizationManager.instance.HardGetLocalizedString((int)LocalizationKey._1017_RARITY_SKIN_RARE);
                    break;
                case SkinRarity.Legendary:
                    displayName = LocalizationManager.instance.HardGetLocalizedString((int)LocalizationKey._1018_RARITY_SKIN_LEGENDARY);
                    break;
                default:
                    // Rarities other than Common, Rare and Legendary fall back to the default
                    // label.
                    displayName = LocalizationManager.instance.HardGetLocalizedString((int)LocalizationKey._1015_RARITY_SKIN_DEFAULT);
                    break;
            }

            skinName = LocalizationManager.instance.HardGetLocalizedString(skinData.displayNameKey);
        }

        var viral = ViralityManager.instance;
        // The arguments fill placeholders {0} rarity, {1} skin name, {2} nonWsTitle and {3}
        // storeUrl, so the localized template must use that order.
        return string.Format(LocalizationManager.instance.HardGetLocalizedString(_shareLocalizationKey), displayName, skinName, viral.nonWsTitle, viral.storeUrl);
    }

    public void SetParameters(SGSkinData skinData)
    {
        _currentSkinData = skinData;
    }
}
