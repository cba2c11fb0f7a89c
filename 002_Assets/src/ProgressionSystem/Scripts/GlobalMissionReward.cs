/*
 * Rewards summed and given together by ClaimGlobalMissionReward.
 */
using System;

namespace TORDATRA.TelbetorStarterKit
{
    [Serializable]
    public class GlobalMissionReward
    {
        public ProgressionReward[] Rewards;
    }
}
