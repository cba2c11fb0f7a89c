/*
 * Drives the daily gift calendar and the lucky wheel through whole Player starts, seeding
 * PlayerPrefs ints into a fresh file before each start and then reading the outcome from the shown
 * screen text and from the gift and wheel objects that LocalNotificationManager keeps in private
 * static fields. StartWith is the root of every test; StartWithGiftDue builds on it with a
 * last-claim time a whole number of days back from Now. Stored times are whole Unix seconds, the
 * same unit as Now. Days reads the popup's day items so a test can check which day is marked as
 * today's. The test that turns off the rewarded video puts the flag back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GiftTests
{
	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	static int Now
	{
		// These are whole seconds since the Unix epoch in UTC, the unit the prefs timestamps below
		// use; Now - 86400 is therefore one day ago.
		get { return (int)(DateTime.UtcNow - Epoch).TotalSeconds; }
	}

	// A start with these PlayerPrefs ints (key, value...) already saved; returns the prefs file.
	static string StartWith(params object[] prefs)
	{
		string path = Path.GetTempFileName();
		// The prefs file path is set before any SetInt call, so the values land in the new file
		// that Host.Start then loads.
		PlayerPrefs.filePath = path;
		// Items alternate between a key and a value: even indexes are cast to string, odd ones to
		// int, so the array must hold an even number of items of those types.
		for (int i = 0; i < prefs.Length; i += 2)
		{
			PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
		}
		Host.Start(path);
		return path;
	}

	// A claimed gift due today: the last claim was yesterday, at the given step.
	static string StartWithGiftDue(int step, int daysSinceClaim = 1)
	{
		// The reward flag is 0, and the last session time lies whole days back. For example,
		// daysSinceClaim 2 gives Now - 172800, two days ago, which
		// MissingADayStartsTheCalendarAgain uses.
		return StartWith("dailyGiftHasReward", 0, "dailyGiftStep", step, "dailyGiftLastSession", Now - daysSinceClaim * 86400);
	}

	// The gift and the wheel as the home buttons handed them to the notifications.
	static DailyGift gift
	{
		// The field is static, so GetValue takes null; it only holds the gift after Host.Start has
		// run the home buttons.
		get { return (DailyGift)typeof(LocalNotificationManager).GetField("_dailyGift", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
	}

	static UnlimitedFortuneWheelContainer wheel
	{
		get { return (UnlimitedFortuneWheelContainer)typeof(LocalNotificationManager).GetField("_fortuneWheelContainer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
	}

	// The day texts of the gift popup, in order, and whether each is marked as today's (past colours, not claimed).
	static string[] Days(out bool[] today)
	{
		Transform days = PopupView.GetPopup<SGDailyGiftPopup>().transform.Find("Days");
		Transform[] items = Enumerable.Range(0, days.childCount).Select(days.GetChild).ToArray();
		// A day counts as today's only when its Day text is black and its Taken marker is
		// inactive; a claimed day shows the marker and so is not counted.
		today = items.Select(item => item.Find("Day").GetComponent<Text>().color == Color.black && !item.Find("Taken").gameObject.activeSelf).ToArray();
		return items.Select(item => item.Find("Day").GetComponent<Text>().text).ToArray();
	}

	[Fact]
	public void TheDailyGiftOpensOnALaterStartAndItsClaimGivesTheDaysCoinsThenACountdown()
	{
		string prefs = StartWith();
		// On the first start the gift text says it is ready, but the popup does not open; it only
		// opens by itself on the following start.
		Assert.Contains("GiftText: Gift ready!", Host.Show());
		Assert.DoesNotContain("SGDailyGiftPopup", Host.Show());

		Host.Start(prefs);
		Host.Do("wait 1");
		Assert.Contains("popups: SGDailyGiftPopup", Host.Show());
		Assert.Equal(Enumerable.Range(1, 7).Select(d => "Day " + d), Days(out bool[] today));
		// Of the seven days labelled Day 1 to Day 7, only the first is marked as today's.
		Assert.Equal(new[] { true, false, false, false, false, false, false }, today);
		Assert.Contains("Amount: + 50", Host.Show());

		int coins = StatsManager.instance.currency;
		// This click claims the gift: the coins rise by the shown 50, and a currency popup
		// follows.
		Host.Do("click Main");
		Assert.Equal(coins + 50, StatsManager.instance.currency);
		Assert.Contains("popups: CurrencyPopup", Host.Show());
		Assert.Contains("currencyText: " + (coins + 50), Host.Show());
		Host.Do("click Main");
		Host.Do("wait 1.5");
		// After the second popup closes, the gift text turns into an HH:MM:SS countdown, the badge
		// goes away, the reward flag is cleared and the step moves on to 1.
		Assert.Matches(@"GiftText: \d\d:\d\d:\d\d", Host.Show());
		Assert.DoesNotContain("GiftBadgeText", Host.Show());
		Assert.False(gift.HasReward());
		Assert.Equal(1, gift.currentStep);

		// On a third start with the same prefs, the claimed gift no longer opens by itself; opened
		// by hand, it shows the next-gift text and a Close button, and no day is marked as
		// today's.
		Host.Start(prefs);
		Host.Do("wait 1");
		Assert.DoesNotContain("SGDailyGiftPopup", Host.Show());
		Host.Do("click DailyGift");
		Assert.Contains("contentTextUI: Next gift in ", Host.Show());
		Assert.Contains("MainText: Close", Host.Show());
		Days(out today);
		Assert.DoesNotContain(true, today);
	}

	[Fact]
	public void TheSecretGunDayUnlocksSelectsAndShowsTheGunThenTheCalendarStartsAgain()
	{
		// Step 6 is the seventh day, so only the last item is marked; claiming it unlocks and
		// selects SecretGun, shows the skin popup and sets the step back to 0.
		StartWithGiftDue(6);
		Host.Do("wait 1");
		Assert.Contains("SecretGunText: Secret", Host.Show());
		Days(out bool[] today);
		Assert.Equal(new[] { false, false, false, false, false, false, true }, today);

		Host.Do("click Main");
		SkinData secretGun = SkinManager.instance.GetSelectedSkin("Gun");
		Assert.Equal("SecretGun", secretGun.id);
		Assert.True(secretGun.isUnlocked);
		Assert.Contains("popups: SGSkinPopup", Host.Show());
		Assert.Contains("titleTextUI: New gun!", Host.Show());
		Assert.Equal(0, gift.currentStep);
	}

	[Fact]
	public void MissingADayStartsTheCalendarAgain()
	{
		// A last claim two days back sets the step to 0 and marks the first day; one day back
		// keeps step 3.
		StartWithGiftDue(3, 2);
		Host.Do("wait 1");
		Assert.Equal(0, gift.currentStep);
		Days(out bool[] today);
		Assert.True(today[0]);

		StartWithGiftDue(3, 1);
		Host.Do("wait 1");
		Assert.Equal(3, gift.currentStep);
	}

	[Fact]
	public void TheLuckyWheelGivesAFreeSpinThenCountsDownAndSpinsAgainForAVideo()
	{
		StartWith();
		Assert.Contains("WheelBadgeText: free spin", Host.Show());
		Host.Do("click LuckyWheel");
		Assert.Contains("popups: UnlimitedFortuneWheelPopup", Host.Show());
		Assert.Contains("FreeSpinText: Spin", Host.Show());

		int coins = StatsManager.instance.currency;
		Transform disc = Object.FindObjectOfType<FortuneWheelObject>().transform.Find("Disc");
		Host.Do("click LuckySpin");
		Host.Do("wait 1");
		// One second into the spin, the disc has turned away from zero.
		Assert.NotEqual(0f, disc.localEulerAngles.z);
		Host.Do("wait 3.5");
		int won = StatsManager.instance.currency - coins;
		// The win must be one of the four amounts; IndexOf returns -1 for any other win, which
		// InRange rejects.
		int slice = Array.IndexOf(new[] { 20, 40, 60, 100 }, won);
		Assert.InRange(slice, 0, 3);
		// The disc must stop at the slice's index times 72 degrees, within one degree; a win of 60
		// has index 2 and so needs 144 degrees.
		Assert.Equal(slice * 72f, disc.localEulerAngles.z, 1f);
		// Right after the free spin, the timer shows just under four hours, and the spin button
		// offers a video instead.
		Assert.Matches(@"TimerText: 03:59:5\d", Host.Show());
		Assert.Contains("VideoSpinText: Watch a video to spin", Host.Show());

		Host.Do("click LuckySpin");
		Host.Do("wait 4.5");
		// The total gain must be three times the first win, so the assertion expects the video
		// spin to add twice what the free spin gave.
		Assert.Equal(coins + won * 3, StatsManager.instance.currency);

		Host.Do("pause");
		// Pausing schedules the notifications; the free spin notification must be delayed by more
		// than 3.9 hours, which matches the almost full period left.
		Assert.Contains(NotificationManager.scheduled, n => n.Title == "Free spin!" && n.Delay > TimeSpan.FromHours(3.9));
		Assert.Contains(NotificationManager.scheduled, n => n.Title == "Your gift is ready!");
	}

	[Fact]
	public void TheFreeSpinComesBackAfterItsPeriod()
	{
		// The last spin was 30 seconds short of the four-hour period, so no spin is free yet; the
		// remaining time may have dropped below 30 during the start, hence the range 25 to 30.
		StartWith("unlimitedWheelLastFreeSpin", Now - 4 * 3600 + 30);
		Assert.False(wheel.IsFreeSpinAvailable());
		Assert.InRange(wheel.GetRemainingTimeUntilNextFreeSpin().TotalSeconds, 25, 30);
		Assert.DoesNotContain("WheelBadgeText", Host.Show());

		// One second past the period, a spin is free, the remaining time is exactly zero and the
		// badge returns.
		StartWith("unlimitedWheelLastFreeSpin", Now - 4 * 3600 - 1);
		Assert.True(wheel.IsFreeSpinAvailable());
		Assert.Equal(TimeSpan.Zero, wheel.GetRemainingTimeUntilNextFreeSpin());
		Assert.Contains("WheelBadgeText: free spin", Host.Show());
	}

	[Fact]
	public void ARewardedSpinWithNoVideoShowsTheErrorAndDoesNotSpin()
	{
		StartWith("unlimitedWheelLastFreeSpin", Now);
		// The video flag is static, so the finally block restores it for the tests that follow.
		IronSource.rewardedVideoAvailable = false;
		try
		{
			Host.Do("click LuckyWheel");
			Assert.Contains("VideoSpinText", Host.Show());
			int coins = StatsManager.instance.currency;
			Host.Do("click LuckySpin");
			Host.Do("wait 4.5");
			Assert.Equal(coins, StatsManager.instance.currency);
			Assert.Contains("popups: SimplePopup", Host.Show());
			// The call must return false without calling the callback; if it did call it, the
			// exception would fail the test.
			Assert.False(wheel.WatchRewardedVideo(result => throw new Exception("no video, no answer")));
			Host.Do("click Main");
			// Closing the error popup leads back to the wheel popup.
			Assert.Contains("popups: UnlimitedFortuneWheelPopup", Host.Show());
		}
		finally
		{
			IronSource.rewardedVideoAvailable = true;
		}
	}
}
