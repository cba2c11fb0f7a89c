// The scene's progression: the missions and achievements data, the XP levels and the skins they unlock.
using TORDATRA.TelbetorStarterKit;

public static partial class Scene
{
	static partial void BuildProgression()
	{
		ProgressionData data = Asset<ProgressionData>("ProgressionData");
		data.Missions = new[] { Objective("ShootBullets", LocalizationKey.ShootBullets, 10, 20, 5), Objective("ShootEnemyTargets", LocalizationKey.ShootEnemyTargets, 5, 20, 5), Objective("PlayGames", LocalizationKey.PlayGames, 2, 20, 5) };
		data.Achievements = new[] { Objective("ShootBullets", LocalizationKey.ShootBullets, 20, 50, 10), Objective("PlayGames", LocalizationKey.PlayGames, 3, 50, 10) };
		data.GlobalReward = new GlobalMissionReward { Rewards = new[] { new ProgressionReward { CurrencyReward = 50, XpReward = 20 } } };
		data.CurrencyRewardPerLevel = 25;
		Set(Manager<ProgressionManager>(), "_data", data);
	}

	static AchievementData Objective(string id, LocalizationKey description, int objective, int reward, int xp)
	{
		return new AchievementData { Id = id, Description = description, Levels = new[] { new AchievementLevel { Objective = objective, Reward = reward, XP = xp } } };
	}
}
