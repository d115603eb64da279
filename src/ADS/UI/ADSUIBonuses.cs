/*
 * Keeps bonus badges in step with shared game state. One coroutine loops for the object's lifetime
 * and shows the coin and speed percentages from ADSMain.ADSData. It also sums unclaimed
 * achievement rewards and mirrors the player's Mana into a text. It yields a frame between
 * sections and per achievement to spread the work across frames, then pauses for Skiper(3) frames.
 * On regaining focus, it applies the same one-hour cycle refill as ADSMain.LoadADSData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ADS.UI
{
    public class ADSUIBonuses : MonoBehaviour
    {
        public GameObject CoinsObject;
        public Text CoinsText;
        public GameObject SpeedObject;
        public Text SpeedText;
        public GameObject AchivObject;
        public Text AchiveText;
        public Text RedEmeraldsText;

        /// <summary>
        /// Last pending-reward total seen, compared with the new total to decide on the fanfare.
        /// </summary>
        int NoReceivedRewardOld = 0;

        void Start()
        {
            StartCoroutine(Updater());
        }

        /// <summary>
        /// Runs until Unity stops the object's coroutines; the whole pass is skipped while ADSData
        /// is still null.
        /// </summary>
        IEnumerator Updater()
        {
            while (true)
            {
                if (ADSMain.ADSData != null)
                {
                    if (ADSMain.ADSData.MoneyRewards > 0)
                    {
                        if (!CoinsObject.activeSelf)
                            CoinsObject.SetActive(true);

                        // Example: MoneyRewards 3 and AdBonus 10 give "+30%".
                        CoinsText.text = "+" + ADSMain.ADSData.MoneyRewards * AppSettings.SettingsGlobal.Instance.AdBonus + "%";
                    }
                    else
                    {
                        if (CoinsObject.activeSelf)
                            CoinsObject.SetActive(false);
                    }
                    yield return null;

                    if (ADSMain.ADSData.SpeedRewards > 0)
                    {
                        if (!SpeedObject.activeSelf)
                            SpeedObject.SetActive(true);

                        SpeedText.text = "+" + ADSMain.ADSData.SpeedRewards * AppSettings.SettingsGlobal.Instance.AdBonus + "%";
                    }
                    else
                    {
                        if (SpeedObject.activeSelf)
                            SpeedObject.SetActive(false);
                    }
                    yield return null;

                    if(AchievementsSystem.AchievementsMain.CurrentPrefs != null)
                    {
                        if (AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements.Count > 0)
                        {
                            // Sums NotReceived over achievements not yet marked Received.
                            int NoReceived = 0;
                            for (int i = 0; i < AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements.Count; i++)
                            {
                                if (!AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements[i].Received)
                                    NoReceived += AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements[i].NotReceived;
                                yield return null;
                            }

                            if (NoReceived > 0)
                            {
                                // Fanfare plays only when the pending count rises above the last
                                // one seen; the old count goes back to zero once all are claimed.
                                if (NoReceived > NoReceivedRewardOld)
                                    Audio.AudioMain.PlaySound("Fanfare");
                                NoReceivedRewardOld = NoReceived;
                                AchivObject.SetActive(true);
                                AchiveText.text = "+" + NoReceived;
                            }
                            else
                            {
                                NoReceivedRewardOld = 0;
                                AchivObject.SetActive(false);
                            }
                        }
                        else
                        {
                            AchivObject.SetActive(false);
                        }
                    }
                    else
                    {
                        AchivObject.SetActive(false);
                    }
                    yield return null;

                    // RedEmeraldsText is optional; when it is null, the Mana display is skipped.
                    if (RedEmeraldsText != null)
                    {
                       RedEmeraldsText.text = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana.ToString();
                    }

                }

                // Waits as many frames as HelpersScript.CorroutineHelper.Skiper(3) returns before
                // the next pass.
                for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(3); i++)
                    yield return null;
            }

        }

        /// <summary>
        /// Example: StartCycle 10:00 and focus regained at 11:30 means the cycle end of 11:00 has
        /// passed, so the quota refills and the bonuses clear. The change is not saved here.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus) 
            {
                if (ADSMain.ADSData == null)
                    return;

                DateTime timeNow = DateTime.UtcNow;
                DateTime prefsTime = DateTime.ParseExact(ADSMain.ADSData.StartCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                DateTime endPrefsTime = prefsTime.AddHours(1);
                TimeSpan timeToBonusOffset = timeNow.Subtract(endPrefsTime);
                int result = DateTime.Compare(endPrefsTime, DateTime.UtcNow);

                if (result < 0)
                {
                    ADSMain.ADSData.ShowsQuota = AppSettings.SettingsGlobal.Instance.AdsRewardedLimit;
                    ADSMain.ADSData.MoneyRewards = 0;
                    ADSMain.ADSData.SpeedRewards = 0;
                }
            }
        }
    }
}
