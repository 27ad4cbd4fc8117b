// Tests of the play screen, through the scene the start builds.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the play screen of item type 0, where boxes are level-0 ItemEvolution objects and
/// creatures are levels 1 to 5 that can be opened, merged, dragged and bought. Counts, coins and
/// maxLevel written into Data(0) before Play are what the play screen builds from. Touch aims each
/// pointer action one unit above a creature. Most checks read creatures by level, coin values,
/// pooled effects and the saved DataSave. Timings come from Run on game time, except box drops,
/// which use RunUntil because UniRx's Delay counts real time.
/// </summary>
public class PlayTests : GameTest
{
	[Fact]
	public void PlayScreenRestoresSavedBoxesCreaturesCoinsAndTutorial()
	{
		Start();
		// Counts set before Play give one box and two level-2 creatures, and the 33 coins appear
		// in the coin label.
		Data(0).itemsData[0].count = 1;
		Data(0).itemsData[2].count = 2;
		Data(0).coin = 33;
		var mode = Play(0);
		Assert.Single(Creatures(0));
		Assert.Equal(2, Creatures(2).Length);
		// Restored creatures are placed inside zone 0.
		Assert.All(Creatures(2), c => Assert.True(mode.CheckPosZone(c.transform.position, 0)));
		Assert.Equal("33", TextOf("coin"));
		Assert.Equal(0, mode.backgroundRect.localPosition.x);
		Assert.True(mode.tutor.gameObject.activeSelf);
		// A tutor pref of 3 marks the tutorial as done, so re-entering the play screen hides it.
		PlayerPrefs.SetInt("tutor", 3);
		Do("click btnBack", "wait 0.5");
		Play(0);
		Assert.False(mode.tutor.gameObject.activeSelf);
	}

	[Fact]
	public void BoxesDropIntoZoneZeroUpToTheCap()
	{
		Start();
		// With a box every 0.5 s and a cap of two on screen, two boxes arrive. Two more seconds
		// add none, and itemsCounter[0] stays at 2.
		game.db.timeForGetBox = 0.5f;
		game.db.itemsMaxInScreenCount = 2;
		var mode = Play(0);
		Assert.True(RunUntil(() => Creatures(0).Length == 2, 8));
		Run(2);
		Assert.Equal(2, Creatures(0).Length);
		Assert.Equal(2, mode.itemsCounter[0]);
	}

	[Fact]
	public void PressingABoxOpensItIntoALevelOneCreature()
	{
		Start();
		Data(0).itemsData[0].count = 1;
		Data(0).itemsData[1].count = 2;
		Play(0);
		var box = Creatures(0).Single();
		var (pressed, other) = (Creatures(1)[0], Creatures(1)[1]);
		// One creature is pressed and released first so that there is a last-pressed creature. The
		// other lies half a unit right of the box, where the box's release lands.
		pressed.transform.position = box.transform.position + Vector3.left * 3;
		other.transform.position = box.transform.position + Vector3.right * .5f;
		Touch("press", pressed);
		Touch("release", pressed);
		// A box is fixed: released on a creature, it merges nothing, not even the last one pressed.
		Touch("press", box);
		Touch("release", other);
		// Opening the box plays the level sound. After 0.6 s the box is gone, a third level-1
		// creature exists and an explosion from the pool is active.
		Assert.True(VSound.IsPlaying("level"));
		Run(0.6f);
		Assert.False(box.gameObject.activeSelf);
		Assert.Equal(3, Creatures(1).Length);
		Assert.Contains(VPool.poolList.First(p => p.name == "explosion").items, e => e.isActive.Value);
	}

