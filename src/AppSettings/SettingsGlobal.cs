/*
 * Loads the game's global settings once from a JSON text asset and serves them through one static
 * instance. JsonUtility fills the public fields and lists, then BuildDictionaries sorts the cities
 * and indexes cities, enemies, items, tower floors and each city's shop items by ID. Lookups by ID
 * go through those dictionaries, which exist only after the first read of Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Characters.Parameters;
using InventorySystem.Classes;
using TowerSystem.Classes;

namespace AppSettings
{
    /// <summary>
    /// Game settings read from Resources/Settings/SettingsGlobal on first use. JsonUtility fills
    /// the lists; the dictionaries are built from them by ID.
    /// </summary>
    [Serializable]
    public class SettingsGlobal
    {
        private static SettingsGlobal _Instance = null;
        public static SettingsGlobal Instance
        {
            get
            {
                // The first read loads, parses and indexes the settings, and later reads return
                // the same object.
                if (_Instance == null)
                {
                    // If the load yields no TextAsset, the as-cast leaves Src null and reading its
                    // text throws.
                    TextAsset Src = ResourcesLoader.Loader.Load("Settings/SettingsGlobal", typeof(TextAsset)) as TextAsset;
                    _Instance = JsonUtility.FromJson<SettingsGlobal>(Src.text);
                    // The dictionaries are NonSerialized, so JsonUtility leaves them empty and
                    // they must be built here before any lookup.
                    _Instance.BuildDictionaries();
                }
                return _Instance;
            }
            // The setter stores the object as given and does not call BuildDictionaries, so an
            // assigned instance answers lookups only from dictionaries it already holds.
            set { _Instance = value; }
        }

        public string DefaultDateTimeStringFormat = "yyyy-MM-dd HH:mm:ss";

        #region Ads

        public AdsAndSalesClass AdsAndSales = new AdsAndSalesClass();
        public int AdsRewardedLimit;
        public int AdsArenaTicketsLimit;
        public int AdsChance;
        public int AdBonus;
        public int dAdReward;
        public int dAdCountPD;
        public int dAdCountPH;

        #endregion

        #region Game

        public bool isAchievements;
        public int HealthModify;
        public int SendDataSpeed;
        public int ShowReview;
        public float FlCMod = 1f;
        public float MageRestoreModify;
        public float ElementDamageModify;
        public float DefaultEventOccuredDelay;
        public int TextOccuredChance;
        public int ChanceToMeetEnemy;
        public float MovementSpeed;

        #endregion

        #region Lists

        public List<CitiesClass> CitiesList = new List<CitiesClass>();
        public List<EnemyListClass> EnemyList = new List<EnemyListClass>();
        public List<ItemClass> ItemsList = new List<ItemClass>();
        public List<TowerFloorsClass> TowerFloorsList = new List<TowerFloorsClass>();

        /// <summary>
        /// These are derived from the lists above by ID and rebuilt on each load, and JsonUtility
        /// neither reads nor writes them.
        /// </summary>
        [NonSerialized] public Dictionary<int, CitiesClass> CitiesDictionary = new Dictionary<int, CitiesClass>();
        [NonSerialized] public Dictionary<int, EnemyListClass> EnemyDictionary = new Dictionary<int, EnemyListClass>();
        [NonSerialized] public Dictionary<int, ItemClass> ItemsDictionary = new Dictionary<int, ItemClass>();
        [NonSerialized] public Dictionary<int, TowerFloorsClass> TowerFloorsDictionary = new Dictionary<int, TowerFloorsClass>();

        #endregion

        private void BuildDictionaries()
        {
            // Sorting in place leaves CitiesList in ascending DistanceFromStart, so cities at 30,
            // 0 and 12 become 0, 12, 30. List.Sort is not stable, so cities at equal distances may
            // trade places.
            CitiesList.Sort((a, b) => a.DistanceFromStart.CompareTo(b.DistanceFromStart));
            // Each dictionary is recreated rather than cleared. A repeated ID keeps the entry that
            // comes last in list order, because the indexer overwrites where Add would throw.
            CitiesDictionary = new Dictionary<int, CitiesClass>();
            foreach (CitiesClass City in CitiesList)
            {
                // Each city's shop map is rebuilt from its own ItemsInShop list, keyed by item ID,
                // with the same last-one-wins rule for repeated IDs.
                City.ItemsInShopDictinary = new Dictionary<int, CitiesClass.ItemsInShopClass>();
                foreach (CitiesClass.ItemsInShopClass Item in City.ItemsInShop)
                {
                    City.ItemsInShopDictinary[Item.ID] = Item;
                }
                CitiesDictionary[City.ID] = City;
            }
            EnemyDictionary = new Dictionary<int, EnemyListClass>();
            foreach (EnemyListClass Enemy in EnemyList)
            {
                EnemyDictionary[Enemy.ID] = Enemy;
            }
            ItemsDictionary = new Dictionary<int, ItemClass>();
            foreach (ItemClass Item in ItemsList)
            {
                ItemsDictionary[Item.ID] = Item;
            }
            TowerFloorsDictionary = new Dictionary<int, TowerFloorsClass>();
            foreach (TowerFloorsClass Floor in TowerFloorsList)
            {
                TowerFloorsDictionary[Floor.ID] = Floor;
            }
        }

        [Serializable]
        public class AdsAndSalesClass
        {
            public string GPlayID;
            public string AppStoreID;
            public string AdMob;
            public string AdMobInter;
            public string AdMobRewVid;
        }

        [Serializable]
        public class CitiesClass
        {
            public int ID;
            public int DistanceFromStart;
            /// <summary>
            /// 0 keeps the city closed: no travel target and no respawn there.
            /// </summary>
            public int IsAvailable = 1;
            public List<int> EnemiesInArea = new List<int>();
            public List<ItemsInShopClass> ItemsInShop = new List<ItemsInShopClass>();
            /// <summary>
            /// Only BuildDictionaries fills this, so it stays empty on a city built any other way.
            /// </summary>
            [NonSerialized] public Dictionary<int, ItemsInShopClass> ItemsInShopDictinary = new Dictionary<int, ItemsInShopClass>();

            [Serializable]
            public class ItemsInShopClass
            {
                public int ID;
                /// <summary>
                /// In hundredths of a coin, like the player's coins.
                /// </summary>
                public int Cost;
            }
        }

        [Serializable]
        public class EnemyListClass
        {
            public int ID;
            /// <summary>
            /// Weight among the enemies of an area; 15 or less makes the enemy rare.
            /// </summary>
            public int ChanceToMeet;
            public string EnemyPrefab;
            public int AchivementModify = 10;
            public ParametersClass Parameters = new ParametersClass();
        }
    }
}
