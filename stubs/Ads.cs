// Stand-ins for the ad services the game calls: Unity Ads (UnityEngine.Advertisements) and the
// AdMob types (GoogleMobileAds.Api). Nothing is shown: each ad is logged, and a rewarded ad
// reports Finished on the next frame.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad plays: " + placementId);
            Engine.NextFrame(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }

    /// <summary>Loaded as soon as it is requested; showing it logs it once.</summary>
    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Interstitial ad shows: " + adUnitId);
        }
    }
}
