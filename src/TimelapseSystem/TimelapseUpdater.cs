/*
 * Fires timed game events from the gap between now and a saved UTC timestamp. Start restores
 * TimelapseMain.LastEventOccured from stored prefs, or uses now. Each frame, Update checks the gap
 * against two limits. A gap over a minute resets the timestamp to now. A gap past the configured
 * delay fires one regular event and moves the timestamp forward by exactly that delay. Otherwise
 * it may start the fader.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace TimelapseSystem
{
    public class TimelapseUpdater : MonoBehaviour
    {
        #region Параметры
        public bool IsArena = false;
        #endregion

        #region Unity function

        void Start()
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("LastEventOccured"))
            {
                string loaded = AppSettings.PlayerPrefsLoader.GetString("LastEventOccured");
                TimelapseMain.LastEventOccured = DateTime.ParseExact(loaded, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            }
            else
            {
                TimelapseMain.LastEventOccured = DateTime.UtcNow;
            }
        }

        void Update()
        {
            DateTime DTNow = DateTime.UtcNow;
            TimeSpan TSSpan = DTNow.Subtract(TimelapseMain.LastEventOccured);

            // Long gaps are not replayed event by event. If the gap is an hour or more and this is
            // not the arena, one background event fires, and in every case the timestamp jumps to
            // now. For example, 90 minutes away fires the background event once.
            if (TSSpan.TotalSeconds > 60)
            {
                if (TSSpan.TotalHours >= 1 && !IsArena)
                {
                    Bahaviors.BackgroundEventBehavior.EventOccured();
                }

                TimelapseMain.LastEventOccured = DateTime.UtcNow;
                AppSettings.PlayerPrefsLoader.SetString("LastEventOccured", TimelapseMain.LastEventOccured.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
            }
            else if (TSSpan.TotalSeconds > AppSettings.SettingsGlobal.Instance.DefaultEventOccuredDelay)
            {
                // The timestamp moves forward by the delay instead of jumping to now, which keeps
                // the period fixed. With a 10 s delay and 10.3 s elapsed, the next event is due 10
                // s after the previous scheduled one, not after now.
                TimelapseMain.LastEventOccured = TimelapseMain.LastEventOccured.AddSeconds(AppSettings.SettingsGlobal.Instance.DefaultEventOccuredDelay);
                Bahaviors.EventBehaviorMain.EventOccured(IsArena);
                AppSettings.PlayerPrefsLoader.SetString("LastEventOccured", TimelapseMain.LastEventOccured.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
            }
            else
            {
                // Only starts the fader when it is fully opaque, so this does not restart it every
                // frame.
                if (FaderMain.Instance.canvasGroup.alpha == 1)
                {
                    FaderMain.Instance.StartFaderOut();
                }
            }

        }
        #endregion
    }
}
