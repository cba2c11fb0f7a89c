/*
 * Tints a list of sprite renderers with a rarity color. In Awake each instance subscribes to skin
 * selection and to a static color event, then colors itself from the selected Gun skin. The static
 * ColorGodray overloads broadcast a color to every live instance: a plain color, a skin's rarity
 * color or a boss difficulty's rarity color.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;
using System.Collections.Generic;
public class GodRaysHandler : MonoBehaviour {
    [SerializeField] private List<SpriteRenderer> _spritesToColor;
    public static Action<Color> onGodRayShouldChangeColor;

    private void Awake()
    {
        SkinManager.onSkinSelected += SkinManager_onSkinSelected;
        onGodRayShouldChangeColor += ColorRays;
        ColorWithItem(SkinManager.instance.GetSelectedSkin("Gun"));
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= SkinManager_onSkinSelected;
        // Both subscriptions are on static events, so without this a destroyed instance would stay
        // referenced and still be invoked.
        onGodRayShouldChangeColor -= ColorRays;
    }

    private void SkinManager_onSkinSelected(SkinData selectedSkin, string skinCategory)
    {
        ColorWithItem(selectedSkin);
    }

    void ColorRays(Color color)
    {
        foreach (var _sprite in _spritesToColor)
        {
            // Null entries are skipped, so unassigned or destroyed renderers in the list are
            // tolerated.
            if (_sprite != null)
            {
                _sprite.color = color;
            }
        }
    }

    void ColorWithItem(SkinData skin)
    {
        SGSkinData _skinCast = skin as SGSkinData;
        // Skins that are not SGSkinData leave the current color unchanged.
        if (_skinCast == null) return;
        ColorRays(RarityManager.instance.GetRarityColor(_skinCast.Rarity));
    }

    public static void ColorGodray(Color color)
    {
        onGodRayShouldChangeColor?.Invoke(color);
    }

    public static void ColorGodray(SkinData skin)
    {
        SGSkinData _skinCast = skin as SGSkinData;
        if (_skinCast == null) return;
        onGodRayShouldChangeColor?.Invoke(RarityManager.instance.GetRarityColor(_skinCast.Rarity));
    }

    public static void ColorGodray(BossStageDatas boss)
    {
        SkinRarity rarity = BossManager.instance.GetRarityFromDifficulty(boss.bossdifficulty);
        var color = RarityManager.instance.GetRarityColor(rarity);
        onGodRayShouldChangeColor?.Invoke(color);
    }
}
