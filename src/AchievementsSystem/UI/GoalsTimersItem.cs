/*
 * Shows one timed achievement's progress or outcome, refreshed once a second; achievements with
 * End "0" are skipped. Before the deadline, an unmet goal shows Value/TmpG. A reached target shows
 * a green check. A deadline passed with the target unmet shows a red cross and clears Received and
 * NotReceived on the shared achievement object. ADSUIBonuses reads that object when counting
 * pending rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

namespace AchievementsSystem.UI
{
    public class GoalsTimersItem : MonoBehaviour
    {
        public Classes.AchievementsPrefs.AchivementClass Achievement;
        public Text TimerText;
        GameObject _TimerText;
        public Text Label;
        public Text Progress;
        GameObject _Progress;
        float timer = 0f;
        static Color NormalTimerColor = new Color32(200, 200, 200, 255);
        static Color GreenTimerColor = new Color32(0, 180, 15, 255);
        static Color RedTimerColor = new Color32(180, 0, 0, 255);

        void Update()
        {
            if (Achievement == null)
                return;

            if (Achievement.End == "0")
                return;

            if (timer > 0f)
            {
                timer -= Time.deltaTime;
                return;
            }
            else
                timer = 1f;

            // Distance values are divided by 100 for display. Example: Value 1500 and TmpG 5000
            // show "15/50".
            if (Achievement.Type == global::AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll)
                Progress.text = Mathf.RoundToInt(Achievement.Value / 100) + "/" + Mathf.RoundToInt(Achievement.TmpG / 100);
            else
                Progress.text = Achievement.Value + "/" + Achievement.TmpG;

            // Reaching the target takes precedence, so the check stays even after End passes.
            if (Achievement.Value >= Achievement.TmpG)
            {
                TimerText.text = "✔";
                TimerText.color = GreenTimerColor;
                if (_TimerText == null)
                    _TimerText = TimerText.gameObject;
                _TimerText.SetActive(true);

                if (_Progress == null)
                    _Progress = Progress.gameObject;
                _Progress.SetActive(false);
            }
            else
            {
                DateTime timeToBonus = DateTime.ParseExact(Achievement.End, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                int result = DateTime.Compare(timeToBonus, DateTime.UtcNow);
                if (result < 0)
                {
                    if (_TimerText == null)
                        _TimerText = TimerText.gameObject;
                    if (!_TimerText.activeSelf)
                        _TimerText.SetActive(true);

                    if (_Progress == null)
                        _Progress = Progress.gameObject;
                    if (_Progress.activeSelf)
                        _Progress.SetActive(false);

                    if (Achievement.Value < Achievement.TmpG)
                    {
                        TimerText.text = "✘";
                        TimerText.color = RedTimerColor;
                        // Changed on the shared object, so ADSUIBonuses no longer counts this
                        // reward as pending.
                        Achievement.Received = false;
                        Achievement.NotReceived = 0;
                    }
                    else
                    {
                        TimerText.text = "✔";
                        TimerText.color = GreenTimerColor;
                    }
                }
                else
                {
                    if (_TimerText == null)
                        _TimerText = TimerText.gameObject;
                    if (_TimerText.activeSelf)
                        _TimerText.SetActive(false);

                    if (_Progress == null)
                        _Progress = Progress.gameObject;
                    if (!_Progress.activeSelf)
                        _Progress.SetActive(true);
                }
            }
        }
    }
}
