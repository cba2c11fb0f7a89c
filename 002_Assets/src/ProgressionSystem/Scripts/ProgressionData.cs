/*
 * Asset holding progression tuning: achievements and the mission pool with their levels, the daily
 * mission count, the global reward, XP curve values, per-level coins and level titles.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "ProgressionData", menuName = "TelbetorStarterKit/Progression Data")]
    public class ProgressionData : ScriptableObject
    {
        [Serializable]
        public struct LevelTitle
        {
            public int levelToUnlock;
            public LocalizationKey title;
        }

        [Header("Achievements")]
        public AchievementData[] Achievements;

        [Header("Daily missions")]
        public AchievementData[] Missions;
        /// <summary>
        /// Upper bound on missions drawn per day; fewer are drawn when Missions has fewer entries.
        /// </summary>
        public int DailyMissionsCount = 3;
        [Tooltip("Given once all the daily missions are claimed.")]
        public GlobalMissionReward GlobalReward;

        [Header("XP and levels")]
        [Tooltip("XP needed to go from level 1 to level 2.")]
        public int XpPerLevel = 100;
        [Tooltip("Added to the XP needed for each next level.")]
        public int XpIncreasePerLevel = 50;
        public int CurrencyRewardPerLevel;
        /// <summary>
        /// GetLevelTitle scans this array from the end and stops at the first match, so the sort
        /// order decides the title.
        /// </summary>
        [Tooltip("Sorted by levelToUnlock, ascending.")]
        public LevelTitle[] LevelTitles;
    }
}
