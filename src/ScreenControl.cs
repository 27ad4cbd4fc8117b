/*
 * Turns pointer input on this object's Image into picking up and dragging VItem objects in world
 * space, and publishes the results through static streams. A press selects the nearest eligible
 * VItem. A sampled drag tweens it while keeping the grab offset. A release reports the nearest
 * other eligible VItem of the same type as the drop target. Subscriptions are rebuilt on each
 * enable and cleared on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScreenControl : MonoBehaviour
{
    /// <summary>
    /// Static, so all instances and listeners share one press state and one set of event streams.
    /// </summary>
    public static BoolReactiveProperty isDown = new BoolReactiveProperty();
    public static Subject<VItem> downItemEvent = new Subject<VItem>();
    public static Subject<VItem> upItemEvent = new Subject<VItem>();
    public static Subject<Vector2> dragItemEvent = new Subject<Vector2>();

    public VItem selectedItem;
    public VItem reactItem;
    public Vector3 itemDownPos;
    public Vector3 pointStart;

    public float range = 1;

    Image image;

    CompositeDisposable dis;

    void OnEnable()
    {
        dis = new CompositeDisposable();
        if (!image)
        {
            image = GetComponent<Image>();
        }

        isDown.Value = false;

        image.OnPointerDownAsObservable().Subscribe(e =>
        {
            isDown.Value = true;

            VItem item = NearestObject(Pos(e));
            selectedItem = item;

            // Pressing empty space still sets isDown but leaves selectedItem null, so the drag and
            // release handlers then do nothing.
            if (item == null)
            {
                return;
            }

            pointStart = Pos(e);
            itemDownPos = selectedItem.transform.position;

            downItemEvent.OnNext(item);
        }).AddTo(dis);

        image.OnPointerUpAsObservable().Subscribe(e =>
        {
            isDown.Value = false;

            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.isFixed == true)
            {
                return;
            }

            // Passing the held item's type limits the drop target to the same numberTypeItem, and
            // NearestObject skips the held item itself.
            VItem item = NearestObject(Pos(e), selectedItem.numberTypeItem);
            reactItem = item;
            if (item != null)
            {
                upItemEvent.OnNext(item);
            }

            selectedItem = null;
            reactItem = null;

        }).AddTo(dis);

        image.OnDragAsObservable().Sample(TimeSpan.FromSeconds(0.05f)).Subscribe(e =>
        {
            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.isFixed == true)
            {
                return;
            }

            // Keeps the grab offset over a 0.1 s tween: an item at (2,3) pressed at (2.5,3) moves
            // toward (3.5,3) when the pointer reaches (4,3).
            selectedItem.transform.DOMove(Pos(e) + itemDownPos - pointStart, 0.1f);
            dragItemEvent.OnNext(Pos(e));

        }).AddTo(dis);
    }

    /// <summary>
    /// typeItem 0 accepts any type. The point is shifted one unit down and compared in x and y
    /// only. r starts at range and shrinks to each accepted distance, so with range 1 and items at
    /// 0.8 then 0.5 the second wins, and an equal later distance also wins.
    /// </summary>
    VItem NearestObject(Vector3 pos, int typeItem = 0)
    {
        List<VItem> items = FindObjectsOfType<VItem>().ToList();
        int val = -1;
        float r = range;
        pos+=Vector3.down;

        for (int i = 0; i < items.Count; i++)
        {
            float distance = Vector2.Distance(pos, items [i].transform.position);
            if (distance > r)
            {
                continue;
            }

            if (selectedItem != null)
            {
                if (selectedItem == items [i])
                {
                    continue;
                }
            }

            if (typeItem != 0)
            {
                if (items [i].numberTypeItem != typeItem)
                {
                    continue;
                }
            }

            if (items [i].isEngaged == true)
            {
                continue;
            }

            if (items [i].isUseScreenControl == false)
            {
                continue;
            }

            val = i;
            r = distance;
        }

        return val < 0 ? null : items [val];
    }

    Vector3 Pos(PointerEventData e)
    {
        return Camera.main.ScreenToWorldPoint(e.position);
    }

    void OnDisable()
    {
        dis.Clear();
    }

}
