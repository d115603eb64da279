/*
 * Runs the tower screen. On start, a coroutine spawns a floor prefab for each ID in the player's
 * saved floor list, a few per frame, then totals the element effects and starts the fader.
 * BuildFloor is the purchase path. It prices the floor, deducts bricks, records and spawns the
 * floor, refreshes the totals, plays sounds, reports the height, saves and rebuilds the shop list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TowerSystem.UI
{
    public class TowerUIMain : MonoBehaviour
    {
        #region Параметры
        public static TowerUIMain Instance { get; set; }

        public TowerDescriptionUI DescriptionElement;

        [Space(8)]
        public Transform TowerFloorsContent;
        public Transform FirstFloor;
        public Transform LastFloor;
        [Space(8)]
        public float TowerHeight = 10f;
        public Text HeightText;

        [Space(8)]
        public Text ThunderCounter;
        /// <summary>
        /// The element totals here and below are written by LoadElementsCounter and read for
        /// pricing; they are stale until it runs.
        /// </summary>
        public int ThunderInt = 0;
        [Space(8)]
        public Text FireCounter;
        public int FireInt = 0;
        [Space(8)]
        public Text BlizzardCounter;
        public int BlizzardInt = 0;
        #endregion

        #region Unity function
        private void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            StartCoroutine(LoadTowerFloors());
        }
        #endregion

        #region Функции
        /// <summary>
        /// Sums the effects over every owned floor ID found in the dictionary. Unknown IDs are
        /// skipped, and repeated IDs count each time. Two floors with thunder +2 and one with
        /// thunder -1 give 3.
        /// </summary>
        public void LoadElementsCounter()
        {
            int thunder = 0;
            int fire = 0;
            int blizzard = 0;

            for (int a = 0; a < Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors.Count; a++)
            {
                int ID = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors[a];
                if (AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary.ContainsKey(ID))
                {
                    thunder += AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[ID].ElementalEffects.Thunder;
                    fire += AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[ID].ElementalEffects.Fire;
                    blizzard += AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[ID].ElementalEffects.Blizzard;
                }
            }

            ThunderCounter.text = thunder.ToString();
            ThunderInt = thunder;

            FireCounter.text = fire.ToString();
            FireInt = fire;

            BlizzardCounter.text = blizzard.ToString();
            BlizzardInt = blizzard;
        }
        /// <summary>
        /// The while loop body runs once, because both paths end in break. AddFloor increments the
        /// counter, and it pauses after every sixth floor: after the sixth add the counter is 6,
        /// which is over 5, so it yields.
        /// </summary>
        IEnumerator LoadTowerFloors()
        {
            int FrameCounter = 0;

            while (true)
            {
                // With no floors, only the totals are loaded and the height text is not set.
                if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors.Count == 0)
                {
                    LoadElementsCounter();

                    FaderMain.Instance.StartFaderOut();
                    break;
                }

                for (int a = 0; a < Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors.Count; a++)
                {
                    AddFloor(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors[a]);
                    FrameCounter++;

                    if (FrameCounter > 5)
                    {
                        FrameCounter = 0;
                        yield return null;
                    }
                }

                HeightText.text = TranslationEngine.Instance.Trans["UI_TowerHeight"] + " " + TowerHeight + " m";

                LoadElementsCounter();

                FaderMain.Instance.StartFaderOut();
                break;
            }
        }

        /// <summary>
        /// Static, but it works through Instance, so TowerUIMain's Awake must have run. Unknown IDs
        /// are ignored.
        /// </summary>
        public static void AddFloor(int ID)
        {
            if (!AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary.ContainsKey(ID))
                return;

            Classes.TowerFloorsClass TowerFloorInfo = AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[ID];

            GameObject Prefab = ResourcesLoader.Loader.Load("TowerPrefabs/" + TowerFloorInfo.PrefabName, typeof(GameObject)) as GameObject;
            GameObject SpawnFloor = Instantiate(Prefab);
            SpawnFloor.transform.SetParent(Instance.TowerFloorsContent);
            SpawnFloor.transform.localScale = Vector3.one;

            Instance.TowerHeight += TowerFloorInfo.FloorHeight;
            Instance.HeightText.text = TranslationEngine.Instance.Trans["UI_TowerHeight"] + " "+Instance.TowerHeight+" m";

            // When both markers are children of the content, the resulting order is LastFloor,
            // newest floor, older floors, FirstFloor.
            SpawnFloor.transform.SetAsFirstSibling();
            Instance.FirstFloor.SetAsLastSibling();
            Instance.LastFloor.SetAsFirstSibling();
        }
        /// <summary>
        /// Uses the same price formula as TowerDescriptionUI and TowerFloorsShopUI, so the
        /// displayed price is the one charged.
        /// </summary>
        public static void BuildFloor(int ID)
        {
            if (!AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary.ContainsKey(ID))
                return;
            Classes.TowerFloorsClass TowerFloorInfo = AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[ID];

            float AddCost = 0;
            if (ID == 1)
            {
                AddCost = Instance.ThunderInt / AppSettings.SettingsGlobal.Instance.FlCMod;
            }
            if (ID == 2)
            {
                AddCost = Instance.FireInt / AppSettings.SettingsGlobal.Instance.FlCMod;
            }
            if (ID == 3)
            {
                AddCost = Instance.BlizzardInt / AppSettings.SettingsGlobal.Instance.FlCMod;
            }

            int CalculateCost = (int)(TowerFloorInfo.Cost + AddCost);

            if (CalculateCost > Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks)
                return;

            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks -= CalculateCost;
            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks < 0)
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks = 0;
                return;
            }

            // The ID is added to the saved list before LoadElementsCounter so the new floor's
            // effects enter the totals. The totals are refreshed before the shop is rebuilt so the
            // new prices use them.
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors.Add(ID);
            AddFloor(ID);

            Instance.LoadElementsCounter();

            // The thunder sound takes precedence over fire, while blizzard plays independently, so
            // a floor with both thunder and blizzard plays two sounds.
            if (TowerFloorInfo.ElementalEffects.Thunder > 0)
            {
                Audio.AudioMain.PlaySound("BuildThunderSound");
            }
            else
            {
                if (TowerFloorInfo.ElementalEffects.Fire > 0)
                {
                    Audio.AudioMain.PlaySound("BuildFireSound");
                }
            }

            if (TowerFloorInfo.ElementalEffects.Blizzard > 0)
            {
                Audio.AudioMain.PlaySound("BuildBlizzardSound");
            }

            AchievementsSystem.Classes.AchievementsPrefs.AcivementType NewAchive = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.TowerHeight;
            // The height is rounded to a whole number; Mathf.RoundToInt rounds halves to even, so
            // 22.5 gives 22.
            AchievementsSystem.AchievementsMain.AddAchiveValue(NewAchive, 0, Mathf.RoundToInt(Instance.TowerHeight));
            Characters.CharactersStorage.SaveLocalCharParameters(false);

            TowerFloorsShopUI.Instance.LoadFloorsShop();
        }

        public void ToCityScene()
        {
            ADS.ADSMain.FirstLaunch = true;

            FaderMain.Instance.StartFaderIn(2, 0f);
            Characters.CharactersStorage.SaveLocalCharParameters(false);
        }
        #endregion
    }
}
