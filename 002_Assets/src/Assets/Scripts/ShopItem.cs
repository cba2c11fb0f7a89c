using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit.InApp;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// An item of the shop sold as an in-app product. Its id is the store product's name.
    /// Subclasses give what the item is worth once it is bought (or restored).
    /// </summary>
    [CreateAssetMenu(fileName = "ShopItem", menuName = "Shop/Item", order = 1)]
    public class ShopItem : ScriptableObject
    {
        [SerializeField]
        private string _id;
        [SerializeField]
        private Sprite _sprite;

        public string id { get { return _id; } }
        public Sprite sprite { get { return _sprite; } }

        /// <summary>
        /// Called once by the ShopManager when the game starts.
        /// </summary>
        public virtual void Initialize()
        {
            IapManager.instance.onRestored += OnProductRestored;
        }

        /// <summary>
        /// The localized price of the store product, or an empty string while the store has not given it.
        /// </summary>
        public string GetPriceString()
        {
            Sdkbox.Product product;

            if (IapManager.instance.TryGetProduct(_id, out product))
            {
                return product.price;
            }

            return string.Empty;
        }

        /// <summary>
        /// Buys the product through the IapManager; the item is given before the callback is told the result.
        /// Returns false if the purchase could not even start.
        /// </summary>
        public bool Buy(Action<bool> callback, bool showPopup)
        {
            return IapManager.instance.Buy(_id, (result, productName, error) =>
            {
                if (result)
                {
                    OnPurchased();
                }

                if (callback != null)
                {
                    callback(result);
                }
            }, showPopup);
        }

        protected virtual void OnPurchased()
        {
        }

        private void OnProductRestored(string productName)
        {
            if (productName == _id)
            {
                OnPurchased();
            }
        }
    }
}
