// The developer tools kept out of the Player's scene, called on it as SRDebugger's panel and the capture layout call
// them: SROptions' options and CaptureManager's buttons.
using System.IO;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class DebugOptionsTests
{
	/// <summary>
	/// All four options run one after another on a single Player start, so the achievement checks
	/// further down already see the high score set by the option before them.
	/// </summary>
	[Fact]
	public void TheCurrencyHighScoreAchievementAndBossOptionsChangeTheGame()
	{
		Play.Start();
		StatsManager stats = StatsManager.instance;
		ProgressionManager progression = ProgressionManager.instance;
		int coins = stats.currency;
		SROptions.Current.UnlimitedCurrency();
		// The balance is read before the call and compared after it, so the assertion expects
		// UnlimitedCurrency to add 999999 to the current coins rather than set them.
		Assert.Equal(coins + 999999, stats.currency);

		SROptions.Current.SetHighScoreTo8000();
		Assert.Equal(8000, stats.bestScore);
		Assert.Equal(8000, PlayerPrefs.GetInt("bestScore"));
		Assert.Equal(8000, progression.GetAchievementProgression(progression.GetAchievement("Highscore")));

		SROptions.Current.IncrementAllAchievements();
		// Each achievement must reach at least the objective of its last level, so every level is
		// passed; that is why claimable achievements must then exist.
		Assert.All(progression.Data.Achievements, a => Assert.True(progression.GetAchievementProgression(a) >= a.Levels.Last().Objective));
		Assert.True(progression.HasClaimableAchievements());

		// No boss may count as beaten before the option, so the three beaten bosses counted
		// afterwards come from SetBossesAsFought alone.
		Assert.All(BossManager.instance.GetListBossesAfterAnalyseBeaten(), b => Assert.False(b.hasBeenBeaten));
		SROptions.Current.SetBossesAsFought();
		Assert.Equal(3, BossManager.instance.GetListBossesAfterAnalyseBeaten().Count(b => b.hasBeenBeaten));
	}

	[Fact]
	public void DeleteSaveForgetsTheProgressAndThePrefsAndQuits()
	{
		// The same temporary prefs file goes to both Host.Start calls, so the second start reads
		// whatever DeleteSave left behind.
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		// These clicks leave two kinds of saved state: a muted sound setting and progress above
		// zero on at least one daily mission.
		Play.Do("click Settings", "click Sound", "click CloseSettings", "click Missions", "click Skip");
		ProgressionManager progression = ProgressionManager.instance;
		Assert.Contains(progression.GetDailyMissions(), m => progression.GetMissionProgression(m) > 0);
		Assert.True(SoundManager.instance.isSfxMuted);

		SROptions.Current.DeleteSave();
		// DeleteSave ends by quitting the application, which the host records in
		// Application.hasQuit.
		Assert.True(Application.hasQuit);

		Host.Start(prefs);
		progression = ProgressionManager.instance;
		// After the restart, zero progress on every daily mission and unmuted sound show that both
		// the progress and the prefs were forgotten.
		Assert.All(progression.GetDailyMissions(), m => Assert.Equal(0, progression.GetMissionProgression(m)));
		Assert.False(SoundManager.instance.isSfxMuted);
	}

	[Fact]
	public void TheBulletCollisionTypesChangeWhatABulletDoesOnABoss()
	{
		Play.Start();
		// A boss every second stage, as the game's Debug_BossEveryStage sets in a development build.
		typeof(SpinnyGunMode).GetField("_bossStageInterval", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Play.mode, 2);
		Play.Do("click Play", "wait 3");
		// There are at most six rounds of tapping at a target and waiting, and the loop stops once
		// a boss target exists; the Single call below fails when no boss came, or when more than
		// one is present.
		for (int i = 0; i < 6 && !Object.FindObjectsOfType<Target>().Any(t => t.isBoss); i++)
		{
			Play.TapAtTarget(seconds: 2f);
			Play.Do("wait 2");
		}
		Play.Do("wait 4");
		Target boss = Object.FindObjectsOfType<Target>().Single(t => t.isBoss);

		try
		{
			int stuck = Stuck(boss);
			SROptions.Current.SetBulletBounce();
			HitOnce(boss);
			// With bounce, a hit on the boss leaves the count of stuck bullets unchanged; with
			// center-of-target, the same kind of hit adds one.
			Assert.Equal(stuck, Stuck(boss));

			SROptions.Current.SetBulletCenterOfTarget();
			HitOnce(boss);
			Assert.Equal(stuck + 1, Stuck(boss));
		}
		finally
		{
			// The collision type is set back to center-of-target even when an assertion above
			// fails, so the bounce setting does not stay on.
			SROptions.Current.SetBulletCenterOfTarget();
		}
	}

	// The bullets stuck in the boss.
	static int Stuck(Target boss)
	{
		// A bullet counts as stuck once it is parented under the boss and its Rigidbody2D has
		// turned kinematic.
		return Object.FindObjectsOfType<Bullet>().Count(b => b.transform.IsChildOf(boss.transform) && b.GetComponent<Rigidbody2D>().isKinematic);
	}

	// Taps when the boss comes under the gun, until a bullet has hit it.
	static void HitOnce(Target boss)
	{
		int hp = boss.hp;
		// There are up to five taps, and after each one up to 30 engine frames are stepped; both
		// loops stop as soon as the boss's hp changes, and the assertion then requires that
		// exactly one point was lost.
		for (int i = 0; i < 5 && boss.hp == hp; i++)
		{
			Play.TapAtTarget();
			for (int frame = 0; frame < 30 && boss.hp == hp; frame++)
			{
				EngineLoop.Step();
			}
		}
		Assert.Equal(hp - 1, boss.hp);
		EngineLoop.Step();
	}

	[Fact]
	public void CaptureManagerButtonsAddStagesHighScoreAndCash()
	{
		Play.Start();
		GameObject layout = new GameObject("DevLayout");
		layout.SetActive(false);
		CaptureManager capture = layout.AddComponent<CaptureManager>();
		// The component is added while its object is inactive, so the private _content field can
		// be filled by reflection before activation runs CaptureManager's startup code.
		typeof(CaptureManager).GetField("_content", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(capture, new GameObject("Content"));
		layout.SetActive(true);

		StatsManager stats = StatsManager.instance;
		int coins = stats.currency;
		Play.Do("click Play", "wait 3");
		capture.AddStage();
		// The stage must also appear in the screen text, matched case-insensitively.
		Assert.Equal(4, stats.currentStage);
		Assert.Contains("Stage 4", Play.Screen, System.StringComparison.OrdinalIgnoreCase);
		capture.AddHighscore();
		capture.AddHighscore();
		Assert.Equal(34, stats.currentScore);
		capture.AddCash();
		// The cash is compared with the balance read before the run began, so any coins earned
		// while waiting would also count here.
		Assert.Equal(coins + 478, stats.currency);
	}
}
