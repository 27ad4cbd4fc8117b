// Builds the game's scene in code, as the loaded scene would hold it: screens, controllers,
// pools and prefabs, with plain data and blank sprites. Unity would load this from the scene file.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Components are wired by reference to the objects built here, and `Build` returns the one `Game`
/// it makes.
/// </summary>
public static class SceneBuilder
{
	/// <summary>Builds the scene under an inactive root and activates it; returns the Game.</summary>
	public static Game Build()
	{
		// The root stays inactive while it is filled, so no component gets `Awake` or `OnEnable`
		// before its fields are set. For example, `AdmobController.Awake` reads `interstitialId`,
		// which is only assigned after `AddComponent`. The `SetActive(true)` at the end sends
		// those messages to the finished hierarchy.
		var root = new GameObject("Scene");
		root.SetActive(false);
		var camera = Child(new GameObject("Main Camera"), root.transform).AddComponent<Camera>();
		camera.orthographicSize = 9.6f; // 100 screen pixels a world unit
		camera.transform.localPosition = new Vector3(0, 0, -10);
		Child(new GameObject("EventSystem", typeof(EventSystem)), root.transform);

		// One canvas unit is a screen pixel; one world unit is about one creature wide.
		var canvas = UI("CanvasUI", root.transform, 0, 0, 1080, 1920, typeof(Canvas));
		// Scaling by 0.01 turns the 1080 by 1920 canvas into 10.8 by 19.2 world units. That height
		// is twice the camera's orthographic size of 9.6, so the canvas fills the camera's height.
		canvas.transform.localScale = Vector3.one * 0.01f;

		var gameObj = Child(new GameObject("Game"), root.transform);
		var game = gameObj.AddComponent<Game>();
		game.preferences = gameObj.AddComponent<VSharedPreferences>();
		game.db = gameObj.AddComponent<DataBase>();
		gameObj.AddComponent<Share>();
		gameObj.AddComponent<AndroidExtras>();
		// The database is filled before any screen is built, because the choose buttons and the
		// play levels below loop over its `itemCostList`, `setupItems` and `zones`.
		FillDataBase(game.db, root.transform);
		game.mainCanvasRect = (RectTransform)canvas.transform;

		// Log window
		var log = UI("log", canvas.transform, 0, 600, 1000, 600, typeof(CanvasGroup), typeof(VLog)).GetComponent<VLog>();
		log.canvasGroup = log.GetComponent<CanvasGroup>();
		log.text = UI("logText", log.transform, 0, 0, 1000, 500, typeof(Text)).GetComponent<Text>();
		log.slider = UI("logSlider", log.transform, 0, -280, 600, 40, typeof(Slider)).GetComponent<Slider>();
		// `logBtn` sits on the canvas itself rather than in the log window. Like `cleanBtn`, it
		// gets no click listener here, because `Btn` adds none for a null action.
		log.logBtn = Btn("logBtn", canvas.transform, -480, 900, null, "Log");
		log.cleanBtn = Btn("cleanBtn", log.transform, 440, -280, null, "Clean");

		// Main screen
		var main = ScreenPanel("main", canvas.transform, game, true);
		var title = UI("title", main, 0, 600, 800, 120, typeof(Text)).GetComponent<Text>();
		title.text = "Merge creatures";
		title.gameObject.AddComponent<LocalizeText>().text_ru = "Собери существ";
		Btn("btnPlay", main, 0, 0, game.btnPlay, "Play");
		Btn("btnMoreGames", main, -300, -300, game.btnMoreGames, "More games");
		Btn("btnPolicy", main, 300, -300, game.btnPolicy, "Privacy");
		Btn("btnShare", main, -300, -500, game.btnShare, "Share");
		Btn("btnSaveImage", main, 300, -500, game.btnSaveImage, "Save image");
		// The cheat button has only an `Image` and no `Button` component.
		UI("cheatBtn", main, 480, 900, 100, 100, typeof(Image));
		var sound = Btn("soundBtn", main, -450, -850, null, "Sound").gameObject.AddComponent<VButtonSwitch>();
		sound.type = VButtonSwitch.ButtonType.sound;
		sound.spriteList = new List<Sprite> { Blank("soundOff"), Blank("soundOn") };
		var sharePanel = UI("sharePanel", main, 0, 300, 600, 300, typeof(Image), typeof(CanvasGroup));
		game.shareRect = (RectTransform)sharePanel.transform;
		game.shareCanvasGroup = sharePanel.GetComponent<CanvasGroup>();

		// Choose screen: one button a type, with its icon, cost and lock marks
		var choose = ScreenPanel("choose", canvas.transform, game, false);
		Btn("btnBack2", choose, -400, 850, game.btnBack2, "Back");
		// The loop runs once per `itemCostList` entry but reads `setupItems[i]`, so both lists
		// must have the same length. With three entries the buttons sit at y 400, 100 and -200.
		for (int i = 0; i < game.db.itemCostList.Count; i++)
		{
			var btn = Btn("choose" + i, choose, 0, 400 - i * 300, null, game.db.setupItems[i].names[0]);
			UI("icon", btn.transform, -150, 0, 60, 60, typeof(Image));
			UI("cost", btn.transform, 150, 0, 120, 60, typeof(Text));
			UI("lock", btn.transform, 0, 0, 60, 60, typeof(Image));
			game.btnChooseList.Add(btn);
		}

		// Play screen
		var play = ScreenPanel("play", canvas.transform, game, false);
		var gameMode = play.gameObject.AddComponent<GameMode>();
		game.gameMode = gameMode;
		gameMode.game = game;
		gameMode.canvasRect = (RectTransform)canvas.transform;
		var field = UI("playField", play, 0, 0, 1080, 1920, typeof(Image));
		gameMode.screen = field.AddComponent<ScreenControl>();
		var background = UI("background", play, 0, 0, 1080, 1920);
		gameMode.backgroundRect = (RectTransform)background.transform;
		// With two zones, the level panels sit side by side at x 0 and 1080 on the background, and
		// their buttons sit at x -200 and 200.
		for (int i = 0; i < game.db.zones.Count; i++)
		{
			var level = UI("level" + i, background.transform, 1080 * i, 0, 1080, 1920);
			gameMode.levelsRect.Add((RectTransform)level.transform);
			// `SetParent` with `worldPositionStays` false keeps the corners' local positions, such
			// as (-350, 100), so each zone's corners end up relative to its own level panel.
			game.db.zones[i].leftUpTrans.SetParent(level.transform, false);
			game.db.zones[i].rightDownTrans.SetParent(level.transform, false);
			// The lambda captures `num`, a fresh copy per pass. Capturing `i`, which the for loop
			// shares across passes, would make every level button see its final value, 2.
			int num = i;
			gameMode.levelMoveBtns.Add(Btn("btnLevel" + i, play, -200 + 400 * i, -850, () => gameMode.btnShowLevel(num), "Level " + (i + 1)));
		}
		Btn("btnBack", play, -400, 850, game.btnBack, "Back");
		Btn("btnShowAds", play, 400, 850, game.btnShowAds, "Coins for ad");
		Btn("btnTest", play, 400, 700, gameMode.btnTest, "Test");
		var coin = UI("coin", play, 0, 850, 300, 80, typeof(Text), typeof(VTextValue)).GetComponent<VTextValue>();
		coin.nameText = "coin";

		// The shop pad covers the whole play screen. The same type, 1, is set for showing and
		// hiding and is passed to `BtnShow` and `BtnHide` below. `hideV3` lies one screen height,
		// 1920, below the centre.
		var shopPad = UI("shopPad", play, 0, 0, 1080, 1920, typeof(VPad)).GetComponent<VPad>();
		gameMode.shopPad = shopPad;
		shopPad.padRect = (RectTransform)UI("shopPanel", shopPad.transform, 0, 0, 1000, 1400, typeof(Image)).transform;
		shopPad.showType = shopPad.hideType = 1;
		shopPad.hideV3 = new Vector3(0, -1920, 0);
		Btn("btnCloseShop", shopPad.padRect, 400, 650, () => shopPad.BtnHide(1), "Close");
		gameMode.itemShopTrans = UI("shopList", shopPad.padRect, 0, 0, 1000, 1200).transform;
		Btn("BtnShop", play, 0, 700, () => shopPad.BtnShow(1), "Shop");

		// The new-item popup holds its own creature, built by `Creature` so it has the "image" and
		// "eyes" children. Its OK button just deactivates the popup.
		var newItem = UI("OpenNewItem", play, 0, 0, 800, 800, typeof(Image));
		gameMode.popupNewItemObj = newItem;
		gameMode.itemNewItem = Creature("newItem", newItem.transform).GetComponent<VItem>();
		Btn("btnNewItemOk", newItem.transform, 0, -300, () => newItem.SetActive(false), "OK");

		gameMode.tutor = UI("tutor", play, 0, 0, 100, 100).AddComponent<Tutor>();
		gameMode.tutor.imageRect = (RectTransform)UI("tutorHand", gameMode.tutor.transform, 0, 0, 80, 80, typeof(Image)).transform;

		// Popup, above the screens
		var popupObj = UI("popup", canvas.transform, 0, 0, 800, 500, typeof(Image));
		popupObj.SetActive(false);
		var popup = popupObj.AddComponent<RxPopup>();
		game.rxPopup = popup;
		popup.messageText = UI("message", popupObj.transform, 0, 80, 700, 250, typeof(Text)).GetComponent<Text>();
		Btn("btnOk", popupObj.transform, -150, -180, popup.OnOkPopupButton, "OK");
		Btn("btnClose", popupObj.transform, 150, -180, popup.OnClosePopupButton, "Close");

		Child(new GameObject("Admob"), root.transform).AddComponent<AdmobController>().interstitialId = "interstitial";
		// This call must come after `itemShopTrans` is set above, because that transform is passed
		// in as the parent for pooled shop items.
		BuildPools(root.transform, background.transform, gameMode.itemShopTrans);

		// Activation walks down the hierarchy, so components get `Awake` and `OnEnable` in build
		// order, parents before children.
		root.SetActive(true);
		return game;
	}