	[Fact]
	public void PressingACreaturePaysDraggingMovesItAndAboveItsZoneItEasesBack()
	{
		Start();
		Data(0).itemsData[2].count = 1;
		var mode = Play(0);
		var c = Creatures(2).Single();
		Touch("press", c);
		// giveCoins of level 2 is 14: a press pays 14 / 7.
		Assert.Equal(2, mode.currentCoin.Value);
		Run(0.1f);
		// The press also starts a coin effect from the pool.
		Assert.Contains(VPool.poolList.First(p => p.name == "coin").items, e => e.isActive.Value);
		var start = c.transform.position;
		Touch("drag", c, Vector3.left);
		Run(0.2f);
		// Dragging one unit left moves the creature by about one unit within 0.2 s.
		Assert.Equal(start.x - 1, c.transform.position.x, 1);
		// Dragged ten units up, above its zone, and released, the creature eases back down to the
		// zone's top edge within 0.35 s.
		Touch("drag", c, Vector3.up * 10);
		Run(0.2f);
		Touch("release", c);
		Run(0.35f);
		Assert.Equal(game.db.zones[0].leftUpTrans.position.y, c.transform.position.y, 2);
	}

	[Fact]
	public void TwoCreaturesOfOneLevelMergeOneLevelUpAndANewTopShowsThePopup()
	{
		Start();
		Data(0).itemsData[2].count = 2;
		var mode = Play(0);
		var both = Creatures(2);
		// Releasing the pressed creature over the other one of the same level merges them.
		Touch("press", both[0]);
		Touch("release", both[1]);
		// Level 3 lives in zone 1, on the level that slides in while the merge plays.
		Run(0.2f);
		Do("click btnLevel1");
		Run(0.4f);
		Assert.Empty(Creatures(2));
		var merged = Assert.Single(Creatures(3));
		// The merge makes level 3 the new top, so maxLevel rises and the new-item popup opens.
		Assert.Equal(3, Data(0).maxLevel);
		Assert.True(mode.popupNewItemObj.activeSelf);
		Run(1.1f);
		// After the merge finishes playing, the level-3 creature sits in zone 1.
		Assert.True(mode.CheckPosZone(merged.transform.position, 1));
	}

	[Fact]
	public void ACoinSquashPausesTheIdleLoopAndRestartsJustOne()
	{
		Start();
		Data(0).itemsData[1].count = 1;
		// The prefab's animationTime is set before Play so that the spawned creature uses it.
		VPool.poolList.First(p => p.name == "fruit").prefab.GetComponent<ItemEvolution>().animationTime = 1;
		var mode = Play(0);
		var creature = Creatures(1).Single();
		mode.eventGetCoin.OnNext(true);
		// Idle is back at 0.8 s with one loop, which stretches the creature from about 2 s to 2.8 s;
		// the loop from before the coin, left running, would squash it again meanwhile.
		Run(2.1f);
		// Over 15 frames (0.3 s) the height never shrinks, so only the one restarted stretch is
		// running.
		for (int i = 0; i < 15; i++)
		{
			float before = creature.transform.localScale.y;
			Run(Step);
			Assert.True(creature.transform.localScale.y >= before);
		}
	}

	[Fact]
	public void CreaturesPayTheirCoinsEveryTimeForGetCoin()
	{
		Start();
		Data(0).itemsData[1].count = 1;
		var mode = Play(0);
		// A single level-1 creature has paid nothing at 4.4 s and 7 coins by 4.9 s, and the pooled
		// coinInfo shows the same 7.
		Run(4.4f);
		Assert.Equal(0, mode.currentCoin.Value);
		Run(0.5f);
		Assert.Equal(7, mode.currentCoin.Value);
		Assert.Equal("7", VPool.poolList.First(p => p.name == "coinInfo").items[0].GetText("coinText").text);
	}

	/// <summary>The play screen of type 0 with maxLevel 3 (two shop entries) and 100 coins, shop open.</summary>
	GameMode OpenShopWithHundredCoins()
	{
		Start();
		// With maxLevel 3 the shop lists two entries, the levels below the top.
		Data(0).maxLevel = 3;
		var mode = Play(0);
		mode.currentCoin.Value = 100;
		Do("click BtnShop", "wait 0.5");
		return mode;
	}

