/*
 * Keeps one persistent copy of the local player's character data and moves it between PlayerPrefs
 * and the server. On the first Awake the component survives scene loads and becomes the static
 * Instance. When a saved name exists, it loads name, account ID, gender and parameters into
 * PlayerCharParams and rebuilds the item dictionary. SaveLocalCharParameters writes that object
 * back to prefs on every call. It posts the data with achievements as "adddata" only when enough
 * time has passed since the last send or when pushed. Instance must exist before the static save
 * is called.
 */
namespace Characters
{
    using System;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Characters.Actions;
    using Characters.Enemy;
    using Characters.Generator;
    using Characters.Generator.Classes;
    using Characters.Parameters;
    using AchievementsSystem.Classes;
    using Server.JsonClasses;
    using Server;
    using GlobalObjects;


    public class CharactersStorage : MonoBehaviour
    {
        public static CharactersStorage Instance = null;

        public GameObject LocalPlayerObject;

        public ParametersClass PlayerCharParams = new ParametersClass();

        private void Awake()
        {
            // A second copy, such as one in a scene that is loaded again, destroys itself, so
            // Instance keeps pointing at the first object and its data.
            if (Instance != null)
            {
                Destroy(gameObject);

                return;
            }

            DontDestroyOnLoad(gameObject);
            Instance = this;

            // Loading waits on the name key alone; the loader checks every other key one by one,
            // so a partial save still loads what it has.
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name"))
            {
                LoadLocalCharParametes();
            }
        }

        private void LoadLocalCharParametes()
        {
            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name"))
            {
                PlayerCharParams.Name = AppSettings.PlayerPrefsLoader.GetString("Character_Name");
            }

            if (AppSettings.PlayerPrefsLoader.HasKey("Character_ID"))
            {
                PlayerCharParams.AccID = AppSettings.PlayerPrefsLoader.GetInt("Character_ID");
            }

            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Gender"))
            {
                // Gender is saved as the enum name; any string other than Male or Female leaves
                // Gender at its current value, None by default.
                if(AppSettings.PlayerPrefsLoader.GetString("Character_Gender") == "Male")
                {
                    PlayerCharParams.Gender = ParametersClass.CharacterGenderState.Male;
                }

                if (AppSettings.PlayerPrefsLoader.GetString("Character_Gender") == "Female")
                {
                    PlayerCharParams.Gender = ParametersClass.CharacterGenderState.Female;
                }
            }

            if (AppSettings.PlayerPrefsLoader.HasKey("Character_Parameters"))
            {
                // Replaces the whole Parameters object with the saved one, including its inventory
                // lists.
                PlayerCharParams.CharParametes = JsonUtility.FromJson<ParametersClass.Parameters>(AppSettings.PlayerPrefsLoader.GetString("Character_Parameters"));
            }
            else
            {
                // With no saved parameters, health is derived from stamina: with the default
                // Stamina of 1 and a modifier of 50 it becomes 50.
                PlayerCharParams.CharParametes.Health = PlayerCharParams.CharParametes.Stamina * AppSettings.SettingsGlobal.Instance.HealthModify;
            }

            // Workaround for older json serialization
            if (PlayerCharParams.CharParametes.InventroryItemsList.Count > 0 && PlayerCharParams.CharParametes.InvItemsList.Count == 0)
            {
                // Old saves kept items in InventroryItemsList; each is copied as an ID and count
                // into both the dictionary and InvItemsList, and the next save writes only the new
                // list.
                for (int i = 0; i < PlayerCharParams.CharParametes.InventroryItemsList.Count; i++)
                {
                    ParametersClass.Parameters.ServerItemClass item = new ParametersClass.Parameters.ServerItemClass();
                    item.ID = PlayerCharParams.CharParametes.InventroryItemsList[i].ID;
                    item.ItemCount = PlayerCharParams.CharParametes.InventroryItemsList[i].ItemCount;

                    PlayerCharParams.CharParametes.InventroryItems.Add(PlayerCharParams.CharParametes.InventroryItemsList[i].ID, item);
                    PlayerCharParams.CharParametes.InvItemsList.Add(item);
                }
            }
            else
            {
                // JsonUtility does not serialize dictionaries, so InventroryItems is rebuilt from
                // InvItemsList after every load; a repeated ID makes Dictionary.Add throw.
                for (int i = 0; i < PlayerCharParams.CharParametes.InvItemsList.Count; i++)
                {
                    PlayerCharParams.CharParametes.InventroryItems.Add(PlayerCharParams.CharParametes.InvItemsList[i].ID, PlayerCharParams.CharParametes.InvItemsList[i]);
                }
            }

            // The save runs only in scenes past build index 1; passing false leaves the send
            // throttle to decide whether anything goes to the server.
            if (SceneManager.GetActiveScene().buildIndex > 1)
            {
                SaveLocalCharParameters(false);
            }
        }

