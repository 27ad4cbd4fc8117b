using System;

namespace GoogleMobileAds.Common
{
    // Client for an ad loader which can request and load a native ad.
    // At this time only custom format ads are supported.
    public interface IAdLoaderClient
    {
        // Raised when an AdLoader has a failure loading a native ad.
        event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when a custom native ad has loaded.
        event EventHandler<GoogleMobileAds.Api.CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads an ad.
        void LoadAd(GoogleMobileAds.Api.AdRequest request);
    }
}
