// The scene's progression: the daily missions and the achievements (their data, their pages and footer buttons, their
// notices), the XP bar and its flying icons, the level popups and badges, and the guns unlocked by level.
using System;
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// Fills the progression asset, hands it to the progression manager and then builds the pages,
	/// the XP bar, the notices and the level popups. Each Set call takes the target and then
	/// name/value pairs, and returns the target, which is why its result can be stored or nested.
	/// </summary>
	static partial void BuildProgression()
	{
		ProgressionData data = Asset<ProgressionData>("ProgressionData");
		// Each Objective call gives one level per trailing number. For example, ("ShootBullets",
		// 20, 50, 5, 15) yields level 1 with objective 5, reward 20 and XP 50, and level 2 with
		// objective 15, reward 40 and XP 100.
		data.Missions = new[] { Objective("ShootBullets", 20, 50, 5, 15), Objective("ShootEnemyTargets", 20, 50, 3, 8), Objective("PlayGames", 20, 50, 1, 3), Objective("ShootEnemyTargetsInARun", 30, 50, 3, 6), Objective("CollectCoins", 20, 50, 2, 6) };
		// Index 3 is "ShootEnemyTargetsInARun", so reordering the array above moves this flag onto
		// another mission.
		data.Missions[3].InARun = true;
		// Three of the five missions defined above.
		data.DailyMissionsCount = 3;
		data.GlobalReward = new GlobalMissionReward { Rewards = new[] { new ProgressionReward { CurrencyReward = 50, XpReward = 100 } } };
		// With ("Highscore", 50, 60, 5, 50), level 1 is objective 5, reward 50, XP 60, and level 2
		// is objective 50, reward 100, XP 120.
		data.Achievements = new[] { Objective("ShootBullets", 30, 40, 10, 50), Objective("ShootEnemyTargets", 30, 40, 5, 25), Objective("PlayGames", 30, 40, 1, 5), Objective("Highscore", 50, 60, 5, 50), Objective("CompleteMissions", 50, 60, 1, 3) };
		data.XpPerLevel = 100;
		data.XpIncreasePerLevel = 50;
		data.CurrencyRewardPerLevel = 25;
		data.LevelTitles = new[] { Title(1, LocalizationKey.LEVEL_TITLE_ROOKIE), Title(3, LocalizationKey.LEVEL_TITLE_GUNSLINGER), Title(5, LocalizationKey.LEVEL_TITLE_SHARPSHOOTER), Title(8, LocalizationKey.LEVEL_TITLE_LEGEND) };

		// The guns given by level.
		SGSkinData revolver = Gun("Revolver", SkinRarity.Rare, GunPrefab<GunData>("RevolverGun", BulletPrefab("RevolverBullet"), 6), LocalizationKey.GUN_NAME_REVOLVER, 2f);
		SGSkinData blaster = Gun("Blaster", SkinRarity.Legendary, GunPrefab<GunData>("BlasterGun", BulletPrefab("BlasterBullet"), 8), LocalizationKey.GUN_NAME_BLASTER, 3f);
		// The manager is kept so its level unlocks can be set on the next line.
		ProgressionManager progression = Set(Manager<ProgressionManager>(), "_data", data);
		// The revolver unlocks at level 2 and the blaster at level 3.
		progression.skinsToUnlock = new[] { new ProgressionManager.SkinToUnlock { levelToUnlock = 2, skin = revolver }, new ProgressionManager.SkinToUnlock { levelToUnlock = 3, skin = blaster } };
		// Badges start at levels 0, 2 and 4.
		Set(Manager<LevelBadgeManager>(), "_levelBadges", new[] { Badge(0, "BronzeBadge"), Badge(2, "SilverBadge"), Badge(4, "GoldBadge") });

		BuildProgressionPages();
		BuildXp();

		// The notices that tell a mission or an achievement is done.
		GameObject notices = Child("Notices", _views.transform.parent.gameObject);
		notices.AddComponent<NoticeView>();
		Notice<MissionNotice>("MissionNotice", notices);
		Notice<AchievementNotice>("AchievementNotice", notices);

		Set(Popup<SGLevelPopup>("LevelPopup"), "_levelUpTitle", LocalizationKey.LEVEL_UP_TITLE);
		GameObject recapItem = Prefab("LevelRecapItem");
		Set(recapItem.AddComponent<SGLevelRecapItem>(), "_levelNumber", Add<Text>("UnlockLevel", recapItem));
		SGLevelRecapPopup recap = Popup<SGLevelRecapPopup>("LevelRecapPopup");
		// The recap item prefab built just above is the one the recap popup instantiates into its
		// Items child.
		Set(recap, "_levelRecapTitle", LocalizationKey.LEVEL_RECAP_TITLE, "_allSkinsUnlockTitle", LocalizationKey.ALL_SKINS_UNLOCKED, "_itemsParent", Child("Items", recap.gameObject).transform, "_sgLevelRecapItem", recapItem.GetComponent<SGLevelRecapItem>());
		// A gun given by level shows its skin popup (the store's, if the store has one).
		if (_popups.GetComponentInChildren<SGSkinPopup>(true) == null)
		{
			// This runs only when the check above finds no skin popup, even an inactive one, so
			// the scene never holds two. This one gets a Share button but no share text key.
			SGSkinPopup skinPopup = Popup<SGSkinPopup>("SkinPopup");
			Set(skinPopup, "_sgSkinShareButton", Add<Button>("Share", skinPopup.gameObject).gameObject.AddComponent<SGSkinShareButton>());
		}
	}

	/// <summary>
	/// Level i (counting from 0) gets reward × (i + 1) and xp × (i + 1). The id must be a
	/// LocalizationKey name, since Enum.Parse throws on any other string. No objectives give an
	/// empty level array.
	/// </summary>
	static AchievementData Objective(string id, int reward, int xp, params int[] objectives)
	{
		AchievementLevel[] levels = objectives.Select((objective, i) => new AchievementLevel { Objective = objective, Reward = reward * (i + 1), XP = xp * (i + 1) }).ToArray();
		return new AchievementData { Id = id, Description = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), id), Levels = levels };
	}

	static ProgressionData.LevelTitle Title(int level, LocalizationKey title)
	{
		return new ProgressionData.LevelTitle { levelToUnlock = level, title = title };
	}

	static LevelBadgeManager.LevelBadge Badge(int level, string name)
	{
		// The sprite carries only its name. The badge's tint is white.
		return new LevelBadgeManager.LevelBadge { levelToUnlock = level, badge = new Sprite { name = name }, color = Color.white };
	}

	/// <summary>
	/// Each notice gets a text child named after it plus "Text", a 2-second duration and its own
	/// Animator.
	/// </summary>
	static void Notice<T>(string name, GameObject parent) where T : Notice
	{
		T notice = Add<T>(name, parent);
		Set(notice, "_text", Add<Text>(name + "Text", notice.gameObject), "_duration", 2f, "_animator", notice.gameObject.AddComponent<Animator>());
	}

	// A text that shows a localized string.
	static GameObject Labelled(string name, GameObject parent, LocalizationKey key)
	{
		// The label is added under the parent.
		Set(Add<LocalizedText>(name, parent), "_localizationId", key);
		// Returns the parent, not the label, so callers can chain it: a Button's gameObject then
		// leads back to the Button, or a Claimed child becomes the claimed object.
		return parent;
	}

	static MissionFillBar FillBar(GameObject parent, string text = "Progress")
	{
		MissionFillBar bar = Add<MissionFillBar>("FillBar", parent);
		// The text child's name is the second argument, "Progress" unless given. The missions
		// page's overall bar passes "MissionsClaimed".
		return Set(bar, "_text", Add<Text>(text, bar.gameObject), "_filling", Add<Image>("Filling", bar.gameObject));
	}

	static GameObject SkipGroup(GameObject parent)
	{
		GameObject skip = Child("SkipGroup", parent);
		// The Skip button is read back through GetComponentInChildren(true), which also finds it
		// while inactive.
		Labelled("SkipLabel", Add<Button>("Skip", skip).gameObject, LocalizationKey.SKIP);
		return skip;
	}

	#region Pages

	static void BuildProgressionPages()
	{
		PageView pageView = _pages.GetComponent<PageView>();
		// The ids passed to Focus must equal the "_id" values given to the two pages below, or the
		// buttons focus nothing.
		Button("Missions", _pages, () => pageView.Focus("Missions"));
		Button("Achievements", _pages, () => pageView.Focus("Achievements"));

		// The daily missions: a row a mission, with its fill, its reward, its skip and the time left.
		GameObject item = Prefab("MissionItem");
		// Everything shown before a mission is claimed sits under NotClaimed, so hiding that child
		// and showing Claimed swaps the whole row.
		GameObject open = Child("NotClaimed", item);
		GameObject skip = SkipGroup(open);
		Set(item.AddComponent<MissionItem>(), "_objective", Add<Text>("Objective", open), "_skipBtn", skip.GetComponentInChildren<Button>(true), "_skipGameObject", skip,
			"_fillBar", FillBar(open), "_checkIcon", Child("Check", open), "_rewardText", Add<Text>("Reward", open), "_coinImg", Add<Image>("Coin", open), "_notClaimedObject", open,
			"_claimedObject", Labelled("Done", Child("Claimed", item), LocalizationKey.ItemClaimedMission), "_timeRemainingAmount", Add<Text>("TimeLeft", item));

		GameObject missions = Child("MissionsPage", _pages);
		Labelled("MissionsTitle", missions, LocalizationKey.DAILY_MISSIONS);
		// The mode is stored as its int value.
		Set(missions.AddComponent<SGMissionPage>(), "_id", "Missions", "_modeId", (int)CoreMode.Home, "_missionItemPrefab", item.GetComponent<MissionItem>(),
			"_missionsContainer", Child("List", missions).transform, "_claimButton", Labelled("ClaimLabel", Add<Button>("Claim", missions).gameObject, LocalizationKey.CLAIM).GetComponent<Button>(),
			"_globalFillBar", FillBar(missions, "MissionsClaimed"), "_globalRewardText", Add<Text>("GlobalReward", missions), "_globalRewardButton", Add<Button>("ClaimGlobal", missions));

		// The achievements: the in-progress and completed tabs side by side, slid by the tab buttons.
		GameObject row = Prefab("AchievementItem");
		GameObject rowSkip = SkipGroup(row);
		// Unlike a mission row, an achievement row puts its skip group and fill bar directly on
		// the row, with no NotClaimed wrapper.
		Set(row.AddComponent<AchievementItem>(), "_objective", Add<Text>("Objective", row), "_fillBar", FillBar(row), "_rewardText", Add<Text>("Reward", row), "_xpRewardText", Add<Text>("XpReward", row),
			"_skipBtn", rowSkip.GetComponentInChildren<Button>(true), "_skipGameObject", rowSkip, "_checkIcon", Child("Check", row), "_claimedObject", Labelled("Done", Child("Claimed", row), LocalizationKey.ItemClaimedAchievement));

		GameObject achievements = Child("AchievementsPage", _pages);
		Labelled("AchievementsTitle", achievements, LocalizationKey.ACHIEVEMENTS);
		Button claimAll = Add<Button>("ClaimAll", achievements);
		Labelled("ClaimAllLabel", claimAll.gameObject, LocalizationKey.CLAIM_ALL);
		// The sections and their completed part are read back as RectTransforms, which the page
		// moves to slide between tabs.
		GameObject sections = UIChild("Sections", achievements);
		GameObject completed = UIChild("CompletedSection", sections);
		Set(achievements.AddComponent<SGAchievementsPage>(), "_id", "Achievements", "_modeId", (int)CoreMode.Home, "_claimButton", claimAll, "_claimButtonCanvas", claimAll.gameObject.AddComponent<CanvasGroup>(),
			"_movingSections", sections.GetComponent<RectTransform>(), "_completedSection", completed.GetComponent<RectTransform>(), "_inProgressContainer", Child("InProgress", sections).transform,
			"_completedContainer", Child("Completed", completed).transform, "_inProgressButton", Tab("InProgressTab", achievements), "_completedButton", Tab("CompletedTab", achievements),
			"_totalAchievementText", Add<Text>("AchievementCount", achievements), "_achievementItemPrefab", row.GetComponent<AchievementItem>());
	}

	static Button Tab(string name, GameObject parent)
	{
		Button tab = Add<Button>(name, parent);
		// Each tab button gets a LayoutElement.
		tab.gameObject.AddComponent<LayoutElement>();
		return tab;
	}

	#endregion

	#region XP

	// The XP bar (a click shows the level recap) and the XP icons that fly to it.
	static void BuildXp()
	{
		// Transform.Find gives null when no XpView child exists, and the following .gameObject
		// then throws.
		GameObject xpView = _views.transform.Find("XpView").gameObject;
		GameObject bar = UIChild("XpBar", xpView);
		RectTransform icon = Prefab("XpIcon").AddComponent<RectTransform>();
		// The inner Set returns the PlayerXPBar, so the bar becomes the view's _xpBar value. The
		// bar's RectTransform is also where the flying XP icons end.
		Set(xpView.GetComponent<SGXpView>(), "_xpBar", Set(bar.AddComponent<PlayerXPBar>(), "_levelText", Add<Text>("PlayerLevel", bar), "_xpText", Add<Text>("PlayerXp", bar)),
			"_button", bar.AddComponent<Button>(), "_xpAnimation", Set(Add<UISpawnAndMoveAnimation>("XpAnimation", xpView), "_prefab", icon, "_destination", bar.GetComponent<RectTransform>()));

		// The coin counter and the XP bar are the spots the coins and the XP fly to (the other parts add their buttons' spots).
		SGCurrencyView currency = _views.GetComponentInChildren<SGCurrencyView>(true);
		GameObject counter = UIChild("CurrencySpot", currency.gameObject);
		// The coin spot and the XP bar sit mirrored at x = −400 and x = 400, both at y = 850.
		counter.transform.localPosition = new Vector3(-400f, 850f, 0f);
		bar.transform.localPosition = new Vector3(400f, 850f, 0f);
		UIAnimationsManager animations = Manager<UIAnimationsManager>();
		// Reads the spots already present, or an empty array when the field is null, so the Concat
		// below keeps them. Running this twice would add the Currency and Xp spots twice.
		UIAnimationsManager.AnimationSpot[] spots = (UIAnimationsManager.AnimationSpot[])FindField(typeof(UIAnimationsManager), "_spots").GetValue(animations) ?? new UIAnimationsManager.AnimationSpot[0];
		Set(animations, "_spots", spots.Concat(new[] { new UIAnimationsManager.AnimationSpot { spot = AnimationSpotsEnum.Currency, transform = counter.GetComponent<RectTransform>() },
			new UIAnimationsManager.AnimationSpot { spot = AnimationSpotsEnum.Xp, transform = bar.GetComponent<RectTransform>() } }).ToArray(), "_canvas", _views.GetComponent<RectTransform>());
		// The coins that the claims send to the coin counter fly there at the speed of the game's scene (canvas units a second).
		Set(currency, "_coinMoveSpeed", 2000f);
	}

	#endregion
}
