using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A coin shop tile: its kind, the shop item it sells, and the sprite it shows when it sells no shop item.
    /// </summary>
    [Serializable]
    public class ShopItemData
    {
        public ShopItemType type;
        public string shopItemId;
        public Sprite spriteOverride;
    }
}
