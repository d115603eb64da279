/*
 * Serializable achievement data: a list of achievement records, each carrying a category, an ID, a
 * reward kind and amount, progress counters and flags for claim state and timed goals.
 */
using System.Collections.Generic;

namespace AchievementsSystem.Classes { 
    [System.Serializable]
    public class AchievementsPrefs {
        public enum AcivementType {
            Distance,
            CityAchive,
            MonsterKill,
            Kills,
            DistanceAll,
            TowerHeight,
            ArenaLeague,
            ArenaWins
        }
        
        public enum RewardType {
            Bricks,
            Coins,
            Emeralds
        }
        
        public List<AchivementClass> Acivements = new List<AchivementClass>();
            
        [System.Serializable]
        public class AchivementClass {
            public AcivementType Type;
            public int ID;
            public RewardType rType;
            
            public int rValue = 1;
            /// <summary>
            /// While Tmp is true, AchievementsItem parses End as a date-time in the settings'
            /// default format and compares it with the current UTC time.
            /// </summary>
            public string End = "0";
            public int Value;
            /// <summary>
            /// Goal of a timed achievement; the UI uses it as the bar's target, and for distance
            /// types divides it by 100 for display.
            /// </summary>
            public int TmpG;
            public int NotReceived;
            
            public bool Received = true;
            public bool Tmp = false;
            
        }
    }
}
