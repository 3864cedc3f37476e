/*
 * Builds the menu scenes in code: a boot scene holding only a GameDownloader, a splash that
 * creates the persistent managers, the main screen, and the lobby. The lobby builder wires a
 * LobbyManager to its buttons, top bar, level select, tutorial pages, popups, store window,
 * settings and store locator map, mostly by field assignment and tk2dButton messages. Store pages
 * are laid out two buttons to a page on Swipers whose page count follows the number of buttons.
 * The locator's store list is read from a JSON file found by walking up from the program's folder,
 * and building the lobby fails if no such file exists.
 */
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

// Builders of the menu scenes: the boot scene, SplashScreen, MainScreen and Lobby.
public static class MenuScenes
{
	public static void Register()
	{
		// GameDownloader is the scene Host.Boot loads first.
		Engine.RegisterScene("GameDownloader", () => Build.Comp<GameDownloader>("GameDownloader"));
		Engine.RegisterScene("SplashScreen", Splash);
		Engine.RegisterScene("MainScreen", MainScreen);
		Engine.RegisterScene("Lobby", Lobby);
	}

	static tk2dButton Btn(string name, Transform parent, MonoBehaviour target, string message)
	{
		return Build.Button(name, parent, target.gameObject, message);
	}

	/// <summary>Makes the object itself a button that sends the message to itself.</summary>
	static void Clicks(MonoBehaviour mb, string message = "OnClicked")
	{
		// The button sits on the component's own object and targets it.
		tk2dButton b = Build.Add<tk2dButton>(mb.gameObject);
		b.targetObject = mb.gameObject;
		b.messageName = message;
	}

	static GameObject SpriteObj(string name, Transform parent, string sprite, float x = 0, float y = 0)
	{
		return Build.Sprite(name, parent, sprite, x, y).gameObject;
	}

	static void Splash()
	{
		Build.Cam();
		Build.Sprite("Splash", null, "Splash-Logo");
		GameObject po = Build.Obj("PersistentObjects");
		// Fill gives the SoundManager's empty public fields placeholder objects and clips.
		Build.Fill(Build.Add<SoundManager>(po));
		Build.Add<IAPManager>(po);
		Build.Add<AdManager>(po);
		Build.Add<PersistentObjects>(po);
	}

	static void MainScreen()
	{
		Camera cam = Build.Cam();
		Build.Sprite("Background", null, "MainScreen-BG");
		MainScreenManager m = Build.Comp<MainScreenManager>("MainScreenManager");
		m.cam2D = cam.gameObject;
		// The logo starts at y 6 and the Enter button at x 8, with the target objects marking (0,
		// 1) and (0, -2).
		m.frenzyLogo = SpriteObj("Logo", null, "Logo", 0, 6);
		m.frenzyLogoTarget = Build.Obj("Logo Target", null, 0, 1).transform;
		m.dustSprite = Build.Off(SpriteObj("Dust", null, "Logo-Dust", 0, 0.2f)).GetComponent<tk2dSprite>();
		m.startButton = Btn("Enter", null, m, "EnterButton").transform;
		m.startButton.localPosition = new Vector3(8, -2, 0);
		m.startButtonTarget = Build.Obj("Enter Target", null, 0, -2).transform;
	}

	// Store pages: two buttons a page, each page W wide.
	const float W = 9.6f;
	/// <summary>
	/// Each page holds two buttons, so there are ceil(count / 2) pages and never fewer than one;
	/// Positions are the negated page offsets. For example, count 5 gives 0, -9.6 and -19.2, and
	/// count 0 gives a single page at 0.
	/// </summary>
	static Swiper Pages(string name, Transform parent, int count, bool vertical = false)
	{
		Swiper s = Build.Comp<Swiper>(name, parent);
		s.isVertical = vertical;
		s.Positions = new float[Math.Max(1, (count + 1) / 2)];
		for (int i = 0; i < s.Positions.Length; i++) s.Positions[i] = -i * W;
		return s;
	}
	/// <summary>
	/// Slot i goes on page i / 2, 2.4 left or right of that page's centre: i = 0 is at -2.4 and i =
	/// 3 at 9.6 + 2.4 = 12.
	/// </summary>
	static Transform Slot(string name, Swiper s, int i) { return Build.Obj(name, s.transform, (i / 2) * W + (i % 2 - 0.5f) * W / 2, 0).transform; }

