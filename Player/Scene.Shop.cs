// The scene's shop: the store's guns (each kind of gun, by rarity) and its page, the coin shop, the premium gun, the VIP
// offer, the billing stand-in's products, the ads settings and the popups of purchases and unlocks.
using System.Collections.Generic;
using System.Reflection;
using Sdkbox;
using SpinnyGun;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
	static partial void BuildShop()
	{
		KnifeGunData knife = GunPrefab<KnifeGunData>("KnifeGun", BulletPrefab("KnifeBullet"), 4);
		MiniGunData minigun = Automatic(GunPrefab<MiniGunData>("MiniGun", BulletPrefab("MiniGunBullet"), 30), 600);
		TromblonGunData tromblon = Set(GunPrefab<TromblonGunData>("TromblonGun", BulletPrefab("Pellet"), 3), "_pellets", 5, "_spreadAngle", 30f);
		BowGunData bow = GunPrefab<BowGunData>("BowGun", BulletPrefab("Arrow"), 4);
		Gun("Knife", SkinRarity.Common, knife, LocalizationKey.GUN_NAME_KNIFE, 1.5f);
		Gun("Minigun", SkinRarity.Rare, minigun, LocalizationKey.GUN_NAME_MINIGUN, 0.5f);
		Gun("Tromblon", SkinRarity.Rare, tromblon, LocalizationKey.GUN_NAME_SHOTGUN, 2f);
		Gun("Bow", SkinRarity.Legendary, bow, LocalizationKey.GUN_NAME_BOW, 3f);
		// The premium gun (listed in its rarity row, with its offer's own tile) and the VIP's guns.
		SGSkinData golden = Gun("Golden", SkinRarity.Legendary, Automatic(GunPrefab<MiniGunData>("GoldenGun", BulletPrefab("GoldenBullet"), 40), 900), LocalizationKey.GUN_NAME_GOLDEN, 3f);
		SGSkinData vip = Gun("VipRevolver", SkinRarity.Legendary, GunPrefab<GunData>("VipRevolverGun", BulletPrefab("VipRevolverBullet"), 6), LocalizationKey.GUN_NAME_REVOLVER, 2.5f);
		SGSkinData vip2 = Gun("VipShotgun", SkinRarity.Legendary, Set(GunPrefab<TromblonGunData>("VipShotgunGun", BulletPrefab("VipPellet"), 4), "_pellets", 7, "_spreadAngle", 40f), LocalizationKey.GUN_NAME_SHOTGUN, 3f);
		Set(Manager<RarityManager>(), "_rarityColors", new[] { Rarity(SkinRarity.Default, Color.white), Rarity(SkinRarity.Common, Color.gray), Rarity(SkinRarity.Rare, Color.blue), Rarity(SkinRarity.Epic, Color.magenta), Rarity(SkinRarity.Legendary, Color.yellow), Rarity(SkinRarity.Secret, Color.red) });

		// The billing stand-in's products; a shop item's id is its product's name.
		Set(Manager<IapManager>().GetComponent<IAP>(), "_products", new[] { Product("CoinBagSmall", true, "$0.99", 0), Product("CoinBagBig", true, "$4.99", 0), Product("NoAds", false, "$2.99", 0), Product("Vip", false, "$4.99", 7), Product("PremiumGolden", false, "$1.99", 0) });
		SGVipItem vipItem = Set(Item<SGVipItem>("Vip"), "_skin", vip, "_additionnalSkins", new List<SkinData> { vip2 });
		SGPremiumGunItem premium = Set(Item<SGPremiumGunItem>("PremiumGolden"), "_skin", golden, "_videoAmount", 3);
		Set(Manager<ShopManager>(), "_items", new ShopItem[] { Set(Item<CurrencyItem>("CoinBagSmall"), "_amount", 100), Set(Item<CurrencyItem>("CoinBagBig"), "_amount", 600), Item<ShopItem>("NoAds"), vipItem, premium });
		Set(Manager<AdsManager>(), "_rewardedVideoCurrency", 50, "_interstitialInterval", 20f, "_noAdsProductId", "NoAds", "_videoErrorTextId", LocalizationKey.IAP_ERROR, "_videoErrorButtonTextId", LocalizationKey.OK);
		Set(_popups.GetComponentInChildren<IapPopup>(true), "_loadingTextId", LocalizationKey.IAP_LOADING, "_errorTextId", LocalizationKey.IAP_ERROR, "_restoreTextId", LocalizationKey.IAP_RESTORE_FAILED,
			"_purchaseTextId", LocalizationKey.IAP_PURCHASE_SUCCESS, "_buttonTextId", LocalizationKey.OK, "_restoreFailedId", LocalizationKey.IAP_ERROR);
		Set(_popups.GetComponentInChildren<CurrencyPopup>(true), "_rewardTextId", LocalizationKey.REWARD_COINS, "_buttonTextId", LocalizationKey.COLLECT);

		BuildStore();
		BuildShopPopups();

		// The coin counter's button opens the coin shop; the game over offers coins, No-Ads and the VIP.
		GameObject currency = _views.transform.Find("CurrencyView").gameObject;
		Button coinButton = Add<Button>("CoinButton", currency);
		Set(currency.GetComponent<SGCurrencyView>(), "_coinButton", coinButton);
		// The home's shop and gun buttons are the coin counter's button and the home page's Store button.
		Set(_views.GetComponentInChildren<SGHomeView>(true), "shopBtn", coinButton, "switchGunBtn", _pages.transform.Find("HomePage/Store").GetComponent<Button>());
		SGGameOverView gameOver = _views.GetComponentInChildren<SGGameOverView>(true);
		gameOver.premiumBtn = Button("Premium", gameOver.gameObject, gameOver.OnPremiumButtonClicked).gameObject;
		gameOver.getCoinsBtn = Button("GetCoins", gameOver.gameObject, PopupView.ShowPopup<SGShopPopup>).gameObject;
		gameOver.removeAdsBtn = Button("RemoveAds", gameOver.gameObject, () => ShopManager.instance.GetItem("NoAds").Buy(null, true)).gameObject;
	}

	// A minigun: its rounds per minute and its two barrels.
	static MiniGunData Automatic(MiniGunData gun, int rpm)
	{
		Transform barrel = Child("Muzzle2", gun.gameObject).transform;
		barrel.localPosition = new Vector3(0.5f, 0.1f, 0f);
		return Set(gun, "_rpm", rpm, "_firingMuzzles", new[] { gun.muzzle, barrel });
	}

	static RarityManager.RarityColor Rarity(SkinRarity rarity, Color color)
	{
		return new RarityManager.RarityColor { rarity = rarity, color = color };
	}

	static IAP.ProductDescription Product(string name, bool consumable, string price, int subscriptionDays)
	{
		return new IAP.ProductDescription { name = name, id = "com.spinnygun." + name.ToLowerInvariant(), consumable = consumable, price = price, priceValue = float.Parse(price.Substring(1), System.Globalization.CultureInfo.InvariantCulture), currencyCode = "USD", subscriptionDays = subscriptionDays };
	}

	static T Item<T>(string id) where T : ShopItem
	{
		return Set(Asset<T>(id), "_id", id, "_sprite", new Sprite());
	}

	// The store: the "SGInventoryPage" page of the home (Shop mode), entered by the home page's Store button; its view
	// lists the guns by rarity, and the premium gun's tile opens its test popup.
	static void BuildStore()
	{
		Set(Add<PageAccessorButton>("Store", _pages.transform.Find("HomePage").gameObject), "_pageId", "SGInventoryPage");
		GameObject page = Child("SGInventoryPage", _pages);
		Set(page.AddComponent<Page>(), "_id", "SGInventoryPage", "_modeId", (int)CoreMode.Shop);
		Set(Add<PageAccessorButton>("Home", page), "_pageId", "Home");

		GameObject tile = Prefab("SkinItem");
		Tile(tile.AddComponent<SkinItemView>());
		tile.AddComponent<TileName>();

		SGStoreView store = View<SGStoreView>("StoreView");
		List<SGStoreView.SkinContainer> containers = new List<SGStoreView.SkinContainer>();
		foreach (SkinRarity rarity in new[] { SkinRarity.Common, SkinRarity.Rare, SkinRarity.Epic, SkinRarity.Legendary, SkinRarity.Secret })
		{
			containers.Add(new SGStoreView.SkinContainer { poolName = "Store", rarity = rarity, parent = Row(store.gameObject, rarity.ToString()) });
		}
		Transform premiumRow = Row(store.gameObject, "Premium");
		Set(store, "_category", "Gun", "_skinItemPrefab", tile.GetComponent<SkinItemView>(), "_itemSelection", UIChild("Selection", store.gameObject).GetComponent<RectTransform>(), "_containers", containers.ToArray());
		SGPremiumItemView premiumTile = Tile(Add<SGPremiumItemView>("PremiumGolden", premiumRow.gameObject));
		Set(premiumTile, "_shopItemId", "PremiumGolden");
		LocLabel("Premium", premiumTile.gameObject, LocalizationKey.GUN_NAME_GOLDEN);

		// The demo gun of the premium popup.
		GameObject gunUI = Child("GunUI", _roots.Find(r => r.name == "World"));
		gunUI.AddComponent<Rigidbody2D>().gravityScale = 0f;
		gunUI.AddComponent<GunUI>();
	}

	static Transform Row(GameObject store, string title)
	{
		GameObject row = UIChild(title, store);
		Add<Text>("Title", row).text = title;
		return row.transform;
	}

	// A skin tile: its name, its preview and its lock.
	static T Tile<T>(T tile) where T : SkinItemView
	{
		Add<Text>("Gun", tile.gameObject);
		LocLabel("Lock", tile.gameObject, LocalizationKey.GUN_LOCKED);
		return Set(tile, "_preview", Add<SpriteRenderer>("Preview", tile.gameObject), "_lock", tile.transform.Find("Lock").gameObject);
	}

	static void BuildShopPopups()
	{
		SGSubscriptionReward reward = Set(Asset<SGSubscriptionReward>("VipReward"), "_amount", 100);

		// The coin shop: free coins, two coin bags and No-Ads.
		SGShopPopup shop = Popup<SGShopPopup>("ShopPopup");
		GameObject shopItem = Prefab("ShopItem");
		SGShopItemView itemView = shopItem.AddComponent<SGShopItemView>();
		shopItem.AddComponent<Button>().onClick.AddPersistentListener(itemView.OnClick);
		shopItem.AddComponent<TileName>();
		Set(itemView, "thisItemPriceText", Add<Text>("Price", shopItem), "thisItemContent", Add<Text>("Coins", shopItem), "_freeLocalizationKey", LocalizationKey.SHOP_FREE);
		GameObject items = UIChild("Items", shop.gameObject);
		items.AddComponent<ShopItemsContainer>().containerItems = items.transform;
		Set(shop, "_items", new[] { ShopEntry(ShopItemType.RewardedVideo, null), ShopEntry(ShopItemType.CoinBag, "CoinBagSmall"), ShopEntry(ShopItemType.CoinBag, "CoinBagBig"), ShopEntry(ShopItemType.NoAds, "NoAds") },
			"prefabIAPItem", shopItem, "_shopSpecificGameObject", items, "_closebuttonLocalizationKey", LocalizationKey.CLOSE_POPUP, "_coinPopupTitleLocalizationKey", LocalizationKey.SHOP_COINS_TITLE);

		// The VIP offer.
		SGPremiumPopup vip = Popup<SGPremiumPopup>("PremiumPopup");
		GameObject subscription = UIChild("Subscription", vip.gameObject);
		Button subscribe = Add<Button>("Subscribe", subscription);
		Set(vip, "_shopItemId", "Vip", "subscriptionGameObject", subscription, "_buttonSubscription", subscribe, "_closeButtonLocalizationKey", LocalizationKey.CLOSE_POPUP, "_subscriptionReward", reward,
			"_mainButtonTextContainer", Set(Add<LocalizedText>("SubscribeText", subscribe.gameObject), "_localizationId", LocalizationKey.PREMIUM_SUBSCRIBE_BUTTON),
			"_privacyTermTextContainer", Set(Add<LocalizedText>("Terms", subscription), "_localizationId", LocalizationKey.PREMIUM_TERMS), "__fourthBulletPointTextContainer", Add<Text>("DailyCoins", subscription));

		// The premium gun's test popup: its fire button takes the host's presses (tap, hold, release).
		SGPremiumSkinTestPopup test = Popup<SGPremiumSkinTestPopup>("PremiumSkinTestPopup");
		Button fire = UIChild("Fire", test.gameObject).AddComponent<Button>();
		fire.gameObject.AddComponent<PressRelay>();
		Button video = Add<Button>("WatchVideo", test.gameObject);
		Button buy = Add<Button>("Buy", test.gameObject);
		Set(test, "_fireButton", fire, "_advertisementButton", video, "_advertisementButtonText", Add<Text>("VideoText", video.gameObject), "_advertisementButtonTextId", LocalizationKey.PREMIUM_GUN_VIDEO_BUTTON,
			"_buyButton", buy, "_buyButtonText", Add<Text>("Price", buy.gameObject), "_closeButtonTextId", LocalizationKey.CLOSE_POPUP, "_titleTextId", LocalizationKey.PREMIUM_GUN_TITLE);

		SGSkinPopup skin = Popup<SGSkinPopup>("SkinPopup");
		SGSkinShareButton share = Add<SGSkinShareButton>("Share", skin.gameObject);
		Set(share, "_shareLocalizationKey", LocalizationKey.SHARE_SKIN_TEXT);
		Set(skin, "_sgSkinShareButton", share, "_shareButton", share.gameObject);

		Set(Popup<SGSubscriptionGiftPopup>("SubscriptionGiftPopup"), "_titleTextId", LocalizationKey.SUBSCRIPTION_GIFT_TITLE, "_subscriptionReward", reward, "_rewardTextId", LocalizationKey.REWARD_COINS, "_buttonTextId", LocalizationKey.COLLECT);
	}

	static ShopItemData ShopEntry(ShopItemType type, string id)
	{
		return new ShopItemData { type = type, shopItemId = id, spriteOverride = new Sprite() };
	}

	// The restore button of the settings: its inspector listener restores the purchases.
	static Button RestorePurchasesButton(GameObject parent)
	{
		return Button("RestorePurchases", parent, () => IapManager.instance.RestorePurchases(null));
	}
}

