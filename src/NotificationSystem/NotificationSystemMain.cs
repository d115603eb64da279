using System;
using System.Globalization;
using Assets.SimpleAndroidNotifications;
using LocalOptions;

namespace NotificationSystem
{
    /// <summary>
    /// Schedules the device notification telling that the ad views are back, as the options allow
    /// (on or off, with vibration and sound).
    /// </summary>
    public class NotificationSystemMain
    {
        static int BonusViewsId = -1;

        /// <summary>
        /// Replaces the pending notification by one at the end of the hourly ad cycle.
        /// </summary>
        public static void SetNewBonusViewsNotifi()
        {
            if (BonusViewsId >= 0)
                NotificationManager.Cancel(BonusViewsId);
            BonusViewsId = -1;

            if (!LocalOptionsMain.LocalSettings.NotificationsToggle)
                return;

            DateTime cycle = DateTime.ParseExact(ADS.ADSMain.ADSData.StartCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            TimeSpan delay = cycle.AddHours(1).Subtract(DateTime.UtcNow);
            if (delay <= TimeSpan.Zero)
                return;

            NotificationParams notifi = new NotificationParams();
            notifi.Delay = delay;
            notifi.Title = TranslationEngine.Instance.Trans["Notifi_BonusViews_Title"];
            notifi.Message = TranslationEngine.Instance.Trans["Notifi_BonusViews_Text"];
            notifi.Vibrate = LocalOptionsMain.LocalSettings.NotificationsVibration;
            notifi.Sound = LocalOptionsMain.LocalSettings.NotificationsSound;
            notifi.SmallIcon = NotificationIcon.Clock;
            BonusViewsId = NotificationManager.SendCustom(notifi);
        }

        /// <summary>
        /// Applies changed options: everything pending is dropped, and the notification for the
        /// used-up views is scheduled again when they allow it.
        /// </summary>
        public static void SetNotifications()
        {
            NotificationManager.CancelAll();
            BonusViewsId = -1;

            if (ADS.ADSMain.ADSData != null && ADS.ADSMain.ADSData.ShowsQuota <= 0)
                SetNewBonusViewsNotifi();
        }
    }
}
