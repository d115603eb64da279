/*
 * Keeps the device's toggles in one static object, read lazily from prefs and written back only by
 * SavePrefs. SoftClear keeps this key.
 */
using System;
using UnityEngine;
using AppSettings;

namespace LocalOptions
{
    /// <summary>
    /// The device's options, kept in prefs as JSON under PrefsKey and loaded on first use.
    /// </summary>
    public class LocalOptionsMain
    {
        public const string PrefsKey = "LocalOptions";

        private static LocalSettingsClass _LocalSettings = null;
        public static LocalSettingsClass LocalSettings
        {
            get
            {
                if (_LocalSettings == null)
                {
                    // With no saved key, all five toggles start on.
                    _LocalSettings = PlayerPrefsLoader.HasKey(PrefsKey) ? JsonUtility.FromJson<LocalSettingsClass>(PlayerPrefsLoader.GetString(PrefsKey)) : new LocalSettingsClass();
                }
                return _LocalSettings;
            }
            // Assigning replaces the in-memory options without saving them, so SavePrefs must
            // follow.
            set { _LocalSettings = value; }
        }

        public static void SavePrefs()
        {
            // Because this reads through LocalSettings, saving before any load writes the
            // defaults.
            PlayerPrefsLoader.SetString(PrefsKey, JsonUtility.ToJson(LocalSettings));
        }

        [Serializable]
        public class LocalSettingsClass
        {
            public bool MusicToggle = true;
            public bool SoundToggle = true;
            public bool NotificationsToggle = true;
            public bool NotificationsVibration = true;
            public bool NotificationsSound = true;
        }
    }
}
