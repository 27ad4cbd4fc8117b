/*
 * Drives a three-step tutorial pointer whose progress is an integer saved under the "tutor" key.
 * Each state change hides the pointer image, saves the state and starts that step's watcher. A
 * step advances the state itself when it sees its goal, and any value of 3 or more deactivates the
 * object. Watchers stop through TakeWhile on the state and are all disposed in OnDisable.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class Tutor : MonoBehaviour
{
    public RectTransform imageRect;
    public IntReactiveProperty state; 
    
    CompositeDisposable dis;
    
    void OnEnable()
    {
        dis = new CompositeDisposable();
        // The state is loaded before subscribing, so the subscriber's immediate first call resumes
        // the saved step.
        state.Value = PlayerPrefs.GetInt("tutor", 0);
        state.Subscribe(x =>
        {
            imageRect.gameObject.SetActive(false);
            PlayerPrefs.SetInt("tutor", x);
            if (x==0) 
                T0();
            else if (x==1) 
                T1();
            else if (x==2) 
                T2();
            else 
                gameObject.SetActive(false);
        })
        .AddTo(dis);   
    }

    public void T0()
    {
        // Step 0 polls every 0.1 s and moves the pointer onto the last level-0 item found. It
        // advances once any item is above level 0.
        Observable.Interval(TimeSpan.FromSeconds(0.1f))
        .TakeWhile(_ => state.Value==0)
        .Subscribe(_ =>
        {
            var arrs = GameObject.FindObjectsOfType<ItemEvolution>();
            if (arrs != null )
            {
                var item = arrs.LastOrDefault(x => x.level.Value == 0);
                if (item != null)
                {
                    transform.DOMove(item.transform.position, 0.1f).SetEase(Ease.Linear);
                    imageRect.gameObject.SetActive(true);
                }
                var item1 = arrs.FirstOrDefault(x => x.level.Value > 0);
                if (item1 != null)
                {
                    state.Value = 1;
                }
            }    
        }).AddTo(dis);
    }
    
    public void T1()
    {
        // Step 1 polls every second. With two or more level-1 items, it jumps the pointer to the
        // first and slides it to the second; it advances once any item exceeds level 1.
        Observable.Interval(TimeSpan.FromSeconds(1))
        .TakeWhile(_ => state.Value==1)
        .Subscribe(_ =>
        {
            var arrs = GameObject.FindObjectsOfType<ItemEvolution>();
            if (arrs != null )
            {
                var levelOneCount = arrs.Count(x => x.level.Value == 1);

                if (levelOneCount>=2)
                {
                    var levelOneItems = arrs.Where(x => x.level.Value == 1).ToList();
                    if (levelOneItems!=null && levelOneItems.Count>1)
                    {
                        transform.position = levelOneItems[0].transform.position;
                        transform.DOMove(levelOneItems[1].transform.position, 0.5f).SetEase(Ease.Linear);
                    }

                    imageRect.gameObject.SetActive(true);
                }
                
                var item1 = arrs.FirstOrDefault(x => x.level.Value > 1);
                if (item1 != null)
                {
                    state.Value = 2;
                }
            }    
        }).AddTo(dis);
    }
    
    public void T2()
    {
        // GameObject.Find only returns active objects, so null here means "OpenNewItem" is missing
        // or already hidden, and the shop hint is shown at once.
        var item = GameObject.Find("OpenNewItem");
        if (item == null)
        {
            var shop = GameObject.Find("BtnShop");
            if (shop == null) return;
            transform.position = shop.transform.position + Vector3.left + Vector3.down*1.5f ;
            imageRect.gameObject.SetActive(true);
            // Opening the shop completes the tutorial.
            Game.instance.gameMode.shopPad.isOpen   
            .Where(b => b==true)
            .Subscribe(__ =>
            {
                state.Value = 3;
                
                gameObject.SetActive(false);
                
            }).AddTo(dis);
        }
        else
        {
            // Otherwise the shop hint waits until that object becomes inactive, and here the
            // pointer is offset one unit down instead of 1.5.
            item
            .ObserveEveryValueChanged(x => x.activeSelf)
            .Where(b => b==false)
            .Subscribe(_ =>
            {
                var shop = GameObject.Find("BtnShop");

                if (shop == null) return;
                transform.position = shop.transform.position + Vector3.left + Vector3.down;
                imageRect.gameObject.SetActive(true);
                Game.instance.gameMode.shopPad.isOpen   
                    .Where(b => b==true)
                    .Subscribe(__ =>
                    {
                        state.Value = 3;
                
                        gameObject.SetActive(false);
                
                    }).AddTo(dis);
            })
            .AddTo(dis);
           
        }
       
    }

    private void OnDisable()
    {
        // Clearing disposes every watcher; OnEnable then builds a fresh container and restarts
        // from the saved state.
        dis.Clear();
    }
}
