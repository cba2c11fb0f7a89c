/*
 * Holds the shop's configured items and looks them up by id. OnAwake builds an id-to-item
 * dictionary from the serialized array, and Start calls Initialize on each item in array order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The shop's catalogue: its items by id.
    /// </summary>
    public class ShopManager : SingletonMB<ShopManager>
    {
        [SerializeField]
        private ShopItem[] _items = new ShopItem[0];

        private Dictionary<string, ShopItem> _itemsById;

        protected override void OnAwake()
        {
            _itemsById = new Dictionary<string, ShopItem>();

            foreach (ShopItem item in _items)
            {
                // Ids must be unique and items non-null: Dictionary.Add throws on a repeated key.
                _itemsById.Add(item.id, item);
            }
        }

        private void Start()
        {
            foreach (ShopItem item in _items)
            {
                item.Initialize();
            }
        }

        public ShopItem GetItem(string id)
        {
            // Throws KeyNotFoundException for an id not in the catalogue.
            return _itemsById[id];
        }

        public T GetItem<T>(string id) where T : ShopItem
        {
            // Throws InvalidCastException if the item under that id is not a T.
            return (T)_itemsById[id];
        }

        public SGVipItem Debug_GetSubscriptionItem()
        {
            // Returns the first SGVipItem in array order, or null if there is none.
            foreach (ShopItem item in _items)
            {
                if (item is SGVipItem)
                {
                    return (SGVipItem)item;
                }
            }

            return null;
        }
    }
}
