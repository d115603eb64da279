/*
 * Initializes Unity Ads and Google Mobile Ads, keeps the player's ad counters in ADSData, and
 * turns ad results into rewards. ADSData is stored in PlayerPrefs as JSON under "ADSData".
 * ShowNoRewardAd randomly shows an unrewarded ad from either network. ShowAd requests an AdMob
 * rewarded video, and the OnAdLoaded handler shows it once it arrives. Callbacks from both
 * networks grant rewards through RewardedForVideo, which reads the static RewardedTypes set by the
 * most recent show call. ADSInit.Init must run before LoadADSData, and UI must be set before AdMob
 * callbacks fire, because those handlers call it without a null check.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using System;
using System.Globalization;

namespace ADS
{
    public class ADSInit
    {
        /// <summary>
        /// Chooses the Unity Ads ID by platform; on platforms other than Android and iPhone, Unity
        /// Ads is not initialized here.
        /// </summary>
        public static void Init()
        {
            if (Application.platform == RuntimePlatform.Android)
                UnityEngine.Advertisements.Advertisement.Initialize(AppSettings.SettingsGlobal.Instance.AdsAndSales.GPlayID);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                UnityEngine.Advertisements.Advertisement.Initialize(AppSettings.SettingsGlobal.Instance.AdsAndSales.AppStoreID);

            global::GoogleMobileAds.Api.MobileAds.Initialize(AppSettings.SettingsGlobal.Instance.AdsAndSales.AdMob);
            // Stores the rewarded-video singleton that LoadAdMobListeners later subscribes to, so
            // this must run before LoadADSData.
            ADSMain.rewardBasedVideo = RewardBasedVideoAd.Instance;
        }
    }

    public class ADSMain
    {
        /// <summary>
        /// Sets what RewardedForVideo grants. Money and Speed raise their counters, CallDelegate
        /// runs AdMobDelegate and noRewarded grants nothing. MoneyX2 and SpeedX2 use the quota path
        /// but raise neither counter.
        /// </summary>
        public enum RewardedTypesClass
        {
            Money, Speed, noRewarded, CallDelegate, MoneyX2, SpeedX2
        }

        /// <summary>
        /// Receives StopLoadingVideo, UpdateShowsCounter and OpenADSMenu calls; only
        /// HandleShowResult checks it for null.
        /// </summary>
        public static ADS.UI.ADSUIUpdater UI;
        public static ADS.Classes.ADSPrefsClass ADSData;
        /// <summary>
        /// Shared between a show call and its later callback: the type left by the latest ShowAd or
        /// ShowNoRewardAd decides what the next result grants.
        /// </summary>
        static RewardedTypesClass RewardedTypes = RewardedTypesClass.Money;
        /// <summary>
        /// The first ShowNoRewardAd call of a session shows nothing, only clears this flag.
        /// </summary>
        public static bool FirstLaunch = true;
        /// <summary>
        /// In-memory gate for unrewarded Unity ads. It is set to 1 when one is shown and cleared on
        /// Finished, or on Skipped for noRewarded. While nonzero, ShowNoRewardAd uses the AdMob
        /// interstitial instead. It is not saved, so it starts at 0 on each launch.
        /// </summary>
        static int uAdsErrors = 0;

        public static RewardBasedVideoAd rewardBasedVideo;
        public static InterstitialAd interstitial;

        /// <summary>
        /// Restores ADSData from PlayerPrefs and refills the hourly cycle if it has ended. Example:
        /// StartCycle 10:00 and now 11:05, so the end of 11:00 is earlier than now; Compare is
        /// negative and the quota and bonuses reset. The reset is only in memory until the next
        /// SaveADSData. With no saved key, a new object is made only if none exists yet.
        /// </summary>
        public static void LoadADSData()
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("ADSData"))
            {
                ADSData = JsonUtility.FromJson<ADS.Classes.ADSPrefsClass>(AppSettings.PlayerPrefsLoader.GetString("ADSData"));

                DateTime timeNow = DateTime.UtcNow;
                // ParseExact throws a FormatException if the stored string does not match
                // DefaultDateTimeStringFormat.
                DateTime prefsTime = DateTime.ParseExact(ADSData.StartCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                DateTime endPrefsTime = prefsTime.AddHours(1);
                TimeSpan timeToBonusOffset = timeNow.Subtract(endPrefsTime);
                int result = DateTime.Compare(endPrefsTime, DateTime.UtcNow);

                if (result < 0)
                {
                    ADSData.ShowsQuota = AppSettings.SettingsGlobal.Instance.AdsRewardedLimit;
                    ADSData.MoneyRewards = 0;
                    ADSData.SpeedRewards = 0;
                }
            }
            else if (ADSData == null)
            {
                ADSData = new ADS.Classes.ADSPrefsClass();
                ADSData.ShowsQuota = AppSettings.SettingsGlobal.Instance.AdsRewardedLimit;
            }

            LoadAdMobListeners();
        }

        /// <summary>
        /// Writes the whole object as JSON; callers invoke it after each counter change.
        /// </summary>
        public static void SaveADSData()
        {
            AppSettings.PlayerPrefsLoader.SetString("ADSData", JsonUtility.ToJson(ADSData));
        }

        private static bool ListenersLoaded = false;
        /// <summary>
        /// The flag keeps handlers from being attached again on repeated calls, which would run
        /// each handler several times per event. It also creates the single InterstitialAd that is
        /// reused.
        /// </summary>
        private static void LoadAdMobListeners()
        {
            if (ListenersLoaded)
                return;

            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeaving;

            interstitial = new InterstitialAd(AppSettings.SettingsGlobal.Instance.AdsAndSales.AdMobInter);
            // Showing on load means any LoadAd request from ShowNoRewardAd displays the
            // interstitial as soon as it arrives.
            interstitial.OnAdLoaded += HandleInterstitialLoaded;

            ListenersLoaded = true;
        }

        /// <summary>
        /// Returns early when the "Disable_Ads" int is 1 or more. After a successful chance roll,
        /// it sets noRewarded so the result grants nothing and rolls the 24-hour Unity view window.
        /// It then picks Unity Ads or the AdMob interstitial.
        /// </summary>
        public static void ShowNoRewardAd()
        {
            if(AppSettings.PlayerPrefsLoader.HasKey("Disable_Ads") && AppSettings.PlayerPrefsLoader.GetInt("Disable_Ads") >= 1)
            {
                return;
            }

            if (!FirstLaunch)
            {
                // The roll succeeds once in AdsChance tries. Chances of 2 or less always show.
                if (UnityEngine.Random.Range(1, AppSettings.SettingsGlobal.Instance.AdsChance + 1) == 1 || AppSettings.SettingsGlobal.Instance.AdsChance <= 2)
                {
                    RewardedTypes = RewardedTypesClass.noRewarded;

                    // "0" is the field's default and marks a daily window that has not started.
                    if (ADSData.uAdsStartDay == "0")
                    {
                        ADSData.uAdsStartDay = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                        ADSData.uAdsView = 0;
                        SaveADSData();
                    }
                    else
                    {
                        DateTime timeNow = DateTime.UtcNow;
                        DateTime uAdsDay = DateTime.ParseExact(ADSData.uAdsStartDay, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                        TimeSpan timeLine = timeNow.Subtract(uAdsDay);
                        // A gap of more than 24 hours in either direction restarts the window, so
                        // a clock set back by over a day also resets it.
                        if (timeLine.TotalHours > 24 || timeLine.TotalHours < -24)
                        {
                            ADSData.uAdsStartDay = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                            ADSData.uAdsView = 0;
                            SaveADSData();
                        }
                    }

                    // Range(1, 3) on ints returns 1 or 2, so this branch is taken half the time.
                    // It also needs Unity Ads initialized, fewer than 25 views in the window, and
                    // no Unity ad pending. Example: with uAdsView at 25, AdMob is used.
                    if (UnityEngine.Random.Range(1, 3) == 1 && UnityEngine.Advertisements.Advertisement.isInitialized && ADSData.uAdsView < 25 && uAdsErrors == 0)
                    {
                        ADSData.uAdsView++;
                        // Set before Show so a second call during playback cannot start another
                        // Unity ad; HandleShowResult clears it.
                        uAdsErrors++;
                        SaveADSData();

                        ShowOptions options = new ShowOptions();
                        options.resultCallback = HandleShowResult;
                        UnityEngine.Advertisements.Advertisement.Show("norewardedVideo", options);
                    }
                    else
                    {
                        LoadAdMobListeners();

                        // An unloaded interstitial is requested, and HandleInterstitialLoaded
                        // shows it on arrival; one already loaded is shown at once.
                        if (!interstitial.IsLoaded())
                        {
                            AdRequest request = new AdRequest.Builder().Build();
                            interstitial.LoadAd(request);
                        }
                        else
                        {
                            interstitial.Show();
                        }
                    }
                }
            }
            // Runs on every path past the Disable_Ads check, including a failed chance roll.
            FirstLaunch = false;
        }

        public delegate void Delegate();
        /// <summary>
        /// Keeps the last non-null delegate given to ShowAd, so ShowAd(CallDelegate) without one
        /// reuses the previous delegate.
        /// </summary>
        public static Delegate AdMobDelegate;

        /// <summary>
        /// The type is recorded before the load so the reward handler reads it; the video appears
        /// through HandleRewardBasedVideoLoaded.
        /// </summary>
        public static void ShowAd(RewardedTypesClass Type, Delegate del = null)
        {
            RewardedTypes = Type;
            if (del != null)
                AdMobDelegate = del;
            LoadAdMobRewardVideo();
        }

        /// <summary>
        /// Only requests a load; when a video is already loaded, this call does nothing.
        /// </summary>
        public static void LoadAdMobRewardVideo()
        {
            if (!rewardBasedVideo.IsLoaded())
            {
                AdRequest request = new AdRequest.Builder().Build();
                rewardBasedVideo.LoadAd(request, AppSettings.SettingsGlobal.Instance.AdsAndSales.AdMobRewVid);
            }
        }

        /// <summary>
        /// Plays the Unity rewarded placement; the result is granted according to whatever
        /// RewardedTypes the last ShowAd or ShowNoRewardAd left.
        /// </summary>
        public static void LoadUADSRewardedVideo()
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }

        /// <summary>
        /// On Finished, clears the Unity gate and grants the reward. On Skipped, clears the gate
        /// only for unrewarded ads. On Failed, the gate stays set and the UI is told the video
        /// failed.
        /// </summary>
        private static void HandleShowResult(ShowResult result)
        {
            Debug.Log("ADS Result " + result.ToString());
            if (result == ShowResult.Finished)
            {
                uAdsErrors = 0;
                RewardedForVideo(true);
                if (UI != null)
                    UI.StopLoadingVideo(false);
            }
            else if (result == ShowResult.Skipped)
            {
                if (RewardedTypes == RewardedTypesClass.noRewarded)
                    uAdsErrors = 0;
                if (UI != null)
                    UI.StopLoadingVideo(false);
            }
            else if (result == ShowResult.Failed)
            {
                if (UI != null)
                    UI.StopLoadingVideo(true);
            }
        }

        private static void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            RewardedForVideo(true);
            UI.StopLoadingVideo();
        }

        private static void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            UI.StopLoadingVideo();
        }

        private static void HandleRewardBasedVideoFailed(object sender, EventArgs args)
        {
            UI.StopLoadingVideo(true);
        }

        /// <summary>
        /// Pass quota true for watched videos and false for the leave-app bonus, which skips the
        /// quota check and the decrement. The early return comes before the hourly roll. As a
        /// result, an empty quota whose hour has passed is refilled only by LoadADSData or
        /// ADSUIBonuses.OnApplicationFocus, not here.
        /// </summary>
        static void RewardedForVideo(bool quota = true)
        {
            if (RewardedTypes == RewardedTypesClass.noRewarded)
                return;

            if (RewardedTypes == RewardedTypesClass.CallDelegate)
            {
                AdMobDelegate();
                return;
            }

            if (quota && ADSData.ShowsQuota <= 0)
                return;

            DateTime dateVal = DateTime.MinValue;
            // Compares with the field's default string; an unset cycle starts now without being
            // parsed.
            if (ADSData.StartCycle != "0001-01-01 00:00:00")
            {
                DateTime timeNow = DateTime.UtcNow;
                dateVal = DateTime.ParseExact(ADSData.StartCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                TimeSpan timeToBonusOffset = timeNow.Subtract(dateVal);

                // After more than 60 minutes a new hourly cycle starts: the quota is refilled and
                // the coin and speed bonuses cleared; the daily counters stay.
                if (timeToBonusOffset.TotalMinutes > 60)
                {
                    ADSData.MoneyRewards = 0;
                    ADSData.SpeedRewards = 0;
                    ADSData.StartCycle = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    ADSData.ShowsQuota = AppSettings.SettingsGlobal.Instance.AdsRewardedLimit;
                }
            }
            else
            {
                ADSData.StartCycle = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            }

            // Example: with AdsRewardedLimit 5, the fifth counted reward brings the quota to 0.
            // That schedules the notification and turns ADSUIButton red until StartCycle plus one
            // hour.
            if(quota)
                ADSData.ShowsQuota--;

            if (ADSData.ShowsQuota <= 0)
                NotificationSystem.NotificationSystemMain.SetNewBonusViewsNotifi();

            UI.UpdateShowsCounter();

            if (RewardedTypes == RewardedTypesClass.Money)
                ADSData.MoneyRewards++;
            if (RewardedTypes == RewardedTypesClass.Speed)
                ADSData.SpeedRewards++;

            SaveADSData();

            UI.OpenADSMenu();
        }

        /// <summary>
        /// Shows right after loading, so each request from LoadAdMobRewardVideo plays immediately.
        /// </summary>
        static void HandleRewardBasedVideoLoaded(object sender = null, EventArgs args = null)
        {
            rewardBasedVideo.Show();
        }

        static void HandleInterstitialLoaded(object sender = null, EventArgs args = null)
        {
            interstitial.Show();
        }

        /// <summary>
        /// Runs when the user leaves the app from an AdMob rewarded video, and grants a quota-free
        /// bonus unless dAdReward is 1. Day and hour windows restart after more than 24 hours or 60
        /// minutes apart, in either direction. The bonus is granted only while both counts are
        /// under dAdCountPD and dAdCountPH. Example: with dAdCountPH 2, a third leave in the same
        /// hour grants nothing.
        /// </summary>
        private static void HandleRewardBasedVideoLeaving(object sender, EventArgs args)
        {
            if (AppSettings.SettingsGlobal.Instance.dAdReward != 1)
            {
                if (ADSData.dBonusDayCycle == "0")
                {
                    ADSData.dBonusDayCycle = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    ADSData.dBonusPerDay = 0;
                    SaveADSData();
                }
                else
                {
                    DateTime dBonusDay = DateTime.ParseExact(ADSData.dBonusDayCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    TimeSpan timeLine = DateTime.UtcNow.Subtract(dBonusDay);
                    if (timeLine.TotalHours > 24 || timeLine.TotalHours < -24)
                    {
                        ADSData.dBonusDayCycle = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                        ADSData.dBonusPerDay = 0;
                        SaveADSData();
                    }
                }

                if (ADSData.dBonusHourCycle == "0")
                {
                    ADSData.dBonusHourCycle = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    ADSData.dBonusPerHour = 0;
                    SaveADSData();
                }
                else
                {
                    DateTime dBonusHour = DateTime.ParseExact(ADSData.dBonusHourCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                    TimeSpan timeLine = DateTime.UtcNow.Subtract(dBonusHour);
                    if (timeLine.TotalMinutes > 60 || timeLine.TotalMinutes < -60)
                    {
                        ADSData.dBonusHourCycle = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                        ADSData.dBonusPerHour = 0;
                        SaveADSData();
                    }
                }

                if (ADSData.dBonusPerDay < AppSettings.SettingsGlobal.Instance.dAdCountPD && ADSData.dBonusPerHour < AppSettings.SettingsGlobal.Instance.dAdCountPH)
                {
                    ADSData.dBonusPerDay++;
                    ADSData.dBonusPerHour++;
                    // What is granted follows RewardedTypes from the last ShowAd.
                    RewardedForVideo(false);
                }
            }      
        }
    }
}
