// Daily missions, achievements, XP and levels, played through the Player's scene; then the rules of ProgressionManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ProgressionTests
{
	static ProgressionManager progression
	{
		get { return ProgressionManager.instance; }
	}

	static string Today
	{
		// The invariant culture and the fixed yyyy-MM-dd format give the exact string that is
		// written into the JSON and later replaced to fake an old date.
		get { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
	}

	// A fresh Player whose saved progress (the game's JSON file) holds that XP and today's daily missions ("id:level:progression").
	static string Start(int xp, params string[] missions)
	{
		string prefs = Path.GetTempFileName();
		// The progress file lives in a directory named after the prefs file plus ".data", which
		// has to exist before WriteAllText.
		Directory.CreateDirectory(prefs + ".data");
		// Each "id:level:progression" becomes one JSON object, so "ShootBullets:0:2" gives
		// {"id":"ShootBullets","level":0,"progression":2}; with no missions, the array is empty.
		string daily = string.Join(",", missions.Select(m => m.Split(':')).Select(m => "{\"id\":\"" + m[0] + "\",\"level\":" + m[1] + ",\"progression\":" + m[2] + "}"));
		// The missions are dated today, so the game keeps them as today's daily missions instead
		// of choosing new ones.
		File.WriteAllText(SavePath(prefs), "{\"xp\":" + xp + ",\"dailyMissionsDate\":\"" + Today + "\",\"dailyMissions\":[" + daily + "]}");
		Host.Start(prefs);
		return prefs;
	}

	static string SavePath(string prefs)
	{
		return Path.Combine(prefs + ".data", "progression.json");
	}

	static AchievementData Mission(string id)
	{
		// First throws when the id is not among the data's missions.
		return progression.Data.Missions.First(m => m.Id == id);
	}

	static int Progress(string missionId)
	{
		return progression.GetMissionProgression(Mission(missionId));
	}

	#region Jobs

	[Fact]
	public void ARunMovesTheDailyMissionsAndADoneMissionShowsItsNotice()
	{
		Start(0, "ShootBullets:0:0", "ShootEnemyTargets:0:0", "PlayGames:0:0");
		Play.Do("click Play", "wait 2");
		// Starting a game completes PlayGames at once; one tap that hits a target then moves both
		// ShootBullets and ShootEnemyTargets by one.
		Assert.Contains("MissionNoticeText: Mission complete! Play a game", Play.Screen);
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 0.5");

		Assert.Equal(1, Progress("ShootBullets"));
		Assert.Equal(1, Progress("ShootEnemyTargets"));
		Assert.Equal(1, Progress("PlayGames"));
	}

	[Fact]
	public void TheMissionsPageShowsFillAndTimeLeftAndClaimingGivesCoinsAndXp()
	{
		Start(0, "ShootBullets:0:2", "PlayGames:0:1", "CollectCoins:1:0");
		int coins = StatsManager.instance.currency;
		Play.Do("click Missions");
		string screen = Play.Screen;
		Assert.Contains("Objective: Shoot 5 bullets", screen);
		Assert.Contains("Progress: 2/5", screen);
		Assert.Contains("Objective: Play a game", screen);
		Assert.Contains("Progress: 1/1", screen);
		// At level 1, CollectCoins shows a larger objective than the other missions at level 0.
		Assert.Contains("Objective: Collect 6 coins", screen);
		TimeSpan left = progression.GetTimeBeforeNextDailyMission();
		// Only the two-digit hour of the time left is checked, so the minutes may change between
		// reading and showing.
		Assert.Contains(string.Format("TimeLeft: {0:00}:", left.Hours), screen);

		// Only PlayGames is complete, so Claim gives its 20 coins and 50 XP; the claim button then
		// turns off.
		Play.Do("click Claim", "wait 2");
		screen = Play.Screen;
		Assert.Equal(coins + 20, StatsManager.instance.currency);
		Assert.Equal(50, progression.GetXP());
		Assert.Contains("currencyText: " + (coins + 20), screen);
		Assert.Contains("PlayerXp: 50/100", screen);
		Assert.Contains("Done: Mission complete!", screen);
		Assert.Contains("Progress: 2/5", screen);
		Assert.False(Object.FindObjectOfType<SGMissionPage>().transform.Find("Claim").GetComponent<Button>().interactable);
	}

	[Fact]
	public void TheAchievementsPageSkipsByVideoClaimsAllAndShowsTheTabsAndTheCount()
	{
		Start(90);
		int coins = StatsManager.instance.currency;
		Play.Do("click Achievements");
		Assert.Contains("AchievementCount: 0/10", Play.Screen);
		Transform sections = Object.FindObjectOfType<SGAchievementsPage>().transform.Find("Sections");
		// A start at 90 XP lists all ten achievements under InProgress.
		Assert.Equal(10, sections.Find("InProgress").childCount);

		Play.Do("click Skip", "wait 0.5");
		// Exactly one achievement must be skipped at level 0 after the video skip; Single throws
		// otherwise.
		AchievementData skipped = progression.Data.Achievements.Single(a => progression.GetAchievementSkipped(a, 0));
		int objective = skipped.Levels[0].Objective;
		Assert.Contains("Progress: " + objective + "/" + objective, Play.Screen);

		// Its XP gives level 2, whose gun shows the inventory: the coins still fly from the claim button to the counter.
		Play.Do("click ClaimAll", "wait 2");
		Assert.True(progression.GetAchievementClaimed(skipped, 0));
		// On top of the level's reward, the coins include one CurrencyRewardPerLevel, because
		// claiming crosses into level 2.
		Assert.Equal(coins + skipped.Levels[0].Reward + progression.Data.CurrencyRewardPerLevel, StatsManager.instance.currency);
		Assert.Contains("currencyText: " + StatsManager.instance.currency, Play.Screen);
		Assert.Equal(90 + skipped.Levels[0].XP, progression.GetXP());
		// The page is closed and opened again, so that the count and the sections are rebuilt.
		Play.Do("click Main", "click Main", "click Achievements");
		Assert.Contains("AchievementCount: 1/10", Play.Screen);
		Assert.Contains("Done: Achievement unlocked!", Play.Screen);
		Assert.Equal(1, sections.Find("CompletedSection/Completed").childCount);
		Assert.Equal(9, sections.Find("InProgress").childCount);

		Play.Do("click CompletedTab", "wait 1");
		// The Completed tab slides the sections left, and the InProgress tab brings them back to
		// exactly zero.
		Assert.True(sections.localPosition.x < 0f);
		Play.Do("click InProgressTab", "wait 1");
		Assert.Equal(0f, sections.localPosition.x);
	}

	[Fact]
	public void ALevelUpShowsTheLevelPopupWithItsBadgeAndUnlocksAndSelectsTheLevelsGun()
	{
		Start(90, "PlayGames:0:1");
		Play.Do("click XpBar");
		Assert.Contains("popups: SGLevelRecapPopup", Play.Screen);
		Assert.Contains("UnlockLevel: 2", Play.Screen);
		Assert.Contains("UnlockLevel: 3", Play.Screen);
		Play.Do("click Main");
		int coins = StatsManager.instance.currency;

		// Claiming PlayGames adds 50 XP, so 90 becomes 140, past the 100 needed for level 2; that
		// unlocks and selects the first XP gun.
		Play.Do("click Missions", "click Claim", "wait 2");
		string screen = Play.Screen;
		Assert.Contains("popups: SGLevelPopup", screen);
		Assert.Contains("titleTextUI: Level up!", screen);
		Assert.Contains("levelNumber: 2", screen);
		Assert.Contains("PlayerLevel: 2", screen);
		Assert.Equal("SilverBadge", Object.FindObjectOfType<SGLevelPopup>().transform.Find("badgeIcon").GetComponent<Image>().sprite.name);
		Assert.Equal(coins + 20 + progression.Data.CurrencyRewardPerLevel, StatsManager.instance.currency);
		Assert.Contains("currencyText: " + StatsManager.instance.currency, screen);
		SkinData revolver = progression.skinsToUnlock[0].skin;
		Assert.True(revolver.isUnlocked);
		Assert.Equal(revolver, SkinManager.instance.GetSelectedSkin("Gun"));

		Play.Do("click Main");
		Assert.Contains("popups: SGSkinPopup", Play.Screen);
		Play.Do("click Main", "click XpBar");
		// Once level 2 is reached, its unlock leaves the recap list and level 3's stays.
		Assert.DoesNotContain("UnlockLevel: 2", Play.Screen);
		Assert.Contains("UnlockLevel: 3", Play.Screen);
	}

	[Fact]
	public void ProgressSurvivesARestartAndANewDayBringsNewDailyMissions()
	{
		string prefs = Start(40, "ShootBullets:0:2", "PlayGames:0:0", "CollectCoins:0:0");
		Play.Do("click Play", "wait 1");
		Host.Start(prefs);
		// Progress from starting one game survives the restart in both the daily mission and the
		// PlayGames achievement.
		Assert.Equal(1, Progress("PlayGames"));
		Assert.Equal(2, Progress("ShootBullets"));
		Assert.Equal(1, progression.GetAchievementProgression(progression.GetAchievement("PlayGames")));
		Play.Do("click Missions");
		Assert.Contains("Progress: 2/5", Play.Screen);
		Assert.Contains("PlayerXp: 40/100", Play.Screen);

		// Swapping today's date for an old one makes the saved missions stale; the next start
		// draws three new missions at zero, keeps the XP and writes today's date back.
		File.WriteAllText(SavePath(prefs), File.ReadAllText(SavePath(prefs)).Replace(Today, "2000-01-01"));
		Host.Start(prefs);
		AchievementData[] missions = progression.GetDailyMissions();
		Assert.Equal(3, missions.Length);
		Assert.All(missions, m => Assert.Equal(0, progression.GetMissionProgression(m)));
		Assert.Equal(40, progression.GetXP());
		Assert.Contains(Today, File.ReadAllText(SavePath(prefs)));
	}

	#endregion

	#region Rules

	[Fact]
	public void AMissionIsResetOnlyWhenItsObjectiveIsNotReachedAndNeverGoesPastIt()
	{
		Start(0, "ShootBullets:0:2", "PlayGames:0:1", "ShootEnemyTargets:1:0");
		// ShootBullets at 2 has not reached its objective, so it is reset; PlayGames at 1 has
		// reached its objective and keeps it.
		progression.ResetMissionIfObjectiveNotReached("ShootBullets");
		progression.ResetMissionIfObjectiveNotReached("PlayGames");
		Assert.Equal(0, Progress("ShootBullets"));
		Assert.Equal(1, Progress("PlayGames"));

		// Adding 20 is capped at the mission's objective, 8 at level 1; setting a done mission
		// back to 0 is ignored, and a mission that is not one of today's does not move at all.
		progression.IncrementMission("ShootEnemyTargets", 20);
		progression.SetMissionProgression("PlayGames", 0);
		Assert.Equal(8, Progress("ShootEnemyTargets"));
		Assert.Equal(1, Progress("PlayGames"));
		progression.IncrementMission("CollectCoins", 3);
		Assert.False(progression.IsDailyMission("CollectCoins"));
		Assert.Equal(0, Progress("CollectCoins"));
	}

	[Fact]
	public void InARunMissionsStartAgainAtEachGameUnlessDone()
	{
		Start(0, "ShootEnemyTargetsInARun:0:2", "ShootEnemyTargets:0:2", "PlayGames:0:0");
		Play.Do("click Play", "wait 1");
		// Starting a game sets the in-a-run mission back to 0, while ShootEnemyTargets keeps its
		// 2; with 3, the objective is reached, so the next game keeps it.
		Assert.Equal(0, Progress("ShootEnemyTargetsInARun"));
		Assert.Equal(2, Progress("ShootEnemyTargets"));

		Start(0, "ShootEnemyTargetsInARun:0:3");
		Play.Do("click Play", "wait 1");
		Assert.Equal(3, Progress("ShootEnemyTargetsInARun"));
	}

	[Fact]
	public void AchievementLevelsPassAtTheirObjectivesAndBestValuesOnlyGoUp()
	{
		Start(0);
		List<int> passed = new List<int>();
		ProgressionManager.onAchievementLevelPassed += (achievement, objective) => passed.Add(objective);
		// A progression of 9 passes no level; adding 45 makes 54, which passes 10 and 50 in one
		// call, in that order.
		progression.IncrementAchievement("ShootBullets", 9);
		Assert.Empty(passed);
		Assert.False(progression.HasClaimableAchievements());

		progression.IncrementAchievement(progression.GetAchievement("ShootBullets"), 45);
		Assert.Equal(new[] { 10, 50 }, passed);
		progression.SetAchievementProgression("Highscore", 7);
		// Setting 7 passes the level at 5; setting 3 afterwards keeps the best value of 7 and
		// raises nothing.
		progression.SetAchievementProgression("Highscore", 3);
		Assert.Equal(new[] { 10, 50, 5 }, passed);
		Assert.Equal(7, progression.GetAchievementProgression(progression.GetAchievement("Highscore")));
		Assert.True(progression.HasClaimableAchievements());

		ProgressionReward reward = progression.ClaimAllAchievements();
		// ClaimAll returns the sum of the three passed levels' rewards and leaves nothing
		// claimable.
		Assert.Equal(30 + 60 + 50, reward.CurrencyReward);
		Assert.Equal(40 + 80 + 60, reward.XpReward);
		Assert.False(progression.HasClaimableAchievements());
	}

	[Fact]
	public void ARewardIsClaimedOnce()
	{
		Start(0, "PlayGames:0:1", "ShootBullets:0:5", "CollectCoins:0:0");
		int claims = 0, globalClaims = 0;
		ProgressionManager.onMissionClaimed += mission => claims++;
		ProgressionManager.onGlobalMissionClaimed += reward => globalClaims++;
		Play.Do("click Missions");
		// A second claim of PlayGames and a claim of the unfinished CollectCoins change nothing,
		// and the global reward is not yet due: one claim, 50 XP, two missions left.
		progression.ClaimMission(Mission("PlayGames"));
		progression.ClaimMission(Mission("PlayGames"));
		progression.ClaimMission(Mission("CollectCoins"));
		progression.ClaimGlobalMissionReward();
		Assert.Equal(1, claims);
		Assert.Equal(50, progression.GetXP());
		Assert.Equal(2, progression.GetNotClaimedMissionsNumber());

		progression.ClaimMission(Mission("ShootBullets"));
		progression.SkipMission(Mission("CollectCoins"));
		// Skipping CollectCoins completes it, so it can be claimed; with all three claimed, the
		// global reward pays 100 XP once, and a second global claim does nothing.
		progression.ClaimMission(Mission("CollectCoins"));
		progression.ClaimGlobalMissionReward();
		progression.ClaimGlobalMissionReward();
		Assert.Equal(3, claims);
		Assert.Equal(1, globalClaims);
		Assert.Equal(50 * 3 + 100, progression.GetXP());

		progression.IncrementAchievement("PlayGames", 1);
		Assert.Equal(30 + 50 + 100, progression.ClaimAllAchievements().CurrencyReward);
		// A second ClaimAll right after the first finds nothing left and returns zero.
		Assert.Equal(0, progression.ClaimAllAchievements().CurrencyReward);
	}

	[Fact]
	public void TheXpCurveGivesTheLevelsAndEachLevelUnlocksItsGunOnce()
	{
		Start(0);
		// The curve gives 0, 100, 250 and 450 XP for levels 1 to 4, so 99 XP is still level 1 and
		// 250 is exactly level 3.
		Assert.Equal(new[] { 0, 100, 250, 450 }, Enumerable.Range(1, 4).Select(progression.GetXpForLevel));
		Assert.Equal(new[] { 1, 2, 2, 3 }, new[] { 99, 100, 249, 250 }.Select(progression.GetLevelFromXp));
		SkinData revolver = progression.skinsToUnlock[0].skin, blaster = progression.skinsToUnlock[1].skin;
		Assert.Equal(1, progression.GetLevelsBeforeNextUnlockableSkin());
		Assert.Equal(revolver, progression.GetNextUnlockableSkin());

		// Once the first gun is unlocked by hand, the next one is the level-3 gun, two levels
		// away.
		SkinManager.instance.UnlockSkin(revolver, false);
		Assert.Equal(2, progression.GetLevelsBeforeNextUnlockableSkin());
		List<SkinData> unlocked = new List<SkinData>();
		List<int> levels = new List<int>();
		ProgressionManager.onXPSkinUnlocked += unlocked.Add;
		ProgressionManager.onPlayerLevelUp += levels.Add;
		int coins = StatsManager.instance.currency;
		// A gain of 260 XP from 0 crosses 100 and 250 in one call: it raises levels 2 and 3, pays
		// the per-level coins twice and unlocks only the blaster; after that, -1 and null mean no
		// gun is left.
		progression.AddXp(260);
		Assert.Equal(new[] { 2, 3 }, levels);
		Assert.Equal(new[] { blaster }, unlocked);
		Assert.True(blaster.isUnlocked);
		Assert.Equal(coins + 2 * progression.Data.CurrencyRewardPerLevel, StatsManager.instance.currency);
		Assert.Equal(-1, progression.GetLevelsBeforeNextUnlockableSkin());
		Assert.Null(progression.GetNextUnlockableSkin());
		Text title = new GameObject("Title").AddComponent<Text>();
		// GetLevelTitle writes the title for the current level into the given Text.
		progression.GetLevelTitle(title);
		Assert.Equal("Gunslinger", title.text);
	}

	[Fact]
	public void TheProgressRoundTripsThroughItsJsonFileAndClearJsonForgetsIt()
	{
		string prefs = Start(30, "PlayGames:1:2", "ShootBullets:0:5");
		AchievementData bullets = progression.GetAchievement("ShootBullets"), games = progression.GetAchievement("PlayGames");
		Play.Do("click Missions");
		progression.ClaimMission(Mission("ShootBullets"));
		progression.IncrementAchievement(bullets, 12);
		progression.SkipAchievement(games, 1, null);
		progression.ClaimAllAchievements();

		Host.Start(prefs);
		// The XP adds up the starting 30, the ShootBullets mission claim of 50 and the three
		// achievement levels claimed by ClaimAll.
		Assert.Equal(30 + 50 + 40 + 80 + 60, progression.GetXP());
		Assert.Equal(1, progression.GetMissionLevel(Mission("PlayGames")));
		Assert.Equal(2, Progress("PlayGames"));
		Assert.True(progression.GetMissionClaimed(Mission("ShootBullets")));
		Assert.Equal(12, progression.GetAchievementProgression(bullets));
		Assert.True(progression.GetAchievementClaimed(bullets, 0));
		Assert.False(progression.GetAchievementClaimed(bullets, 1));
		// The skipped level 1 of PlayGames is both skipped and claimed after ClaimAll, and it
		// survives the restart.
		Assert.True(progression.GetAchievementSkipped(games, 1) && progression.GetAchievementClaimed(games, 1));

		// ClearJSON deletes the file and also resets the progress held in memory.
		progression.ClearJSON();
		Assert.False(File.Exists(SavePath(prefs)));
		Assert.Equal(0, progression.GetXP());
		Assert.Equal(0, progression.GetAchievementProgression(bullets));
		Assert.All(progression.GetDailyMissions(), m => Assert.Equal(0, progression.GetMissionProgression(m)));
	}

	[Fact]
	public void SGAchievementsIncrementMovesItsMissionsAndAchievements()
	{
		// type = the daily missions it moves / the achievements it moves
		string[] table =
		{
			"Bosses=DefeatBosses,DefeatBossesInARun/DefeatBosses", "Bullets=ShootBullets/ShootBullets", "Coins=CollectCoins,CollectCoinsInARun/CollectCoins",
			"EnemyTargets=ShootEnemyTargets,ShootEnemyTargetsInARun/ShootEnemyTargets", "Stages=FinishStagesInARowWithoutMissingAShot/", "Games=PlayGames/PlayGames",
			"DifferentGuns=PlayWithDifferentGuns/", "UnlockSkin=UnlockGuns/UnlockGuns", "ReachScore=ReachScore/", "ReachShotstreak=ReachShotstreak/",
			"DoShotstreak=/NbShotstreak", "DoMissions=/CompleteMissions", "LaunchLuckyWheel=LaunchLuckyWheel/LaunchLuckyWheel",
		};
		// Every id named anywhere in the table, with empty entries dropped and duplicates removed.
		string[] ids = table.SelectMany(row => row.Split('=')[1].Split('/', ',')).Where(id => id != "").Distinct().ToArray();
		Start(0);
		ProgressionData data = ScriptableObject.CreateInstance<ProgressionData>();
		data.Missions = ids.Select(id => new AchievementData { Id = id, Levels = new[] { new AchievementLevel { Objective = 100 } } }).ToArray();
		data.Achievements = ids.Select(id => new AchievementData { Id = id, Levels = new[] { new AchievementLevel { Objective = 100 } } }).ToArray();
		data.DailyMissionsCount = ids.Length;
		// Each id becomes both a mission and an achievement with an objective of 100, so adding 2
		// never reaches a cap; the data replaces the private _data, and ClearJSON starts every
		// progression from zero.
		typeof(ProgressionManager).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(progression, data);
		progression.ClearJSON();

		foreach (string row in table)
		{
			// The parts are the type name, the list of missions it moves and the list of
			// achievements it moves.
			string[] parts = row.Split('=', '/');
			int[] missions = ids.Select(id => progression.GetMissionProgression(data.Missions.First(m => m.Id == id))).ToArray();
			int[] achievements = ids.Select(id => progression.GetAchievementProgression(progression.GetAchievement(id))).ToArray();
			SGAchievements.Increment((SGAchievements.AchievementType)Enum.Parse(typeof(SGAchievements.AchievementType), parts[0]), 2);
			string movedMissions = string.Join(",", ids.Where((id, i) => progression.GetMissionProgression(data.Missions.First(m => m.Id == id)) == missions[i] + 2));
			string movedAchievements = string.Join(",", ids.Where((id, i) => progression.GetAchievementProgression(progression.GetAchievement(id)) == achievements[i] + 2));
			// The ids that moved by exactly 2 are joined back into a row, which must equal the
			// table row; "Games" has to give "Games=PlayGames/PlayGames".
			Assert.Equal(row, parts[0] + "=" + movedMissions + "/" + movedAchievements);
		}
	}

	#endregion
}
