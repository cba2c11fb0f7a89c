/*
 * Serializable definition of an achievement or mission: its id, localized description, per-run
 * flag and ordered levels.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [Serializable]
    public class AchievementData
    {
        public string Id;
        public LocalizationKey Description;
        [Tooltip("Missions only: the progression is reset at the start of each game if the objective is not reached.")]
        public bool InARun;
        public AchievementLevel[] Levels;
    }
}
