using System;
using System.Collections.Generic;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// LoadAd returns nothing. The result comes back through one of the two events.
    /// </summary>
    public interface IAdLoaderClient
    {
        // Loads a new ad.
        void LoadAd(AdRequest request);

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
    }

    public interface ICustomNativeTemplateClient
    {
        // Returns the template id of the Custom Native object.
        string GetTemplateId();

        /// <summary>
        /// Returns the raw image bytes for the asset named by key.
        /// </summary>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Lists the keys that GetText and GetImageByteArray accept.
        /// </summary>
        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }

    // Central access to the Google Mobile Ads SDK.
    public interface IMobileAdsClient
    {
        // Initializes the Google Mobile Ads SDK.
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);
    }
}
