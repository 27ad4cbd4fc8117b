/*
 * Animates one item and makes it give coins, with the behaviour driven by reactive properties.
 * OnEnable finds the GameMode and subscribes to isIdle, isMove, level, the coin event and level
 * changes. The isIdle and isMove subscriptions start or stop looping tween schedules, and a level
 * change reloads the sprite, eyes rect, coin count and zone from the chosen setup. Idle tweens and
 * coin squashes play only while numZonePosition equals gameMode.currentLevel. OnDisable turns both
 * flags off, which stops the loops, and then disposes every subscription.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class ItemEvolution : MonoBehaviour
{
    public VItem item;

    [Header("Настройки Визуальные")]
    public float animationTime = 0.5f;
    public float minScale = 0.9f;
    public float maxScale = 1.1f;
    public float distanceMove = 40;
    
    [Header("Параметры")]
    public BoolReactiveProperty isIdle;//Пассивная анимация
    public BoolReactiveProperty isMove;
    public IntReactiveProperty level;//Порядковый номер элемента
    public int giveCoinCount;//Количество монет которое кидается
    public int numZonePosition;//позиция для при которой включается анимация

    /// <summary>
    /// Looked up only when not already set; every subscription below reads it, so a GameMode must
    /// exist when the item is enabled.
    /// </summary>
    GameMode gameMode;
    /// <summary>
    /// dis holds the long-lived subscriptions, while disIdle and disMove hold only the animation
    /// loops, so StopIdle and StopMove can cancel a loop without dropping the others.
    /// </summary>
    CompositeDisposable dis;
    CompositeDisposable disMove;
    CompositeDisposable disIdle;

    Sequence seqIdle;
    Sequence seqMove;

    private void OnEnable()
    {
        dis = new CompositeDisposable();
        disMove = new CompositeDisposable();
        disIdle = new CompositeDisposable();

        if (!gameMode)
        {
            gameMode = FindObjectOfType<GameMode>();
        }
        // A reactive property pushes its current value to each new subscriber, so setting isIdle
        // true here starts idle as soon as the subscription below is made.
        isIdle.Value = true;
        // The |= only forces moving on for level above 0; at level 0 the previous isMove value is
        // kept.
        isMove.Value |= level.Value > 0;

        item.numberTypeItem = level.Value;

        isIdle.Subscribe(b => {
            if (b)
            {
                IdleAnimation();
            }
            else
            {
                StopIdle();
            }
        }).AddTo(dis);
        isMove.Subscribe(b =>
        {
            if (b)
            {
                MoveAnimation();
            }
            else
            {
                StopMove();
            }
        }).AddTo(dis);

        // Levels are 1-based for the setup arrays: level 3 reads sprites[2], eyesRects[2] and
        // giveCoins[2], while the zone comes from numverZone[3].
        level.Where(x => x > 0).Subscribe(x => {
            item.numberTypeItem = x;
            item.TakeRes();

            var set = gameMode.game.db.setupItems[gameMode.game.choose];
            item.GetImage("image").sprite = set.sprites[x - 1];

            item.GetRect("eyes").sizeDelta = new Vector2(set.eyesRects[x - 1].width, set.eyesRects[x - 1].height);
            item.GetRect("eyes").anchoredPosition = new Vector2(set.eyesRects[x - 1].x, set.eyesRects[x - 1].y);

            giveCoinCount = set.giveCoins[x - 1];
            numZonePosition = set.numverZone[level.Value];

        }).AddTo(dis);

        // Items at level 0 ignore the coin event; others spawn giveCoinCount coins at their local
        // position.
        gameMode.eventGetCoin.Where(b => level.Value > 0).Subscribe(_ => {
            
            gameMode.SpawnCoin(transform.localPosition, giveCoinCount);
            CoinGiveAnimation();
        }).AddTo(dis);

        // Kills only the current jump; the timer chain in disMove keeps running and builds a new
        // jump on its next tick.
        gameMode.currentLevel.Subscribe(_ =>
        {
            if (seqMove != null)
            {
                seqMove.Kill();
            }
        }).AddTo(dis);
    }

    void IdleAnimation()
    {
        if (level.Value> 0)
        {
            // With animationTime 0.5 this is 0.5 to 0.7 s per half, and the interval is twice that
            // because each cycle is two halves of timeAn.
            float timeAn = animationTime + UnityEngine.Random.Range(0.0f, 0.2f);
            Observable.Interval(TimeSpan.FromSeconds(timeAn * 2))
                  .StartWith(0)
                  .TakeWhile(_ => isIdle.Value).Subscribe(_ => {
                      // seqIdle is replaced on each tick, so StopIdle can kill only the latest
                      // sequence; outside the active zone it stays empty.
                      seqIdle = DOTween.Sequence();

                      if (numZonePosition == gameMode.currentLevel.Value)
                      {
                          seqIdle
                                  .Append(transform.DOScaleY(minScale, timeAn).SetEase(Ease.InOutSine))
                                  .Join(transform.DOScaleX(maxScale, timeAn).SetEase(Ease.InOutSine))
                                  .Append(transform.DOScaleY(maxScale, timeAn).SetEase(Ease.InOutSine))
                                  .Join(transform.DOScaleX(minScale, timeAn).SetEase(Ease.InOutSine));
                      }
                  }).AddTo(disIdle);


        }
        else
        {
            // With animationTime 0.5 the delay is 1.0 to 1.5 s, so a hop repeats every 3.0 to 4.5
            // s after an initial 1.5 s wait; the hop itself lasts 3.3 times animationTime, 1.65 s.
            float delay = animationTime + UnityEngine.Random.Range(0.5f, 1.0f);
            Observable.Interval(TimeSpan.FromSeconds(delay * 3))
                .StartWith(0)
                .Delay(TimeSpan.FromSeconds(1.5f))
                .TakeWhile(_ => isIdle.Value).Subscribe(_ => {

                float randJump = UnityEngine.Random.Range(1.0f, 1.5f);


                seqIdle = DOTween.Sequence();
                if (numZonePosition == gameMode.currentLevel.Value)
                {
                    seqIdle
                            .Append(transform.DOScaleY(minScale, animationTime).SetEase(Ease.InOutSine))
                            .Join(transform.DOScaleX(maxScale, animationTime).SetEase(Ease.InOutSine))
                            .Join(transform.DOMoveY(transform.position.y + randJump, animationTime).SetEase(Ease.OutQuad))
                            .Append(transform.DOScaleY(maxScale, animationTime).SetEase(Ease.InOutSine))
                            .Join(transform.DOScaleX(minScale, animationTime).SetEase(Ease.InOutSine))
                            .Join(transform.DOMoveY(transform.position.y, animationTime).SetEase(Ease.InQuad))

                            .Append(transform.DOScaleY(minScale, animationTime * 0.5f).SetEase(Ease.InOutSine))
                            .Join(transform.DOScaleX(maxScale, animationTime * 0.5f).SetEase(Ease.InOutSine))

                            .Append(transform.DOScaleY(1.0f, animationTime * 0.8f).SetEase(Ease.InOutSine))
                            .Join(transform.DOScaleX(1.0f, animationTime * 0.8f).SetEase(Ease.InOutSine));
                }
            }).AddTo(disIdle);
        }
    }
    void MoveAnimation()
    {
        // Waits 2 to 3 s; if isMove is false when the timer fires, TakeWhile completes it and the
        // chain ends.
        Observable.Timer(TimeSpan.FromSeconds(2+UnityEngine.Random.value))
                .TakeWhile(_ => isMove.Value).Subscribe(_ => {
                    seqMove = DOTween.Sequence();
                    var db = gameMode.game.db;

                    if (!gameMode.isPlayAnimaChangeLevel)
                    {
                        // Jumps distanceMove units, as a relative offset, along the direction from
                        // the item toward the zone of its current level.
                        seqMove.Append(
                    transform.DOJump(((gameMode.GetPosZone(db.setupItems[gameMode.game.choose].numverZone[level.Value])) - transform.position).normalized* distanceMove, 0.3f, 1, animationTime).SetEase(Ease.InOutSine).SetRelative()
                    );
                    }


                    // Calls itself to schedule the next jump, adding a new timer to disMove each
                    // time.
                    MoveAnimation();
        }).AddTo(disMove);
    }
    private void CoinGiveAnimation()
    {
        if (numZonePosition != gameMode.currentLevel.Value)
        {
            return;
        }
        // Turning idle off kills the idle loop so the squash does not fight it; after 0.8 s,
        // double the squash's 0.4 s, idle restarts through its subscription.
        isIdle.Value = false;
        float timeCoin = 0.2f;
        var seq = DOTween.Sequence();
        seq
                .Append(transform.DOScaleY(minScale*0.7f, timeCoin).SetEase(Ease.InOutSine))
                .Join(transform.DOScaleX(maxScale, timeCoin).SetEase(Ease.InOutSine))
                .Append(transform.DOScaleY(1.0f, timeCoin).SetEase(Ease.InOutSine))
                .Join(transform.DOScaleX(1.0f, timeCoin).SetEase(Ease.InOutSine));

        Observable.Timer(TimeSpan.FromSeconds(timeCoin * 4))
             .Subscribe(_ => {
                 isIdle.Value = true;
             }).AddTo(dis);
    }


    void StopMove()
    {
        // Clear disposes the pending loop subscriptions before the running sequence is killed.
        disMove.Clear();
        if (seqMove != null)
        {
            seqMove.Kill();
        }
    }
    void StopIdle()
    {
        disIdle.Clear();
        if (seqIdle != null)
        {
            seqIdle.Kill();
        }
    }


    private void OnDisable()
    {
        // The flags are set while the subscriptions still exist, so StopIdle and StopMove run
        // before dis is cleared.
        isIdle.Value = false;
        isMove.Value = false;
        dis.Clear();
        disIdle.Clear();
        disMove.Clear();
    }
}
