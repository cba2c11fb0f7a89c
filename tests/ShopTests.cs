// The store, the coin shop, the premium gun, the VIP, restore and interstitials, played through the Player's scene;
// then the rules of skins, premium video progress, the VIP's daily reward and the in-app purchases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Sdkbox;
using SpinnyGun;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ShopTests
{
	static SkinData Skin(string id)
	{
		// First throws when no store skin has the id.
		return SkinManager.instance.GetSkins("Store").First(s => s.id == id);
	}

	static string Selected
	{
		// Id of the skin selected in the Gun category.
		get { return SkinManager.instance.GetSelectedSkin("Gun").id; }
	}

	static int coins
	{
		get { return StatsManager.instance.currency; }
	}

	// Plays a run and misses until it ends, then lets the game over view finish showing.
	static void GameOver()
	{
		Play.Do("click Play", "wait 3");
		Play.TapUntilGameOver();
	}

	[Fact]
	public void StoreListsGunsByRarityAndEquipsAnUnlockedGunForTheNextRunKeptAfterRestart()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		Play.Do("click Store", "wait 1");
		string screen = Host.Show();
		Assert.Contains("SGStoreView", screen);
		// Each tile shows its rarity and name; the Golden gun is listed both as Legendary and as
		// Premium.
		foreach (string tile in new[] { "Common: Pistol", "Common: Knife", "Rare: Minigun", "Rare: Tromblon", "Legendary: Bow", "Legendary: Golden", "Premium: Golden" })
		{
			Assert.Contains(tile, screen);
		}
		Assert.Contains("weaponName: Pistol", screen);

		// Clicking a locked gun leaves Pistol selected.
		Play.Do("click Knife");
		Assert.Equal("Pistol", Selected);
		Assert.Contains("weaponName: Pistol", Host.Show());

		// Unlocking without the gacha makes Tromblon selectable; the store then shows its ammo of
		// 3.
		SkinManager.instance.UnlockSkin(Skin("Tromblon"), false);
		Play.Do("click Tromblon");
		Assert.Equal("Tromblon", Selected);
		Assert.Contains("ammoCount: Ammo: 3", Host.Show());

		// In a run, one tap with the Tromblon fires 5 pellets and no plain bullets.
		Play.Do("click Home", "click Play", "wait 3", "tap");
		Assert.Equal(5, Object.FindObjectsOfType<Bullet>().Count(b => b.name.StartsWith("Pellet")));
		Assert.DoesNotContain(Object.FindObjectsOfType<Bullet>(), b => b.name.StartsWith("Bullet"));

		// The selection is kept in prefs, so after a restart the Player's Gun equips the Tromblon
		// model.
		Host.Start(prefs);
		Assert.Equal("Tromblon", Selected);
		Assert.StartsWith("TromblonGun", GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>().equippedGun.name);
	}

	// An unpaid purchase brings the shop back after its error; the shop queued again by each video shows once.
	[Fact]
	public void CoinShopBagsAndNoAdsAnswerWithThePurchaseErrorAndFreeCoinsAddTheVideoCoins()
	{
		Host.Start(Path.GetTempFileName());
		Play.Do("wait 1", "click CoinButton");
		int before = coins;
		foreach (string item in new[] { "CoinBagSmall", "NoAds" })
		{
			// Each paid item first shows the connecting message; two seconds later it shows the
			// unavailable-store error, and closing that brings the shop back.
			Play.Do("click " + item);
			Assert.Contains("Connecting to the store...", Host.Show());
			Play.Do("wait 2");
			Assert.Contains("popups: IapPopup", Host.Show());
			Assert.Contains("The store is not available.", Host.Show());
			Play.Do("click Main", "wait 0.1");
			Assert.Contains("popups: SGShopPopup", Host.Show());
		}
		Assert.Equal(before, coins);
		Assert.False(AdsManager.instance.hasBoughtNoAds);

		// Two free-coin videos add 100 coins in all, and the currency text follows.
		Play.Do("click FreeCoins", "wait 0.5", "click FreeCoins", "wait 0.5");
		Assert.Equal(before + 100, coins);
		Assert.Contains("currencyText: " + (before + 100), Host.Show());
		// A single close removes the shop, even though each video queued it again.
		Play.Do("click Main", "wait 0.1");
		Assert.DoesNotContain("SGShopPopup", Host.Show());
	}

	[Fact]
	public void APaidCoinBagShowsItsCoinsThenTheShopAgain()
	{
		// Approves only CoinBagSmall's payment; the finally block resets it so later tests do not
		// inherit the approval.
		IAP.testPaymentApproval = name => name == "CoinBagSmall";
		try
		{
			Host.Start(Path.GetTempFileName());
			Play.Do("wait 1");
			int before = coins;
			// After the two-second purchase, the first Main click leads to the CurrencyPopup with
			// +100, and closing that brings the shop back.
			Play.Do("click CoinButton", "click CoinBagSmall", "wait 2", "click Main", "wait 0.1");
			Assert.Contains("popups: CurrencyPopup", Host.Show());
			Assert.Contains("contentTextUI: +100 coins", Host.Show());
			Assert.Equal(before + 100, coins);
			Play.Do("click Main", "wait 0.1");
			Assert.Contains("popups: SGShopPopup", Host.Show());
		}
		finally
		{
			IAP.testPaymentApproval = null;
		}
	}

	[Fact]
	public void PremiumGunFiresItsDemoOnHoldFailsToBuyAndUnlocksAfterItsVideos()
	{
		Host.Start(Path.GetTempFileName());
		Play.Do("wait 1", "click Store", "wait 1", "click PremiumGolden", "wait 0.5");
		Assert.Contains("popups: SGPremiumSkinTestPopup", Host.Show());
		Assert.Contains("VideoText: Watch videos 0/3", Host.Show());
		// The test popup equips the Golden gun for a demo, with 0 of 3 videos watched.
		Assert.StartsWith("GoldenGun", Object.FindObjectOfType<GunUI>().equippedGun.name);

		int shots = 0;
		Action count = () => shots++;
		Gun.onFire += count;
		// Holding for half a second fires at least five shots, and after release no more come.
		Play.Do("hold", "wait 0.5");
		Assert.True(shots >= 5);
		Play.Do("release");
		int released = shots;
		Play.Do("wait 0.5");
		Assert.Equal(released, shots);
		// Pressed again within a shot's interval, the gun keeps its rate: one firing loop, not two.
		Play.Do("hold", "release", "hold", "wait 0.5", "release");
		Gun.onFire -= count;
		// The second hold lasts the same half second as the first, so it should fire about as many
		// shots; the two extra allow for timing. A second firing loop would roughly double the
		// count.
		Assert.InRange(shots - released, released, released + 2);

		// Buying fails with the unavailable store, and the gun stays locked.
		Play.Do("click Buy", "wait 2");
		Assert.Contains("popups: IapPopup", Host.Show());
		Assert.Contains("The store is not available.", Host.Show());
		Assert.False(Skin("Golden").isUnlocked);

		Play.Do("click Main", "wait 0.5");
		Assert.Contains("popups: SGPremiumSkinTestPopup", Host.Show());
		// Each video adds one to the count. The third unlocks and selects the gun and shows the
		// skin popup.
		Play.Do("click WatchVideo");
		Assert.Contains("VideoText: Watch videos 1/3", Host.Show());
		Play.Do("click WatchVideo", "click WatchVideo");
		Assert.Contains("popups: SGSkinPopup", Host.Show());
		Assert.True(Skin("Golden").isUnlocked);
		Assert.Equal("Golden", Selected);
	}

	[Fact]
	public void VipSubscribeFailsAndTheGameOverAndDailyGiftOffersOpenIt()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		Play.Do("wait 1");
		GameOver();
		// The game over view offers the VIP through its Premium button, priced weekly.
		Play.Do("click Premium");
		Assert.Contains("popups: SGPremiumPopup", Host.Show());
		Assert.Contains("SubscribeText: Subscribe for $4.99 a week", Host.Show());
		Play.Do("click Subscribe", "wait 2");
		Assert.Contains("popups: IapPopup", Host.Show());
		Assert.Contains("The store is not available.", Host.Show());
		Assert.False(SGVipItem.isSubscribed);

		// The next session claims the daily gift; a later one the same day offers the VIP.
		Host.Start(prefs);
		Assert.Contains("popups: SGDailyGiftPopup", Host.Show());
		Play.Do("click Main");
		Host.Start(prefs);
		Assert.Contains("popups: SGPremiumPopup", Host.Show());
	}

	[Fact]
	public void RestorePurchasesFromTheSettingsCompletesWithNothingRestored()
	{
		Host.Start(Path.GetTempFileName());
		Play.Do("wait 1", "click Settings", "click RestorePurchases");
		Assert.Contains("Connecting to the store...", Host.Show());
		Play.Do("wait 2");
		Assert.Contains("popups: IapPopup", Host.Show());
		// With nothing bought, restore completes with a no-purchase message rather than an error.
		Assert.Contains("No purchase to restore.", Host.Show());
	}

	[Fact]
	public void InterstitialShowsAfterAGameOverOnceTheIntervalPassedAndNeverWithNoAds()
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// The interstitial is detected by its console line, so Console.Out is captured and
		// restored in finally.
		Console.SetOut(output);
		IAP.testPaymentApproval = name => name == "NoAds";
		try
		{
			Host.Start(Path.GetTempFileName());
			GameOver();
			// The first game over comes before the interval has passed, so no interstitial shows.
			Assert.DoesNotContain("Interstitial shown", output.ToString());
			// Waiting twenty seconds lets the interval pass before the next game over.
			Play.Do("click Replay", "wait 20");
			GameOver();
			Assert.Contains("Interstitial shown", output.ToString());

			Play.Do("click CoinButton", "click NoAds", "wait 2", "click Main");
			Assert.True(AdsManager.instance.hasBoughtNoAds);
			// After the approved NoAds purchase, the captured output is cleared so that only the
			// third game over is checked.
			output.GetStringBuilder().Clear();
			Play.Do("click Replay", "wait 20");
			GameOver();
			Assert.DoesNotContain("Interstitial shown", output.ToString());
		}
		finally
		{
			IAP.testPaymentApproval = null;
			Console.SetOut(console);
		}
	}

	[Fact]
	public void UnlocksAndSelectionAreKeptAndOnlyUnlockedSkinsAreKeptSelected()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		// Counting first lets the assertion check for exactly one new unlock.
		int unlocked = SkinManager.instance.GetAllUnlockedSkinsCount();
		List<string> events = new List<string>();
		SkinManager.onSkinUnlocked += (skin, gacha) => events.Add("unlocked " + skin.id + " " + gacha);
		// A gacha unlock raises onSkinUnlocked with gacha true. The later selection of the locked
		// Bow is ignored, leaving Knife selected.
		SkinManager.instance.UnlockSkin(Skin("Knife"), true);
		SkinManager.instance.SetSelectedSkin(Skin("Knife"));
		SkinManager.instance.SetSelectedSkin(Skin("Bow"));
		Assert.Equal("Knife", Selected);
		Assert.Equal(unlocked + 1, SkinManager.instance.GetAllUnlockedSkinsCount());

		Host.Start(prefs);
		Assert.True(Skin("Knife").isUnlocked);
		Assert.False(Skin("Bow").isUnlocked);
		Assert.Equal("Knife", Selected);
		Assert.True(SkinManager.instance.IsDefault(Skin("Pistol")));

		SkinManager.onSkinLocked += skin => events.Add("locked " + skin.id);
		// Locking the selected Knife falls back to the default Pistol.
		SkinManager.instance.LockSkin(Skin("Knife"));
		Assert.Equal("Pistol", Selected);
		SkinManager.instance.UnlockAll();
		Assert.Equal(SkinManager.instance.GetSkins("Store").Length, SkinManager.instance.GetAllUnlockedSkinsCount());
		// Take(2) keeps only the first two events, since UnlockAll may raise more unlocks after
		// them.
		Assert.Equal(new[] { "unlocked Knife True", "locked Knife" }, events.Take(2));
	}

	[Fact]
	public void RollGachaShowsSkinsOfThePoolAndEndsOnTheUnlockedOne()
	{
		Host.Start(Path.GetTempFileName());
		List<SkinData> cache = new List<SkinData>();
		List<SkinData> rolled = new List<SkinData>();
		// Yields 12 skins from the pool, ending on the given one, and fills the cache with the
		// store's skins.
		IEnumerator<SkinData> roll = SkinManager.instance.RollGacha(Skin("Bow"), 12, cache);
		while (roll.MoveNext())
		{
			rolled.Add(roll.Current);
		}
		Assert.Equal(12, rolled.Count);
		Assert.Same(Skin("Bow"), rolled.Last());
		Assert.Equal(SkinManager.instance.GetSkins("Store"), cache);
		Assert.All(rolled, skin => Assert.Contains(skin, cache));
	}

	[Fact]
	public void PremiumGunVideoProgressIsKeptAndTheLastVideoUnlocksIt()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		SGPremiumGunItem item = ShopManager.instance.GetItem<SGPremiumGunItem>("PremiumGolden");
		List<bool> results = new List<bool>();
		// The video count is saved per item, so 1 of 3 survives the restart; the third video
		// unlocks the skin, and each callback receives true.
		Assert.True(item.WatchVideoToUnlock(results.Add));
		Assert.Equal(1, item.GetCurrentVideoProgression());
		Assert.Equal(2, item.GetRemainingVideoAmount());
		Assert.False(item.skin.isUnlocked);

		Host.Start(prefs);
		item = ShopManager.instance.GetItem<SGPremiumGunItem>("PremiumGolden");
		Assert.Equal(1, item.GetCurrentVideoProgression());
		item.WatchVideoToUnlock(results.Add);
		item.WatchVideoToUnlock(results.Add);
		Assert.Equal(0, item.GetRemainingVideoAmount());
		Assert.True(item.skin.isUnlocked);
		Assert.Equal(new[] { true, true, true }, results);
	}

	[Fact]
	public void VipDailyRewardIsDueOncePerDayWhileSubscribed()
	{
		Host.Start(Path.GetTempFileName());
		SGVipItem vip = ShopManager.instance.Debug_GetSubscriptionItem();
		Assert.False(SGVipItem.shouldReceiveSubscriptionReward);

		// A true check unlocks the VIP skin and its additional skins and makes a daily reward due.
		vip.OnCheckSubscription(true);
		Assert.True(vip.skin.isUnlocked && vip.additionnalSkins.All(s => s.isUnlocked));
		Assert.True(SGVipItem.shouldReceiveSubscriptionReward);
		// Claiming marks today. Backdating the saved day and year to yesterday makes the reward
		// due again.
		SGVipItem.HasReceiveDailySubscriptionReward();
		Assert.False(SGVipItem.shouldReceiveSubscriptionReward);
		DateTime yesterday = DateTime.Now.AddDays(-1);
		PlayerPrefs.SetInt("last_subscription_reward", yesterday.DayOfYear);
		PlayerPrefs.SetInt("year_subscription_reward", yesterday.Year);
		Assert.True(SGVipItem.shouldReceiveSubscriptionReward);

		// A false check makes nothing due and locks the skin again.
		vip.OnCheckSubscription(false);
		Assert.False(SGVipItem.shouldReceiveSubscriptionReward);
		Assert.False(vip.skin.isUnlocked);
	}

	[Fact]
	public void IapManagerRefusesABuyBeforeInitOfAnUnknownProductAndWhilePending()
	{
		string prefs = Path.GetTempFileName();
		Host.Start(prefs);
		// A fresh scene before its first frame: the store is not initialized yet.
		EngineLoop.Reset();
		// Reloads the statics and rebuilds the scene without running a frame, so IapManager is not
		// initialized yet.
		typeof(Host).GetMethod("ReloadStatics", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		Scene.Build();
		List<string> errors = new List<string>();
		IapManager.PurchaseCompleteCallback callback = (result, id, error) => errors.Add(result + " " + id + ": " + error);
		Assert.False(IapManager.instance.Buy("CoinBagSmall", callback, false));
		Assert.Contains("store is not initialized", errors.Single());

		// After one second the store is ready. An unknown id is refused, and a pending purchase
		// blocks another until it ends as Cancelled two seconds later; then a new Buy is accepted.
		Play.Do("wait 1");
		Assert.False(IapManager.instance.Buy("Gold", callback, false));
		Assert.Contains("False Gold: Cannot buy'Gold': product was not found", errors);
		Assert.True(IapManager.instance.Buy("CoinBagSmall", callback, false));
		Assert.False(IapManager.instance.Buy("CoinBagBig", callback, false));
		Assert.Contains("False CoinBagBig: A purchase is already pending.", errors);
		Play.Do("wait 2");
		Assert.StartsWith("False CoinBagSmall: Cancelled", errors.Last());
		Assert.True(IapManager.instance.Buy("CoinBagBig", callback, false));
	}

	[Fact]
	public void APurchaseTheTestApprovesDeliversCoinsNoAdsAndTheVipSkins()
	{
		Host.Start(Path.GetTempFileName());
		Play.Do("wait 1");
		// Approves every payment: each Buy returns true, the two-second wait lets it finish, and
		// its callback receives true.
		IAP.testPaymentApproval = name => true;
		try
		{
			int before = coins;
			List<bool> results = new List<bool>();
			foreach (string id in new[] { "CoinBagSmall", "NoAds", "Vip" })
			{
				Assert.True(ShopManager.instance.GetItem(id).Buy(results.Add, false));
				Play.Do("wait 2");
			}
			Assert.Equal(new[] { true, true, true }, results);
			// CoinBagSmall adds its 100 coins, NoAds disables ads, and Vip subscribes and unlocks
			// its skins.
			Assert.Equal(before + 100, coins);
			Assert.True(AdsManager.instance.IsAdsDisabled());
			SGVipItem vip = ShopManager.instance.Debug_GetSubscriptionItem();
			Assert.True(SGVipItem.isSubscribed);
			Assert.True(vip.skin.isUnlocked && vip.additionnalSkins.All(s => s.isUnlocked));
		}
		finally
		{
			IAP.testPaymentApproval = null;
		}
	}
}
