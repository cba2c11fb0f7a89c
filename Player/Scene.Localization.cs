// The scene's languages, settings, sharing and notifications: the two languages and their flags, the settings view
// (sound, music and vibration toggles, the privacy link, the language popup), the pause popup's toggles, the share
// buttons (home score, skin, level), the coin flight of the share reward and the local notifications.
// It runs after the other parts: the skin and level popups it adds share buttons to are theirs.
using System.Collections.Generic;
using SpinnyGun;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	const string StoreUrl = "https://play.google.com/store/apps/details?id=com.tordatra.spinnygun";
	const string PrivacyUrl = "https://www.tordatra.com/privacy-policy";

	static partial void BuildLocalization()
	{
		Set(Manager<LocalizationManager>(), "_supportedLanguages", new[] { Language("en"), Language("fr") });
		Set(Manager<ViralityManager>(), "_storeUrl", StoreUrl, "_nonWsTitle", "SpinnyGun", "_scoreShareLocalizationKey", LocalizationKey.SHARE_SCORE_TEXT);
		Set(Add<LocalNotificationManager>("LocalNotificationManager", _managers),
			"_missionTitle", LocalizationKey.NOTIF_MISSIONS_TITLE, "_missionDescription", LocalizationKey.NOTIF_MISSIONS_DESCRIPTION,
			"_dailyGiftTitle", LocalizationKey.NOTIF_DAILY_GIFT_TITLE, "_dailyGiftDescription", LocalizationKey.NOTIF_DAILY_GIFT_DESCRIPTION,
			"_shrinkingWheelTitle", LocalizationKey.NOTIF_WHEEL_TITLE, "_shrinkingWheelDescription", LocalizationKey.NOTIF_WHEEL_DESCRIPTION);

		BuildSettings();
		BuildShareButtons();
	}

	static LocalizationManager.SupportedLanguage Language(string code)
	{
		return new LocalizationManager.SupportedLanguage { languageCode = code, flagSprite = new Sprite { name = code } };
	}

	// A localized label under a UI object.
	static LocalizedText LocLabel(string name, GameObject parent, LocalizationKey key)
	{
		return Set(Add<LocalizedText>(name, parent), "_localizationId", key);
	}

	#region Settings

	static void BuildSettings()
	{
		SettingsView settings = View<SettingsView>("SettingsView");
		LocLabel("SettingsText", Button(_views.GetComponentInChildren<SGHomeView>(true).gameObject, "Settings", settings.Open).gameObject, LocalizationKey.Common_Settings);
		LocLabel("SettingsTitle", settings.gameObject, LocalizationKey.Common_Settings);

		// The grid of setting buttons; the layout centres its last button on a line of its own when the count is odd.
		GameObject grid = Child("Grid", settings.gameObject);
		grid.AddComponent<GridLayoutGroup>();
		GameObject lastLine = Child("LastLine", settings.gameObject);
		Toggles(grid);
		LocLabel("LanguageText", Button(grid, "Language", PopupView.ShowPopup<SettingsPopup>).gameObject, LocalizationKey.LANGUAGE);
		Button privacy = Add<Button>("Privacy", grid);
		PrivateTermsButton terms = Set(privacy.gameObject.AddComponent<PrivateTermsButton>(), "link", PrivacyUrl);
		privacy.onClick.AddPersistentListener(terms.OpenLink);
		LocLabel("PrivacyText", privacy.gameObject, LocalizationKey.PRIVACY_POLICY);
		Button restore = RestorePurchasesButton(grid);
		LocLabel("RestoreText", restore.gameObject, LocalizationKey.RESTORE_PURCHASES);
		Button share = Button(grid, "Share", settings.OnShareButton);
		LocLabel("ShareText", share.gameObject, LocalizationKey.SHARE);
		Set(settings.gameObject.AddComponent<CaldeLin.SettingsLayout>(), "_lastButtonToCenter", share.transform, "_gridLayout", grid.transform, "_lastLine", lastLine.transform, "_isTotalButtonCountOdd", true);
		Set(settings, "_shareButton", share.gameObject, "_restorePurchaseBtn", restore.gameObject);
		LocLabel("CloseSettingsText", Button(settings.gameObject, "CloseSettings", settings.Close).gameObject, LocalizationKey.Popup_Close);

		// The language popup: a flag a language (the template flag is the first; the popup adds the others).
		SettingsPopup languages = Popup<SettingsPopup>("SettingsPopup");
		GameObject flags = Child("Flags", languages.gameObject);
		flags.AddComponent<GridLayoutGroup>();
		GameObject flag = Child("Flag", flags);
		ChangeLanguageItem item = flag.AddComponent<ChangeLanguageItem>();
		Image flagImage = Add<Image>("FlagImage", flag);
		flagImage.gameObject.AddComponent<Outline>();
		Set(item, "flagImage", flagImage);
		flag.AddComponent<Button>().onClick.AddPersistentListener(item.OnClick);
		Set(languages, "_parentChangeLanguage", flags.transform, "_templateFlag", item);

		// The pause popup's setting buttons.
		GameObject pauseButtons = Child("PauseButtons", _popups.GetComponentInChildren<SGPausePopup>(true).gameObject);
		Toggles(pauseButtons);
		Set(_popups.GetComponentInChildren<SGPausePopup>(true), "_pauseBtns", pauseButtons);
	}

	static void Toggles(GameObject parent)
	{
		Set(Toggle<ToggleSoundButton>("Sound", parent, LocalizationKey.SOUND), "soundType", SoundManager.Sounds.SFX);
		Set(Toggle<ToggleSoundButton>("Music", parent, LocalizationKey.MUSIC), "soundType", SoundManager.Sounds.Music);
		Toggle<ToggleVibrationButton>("Vibration", parent, LocalizationKey.VIBRATION);
	}

	// A setting's button: its label, and an off indicator (a struck-through icon) that shows while the setting is off.
	static T Toggle<T>(string name, GameObject parent, LocalizationKey label) where T : ToggleButton
	{
		GameObject button = Child(name, parent);
		button.AddComponent<Button>();
		T toggle = button.AddComponent<T>();
		LocLabel(name + "Text", button, label);
		Text off = Add<Text>(name + "Off", button);
		off.text = "✕";
		return Set(toggle, "_offIndicator", off.gameObject);
	}

	#endregion

	#region Sharing

	static void BuildShareButtons()
	{
		// The home score share: hidden on the first launch, it gives coins (flying to the currency) on the first share.
		GameObject home = _views.GetComponentInChildren<SGHomeView>(true).gameObject;
		Button scoreShare = UIChild("ShareScore", home).AddComponent<Button>();
		LocLabel("ShareScoreText", scoreShare.gameObject, LocalizationKey.SHARE);
		Text bubble = Add<Text>("ShareReward", scoreShare.gameObject);
		bubble.text = "+100";
		GameObject coin = Prefab("Coin");
		coin.AddComponent<Image>();
		Set(scoreShare.gameObject.AddComponent<SGHomePageScoreShareButton>(), "_shareLocalizationKey", LocalizationKey.SHARE_SCORE_TEXT, "_scoreShareRewardBubble", bubble.gameObject,
			"_prefabToSpawn", coin.GetComponent<RectTransform>(), "_initialPosition", AnimationSpotsEnum.ScoreShareButton, "_destination", AnimationSpotsEnum.Currency);
		Spots((RectTransform)scoreShare.transform);

		// The skin popup's share (the new skin) and the level popup's share.
		SGSkinPopup skinPopup = _popups.GetComponentInChildren<SGSkinPopup>(true);
		if (skinPopup != null && FindField(typeof(SGSkinPopup), "_sgSkinShareButton").GetValue(skinPopup) == null)
		{
			Button skinShare = Add<Button>("ShareSkin", skinPopup.gameObject);
			Set(skinPopup, "_shareButton", skinShare.gameObject, "_sgSkinShareButton", skinShare.gameObject.AddComponent<SGSkinShareButton>());
		}
		if (skinPopup != null)
		{
			SGSkinShareButton skinShare = (SGSkinShareButton)FindField(typeof(SGSkinPopup), "_sgSkinShareButton").GetValue(skinPopup);
			Set(skinShare, "_shareLocalizationKey", LocalizationKey.SHARE_SKIN_TEXT);
			LocLabel("ShareSkinText", skinShare.gameObject, LocalizationKey.SHARE);
		}
		SGLevelPopup levelPopup = _popups.GetComponentInChildren<SGLevelPopup>(true);
		if (levelPopup != null)
		{
			Button levelShare = Add<Button>("ShareLevel", levelPopup.gameObject);
			LocLabel("ShareLevelText", levelShare.gameObject, LocalizationKey.SHARE);
			Set(levelShare.gameObject.AddComponent<ShareButton>(), "_shareLocalizationKey", LocalizationKey.SHARE_LEVEL_TEXT);
			Set(levelPopup, "_shareButton", levelShare.gameObject);
		}
	}

	// The UI spots the coins fly between (those another part set are kept) and the canvas they fly in.
	static void Spots(RectTransform scoreShareButton)
	{
		UIAnimationsManager animations = Manager<UIAnimationsManager>();
		List<UIAnimationsManager.AnimationSpot> spots = new List<UIAnimationsManager.AnimationSpot>((UIAnimationsManager.AnimationSpot[])FindField(typeof(UIAnimationsManager), "_spots").GetValue(animations) ?? new UIAnimationsManager.AnimationSpot[0]);
		foreach (AnimationSpotsEnum spot in new[] { AnimationSpotsEnum.Currency, AnimationSpotsEnum.Xp, AnimationSpotsEnum.RewardedVideoButton, AnimationSpotsEnum.ScoreShareButton })
		{
			if (!spots.Exists(s => s.spot == spot))
			{
				RectTransform place = spot == AnimationSpotsEnum.ScoreShareButton ? scoreShareButton : Child(spot + "Spot", _views).AddComponent<RectTransform>();
				spots.Add(new UIAnimationsManager.AnimationSpot { spot = spot, transform = place });
			}
		}
		Set(animations, "_spots", spots.ToArray());
		if (FindField(typeof(UIAnimationsManager), "_canvas").GetValue(animations) == null)
		{
			Set(animations, "_canvas", _views.GetComponent<RectTransform>());
		}
	}

	#endregion
}
