/*
 * Plays whole runs through the scene with Host and Play commands and checks the text of
 * Play.Screen. RunTests covers the best score kept across a restart, scoring and stage progress,
 * losing lives until the game over, and each run's ammo for the equipped gun. SaveMeAndPauseTests
 * drives runs into the save-me offer, fever mode, the pause popup and the quit prompt. Host.Start
 * takes a prefs file path, and starting it again on the same file is how a restart is checked.
 * Play.Start is used where no prefs file is needed.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RunTests
{
	[Fact]
	public void HomeShowsTheBestScoreKeptOverARestart()
	{
		// A new temp file gives this test its own prefs. Passing the same path to the second
		// Host.Start is what carries the best score over.
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		Assert.Contains("SGHomeView", Play.Screen);
		Assert.Contains("Stage 1", Play.Screen);
		// a wait without its seconds is refused and the Player goes on
		Assert.True(Host.Do("wait"));
		Play.Do("click Play", "wait 3");
		// One target hit scores 1, so Best shows 1 after the restart.
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 1", "quit");

		Host.Start(prefs);
		Assert.Contains("Best: 1", Play.Screen);
	}

	[Fact]
	public void HittingEveryTargetScoresAStreakAndStartsTheNextStage()
	{
		Play.Start();
		// A best of 10 keeps this run's scores below the best, which the colour check below relies
		// on.
		StatsManager.instance.bestScore = 10;
		Play.Do("click Play", "wait 3");
		// With the default gun a run starts with 5 ammo and 3 lives; a shot that hits costs one
		// ammo and no life.
		Assert.Contains("ammo: 5, lives: 3", Play.Screen);
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 0.5");
		Assert.Contains("scoreText: 1", Play.Screen);
		Assert.Contains("ammo: 4, lives: 3", Play.Screen);
		// below the best score, the score keeps the colour it was made with, and shows
		Text score = (Text)typeof(ScoreView).GetField("_scoreText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<ScoreView>());
		Assert.Equal(Color.white, score.color);
		int coins = StatsManager.instance.currency;
		// The second hit, with a streak of two, adds 2, for a score of 3 (1 + 2). It also clears
		// the stage, which pays coins and shows the next stage's ally.
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 4");
		Assert.Contains("scoreText: 3", Play.Screen);
		Assert.True(StatsManager.instance.currency > coins);
		Assert.Contains("Ally at", Play.Screen);
	}

	[Fact]
	public void MissesCostLivesAndTheGameOverShowsTheReasonAndScores()
	{
		Play.Start();
		Play.Do("click Play", "wait 3");
		// Each miss costs one life, so three misses from 3 lives end the run.
		Assert.True(Play.TapToMiss());
		Play.Do("wait 0.5");
		Assert.Contains("lives: 2", Play.Screen);
		Assert.True(Play.TapToMiss());
		Assert.True(Play.TapToMiss());
		Play.Do("wait 1.5");
		string screen = Play.Screen;
		Assert.Contains("SGGameOverView", screen);
		// The game over shows its reason as the GAMEOVER_MISS string of the current language.
		Assert.Contains("gameoverText: " + LocalizationManager.instance.HardGetLocalizedString(LocalizationKey.GAMEOVER_MISS), screen);
		// The extra three seconds let the score and stage texts show.
		Play.Do("wait 3");
		Assert.Contains("scoreText: 0", Play.Screen);
		Assert.Contains("stageText: Stage 1", Play.Screen);

		// Replay goes back to the home view, not straight into a new run.
		Play.Do("click Replay", "wait 1");
		Assert.Contains("SGHomeView", Play.Screen);
	}

	// The ammo icons start loaded in every run: the 40 of the Golden gun (34 made for it), and after a game over.
	[Fact]
	public void EveryRunStartsWithTheEquippedGunsFullAmmo()
	{
		PlayerPrefs.filePath = Path.GetTempFileName();
		// Written before Host.Start, these prefs unlock and select the Golden gun for both runs.
		PlayerPrefs.SetInt("skin_unlocked_Golden", 1);
		PlayerPrefs.SetString("selected_skin_Gun", "Golden");
		Host.Start(PlayerPrefs.filePath);
		// The second pass checks that the ammo is full again after a game over and Replay.
		for (int run = 0; run < 2; run++)
		{
			Play.Do("click Play", "wait 3");
			Assert.Contains("ammo: 40, lives: 3", Play.Screen);
			Play.TapUntilGameOver();
			Play.Do("click Replay", "wait 1");
		}
	}
}

public class SaveMeAndPauseTests
{
	// Clears the first stage, then hits the ally of the second one: past the minimum level, the save me shows.
	static void HitAnAllyOnStageTwo()
	{
		Play.Start();
		Play.Do("click Play", "wait 3");
		Assert.True(Play.TapAtTarget());
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 4");
		// With allies: true the tap aims at an ally. Hitting it at stage two brings the save-me
		// countdown, with game time frozen.
		Assert.True(Play.TapAtTarget(allies: true));
		Play.Do("wait 2.5");
		Assert.Contains("Countdown: ", Play.Screen);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void ContinueOnTheSaveMeGivesTheLivesBackAndTheRunGoesOn()
	{
		HitAnAllyOnStageTwo();
		// Continue gives back all 3 lives and sets timeScale to 1; the run goes on in the in-game
		// view after another hit.
		Play.Do("click Continue", "wait 1");
		Assert.DoesNotContain("Countdown", Play.Screen);
		Assert.Contains("lives: 3", Play.Screen);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 0.5");
		Assert.Contains("SGInGameView", Play.Screen);
	}

	[Fact]
	public void ASaveMeLeftToRunOutEndsTheRun()
	{
		HitAnAllyOnStageTwo();
		// Left alone for six seconds, the countdown ends: the game over shows and time runs again.
		Play.Do("wait 6");
		Assert.Contains("SGGameOverView", Play.Screen);
		Assert.DoesNotContain("Countdown", Play.Screen);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ThreeHitsInARowEnterFeverAndAMissEndsIt()
	{
		Play.Start();
		int fever = 0;
		// The handlers store the streak passed on entry and reset it to 0 on exit, so fever tracks
		// whether the mode is on.
		SpinnyGunMode.onEnterFieverMode += streak => fever = streak;
		SpinnyGunMode.onExitFieverMode += streak => fever = 0;
		Play.Do("click Play", "wait 3");
		Assert.True(Play.TapAtTarget());
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 0.3");
		// After two hits the shotstreak message shows the number 2.
		Assert.Contains("message: " + string.Format(LocalizationManager.instance.HardGetLocalizedString(LocalizationKey.SHOTSTREAK_X), 2), Play.Screen);
		// Waiting four seconds lets the next stage start; the third hit there keeps the streak and
		// enters fever at 3.
		Play.Do("wait 4");
		Assert.True(Play.TapAtTarget());
		Play.Do("wait 0.3");
		Assert.True(Play.mode.isInFeverMode);
		Assert.Equal(3, fever);
		// A miss breaks the streak and ends fever.
		Assert.True(Play.TapToMiss());
		Play.Do("wait 0.5");
		Assert.False(Play.mode.isInFeverMode);
	}

	[Fact]
	public void PauseAndBackInARunShowThePausePopupWhoseButtonContinues()
	{
		Play.Start();
		// Returning from an app pause during a run opens the pause popup and leaves the mode
		// paused.
		Play.Do("click Play", "wait 3", "pause", "resume");
		Assert.Contains("SGPausePopup", Play.Screen);
		Assert.True(Play.mode.isPaused);
		// The popup's Main button continues the run.
		Play.Do("click Main");
		Assert.DoesNotContain("SGPausePopup", Play.Screen);
		Assert.False(Play.mode.isPaused);

		// Back opens the same popup, and a second back closes it and unpauses.
		Play.Do("back");
		Assert.Contains("SGPausePopup", Play.Screen);
		Play.Do("back");
		Assert.False(Play.mode.isPaused);
	}

	[Fact]
	public void BackAtHomeAsksToQuitAndYesQuits()
	{
		Play.Start();
		// Back at home asks to quit with ExitPopup; its Additional button dismisses the prompt.
		Play.Do("back");
		Assert.Contains("ExitPopup", Play.Screen);
		Play.Do("click Additional");
		Assert.DoesNotContain("ExitPopup", Play.Screen);
		Play.Do("back");
		// Main confirms the quit: Host.Do returns false once the app has quit, and
		// Application.hasQuit is set.
		Assert.False(Host.Do("click Main"));
		Assert.True(Application.hasQuit);
	}
}
