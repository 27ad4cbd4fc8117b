// Tests of the main and choose screens, through the scene the start builds.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the main and choose screens, the popups and the share and save buttons through the scene
/// that Start builds, using the GameTest helpers to click, press and wait on game time. Each test
/// then checks live objects, the DataSave read back from PlayerPrefs, or the log lines the engine
/// captured, such as ad plays, opened links and Android calls. In itemLockList true means locked,
/// as the buy, ad and cheat tests show. Screens() reads main, choose and play in that order.
/// </summary>
public class MenuTests : GameTest
{
	/// <summary>
	/// Finds the named child under choose button `item` with IxbeVel.findChildObj and reports
	/// whether it is active, so a test can read that button's icon, cost and lock marks.
	/// </summary>
	bool Mark(int item, string name) => IxbeVel.findChildObj(game.btnChooseList[item].transform, name).activeSelf;

	[Fact]
	public void StartCreatesTheSaveMarksTheChooseButtonsAndPlaysMusic()
	{
		Start();
		var saved = Saved();
		// With no save present, Start writes one in which item 0 is open and items 1 and 2 are
		// locked.
		Assert.Equal(new[] { false, true, true }, saved.itemLockList);
		// Type 0 carries six entries of item data, indices 0 to 5, one for each level from the box
		// up to level 5.
		Assert.Equal(6, saved.typeData[0].itemsData.Count);
		// Coin-priced locked items show icon and cost, ad-priced ones the lock.
		Assert.Equal(new[] { false, false, false }, new[] { Mark(0, "icon"), Mark(0, "cost"), Mark(0, "lock") });
		Assert.Equal(new[] { true, true, false }, new[] { Mark(1, "icon"), Mark(1, "cost"), Mark(1, "lock") });
		Assert.Equal(new[] { false, false, true }, new[] { Mark(2, "icon"), Mark(2, "cost"), Mark(2, "lock") });
		// The cost label shows the same price of 100 that the buy popup quotes.
		Assert.Equal("100", IxbeVel.findChildObj(game.btnChooseList[1].transform, "cost").GetComponent<UnityEngine.UI.Text>().text);
		// GameTest sets LANG to en_US, so English is the language chosen at start.
		Assert.True(VSound.IsPlaying("music2"));
		Assert.Equal(Game.LanguageApp.en, Game.lang);
	}

	[Fact]
	public void StartRebuildsASaveWithoutLocks()
	{
		// A save whose lock list is empty must be rebuilt by Start to the three default entries
		// and written back.
		PlayerPrefsSerializer.Save("data", new DataSave { itemLockList = new System.Collections.Generic.List<bool>() });
		Start();
		Assert.Equal(new[] { false, true, true }, game.dataSave.itemLockList);
		Assert.Equal(3, Saved().itemLockList.Count);
		Assert.True(Mark(1, "icon"));
		// Choosing item 0 still reaches the play screen, so the rebuilt list keeps item 0 open.
		Do("click btnPlay", "wait 0.5", "click choose0", "wait 0.5");
		Assert.Equal(new[] { false, false, true }, Screens());
	}

