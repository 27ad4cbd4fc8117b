/*
 * Binds a button to one of the shared Preferences toggles, chosen by type. Clicks flip the
 * setting, and the button's look follows the setting, so changes made elsewhere, such as the
 * camera/light interlock, also update it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VButtonSwitch : MonoBehaviour
{
    public enum ButtonType
    {
        sound,
        camera,
        vibro,
        light,
    }

    public ButtonType type;

    public List<Sprite> spriteList;
    private Button btn;
    private CompositeDisposable dis;
    void OnEnable()
    {
        dis = new CompositeDisposable();
        btn = GetComponent<Button>();
        
        if (type == ButtonType.sound)
        {
            rxBtn(Preferences.soundEnabled);
        }
        else if (type == ButtonType.camera)
        {
            rxBtn(Preferences.cameraEnabled);
        }
        else if (type == ButtonType.vibro)
        {
            rxBtn(Preferences.vibrationEnabled);
        }
        else if (type == ButtonType.light)
        {
            rxBtn(Preferences.lightEnabled);
        }
        
    }

    private void rxBtn(BoolReactiveProperty typeEnable)
    {
        btn.OnClickAsObservable()
            .Subscribe(_ =>
            {
                VSound.Click();
                
                
                typeEnable.Value = !typeEnable.Value;
            })
            .AddTo(dis);
        // The property emits its current value on subscribe, so the look is correct at once. With
        // two or more sprites, index 1 shows on and index 0 shows off; otherwise off is tinted
        // half grey.
        typeEnable.Subscribe(b =>
        {
            if (spriteList.Count > 1)
            {
                btn.image.sprite = spriteList[b == true ? 1 : 0];
            }
            else
            {
                btn.image.color = (b == true) ? new Color(1, 1, 1, 1) : new Color(.5f, .5f, .5f, 1);
            }
        }).AddTo(dis);
    }
    
    void OnDisable()
    {
        // Dropping both subscriptions here avoids duplicates when OnEnable runs again.
        dis.Clear();
    }
}
