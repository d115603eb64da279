/*
 * Shows a tip panel only after FailCounter has reached two and more than three hours have passed
 * since it last showed. In every other case the object destroys itself. Start reads the last-shown
 * UTC time from stored prefs as JSON, or seeds it on first run, then decides whether to show and
 * saves the new time. Update grows the panel while it is shown. After Close clears the flag, it
 * shrinks the panel to zero and destroys it.
 */
using System;
using System.Globalization;
using UnityEngine;

public class BonusesTipUpdater : MonoBehaviour
{
    #region Дополнительные классы
    [System.Serializable]
    public class TipInfo
    {
        public string LastShow = "0";
    }
    #endregion

    #region Параметры
    public Transform Trans;
    public CanvasGroup Canvas;

    /// <summary>
    /// Start only considers the tip at a value of 2 or more, and resets it to 0 when the tip shows.
    /// </summary>
    public static int FailCounter = 0;
    /// <summary>
    /// Static, so every instance shares the loaded last-shown time.
    /// </summary>
    private static TipInfo Info = new TipInfo();
    private bool Show = false;
    #endregion

    #region Юнити функции
    void Start()
    {
        if (AppSettings.PlayerPrefsLoader.HasKey("BonusesTip"))
        {
            Info = JsonUtility.FromJson<TipInfo>(AppSettings.PlayerPrefsLoader.GetString("BonusesTip"));
        }
        else
        {
            // First run: the time is set three hours back, which is the threshold used below.
            Info.LastShow = System.DateTime.UtcNow.AddHours(-3).ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
        }

        // Below two failures the object is removed at once. At two or more but within three hours,
        // Show stays false, so Update shrinks the panel and then destroys it.
        if (FailCounter >= 2)
        {
            // ParseExact throws if the stored string does not match the configured format.
            DateTime TempLastShow = DateTime.ParseExact(Info.LastShow, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            DateTime DTnow = DateTime.UtcNow;

            TimeSpan TSBetween = DTnow.Subtract(TempLastShow);
            // Strictly more than three hours: last shown at 10:00 and now 13:30 gives 3.5 hours,
            // so the tip shows.
            if (TSBetween.TotalHours > 3)
            {
                Show = true;
                FailCounter = 0;

                Info.LastShow = DTnow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                AppSettings.PlayerPrefsLoader.SetString("BonusesTip", JsonUtility.ToJson(Info));
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (Show)
        {
            if (Canvas.alpha == 0)
            {
                Canvas.alpha = 1f;
            }

            if (Canvas.interactable == false)
            {
                Canvas.interactable = true;
            }

            if (Canvas.blocksRaycasts == false)
            {
                Canvas.blocksRaycasts = true;
            }

            if (Trans.localScale != Vector3.one)
            {
                Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10f);
            }
        }

        // Reached after Close, or when Start left Show false; the object is destroyed once the
        // scale reaches zero.
        if (Show == false)
        {
            if (Trans.localScale != Vector3.zero)
            {
                Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10f);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
    #endregion

    #region Функции
    public void Close()
    {
        Show = false;
    }
    #endregion
}