	static tk2dTextMesh Txt(string name, Transform parent, float y = 0, string text = "")
	{
		return Build.Text(name, parent, text, 0, y);
	}

	static T Popup<T>(string name, LobbyManager lm, string text) where T : BasePopup
	{
		T p = Build.Comp<T>(name);
		p.lobbyManager = lm;
		if (text != null) Txt("Message", p.transform, 0.5f, text);
		return p;
	}

	static void Lobby()
	{
		// The game state is read while the scene is built, and its coupon count sets how many
		// coupon buttons exist.
		GameState state = PersistentObjects.gameState;
		Camera cam = Build.Cam();
		Build.Sprite("Background", null, "Lobby-BG");
		LobbyManager lm = Build.Comp<LobbyManager>("LobbyManager");
		// The three strokes belong to Play, Retro and Store, in that order.
		lm.strokes = new tk2dSprite[3];

		// The lobby's own buttons.
		GameObject ui = lm.mainScreenUI = Build.Obj("Main UI");
		tk2dButton play = Btn("Play", ui.transform, lm, "PlayButton");
		Build.Add<ButtonGlow>(play.gameObject);
		lm.strokes[0] = Build.Sprite("Play Stroke", play.transform);
		tk2dButton retro = Btn("Retro", ui.transform, lm, "RetroButton");
		lm.strokes[1] = Build.Sprite("Retro Stroke", retro.transform);
		lm.leaderboardsButton = Btn("Leaderboards", ui.transform, lm, "LeaderboardsButton").gameObject;
		LocationManager loc = Build.Comp<LocationManager>("Locator", ui.transform);
		Btn("Near Me", loc.transform, loc, "SearchNearMe");
		Btn("By ZIP", loc.transform, loc, "SearchByZip");
		Btn("Back", ui.transform, lm, "GoBack");

		// Top bar: store, settings and Facebook buttons, or the counters while the store is open.
		LobbyUIBar bar = lm.lobbyUIBar = Build.Comp<LobbyUIBar>("Top Bar", null, 0, 2.8f);
		lm.topUIBar = bar.gameObject;
		bar.buttons = Build.Obj("Buttons", bar.transform);
		// The Store and Settings buttons first target the LobbyManager and are later retargeted to
		// their windows once those exist.
		tk2dButton storeButton = Btn("Store", bar.buttons.transform, lm, "enable");
		lm.strokes[2] = Build.Sprite("Store Stroke", storeButton.transform);
		tk2dButton settingsButton = Btn("Settings", bar.buttons.transform, lm, "enable");
		bar.facebookEnabled = Btn("Facebook", bar.buttons.transform, lm, "SocialButton").gameObject;
		bar.facebookDisabled = SpriteObj("Facebook Done", bar.buttons.transform, "Button-Facebook-Off");
		CounterManager counters = bar.counterMgr = Build.Comp<CounterManager>("Counters", bar.transform);
		// The counters start hidden, so the bar first shows its buttons.
		bar.counters = Build.Off(counters.gameObject);
		counters.coinCounter = Txt("Coins", counters.transform);
		// There is one slot for each Item.Descs entry; the NukeAds slot stays null and gets no
		// text.
		counters.itemCounters = new tk2dTextMesh[Item.Descs.Length];
		for (int i = 0; i < Item.Descs.Length; i++)
			if (Item.Descs[i].type != Item.Type.NukeAds) counters.itemCounters[i] = Txt(Item.Descs[i].type + " Count", counters.transform);

		// Level select: pages of level buttons made by LevelManager from the prefab.
		GameObject sel = lm.levelSelectUI = Build.Off(Build.Obj("Level Select"));
		LevelManager levels = lm.levelManager = Build.Comp<LevelManager>("LevelManager");
		levels.cam2D = cam;
		levels.bgCustomers = SpriteObj("Customers BG", sel.transform, "LevelSelect-Customers");
		levels.bgProducts = SpriteObj("Products BG", sel.transform, "LevelSelect-Products");
		levels.backButton = Btn("Back", sel.transform, lm, "GoBack").gameObject;
		levels.backButton.transform.localPosition = new Vector3(0, 2.8f, 0);
		levels.levelSwiper = Build.Comp<Swiper>("Level Swiper", sel.transform);
		// Both the plain and HD grid corners point to the same two objects, at (-3.6, 1.6) and
		// (3.6, -1.6).
		levels.buttonsTL = levels.buttonsTLHD = Build.Obj("Grid TL", sel.transform, -3.6f, 1.6f);
		levels.buttonsBR = levels.buttonsBRHD = Build.Obj("Grid BR", sel.transform, 3.6f, -1.6f);
		levels.pagerDots = new tk2dSprite[6];
		for (int i = 0; i < 6; i++) levels.pagerDots[i] = Build.Sprite("Dot " + (i + 1), sel.transform, "Page-Dot-2");
		// The six pager dots are 0.5 apart, from x -1.25 to 1.25, at the bottom.
		for (int i = 0; i < 6; i++) levels.pagerDots[i].transform.localPosition = new Vector3(-1.25f + i * 0.5f, -2.9f, 0);
		lm.debugButtons = Build.Obj("Debug", sel.transform);
		Btn("Reset", lm.debugButtons.transform, lm, "ResetEverything");
		Btn("Unlock All", lm.debugButtons.transform, lm, "UnlockAllLevels");

		// Prefabs: parked under an inactive holder, so they don't run, while copies made at the root are active.
		Transform prefabs = Build.Off(Build.Obj("Prefabs")).transform;
		LevelSelectButton lb = Build.Comp<LevelSelectButton>("Level Button", prefabs);
		lb.locked = SpriteObj("Locked", lb.transform, "Level-Locked");
		lb.unlocked = SpriteObj("Unlocked", lb.transform, "Level-Unlocked");
		// Only an unlocked level can be pressed.
		tk2dButton press = Build.Add<tk2dButton>(lb.unlocked);
		// The button is on the Unlocked child but sends OnClicked to the LevelSelectButton object.
		press.targetObject = lb.gameObject;
		press.messageName = "OnClicked";
		lb.digit0 = Build.Sprite("Digit 0", lb.unlocked.transform);
		lb.digit1 = Build.Sprite("Digit 1", lb.unlocked.transform);
		lb.number100 = SpriteObj("100", lb.unlocked.transform, "Level-100");
		lb.star0 = SpriteObj("Star 1", lb.unlocked.transform, "Level-Star");
		lb.star1 = SpriteObj("Star 2", lb.unlocked.transform, "Level-Star");
		lb.star2 = SpriteObj("Star 3", lb.unlocked.transform, "Level-Star");
		levels.levelSelectButtonPrefab = lb.gameObject;
		LocationButton locPrefab = Build.Comp<LocationButton>("Location Button", prefabs);
		locPrefab.text = Build.Text("Location", locPrefab.transform);
		// A Renderer is added to the location button's background sprite object.
		locPrefab.bg = Build.Add<Renderer>(Build.Sprite("Location BG", locPrefab.transform).gameObject);
		// The map marker prefab waits under the inactive holder until it is handed to the map
		// below.
		GameObject marker = SpriteObj("Marker", prefabs, "Map-Marker");

		// Modal backdrop and the first visit's tutorial pages.
		Modalizer modal = lm.modalizer = Build.Add<Modalizer>(SpriteObj("Modalizer", null, "Modal-BG"));
		Build.Off(modal.gameObject);
		lm.tut1 = Build.Off(SpriteObj("Tutorial 1", null, "Lobby-Tut-1"));
		Txt("Text", lm.tut1.transform, 0, "Welcome to the store! Serve the customers what they want.");
		// Each tutorial page's Next button sends GoBack to the lobby manager.
		Btn("Next", lm.tut1.transform, lm, "GoBack");
		lm.tut2 = Build.Off(SpriteObj("Tutorial 2", null, "Lobby-Tut-2"));
		Txt("Text", lm.tut2.transform, 0, "Buy powerups and clerks in the store. Here are 50 coins to start!");
		Btn("Next", lm.tut2.transform, lm, "GoBack");

		// Popups.
		ConfirmPopup confirm = lm.confirmPopup = Popup<ConfirmPopup>("Confirm Popup", lm, null);
		// The confirm popup is hidden on its own here, while the others are hidden in the loop
		// below after getting their OK button.
		Build.Off(confirm.gameObject);
		lm.iapFailedPopup = Popup<BasePopup>("IAP Failed Popup", lm, "Sorry, the purchase failed.");
		lm.fbErrorPopup = Popup<BasePopup>("Facebook Error Popup", lm, "Sorry, we couldn't reach Facebook.");
		BasePopup noCoins = Popup<BasePopup>("No Coins Popup", lm, "You don't have enough coins!");
		BasePopup tooMany = Popup<BasePopup>("Too Many Coins Popup", lm, "You have too many coins already!");
		BasePopup badZip = loc.badZipPopup = Popup<BasePopup>("Bad ZIP Popup", lm, "Please enter a five-digit ZIP code.");
		// Each simple popup gets an OK that sends GoBack, and then starts hidden.
		foreach (BasePopup p in new BasePopup[] { lm.iapFailedPopup, lm.fbErrorPopup, noCoins, tooMany, badZip })
		{
			Btn("OK", p.transform, lm, "GoBack");
			Build.Off(p.gameObject);
		}

		// Store window: four tabs, each with a page of buttons on a swiper.
		StoreWindow store = Build.Comp<StoreWindow>("Store Window");
		store.lobbyManager = lm;
		store.uiBar = bar;
		// This retargeting is why the Store button was created before the window existed.
		storeButton.targetObject = store.gameObject;
		Transform storeContent = (store.content = Build.Off(Build.Obj("Content", store.transform))).transform;
		StoreManager sm = Build.Add<StoreManager>(storeContent.gameObject);
		sm.confirmPopup = confirm;
		sm.noCoinsPopup = noCoins;
		sm.tooManyCoinsPopup = tooMany;
		confirm.storeManager = sm;
		string[] tabNames = { "Items", "Clerks", "ATM", "Coupons" };
		StoreTab[] tabs = new StoreTab[4];
		Swiper[] swipers = new Swiper[4];
		// The counts are Item.Descs, Clerk.Descs and CoinIAP.Descs lengths plus the state's coupon
		// count, in tab order.
		int[] counts = { Item.Descs.Length, Clerk.Descs.Length, CoinIAP.Descs.Length, state.numCoupons() };
		for (int i = 0; i < 4; i++)
		{
			// The four tabs sit 2 apart at x -3, -1, 1 and 3, at y 2.2.
			StoreTab tab = tabs[i] = Build.Comp<StoreTab>("Tab " + tabNames[i], storeContent, -3 + i * 2, 2.2f);
			tab.storeManager = sm;
			tab.enabledSprite = "Tab-" + tabNames[i] + "-On";
			tab.disabledSprite = "Tab-" + tabNames[i] + "-Off";
			tab.button = Build.Add<tk2dSprite>(tab.gameObject);
			// Every tab starts with its off sprite, and the first tab is given to the store
			// manager.
			tab.button.spriteName = tab.disabledSprite;
			Clicks(tab, "OnClick");
			tab.content = Build.Off(Build.Obj(tabNames[i] + " Page", storeContent));
			// Each tab gets its own page object, hidden at first, and a swiper sized to its button
			// count.
			swipers[i] = Pages(tabNames[i] + " Swiper", tab.content.transform, counts[i]);
		}
		sm.tab = tabs[0];
		sm.itemSwiper = swipers[0];
		sm.clerkSwiper = swipers[1];
		sm.atmSwiper = swipers[2];
		sm.couponSwiper = swipers[3];
		for (int i = 0; i < counts[0]; i++)
		{
			ItemButton ib = Build.Add<ItemButton>(Slot("Item " + i, swipers[0], i).gameObject);
			ib.storeManager = sm;
			ib.icon = Build.Sprite("Icon", ib.transform);
			ib.lockIcon = SpriteObj("Lock", ib.transform, "Store-Lock");
			ib.nameLabel = Txt("Name", ib.transform, 1);
			ib.descLabel = Txt("Description", ib.transform, 0.5f);
			// Both buy buttons share one name, so a tap by that name reaches the first active one
			// FindActive finds.
			ib.coinPriceButton = Build.Add<tk2dSprite>(Btn("Buy Item " + i, ib.transform, ib, "OnClicked").gameObject);
			ib.coinPriceLabel = Txt("Price", ib.coinPriceButton.transform);
			ib.iapPriceButton = Build.Add<tk2dSprite>(Btn("Buy Item " + i, ib.transform, ib, "OnClicked").gameObject);
			ib.iapPriceLabel = Txt("Price", ib.iapPriceButton.transform);
		}
		for (int i = 0; i < counts[1]; i++)
		{
			ClerkButton cb = Build.Add<ClerkButton>(Slot("Clerk " + i, swipers[1], i).gameObject);
			Clicks(cb);
			cb.storeManager = sm;
			cb.icon = Build.Sprite("Icon", cb.transform);
			cb.nameLabel = Txt("Name", cb.transform, 1);
			cb.descLabel = Txt("Description", cb.transform, 0.5f);
			cb.priceLabel = Txt("Price", cb.transform, -1);
			cb.locked = SpriteObj("Lock", cb.transform, "Store-Lock");
		}
		// The clerk indicator lives on the clerk swiper, so it moves with the clerk pages.
		sm.clerkIndicator = SpriteObj("Clerk Indicator", swipers[1].transform, "Clerk-Indicator");
		for (int i = 0; i < counts[2]; i++)
		{
			CoinIAPButton ab = Build.Add<CoinIAPButton>(Slot("IAP " + i, swipers[2], i).gameObject);
			ab.storeManager = sm;
			ab.icon = Build.Sprite("Icon", ab.transform);
			ab.nameLabel = Txt("Name", ab.transform, 1);
			ab.buyButton = Btn("Buy IAP " + i, ab.transform, ab, "OnClicked").gameObject;
			ab.priceLabel = Txt("Price", ab.buyButton.transform);
			// Buy and Like both send OnClicked to the same CoinIAPButton.
			ab.likeButton = Btn("Like IAP " + i, ab.transform, ab, "OnClicked").gameObject;
		}
		for (int i = 0; i < counts[3]; i++)
		{
			CouponButton cb = Build.Add<CouponButton>(Slot("Coupon " + i, swipers[3], i).gameObject);
			Clicks(cb);
			cb.storeManager = sm;
			cb.icon = Build.Sprite("Icon", cb.transform);
			cb.priceLabel = Txt("Price", cb.transform, -1);
			cb.locked = SpriteObj("Locked", cb.transform, "Coupon-Locked");
			cb.unlocked = SpriteObj("Unlocked", cb.transform, "Coupon-Unlocked");
		}
		Btn("Close", storeContent, lm, "GoBack");

		// The confirm popup's contents, one per kind of purchase.
		confirm.confirmLabel = Txt("Confirm", confirm.transform, 1.5f);
		// The confirm popup holds one content group for each kind of purchase, and c is reused for
		// each group's children.
		Transform c = (confirm.itemContent = Build.Obj("Item", confirm.transform)).transform;
		confirm.itemIcon = Build.Sprite("Icon", c);
		confirm.itemName = Txt("Name", c, 0.5f);
		confirm.itemPrice = Txt("Price", c, 0);
		c = (confirm.atmContent = Build.Obj("ATM", confirm.transform)).transform;
		confirm.atmIcon = Build.Sprite("Icon", c);
		confirm.atmAmountLabel = Txt("Amount", c, 0.5f);
		confirm.atmPriceLabel = Txt("Price", c, 0);
		c = (confirm.iapItemContent = Build.Obj("IAP Item", confirm.transform)).transform;
		confirm.iapItemIcon = Build.Sprite("Icon", c);
		confirm.iapItemNameLabel = Txt("Name", c, 0.5f);
		confirm.iapItemPriceLabel = Txt("Price", c, 0);
		c = (confirm.clerkContent = Build.Obj("Clerk", confirm.transform)).transform;
		confirm.clerkIcon = Build.Sprite("Icon", c);
		confirm.clerkPriceLabel = Txt("Price", c, 0);
		c = (confirm.couponContent = Build.Obj("Coupon", confirm.transform)).transform;
		Txt("Text", c, 0.5f, "Unlock this coupon?");
		confirm.couponPriceLabel = Txt("Price", c, 0);
		confirm.redeemContent = Build.Obj("Redeem", confirm.transform);
		Txt("Text", confirm.redeemContent.transform, 0.5f, "Show this screen at the counter to redeem your coupon.");
		c = (confirm.retroContent = Build.Obj("Retro", confirm.transform)).transform;
		Txt("Text", c, 0.5f, "Unlock the retro room?");
		confirm.retroPriceLabel = Txt("Price", c, 0);
		// Yes sends OnConfirm to the popup, and No goes back through the lobby manager.
		Btn("Yes", confirm.transform, confirm, "OnConfirm");
		Btn("No", confirm.transform, lm, "GoBack");

		// Settings window: the ad banner's corners and its backdrop.
		SettingsWindow settings = Build.Comp<SettingsWindow>("Settings Window");
		settings.lobbyManager = lm;
		settingsButton.targetObject = settings.gameObject;
		Transform settingsContent = (settings.content = Build.Off(Build.Obj("Content", settings.transform))).transform;
		settings.cam2D = cam;
		Txt("Title", settingsContent, 2, "Settings");
		// The ad banner's corners are (-3.2, -2.4) and (3.2, -3.2), and the backdrop is centred
		// between them at y -2.8.
		settings.adBannerTL = Build.Obj("Banner TL", settingsContent, -3.2f, -2.4f).transform;
		settings.adBannerBR = Build.Obj("Banner BR", settingsContent, 3.2f, -3.2f).transform;
		settings.adBG = SpriteObj("Ad BG", settingsContent, "Ad-Backdrop", 0, -2.8f);
		Btn("Close", settingsContent, lm, "GoBack");

		// Store locator map.
		MapPopup map = loc.locatorMapPopup = Popup<MapPopup>("Map Popup", lm, null);
		map.cam2D = cam;
		map.locationData = LoadStores();
		map.markerPrefab = marker;
		map.markerLayer = Build.Obj("Markers", map.transform);
		// The map gets a fresh material built on the Unlit/Texture shader.
		map.mapMaterial = new Material(Shader.Find("Unlit/Texture"));
		SpriteObj("Map", map.transform, "Map", -2, 0);
		// Half size, so a page of three buttons fits the screen (the swiper's parent is set to full size by MapPopup).
		Transform frame = Build.Obj("Location Frame", map.transform, 2.5f, 0.5f).transform;
		frame.localScale = new Vector3(0.5f, 0.5f, 1);
		Transform list = Build.Obj("Locations", frame).transform;
		map.locationSwiper = Build.Comp<Swiper>("Location Swiper", list);
		map.locationSwiper.isVertical = true;
		// The location list scrolls vertically and starts with one position at 0.
		map.locationSwiper.Positions = new float[] { 0 };
		map.locationCounterText = Txt("Location Counter", map.transform, -2.8f);
		map.errorContent = Build.Off(Build.Obj("Error", map.transform));
		map.errorText = Txt("Error Text", map.errorContent.transform);
		map.loadingContent = Build.Off(Build.Obj("Loading", map.transform));
		Build.Add<LoadingTextSpinner>(Txt("Loading Text", map.loadingContent.transform).gameObject);
		map.locationButtonPrefab = locPrefab;
		Btn("Close", map.transform, lm, "GoBack");
		// The map popup is built complete and then hidden.
		Build.Off(map.gameObject);
	}

	/// <summary>Stands in for the StoreLocations asset: read from src/StoreLocations.json.</summary>
	static StoreLocations LoadStores()
	{
		StoreLocations data = ScriptableObject.CreateInstance<StoreLocations>();
		// The search walks from the program's base folder up through each parent, and the first
		// src/StoreLocations.json found wins.
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string f = Path.Combine(d.FullName, "src", "StoreLocations.json");
			if (!File.Exists(f)) continue;
			// System.Text.Json skips fields by default, so IncludeFields is needed for
			// StoreLocation's fields to load.
			JsonSerializerOptions o = new JsonSerializerOptions { IncludeFields = true };
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(f)))
				data.locations = doc.RootElement.GetProperty("locations").Deserialize<StoreLocation[]>(o);
			return data;
		}
		// Reached only when no folder up to the root has the file, so the Lobby scene cannot be
		// built.
		throw new FileNotFoundException("src/StoreLocations.json not found above " + AppContext.BaseDirectory);
	}
}