        /// <summary>
        /// Push forces the server send past the throttle; the PlayerPrefs write happens on every
        /// call either way.
        /// </summary>
        public static void SaveLocalCharParameters(bool Push = false)
        {
            ParametersClass PlayerCharParams = Instance.PlayerCharParams;
            // Emptying the legacy list before serializing keeps old items out of the saved JSON,
            // so the next load takes the InvItemsList branch.
            Instance.PlayerCharParams.CharParametes.InventroryItemsList.Clear();

            AppSettings.PlayerPrefsLoader.SetString("Character_Name", PlayerCharParams.Name);

            AppSettings.PlayerPrefsLoader.SetString("Character_Gender", PlayerCharParams.Gender.ToString()); 

            string CharParams = JsonUtility.ToJson(PlayerCharParams.CharParametes);
             
            AppSettings.PlayerPrefsLoader.SetString("DataLastSave", DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
            AppSettings.PlayerPrefsLoader.SetString("Character_Parameters", CharParams);
            
            DateTime CurrentTime = DateTime.UtcNow;
            // With no earlier send recorded, MinValue makes the gap huge, so the first call always
            // sends.
            DateTime DataLastSend = DateTime.MinValue;
            if (AppSettings.PlayerPrefsLoader.HasKey("DataLastSend"))
            {
                DataLastSend = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("DataLastSend"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            }

            TimeSpan Diff = CurrentTime.Subtract(DataLastSend);
            // Both limits must pass: with SendDataSpeed at 30, a call 45 seconds after the last
            // send is still held back by the 60-second floor, while at 90 seconds it sends.
            if ((Diff.TotalSeconds > AppSettings.SettingsGlobal.Instance.SendDataSpeed && Diff.TotalSeconds > 60) || Push)
            {
                SendDataClass S = new SendDataClass();
                S.Version = Application.version;
                S.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");
                S.param = PlayerCharParams.CharParametes;
                if (AppSettings.PlayerPrefsLoader.HasKey("Char_Achievements"))
                {
                    string achiev = AppSettings.PlayerPrefsLoader.GetString("Char_Achievements");
                    // An empty achievements string is skipped so FromJson never parses it, and
                    // Achievements stays null in the payload.
                    if (achiev != string.Empty)
                    {
                        S.Achievements = JsonUtility.FromJson<AchievementsPrefs>(AppSettings.PlayerPrefsLoader.GetString("Char_Achievements"));
                    }
                }

                Request.Instance.Json("adddata", JsonUtility.ToJson(S));
                // The send time is stamped right after the request call, with no response check
                // here, so the wait restarts whatever the outcome.
                AppSettings.PlayerPrefsLoader.SetString("DataLastSend", DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                return;
            }
        }

        void OnApplicationQuit()
        {
            
        }

        /// <summary>
        /// Payload serialized to JSON for the adddata request.
        /// </summary>
        public class SendDataClass
        {
            public string Version;
            public string ServerHashCode;
            public string Character_Recipe;
            public ParametersClass.Parameters param;
            public AchievementsPrefs Achievements;
        }
    }
}
