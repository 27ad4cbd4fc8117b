/*
 * Captures the whole screen or one UI panel at the end of a frame. On Android it then uses JNI
 * either to share the capture as a PNG through an ACTION_SEND chooser or to insert it into the
 * device gallery, and it can also send plain text or an audio file. The public methods start a
 * capture or a coroutine, and each coroutine waits for the end of the frame before calling Java.
 * Obsolete-API warnings are suppressed for the whole file.
 */
#pragma warning disable 618

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Advertisements;

public class Share : MonoBehaviour
{
    /// <summary>
    /// Holds the last panel capture until the next one replaces it. Full-screen captures do not
    /// update it and are destroyed once used.
    /// </summary>
    public Texture2D tex2D;
    /// <summary>
    /// Cached activity used by SaveImageToGallery; it is filled on the first read of Activity and
    /// never refreshed.
    /// </summary>
    private static AndroidJavaObject _activity;
    const string MediaStoreImagesMediaClass = "android.provider.MediaStore$Images$Media";

    /// <summary>
    /// Builds a text/plain ACTION_SEND intent and starts it on the current activity directly,
    /// without a chooser.
    /// </summary>
    IEnumerator ShareAndroidText(string text)
    {
        yield return new WaitForEndOfFrame();
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    /// <summary>
    /// Writes the PNG under filename, replacing any earlier file with that name. It then opens a
    /// chooser titled Share that carries the text and, when Java can see the file, its URI as the
    /// stream.
    /// </summary>
    IEnumerator SaveAndShare(string text, Texture2D texture, string filename)
    {
        yield return new WaitForEndOfFrame();
        // Convert texture to bytes
        var bytes = texture.EncodeToPNG();
        if (texture != tex2D) Destroy(texture);

        // Save file to the persistent data directory
        var path = Application.persistentDataPath + "/" + filename + ".png";
        File.WriteAllBytes(path, bytes);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
        // The stream extra is added only if the written file exists; otherwise the intent carries
        // just the text.
        bool fileExist = fileObject.Call<bool>("exists");
        Debug.Log("File exist : " + fileExist);
        if (fileExist)
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        }

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
        currentActivity.Call("startActivity", jChooser);

    }

    /// <summary>
    /// The filename becomes the gallery title, and path is passed as the image description rather
    /// than as a location. The toast needs an AndroidExtras component on the same object.
    /// </summary>
    IEnumerator Save(string path, Texture2D texture, string filename)
    {
        yield return new WaitForEndOfFrame();
        SaveImageToGallery(texture, filename, path);
        if (texture != tex2D) Destroy(texture);

        GetComponent<AndroidExtras>().showToast(LanguageController.GetString("saved"));
    }

    /// <summary>
    /// Returns the string that insertImage gives back, unchanged; Save ignores it.
    /// </summary>
    public static string SaveImageToGallery(Texture2D texture2D, string title, string description)
    {
        using (AndroidJavaClass mediaClass = new AndroidJavaClass(MediaStoreImagesMediaClass))
        {
            using (AndroidJavaObject contentResolver = Activity.Call<AndroidJavaObject>("getContentResolver"))
            {
                AndroidJavaObject image = Texture2DToAndroidBitmap(texture2D);
                return mediaClass.CallStatic<string>("insertImage", contentResolver, image, title, description);
            }
        }
    }

    /// <summary>
    /// Reaches a Java Bitmap by a PNG round trip: the texture is encoded in C# and BitmapFactory
    /// decodes the full byte array.
    /// </summary>
    public static AndroidJavaObject Texture2DToAndroidBitmap(Texture2D texture2D)
    {
        byte[] encoded = texture2D.EncodeToPNG();
        using (AndroidJavaClass bf = new AndroidJavaClass("android.graphics.BitmapFactory"))
        {
            return bf.CallStatic<AndroidJavaObject>("decodeByteArray", encoded, 0, encoded.Length);
        }
    }

