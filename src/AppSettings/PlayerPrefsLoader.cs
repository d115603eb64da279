using System.Collections.Generic;
using UnityEngine;

namespace AppSettings
{
    /// <summary>
    /// Saved data, over PlayerPrefs.
    /// </summary>
    public static class PlayerPrefsLoader
    {
        /// <summary>
        /// The device's own settings, kept by SoftClear: the language and the local options.
        /// </summary>
        private static readonly string[] DeviceKeys = { "SelectedLang", LocalOptions.LocalOptionsMain.PrefsKey };

        public static bool HasKey(string Key)
        {
            return PlayerPrefs.HasKey(Key);
        }

        public static string GetString(string Key)
        {
            return PlayerPrefs.GetString(Key);
        }

        public static void SetString(string Key, string Value)
        {
            PlayerPrefs.SetString(Key, Value);
        }

        public static int GetInt(string Key)
        {
            return PlayerPrefs.GetInt(Key);
        }

        public static void SetInt(string Key, int Value)
        {
            PlayerPrefs.SetInt(Key, Value);
        }

        /// <summary>
        /// Wipes the saved character and everything else but the device's own settings.
        /// </summary>
        public static void SoftClear()
        {
            Dictionary<string, string> Kept = new Dictionary<string, string>();
            foreach (string Key in DeviceKeys)
            {
                if (PlayerPrefs.HasKey(Key))
                {
                    Kept.Add(Key, PlayerPrefs.GetString(Key));
                }
            }
            PlayerPrefs.DeleteAll();
            foreach (KeyValuePair<string, string> Pair in Kept)
            {
                PlayerPrefs.SetString(Pair.Key, Pair.Value);
            }
            PlayerPrefs.Save();
        }
    }
}