	[Fact]
	public void ShopSellsLevelsBelowTheTopWithGrowingCosts()
	{
		var mode = OpenShopWithHundredCoins();
		Assert.True(mode.shopPad.isOpen.Value);
		Assert.Equal(2, Engine.ActiveObjects().Count(o => o.name == "itemShop(Clone)"));
		Assert.Equal(new[] { "Seed", "1.40 coin/sec", "0 purchased", "50" }, new[] { "nameItem", "profitText", "buyText", "cost" }.Select(TextOf));
		// Buying the first entry takes 50 of 100 coins and adds one level-1 creature. The purchase
		// count is saved on itemsData[0], and the shop still lists two entries.
		Do("click CoinPad", "wait 0.1");
		Assert.Equal(50, mode.currentCoin.Value);
		Assert.Single(Creatures(1));
		Assert.Equal(1, Saved().typeData[0].itemsData[0].buyCount);
		Assert.Equal(2, Engine.ActiveObjects().Count(o => o.name == "itemShop(Clone)"));
		// 50 x 1.15 for one earlier purchase
		Assert.Equal("57", TextOf("cost"));
	}

	[Fact]
	public void ShopTooPoorOffersAnAdForCoins()
	{
		var mode = OpenShopWithHundredCoins();
		Do("click CoinPad#2", "wait 0.1");
		Assert.StartsWith("Not enough <b>50</b> coins.", game.rxPopup.messageText.text);
		SkipAd();
		// The skipped result leaves the 100 coins unchanged until OK is clicked.
		Assert.Equal(100, mode.currentCoin.Value);
		Do("click btnOk", "wait 0.1");
		// 100 x 1.3, never below coinForAds
		Assert.Equal(230, mode.currentCoin.Value);
		Assert.Equal(230, Saved().typeData[0].coin);
	}

	[Fact]
	public void WatchingAnAdOnThePlayScreenPaysCoinsTimesKButAtLeastCoinForAds()
	{
		Start();
		var mode = Play(0);
		// 10 x 1.3 = 13 is below coinForAds, so the popup offers 50, and OK gives 10 + 50 = 60.
		mode.currentCoin.Value = 10;
		Do("click btnShowAds", "wait 0.1");
		Assert.Equal("View ads and get <b>50</b> coins?", game.rxPopup.messageText.text);
		SkipAd();
		Assert.Equal(10, mode.currentCoin.Value);
		Do("click btnOk", "wait 0.1");
		Assert.Equal(60, mode.currentCoin.Value);
		mode.currentCoin.Value = 200;
		// 200 x 1.3 = 260 is above the floor, so OK gives 200 + 260 = 460, which is also saved.
		Do("click btnShowAds", "wait 0.1", "click btnOk", "wait 0.1");
		Assert.Equal(460, mode.currentCoin.Value);
		Assert.Equal(460, Saved().typeData[0].coin);
	}

	[Fact]
	public void ShowLevelSlidesTheBackgroundChangesMusicAndStopsIdleOnHiddenLevels()
	{
		Start();
		Data(0).itemsData[1].count = 1;
		var mode = Play(0);
		// btnLevel1 slides the background by -1080 within 0.6 s and sets currentLevel to 1.
		Do("click btnLevel1", "wait 0.6");
		Assert.Equal(-1080, mode.backgroundRect.localPosition.x, 1);
		Assert.Equal(1, mode.currentLevel.Value);
		// After the slide btnLevel0 is shown and btnLevel1 is hidden, and music2 plays rather than
		// music1.
		Assert.False(Obj("btnLevel0") == null || Obj("btnLevel1") != null);
		Assert.True(VSound.IsPlaying("music2"));
		Assert.False(VSound.IsPlaying("music1"));
		// The level-1 creature lives on the now hidden level 0. Its scale stays fixed for 50
		// frames, so its idle animation has stopped.
		var creature = Creatures(1).Single();
		Run(1.5f);
		var scale = creature.transform.localScale;
		for (int i = 0; i < 50; i++, Run(Step))
			Assert.Equal(scale, creature.transform.localScale);
	}

