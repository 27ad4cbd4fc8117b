/*
 * Holds four global on/off settings as reactive properties backed by PlayerPrefs. Each
 * subscription made in the static constructor first loads the stored value, then writes every
 * later change back as 1 or 0.
 */
using UniRx;
using UnityEngine;

public class Preferences
{
    public static BoolReactiveProperty soundEnabled;
    public static BoolReactiveProperty vibrationEnabled;
    public static BoolReactiveProperty cameraEnabled;
    public static BoolReactiveProperty lightEnabled;
    
    static Preferences()
    {
        soundEnabled = new BoolReactiveProperty(true);
        vibrationEnabled = new BoolReactiveProperty(true);
        cameraEnabled = new BoolReactiveProperty(false);
        lightEnabled = new BoolReactiveProperty(true);
        // DoOnSubscribe runs before the property delivers its current value, so the stored setting
        // replaces the default and is immediately written back.
        soundEnabled.DoOnSubscribe(() => soundEnabled.Value = PlayerPrefs.GetInt("SoundEnabled", 1) > 0).Select(b => b ? 1 : 0).Subscribe(i => PlayerPrefs.SetInt("SoundEnabled", i));
        vibrationEnabled.DoOnSubscribe(() => vibrationEnabled.Value = PlayerPrefs.GetInt("VibrationEnabled", 1) > 0).Select(b => b ? 1 : 0).Subscribe(i => PlayerPrefs.SetInt("VibrationEnabled", i));
        cameraEnabled.DoOnSubscribe(() => cameraEnabled.Value = PlayerPrefs.GetInt("CameraEnabled", 0) > 0).Select(b => b ? 1 : 0).Subscribe(i =>
        {
            PlayerPrefs.SetInt("CameraEnabled", i);
            // Camera and light exclude each other. Turning the camera on while the light is on
            // sets light to false, and light's own subscriber then stores 0. Turning the camera
            // off leaves light unchanged.
            lightEnabled.Value &= !cameraEnabled.Value;
        });
        lightEnabled.DoOnSubscribe(() => lightEnabled.Value = PlayerPrefs.GetInt("LightEnabled", 1) > 0).Select(b => b ? 1 : 0).Subscribe(i =>
        {
            PlayerPrefs.SetInt("LightEnabled", i);
            cameraEnabled.Value &= !lightEnabled.Value;
        });
    }
    
    
}
