/*
 * Holds the ad counters and cycle start times that ADSMain saves as JSON; "0" and the 0001-01-01
 * string mark cycles not yet started.
 */
using UnityEngine;

namespace ADS.Classes
{
    public class ADSPrefsClass
    {
        public int MoneyRewards;
        public int SpeedRewards;
        public int uAdsView;
        public int dBonusPerDay;
        public int dBonusPerHour;
        public string StartCycle = "0001-01-01 00:00:00";
        public int ShowsQuota = AppSettings.SettingsGlobal.Instance.AdsRewardedLimit;
        public string StartTicketCycle = "0001-01-01 00:00:00";
        public int TicketsShowQuota = AppSettings.SettingsGlobal.Instance.AdsArenaTicketsLimit;
        public string uAdsStartDay = "0";
        public string dBonusDayCycle = "0";
        public string dBonusHourCycle = "0";
    }
}