	[Fact]
	public void TwoTopLevelCreaturesEndTheGameAndResetTheItem()
	{
		Start();
		// Merging two level-5 creatures, the top, ends the game instead of making a new level.
		Data(0).itemsData[5].count = 3;
		Data(0).maxLevel = 5;
		Data(0).itemsData[0].buyCount = 3;
		Play(0);
		var both = Creatures(5);
		Touch("press", both[0]);
		Touch("release", both[1]);
		Assert.Equal("Game over.\nStart again?", game.rxPopup.messageText.text);
		// OK resets type 0 to maxLevel 1 with no coins, no purchases and no level-5 creatures,
		// saves it and returns to the main screen.
		Do("click btnOk", "wait 0.5");
		Assert.Equal(new[] { true, false, false }, Screens());
		var saved = Saved().typeData[0];
		Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { saved.maxLevel, saved.coin, saved.itemsData[0].buyCount, saved.itemsData[5].count });
		Play(0);
		Assert.Empty(Creatures(5));
	}

	[Fact]
	public void LeavingThePlayScreenSavesAndTheNextStartRestores()
	{
		Start();
		var mode = Play(0);
		// btnTest spawns a level-3 creature, which raises maxLevel to 3.
		Do("click btnTest");
		mode.currentCoin.Value = 99;
		Do("click btnBack", "wait 0.5");
		Restart();
		// Leaving the play screen saved the creature, the new top and the 99 coins, and a fresh
		// run restores all three.
		Assert.Equal(new[] { 1, 3, 99 }, new[] { Data(0).itemsData[3].count, Data(0).maxLevel, Data(0).coin });
		Play(0);
		Assert.Single(Creatures(3));
		Assert.Equal("99", TextOf("coin"));
	}

	[Fact]
	public void TestButtonSpawnsALevelThreeCreature()
	{
		Start();
		Play(0);
		Do("click btnTest");
		Assert.Single(Creatures(3));
	}

	[Fact]
	public void TutorialGoesFromOpeningABoxToMergingToTheShop()
	{
		Start();
		Data(0).itemsData[0].count = 2;
		var mode = Play(0);
		// Opening each box moves the tutorial to state 1.
		Assert.Equal(0, mode.tutor.state.Value);
		foreach (var box in Creatures(0))
		{
			Touch("press", box);
			Touch("release", box);
			Run(0.8f);
			Assert.Equal(1, mode.tutor.state.Value);
		}
		var both = Creatures(1);
		Touch("press", both[0]);
		Touch("release", both[1]);
		// Merging the two level-1 creatures moves it to state 2 once 1.6 s have passed.
		Run(1.6f);
		Assert.Equal(2, mode.tutor.state.Value);
		// Confirming the new item and opening the shop ends the tutorial, stores 3 in the tutor
		// pref and hides the tutorial.
		Do("click btnNewItemOk", "wait 0.1", "click BtnShop", "wait 0.5");
		Assert.Equal(3, PlayerPrefs.GetInt("tutor"));
		Assert.False(mode.tutor.gameObject.activeSelf);
	}

	[Fact]
	public void ZoneChecksFollowTheZoneCornersAndTheVisibleLevel()
	{
		Start();
		var mode = Play(0);
		// Twenty positions from GetPosZone(1) are checked, and each lies inside zone 1.
		for (int i = 0; i < 20; i++)
			Assert.True(mode.CheckPosZone(mode.GetPosZone(1), 1));
		// A zone-0 position is not inside zone 1.
		Assert.False(mode.CheckPosZone(mode.GetPosZone(0), 1));
		// A point 0.1 above zone 0's top-left corner already falls outside zone 0.
		Assert.False(mode.CheckPosZone(game.db.zones[0].leftUpTrans.position + Vector3.up * .1f, 0));
		// On level 0, x = 500 is visible and x = 600 is not. After switching to level 1, x = 600
		// is visible.
		Assert.True(mode.CheckSeeZone(new Vector3(500, 0)));
		Assert.False(mode.CheckSeeZone(new Vector3(600, 0)));
		mode.currentLevel.Value = 1;
		Assert.True(mode.CheckSeeZone(new Vector3(600, 0)));
	}
}
