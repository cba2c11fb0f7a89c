// The scene's core: the managers, the cameras, the gun, the track and its stages, the views of a run and the
// popups that every part uses. The other Scene.*.cs files add their objects to the containers kept here.
using System.Collections.Generic;
using SpinnyGun;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
	// The containers the other parts add to.
	static GameObject _managers;
	/// <summary>
	/// The ViewManager object under Canvas, set in BuildCoreViews. View&lt;T&gt; and Child calls
	/// put their views under it, so nothing may call View&lt;T&gt; before BuildCoreViews has set
	/// it.
	/// </summary>
	static GameObject _views;
	/// <summary>
	/// The PopupView's own object. Popup&lt;T&gt; reads the PopupView from it to wire every popup's
	/// buttons, so popups can only be built once BuildCoreViews has run.
	/// </summary>
	static GameObject _popups;
	static GameObject _pages;
	/// <summary>
	/// The gameplay mode asset. BuildGameplay creates it and fills its pools, and BuildCore puts it
	/// first in the mode list handed to MainProcess.
	/// </summary>
	static SpinnyGunMode _gameMode;
	// The guns of the store; the first is the default one.
	static readonly List<SkinData> _guns = new List<SkinData>();

	static T Manager<T>() where T : Component
	{
		// Searches every child of the Managers root, inactive ones included because of the true
		// argument, and returns the first component of type T. It needs _managers, so it only
		// works once BuildCore has created the root and its managers.
		return _managers.GetComponentInChildren<T>(true);
	}

	// Once every part has added its guns, the skin manager gets its Gun category.
	static void FinishCore()
	{
		// ToArray copies the list as it stands now, so a gun added after FinishCore is not in the
		// Store pool.
		SkinManager.SkinPool store = new SkinManager.SkinPool { name = "Store", skins = _guns.ToArray() };
		// _guns[0] is the Pistol, because BuildGameplay clears the list and adds it first. The
		// other parts' guns are appended after it.
		Set(Manager<SkinManager>(), "_categories", new[] { new SkinManager.SkinCategory { name = "Gun", defaultSkin = _guns[0], pools = new[] { store } } });
	}

	static void BuildCore()
	{
		_managers = Root("Managers");
		Child("EventSystem", _managers).AddComponent<EventSystem>();
		// Each manager gets its own child named after its type. Manager<T> later finds them by
		// type, not by name.
		foreach (System.Type manager in new[] { typeof(LocalizationManager), typeof(TORDATRA.TelbetorStarterKit.Tracking.TrackingManager), typeof(StatsManager), typeof(SoundManager), typeof(GameOverManager), typeof(FeverManager), typeof(IapManager), typeof(AdsManager), typeof(TelbetorSdkManager), typeof(SkinManager), typeof(RarityManager), typeof(ShopManager), typeof(ProgressionManager), typeof(BossManager), typeof(ViralityManager), typeof(UIAnimationsManager), typeof(LevelBadgeManager), typeof(GameAnalyticsManager) })
		{
			Child(manager.Name, _managers).AddComponent(manager);
		}

		// The order matters. BuildGameplay sets _gameMode, which is read below. BuildCoreViews
		// needs the GameOverManager made above, and it sets _popups, which BuildCorePopups needs.
		BuildGameplay();
		BuildCoreViews();
		BuildCorePopups();

		MainProcess process = Add<MainProcess>("MainProcess", _managers);
		List<Mode> modes = new List<Mode> { _gameMode };
		// Each core mode is an asset named after its enum member, and its _id is the member's int
		// value. For example, CoreMode.Shop gives the asset "Shop" with _id (int)CoreMode.Shop.
		foreach (CoreMode id in new[] { CoreMode.Home, CoreMode.Shop, CoreMode.GameOver, CoreMode.Initialisation, CoreMode.PauseSettings, CoreMode.BossSelect })
		{
			modes.Add(Set(Asset<Mode>(id.ToString()), "_id", (int)id));
		}
		// The gameplay mode comes first, followed by the six core modes in the order listed.
		Set(process, "_modes", modes.ToArray());
	}

	#region Gameplay

	static void BuildGameplay()
	{
		GameObject world = Root("World");
		GameObject cameras = Child("Cameras", world);
		Camera mainCamera = Add<Camera>("MainCamera", cameras);
		// The MainCamera tag makes Camera.main return this camera.
		mainCamera.tag = "MainCamera";
		mainCamera.gameObject.AddComponent<Shaker>();
		Add<Camera>("GunCamera", cameras);
		Add<Camera>("BackgroundCamera", cameras);
		Add<Animator>("GodRays", cameras);
		// The boss displayer sits under its own BossMainItem child, with an Image on the same
		// object as the displayer.
		Add<SGSimpleBossDisplayer>("BossDisplayer", Child("BossMainItem", cameras)).gameObject.AddComponent<Image>();

		GameObject player = Child("Gun", world);
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		Rigidbody2D body = player.AddComponent<Rigidbody2D>();
		// Gravity is zero, so the gun's body never falls.
		body.gravityScale = 0f;
		body.inertia = 4f;
		player.AddComponent<Gun>();

		GameObject track = Child("Track", world);
		track.layer = LayerMask.NameToLayer("Track");
		CircleCollider2D ring = track.AddComponent<CircleCollider2D>();
		ring.isTrigger = true;
		// The ring is a trigger circle of radius 2.6 in the track's local units.
		ring.radius = 2.6f;
		Add<SpriteRenderer>("Ring", track).sprite = new Sprite();
		// Find("Ring") works only because the Ring child was added on the line above. Called
		// earlier, it would pass null.
		Set(track.AddComponent<Track>(), "_track", track.transform.Find("Ring"));

		Child("StageStaging", world).AddComponent<StageStaging>();

		// Clearing the list first means a second build adds no duplicates, and the Pistol stays at
		// index 0 as the default skin.
		_guns.Clear();
		// The Pistol's prefab holds 5 bullets, and its power of 1 is stored as the skin's fire
		// rate.
		Gun("Pistol", SkinRarity.Common, GunPrefab<GunData>("PistolGun", BulletPrefab("Bullet"), 5), LocalizationKey.GUN_NAME_PISTOL, 1f);

		_gameMode = Asset<SpinnyGunMode>("SpinnyGunMode");
		Set(_gameMode, "_id", (int)CoreMode.Gameplay);
		Target ball = TargetPrefab("Ball", Target.TargetType.BASEBALL, false);
		Target bigBall = TargetPrefab("BigBall", Target.TargetType.BASKETBALL, false);
		// The ally is left out of availableTargets, so it only shows up through the slots of
		// Stage2 and Stage3.
		Target ally = TargetPrefab("Ally", Target.TargetType.BOWLING, true);
		_gameMode.availableTargets = new List<Target> { ball, bigBall };
		// Slots are dealt round the sides by index. Stage2 puts ball bottom, bigBall right, ally
		// top and leaves left empty. Stage3 puts bigBall bottom, ball right, ball top, ally left.
		Stage first = StageOf("Stage1", 1f, Slot(ball), Slot(ball));
		Stage second = StageOf("Stage2", 1.2f, Slot(ball), Slot(bigBall), Slot(ally));
		Stage third = StageOf("Stage3", 1.4f, Slot(bigBall), Slot(ball), Slot(ball), Slot(ally));
		// The first games draw only from Stage1. After that, stages come from one pool of Stage2
		// and Stage3. The boss, secret-boss and post-tutorial pools are all empty.
		Set(_gameMode, "_saveMeMinLevels", 2,
			"_firstGamesLevelsPools", new List<StagePool> { Pool(0, first) },
			"_firstGamesPostTutoLevelsPools", new List<StagePool>(),
			"_stagePools", new[] { Pool(0, second, third) },
			"_firstGamesBossPools", new List<StagePool>(),
			"_bossPools", new StagePool[0],
			"_superSecretBossPools", new BossSecretStage[0],
			"_fortuneWheel", Asset<MultipliedCurrencyWheel>("BossWheel"));
	}

	// A target prefab: a trigger collider on the Target layer and a sprite.
	static Target TargetPrefab(string name, Target.TargetType type, bool isAlly)
	{
		GameObject prefab = Prefab(name);
		prefab.layer = LayerMask.NameToLayer("Target");
		prefab.AddComponent<CircleCollider2D>().radius = 0.35f;
		// GetComponent returns the collider added just above, since it is the prefab's only one.
		prefab.GetComponent<CircleCollider2D>().isTrigger = true;
		Target target = prefab.AddComponent<Target>();
		Set(target, "_targetType", type, "_targetSize", Target.TargetSize.MIDDLE, "_isAlly", isAlly,
			"_target", Add<SpriteRenderer>("Sprite", prefab));
		return target;
	}

	static SpawnableTarget Slot(Target target)
	{
		// Every target spawns at the middle size, somewhere in the 0.2 to 0.8 range. The type is
		// read back from the target's own settings.
		return new SpawnableTarget { typeTarget = target.GetTypeThisTarget(), sizeTarget = Target.TargetSize.MIDDLE, oldPrefab = target, minSpawn = 0.2f, maxSpawn = 0.8f };
	}

	// The slots go round the quadrants: bottom, right, top, left.
	static Stage StageOf(string name, float speed, params SpawnableTarget[] slots)
	{
		Stage stage = Asset<Stage>(name);
		List<SpawnableTarget>[] sides = { new List<SpawnableTarget>(), new List<SpawnableTarget>(), new List<SpawnableTarget>(), new List<SpawnableTarget>() };
		for (int i = 0; i < slots.Length; i++)
		{
			// With more than four slots, the deal wraps round: a fifth and sixth slot (i = 4 and
			// 5) go to bottom and right again.
			sides[i % 4].Add(slots[i]);
		}
		stage.bottomTargets = sides[0].ToArray();
		stage.rightTargets = sides[1].ToArray();
		stage.topTargets = sides[2].ToArray();
		stage.leftTargets = sides[3].ToArray();
		stage.speed = speed;
		return stage;
	}

	static StagePool Pool(uint bossDifficulty, params Stage[] stages)
	{
		List<float> proba = new List<float>();
		foreach (Stage stage in stages)
		{
			// Every stage gets an equal weight of 1, so Pool(0, second, third) gives proba [1, 1].
			proba.Add(1f);
		}
		return new StagePool { bossDifficulty = bossDifficulty, proba = proba, stages = stages };
	}

	// A gun of the store: its skin, with its name and its power.
	static SGSkinData Gun(string id, SkinRarity rarity, GunData gun, LocalizationKey name, float power)
	{
		SGSkinData skin = Asset<SGSkinData>(id);
		skin.gunData = gun;
		skin.Rarity = rarity;
		skin.sprite = new Sprite();
		skin.displayNameKey = name;
		// The power is stored as the skin's fire rate.
		skin.fireRate = power;
		Set(skin, "_id", id);
		// Guns enter the store in the order Gun is called.
		_guns.Add(skin);
		return skin;
	}

	// A bullet prefab: a body that flies, a trigger collider.
	static Bullet BulletPrefab(string name)
	{
		GameObject prefab = Prefab(name);
		Rigidbody2D body = prefab.AddComponent<Rigidbody2D>();
		body.gravityScale = 0f;
		prefab.AddComponent<CircleCollider2D>().radius = 0.1f;
		prefab.GetComponent<CircleCollider2D>().isTrigger = true;
		return Set(prefab.AddComponent<Bullet>(), "_rigidBody", body);
	}

	// A gun prefab: its muzzle, its bullet and its fever particles.
	static T GunPrefab<T>(string name, Bullet bullet, int capacity) where T : GunData
	{
		GameObject prefab = Prefab(name);
		T gun = prefab.AddComponent<T>();
		Add<SpriteRenderer>("Sprite", prefab).sprite = new Sprite();
		Transform muzzle = Child("Muzzle", prefab).transform;
		// The muzzle sits half a unit along the gun's local x axis.
		muzzle.localPosition = new Vector3(0.5f, 0f, 0f);
		Set(gun, "_muzzle", muzzle, "_bullet", bullet, "_capacity", capacity,
			"_feverMuzzleParticles", Add<ParticleSystem>("FeverParticles", prefab).gameObject);
		return gun;
	}

	#endregion

	#region Views

	static T View<T>(string name) where T : View
	{
		GameObject view = Child(name, _views);
		view.AddComponent<Canvas>();
		// The object is deactivated before T is added. Unity delays a component's Awake until its
		// object becomes active, so a view's Awake only runs once it is shown.
		view.SetActive(false);
		return view.AddComponent<T>();
	}

	static void BuildCoreViews()
	{
		GameObject canvas = Root("Canvas");
		_views = Child("ViewManager", canvas);
		Add<Canvas>("GdprInputBlocker", canvas).gameObject.AddComponent<GdprPopupInputBlocker>();
		_views.AddComponent<RectTransform>();
		_views.AddComponent<ViewManager>();

		SGHomeView home = View<SGHomeView>("HomeView");
		home.gameObject.SetActive(true);
		// The Home view starts active. Its Play button reads MainProcess.instance only when
		// clicked, after MainProcess exists.
		Button(home.gameObject, "Play", () => MainProcess.instance.SetMode((int)CoreMode.Gameplay));
		_pages = View<PageView>("PageView").gameObject;
		_pages.SetActive(true);
		Set(Add<FooterButtonManager>("Footer", _views), "_pageView", _pages.GetComponent<PageView>(), "_buttons", new Button[0]);
		// This page links the page id "Home" to the Home mode.
		Set(Add<Page>("HomePage", _pages), "_id", "Home", "_modeId", (int)CoreMode.Home);

		SGInGameView inGame = View<SGInGameView>("InGameView");
		Text scoreAdd = Add<Text>("ScoreAdd", inGame.gameObject);
		scoreAdd.gameObject.AddComponent<CanvasGroup>();
		UIChild("Coin", scoreAdd.gameObject);
		scoreAdd.gameObject.SetActive(false);
		inGame.scoreAdd = scoreAdd;
		inGame.stageParent = Add<Animator>("StageParent", inGame.gameObject).gameObject;
		// The ammo icons show loaded until their animator is told otherwise.
		inGame.ammoPrefab = Prefab("Ammo").AddComponent<Animator>();
		// The ammo template starts in its loaded state. The six icons below are set the same way.
		inGame.ammoPrefab.SetBool("HasAmmo", true);
		inGame.ammoContainer = UIChild("Ammos", inGame.gameObject).transform;
		for (int i = 0; i < 6; i++)
		{
			Add<Animator>("Ammo", inGame.ammoContainer.gameObject).SetBool("HasAmmo", true);
		}
		inGame.messages = new[] { LocalizationKey.MESSAGE_NICE, LocalizationKey.MESSAGE_GREAT, LocalizationKey.MESSAGE_AWESOME, LocalizationKey.MESSAGE_PERFECT };
		Set(inGame, "_shotstreakLocalizationKey", LocalizationKey.SHOTSTREAK_X, "_stageXLocalizationKey", LocalizationKey.STAGE_X);
		GameObject life = Child("MissLife", Child("Lifes", inGame.gameObject));
		// The Destroy clip calls OnDestroyEnd at 0.3 into its run.
		life.AddComponent<Animator>().AddAnimationEvent("Destroy", 0.3f, "OnDestroyEnd");
		life.AddComponent<LifeAnimatorHandler>();
		Set(inGame, "_templateMissLife", life);

		// SaveMe lives under the GameOverManager's own object, which the manager loop in BuildCore
		// has already made.
		GameObject saveMe = Child("SaveMe", Manager<GameOverManager>().gameObject);
		Set(Manager<GameOverManager>(), "_saveMeRoot", saveMe, "_continueButton", Add<Button>("Continue", saveMe), "_countdownText", Add<Text>("Countdown", saveMe));
		SGGameOverView gameOver = View<SGGameOverView>("GameOverView");
		// The Replay button sits four levels deep: Buttons, then Panel, then Row, then Group.
		GameObject replayRow = UIChild("Group", UIChild("Row", UIChild("Panel", UIChild("Buttons", gameOver.gameObject))));
		Set(gameOver, "replayBtn", Add<Button>("Replay", replayRow), "_stageXLocalizationKey", LocalizationKey.STAGE_X, "_outOfAmmoLocalizationKey", LocalizationKey.GAMEOVER_OUT_OF_AMMO,
			"_wrongTargetLocalizationKey", LocalizationKey.GAMEOVER_WRONG_TARGET, "_missLocalizationKey", LocalizationKey.GAMEOVER_MISS);
		// Score, currency and XP views start active. The background and coins views stay hidden.
		View<ScoreView>("ScoreView").gameObject.SetActive(true);
		View<SGCurrencyView>("CurrencyView").gameObject.SetActive(true);
		View<SGXpView>("XpView").gameObject.SetActive(true);
		View<BackgroundView>("BackgroundView");
		View<CurrencyView>("CoinsView");
		SGBossView bossView = View<SGBossView>("BossView");
		Set(bossView, "_xpBar", Add<PlayerXPBar>("XpBar", bossView.gameObject), "_xpAnimation", Add<UISpawnAndMoveAnimation>("XpAnimation", bossView.gameObject));

		_popups = View<PopupView>("PopupView").gameObject;
	}

	static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
	{
		// Same as the name-first overload, with the parent given first.
		return Button(name, parent, onClick);
	}

	// A popup whose main and additional buttons call the popup view, as the inspector wires them.
	static T Popup<T>(string name) where T : Popup
	{
		T popup = Add<T>(name, _popups);
		PopupView popupView = _popups.GetComponent<PopupView>();
		// Each popup gets children named "Main" and "Additional". Other parts find the "Main"
		// child by that name to add its caption.
		Set(popup, "_mainButton", Button(popup.gameObject, "Main", popupView.OnMainButtonPressed), "_additionalButton", Button(popup.gameObject, "Additional", popupView.OnAdditionalButtonPressed));
		return popup;
	}

	static void BuildCorePopups()
	{
		// For the exit popup, the back button acts as its additional button.
		Set(Popup<ExitPopup>("ExitPopup"), "_backButtonMode", PopupBackButtonMode.AdditionalButton);
		Popup<SGPausePopup>("PausePopup");
		Popup<SimplePopup>("SimplePopup");
		Popup<IapPopup>("IapPopup");
		Popup<CurrencyPopup>("CurrencyPopup");
	}

	#endregion
}
