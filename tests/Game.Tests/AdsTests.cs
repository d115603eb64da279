/*
 * Drives the in-game ad features through the scene, taps and the ADSMain statics, and checks the
 * results on the counters, rewards, notifications and sprites. Each test starts with City, which
 * resets shared state and loads scene 2. Wall-clock values such as StartCycle and uAdsStartDay are
 * written backwards with Ago so the code sees an hour or a day as already passed. The Shows
 * counters on the ad classes are global and never reset here, so each test first takes a baseline
 * and then compares against it.
 */
using System;
using System.Globalization;
using ADS;
using ADS.UI;
using AppSettings;
using Assets.SimpleAndroidNotifications;
using GoogleMobileAds.Api;
using UI.Options;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AdsTests
    {
        /// <summary>
        /// Gives the UTC time the given number of minutes ago, written in the settings' date format
        /// with the invariant culture. The test writes this string straight into ADSData's date
        /// fields, so it must match the format the ad code parses.
        /// </summary>
        static string Ago(double minutes) => DateTime.UtcNow.AddMinutes(-minutes).ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
        /// <summary>
        /// Calls the click handler directly with null event data, so any handler reached this way
        /// must not read the event.
        /// </summary>
        static void Tap(Component c) => ((UnityEngine.EventSystems.IPointerClickHandler)c).OnPointerClick(null);
        /// <summary>
        /// Parses a date written in the same format back and gives how many minutes have passed
        /// since it.
        /// </summary>
        static double MinutesSince(string date) => (DateTime.UtcNow - DateTime.ParseExact(date, SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture)).TotalMinutes;
        static ADSUIButton Button => UnityEngine.Object.FindObjectOfType<ADSUIButton>();
        /// <summary>
        /// Adds Google and Unity interstitial counts, so a test can count interstitials without
        /// knowing which network served them.
        /// </summary>
        static int Interstitials => InterstitialAd.Shows + Advertisement.Shows;

        /// <summary>The city with a fresh save; the ads' static state and the stand-ins' switches as at launch.</summary>
        static void City()
        {
            // The switches and statics are cleared before the scene loads, so the scene's first
            // frame reads launch state and not leftovers from an earlier test.
            TestSetup.Reset();
            MobileAds.FailLoads = false;
            Advertisement.FailShows = false;
            // Nulling these makes the next read load them again, which the SoftClear test in
            // SettingsTests relies on for LocalSettings.
            ADSMain.ADSData = null;
            LocalOptions.LocalOptionsMain.LocalSettings = null;
            NotificationManager.CancelAll();
            Engine.LoadScene(2);
            Engine.Frame();
        }

        /// <summary>
        /// Taps the ad button's Button component and returns the menu ADSMain exposes after that
        /// tap.
        /// </summary>
        static ADSUIUpdater OpenMenu()
        {
            Tap(Button.GetComponent<UnityEngine.UI.Button>());
            return ADSMain.UI;
        }

        [Fact]
        public void MenuVideosGrantBonusesUntilTheQuotaTurnsTheButtonRed()
        {
            City();
            Assert.True(Engine.RunUntil(() => Button.ImageButton.sprite == Button.GreenButtonSprite));
            var menu = OpenMenu();
            Assert.True(menu.gameObject.activeInHierarchy);
            // The counter shows quota left out of 5. Each tap below uses one show: two taps take
            // it from 5/5 to 3/5.
            Assert.Equal("5/5", menu.ShowsCounter.text);

            Tap(menu.MoneyButton);
            Tap(menu.SpeedButton);
            Assert.Equal("3/5", menu.ShowsCounter.text);
            Assert.Equal(1, ADSMain.ADSData.MoneyRewards);
            Assert.Equal(1, ADSMain.ADSData.SpeedRewards);
            var badges = UnityEngine.Object.FindObjectOfType<ADSUIBonuses>();
            Assert.True(Engine.RunUntil(() => badges.CoinsText.text == "+5%" && badges.SpeedText.text == "+5%"));

            for (int i = 0; i < 3; i++)
                Tap(menu.MoneyButton);
            // One money and one speed reward plus three more money taps make five shows, which
            // uses up the quota. The money count reaches 4, and only then do the button lock, the
            // single scheduled notification and the red sprite follow.
            Assert.Equal(4, ADSMain.ADSData.MoneyRewards);
            Assert.False(menu.MoneyButton.interactable);
            Assert.Single(NotificationManager.Scheduled);
            Assert.True(Engine.RunUntil(() => Button.ImageButton.sprite == Button.RedButtonSprite));
            // The hour starts at the last show, so just under 60 minutes are left, and the
            // expected text shows this as 0:59.
            Assert.Equal("0:59", Button.TimerText.text);
        }

        [Fact]
        public void NotificationsFollowTheOptionsToggles()
        {
            City();
            // A quota of 1 means one tap uses it all up, which is what schedules the reminder
            // notification.
            ADSMain.ADSData.ShowsQuota = 1;
            Tap(OpenMenu().MoneyButton);
            Assert.Single(NotificationManager.Scheduled);

            Tap(UnityEngine.Object.FindObjectOfType<OptionsButton>().GetComponent<UnityEngine.UI.Button>());
            Engine.Frame();
            var options = UnityEngine.Object.FindObjectOfType<OptionsUI>();
            // Turning notifications off clears the scheduled reminder. Changing vibration while
            // they are off must not bring it back.
            Tap(options.Notifi);
            Assert.Empty(NotificationManager.Scheduled);
            Tap(options.NotifiVibration);
            Assert.Empty(NotificationManager.Scheduled);

            Tap(options.Notifi);
            var n = Assert.Single(NotificationManager.Scheduled);
            Assert.False(n.Vibrate);
            Assert.True(n.Sound);
            // The rebuilt reminder has vibration off, as set above, and a delay of about the
            // hour's remainder: 58 to 60 minutes.
            Assert.InRange(n.Delay.TotalMinutes, 58, 60);
        }

        [Fact]
        public void ButtonShowsTheTimeLeftThenGreenOnceTheHourIsOver()
        {
            City();
            ADSMain.ADSData.ShowsQuota = 0;
            // Thirty minutes into the hour leaves 29 minutes and some seconds, and the expected
            // text shows this as 0:29.
            ADSMain.ADSData.StartCycle = Ago(30);
            Assert.True(Engine.RunUntil(() => Button.ImageButton.sprite == Button.RedButtonSprite));
            Assert.Equal("0:29", Button.TimerText.text);

            ADSMain.ADSData.StartCycle = Ago(59.5);
            // At 59.5 minutes only half a minute is left, which shows as <1m and not as 0:00.
            Assert.True(Engine.RunUntil(() => Button.TimerText.text == "<1m"));
            ADSMain.ADSData.StartCycle = Ago(61);
            Assert.True(Engine.RunUntil(() => Button.ImageButton.sprite == Button.GreenButtonSprite));
            // Once the hour is over the timer text is hidden by a clear colour, not by removing
            // it.
            Assert.Equal(Color.clear, Button.TimerText.color);
        }

        [Fact]
        public void UsedUpQuotaGrantsNothingUntilTheHourlyReset()
        {
            City();
            ADSMain.ADSData.ShowsQuota = 0;
            ADSMain.ADSData.MoneyRewards = 2;
            ADSMain.ADSData.StartCycle = Ago(50);
            // The changed data is saved before the menu opens, so the menu works from these
            // values.
            ADSMain.SaveADSData();
            var menu = OpenMenu();
            int shows = RewardBasedVideoAd.Shows;
            // With no quota left the video still plays, and the Shows count rises by one, but the
            // money reward stays at 2.
            ADSMain.ShowAd(ADSMain.RewardedTypesClass.Money);
            Assert.Equal(shows + 1, RewardBasedVideoAd.Shows);
            Assert.Equal(2, ADSMain.ADSData.MoneyRewards);

            ADSMain.ADSData.StartCycle = Ago(61);
            ADSMain.ADSData.uAdsView = 7;
            ADSMain.SaveADSData();
            menu = OpenMenu();
            // Opening the menu 61 minutes after StartCycle resets the cycle. The quota returns to
            // 5/5 and the hour's reward counts go back to 0.
            Assert.Equal("5/5", menu.ShowsCounter.text);
            Assert.Equal(0, ADSMain.ADSData.MoneyRewards);
            Tap(menu.MoneyButton);
            Assert.Equal(1, ADSMain.ADSData.MoneyRewards);
            Assert.Equal(4, ADSMain.ADSData.ShowsQuota);
            // The tap starts a new cycle, so StartCycle is within 0.1 minutes (six seconds) of
            // now.
            Assert.InRange(MinutesSince(ADSMain.ADSData.StartCycle), 0, 0.1);
            Assert.Equal(7, ADSMain.ADSData.uAdsView); // the daily counter outlives the hour
        }

        [Fact]
        public void FailedLoadShowsTheFailureAndGrantsNothing()
        {
            City();
            var menu = OpenMenu();
            // The failure switch is set after the menu opens, so only the ad load fails.
            MobileAds.FailLoads = true;
            Tap(menu.MoneyButton);
            // The failure panel replaces the loading panel, and no reward or show is counted.
            Assert.True(menu.FailedObject.activeSelf);
            Assert.False(menu.LoadingObject.activeSelf);
            Assert.Equal(0, ADSMain.ADSData.MoneyRewards);
            Assert.Equal("5/5", menu.ShowsCounter.text);

            MobileAds.FailLoads = false;
            Tap(menu.MoneyButton);
            Assert.False(menu.FailedObject.activeSelf);
            Assert.Equal(1, ADSMain.ADSData.MoneyRewards);
        }

        [Fact]
        public void InterstitialsComeAtTheOddsOfAdsChance()
        {
            City();
            // A fixed seed makes the 2000 random draws, and so the count, the same on every run.
            UnityEngine.Random.InitState(7);
            int before = Interstitials;
            for (int i = 0; i < 2000; i++)
                ADSMain.ShowNoRewardAd();
            // Each call shows an interstitial with odds of one in AdsChance, with an integer
            // window of plus or minus 80. For example, an AdsChance of 5 gives 400 expected and
            // accepts 320 to 480.
            Assert.InRange(Interstitials - before, 2000 / SettingsGlobal.Instance.AdsChance - 80, 2000 / SettingsGlobal.Instance.AdsChance + 80);
        }

        [Fact]
        public void NoInterstitialOnFirstLaunchOrWithAdsDisabled()
        {
            City();
            int before = Interstitials;
            ADSMain.FirstLaunch = true;
            // The first call after a launch shows nothing but clears FirstLaunch, so only one call
            // is skipped this way.
            ADSMain.ShowNoRewardAd();
            Assert.Equal(before, Interstitials);
            Assert.False(ADSMain.FirstLaunch);

            // With this pref set to 1, none of the next 100 calls shows an interstitial.
            PlayerPrefsLoader.SetInt("Disable_Ads", 1);
            for (int i = 0; i < 100; i++)
                ADSMain.ShowNoRewardAd();
            Assert.Equal(before, Interstitials);
        }

        [Fact]
        public void UnityInterstitialsStopAtTheDailyCapUntilTheNextDay()
        {
            City();
            // A daily count of 25 started an hour ago holds back Unity interstitials for the rest
            // of that day. Google interstitials still show instead.
            ADSMain.ADSData.uAdsView = 25;
            ADSMain.ADSData.uAdsStartDay = Ago(60);
            int unity = Advertisement.Shows, google = InterstitialAd.Shows;
            for (int i = 0; i < 300; i++)
                ADSMain.ShowNoRewardAd();
            Assert.Equal(unity, Advertisement.Shows);
            Assert.True(InterstitialAd.Shows > google);

            // A start 25 hours back makes the day over. The count starts again from zero, so
            // afterwards it equals exactly the Unity shows made in this loop.
            ADSMain.ADSData.uAdsStartDay = Ago(25 * 60);
            for (int i = 0; i < 300; i++)
                ADSMain.ShowNoRewardAd();
            Assert.True(Advertisement.Shows > unity);
            Assert.Equal(Advertisement.Shows - unity, ADSMain.ADSData.uAdsView);
        }
    }
}
