/*
 * Holds the coins and the XP that one progression reward gives.
 */
using System;

namespace TORDATRA.TelbetorStarterKit
{
    [Serializable]
    public class ProgressionReward
    {
        public int CurrencyReward;
        public int XpReward;
    }
}
