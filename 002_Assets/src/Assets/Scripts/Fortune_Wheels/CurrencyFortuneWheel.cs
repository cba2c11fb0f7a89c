/*
 * Counts spin attempts on a currency wheel asset against a configured retry allowance.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "CurrencyFortuneWheel", menuName = "Fortune Wheel/Currency Fortune Wheel", order = 1)]
    public class CurrencyFortuneWheel : ScriptableObject
    {
        [SerializeField] protected int[] _currencyAmounts;
        [SerializeField] protected int[] _multipliers;
        [SerializeField] protected int _retryCount = 1;

        protected int _tryCount;

        /// <summary>
        /// With _retryCount 1, the first Spin makes the count 1 and returns true. The second makes
        /// it 2 and returns false.
        /// </summary>
        public bool canRetry => _tryCount <= _retryCount;

        public virtual void Init()
        {
        }

        public virtual void Reset()
        {
            _tryCount = 0;
        }

        public virtual bool Spin()
        {
            _tryCount++;

            return canRetry;
        }
    }
}
