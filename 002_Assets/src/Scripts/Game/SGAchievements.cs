/*
 * Turns one gameplay event type into progress calls on ProgressionManager, fanning it out to
 * string-keyed missions, achievements and per-run missions. Callers pass the event and an amount
 * that defaults to 1. Each case forwards that same amount to every key it touches. Stages,
 * DifferentGuns, ReachScore and ReachShotstreak feed only a mission. DoShotstreak and DoMissions
 * feed only an achievement.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public static class SGAchievements
{

	public enum AchievementType
	{
		Coins,
		Bullets,
		Bosses,
		EnemyTargets,
		Stages,
		Games,
		DifferentGuns,
		UnlockSkin,
		ReachScore,
		ReachShotstreak,
		DoShotstreak,
		DoMissions,
		LaunchLuckyWheel
	}

	/// <summary>
	/// The amount is passed through as given, so zero or negative values reach ProgressionManager
	/// unchanged.
	/// </summary>
	public static void Increment(AchievementType missionType,int amount = 1)
	{
		switch (missionType)
		{
			
			// Bosses, Coins and EnemyTargets each update three counters: the mission, the
			// achievement and an InARun mission.
			case AchievementType.Bosses:
				ProgressionManager.instance.IncrementMission("DefeatBosses", amount);
				ProgressionManager.instance.IncrementAchievement("DefeatBosses", amount);
				ProgressionManager.instance.IncrementMission("DefeatBossesInARun", amount);
				break;
			case AchievementType.Bullets:
				ProgressionManager.instance.IncrementMission("ShootBullets", amount);
				ProgressionManager.instance.IncrementAchievement("ShootBullets", amount);
				break;
			case AchievementType.Coins:
				ProgressionManager.instance.IncrementMission("CollectCoins", amount);
				ProgressionManager.instance.IncrementAchievement("CollectCoins", amount);
				ProgressionManager.instance.IncrementMission("CollectCoinsInARun", amount);
				break;
			case AchievementType.EnemyTargets:
				ProgressionManager.instance.IncrementMission("ShootEnemyTargets", amount);
				ProgressionManager.instance.IncrementAchievement("ShootEnemyTargets", amount);
				ProgressionManager.instance.IncrementMission("ShootEnemyTargetsInARun", amount);

				break;
			case AchievementType.Games:
				ProgressionManager.instance.IncrementMission("PlayGames", amount);
				ProgressionManager.instance.IncrementAchievement("PlayGames", amount);
				break;
			case AchievementType.Stages:
				ProgressionManager.instance.IncrementMission("FinishStagesInARowWithoutMissingAShot", amount);
				break;
			case AchievementType.DifferentGuns:
				ProgressionManager.instance.IncrementMission("PlayWithDifferentGuns", amount);
				break;
			// Unlocking a skin is counted under the UnlockGuns keys.
			case AchievementType.UnlockSkin:
				ProgressionManager.instance.IncrementMission("UnlockGuns", amount);
				ProgressionManager.instance.IncrementAchievement("UnlockGuns", amount);
				break;
			case AchievementType.ReachScore:
				ProgressionManager.instance.IncrementMission("ReachScore", amount);
				break;
			case AchievementType.ReachShotstreak:
				ProgressionManager.instance.IncrementMission("ReachShotstreak", amount);
				break;
			// DoShotstreak feeds the NbShotstreak achievement, which is a different counter from
			// the ReachShotstreak mission above.
			case AchievementType.DoShotstreak:
				ProgressionManager.instance.IncrementAchievement("NbShotstreak", amount);
				break;
			case AchievementType.DoMissions:
				ProgressionManager.instance.IncrementAchievement("CompleteMissions", amount);
				break;
			case AchievementType.LaunchLuckyWheel:
				ProgressionManager.instance.IncrementMission("LaunchLuckyWheel", amount);
				ProgressionManager.instance.IncrementAchievement("LaunchLuckyWheel", amount);
				break;
			// Any enum value without a case is ignored, so a new AchievementType needs its own
			// case here to count.
			default:
				break;
		}
	}

}
