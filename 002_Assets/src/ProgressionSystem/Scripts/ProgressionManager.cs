/*
 * Tracks player XP and level, achievement progress and the day's missions, stored as one JSON file
 * in the persistent data folder. The progress property loads that file on first use and right away
 * redraws the daily missions if the saved date is not today; Update repeats the date check every
 * frame so missions also roll over while the game runs. Claims give coins through StatsManager,
 * then raise an event, then add XP. AddXp turns each crossed level into coins, skin unlocks and
 * level-up events. Static events let other code react without holding the instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class ProgressionManager : SingletonMB<ProgressionManager>
    {
        #region Types

        /// <summary>
        /// Inspector entry: AddXp unlocks this skin when the player reaches levelToUnlock, if it is
        /// still locked.
        /// </summary>
        [Serializable]
        public struct SkinToUnlock
        {
            public int levelToUnlock;
            public SkinData skin;
        }

        /// <summary>
        /// Saved state of one achievement, matched to AchievementData by id; claimedLevels and
        /// skippedLevels hold indexes into its Levels array.
        /// </summary>
        [Serializable]
        private class AchievementProgress
        {
            public string id;
            public int progression;
            public List<int> claimedLevels = new List<int>();
            public List<int> skippedLevels = new List<int>();
        }

        /// <summary>
        /// One of today's missions: which mission, the level index drawn as its objective, progress
        /// toward it, and whether its reward was taken.
        /// </summary>
        [Serializable]
        private class MissionProgress
        {
            public string id;
            public int level;
            public int progression;
            public bool claimed;
        }

        /// <summary>
        /// Root object written with JsonUtility. dailyMissionsDate starts empty, so it never equals
        /// today's stamp and a new save always draws missions on first access.
        /// </summary>
        [Serializable]
        private class SaveData
        {
            public int xp;
            public List<AchievementProgress> achievements = new List<AchievementProgress>();
            public string dailyMissionsDate = "";
            public List<MissionProgress> dailyMissions = new List<MissionProgress>();
            public bool globalRewardClaimed;
        }

        #endregion

        #region Fields

        private const string _saveFileName = "progression.json";
        /// <summary>
        /// Day stamp used only to tell whether the day has changed since missions were drawn.
        /// </summary>
        private const string _dateFormat = "yyyy-MM-dd";

        [SerializeField] private ProgressionData _data;
        public SkinToUnlock[] skinsToUnlock;

        /// <summary>
        /// Null until first read through progress; ClearJSON sets it back to null to force a
        /// reload.
        /// </summary>
        private SaveData _save;

        public ProgressionData Data
        {
            get { return _data; }
        }

        private string savePath
        {
            get { return Path.Combine(Application.persistentDataPath, _saveFileName); }
        }

        /// <summary>
        /// Every public read goes through here, so the first access from anywhere loads the file
        /// and renews missions. Code that has already touched progress uses _save directly.
        /// </summary>
        private SaveData progress
        {
            get
            {
                if (_save == null)
                {
                    Load();
                    // Load has set _save by now, so the progress read inside
                    // RenewDailyMissionsIfNeeded does not come back into this branch.
                    RenewDailyMissionsIfNeeded();
                }
                return _save;
            }
        }

        #endregion

        #region Events

        public static event Action<AchievementData> onMissionIncremented;
        public static event Action<AchievementData> onMissionClaimed;
        public static event Action<GlobalMissionReward> onGlobalMissionClaimed;
        public static event Action<AchievementData, int> onAchievementLevelPassed;
        public static event Action<int> onXpIncremented;
        public static event Action<int> onPlayerLevelUp;
        public static event Action<SkinData> onXPSkinUnlocked;

        #endregion

        #region Save

        private void Load()
        {
            // With no file, progress starts from a new SaveData: 0 XP, no achievements, and an
            // empty date.
            _save = File.Exists(savePath) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(savePath)) : new SaveData();
        }

        private void Save()
        {
            // Creates the folder if it is absent; WriteAllText then replaces the whole file on
            // each save.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(savePath, JsonUtility.ToJson(_save));
        }

        public void ClearJSON()
        {
            // The next progress read finds no file, starts from an empty SaveData and draws new
            // missions.
            File.Delete(savePath);
            _save = null;
        }

        #endregion

        #region Game

        private void Update()
        {
            // Cheap on the same day: the date compare returns early. The first frame after local
            // midnight redraws the missions.
            RenewDailyMissionsIfNeeded();
        }

        /// <summary>
        /// Call at the start of each run: missions marked InARun that were started but not finished
        /// lose their progress.
        /// </summary>
        public void GameStarted()
        {
            foreach (MissionProgress mission in progress.dailyMissions)
            {
                if (GetMission(mission.id).InARun)
                {
                    ResetMissionIfObjectiveNotReached(mission.id);
                }
            }
        }

        public void GameEnded()
        {
            // SetAchievementProgression ignores the best score unless it is above the stored
            // value.
            SetAchievementProgression("Highscore", StatsManager.instance.bestScore);
        }

        #endregion

        #region Missions

        /// <summary>
        /// Draws up to DailyMissionsCount distinct missions, each at a random level, and clears the
        /// previous day's claims and global reward. Example: with 5 missions in the pool and a
        /// count of 3, three different missions are picked; with only 2, both are picked and the
        /// loop stops.
        /// </summary>
        private void RenewDailyMissionsIfNeeded()
        {
            // Local date with the invariant culture, so the stamp has the same form on any device
            // locale.
            string today = DateTime.Now.ToString(_dateFormat, CultureInfo.InvariantCulture);

            if (progress.dailyMissionsDate == today)
            {
                return;
            }

            // progress was read just above, so _save is loaded.
            _save.dailyMissionsDate = today;
            _save.dailyMissions.Clear();
            _save.globalRewardClaimed = false;

            // A copy, so removing picked missions leaves the asset's array untouched and no
            // mission is drawn twice.
            List<AchievementData> pool = new List<AchievementData>(_data.Missions);

            for (int i = 0; i < _data.DailyMissionsCount && pool.Count > 0; ++i)
            {
                // The integer Range excludes its max, so the index is in 0..Count-1.
                AchievementData mission = pool[UnityEngine.Random.Range(0, pool.Count)];
                pool.Remove(mission);

                MissionProgress dailyMission = new MissionProgress();
                dailyMission.id = mission.Id;
                // The drawn level fixes today's objective and reward for this mission.
                dailyMission.level = UnityEngine.Random.Range(0, mission.Levels.Length);
                _save.dailyMissions.Add(dailyMission);
            }

            Save();
        }

        public TimeSpan GetTimeBeforeNextDailyMission()
        {
            // Time until the next local midnight, when the date check in Update sees a new day.
            return DateTime.Today.AddDays(1) - DateTime.Now;
        }

        private AchievementData GetMission(string missionId)
        {
            // Null if no configured mission has this id.
            return Array.Find(_data.Missions, mission => mission.Id == missionId);
        }

        private MissionProgress GetDailyMission(string missionId)
        {
            // Null when the mission was not drawn today; the getters below then return 0 or false.
            return progress.dailyMissions.Find(mission => mission.id == missionId);
        }

        public AchievementData[] GetDailyMissions()
        {
            // Follows the order in which today's missions were drawn.
            return progress.dailyMissions.ConvertAll(mission => GetMission(mission.id)).ToArray();
        }

        public bool IsDailyMission(string missionId)
        {
            return GetDailyMission(missionId) != null;
        }

        public bool IsDailyMission(AchievementData mission)
        {
            return IsDailyMission(mission.Id);
        }

        public int GetMissionLevel(AchievementData mission)
        {
            MissionProgress dailyMission = GetDailyMission(mission.Id);
            return dailyMission == null ? 0 : dailyMission.level;
        }

        public int GetMissionProgression(AchievementData mission)
        {
            MissionProgress dailyMission = GetDailyMission(mission.Id);
            return dailyMission == null ? 0 : dailyMission.progression;
        }

        public int GetMissionObjective(AchievementData mission)
        {
            // For a mission not drawn today this reads level 0.
            return mission.Levels[GetMissionLevel(mission)].Objective;
        }

        public bool GetMissionClaimed(AchievementData mission)
        {
            MissionProgress dailyMission = GetDailyMission(mission.Id);
            return dailyMission != null && dailyMission.claimed;
        }

        public int GetNotClaimedMissionsNumber()
        {
            return progress.dailyMissions.FindAll(mission => !mission.claimed).Count;
        }

        public void IncrementMission(string missionId, int amount)
        {
            // Ignored for missions not drawn today.
            MissionProgress dailyMission = GetDailyMission(missionId);

            if (dailyMission != null)
            {
                SetMissionProgression(dailyMission, dailyMission.progression + amount);
            }
        }

        public void SetMissionProgression(string missionId, int value)
        {
            MissionProgress dailyMission = GetDailyMission(missionId);

            if (dailyMission != null)
            {
                SetMissionProgression(dailyMission, value);
            }
        }

        // A reached objective stays reached; the progression never goes past the objective.
        private void SetMissionProgression(MissionProgress dailyMission, int value)
        {
            AchievementData mission = GetMission(dailyMission.id);
            int objective = mission.Levels[dailyMission.level].Objective;

            if (dailyMission.progression >= objective)
            {
                return;
            }

            // Example: objective 10, progression 7, value 15 gives a stored 10; a later call then
            // returns at the first check.
            int progression = Mathf.Min(value, objective);

            // No save and no event when the value does not change.
            if (progression == dailyMission.progression)
            {
                return;
            }

            dailyMission.progression = progression;
            Save();

            if (onMissionIncremented != null)
            {
                onMissionIncremented(mission);
            }
        }

        public void ResetMissionIfObjectiveNotReached(string missionId)
        {
            MissionProgress dailyMission = GetDailyMission(missionId);

            // Only partial progress is reset: 0 stays 0 and a reached objective is kept.
            if (dailyMission != null && dailyMission.progression > 0 && dailyMission.progression < GetMission(missionId).Levels[dailyMission.level].Objective)
            {
                dailyMission.progression = 0;
                Save();
            }
        }

        public void SkipMission(AchievementData mission)
        {
            // Raises progression to the objective, which makes the mission claimable; it is not
            // claimed here.
            SetMissionProgression(mission.Id, GetMissionObjective(mission));
        }

        // Gives the mission's coins and XP, once its objective is reached.
        public void ClaimMission(AchievementData mission)
        {
            MissionProgress dailyMission = GetDailyMission(mission.Id);
            // Precondition: the mission is one of today's; dailyMission is used without a null
            // check.
            AchievementLevel level = mission.Levels[dailyMission.level];

            if (dailyMission.claimed || dailyMission.progression < level.Objective)
            {
                return;
            }

            // Marked and saved before any reward, so a repeated call returns early.
            dailyMission.claimed = true;
            Save();

            StatsManager.instance.AddCurrency(level.Reward, true);

            // Raised before the XP: a level's gun shows the inventory page, and the coins fly from the missions page.
            if (onMissionClaimed != null)
            {
                onMissionClaimed(mission);
            }

            AddXp(level.XP);
            SGAchievements.Increment(SGAchievements.AchievementType.DoMissions);
        }

        public bool GetGlobalMissionRewardClaimed()
        {
            return progress.globalRewardClaimed;
        }

        // Gives the global reward once every daily mission is claimed.
        public void ClaimGlobalMissionReward()
        {
            if (progress.globalRewardClaimed || GetNotClaimedMissionsNumber() > 0)
            {
                return;
            }

            _save.globalRewardClaimed = true;
            Save();

            // Summed so the coins go out in one AddCurrency call and the XP in one AddXp call,
            // which then handles any level-ups.
            int currency = 0;
            int xp = 0;

            foreach (ProgressionReward reward in _data.GlobalReward.Rewards)
            {
                currency += reward.CurrencyReward;
                xp += reward.XpReward;
            }

            StatsManager.instance.AddCurrency(currency, true);

            if (onGlobalMissionClaimed != null)
            {
                onGlobalMissionClaimed(_data.GlobalReward);
            }

            AddXp(xp);
        }

        #endregion

        #region Achievements

        /// <summary>
        /// Creates the entry on first use without saving it; it reaches disk with the next Save.
        /// Plain getters can add entries this way.
        /// </summary>
        private AchievementProgress GetProgress(AchievementData achievement)
        {
            AchievementProgress achievementProgress = progress.achievements.Find(a => a.id == achievement.Id);

            if (achievementProgress == null)
            {
                achievementProgress = new AchievementProgress();
                achievementProgress.id = achievement.Id;
                _save.achievements.Add(achievementProgress);
            }

            return achievementProgress;
        }

        public AchievementData GetAchievement(string achievementId)
        {
            return Array.Find(_data.Achievements, achievement => achievement.Id == achievementId);
        }

        public void IncrementAchievement(string achievementId, int amount)
        {
            // Unknown ids are ignored.
            AchievementData achievement = GetAchievement(achievementId);

            if (achievement != null)
            {
                IncrementAchievement(achievement, amount);
            }
        }

        public void IncrementAchievement(AchievementData achievement, int amount)
        {
            // Goes through SetProgression so that crossed levels raise their events.
            SetProgression(achievement, GetAchievementProgression(achievement) + amount);
        }

        // For the "best" values (highscore, longest shotstreak): the progression only goes up.
        public void SetAchievementProgression(string achievementId, int value)
        {
            AchievementData achievement = GetAchievement(achievementId);

            if (achievement != null && value > GetAchievementProgression(achievement))
            {
                SetProgression(achievement, value);
            }
        }

        /// <summary>
        /// Saves, then raises onAchievementLevelPassed for each level whose objective is above
        /// previous and at most value. Example: objectives 5, 10 and 20, previous 4, value 12:
        /// events for 5 and 10.
        /// </summary>
        private void SetProgression(AchievementData achievement, int value)
        {
            AchievementProgress achievementProgress = GetProgress(achievement);
            int previous = achievementProgress.progression;

            achievementProgress.progression = value;
            Save();

            for (int i = 0; i < achievement.Levels.Length; ++i)
            {
                int objective = achievement.Levels[i].Objective;

                if (previous < objective && value >= objective && onAchievementLevelPassed != null)
                {
                    onAchievementLevelPassed(achievement, objective);
                }
            }
        }

        public int GetAchievementProgression(AchievementData achievement)
        {
            return GetProgress(achievement).progression;
        }

        public int GetAchievementObjective(AchievementData achievement, int level)
        {
            return achievement.Levels[level].Objective;
        }

        public int GetAchievementReward(AchievementData achievement, int level)
        {
            return achievement.Levels[level].Reward;
        }

        public int GetAchievementXPReward(AchievementData achievement, int level)
        {
            return achievement.Levels[level].XP;
        }

        public LocalizationKey GetAchievementDescription(AchievementData achievement)
        {
            return achievement.Description;
        }

        public bool GetAchievementClaimed(AchievementData achievement, int level)
        {
            return GetProgress(achievement).claimedLevels.Contains(level);
        }

        public bool GetAchievementSkipped(AchievementData achievement, int level)
        {
            return GetProgress(achievement).skippedLevels.Contains(level);
        }

        /// <summary>
        /// Makes the level claimable whatever the progression; the callback runs after the save.
        /// </summary>
        public void SkipAchievement(AchievementData achievement, int level, Action callback)
        {
            GetProgress(achievement).skippedLevels.Add(level);
            Save();

            if (callback != null)
            {
                callback();
            }
        }

        private bool IsAchievementClaimable(AchievementData achievement, int level)
        {
            // Reached or skipped, and not yet claimed; each level is checked on its own.
            return (GetAchievementProgression(achievement) >= achievement.Levels[level].Objective || GetAchievementSkipped(achievement, level))
                && !GetAchievementClaimed(achievement, level);
        }

        public bool HasClaimableAchievements()
        {
            foreach (AchievementData achievement in _data.Achievements)
            {
                for (int i = 0; i < achievement.Levels.Length; ++i)
                {
                    if (IsAchievementClaimable(achievement, i))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Claims every reached (or skipped) level and gives their coins and XP; returns what was given.
        // onCurrencyGiven is called between the coins and the XP (a level's gun shows the inventory page).
        public ProgressionReward ClaimAllAchievements(Action<ProgressionReward> onCurrencyGiven = null)
        {
            ProgressionReward reward = new ProgressionReward();

            foreach (AchievementData achievement in _data.Achievements)
            {
                for (int i = 0; i < achievement.Levels.Length; ++i)
                {
                    if (IsAchievementClaimable(achievement, i))
                    {
                        // The level is recorded as claimed here; one Save after the loop writes
                        // every claimed level at once.
                        GetProgress(achievement).claimedLevels.Add(i);
                        reward.CurrencyReward += achievement.Levels[i].Reward;
                        reward.XpReward += achievement.Levels[i].XP;
                    }
                }
            }

            Save();

            // Runs even when nothing was claimable: zero coins are added, and AddXp(0) still saves
            // and raises onXpIncremented.
            StatsManager.instance.AddCurrency(reward.CurrencyReward, true);

            if (onCurrencyGiven != null)
            {
                onCurrencyGiven(reward);
            }

            AddXp(reward.XpReward);

            return reward;
        }

        #endregion

        #region XP and levels

        public int GetXP()
        {
            return progress.xp;
        }

        public int GetLevel()
        {
            return GetLevelFromXp(GetXP());
        }

        // Total XP needed to reach the level (level 1 at 0 XP).
        public int GetXpForLevel(int level)
        {
            int xp = 0;

            // Going from level i to i+1 costs XpPerLevel + (i-1)*XpIncreasePerLevel. With 100 and
            // 50: level 2 needs 100, level 3 needs 100+150 = 250, level 4 needs 250+200 = 450.
            for (int i = 1; i < level; ++i)
            {
                xp += _data.XpPerLevel + (i - 1) * _data.XpIncreasePerLevel;
            }

            return xp;
        }

        public int GetLevelFromXp(int xp)
        {
            int level = 1;

            // Counts up while the XP covers the next threshold. Example with 100 and 50: 300 XP is
            // at least 250 but below 450, so level 3.
            while (xp >= GetXpForLevel(level + 1))
            {
                level++;
            }

            return level;
        }

        // Each level passed gives CurrencyRewardPerLevel coins and unlocks the skins of that level.
        public void AddXp(int amount)
        {
            // Level is read before adding so every level crossed in one call gets its own loop
            // pass.
            int previousLevel = GetLevel();

            progress.xp += amount;
            Save();

            if (onXpIncremented != null)
            {
                onXpIncremented(_save.xp);
            }

            int level = GetLevel();

            // Example with 100 and 50: going from 240 to 460 XP moves level 2 to 4, so the loop
            // runs for 3 and then 4.
            for (int newLevel = previousLevel + 1; newLevel <= level; ++newLevel)
            {
                // The second argument is false while the SpinnyGunMode reports isPlaying.
                StatsManager.instance.AddCurrency(_data.CurrencyRewardPerLevel, !MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying);

                foreach (SkinToUnlock skinToUnlock in skinsToUnlock)
                {
                    // Skins already unlocked by other means are skipped and raise no event.
                    if (skinToUnlock.levelToUnlock == newLevel && !skinToUnlock.skin.isUnlocked)
                    {
                        SkinManager.instance.UnlockSkin(skinToUnlock.skin, false);

                        if (onXPSkinUnlocked != null)
                        {
                            onXPSkinUnlocked(skinToUnlock.skin);
                        }
                    }
                }

                if (onPlayerLevelUp != null)
                {
                    onPlayerLevelUp(newLevel);
                }
            }
        }

        public void GetLevelTitle(Text text)
        {
            int level = GetLevel();

            // Takes the last title whose levelToUnlock the level reaches, which relies on
            // ascending order; if none matches, the text is left as it was.
            for (int i = _data.LevelTitles.Length - 1; i >= 0; i--)
            {
                if (level >= _data.LevelTitles[i].levelToUnlock)
                {
                    LocalizationManager.instance.SetStringToText(_data.LevelTitles[i].title, text);
                    return;
                }
            }
        }

        /// <summary>
        /// Index of the locked skin with the lowest levelToUnlock above the current level, or -1.
        /// On a tie the first in the array wins, because the compare is strict.
        /// </summary>
        private int GetNextUnlockableSkinIndex()
        {
            int level = GetLevel();
            int index = -1;

            for (int i = 0; i < skinsToUnlock.Length; i++)
            {
                if (skinsToUnlock[i].levelToUnlock > level && !skinsToUnlock[i].skin.isUnlocked
                    && (index < 0 || skinsToUnlock[i].levelToUnlock < skinsToUnlock[index].levelToUnlock))
                {
                    index = i;
                }
            }

            return index;
        }

        // -1 when every level skin is unlocked.
        public int GetLevelsBeforeNextUnlockableSkin()
        {
            int index = GetNextUnlockableSkinIndex();
            // When not -1 this is at least 1, since only skins above the current level are chosen.
            return index < 0 ? -1 : skinsToUnlock[index].levelToUnlock - GetLevel();
        }

        // null when every level skin is unlocked.
        public SkinData GetNextUnlockableSkin()
        {
            int index = GetNextUnlockableSkinIndex();
            return index < 0 ? null : skinsToUnlock[index].skin;
        }

        #endregion
    }
}
