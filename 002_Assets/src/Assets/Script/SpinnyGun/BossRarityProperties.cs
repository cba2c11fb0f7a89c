using System;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// One row of BossManager's rarity table: the rarity of the bosses from a difficulty level on, and the XP they give.
    /// The rows are sorted by ascending difficultyLevel.
    /// </summary>
    [Serializable]
    public class BossRarityProperties
    {
        public SkinRarity rarity;
        public int difficultyLevel;
        public int xpReward;
    }
}
