// Stand-in for the Google Mobile Ads plug-in (rewarded videos and interstitials): a load serves an
// ad at once unless MobileAds.FailLoads is set; Show plays it to the end. Events fire synchronously.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Set by a test to make every load fail.</summary>
        public static bool FailLoads;
        public static string AppId;

        public static void Initialize(string appId)
        {
            // This stub only records the id, whereas the real plug-in starts the ads SDK here.
            AppId = appId;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class RewardBasedVideoAd
    {
        /// <summary>Rewarded videos shown to the end.</summary>
        public static int Shows;
        static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        bool loaded;

        public bool IsLoaded()
        {
            return loaded;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (MobileAds.FailLoads)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Shows++;
            // The reward is always one unit of type Reward here, whereas the real plug-in pays
            // what the ad unit is set up to give.
            OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        /// <summary>Interstitials shown (all units).</summary>
        public static int Shows;
        public readonly string AdUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void LoadAd(AdRequest request)
        {
            // A failed load raises nothing here, whereas the real InterstitialAd reports it
            // through OnAdFailedToLoad, which this stub does not declare.
            if (MobileAds.FailLoads)
                return;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Shows++;
        }
    }
}
