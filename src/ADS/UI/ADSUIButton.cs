/*
 * Drives a button that shows ad availability. It turns green while the bonus quota (ShowsQuota) or
 * the arena ticket quota (TicketsShowQuota) remains. Otherwise it turns red with a countdown,
 * shown green once the cycle ends: one hour after StartCycle, or fifteen minutes after
 * StartTicketCycle for arena ads. Update loads ADSData lazily and checks the countdown once a
 * second. OpenADSMenu instantiates the ADSUI prefab once, stretches it over the canvas and hands
 * off to its ADSUIUpdater.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HelpersScript;

namespace ADS.UI
{
    public class ADSUIButton : MonoBehaviour
    {
        public enum AdsType
        {
            BonusAds, ArenaAds
        }

        public Image ImageButton;
        public Text TimerText;
        public Sprite GreenButtonSprite;
        public Sprite RedButtonSprite;
        public AdsType Type = AdsType.BonusAds;
        GameObject InstantObject;
        public Transform CanvasTrans;

        static Color TextColor = new Color(0.785f, 0.785f, 0.785f, 1f);

        /// <summary>
        /// Throttles the countdown check to about once a second; the green check above runs every
        /// frame.
        /// </summary>
        float timer = 1f;

        void Update()
        {
            if (ADSMain.ADSData == null)
                ADSMain.LoadADSData();

            if ((Type == AdsType.BonusAds && ADSMain.ADSData.ShowsQuota > 0) || (Type == AdsType.ArenaAds && ADSMain.ADSData.TicketsShowQuota > 0))
            {
                if (ImageButton.sprite != GreenButtonSprite)
                    ImageButton.sprite = GreenButtonSprite;
                if (TimerText.color != Color.clear)
                    TimerText.color = Color.clear;
            }

            if (timer > 0f)
            {
                timer -= Time.deltaTime;
                return;
            }
            else
                timer = 1f;

            // Only changes the look; the quota itself is refilled by ADSMain and ADSUIBonuses.
            if ((Type == AdsType.BonusAds && ADSMain.ADSData.ShowsQuota <= 0) || (Type == AdsType.ArenaAds && ADSMain.ADSData.TicketsShowQuota <= 0))
            {
                DateTime dateVal = DateTime.MinValue;

                if (Type == AdsType.BonusAds)
                    dateVal = DateTime.ParseExact(ADSMain.ADSData.StartCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                else if (Type == AdsType.ArenaAds)
                    dateVal = DateTime.ParseExact(ADSMain.ADSData.StartTicketCycle, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);

                DateTime timeToBonus = dateVal.AddHours(1);
                if (Type == AdsType.ArenaAds)
                    timeToBonus = dateVal.AddMinutes(15);
                TimeSpan timeToBonusOffset = timeToBonus.Subtract(DateTime.UtcNow);
                int result = DateTime.Compare(timeToBonus, DateTime.UtcNow);

                if (result < 0)
                {
                    if (ImageButton.sprite != GreenButtonSprite)
                        ImageButton.sprite = GreenButtonSprite;
                    if (TimerText.color != Color.clear)
                        TimerText.color = Color.clear;
                }
                else
                {
                    if (ImageButton.sprite != RedButtonSprite)
                        ImageButton.sprite = RedButtonSprite;
                    if (TimerText.color != TextColor)
                        TimerText.color = TextColor;

                    // Minutes are not zero-padded. Example: StartCycle 10:00 and now 10:55:00
                    // leave five minutes, shown as "0:5".
                    if (timeToBonusOffset.TotalSeconds < 60)
                        TimerText.text = "<1m";
                    else
                        TimerText.text = timeToBonusOffset.Hours + ":" + timeToBonusOffset.Minutes;
                }
            }
        }

        public void OpenADSMenu()
        {
            // The menu is instantiated once and reused, but reparented on each call.
            if(InstantObject == null)
            {
                GameObject ADSMenu = ResourcesLoader.Loader.Load("UI/ADSUI", typeof(GameObject)) as GameObject;
                InstantObject = Instantiate(ADSMenu, ADSMenu.transform.position, ADSMenu.transform.rotation);
            }

            InstantObject.transform.parent = CanvasTrans;
            RectTransform instantTrans = InstantObject.GetComponent<RectTransform>();
            // Zero-to-one anchors with zero offsets stretch the menu over the whole canvas.
            instantTrans.anchorMin = Vector2.zero;
            instantTrans.anchorMax = Vector2.one;
            instantTrans.offsetMin = Vector2.zero;
            instantTrans.offsetMax = Vector2.zero;

            InstantObject.GetComponent<ADSUIUpdater>().OpenADSMenu();
        }
    }
}
