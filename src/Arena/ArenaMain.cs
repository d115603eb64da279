/*
 * Counts one arena win by reading the JSON saved under "Arena_Info" or starting a fresh record,
 * incrementing Wins and saving it back.
 */
using UnityEngine;
using AppSettings;
using Arena.Classes;

namespace Arena
{
    public class ArenaMain
    {
        public static void AddWin()
        {
            ArenaClass ArenaInfo = new ArenaClass();
            if (PlayerPrefsLoader.HasKey("Arena_Info"))
            {
                ArenaInfo = JsonUtility.FromJson<ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info"));
            }

            ArenaInfo.Wins++;
            PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(ArenaInfo));
        }
    }
}
