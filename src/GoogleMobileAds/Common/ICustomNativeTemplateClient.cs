using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // Semi-interface for a native ad client that provides accessors to a custom native ad.
    public interface ICustomNativeTemplateClient
    {
        // Get the template ID for this CustomNativeTemplateAd.
        string GetTemplateId();

        // If the asset with the specified key contains an image, these return the image
        // as a byte[]. Otherwise, they return null;
        byte[] GetImageByteArray(string key);

        // Returns an List<string> containing the names of the assets available in this
        // CustomNativeTemplateAd.
        List<string> GetAvailableAssetNames();

        // If the asset with the specified key contains a string, returns that string.
        // Otherwise, returns null.
        string GetText(string key);

        // Calls performClick(String) in the native SDK delegate.
        void PerformClick(string assetName);

        // Calls recordImpression() in the native SDK delegate.
        void RecordImpression();
    }
}
