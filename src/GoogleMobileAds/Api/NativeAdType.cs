namespace GoogleMobileAds.Api
{
    // Native ads.

    public enum NativeAdType
    {
        // Indicates a custom template ad type.
        CustomTemplate
    }
}
