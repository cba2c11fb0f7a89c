// The scene's daily gift (a week of coins, the secret gun on the last day) with its home button and popup, and the
// unlimited fortune wheel (a free spin every 4 hours, more with rewarded videos) with its home button and popup.
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	static partial void BuildGifts()
	{
		// Finds the home view by the name BuildCoreViews gave it. If that view were missing, Find
		// would return null and this line would throw.
		GameObject home = _views.transform.Find("HomeView").gameObject;

		// The secret gun's prefab holds 7 bullets, with power 3. Gun appends it to _guns, so it
		// joins the store pool only if BuildGifts runs before FinishCore.
		SGSkinData secretGun = Gun("SecretGun", SkinRarity.Secret, GunPrefab<GunData>("SecretGunGun", BulletPrefab("SecretGunBullet"), 7), LocalizationKey.RARITY_SKIN_SECRET, 3f);
		SGSecretGiftReward gunDay = Set(Asset<SGSecretGiftReward>("Day7"), "_amount", 300);
		gunDay.skinToUnlock = secretGun;
		// The array order is the day order. Days one to six give 50, 75, 100, 125, 150 and 200
		// coins, and day seven gives 300 together with the secret gun.
		DailyGift gift = Set(Asset<DailyGift>("DailyGift"), "_dailyGiftRewards",
			new DailyGiftReward[] { Coins("Day1", 50), Coins("Day2", 75), Coins("Day3", 100), Coins("Day4", 125), Coins("Day5", 150), Coins("Day6", 200), gunDay });

		GameObject giftButton = UIChild("DailyGift", home);
		giftButton.AddComponent<Button>();
		GameObject giftBadge = UIChild("GiftBadge", giftButton);
		Caption("GiftBadgeText", giftBadge, "!");
		// Translation is switched off on this text because the button writes it itself, using the
		// ready key.
		LocalizedText giftText = Set(UIChild("GiftText", giftButton).AddComponent<LocalizedText>(), "_disableTranslation", true);
		// The icon is yellow when the gift is ready and gray when it is not. The "!" badge is the
		// pastille.
		Set(giftButton.AddComponent<SGDailyGiftButton>(), "_dailyGift", gift, "_text", giftText, "_readyKey", LocalizationKey.DAILY_GIFT_READY,
			"_icon", UIChild("GiftIcon", giftButton).AddComponent<Image>(), "_readyColor", Color.yellow, "_notReadyColor", Color.gray, "_pastille", giftBadge);

		// A day of the calendar: its number, its coins (or the secret gun), a check mark once claimed.
		GameObject day = Prefab("DailyGiftDay");
		day.AddComponent<RectTransform>();
		GameObject amount = UIChild("Reward", day);
		GameObject taken = UIChild("Taken", day);
		LocLabel("Check", taken, LocalizationKey.DAILY_GIFT_CLAIMED);
		GameObject gun = UIChild("SecretGun", day);
		// The day number is formatted with the DAILY_GIFT_DAY_X key. Past days use yellow with
		// black text, and days still to come use gray with white text.
		Set(day.AddComponent<SGDailyGiftItem>(), "_dayText", Caption("Day", day, ""), "_formatLocalizationId", (int)LocalizationKey.DAILY_GIFT_DAY_X,
			"_currencyText", Caption("Amount", amount, ""), "_rewardAmount", amount, "_rewardTakenIcon", taken, "_secretGunObject", gun,
			"_secretGunText", Set(UIChild("SecretGunText", gun).AddComponent<LocalizedText>(), "_localizationId", LocalizationKey.RARITY_SKIN_SECRET),
			"_pastColor", Color.yellow, "_pastTextColor", Color.black, "_notPastColor", Color.gray, "_notPastTextColor", Color.white);

		SGDailyGiftPopup giftPopup = Popup<SGDailyGiftPopup>("DailyGiftPopup");
		// Find("Main") relies on the "Main" button child that Popup<T> created.
		Set(giftPopup, "_titleTextId", LocalizationKey.DAILY_GIFT_TITLE, "_descriptionTextId", LocalizationKey.DAILY_GIFT_DESCRIPTION, "_buttonTextId", LocalizationKey.CLAIM,
			"_closeButtonTextId", LocalizationKey.Popup_Close, "_notReadyDescriptionText", LocalizationKey.DAILY_GIFT_NOT_READY, "_dailyGiftItemPrefab", day.GetComponent<SGDailyGiftItem>(),
			"_verticalLayoutGroup", UIChild("Days", giftPopup.gameObject).transform, "_mainBtnText", Caption("MainText", giftPopup.transform.Find("Main").gameObject, ""));

		// The unlimited wheel: coins, and a multiplier of the coins before on a rewarded spin.
		MultipliedCurrencyWheel wheel = Set(Asset<MultipliedCurrencyWheel>("LuckyWheel"), "_currencyRewards", WheelRewards(false, 20, 40, 60, 100), "_multiplierRewards", WheelRewards(true, 2));
		// One free spin becomes available every 4 hours.
		UnlimitedFortuneWheelContainer container = Set(Asset<UnlimitedFortuneWheelContainer>("LuckyWheelContainer"), "_wheel", wheel, "_freeSpinPeriodInHours", 4f);

		GameObject wheelButton = UIChild("LuckyWheel", home);
		wheelButton.AddComponent<Button>();
		GameObject wheelBadge = UIChild("WheelBadge", wheelButton);
		LocLabel("WheelBadgeText", wheelBadge, LocalizationKey.FORTUNE_WHEEL_FREE_SPIN);
		Set(wheelButton.AddComponent<UnlimitedFortuneWheelButton>(), "_fortuneWheelContainer", container, "_badge", wheelBadge);

		UnlimitedFortuneWheelPopup wheelPopup = Popup<UnlimitedFortuneWheelPopup>("LuckyWheelPopup");
		wheelPopup.gameObject.AddComponent<CanvasGroup>();
		Button spin = UIChild("LuckySpin", wheelPopup.gameObject).AddComponent<Button>();
		spin.gameObject.AddComponent<CanvasGroup>();
		GameObject freeSpin = UIChild("FreeSpin", spin.gameObject);
		LocLabel("FreeSpinText", freeSpin, LocalizationKey.FORTUNE_WHEEL_SPIN);
		GameObject videoSpin = UIChild("VideoSpin", spin.gameObject);
		LocLabel("VideoSpinText", videoSpin, LocalizationKey.FORTUNE_WHEEL_VIDEO_SPIN);
		CanvasGroup timer = UIChild("Timer", wheelPopup.gameObject).AddComponent<CanvasGroup>();
		// After a rewarded ad, the wheel spins on its own. The free-spin and video-spin elements
		// are separate children of the one spin button.
		Set(wheelPopup, "_fortuneWheelObject", WheelObject(wheelPopup.gameObject, 5), "_spinbutton", spin, "_spinUIElementsButton", freeSpin, "_rewardedSpinUIElementsButton", videoSpin,
			"_timer", timer, "_timerText", Caption("TimerText", timer.gameObject, ""), "_titleLocalizationKey", LocalizationKey.FORTUNE_WHEEL_TITLE, "_autoSpinAfterRewardedAds", true,
			"_mainBtnText", Caption("MainText", wheelPopup.transform.Find("Main").gameObject, ""));
	}

	static CurrencyReward Coins(string name, int amount)
	{
		// A coin reward asset named after its day, holding that amount.
		return Set(Asset<CurrencyReward>(name), "_amount", amount);
	}
}