// The host's part: names an instantiated store or coin-shop tile after what it shows (its skin, or its shop item), so
// that "click NAME" finds it, and labels a skin tile with its row (rarity) and its skin's id.
public class TileName : MonoBehaviour
{
	void Start()
	{
		SkinItemView skin = GetComponent<SkinItemView>();
		if (skin != null)
		{
			name = skin.data.id;
			Text label = transform.Find("Gun").GetComponent<Text>();
			label.text = skin.data.id;
			label.name = transform.parent.name;
			return;
		}
		ShopItemData data = (ShopItemData)typeof(SGShopItemView).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GetComponent<SGShopItemView>());
		name = data.type == ShopItemType.RewardedVideo ? "FreeCoins" : data.shopItemId;
	}
}

// The host's part: a touch on a hold-to-fire button. While the button shows, the fire input (tap, hold, release) presses
// and releases it, as a finger on the screen would.
public class PressRelay : MonoBehaviour
{
	void Update()
	{
		EventTrigger trigger = GetComponent<EventTrigger>();
		if (trigger == null)
		{
			return;
		}
		if (Input.GetButtonDown("Fire1"))
		{
			trigger.OnPointerDown(new PointerEventData(EventSystem.current));
		}
		if (Input.GetButtonUp("Fire1"))
		{
			trigger.OnPointerUp(new PointerEventData(EventSystem.current));
		}
	}
}
