// The scene's bosses: two boss stages and a secret one, their emote, the boss manager's rarity table and guns to
// unlock, the boss fortune wheel and its view, the boss intro/outro view's hearts, and the boss collection page.
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// Reads _gameMode, _views, _pages and _roots, so it must run after the parts of the build that
	/// create them.
	/// </summary>
	static partial void BuildBosses()
	{
		GameObject emote = Prefab("BossEmote");
		emote.AddComponent<Animator>();
		GameObject scalable = Child("Scalable", emote);
		List<BossEmote> emotes = new List<BossEmote>();
		// Adds one emote per BossEmoteState value, each a single sprite named after its state, so
		// every state has an entry in the list.
		foreach (BossEmoteState state in System.Enum.GetValues(typeof(BossEmoteState)))
		{
			emotes.Add(new BossEmote { state = state, emote = new List<Sprite> { WithName(new Sprite(), state.ToString()) } });
		}
		SpriteRenderer emoteSprite = Add<SpriteRenderer>("Emote", scalable);
		emoteSprite.sprite = new Sprite();
		Set(emote.AddComponent<EmoteBoss>(), "_emotesBosses", emotes, "_spriteEmote", emoteSprite, "_bubble", Add<SpriteRenderer>("Bubble", scalable).transform);

		// The arguments are the id, the name key, the HP, the speed and the phases in order: Bob
		// has 3 HP, speed 0.8 and two phases, and the second phase sets shouldTurnAround with a
		// clockwise turn.
		BossStage bob = Boss<BossStage>("Bob", LocalizationKey.BOSS_NAME_1, 3, 0.8f,
			new BossPhase { minDuration = 2f, maxDuration = 3f, speed = 0.8f },
			new BossPhase { minDuration = 1.5f, maxDuration = 2f, speed = -0.6f, shouldTurnAround = true, turnAroundData = new TurnAroundData { turnSpeed = 180f, turnClockwise = true } });
		// The Iron Lady's middle phase sets no durations and teleports with OppositeTp, using
		// timings of 0.2, 0.3 and 0.2.
		BossStage lady = Boss<BossStage>("IronLady", LocalizationKey.BOSS_NAME_2, 4, 1f,
			new BossPhase { minDuration = 2f, maxDuration = 3f, speed = 1f },
			new BossPhase { speed = 0.5f, tp = true, tpDatas = new TpData { tpInTime = 0.2f, tpDuration = 0.3f, tpOutTime = 0.2f, tpType = TpData.TpType.OppositeTp } },
			new BossPhase { minDuration = 1.5f, maxDuration = 2f, speed = -1.2f });
		// The secret boss uses the same builder with BossSecretStage; its condition argument,
		// Hammer, is the id of the Hammer gun made below.
		BossSecretStage shadow = Boss<BossSecretStage>("Shadow", LocalizationKey.BOSS_NAME_SECRET, 4, 1f,
			new BossPhase { minDuration = 2f, maxDuration = 2.5f, speed = 1.1f },
			new BossPhase { speed = 0.6f, tp = true, tpDatas = new TpData { tpInTime = 0.2f, tpDuration = 0.3f, tpOutTime = 0.2f, tpType = TpData.TpType.RandomTp } });
		shadow.thisBossUnlockCondition = UnlockConditionBossSecret.GUN_EQUIPPED;
		shadow.arg = "Hammer";
		Set(shadow, "keyLocaBoss", LocalizationKey.BOSS_SECRET_EQUIP_GUN);

		// The first boss of a run is Bob (common); from the second on, the Iron Lady (rare) may come too.
		Set(_gameMode, "_bossPools", new[] {
				new StagePool { bossDifficulty = 0, proba = new List<float> { 1f, 1f }, stages = new Stage[] { bob } },
				new StagePool { bossDifficulty = 1, proba = new List<float> { 0f, 1f }, stages = new Stage[] { lady } } },
			"_superSecretBossPools", new[] { shadow }, "_emoteBossPrefab", emote.GetComponent<EmoteBoss>());
		// Four coin slices and three multiplier slices make seven rewards, which is the slice
		// count passed to WheelObject for the wheel view below.
		Set(_gameMode.fortuneWheel, "_currencyRewards", WheelRewards(false, 10, 20, 30, 50), "_multiplierRewards", WheelRewards(true, 2, 3, 5));

		// The guns given by the bosses.
		SGSkinData hammer = Gun("Hammer", SkinRarity.Rare, GunPrefab<GunData>("HammerGun", BulletPrefab("HammerBullet"), 6), LocalizationKey.GUN_NAME_HAMMER, 2f);
		// Both guns must exist before the boss manager is set up, because it lists them in
		// _gunsToUnlock with kill counts of 1 and 2.
		SGSkinData cannon = Gun("Cannon", SkinRarity.Epic, GunPrefab<GunData>("CannonGun", BulletPrefab("CannonBullet"), 8), LocalizationKey.GUN_NAME_CANNON, 2.5f);

		// The destroyed template splits into two parts, whose masks sit 0.3 to the left and 0.3 to
		// the right.
		GameObject destroyed = Prefab("BossDestroyed");
		// Each rarity gets a difficulty and an XP reward: Common 0 and 20, Rare 1 and 40,
		// Legendary 100 and 80; the difficulties 0 and 1 match the two pools' bossDifficulty
		// values.
		Set(Manager<BossManager>(),
			"_rarityProperties", new[] { BossRarity(SkinRarity.Common, 0, 20), BossRarity(SkinRarity.Rare, 1, 40), BossRarity(SkinRarity.Legendary, 100, 80) },
			"_gunsToUnlock", new[] { new BossGun { gun = hammer, bossCountToKill = 1 }, new BossGun { gun = cannon, bossCountToKill = 2 } },
			"_templateBossDestroyed", Set(destroyed.AddComponent<BossDestroyed>(), "part1", BossPart("Part1", destroyed, -0.3f), "part2", BossPart("Part2", destroyed, 0.3f)));

		// The intro's hearts (one per HP, darkened by each hit).
		SGBossView bossView = _views.GetComponentInChildren<SGBossView>(true);
		GameObject heart = Child("Heart", Child("Lives", bossView.gameObject));
		heart.AddComponent<RectTransform>();
		heart.AddComponent<Animator>();
		bossView.life = heart.AddComponent<Image>();
		bossView.lifeColor = Color.white;
		// A spent heart is dark grey at full alpha rather than transparent.
		bossView.noLifeColor = new Color(0.2f, 0.2f, 0.2f, 1f);

		SGFortuneWheelView wheelView = View<SGFortuneWheelView>("FortuneWheelView");
		wheelView.fortuneWheelUi = WheelObject(wheelView.gameObject, 7);
		wheelView.spinButton = Add<Button>("WheelSpin", wheelView.gameObject);
		wheelView.videoButton = Add<Button>("WheelVideo", wheelView.gameObject);
		wheelView.claimButton = Add<Button>("WheelClaim", wheelView.gameObject);
		wheelView.claimButtonText = Caption("ClaimText", wheelView.claimButton.gameObject, "");

		// The boss collection: a footer page in the BossSelect mode, its items and the selected boss shown big.
		GameObject item = Prefab("BossItem");
		// The item prefab is its own labels parent, so its texts sit directly under the item.
		SGSimpleBossDisplayer displayer = BossCard(item.AddComponent<SGSimpleBossDisplayer>(), item, "Boss");
		item.AddComponent<Button>().onClick.AddPersistentListener(displayer.OnClick);
		// BossCardName renames each copy to its boss id at Start, and that is the name a click
		// command matches.
		item.AddComponent<BossCardName>();
		GameObject page = Child("BossPage", _pages);
		// The page's id, BossPage, is the same string that the footer button below passes to
		// Focus.
		Set(page.AddComponent<SGBossPage>(), "_id", "BossPage", "_modeId", (int)CoreMode.BossSelect, "_bossItemPrefab", displayer, "_bossItemsContainer", Child("Bosses", page).transform);
		PageView pageView = _pages.GetComponent<PageView>();
		Button(Child("Footer", _pages), "BossesFooter", () => pageView.Focus("BossPage"));
		// The displayer must already exist at this path under the World root, because Find returns
		// null otherwise.
		Transform bossMain = _roots.Find(root => root.name == "World").transform.Find("Cameras/BossMainItem/BossDisplayer");
		GameObject offScreen = Child("Labels", bossMain.gameObject);
		// The selected card's texts go under this inactive child, so they are built but not shown.
		offScreen.SetActive(false);
		BossCard(bossMain.GetComponent<SGSimpleBossDisplayer>(), offScreen, "SelectedBoss");
	}

	/// <summary>
	/// Makes the boss target prefab on the Target layer, with a 0.8 by 0.8 collider and hp hit
	/// points. It then makes a stage asset of type T whose only spawnable target is that prefab, at
	/// the bottom.
	/// </summary>
	static T Boss<T>(string id, LocalizationKey name, int hp, float speed, params BossPhase[] phases) where T : BossStage
	{
		GameObject prefab = Prefab(id + "Target");
		prefab.layer = LayerMask.NameToLayer("Target");
		prefab.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
		prefab.AddComponent<Animator>();
		Target target = prefab.AddComponent<Target>();
		SpriteRenderer sprite = Add<SpriteRenderer>("Sprite", prefab);
		sprite.sprite = WithName(new Sprite(), id);
		Set(target, "_targetType", Target.TargetType.BASKETBALL, "_targetSize", Target.TargetSize.BIG, "_isBoss", true, "_hp", hp, "_target", sprite);
		T stage = Asset<T>(id);
		stage.id = id;
		stage.bossNameKey = name;
		stage.inverseOnHit = true;
		stage.phases = phases;
		stage.speed = speed;
		stage.bottomTargets = new[] { new SpawnableTarget { typeTarget = Target.TargetType.BASKETBALL, sizeTarget = Target.TargetSize.BIG, oldPrefab = target, minSpawn = 0.5f, maxSpawn = 0.5f } };
		stage.rightTargets = stage.topTargets = stage.leftTargets = new SpawnableTarget[0];
		return stage;
	}

	static T WithName<T>(T obj, string name) where T : Object
	{
		obj.name = name;
		return obj;
	}

	// Coin slices (amounts) or multiplier slices (multipliers, the amount copied from the spin before).
	static MultipliableCurrencyWheelReward[] WheelRewards(bool multipliers, params int[] values)
	{
		// Example: WheelRewards(true, 2, 3, 5) gives three rewards with multipliers 2, 3 and 5,
		// and their currencyAmount stays at its default.
		return System.Array.ConvertAll(values, v => multipliers ? new MultipliableCurrencyWheelReward { multiplier = v } : new MultipliableCurrencyWheelReward { currencyAmount = v });
	}

	static BossRarityProperties BossRarity(SkinRarity rarity, int difficulty, int xp)
	{
		return new BossRarityProperties { rarity = rarity, difficultyLevel = difficulty, xpReward = xp };
	}

	static BossDestroyedPart BossPart(string name, GameObject parent, float side)
	{
		GameObject part = Child(name, parent);
		part.AddComponent<Rigidbody2D>();
		// The mask is a child of the part, offset by side along x, and the part itself gets a
		// Rigidbody2D.
		Child("Mask", part).AddComponent<SpriteMask>().transform.localPosition = new Vector3(side, 0f, 0f);
		return Set(part.AddComponent<BossDestroyedPart>(), "_renderer", Add<SpriteRenderer>("Sprite", part));
	}

	static Text Caption(string name, GameObject parent, string text)
	{
		Text label = UIChild(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	// A wheel with a slice text per reward, under the pointer when the wheel is turned by i * 360 / count degrees.
	static FortuneWheelObject WheelObject(GameObject parent, int slices)
	{
		GameObject wheel = Child("Wheel", parent);
		GameObject disc = Child("Disc", wheel);
		Text[] texts = new Text[slices];
		for (int i = 0; i < slices; i++)
		{
			// The texts start empty and are named Slice0 up to Slice6 for seven slices.
			texts[i] = Caption("Slice" + i, disc, "");
		}
		return Set(wheel.AddComponent<FortuneWheelObject>(), "_wheel", disc.transform, "_rewardTexts", texts);
	}

	// A boss card: its sprite (black until beaten), its name (shown once beaten), its "?" mark (until beaten), its
	// hearts, and a secret boss's unlock condition; the texts under labels.
	static SGSimpleBossDisplayer BossCard(SGSimpleBossDisplayer displayer, GameObject labels, string name)
	{
		// The sprites and the hearts container go on the displayer's own object, while the texts
		// and the mark go under labels; the two differ for the world displayer, whose labels are a
		// hidden child.
		GameObject owner = displayer.gameObject;
		GameObject mark = Child("QuestionMark", labels);
		Caption("Mark", mark, "?");
		mark.SetActive(false);
		// The text names carry the name argument, so the item prefab gets BossName and BossUnlock,
		// and each card gets its own heart template prefab.
		return Set(displayer, "_bossName", Caption(name + "Name", labels, ""), "_unlockSecretBossText", Caption(name + "Unlock", labels, ""), "_questionMark", mark,
			"_bossSprite", Add<SpriteRenderer>(name + "Sprite", owner), "_questionMarkSprite", Add<SpriteRenderer>("QuestionMarkSprite", owner),
			"_bossLifeImagesContainer", Child(name + "Lives", owner).transform, "_bossOneLifeImageTemplate", Add<Image>("Heart", Prefab(name + "Heart")));
	}
}

// The host's part: names an instantiated boss card after its boss, so that "click NAME" finds it.
public class BossCardName : MonoBehaviour
{
	void Start()
	{
		// The displayer's boss data must be set before this Start runs, because its stage id is
		// read here.
		name = GetComponent<SGSimpleBossDisplayer>()._thisbossData.stageBoss.id;
	}
}
