/*
 * Base class for reward wheel assets. Spin marks that a spin happened, treats any spin after the
 * first as the bonus spin, and leaves the reward choice to the subclass. Clear resets both flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class FortuneWheel : ScriptableObject
    {
        public bool spinFlag { get; protected set; }
        public bool bonusSpinFlag { get; protected set; }

        public abstract IList<FortuneWheelReward> GetAvailableRewards();

        public FortuneWheelReward Spin()
        {
            // The flags are updated before OnSpin, so subclasses already see bonusSpinFlag for
            // this spin.
            if (spinFlag)
                bonusSpinFlag = true;

            spinFlag = true;
            return OnSpin();
        }

        protected abstract FortuneWheelReward OnSpin();

        public virtual void Clear()
        {
            spinFlag = false;
            bonusSpinFlag = false;
        }
    }
}
