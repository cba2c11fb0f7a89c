/*
 * Orders skins by ascending rarity for non-generic sorting, returning -1, 0 or 1; both arguments
 * must be BallzSkinData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SkinDataComparer : IComparer
{
    public int Compare(object x, object y) //To sort skins
    {
        return Mathf.Clamp((int)((BallzSkinData)x).Rarity - (int)((BallzSkinData)y).Rarity, -1, 1);
    }
}
