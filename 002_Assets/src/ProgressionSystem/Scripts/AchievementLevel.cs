/*
 * Holds one achievement level's objective, reward and XP, serializable so Unity can store them.
 */
using System;

namespace TORDATRA.TelbetorStarterKit
{
    [Serializable]
    public class AchievementLevel
    {
        public int Objective;
        public int Reward;
        public int XP;
    }
}
