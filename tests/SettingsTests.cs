// Settings, languages, sharing, notifications and analytics, run through the Player's scene as a player runs them.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameAnalyticsSDK;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class SettingsTests
{
	/// <summary>
	/// The store link that every share text below ends with.
	/// </summary>
	const string StoreUrl = "https://play.google.com/store/apps/details?id=com.tordatra.spinnygun";

	static string[] Lines(string screen, string name)
	{
		// Returns the trimmed lines of a screen dump that start with the name and ": ", such as
		// every "Objective: ..." line.
		return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(name + ": ")).ToArray();
	}

	// A prefs file where the daily gift's last day (the secret gun, a gacha unlock) is ready.
	static string PrefsWithTheLastGiftDayReady()
	{
		PlayerPrefs.filePath = Path.GetTempFileName();
		// Step 6 with a reward pending, and a last session dated one day back, makes the next
		// start count as a new gift day.
		PlayerPrefs.SetInt("dailyGiftStep", 6);
		PlayerPrefs.SetInt("dailyGiftHasReward", 1);
		PlayerPrefs.SetInt("dailyGiftLastSession", (int)DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds());
		return PlayerPrefs.filePath;
	}

	[Fact]
	public void TheSettingsTogglesShowTheirStateKeptOverARestartAndThePrivacyLinkOpens()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		Play.Do("click Settings");
		Assert.Contains("SettingsView", Play.Screen);
		// Settings opens with every toggle on, so no Off label is shown.
		Assert.DoesNotContain("Off: ", Play.Screen);
		// Each toggle flips once, and Privacy's opened page is recorded in Application.openedURLs.
		Play.Do("click Sound", "click Music", "click Vibration", "click Privacy");
		string screen = Play.Screen;
		Assert.Contains("SoundOff", screen);
		Assert.Contains("MusicOff", screen);
		Assert.Contains("VibrationOff", screen);
		Assert.True(SoundManager.instance.isMuted);
		Assert.False(Vibration.isEnabled);
		Assert.Equal(new[] { "https://www.tordatra.com/privacy-policy" }, Application.openedURLs);

		// The pause popup's setting buttons show the same states, and toggle them too.
		Play.Do("click CloseSettings", "click Play", "wait 3", "back");
		Assert.Contains("SGPausePopup", Play.Screen);
		Assert.Contains("MusicOff", Play.Screen);
		Play.Do("click Music");
		Assert.DoesNotContain("MusicOff", Play.Screen);
		// Quitting here is followed by a restart that reads the states back: sound and vibration
		// stay off, and music, turned back on in the pause popup, stays on.
		Play.Do("quit");

		Host.Start(prefs);
		Play.Do("click Settings");
		screen = Play.Screen;
		Assert.Contains("SoundOff", screen);
		Assert.DoesNotContain("MusicOff", screen);
		Assert.Contains("VibrationOff", screen);
		Assert.False(SoundManager.instance.isMusicMuted);
	}

	[Fact]
	public void TheOtherFlagTranslatesTheActiveTextsFormattedOnesTooAndIsKeptOverARestart()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		Play.Do("click Missions", "click Settings", "click Language");
		string english = Play.Screen;
		// Flag(Clone) is the other language's flag; after it, each listed caption shows in French.
		Play.Do("click Flag(Clone)");
		string french = Play.Screen;

		Assert.Equal("fr", LocalizationManager.instance.languageID);
		foreach (string line in new[] { "SettingsText: Paramètres", "SoundText: Son", "PrivacyText: Politique de confidentialité", "MissionsTitle: Missions du jour", "titleTextUI: Paramètres", "mainBtnText: Fermer", "WheelBadgeText: tour gratuit" })
		{
			Assert.Contains(line, french);
		}
		// The scene's fixed captions (the wheel's, the gift days', the store tiles') are not English, shown or not.
		Assert.DoesNotContain(Object.FindObjectsOfType<Text>(true), t => new[] { "claimed", "Spin", "Watch a video to spin", "locked", "Golden gun" }.Contains(t.text));
		// The missions' formatted descriptions are formatted again, with the same numbers, in French.
		string[] before = Lines(english, "Objective");
		string[] after = Lines(french, "Objective");
		Assert.Equal(3, after.Length);
		Assert.Empty(before.Intersect(after));
		// Regex \D removes every non-digit, so a line like "Shoot 20 bullets" reduces to "20", and
		// the matching French line must reduce to the same digits in the same order.
		Assert.Equal(before.Select(l => Regex.Replace(l, @"\D", "")), after.Select(l => Regex.Replace(l, @"\D", "")));
		Play.Do("quit");

		Host.Start(prefs);
		Assert.Contains("SettingsText: Paramètres", Play.Screen);
		// The restart starts in French, and the flag shown now switches back to English.
		Play.Do("click Settings", "click Language", "click Flag");
		Assert.Contains("SoundText: Sound", Play.Screen);
	}

	[Fact]
	public void TheHomeScoreShareGivesCoinsOnTheFirstShareOnly()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		// The share offer is absent on a first start; by the third start on the same prefs it
		// shows +100.
		Assert.DoesNotContain("ShareScoreText", Play.Screen);
		Host.Start(prefs);
		Host.Start(prefs);
		Assert.Contains("ShareReward: +100", Play.Screen);
		int coins = StatsManager.instance.currency;

		// The first share sends the score text with the store link, pays 100 coins, and removes
		// the offer.
		Play.Do("click ShareScore", "wait 4");
		Assert.Equal("I scored 0 points in #SpinnyGun! Can you beat me? " + StoreUrl, NativeShare.lastText);
		Assert.Equal(coins + 100, StatsManager.instance.currency);
		Assert.DoesNotContain("ShareReward", Play.Screen);

		int shares = NativeShare.shareCount;
		// A second share still goes out but pays nothing more.
		Play.Do("click ShareScore", "wait 4");
		Assert.Equal(shares + 1, NativeShare.shareCount);
		Assert.Equal(coins + 100, StatsManager.instance.currency);
	}

	[Fact]
	public void TheSkinAndLevelSharesPrintTheirText()
	{
		Host.Start(PrefsWithTheLastGiftDayReady());
		// The ready gift day unlocks a gun through the gacha; its skin popup's Share text names
		// that gun.
		Play.Do("click DailyGift", "click Main", "wait 1");
		Assert.Contains("SGSkinPopup", Play.Screen);
		Play.Do("click Share");
		Assert.StartsWith("I just unlocked ", NativeShare.lastText);
		Assert.EndsWith(" in #SpinnyGun! " + StoreUrl, NativeShare.lastText);

		// Skipping the three daily missions then claiming one gives a level.
		Play.Do("click Main", "click Home", "click Missions", "click Skip", "click Skip", "click Skip", "click Claim", "wait 2");
		Assert.Contains("SGLevelPopup", Play.Screen);
		Play.Do("click ShareLevel");
		Assert.Equal("I just levelled up in #SpinnyGun! Come and play: " + StoreUrl, NativeShare.lastText);
	}

	[Fact]
	public void PauseSchedulesTheMissionsGiftAndWheelNotificationsAndResumeCancelsThem()
	{
		Play.Start();
		Play.Do("pause");
		// Pausing schedules three notifications in this order: missions, gift, wheel. Resuming
		// cancels all of them.
		Assert.Equal(new[] { "New missions!", "Your gift is ready!", "Free spin!" }, NotificationManager.scheduled.Select(n => n.Title));
		Assert.Equal(new[] { "Your daily missions are waiting for you.", "Come and claim your daily gift.", "The lucky wheel is ready to spin." }, NotificationManager.scheduled.Select(n => n.Message));
		Play.Do("resume");
		Assert.Empty(NotificationManager.scheduled);
	}

	[Fact]
	public void TheNotificationDelaysComeFromTheMissionsGiftAndWheelTimers()
	{
		PlayerPrefs.filePath = Path.GetTempFileName();
		PlayerPrefs.SetInt("dailyGiftLastSession", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		// The gift's last session is now, so it is next due at midnight. The last free spin was an
		// hour ago, so 3 hours remain of the four-hour wheel interval the expected value implies.
		PlayerPrefs.SetInt("unlimitedWheelLastFreeSpin", (int)DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds());
		Host.Start(PlayerPrefs.filePath);
		Play.Do("pause");

		TimeSpan[] expected = { ProgressionManager.instance.GetTimeBeforeNextDailyMission(), DateTime.Today.AddDays(1) - DateTime.Now, TimeSpan.FromHours(3) };
		TimeSpan[] delays = NotificationManager.scheduled.Select(n => n.Delay).ToArray();
		Assert.Equal(3, delays.Length);
		for (int i = 0; i < 3; i++)
		{
			// Each delay may be off by 60 seconds either way, because the expected values are
			// computed after scheduling.
			Assert.InRange(delays[i].TotalSeconds, expected[i].TotalSeconds - 60, expected[i].TotalSeconds + 60);
		}
	}

	[Fact]
	public void APlayARewardedVideoASaveMeAndAGachaUnlockLogTheirEvents()
	{
		Host.Start(PrefsWithTheLastGiftDayReady());
		// Clears the events logged during start-up, so only this test's events are compared.
		GameAnalytics.loggedEvents.Clear();
		Play.Do("click DailyGift", "click Main", "wait 1", "click Main", "click Home");
		Assert.Equal(new[] { "Gacha" }, GameAnalytics.loggedEvents.Select(e => e.Key));

		// A run at the second stage (past the save-me's minimum): the play, then the misses offer the save-me; its video saves the run.
		Play.Do("click Play", "wait 3");
		StatsManager.instance.currentStage = 2;
		// Each tap misses. The loop stops once the save-me shows, and six rounds bound it.
		for (int i = 0; i < 6 && !GameOverManager.instance.isDisplayingSaveMe; i++)
		{
			Play.Do("tap", "wait 1");
		}
		Play.Do("click Continue", "wait 1");
		// Events come in order: the gacha unlock, the run start, the save-me's video, then the
		// save itself.
		Assert.Equal(new[] { "Gacha", "Play", "RewardedVideo", "SaveMe" }, GameAnalytics.loggedEvents.Select(e => e.Key));
	}

	[Fact]
	public void AMissingKeyShowsItsNameAndFormattedTextsAreFormattedAgainInTheNewLanguage()
	{
		Play.Start();
		LocalizationManager localization = LocalizationManager.instance;
		Assert.False(localization.IsKeyExistant((LocalizationKey)9999));
		// A key with no entry shows its number as its text.
		Assert.Equal("9999", localization.HardGetLocalizedString(9999));
		Assert.Equal("Rare", localization.HardGetLocalizedString((int)LocalizationKey._1017_RARITY_SKIN_RARE));

		Text text = new GameObject("Label").AddComponent<Text>();
		// The key and its arguments stay with the Text, so ChangeLanguage formats it again and the
		// French line keeps 20 and 50.
		localization.SetStringToText((int)LocalizationKey.REWARD_XP_AND_COINS, text, 20, 50);
		Assert.Equal("+20 XP and +50 coins", text.text);
		localization.ChangeLanguage("fr");
		Assert.Equal("+20 XP et +50 pièces", text.text);
		localization.SetStringToText(LocalizationKey.STAGE_X, text, 7);
		Assert.Equal("Niveau 7", text.text);
		// Text set as untranslated is left unchanged when the language changes back.
		localization.SetStringUnTranslated("12:00:00", text);
		localization.ChangeLanguage("en");
		Assert.Equal("12:00:00", text.text);
	}

	[Fact]
	public void AnObjectiveOfOneUsesTheSingularDescription()
	{
		Play.Start();
		MissionItem mission = Object.FindObjectsOfType<MissionItem>(true).First();
		Text missionText = (Text)typeof(MissionItem).GetField("_objective", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mission);
		// An objective of 1 takes the singular wording, and 2 the plural with its number; the same
		// holds for achievements below.
		mission.Set(LocalizationKey.ShootBullets, 0, 1, false, true, 10);
		Assert.Equal("Shoot a bullet", missionText.text);
		mission.Set(LocalizationKey.ShootBullets, 0, 2, false, true, 10);
		Assert.Equal("Shoot 2 bullets", missionText.text);

		AchievementItem achievement = Object.FindObjectsOfType<AchievementItem>(true).First();
		Text achievementText = (Text)typeof(AchievementItem).GetField("_objective", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(achievement);
		achievement.Set(LocalizationKey.PlayGames, 0, 1, false, 10, 5, false);
		Assert.Equal("Play a game", achievementText.text);
		achievement.Set(LocalizationKey.PlayGames, 0, 3, false, 10, 5, false);
		Assert.Equal("Play 3 games", achievementText.text);
	}
}