    public static AndroidJavaObject Activity
    {
        get
        {
            if (_activity == null)
            {
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return _activity;
        }
    }

    // Share text and audio
    IEnumerator ShareTextAudio(string text, string path)
    {
        // Sends the audio at path without a chooser. If Java cannot find a file at that path, only
        // the text is sent.
        yield return new WaitForEndOfFrame();
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "audio/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
        bool fileExist = fileObject.Call<bool>("exists");
        Debug.Log("File exist : " + fileExist);
        if (fileExist)
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        }
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    /// <summary>
    /// In the editor only a log line is written; on a device the text intent starts after the frame
    /// ends.
    /// </summary>
    public void OnShareSimpleText(string text)
    {
        // Call from editor
        if (Application.isEditor)
        {
            Debug.Log("Share with image");
        }
        else
        {
            StartCoroutine(ShareAndroidText(text));
        }
    }

    // Share text and image
    public void OnShareTextWithImage(string text, string filename, RectTransform rt)
    {
        // A null rt captures the full screen; otherwise only the panel's pixels are read.
        if (rt)
        {
            // xK and yK convert canvas units to pixels using the CanvasUI size. With a 1080x1920
            // screen and a 540x960 canvas both are 2. A 400x300 panel at local (0,100) then reads
            // 800x600 pixels starting at x = 1080 - 540 + 0 - 400 = 140 and y = 1920 - 960 + 200 -
            // 300 = 860, measured from the bottom-left. The panel's localPosition is treated as
            // its offset from the screen centre.
            float yK = Screen.height / GameObject.Find("CanvasUI").GetComponent<RectTransform>().sizeDelta.y;
            float xK = Screen.width / GameObject.Find("CanvasUI").GetComponent<RectTransform>().sizeDelta.x;
            var width = Mathf.FloorToInt(rt.rect.width * xK);
            var hight = Mathf.FloorToInt(rt.rect.height * yK);

            // Waiting for the end of the frame lets ReadPixels copy the fully rendered frame, and
            // Take(1) makes the capture happen once.
            Observable.EveryEndOfFrame().Take(1)
                      .SelectMany(_ => Observable.Return(new Texture2D(width, hight)))
                      .Do(t => t.ReadPixels(new Rect(Screen.width - Screen.width / 2 +
                      Mathf.FloorToInt(rt.localPosition.x * xK) - width / 2,
                       Screen.height - Screen.height / 2 +
                       Mathf.FloorToInt(rt.localPosition.y * yK) - hight / 2, width, hight), 0, 0))
                      .Do(t => t.Apply())
                      .Do(t => { if (tex2D) Destroy(tex2D); tex2D = t; })
                      .Subscribe(t => StartCoroutine(SaveAndShare(text, t, filename)));
        }
        else
        {
            Observable.EveryEndOfFrame().Take(1)
                      .SelectMany(_ => Observable.Return(new Texture2D(Screen.width, Screen.height)))
                      .Do(t => t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0))
                      .Do(t => t.Apply())
                      .Subscribe(t => StartCoroutine(SaveAndShare(text, t, filename)));
        }

    }

    /// <summary>
    /// Uses the same panel or full-screen capture as OnShareTextWithImage, but sends the texture to
    /// the gallery through Save instead of sharing it.
    /// </summary>
    public void OnSaveImage(string path, string filename, RectTransform rt)
    {
        if (rt)
        {
            float yK = Screen.height / GameObject.Find("CanvasUI").GetComponent<RectTransform>().sizeDelta.y;
            float xK = Screen.width / GameObject.Find("CanvasUI").GetComponent<RectTransform>().sizeDelta.x;
            var width = Mathf.FloorToInt(rt.rect.width * xK);
            var hight = Mathf.FloorToInt(rt.rect.height * yK);
            Observable.EveryEndOfFrame().Take(1)
                      .SelectMany(_ => Observable.Return(new Texture2D(width, hight)))
                      .Do(t => t.ReadPixels(new Rect(Screen.width - Screen.width / 2 +
                      Mathf.FloorToInt(rt.localPosition.x * xK) - width / 2,
                       Screen.height - Screen.height / 2 +
                       Mathf.FloorToInt(rt.localPosition.y * yK) - hight / 2, width, hight), 0, 0))
                      .Do(t => t.Apply())
                      .Do(t => { if (tex2D) Destroy(tex2D); tex2D = t; })
                      .Subscribe(t => StartCoroutine(Save(path, t, filename)));
        }
        else
        {
            Observable.EveryEndOfFrame().Take(1)
                      .SelectMany(_ => Observable.Return(new Texture2D(Screen.width, Screen.height)))
                      .Do(t => t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0))
                      .Do(t => t.Apply())
                      .Subscribe(t => StartCoroutine(Save(path, t, filename)));
        }

    }

    /// <summary>
    /// In the editor only a log line is written; on a device the audio share starts after the frame
    /// ends.
    /// </summary>
    public void OnShareTextWithAudio(string text, string path)
    {
        // Call from editor
        if (Application.isEditor)
        {
            Debug.Log("Share with audio");
        }
        else
        {
            StartCoroutine(ShareTextAudio(text, path));
        }
    }
}