	[Fact]
	public void ScreensChangeByButtonsAndEscapeAndEachReturnToMainStoresTheCoins()
	{
		Start();
		Do("click btnPlay", "wait 0.5");
		Assert.Equal(new[] { false, true, false }, Screens());
		// After the 0.5 s transition the choose screen rests at its local origin.
		Assert.Equal(Vector3.zero, game.screenCanvasGroup[1].transform.localPosition);
		// Coins changed in memory reach the save only when the player returns to the main screen,
		// so the saved value is 30 after btnBack2.
		game.COIN.Value = 30;
		Do("click btnBack2", "wait 0.5");
		Assert.Equal(new[] { true, false, false }, Screens());
		Assert.Equal(30, Saved().coin);
		Play(0);
		Assert.Equal(new[] { false, false, true }, Screens());
		// Escape on the play screen leads straight back to the main screen, not to the choose
		// screen.
		Do("key escape", "wait 0.5");
		Assert.Equal(new[] { true, false, false }, Screens());
		Assert.True(VSound.IsPlaying("music2"));
		Do("click btnPlay", "wait 0.5", "key escape", "wait 0.5");
		Assert.Equal(new[] { true, false, false }, Screens());

		var groups = game.screenCanvasGroup;
		// The first call fades in the choose screen and needs the 0.4 s run to show it at alpha 1.
		// The call with 0 below takes effect with no frame played.
		game.changeScreen(groups[1], groups[0], 1);
		Run(0.4f);
		Assert.Equal(new[] { false, true, false }, Screens());
		Assert.Equal(1, groups[1].alpha, 3);
		game.changeScreen(groups[0], groups[1], 0);
		Assert.Equal(new[] { true, false, false }, Screens());
		// Escape on the main screen quits the program once a frame has run.
		Do("key escape");
		Run(Step);
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void CoinWalletComesBackAfterARestart()
	{
		Start();
		game.COIN.Value = 120;
		Do("click btnPlay", "wait 0.5", "click btnBack2", "wait 0.5");
		// Restart writes PlayerPrefs on quit and builds the scene again, so the 120 coins stored
		// by the back click come back.
		Restart();
		Assert.Equal(120, game.COIN.Value);
	}

	[Fact]
	public void BuyingAnAffordableItemUnlocksItPaysAndSaves()
	{
		Start();
		game.COIN.Value = 150;
		// With 150 coins against a cost of 100, the popup offers to buy.
		Do("click btnPlay", "wait 0.5", "click choose1", "wait 0.1");
		Assert.Equal("Buy the selected item for <b>100</b> coins?", game.rxPopup.messageText.text);
		Do("click btnOk", "wait 0.1");
		Assert.False(game.rxPopup.gameObject.activeSelf);
		// 150 - 100 leaves 50, both in memory and in the save.
		Assert.Equal(50, game.COIN.Value);
		Assert.False(Saved().itemLockList[1]);
		Assert.Equal(50, Saved().coin);
		Assert.False(Mark(1, "icon"));
		// Once item 1 is unlocked, its choose button opens the play screen instead of the popup.
		Do("click choose1", "wait 0.5");
		Assert.Equal(new[] { false, false, true }, Screens());
	}

	[Fact]
	public void LockedItemsOfferAdsForCoinsOrForTheItemAndThePopupCloses()
	{
		Start();
		Do("click btnPlay", "wait 0.5", "click choose1", "wait 0.1");
		// With no coins, the popup offers an ad instead of a purchase.
		Assert.StartsWith("Not enough <b>100</b> coins.", game.rxPopup.messageText.text);
		// The skipped ad result alone pays nothing. Only OK plays the rewarded video and pays 50,
		// and the item stays locked.
		SkipAd();
		Assert.Equal(0, game.COIN.Value);
		Do("click btnOk", "wait 0.1");
		Assert.Contains("Ad plays: rewardedVideo", logs);
		Assert.Equal(50, game.COIN.Value);
		Assert.Equal(50, Saved().coin);
		Assert.True(game.dataSave.itemLockList[1]);

		// The ad-priced item stays locked on the skipped result, and OK unlocks it, saves it and
		// hides its lock mark.
		Do("click choose2", "wait 0.1");
		Assert.Equal("Open new element for viewing ads?", game.rxPopup.messageText.text);
		SkipAd();
		Assert.True(game.dataSave.itemLockList[2]);
		Do("click btnOk", "wait 0.1");
		Assert.False(Saved().itemLockList[2]);
		Assert.False(Mark(2, "lock"));

		// Close dismisses the popup without paying or charging anything.
		Do("click choose1", "wait 0.1", "click btnClose", "wait 0.1");
		Assert.False(game.rxPopup.gameObject.activeSelf);
		Assert.Equal(50, game.COIN.Value);
	}

	[Fact]
	public void HoldingTheCheatButtonFiveSecondsUnlocksEveryItemInMemoryOnly()
	{
		Start();
		// A one-second hold followed by release unlocks nothing, even after five more seconds.
		Do("press cheatBtn 0 0", "wait 1", "release cheatBtn 0 0", "wait 5");
		Assert.True(game.dataSave.itemLockList[1]);
		// At 4.9 s of holding the item is still locked. Passing 5 s unlocks every entry in memory,
		// while the save keeps the old locks.
		Do("press cheatBtn 0 0", "wait 4.9");
		Assert.True(game.dataSave.itemLockList[1]);
		Do("wait 0.2");
		Assert.DoesNotContain(true, game.dataSave.itemLockList);
		Assert.True(Saved().itemLockList[1]);
	}

	[Fact]
	public void MoreGamesAndPolicyOpenTheAccountsUrls()
	{
		Start();
		Do("click btnMoreGames", "click btnPolicy");
		// Each button's URL shows up as an OpenURL log line.
		Assert.Contains("OpenURL market://search?q=pub:JalsaZo", logs);
		Assert.Contains("OpenURL https://docs.example/privacy/bb", logs);
	}

	[Fact]
	public void ShareWritesThePanelAsPngAndSendsTheIntent()
	{
		Start();
		Do("click btnShare", "wait 0.1");
		// Share writes exactly one img_*.png file into the test's data folder, starting with the
		// PNG signature bytes.
		var file = Assert.Single(Directory.GetFiles(dataPath, "img_*.png"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
		// The Android intent calls are logged as text, and the share panel is left fully visible.
		Assert.Contains(logs, l => l.Contains("putExtra(android.content.Intent.EXTRA_TEXT, I found my psychological age! in the app"));
		Assert.Contains(logs, l => l.EndsWith("startActivity(android.content.Intent.createChooser())"));
		Assert.Equal(1, game.shareCanvasGroup.alpha);
	}

	[Fact]
	public void SaveImageHandsThePanelToTheGalleryAndToastsSaved()
	{
		Start();
		Do("click btnSaveImage", "wait 0.1");
		Assert.Contains(logs, l => l.Contains(".insertImage("));
		Assert.Contains("Toast: Saved", logs);
	}

	[Fact]
	public void ScreenChangesAndInstantPadShowsPlayAnInterstitial()
	{
		Start();
		Do("click btnPlay", "wait 0.5");
		// The first screen change shows one interstitial.
		Assert.Single(logs, "Interstitial ad shows: interstitial");
		Play(0).shopPad.BtnShow(0);
		// Three interstitials have been logged in all by the time BtnShow(0) returns, and the shop
		// pad is open within 0.2 s.
		Assert.Equal(3, logs.Count(l => l == "Interstitial ad shows: interstitial"));
		Run(0.2f);
		Assert.True(game.gameMode.shopPad.isOpen.Value);
	}

	[Fact]
	public void RussianSystemLanguageGivesRussianTexts()
	{
		// LANG must be set before Start, because the language is chosen at start.
		Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
		Start();
		Assert.Equal(Game.LanguageApp.ru, Game.lang);
		Assert.Equal("Собери существ", TextOf("title"));
		Assert.Equal("Сохранено", LanguageController.GetString("saved"));
		// A key with no text returns the key itself.
		Assert.Equal("unknown", LanguageController.GetString("unknown"));
		Do("click btnPlay", "wait 0.5", "click choose2", "wait 0.1");
		Assert.Equal("Открыть новый элемент за просмотр рекламы?", game.rxPopup.messageText.text);
		Do("click btnClose", "click choose0", "wait 0.5", "click BtnShop", "wait 0.5");
		Assert.Equal("Семя", TextOf("nameItem"));
		Assert.EndsWith("монет/сек", TextOf("profitText"));
		Assert.Equal("0 куплено", TextOf("buyText"));
	}
}
