/*
 * A boss stage asset that can only be encountered once one configured unlock condition holds.
 * IsThisBossMeetable checks that condition against the live level, unlocked skin count,
 * achievement progress and the equipped skin. SetUnlockConditionDescription runs the same checks
 * to fill a UI Text with either a locked message or a ready message. Both methods read the single
 * string arg: they parse it as an integer threshold for counting conditions and compare it as a
 * skin id for GUN_EQUIPPED. For every counting condition, arg must hold a decimal integer, since
 * int.Parse throws FormatException on any other text.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "BossSecretStage", menuName = "SG/Boss Secret Stage", order = 2)]
public class BossSecretStage : BossStage
{
    /// <summary>
    /// Picks which case of both switches runs; rarity and typeGun below are read only by
    /// GUN_TYPE_RARITY_EQUIPED.
    /// </summary>
    [Header("Unlock condition")]
    public UnlockConditionBossSecret thisBossUnlockCondition;
    public SkinRarity rarity;
    public GunType typeGun;

    /// <summary>
    /// For example, with LEVEL and arg "5" the boss becomes meetable from level 5 on; with
    /// GUN_EQUIPPED, arg must equal the equipped skin's id.
    /// </summary>
    [Header("Unlock condition arguments")]
    public string arg = "none";

    [Header("Others")]
    [SerializeField] private LocalizationKey keyLocaBoss = LocalizationKey.NONE;
    [SerializeField] private LocalizationKey readyToBeEncounteredLocalizationKey = LocalizationKey.BOSS_READY_TO_BE_ENCOUNTERED;

    /// <summary>
    /// Returns true when the condition currently holds; skin is read only by the two gun
    /// conditions. Every numeric threshold is inclusive (progress &gt;= arg), and an enum value
    /// with no case falls through to false.
    /// </summary>
    public bool IsThisBossMeetable(SGSkinData skin)
    {
        switch (thisBossUnlockCondition)
        {
            case UnlockConditionBossSecret.NONE:
                Debug.Log("No Condition boss " + bossNameKey);
                return true;
            case UnlockConditionBossSecret.LEVEL:
                // Example: arg "10" at level 10 gives 10 <= 10, so it returns true.
                var levelObj = int.Parse(arg);
                return levelObj <= ProgressionManager.instance.GetLevel();
            case UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED:
                var gunUnlockedNumberObj = int.Parse(arg);
                return gunUnlockedNumberObj <= SkinManager.instance.GetAllUnlockedSkinsCount();
            case UnlockConditionBossSecret.GUN_EQUIPPED:
                return arg == skin.id;
            case UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED:
                // The gun's type list must contain typeGun and the skin's rarity must match
                // exactly; neither condition is enough alone.
                return skin.gunData.thisGunType.Contains(typeGun) && rarity == skin.Rarity;
            case UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED:
                // Counts that are tracked as achievements are read by looking the achievement up
                // by name and then reading its progression value.
                var bossDefeatedAchivement = ProgressionManager.instance.GetAchievement("DefeatBosses");
                var defeatedBoss = ProgressionManager.instance.GetAchievementProgression(bossDefeatedAchivement);
                var bossDefeatedNumberObj = int.Parse(arg);
                return bossDefeatedNumberObj <= defeatedBoss;
            case UnlockConditionBossSecret.NUMBER_GAME_PLAYED:
                var playGamesAchievement = ProgressionManager.instance.GetAchievement("PlayGames");
                var gamePlayed = ProgressionManager.instance.GetAchievementProgression(playGamesAchievement);
                var gamePlayNumberObj = int.Parse(arg);
                return gamePlayNumberObj <= gamePlayed;
            case UnlockConditionBossSecret.HIGHSCORE:
                var highScoreAchievement = ProgressionManager.instance.GetAchievement("Highscore");
                var highscore = ProgressionManager.instance.GetAchievementProgression(highScoreAchievement);
                var highscoreObj = int.Parse(arg);
                return highscoreObj <= highscore;
            case UnlockConditionBossSecret.NUMBER_MISSIONS_DONE:
                var missionsAchivement = ProgressionManager.instance.GetAchievement("CompleteMissions");
                var mission = ProgressionManager.instance.GetAchievementProgression(missionsAchivement);
                var missionsNumberObj = int.Parse(arg);
                return missionsNumberObj <= mission;
            case UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE:
                // Counts claimed achievement levels, not achievements: one achievement with three
                // reached and claimed levels adds 3.
                var numberAchievment = 0;
                for (var achievementIndex = 0; achievementIndex < ProgressionManager.instance.Data.Achievements.Length; achievementIndex++)
                {
                    var achievement = ProgressionManager.instance.Data.Achievements[achievementIndex];
                    var progress = ProgressionManager.instance.GetAchievementProgression(achievement);
                    for (var i = 0; i < achievement.Levels.Length; i++)
                    {
                        // A skipped level counts even when progress is below its objective, but
                        // only if it has also been claimed.
                        if (progress >= achievement.Levels[i].Objective || ProgressionManager.instance.GetAchievementSkipped(achievement, i))
                        {
                            if (ProgressionManager.instance.GetAchievementClaimed(achievement, i))
                            {
                                numberAchievment++;
                            }
                        }
                    }
                }

                var NumberAchievmentObj = int.Parse(arg);
                return NumberAchievmentObj <= numberAchievment;
        }
        return false;
    }

    /// <summary>
    /// Works out whether the boss is still locked and how much is missing, then writes the matching
    /// localized string into text.
    /// </summary>
    public void SetUnlockConditionDescription(Text text)
    {
        // This stays 0 for the gun conditions, so their locked message gets 0 as its argument.
        int numberToHave = 0;
        bool haveToBeUnlocked = false;

        switch (thisBossUnlockCondition)
        {
            // Returns without touching text, so the Text keeps whatever it showed before.
            case UnlockConditionBossSecret.NONE:
                return;
            case UnlockConditionBossSecret.GUN_EQUIPPED:
            // Both gun conditions always show the locked message, whatever skin is equipped,
            // because no skin is passed in here.
            case UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED:
                haveToBeUnlocked = true;
                break;
            case UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED:
                var bossDefeatedAchivement = ProgressionManager.instance.GetAchievement("DefeatBosses");
                var defeatedBoss = ProgressionManager.instance.GetAchievementProgression(bossDefeatedAchivement);
                var bossDefeatedNumberObj = int.Parse(arg);
                haveToBeUnlocked = bossDefeatedNumberObj > defeatedBoss;
                // The remaining gap: arg "10" with 7 bosses defeated gives 3. When the threshold
                // is met, the gap is zero or negative, but the ready message is shown instead.
                numberToHave = bossDefeatedNumberObj - defeatedBoss;
                break;
            case UnlockConditionBossSecret.NUMBER_GAME_PLAYED:
                var playGamesAchievement = ProgressionManager.instance.GetAchievement("PlayGames");
                var gamePlayed = ProgressionManager.instance.GetAchievementProgression(playGamesAchievement);
                var gamePlayNumberObj = int.Parse(arg);
                haveToBeUnlocked = gamePlayNumberObj > gamePlayed;
                numberToHave = gamePlayNumberObj - gamePlayed;
                break;
            case UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED:
                var gunUnlockedNumberObj = int.Parse(arg);
                var gunUnlockedNumber = SkinManager.instance.GetAllUnlockedSkinsCount();
                haveToBeUnlocked = gunUnlockedNumberObj > gunUnlockedNumber;
                numberToHave = gunUnlockedNumberObj - gunUnlockedNumber;
                break;
            case UnlockConditionBossSecret.NUMBER_MISSIONS_DONE:
                var missionsAchivement = ProgressionManager.instance.GetAchievement("CompleteMissions");
                var mission = ProgressionManager.instance.GetAchievementProgression(missionsAchivement);
                var missionsNumberObj = int.Parse(arg);
                haveToBeUnlocked = missionsNumberObj > mission;
                numberToHave = missionsNumberObj - mission;
                break;
            case UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE:
                var numberAchievment = 0;
                for (var achievementIndex = 0; achievementIndex < ProgressionManager.instance.Data.Achievements.Length; achievementIndex++)
                {
                    var achievement = ProgressionManager.instance.Data.Achievements[achievementIndex];
                    var progress = ProgressionManager.instance.GetAchievementProgression(achievement);
                    for (var i = 0; i < achievement.Levels.Length; i++)
                    {
                        if (progress >= achievement.Levels[i].Objective || ProgressionManager.instance.GetAchievementSkipped(achievement, i))
                        {
                            if (ProgressionManager.instance.GetAchievementClaimed(achievement, i))
                            {
                                numberAchievment++;
                            }
                        }
                    }
                }

                var NumberAchievmentObj = int.Parse(arg);
                haveToBeUnlocked = NumberAchievmentObj > numberAchievment;
                numberToHave = NumberAchievmentObj - numberAchievment;
                break;
            case UnlockConditionBossSecret.LEVEL:
                var levelObj = int.Parse(arg);
                var level = ProgressionManager.instance.GetLevel();
                haveToBeUnlocked = levelObj > level;
                // Unlike the counting cases, LEVEL and HIGHSCORE pass the target itself rather
                // than the gap: arg "20" at level 12 shows 20.
                numberToHave = levelObj;
                break;
            case UnlockConditionBossSecret.HIGHSCORE:
                var highScoreAchievement = ProgressionManager.instance.GetAchievement("Highscore");
                var highscore = ProgressionManager.instance.GetAchievementProgression(highScoreAchievement);
                var highscoreObj = int.Parse(arg);
                haveToBeUnlocked = highscoreObj > highscore;
                numberToHave = highscoreObj;
                break;
            // Any enum value without its own case is treated as locked and shows the parsed arg.
            default:
                haveToBeUnlocked = true;
                numberToHave = int.Parse(arg);
                break;
        }

        if (haveToBeUnlocked)
        {
            LocalizationManager.instance.SetStringToText(keyLocaBoss, text, numberToHave);
        }
        else
        {
            LocalizationManager.instance.SetStringToText(readyToBeEncounteredLocalizationKey, text);
        }
    }
}