	/// <summary>
	/// `worldPositionStays` false keeps the local position, rotation and scale the object already
	/// has instead of adjusting them to keep its world placement.
	/// </summary>
	static GameObject Child(GameObject go, Transform parent)
	{
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// `x` and `y` set `anchoredPosition` in the parent's canvas units, and `width` and `height`
	/// set `sizeDelta`. The components are added in the order given, for example `Image` before
	/// `Button`.
	/// </summary>
	static GameObject UI(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
	{
		var go = Child(new GameObject(name, typeof(RectTransform)), parent);
		var rect = (RectTransform)go.transform;
		rect.sizeDelta = new Vector2(width, height);
		rect.anchoredPosition = new Vector2(x, y);
		foreach (var c in components) go.AddComponent(c);
		return go;
	}

	/// <summary>
	/// Every button is 260 by 100 with an `Image` and a full-size "label" child holding the text. A
	/// null `onClick` leaves the button without a listener.
	/// </summary>
	static Button Btn(string name, Transform parent, float x, float y, UnityAction onClick, string label)
	{
		var btn = UI(name, parent, x, y, 260, 100, typeof(Image), typeof(Button)).GetComponent<Button>();
		if (onClick != null) btn.onClick.AddListener(onClick);
		UI("label", btn.transform, 0, 0, 260, 100, typeof(Text)).GetComponent<Text>().text = label;
		return btn;
	}

	static Transform ScreenPanel(string name, Transform parent, Game game, bool active)
	{
		var screen = UI(name, parent, 0, 0, 1080, 1920, typeof(CanvasGroup));
		screen.SetActive(active);
		game.screenCanvasGroup.Add(screen.GetComponent<CanvasGroup>());
		return screen.transform;
	}

	/// <summary>
	/// Each blank sprite covers all of a new 100 by 100 texture, with its pivot at the centre.
	/// </summary>
	static Sprite Blank(string name) => Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(.5f, .5f));

	/// <summary>A creature: its own image and the "image" and "eyes" children that VItem collects.</summary>
	static GameObject Creature(string name, Transform parent)
	{
		// `isTakeImage` is set here on every creature: prefabs, pooled copies and the new-item
		// popup's creature alike.
		var go = UI(name, parent, 0, 0, 100, 100, typeof(Image), typeof(VItem));
		go.GetComponent<VItem>().isTakeImage = true;
		UI("image", go.transform, 0, 0, 100, 100, typeof(Image));
		UI("eyes", go.transform, 0, 10, 40, 20, typeof(Image));
		return go;
	}

	/// <summary>
	/// The three `setupItems` added below match the three `itemCostList` entries, which the choose
	/// loop in `Build` depends on.
	/// </summary>
	static void FillDataBase(DataBase db, Transform root)
	{
		db.accountID = "BB";
		db.timeForGetCoin = 5;
		db.timeForGetBox = 4;
		db.itemsMaxInScreenCount = 6;
		db.increaseCostK = 1.15f;
		// Free, bought with coins, opened by an ad
		db.itemCostList = new List<int> { 0, 100, -1 };
		// Both zones get the same corners: 700 units wide, from x -350 to 350, and 800 tall, from
		// y 100 down to -700.
		for (int i = 0; i < 2; i++)
		{
			// Zone corners, placed on their level by Build; world y runs down from leftUp.
			var leftUp = Child(new GameObject("zone" + i + "LeftUp"), root).transform;
			var rightDown = Child(new GameObject("zone" + i + "RightDown"), root).transform;
			leftUp.localPosition = new Vector3(-350, 100);
			rightDown.localPosition = new Vector3(350, -700);
			db.zones.Add(new DataBase.ZoneMove { leftUpTrans = leftUp, rightDownTrans = rightDown });
		}
		db.setupItems.Add(Setup(new[] { "Seed", "Sprout", "Flower", "Fruit", "Tree" }, new[] { "Семя", "Росток", "Цветок", "Плод", "Дерево" }));
		db.setupItems.Add(Setup(new[] { "Egg", "Chick", "Hen", "Rooster", "Phoenix" }, new[] { "Яйцо", "Цыплёнок", "Курица", "Петух", "Феникс" }));
		db.setupItems.Add(Setup(new[] { "Drop", "Puddle", "Pond", "Lake", "Sea" }, new[] { "Капля", "Лужа", "Пруд", "Озеро", "Море" }));
	}

	/// <summary>
	/// Every evolution gets the same five-step coin and cost tables, so the types differ only in
	/// their names and blank sprites.
	/// </summary>
	static DataBase.EvolutionSetup Setup(string[] names, string[] namesRU)
	{
		var setup = new DataBase.EvolutionSetup
		{
			names = new List<string>(names),
			namesRU = new List<string>(namesRU),
			giveCoins = new List<int> { 7, 14, 35, 70, 140 },
			costs = new List<int> { 50, 150, 400, 1000, 2500 },
			sprites = new List<Sprite>(),
			shopSprites = new List<Sprite>(),
			eyesRects = new List<Rect>(),
			// Levels 0 to 2 live in zone 0, levels 3 to 5 in zone 1: one entry more than sprites.
			numverZone = new List<int> { 0, 0, 0, 1, 1, 1 }
		};
		// One sprite, shop sprite and eyes rect is added per name, so these lists stay as long as
		// `names`. The eyes rect (0, 10, 40, 20) matches the "eyes" child that `Creature` builds.
		foreach (var name in names)
		{
			setup.sprites.Add(Blank(name));
			setup.shopSprites.Add(Blank(name));
			setup.eyesRects.Add(new Rect(0, 10, 40, 20));
		}
		return setup;
	}

	static void BuildPools(Transform root, Transform background, Transform shopList)
	{
		// The templates keep their own active flag but sit under an inactive holder, so they get
		// no `Awake` and aren't drawn. Cloning copies each object's own flag, so a copy placed
		// under an active parent starts active.
		var prefabs = Child(new GameObject("Prefabs"), root);
		prefabs.SetActive(false);
		var pool = Child(new GameObject("Pool"), root).AddComponent<VPool>();
		pool.timeAutoClearPool = 60;
		void Add(string name, GameObject prefab, Transform parent) =>
			pool.poolSetupList.Add(new VPool.Pool { name = name, prefab = prefab, parent = parent, items = new List<VItem>() });

		// Two creature templates: the box at level 0 and the fruit at level 1. Both are pooled
		// under the play background.
		foreach (var (name, level) in new[] { ("box", 0), ("fruit", 1) })
		{
			var creature = Creature(name, prefabs.transform);
			var item = creature.GetComponent<VItem>();
			item.isUseScreenControl = true;
			item.isFixed = level == 0; // a box opens on press and is neither dragged nor dropped
			var evolution = creature.AddComponent<ItemEvolution>();
			evolution.item = item;
			evolution.level.Value = level;
			evolution.distanceMove = 0.5f; // world units a hop
			Add(name, creature, background);
		}
		// The coin animation has 2 frames played with `loopCount` 2, and the explosion has 3
		// frames with `loopCount` 1. Each frame has a `timeMin` of 0.05 and a `timeMax` of 0.1.
		foreach (var (name, frames, loops) in new[] { ("coin", 2, 2), ("explosion", 3, 1) })
		{
			var go = UI(name, prefabs.transform, 0, 0, 40, 40, typeof(Image), typeof(VItem), typeof(VAnimator));
			var animator = go.GetComponent<VAnimator>();
			animator.loopCount = loops;
			for (int i = 0; i < frames; i++)
				animator.frameList.Add(new VAnimator.Frame { sprite = Blank(name + i), timeMin = .05f, timeMax = .1f });
			Add(name, go, background);
		}
		var coinInfo = UI("coinInfo", prefabs.transform, 0, 0, 120, 60, typeof(Image), typeof(VItem));
		coinInfo.GetComponent<VItem>().isTakeImage = coinInfo.GetComponent<VItem>().isTakeText = true;
		UI("coinText", coinInfo.transform, 0, 0, 120, 60, typeof(Text));
		Add("coinInfo", coinInfo, background);

		// The shop row is 900 wide. The icon is at the left, the name and profit texts are stacked
		// at x -150, and the cost text lies over the `CoinPad` button at x 330.
		var shopItem = UI("itemShop", prefabs.transform, 0, 0, 900, 150, typeof(Image), typeof(VItem));
		var vItem = shopItem.GetComponent<VItem>();
		vItem.isTakeImage = vItem.isTakeText = vItem.isTakeBtn = true;
		UI("CoinPad", shopItem.transform, 330, 0, 200, 120, typeof(Image), typeof(Button));
		UI("icon", shopItem.transform, -380, 0, 120, 120, typeof(Image));
		UI("nameItem", shopItem.transform, -150, 30, 300, 50, typeof(Text));
		UI("profitText", shopItem.transform, -150, -30, 300, 50, typeof(Text));
		UI("buyText", shopItem.transform, 100, 0, 200, 50, typeof(Text));
		UI("cost", shopItem.transform, 330, 0, 200, 50, typeof(Text));
		// Shop items are pooled under the shop list rather than the background, so they appear
		// inside the shop panel.
		Add("itemShop", shopItem, shopList);
	}
}
