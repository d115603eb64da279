using System;
using UnityEngine;
using UnityEngine.UI;

namespace ADS.UI
{
    /// <summary>
    /// The ads menu: a video for the coin bonus and one for the speed bonus, within the hourly
    /// quota shown by the counter. It is ADSMain.UI while it lives.
    /// </summary>
    public class ADSUIUpdater : MonoBehaviour
    {
        public Text ShowsCounter;
        public Button MoneyButton;
        public Button SpeedButton;
        public GameObject LoadingObject;
        public GameObject FailedObject;

        void Awake()
        {
            ADSMain.UI = this;
        }

        public void OpenADSMenu()
        {
            ADSMain.UI = this;
            // Reloading applies the hourly reset when the cycle is over.
            ADSMain.LoadADSData();
            gameObject.SetActive(true);
            UpdateShowsCounter();
        }

        public void UpdateShowsCounter()
        {
            ShowsCounter.text = Mathf.Max(0, ADSMain.ADSData.ShowsQuota) + "/" + AppSettings.SettingsGlobal.Instance.AdsRewardedLimit;
            bool canShow = ADSMain.ADSData.ShowsQuota > 0 && !LoadingObject.activeSelf;
            MoneyButton.interactable = canShow;
            SpeedButton.interactable = canShow;
        }

        // Called by the two video buttons with "Money" or "Speed".
        public void ShowAd(string type)
        {
            if (ADSMain.ADSData.ShowsQuota <= 0 || LoadingObject.activeSelf)
                return;

            FailedObject.SetActive(false);
            LoadingObject.SetActive(true);
            UpdateShowsCounter();
            ADSMain.ShowAd((ADSMain.RewardedTypesClass)Enum.Parse(typeof(ADSMain.RewardedTypesClass), type));
        }

        public void StopLoadingVideo(bool failed = false)
        {
            LoadingObject.SetActive(false);
            FailedObject.SetActive(failed);
            UpdateShowsCounter();
        }
    }
}
