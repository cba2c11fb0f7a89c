using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A bag of coins: adds its amount to the player's currency once bought.
    /// </summary>
    [CreateAssetMenu(fileName = "CurrencyItem", menuName = "Shop/Currency Item", order = 2)]
    public class CurrencyItem : ShopItem
    {
        [SerializeField]
        private int _amount;

        public int amount { get { return _amount; } }

        protected override void OnPurchased()
        {
            StatsManager.instance.AddCurrency(_amount, false);
            StatsManager.instance.SaveCurrency();
        }
    }
}
