/*
 * Sprite skins for the drift mode, plus a comparer that orders them by rarity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
    public class SkinDataComparer : IComparer
    {
        public int Compare(System.Object x, System.Object y)
        {
            // Clamps the difference of the two rarity values to -1, 0 or 1, so a sort puts lower
            // enum values first.
            return Mathf.Clamp((int) ((DriftSkinData) x).Rarity -
                               (int) ((DriftSkinData) y).Rarity, -1,
                1);
        }
    }

    [CreateAssetMenu(fileName = "Skin", menuName = "Drift/Skin", order = 1)]
    public class DriftSkinData : SkinData, IRarityClassifiable
    {
        public Sprite Sprite;
        public SkinRarity Rarity;

        public override void Apply(Renderer renderer)
        {
            // Replaces only the sprite; the renderer passed in must be a SpriteRenderer.
            SpriteRenderer spriteRenderer = renderer as SpriteRenderer;
            spriteRenderer.sprite = Sprite;
        }
        
        public SkinRarity GetRarity()
        {
            return Rarity;
        }
    }

}
