/*
 * Plays a list of sprite frames on a UI image, holding each frame for a random time between its
 * min and max. It does this by scheduling one timer per frame, which advances the index and
 * schedules the next. Enabling restarts from frame 0 at full opacity, and disabling cancels the
 * pending timer.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VAnimator : MonoBehaviour
{
    public int loopCount;
    
    [HideInInspector] public Image image;
    [Serializable]
    public class Frame
    {
        public Sprite sprite;
        public float timeMin;
        public float timeMax;
    }
    public List<Frame> frameList;
    
    [HideInInspector] public int currentFrame = 0;
    [HideInInspector] public int currentLoopCount = 0;
    
    private CompositeDisposable dis;
    void OnEnable()
    {
        dis = new CompositeDisposable();
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        currentFrame = 0;
        currentLoopCount = 0;
        // Restores the opacity that an earlier fade-out left at zero.
        image.color = Color.white;
        PlayAnima();
    }

    void OnDisable()
    {
        StopAnima();
    }

    public void StopAnima()
    {
        dis.Clear();
    }
    public void PlayAnima()
    {
        image.sprite = frameList[currentFrame].sprite;
        
        Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.Range(frameList[currentFrame].timeMin, frameList[currentFrame].timeMax)))
            .Subscribe(_ =>
            {
                currentFrame++;
                if (currentFrame >= frameList.Count)
                {
                    currentFrame = 0;
                    currentLoopCount++;
                    // A loopCount of 0 repeats forever. Otherwise, after that many full passes the
                    // last frame fades out over 0.2 s and the object is deactivated; for example,
                    // 3 frames with loopCount 2 take six timers.
                    if (loopCount != 0 && currentLoopCount >= loopCount)
                    {
                        image.DOFade(0, 0.2f);
                        Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(__ =>
                        {
                            gameObject.SetActive(false);
                        }).AddTo(dis);
                        
                        return;
                    }
                }
                PlayAnima();
            }).AddTo(dis);
    }
}
