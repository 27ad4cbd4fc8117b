/*
 * Runs a merge game on a UI canvas: items sit in rectangular zones, pressing one pays coins,
 * releasing over another merges the pair into a higher level, and boxes open into new items.
 * OnEnable wires UniRx subscriptions to the static ScreenControl press and release streams and to
 * several timers, then rebuilds the field from the save data selected by game.choose. itemsDict,
 * mapping each on-field VItem to its ItemEvolution, is the shared state that merging, saving, draw
 * order and zone counting all read. A release uses itemE1, so it relies on the press handler
 * having run first. OnDisable disposes the subscriptions and saves progress.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMode : MonoBehaviour
{
    public Game game;
    [Header("Контроллеры")]
    public ScreenControl screen;
    [Header("Объекты Эволюции")]
    public Dictionary<VItem, ItemEvolution> itemsDict;
    /// <summary>
    /// Set on the press of a non-box item. itemE2 is set on release, and MergerItem combines the
    /// two into itemE1.
    /// </summary>
    public ItemEvolution itemE1;
    public ItemEvolution itemE2;
    [Header("Магазин")]
    public Transform itemShopTrans;
    public VPad shopPad;
    [Header("Зоны")]
    public RectTransform canvasRect;
    public RectTransform backgroundRect;
    public List<RectTransform> levelsRect;
    public List<Button> levelMoveBtns;
    [Header("Параметры")]
    public IntReactiveProperty currentCoin;
    public IntReactiveProperty currentLevel;
    /// <summary>
    /// One slot per zone, indexed by zone number and refilled by TakeCountItemInZone. Slot 0 limits
    /// how many boxes SpawnBox may add.
    /// </summary>
    public List<int> itemsCounter;
    /// <summary>
    /// True only during the 0.5 s panel slide started by ShowLevel.
    /// </summary>
    public bool isPlayAnimaChangeLevel;
    [Header("Новый элемент")]
    public GameObject popupNewItemObj;
    public VItem itemNewItem;
    [Header("Обучение")]
    public Tutor tutor;

    /// <summary>
    /// Holds the long-lived subscriptions. It is cleared in OnDisable and when a restart is
    /// confirmed.
    /// </summary>
    CompositeDisposable dis;
    /// <summary>
    /// Receives a value every timeForGetCoin seconds from the timer in rx.
    /// </summary>
    public Subject<bool> eventGetCoin = new Subject<bool>();

    private void Awake()
    {
        // Collections are created here, before OnEnable's SetStart fills them.
        dis = new CompositeDisposable();
        itemsDict = new Dictionary<VItem, ItemEvolution>();
        itemsCounter = new List<int>();
    }
    private void OnEnable()
    {
        // The pads found include inactive ones, and each is notified before the subscriptions
        // start.
        var pads = GetComponentsInChildren<VPad>(true);
        for (int i = 0; i < pads.Length; i++)
        {
            pads[i].OnEnableInScene();
        }
        rx();
        SetStart();
    }
    void rx()
    {
        #region Item
        ScreenControl.downItemEvent.Subscribe(x =>
        {
            // Zero or below marks a box, which is opened instead of being picked up.
            if (x.numberTypeItem > 0)
            {
                itemE1 = itemsDict[x];
                itemsDict[x].isMove.Value = false;
                // The payout uses integer division, so giveCoinCount 20 gives 2 coins and anything
                // below 7 gives 0.
                SpawnCoin(itemsDict[x].transform.localPosition, itemsDict[x].giveCoinCount / 7);
                // Each press waits for its own release; the ContainsKey check skips an item merged
                // or opened in the meantime.
                ScreenControl.isDown.Where(b => !b).Take(1).Subscribe(_ =>
                {
                    if (itemsDict.ContainsKey(x))
                    {
                        itemsDict[x].isMove.Value = true;
                        // The zone comes from numverZone indexed by the item's level. If the item
                        // is released above that zone's top edge, it slides down to it over 0.3 s.
                        if (itemsDict[x].transform.position.y > game.db.zones[game.db.setupItems[game.choose].numverZone[itemsDict[x].level.Value]].leftUpTrans.position.y)
                        {
                            itemsDict[x].transform.DOMoveY(game.db.zones[game.db.setupItems[game.choose].numverZone[itemsDict[x].level.Value]].leftUpTrans.position.y, .3f).SetEase(Ease.InQuad);
                        }
                    }
                }).AddTo(dis);
            }
            else
            {
                BoxItemOpen(itemsDict[x]);
            }
        }).AddTo(dis);
        ScreenControl.upItemEvent.Subscribe(x =>
         {
             itemE2 = itemsDict[x];
             // Levels below names.Count merge. An item already at names.Count can only trigger the
             // restart check.
             if (itemE2.level.Value < game.db.setupItems[game.choose].names.Count)
             {
                 MergerItem(itemE1, itemE2);
             }
             else
             {
                 CheckRestartLevel();
             }
         }).AddTo(dis);
        #endregion
        // Reorders sibling indices five times a second so that lower items draw over higher ones.
        Observable.Interval(TimeSpan.FromSeconds(.2f)).Subscribe(_ => SetZ()).AddTo(dis);
        // StartWith adds an immediate tick and Delay shifts every tick by 3 s, so the first box
        // arrives at 3 s and later ones every timeForGetBox seconds after that.
        Observable.Interval(TimeSpan.FromSeconds(game.db.timeForGetBox)).StartWith(0).Delay(TimeSpan.FromSeconds(3f)).Subscribe(_ => SpawnBox()).AddTo(dis);

        currentCoin.Subscribe(x => VTextValue.FindText("coin").value.Value = x).AddTo(dis);

        // The shop list is rebuilt each time the pad becomes shown.
        shopPad.isShow.Where(b => b).Subscribe(_ => ShowShop()).AddTo(dis);

        Observable.Interval(TimeSpan.FromSeconds(game.db.timeForGetCoin)).Subscribe(_ => eventGetCoin.OnNext(true)).AddTo(dis);
    }

    void SetStart()
    {
        // Collected once, as each item leaves the list of active children when it is hidden.
        var fieldItems = backgroundRect.GetComponentsInChildren<VItem>();
        // Hides everything that was left on the field before the saved state is restored.
        for (int i = 0; i < fieldItems.Length; i++)
        {
            fieldItems[i].gameObject.SetActive(false);
        }
        itemsCounter.Clear();
        // Resets itemsCounter to one zero per zone, before any spawn reads it.
        for (int i = 0; i < game.db.zones.Count; i++)
        {
            itemsCounter.Add(0);
        }
        isPlayAnimaChangeLevel = false;
        currentCoin.Value = game.dataSave.typeData[game.choose].coin;
        foreach (var item in itemsDict)
        {
            item.Value.gameObject.SetActive(false);
        }
        itemsDict.Clear();

        var data = game.dataSave.typeData[game.choose];
        // Each saved entry respawns count copies of its level. Level 0 entries come back as boxes
        // placed without the drop animation.
        for (int i = 0; i < data.itemsData.Count; i++)
        {
            for (int j = 0; j < data.itemsData[i].count; j++)
            {
                if (data.itemsData[i].level != 0)
                {
                    SpawnItem(GetPosZone(game.db.setupItems[game.choose].numverZone[data.itemsData[i].level]), data.itemsData[i].level, false);
                }
                else
                {
                    SpawnBox(true);
                }
            }
        }

        // ShowLevel(0, false) runs once at the first LateUpdate. It lays out the panels and starts
        // the music even when level 0 is already current.
        Observable.EveryLateUpdate().Take(1).Subscribe(_ => ShowLevel(0, false)).AddTo(dis);

        popupNewItemObj.SetActive(false);
        // The tutorial stays visible while the stored "tutor" counter is below 3.
        tutor.gameObject.SetActive(PlayerPrefs.GetInt("tutor", 0) < 3);
    }
    /// <summary>
    /// The timeline runs as follows. Both items are marked engaged and stopped, then slide to their
    /// local midpoint over 0.5 s. At 0.2 s an explosion plays one unit above their world midpoint.
    /// At 0.5 s b is hidden and removed, and a gains a level.
    /// </summary>
    void MergerItem(ItemEvolution a, ItemEvolution b)
    {
        a.item.isEngaged = true;
        b.item.isEngaged = true;
        a.isMove.Value = false;
        b.isMove.Value = false;
        Vector3 middlePos = (a.transform.localPosition + b.transform.localPosition) * .5f;
        Vector3 explosionPos = (a.transform.position + b.transform.position) * .5f + Vector3.up;
        a.transform.DOLocalMove(middlePos, .5f);
        b.transform.DOLocalMove(middlePos, .5f);
        VSound.Play("merger");
        Observable.Timer(TimeSpan.FromSeconds(.20f)).Subscribe(_ => Explosion(explosionPos));
        Observable.Timer(TimeSpan.FromSeconds(.50f)).Subscribe(_ =>
        {
            b.gameObject.SetActive(false);
            a.level.Value++;
            a.item.isEngaged = false;
            b.item.isEngaged = false;
            itemsDict.Remove(b.item);
            // If a lies outside the zone for its new level, it moves to a random point in that
            // zone, converted from world to parent-local space, over 1 s.
            if (!CheckPosZone(a.transform.position, game.db.setupItems[game.choose].numverZone[a.level.Value]))
            {
                a.transform.DOLocalMove(a.transform.parent.InverseTransformPoint(GetPosZone(game.db.setupItems[game.choose].numverZone[a.level.Value])), 1f);

            }
            TakeCountItemInZone();
            // Sprites and eye rects are indexed by level minus one, so reaching level 5 shows
            // sprites[4] in the popup.
            int maxLevel = GetMaxLevel();
            if (game.dataSave.typeData[game.choose].maxLevel < maxLevel)
            {
                game.dataSave.typeData[game.choose].maxLevel = maxLevel;
                var db = game.db.setupItems[game.choose];
                itemNewItem.TakeRes();
                itemNewItem.GetImage("image").sprite = db.sprites[maxLevel - 1];
                itemNewItem.GetRect("eyes").sizeDelta = new Vector2(db.eyesRects[maxLevel - 1].width, db.eyesRects[maxLevel - 1].height);
                itemNewItem.GetRect("eyes").anchoredPosition = new Vector2(db.eyesRects[maxLevel - 1].x, db.eyesRects[maxLevel - 1].y);
                popupNewItemObj.SetActive(true);
            }
        });
    }
    /// <summary>
    /// After 0.5 s a level-1 fruit appears where the box was, and the box is removed and hidden.
    /// With inBox left true, SpawnItem does not recount zones here.
    /// </summary>
    void BoxItemOpen(ItemEvolution a)
    {
        a.item.isEngaged = true;
        VSound.Play("level");
        Observable.Timer(TimeSpan.FromSeconds(.20f)).Subscribe(_ => Explosion(a.transform.position));
        Observable.Timer(TimeSpan.FromSeconds(.50f)).Subscribe(_ =>
        {
            SpawnItem(a.transform.position);
            a.item.isEngaged = false;
            itemsDict.Remove(a.item);
            a.gameObject.SetActive(false);
        });
    }
    public void Explosion(Vector3 pos)
    {
        var explosion = VPool.GetItem("explosion", true);
        explosion.transform.position = pos;
        // Time.time makes each pooled explosion's name distinct per frame.
        explosion.name = "explosion_" + Time.time;
    }
    public void SpawnCoin(Vector3 pos, int count)
    {
        // count / 10 clamped to 1..10 sets how many sprites fly: 2 coins give 1, 45 give 4, and
        // 300 give 10.
        int spriteCount = Mathf.Clamp(count / 10, 1, 10);
        // Coins are credited even when the spot is off-screen. Only the effects are skipped.
        currentCoin.Value += count;
        if (!CheckSeeZone(pos)) return;
        VSound.Play("coin");
        // The random interval is chosen once per call, so all sprites of one payout share it.
        Observable.Interval(TimeSpan.FromSeconds(UnityEngine.Random.Range(.02f, .07f))).StartWith(0).Take(spriteCount).Subscribe(_ =>
        {
            var m = VPool.GetItem("coin", true);
            m.transform.localPosition = pos + Vector3.up * 65f;
            Vector3 targetPos = UnityEngine.Random.Range(18f, 65f) * (UnityEngine.Random.value > .5f ? 1 : -1) * Vector3.right;
            float h = UnityEngine.Random.Range(130f, 228f);
            Sequence mySequence = DOTween.Sequence();
            // Each coin makes three shrinking hops sideways. The later targets read localPosition
            // when the sequence is built, so they are offsets from the spawn point.
            mySequence.Append(m.transform.DOLocalJump(targetPos * 2.5f + pos + Vector3.up * UnityEngine.Random.Range(-33f, 33f), h, 1, .6f).SetEase(Ease.InOutQuad))
                .Append(m.transform.DOLocalJump(targetPos * 3f + m.transform.localPosition, h * .33f, 1, .4f).SetEase(Ease.InOutQuad))
                .Append(m.transform.DOLocalJump(targetPos * 3.5f + m.transform.localPosition, h * .17f, 1, .3f).SetEase(Ease.InOutQuad));
        }).AddTo(dis);
        // After 0.2 s a label showing the amount rises 65 units and fades over 0.6 s, then is
        // hidden.
        Observable.Timer(TimeSpan.FromSeconds(.20f)).Subscribe(_ =>
        {
            float duration = .6f;
            var coinInfo = VPool.GetItem("coinInfo", true);
            coinInfo.transform.localPosition = pos + Vector3.up * 65f + Vector3.right * 100f;
            coinInfo.GetImage("self").color = Color.white;
            coinInfo.GetText("coinText").DOFade(1f, 0f);
            coinInfo.transform.DOLocalMoveY(coinInfo.transform.localPosition.y + 65f, duration).SetEase(Ease.InQuad);
            coinInfo.GetImage("self").DOFade(0f, duration).SetEase(Ease.InQuart);
            coinInfo.GetText("coinText").DOFade(0f, duration).SetEase(Ease.InQuart);
            coinInfo.GetText("coinText").text = count.ToString();
            Observable.Timer(TimeSpan.FromSeconds(duration)).Subscribe(__ => coinInfo.gameObject.SetActive(false));
        }).AddTo(dis);
    }
    public void SpawnBox(bool isReturn = false)
    {
        // The limit counts all items in zone 0, not only boxes.
        if (itemsCounter[0] >= game.db.itemsMaxInScreenCount) return;
        float animaDuration = 1.0f;
        var item = VPool.GetItem("box", false);
        item.transform.localScale = Vector3.one;
        // The drop-in bounce is used only for timer-spawned boxes while panel 0 is on screen.
        if (isReturn || currentLevel.Value != 0)
        {
            item.transform.position = GetPosZone(0);
        }
        else
        {
            Vector3 newPos = GetPosZone(0);
            item.transform.position = newPos + Vector3.up * 15f;
            item.transform.DOMoveY(newPos.y, animaDuration).SetEase(Ease.OutBounce);
        }
        // A reused pooled object may already be a key, and adding it again would throw.
        if (!itemsDict.ContainsKey(item))
        {
            itemsDict.Add(item, item.GetComponent<ItemEvolution>());
        }
        item.gameObject.SetActive(true);
        TakeCountItemInZone();
    }
    public void SpawnItem(Vector3 pos, int level = 1, bool inBox = true)
    {
        var item = VPool.GetItem("fruit", false);
        item.transform.position = pos;
        if (!itemsDict.ContainsKey(item))
        {
            itemsDict.Add(item, item.GetComponent<ItemEvolution>());
        }
        // The level is set before activation, so the item appears already at that level.
        itemsDict[item].level.Value = level;
        itemsDict[item].isMove.Value = true;
        item.gameObject.SetActive(true);
        // When the item comes from a box, the zone recount is skipped here.
        if (!inBox)
        {
            TakeCountItemInZone();
        }
    }
    public void SetZ()
    {
        List<Transform> items = new List<Transform>();
        foreach (var item in itemsDict)
        {
            items.Add(item.Key.transform);
        }
        // Sorting ascending by y and then reversing puts the highest item at sibling index 0,
        // which draws first, underneath.
        items.Sort((x, y) => x.position.y.CompareTo(y.position.y));
        items.Reverse();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetSiblingIndex(i);
        }
    }
    public void Save()
    {
        var data = game.dataSave.typeData[game.choose];
        data.coin = currentCoin.Value;
        // The loop runs from 0 to names.Count inclusive, so itemsData needs names.Count + 1
        // entries indexed by level. Index 0 counts boxes.
        for (int i = 0; i <= game.db.setupItems[game.choose].names.Count; i++)
        {
            int count = itemsDict.Count(x => x.Value.level.Value == i);
            data.itemsData[i].count = count;
            if (i > data.maxLevel && count != 0)
            {
                data.maxLevel = i;
            }
        }
        game.SaveProgress(game.dataSave);
    }
    /// <summary>
    /// Returns the highest level on the field that beats the saved maxLevel, or 1 if none does.
    /// With a saved value of 4, items at levels 2 and 5 give 5, and items up to level 4 give 1.
    /// </summary>
    public int GetMaxLevel()
    {
        var data = game.dataSave.typeData[game.choose];
        int max = 1;
        for (int i = 0; i <= game.db.setupItems[game.choose].names.Count; i++)
        {
            int count = itemsDict.Count(x => x.Value.level.Value == i);
            if (i > data.maxLevel && count != 0)
            {
                max = i;
            }
        }
        return max;
    }
    public void ShowShop()
    {
        // Collected once, as each entry leaves the list of active children when it is hidden.
        var shopItems = itemShopTrans.GetComponentsInChildren<VItem>();
        for (int i = 0; i < shopItems.Length; i++)
        {
            shopItems[i].gameObject.SetActive(false);
        }
        // Save runs only when the field has items. Otherwise the shop reads the stored counts as
        // they are.
        if (itemsDict.Count > 0)
        {
            Save();
        }
        var ds = game.dataSave.typeData[game.choose];
        DataBase.EvolutionSetup db = game.db.setupItems[game.choose];
        // Entries offered equal maxLevel − 1 clamped to 1..shopSprites.Count, so maxLevel 2 shows
        // 1 entry and maxLevel 5 shows 4.
        for (int i = 0; i < Mathf.Clamp(ds.maxLevel - 1, 1, db.shopSprites.Count); i++) //До макс уровня - 1 доступных элементов.
        {
            // ii is a per-iteration copy captured by the click handler.
            int ii = i;
            var itm = VPool.GetItem("itemShop", false);
            // Price grows geometrically with purchases. A base of 100, a factor of 1.15 and 2
            // purchases give 132 after truncation.
            int cst = (int)(db.costs[i] * Mathf.Pow(game.db.increaseCostK, ds.itemsData[i].buyCount));
            itm.TakeRes();
            itm.isActive.Value = true;
            itm.GetImage("icon").sprite = db.shopSprites[i];
            itm.GetText("nameItem").text = Game.lang == Game.LanguageApp.en ? db.names[i] : db.namesRU[i];
            itm.GetText("profitText").text = (db.giveCoins[i] / game.db.timeForGetCoin).ToString("F2") + " " + (Game.lang == Game.LanguageApp.en ? "coin/sec" : "монет/сек");
            itm.GetText("buyText").text = ds.itemsData[i].buyCount + (Game.lang == Game.LanguageApp.en ? " purchased" : " куплено");
            itm.GetText("cost").text = cst + string.Empty;
            itm.gameObject.SetActive(true);
            // TakeUntilDisable ends this handler when the entry is hidden, so a reused pooled
            // entry does not keep old handlers.
            itm.GetBtn("CoinPad").OnPointerClickAsObservable().TakeUntilDisable(itm.gameObject).Subscribe(_ =>
            {
                if (currentCoin.Value >= cst)
                {
                    VSound.Click();
                    currentCoin.Value -= cst;
                    ds.coin = currentCoin.Value;
                    ds.itemsData[ii].buyCount++;
                    // Entry i buys an item of level i + 1 placed in that level's zone.
                    SpawnItem(GetPosZone(db.numverZone[ii + 1]), ii + 1, false);
                    Save();
                    // Rebuilding the list refreshes prices and purchase counts.
                    ShowShop();
                }
                else
                {
                    game.adsDisposible.Clear();
                    // Without enough coins, the popup receives the shortfall. A finished ad then
                    // adds coin × coinKAds, but never less than coinForAds.
                    game.rxPopup.init(1, cst - currentCoin.Value);
                    game.rxPopup.getResult.Where(r => r == ShowResult.Finished).Take(1).Subscribe(__ =>
                    {
                        currentCoin.Value += Mathf.Clamp((int)(currentCoin.Value * game.db.coinKAds), game.db.coinForAds, int.MaxValue);
                        ds.coin = currentCoin.Value;
                        Save();
                        game.rxPopup.gameObject.SetActive(false);
                        VSound.Play("coinAds");
                    }).AddTo(game.adsDisposible);
                }
            }).AddTo(dis);
        }
    }
    public void btnShowLevel(int num)
    {
        VSound.Click();
        ShowLevel(num);
    }
    /// <summary>
    /// Lays the panels side by side one canvas width apart. The background is moved left by num
    /// widths to show panel num.
    /// </summary>
    void ShowLevel(int num, bool withAnima = true)
    {
        //Позиционирование уровней
        float canvasSizeX = canvasRect.sizeDelta.x;
        for (int i = 0; i < levelsRect.Count; i++)
        {
            levelsRect[i].localPosition = Vector3.right * canvasSizeX * i;
        }

        //Проигрывание музыки
        VSound.Pause("music1");
        VSound.Pause("music2");
        // The track name is "music" plus num + 1, so panel 0 plays music1.
        VSound.Play("music" + (num + 1), true, true, false);

        // With no animation requested and the panel already current, only the layout and music
        // steps above take effect.
        if (num == currentLevel.Value && !withAnima) return;
        if (withAnima)
        {
            isPlayAnimaChangeLevel = true;
            backgroundRect.DOLocalMoveX(-canvasSizeX * num, .5f);
        }
        else
        {
            backgroundRect.localPosition = Vector3.left * canvasSizeX * num;
        }
        foreach (var item in levelMoveBtns)
        {
            item.gameObject.SetActive(true);
        }
        // Hides the button for the panel now shown and re-enables every other button.
        levelMoveBtns[num].gameObject.SetActive(false);
        currentLevel.Value = num;
        if (withAnima)
        {
            // The flag clears after 0.5 s, matching the slide duration.
            Observable.Timer(TimeSpan.FromSeconds(.5f)).Subscribe(_ => isPlayAnimaChangeLevel = false).AddTo(dis);
        }
    }
    public void TakeCountItemInZone()
    {
        for (int i = 0; i < game.db.zones.Count; i++)
        {
            // Each zone is recounted with a full scan of itemsDict.
            itemsCounter[i] = itemsDict.Count(x => x.Value.numZonePosition == i);
        }
    }
    public Vector3 GetPosZone(int numZone)
    {
        // Picks a uniform random point between the zone's two corner transforms. z is 0.
        return new Vector3(UnityEngine.Random.Range(game.db.zones[numZone].leftUpTrans.position.x, game.db.zones[numZone].rightDownTrans.position.x), UnityEngine.Random.Range(game.db.zones[numZone].leftUpTrans.position.y, game.db.zones[numZone].rightDownTrans.position.y));
    }
    public bool CheckPosZone(Vector3 pos, int numZone)
    {
        // A position is inside when its x lies between the two corners' x values and its y lies
        // between rightDown's y and leftUp's y.
        if (game.db.zones[numZone].leftUpTrans.position.x > pos.x || game.db.zones[numZone].rightDownTrans.position.x < pos.x)
            return false;
        if (game.db.zones[numZone].leftUpTrans.position.y < pos.y || game.db.zones[numZone].rightDownTrans.position.y > pos.y)
            return false;
        return true;
    }
    public bool CheckSeeZone(Vector3 posLocal)
    {
        // The visible window is one canvas wide and centred at currentLevel × width. With a width
        // of 1080 on panel 1, local x from 540 to 1620 counts as visible.
        if (posLocal.x < -canvasRect.sizeDelta.x * .5f + canvasRect.sizeDelta.x * currentLevel.Value) return false;
        if (posLocal.x > canvasRect.sizeDelta.x * .5f + canvasRect.sizeDelta.x * currentLevel.Value) return false;
        return true;
    }
    public void CheckRestartLevel()
    {
        // A restart is offered only when two or more items are at the top level.
        int max = itemsDict.Values.Count(x => x.level.Value == game.db.setupItems[game.choose].names.Count);
        if (max > 1)
        {
            game.adsDisposible.Clear();
            game.rxPopup.init(4);
            game.rxPopup.isPressedOkBtn.Where(b => b).Take(1).Subscribe(__ =>
            {
                currentCoin.Value = 0;
                game.dataSave.typeData[game.choose].maxLevel = 1;
                foreach (var m in game.dataSave.typeData[game.choose].itemsData)
                {
                    m.buyCount = 0;
                }
                // After confirmation, coins, maxLevel and purchase counts are reset and itemsDict
                // is emptied, so any later Save writes zero item counts.
                itemsDict.Clear();
                game.dataSave.typeData[game.choose].coin = 0;
                dis.Clear();
                game.rxPopup.gameObject.SetActive(false);
                game.btnBack();
            }).AddTo(game.adsDisposible);
        }
    }
    private void OnDisable()
    {
        // Subscriptions stop before the state is saved.
        dis.Clear();
        Save();
        VSound.DestroyAllSounds();
    }
    public void btnTest()
    {
        // Places a level-3 item in zone 0 and updates the zone counts.
        SpawnItem(GetPosZone(0), 3, false);
    }
}
