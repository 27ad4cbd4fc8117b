/*
 * A scene component that bridges to the Android alert and toast helper. It hooks the two
 * alert-button events while enabled, initialises the helper's shared instance at start and exposes
 * public methods that forward toast and alert requests to it. Both click handlers only write a
 * debug log line.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidExtras : MonoBehaviour
{

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means the static events stop calling this
    /// component while it is disabled.
    /// </summary>
    void OnEnable()
    {
        UnityAndroidExtras.onAlertViewButtonClicked += onAlertButtonClicked;
        UnityAndroidExtras.onAlertViewNegativeButtonClicked += onAlertNegativeButtonClicked;
    }

    void OnDisable()
    {
        UnityAndroidExtras.onAlertViewButtonClicked -= onAlertButtonClicked;
        UnityAndroidExtras.onAlertViewNegativeButtonClicked -= onAlertNegativeButtonClicked;
    }


    // Use this for initialization
    void Start()
    {
        // Init runs in Start, so it runs after OnEnable has already hooked the events.
        UnityAndroidExtras.instance.Init();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void showToast(string text)
    {
        UnityAndroidExtras.instance.makeToast(text, 1);
    }

    public void showAlertDialog(string alertText, string okText)
    {
        UnityAndroidExtras.instance.alert(alertText, okText);
    }

    /// <summary>
    /// Same as the two-argument overload but passes a cancel label as well, so the dialog can also
    /// raise the negative-button event.
    /// </summary>
    public void showAlertDialog(string alertText, string okText, string cancelText)
    {
        UnityAndroidExtras.instance.alert(alertText, okText, cancelText);
    }

    public void onAlertButtonClicked()
    {
        Debug.Log("positive clicked");
    }

    public void onAlertNegativeButtonClicked()
    {
        Debug.Log("negative clicked");
    }


}
