/*
 * These tests drive whole runs of the game through the host and check the boss flow: when a boss
 * arrives, its phases and hearts, its rewards, the fortune wheel, the gun it unlocks, the secret
 * boss, the boss collection page, how stage pools are drawn and the rarity table. Most tests begin
 * with Host.Start on a fresh temporary PlayerPrefs file. Play.Do plays scripted actions (click,
 * wait, back) and Play.Screen gives the screen as text for string checks. The reflection helpers
 * read and write private fields and call private methods of the game mode, so renaming those
 * members breaks the tests only when they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests
{
	/// <summary>
	/// Instance, static, public and non-public, so the helpers reach private members; a name that
	/// is not found gives null from GetField, and the next call then throws, which fails the test.
	/// </summary>
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Private fields declared on a base class are not found this way, so the field must be
	/// declared on the runtime type itself. The value comes back boxed, so callers compare it as an
	/// object, as in Assert.Equal(5, Get(...)).
	/// </summary>
	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, Any).GetValue(target);
	}

	/// <summary>
	/// The value must fit the field's type: the test passes 100f to a float field, and a mismatch
	/// throws ArgumentException.
	/// </summary>
	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, Any).SetValue(target, value);
	}

	// A run started from home with these PlayerPrefs (key, int or string value...).
	static void StartRun(params object[] prefs)
	{
		PlayerPrefs.filePath = Path.GetTempFileName();
		// Keys and values alternate, so an odd count throws. For example, ("BOSS_GUN", 1,
		// "selected_skin_Gun", "Hammer") calls SetInt for the first pair and SetString for the
		// second, and any other type of value fails its string cast. The prefs are written before
		// Host.Start so the game reads them when it starts.
		for (int i = 0; i < prefs.Length; i += 2)
		{
			if (prefs[i + 1] is int value)
			{
				PlayerPrefs.SetInt((string)prefs[i], value);
			}
			else
			{
				PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
			}
		}
		Host.Start(PlayerPrefs.filePath);
		// The random state is seeded after start-up, so each run's draws repeat from test to test.
		UnityEngine.Random.InitState(7);
		Play.Do("click Play", "wait 3");
	}

	static Target boss
	{
		// Looked up again on each read. It gives null once the boss is destroyed or leaves the
		// Target layer, and the loops below rely on that.
		get { return Object.FindObjectsOfType<Target>().FirstOrDefault(t => t.isBoss && !t._isDestroyed && t.gameObject.layer == LayerMask.NameToLayer("Target")); }
	}

	// Hits every target of the stages until the boss stage starts.
	static Target PlayToTheBoss()
	{
		// At most 60 rounds. Each round waits an extra second when no target can be aimed at, then
		// waits 0.3 s so the hit resolves.
		for (int i = 0; i < 60 && boss == null; i++)
		{
			if (!Play.TapAtTarget())
			{
				Play.Do("wait 1");
			}
			Play.Do("wait 0.3");
		}
		Assert.NotNull(boss);
		return boss;
	}

	// A boss that turns back and forth may pass the gun's aim only after a while.
	static void KillTheBoss()
	{
		// Each tap may wait up to 20 s for the aim; after 20 rounds with the boss still alive,
		// Assert.Null fails.
		for (int i = 0; i < 20 && boss != null; i++)
		{
			Play.TapAtTarget(seconds: 20f);
			Play.Do("wait 0.3");
		}
		Assert.Null(boss);
	}

	static SGBossView bossView
	{
		get { return ViewManager.instance.GetView<SGBossView>(); }
	}

	static Image[] hearts
	{
		// GetComponentsInChildren also counts an Image on the parent itself, so the heart counts
		// checked below assume that parent has none.
		get { return bossView.life.transform.parent.GetComponentsInChildren<Image>(); }
	}

	[Fact]
	public void TheBossComesAtTheIntervalMovesThroughItsPhasesAndIsBeatenForGood()
	{
		StartRun();
		Target bob = PlayToTheBoss();
		// The boss comes after five mini stages.
		Assert.Equal(5, Get(Play.mode, "_miniStageCount"));
		Play.Do("wait 2");
		Assert.Contains("bossName: Big Bob", Play.Screen);
		Assert.Equal(3, hearts.Length);
		Assert.Equal(((SGSkinData)SkinManager.instance.GetSelectedSkin("Gun")).gunData.GetSprite(), bossView.gunImage.sprite);

		List<float> speeds = new List<float>();
		bool turned = false;
		// 500 steps of 0.02 s make 10 s of play. The speeds must include 0.8 and the reversed
		// -0.6, and the turn-around phase must be seen at least once.
		for (int i = 0; i < 500; i++)
		{
			Play.Do("wait 0.02");
			speeds.Add(bob.speed);
			turned |= (bool)Get(bob, "_isTurnAroundPhase");
		}
		Assert.Contains(0.8f, speeds);
		Assert.Contains(-0.6f, speeds);
		Assert.True(turned);

		int coins = StatsManager.instance.currency;
		int xp = ProgressionManager.instance.GetXP();
		Assert.True(Play.TapAtTarget(seconds: 20f));
		Play.Do("wait 0.3");
		// After the first hit the last heart turns to noLifeColor, so hearts are emptied from the
		// end.
		Assert.Equal(new[] { Color.white, Color.white, bossView.noLifeColor }, hearts.Select(h => h.color));
		Assert.Contains("OnChanged", hearts[2].GetComponent<Animator>().triggerHistory);
		Assert.Contains(Object.FindObjectsOfType<EmoteBoss>(), emote => emote.transform.Find("Scalable/Emote").GetComponent<SpriteRenderer>().sprite.name.EndsWith("HIT"));
		int score = StatsManager.instance.currentScore;
		KillTheBoss();
		// Beating Bob gives 5 coins and at least 22 more points.
		Assert.Equal(coins + 5, StatsManager.instance.currency);
		Assert.True(StatsManager.instance.currentScore >= score + 20 + 2);
		Play.Do("wait 8");
		// The 8 s wait lets the exit animations finish. Bob is Common, worth 20 XP in the rarity
		// table.
		Assert.Equal(xp + 20, ProgressionManager.instance.GetXP());
		Assert.Contains("PlayerXp: " + (xp + 20) + "/100", Play.Screen);
		Assert.Equal(new[] { "OnBossEnter", "OnBossExitBegin", "OnBossExitEnd" }, bossView.animator.triggerHistory);
		Assert.Equal(2, StatsManager.instance.currentStage);
		Assert.DoesNotContain("SGBossView", Play.Screen);
		Assert.Contains(Object.FindObjectsOfType<Target>(), t => !t.isBoss);

		// Starting again on the same file reloads what was saved, so the beaten flag must have
		// persisted.
		Host.Start(PlayerPrefs.filePath);
		Assert.True(BossManager.instance.GetIfBossHasBeenBeaten("Bob"));
		Assert.False(BossManager.instance.GetIfBossHasBeenBeaten("IronLady"));
	}

	[Fact]
	public void TheFourthBossOpensTheWheelWhoseVideoSpinMultipliesTheCoinsClaimed()
	{
		// Three bosses are already counted, so the boss beaten here is the fourth.
		StartRun("fortuneWheelBossCount", 3);
		PlayToTheBoss();
		KillTheBoss();
		Play.Do("wait 8");
		Assert.Contains("SGFortuneWheelView", Play.Screen);
		Assert.Contains("Slice0: 10", Play.Screen);
		Assert.Contains("Slice6: x5", Play.Screen);

		int coins = StatsManager.instance.currency;
		Play.Do("click WheelSpin", "wait 4.5");
		// This takes the last word of the claim line, so "ClaimText: Claim 20" gives 20.
		int won = int.Parse(Play.Screen.Split('\n').First(line => line.Contains("ClaimText: Claim ")).Split(' ').Last());
		Assert.Contains(won, new[] { 10, 20, 30, 50 });
		// The video unlocks a bonus spin that multiplies the first win by 2, 3 or 5. The coins
		// stay unchanged until Claim is pressed.
		Play.Do("click WheelVideo", "click WheelSpin", "wait 4.5");
		int total = int.Parse(Play.Screen.Split('\n').First(line => line.Contains("ClaimText: Claim ")).Split(' ').Last());
		Assert.Contains(total, new[] { won * 2, won * 3, won * 5 });
		Assert.Equal(coins, StatsManager.instance.currency);
		Play.Do("click WheelClaim", "wait 1");
		Assert.Equal(coins + total, StatsManager.instance.currency);
		Assert.DoesNotContain("SGFortuneWheelView", Play.Screen);
		// After the wheel closes, taps hit targets again.
		Assert.True(Play.TapAtTarget());
	}

	[Fact]
	public void TheBossesAskedForUnlockAndSelectTheNextGun()
	{
		// With these prefs Cannon is the next gun to unlock, and beating this boss unlocks it and
		// selects it.
		StartRun("BOSS_GUN", 1, "NumberBossesBeaten", 2, "skin_unlocked_Hammer", 1);
		SkinData cannon = BossManager.instance.GetCurrentUnlockableGun();
		Assert.Equal("Cannon", cannon.id);
		Assert.False(cannon.isUnlocked);
		PlayToTheBoss();
		KillTheBoss();
		Assert.True(cannon.isUnlocked);
		Assert.Equal(cannon, SkinManager.instance.GetSelectedSkin("Gun"));
		Assert.True(BossManager.instance.HasUnlockedAllGuns());
	}

	[Fact]
	public void WithTheGunItAsksForTheSecretBossReplacesABossAndItsCardTellsTheCondition()
	{
		// This first start, on an empty file, only shows the secret boss's card before any run.
		Host.Start(Path.GetTempFileName());
		Play.Do("click BossesFooter");
		Assert.Contains("BossUnlock: Equip the right gun to meet this boss", Play.Screen);

		StartRun("skin_unlocked_Hammer", 1, "selected_skin_Gun", "Hammer");
		// A probability of 100 makes the first discovery certain, so the secret boss replaces the
		// next boss.
		SetField(Play.mode, "_probabilityPercentFirstDiscoverSecretBoss", 100f);
		Target shadow = PlayToTheBoss();
		Play.Do("wait 2");
		Assert.Contains("bossName: The Shadow", Play.Screen);
		Assert.Equal(4, hearts.Length);
		Vector3 scale = shadow.transform.localScale;
		bool vanished = false;
		for (int i = 0; i < 400; i++)
		{
			Play.Do("wait 0.02");
			// Over 8 s (400 steps of 0.02 s) the boss must shrink to zero scale at least once.
			vanished |= shadow.transform.localScale == Vector3.zero;
		}
		Assert.True(vanished);
	}

	[Fact]
	public void TheCollectionShowsBeatenBossesAndSilhouettesAndShowsTheSelectedOneBig()
	{
		PlayerPrefs.filePath = Path.GetTempFileName();
		PlayerPrefs.SetInt("BOSS_FOUGHT_Bob", 1);
		Host.Start(PlayerPrefs.filePath);
		Play.Do("click BossesFooter");
		string screen = Play.Screen;
		Assert.Equal(CoreMode.BossSelect, (CoreMode)MainProcess.instance.currentMode().id);
		Assert.DoesNotContain("SGHomeView", screen);
		Assert.Contains("BossName: Big Bob", screen);
		Assert.Equal(2, screen.Split('\n').Count(line => line.Contains("Mark: ?")));
		SGSimpleBossDisplayer big = StageStaging._bossScript;
		Assert.Equal("Bob", big._thisbossData.stageBoss.id);
		Assert.NotNull(big.bossInstantiated);

		Play.Do("click IronLady");
		Assert.Equal("IronLady", SGBossPage._currentSelectedBoss.stageBoss.id);
		Assert.Equal("IronLady", big._thisbossData.stageBoss.id);
		// This uses == so that UnityEngine.Object's equality operator decides, where Assert.Null
		// would check only the plain reference.
		Assert.True(big.bossInstantiated == null);
		// Alpha is left out of the comparison, so only the black silhouette colour is checked.
		Assert.Equal(Color.black, new Color(big._bossSprite.color.r, big._bossSprite.color.g, big._bossSprite.color.b));

		Play.Do("back");
		Assert.Equal(CoreMode.Home, (CoreMode)MainProcess.instance.currentMode().id);
		Assert.Contains("SGHomeView", Play.Screen);
	}

	static StagePool GetPoolFromProba(StagePool[] pools, int index)
	{
		// This calls the mode's private method, passing the boss count as the index into each
		// pool's proba list.
		return (StagePool)typeof(SpinnyGunMode).GetMethod("GetPoolFromProba", Any).Invoke(Play.mode, new object[] { pools, index });
	}

	[Fact]
	public void PoolsArePickedByTheirProbabilityOfTheBossCount()
	{
		Play.Start();
		StagePool a = new StagePool { bossDifficulty = 0, proba = new List<float> { 1f, 1f } };
		StagePool b = new StagePool { bossDifficulty = 1, proba = new List<float> { 0f, 3f } };
		StagePool[] pools = { a, b };
		UnityEngine.Random.InitState(7);
		// At index 0 pool a weighs 1 and pool b weighs 0, so all 50 draws give a.
		Assert.All(Enumerable.Range(0, 50), i => Assert.Equal(0u, GetPoolFromProba(pools, 0).bossDifficulty));
		int[] late = Enumerable.Range(0, 400).Select(i => (int)GetPoolFromProba(pools, 9).bossDifficulty).ToArray();
		// The lists have two entries, yet index 9 is expected to weigh a against b as 1 to 3,
		// which is about 300 of 400 draws.
		Assert.InRange(late.Count(d => d == 1), 250, 350);
		Assert.Equal(1u, GetPoolFromProba(new[] { b }, 0).bossDifficulty);
		// An empty array gives back a value whose proba is null, not null itself, since reading
		// proba does not throw.
		Assert.Null(GetPoolFromProba(new StagePool[0], 0).proba);
	}

	// With the gun the secret boss asks for, the boss stage's draws are: the reload sound's pitch, the first discovery
	// (under 40 of 100 brings the secret boss), then the later one (under 5); else the boss comes from the pools.
	[Theory]
	[InlineData(1, true)]
	[InlineData(3, false)]
	public void TheSecretBossReplacesTheBossOnAFixedSeed(int seed, bool secret)
	{
		System.Random draws = new System.Random(seed);
		draws.NextDouble();
		// The || skips the second draw once the first is under 40. Seed 1 must bring the secret
		// boss and seed 3 must not.
		Assert.Equal(secret, draws.NextDouble() * 100 < 40 || draws.NextDouble() * 100 < 5);
		StartRun("skin_unlocked_Hammer", 1, "selected_skin_Gun", "Hammer");
		// Stage 2 with nine mini stages makes SetNextStage(false) set up a boss stage. The seed is
		// reset just before, so its draws match those mirrored above.
		StatsManager.instance.currentStage = 2;
		SetField(Play.mode, "_miniStageCount", 9);
		UnityEngine.Random.InitState(seed);
		typeof(SpinnyGunMode).GetMethod("SetNextStage", Any).Invoke(Play.mode, new object[] { false });
		Assert.Equal(secret, Play.mode.GetCurrentBossId() == "Shadow");
	}

	[Fact]
	public void EachUnlockConditionOfASecretBossIsMetPastItsArgumentAndDescribed()
	{
		Host.Start(Path.GetTempFileName());
		ProgressionManager progression = ProgressionManager.instance;
		AchievementData defeat = new AchievementData { Id = "DefeatBosses", Description = LocalizationKey.DefeatBosses, Levels = new[] { new AchievementLevel { Objective = 1 } } };
		// This adds a DefeatBosses achievement with an objective of 1, so NUMBER_BOSS_DEFEATED has
		// progress to count.
		progression.Data.Achievements = progression.Data.Achievements.Append(defeat).ToArray();
		SGSkinData pistol = (SGSkinData)SkinManager.instance.GetSelectedSkin("Gun");
		Text text = new GameObject("Text").AddComponent<Text>();
		BossSecretStage secret = ScriptableObject.CreateInstance<BossSecretStage>();

		// Each condition must first be unmet and described, then met by meet(). Once met, the gun
		// conditions keep their description and the others read "Ready to be fought!".
		void Check(UnlockConditionBossSecret condition, string arg, LocalizationKey key, Action meet, string description)
		{
			secret.thisBossUnlockCondition = condition;
			secret.arg = arg;
			SetField(secret, "keyLocaBoss", key);
			Assert.False(secret.IsThisBossMeetable(pistol));
			secret.SetUnlockConditionDescription(text);
			Assert.Equal(description, text.text);
			meet();
			Assert.True(secret.IsThisBossMeetable(pistol));
			secret.SetUnlockConditionDescription(text);
			Assert.Equal(condition == UnlockConditionBossSecret.GUN_EQUIPPED || condition == UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED ? description : "Ready to be fought!", text.text);
		}

		secret.thisBossUnlockCondition = UnlockConditionBossSecret.NONE;
		Assert.True(secret.IsThisBossMeetable(pistol));
		// The argument asks for 2 guns, yet "1 more" is expected, so one gun counts as unlocked at
		// the start and unlocking the next one meets the condition.
		Check(UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED, "2", LocalizationKey.BOSS_SECRET_UNLOCK_GUNS, () => SkinManager.instance.UnlockSkin(BossManager.instance.GetCurrentUnlockableGun(), false), "Unlock 1 more guns");
		Check(UnlockConditionBossSecret.LEVEL, "2", LocalizationKey.BOSS_SECRET_REACH_LEVEL, () => progression.AddXp(100), "Reach level 2");
		Check(UnlockConditionBossSecret.GUN_EQUIPPED, "Knife", LocalizationKey.BOSS_SECRET_EQUIP_GUN, () => secret.arg = pistol.id, "Equip the right gun to meet this boss");
		Check(UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED, "", LocalizationKey.BOSS_SECRET_EQUIP_GUN, () => secret.rarity = pistol.Rarity, "Equip the right gun to meet this boss");
		Check(UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED, "2", LocalizationKey.BOSS_SECRET_DEFEAT_BOSSES, () => progression.IncrementAchievement("DefeatBosses", 2), "Defeat 2 more bosses");
		Check(UnlockConditionBossSecret.NUMBER_GAME_PLAYED, "3", LocalizationKey.BOSS_SECRET_PLAY_GAMES, () => progression.IncrementAchievement("PlayGames", 3), "Play 3 more games");
		Check(UnlockConditionBossSecret.HIGHSCORE, "50", LocalizationKey.BOSS_SECRET_REACH_HIGHSCORE, () => progression.SetAchievementProgression("Highscore", 50), "Score 50 points");
		Check(UnlockConditionBossSecret.NUMBER_MISSIONS_DONE, "1", LocalizationKey.BOSS_SECRET_COMPLETE_MISSIONS, () => progression.IncrementAchievement("CompleteMissions", 1), "Complete 1 more missions");
		Check(UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE, "1", LocalizationKey.BOSS_SECRET_COMPLETE_ACHIEVEMENTS, () => progression.ClaimAllAchievements(), "Complete 1 more achievements");
	}

	[Fact]
	public void TheRarityTableGivesEachBossItsRarityAndXp()
	{
		Host.Start(Path.GetTempFileName());
		BossManager bosses = BossManager.instance;
		// Epic is absent from the table, so it gives 0 XP and difficulty -1, and an unknown
		// difficulty such as 7 falls back to Common.
		Assert.Equal(new[] { SkinRarity.Common, SkinRarity.Rare, SkinRarity.Legendary }, new[] { "Bob", "IronLady", "Shadow" }.Select(bosses.GetBossRarity));
		Assert.Equal(new[] { 20, 40, 80, 0 }, new[] { SkinRarity.Common, SkinRarity.Rare, SkinRarity.Legendary, SkinRarity.Epic }.Select(bosses.GetXpReward));
		Assert.Equal(new[] { 0, 1, 100, -1 }, new[] { SkinRarity.Common, SkinRarity.Rare, SkinRarity.Legendary, SkinRarity.Epic }.Select(bosses.GetBossDifficultyLevel));
		Assert.Equal(new[] { SkinRarity.Common, SkinRarity.Rare, SkinRarity.Legendary, SkinRarity.Common }, new uint[] { 0, 1, 100, 7 }.Select(bosses.GetRarityFromDifficulty));
		Assert.Equal(new uint[] { 0, 1, 100 }, new[] { "Bob", "IronLady", "Shadow" }.Select(bosses.GetDifficultyFromBoss));
	}

	[Fact]
	public void TheWheelsBonusSpinMultipliesTheAmountOfTheSpinBefore()
	{
		Host.Start(Path.GetTempFileName());
		MultipliedCurrencyWheel wheel = Play.mode.fortuneWheel;
		for (int seed = 0; seed < 5; seed++)
		{
			UnityEngine.Random.InitState(seed);
			wheel.Clear();
			// The first spin has multiplier 1. The second is the bonus spin, which keeps the same
			// amount and multiplies it: an amount of 10 with multiplier 3 gives a total of 30.
			var first = (MultipliableCurrencyWheelReward)wheel.Spin();
			var bonus = (MultipliableCurrencyWheelReward)wheel.Spin();
			Assert.True(wheel.bonusSpinFlag);
			Assert.Equal(1, first.multiplier);
			Assert.Equal(first.currencyAmount, bonus.currencyAmount);
			Assert.Equal(first.currencyAmount * bonus.multiplier, bonus.totalAmount);
			int coins = StatsManager.instance.currency;
			bonus.Claim();
			Assert.Equal(coins + bonus.totalAmount, StatsManager.instance.currency);
			// Clear drops the bonus, so the next spin again has multiplier 1.
			wheel.Clear();
			Assert.Equal(1, ((MultipliableCurrencyWheelReward)wheel.Spin()).multiplier);
		}
	}
}
