/*
 * Keeps the hero's goals in one saved list of permanent and timed entries, turns game events into
 * progress, and pays rewards when a goal is claimed. LoadAchivements reads the saved list, adds
 * any permanent goal that is missing and saves, then lets GenerateTempAchivements start a new
 * timed cycle if the stored one has run out. AddAchiveValue runs the same check first, so a cycle
 * can roll over in the middle of play. Every step reached raises a goal's NotReceived count, which
 * ReceiveReward turns into coins, bricks or Mana. Distances, kills, arena wins and tower height
 * are also kept in Leaderboards and reported when the user is signed in and achievements are
 * enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using AppSettings;
using AchievementsSystem.Classes;
using AchievementsSystem.UI;

namespace AchievementsSystem
{
    /// <summary>
    /// Keeps the goals (saved as "Char_Achievements"), counts progress, makes the timed goals of
    /// each 4-hour cycle ("TmpAchivesCycle") and pays claimed rewards.
    /// </summary>
    public static class AchievementsMain
    {
        /// <summary>
        /// Null until LoadAchivements runs; GenerateTempAchivements loads on demand while it is
        /// null.
        /// </summary>
        public static AchievementsPrefs CurrentPrefs;
        public static AchievementsUpdater UI;
        public static AchievementsGoalsTimers GoalsTimer;
        /// <summary>
        /// The updater that last got LoadData, so a newly set updater is filled even in the middle
        /// of a cycle.
        /// </summary>
        static AchievementsGoalsTimers LoadedTimer;

        /// <summary>
        /// Distance steps in hundredths of a km, each with its Play Games achievement.
        /// </summary>
        public static List<int> DistanceAchives = new List<int> { 500, 1000, 2000, 5000, 10000, 15000, 20000, 25000, 30000, 40000, 50000, 80000, 100000 };
        /// <summary>
        /// Same order and count as DistanceAchives: index i of one matches index i of the other.
        /// </summary>
        static readonly string[] DistanceIds = { GPGSIds.achievement_5_km, GPGSIds.achievement_10_km, GPGSIds.achievement_20_km, GPGSIds.achievement_50_km, GPGSIds.achievement_100_km, GPGSIds.achievement_150_km, GPGSIds.achievement_200_km, GPGSIds.achievement_250_km, GPGSIds.achievement_300_km, GPGSIds.achievement_400_km, GPGSIds.achievement_500_km, GPGSIds.achievement_800_km, GPGSIds.achievement_1000_km };

        public static AchievementsLeaderboardProgress Leaderboards = new AchievementsLeaderboardProgress();

        const int CycleHours = 4;

        public static void LoadAchivements()
        {
            CurrentPrefs = null;
            // A missing or empty key, or JSON that gives null, starts from an empty set of goals.
            if (PlayerPrefsLoader.HasKey("Char_Achievements") && PlayerPrefsLoader.GetString("Char_Achievements") != string.Empty)
                CurrentPrefs = JsonUtility.FromJson<AchievementsPrefs>(PlayerPrefsLoader.GetString("Char_Achievements"));
            if (CurrentPrefs == null)
                CurrentPrefs = new AchievementsPrefs();
            Leaderboards = new AchievementsLeaderboardProgress();

            // Each Goal call adds a permanent goal only when none of that type and ID exists, so
            // saved progress survives and enemies or cities new to the settings get goals on the
            // next load.
            Goal(AchievementsPrefs.AcivementType.Distance, 0, AchievementsPrefs.RewardType.Emeralds, 1);
            Goal(AchievementsPrefs.AcivementType.Kills, 0, AchievementsPrefs.RewardType.Coins, 1000);
            foreach (var Enemy in SettingsGlobal.Instance.EnemyDictionary)
                Goal(AchievementsPrefs.AcivementType.MonsterKill, Enemy.Key, AchievementsPrefs.RewardType.Bricks, 5);
            foreach (var City in SettingsGlobal.Instance.CitiesList)
            {
                // Cities at a distance of 0 or less get no goal.
                if (City.DistanceFromStart > 0)
                    Goal(AchievementsPrefs.AcivementType.CityAchive, City.ID, AchievementsPrefs.RewardType.Emeralds, 2);
            }
            Goal(AchievementsPrefs.AcivementType.ArenaWins, 0, AchievementsPrefs.RewardType.Coins, 0);
            Goal(AchievementsPrefs.AcivementType.TowerHeight, 0, AchievementsPrefs.RewardType.Bricks, 0);

            // The goals are saved before the cycle check, so newly added goals are stored even
            // when no new cycle starts.
            Save();
            GenerateTempAchivements();
        }

        /// <summary>
        /// The non-timed goal of this type and id, added with its reward when missing.
        /// </summary>
        static AchievementsPrefs.AchivementClass Goal(AchievementsPrefs.AcivementType Type, int ID, AchievementsPrefs.RewardType rType, int rValue)
        {
            AchievementsPrefs.AchivementClass A = CurrentPrefs.Acivements.Find(a => !a.Tmp && a.Type == Type && a.ID == ID);
            if (A == null)
            {
                A = new AchievementsPrefs.AchivementClass { Type = Type, ID = ID, rType = rType, rValue = rValue };
                CurrentPrefs.Acivements.Add(A);
            }
            return A;
        }

        /// <summary>
        /// Starts a new 4-hour cycle of timed goals once the stored one has run out. Timed goals
        /// with a reward still to claim are kept; the rest go.
        /// </summary>
        public static void GenerateTempAchivements()
        {
            if (CurrentPrefs == null)
            {
                LoadAchivements();
                return;
            }

            string Format = SettingsGlobal.Instance.DefaultDateTimeStringFormat;
            DateTime Now = DateTime.UtcNow;
            bool Fresh = false;
            // A new cycle starts when none was stored, or when the stored start plus 4 hours is
            // not after now: a cycle begun at 10:00 UTC rolls over on any call from 14:00 on.
            if (!PlayerPrefsLoader.HasKey("TmpAchivesCycle") || DateTime.ParseExact(PlayerPrefsLoader.GetString("TmpAchivesCycle"), Format, CultureInfo.InvariantCulture).AddHours(CycleHours) <= Now)
            {
                // Timed goals already claimed or with nothing waiting are dropped; one that was
                // met but not claimed stays into the new cycle.
                CurrentPrefs.Acivements.RemoveAll(a => a.Tmp && (a.Received || a.NotReceived == 0));
                PlayerPrefsLoader.SetString("TmpAchivesCycle", Now.ToString(Format, CultureInfo.InvariantCulture));
                string End = Now.AddHours(CycleHours).ToString(Format, CultureInfo.InvariantCulture);

                // Integer Random.Range excludes its upper bound, so targets are 20 to 50 kills in
                // steps of 10, 3 to 10 kills of one monster, 500 to 2500 distance in steps of 500,
                // and 1 to 3 arena wins.
                TmpGoal(AchievementsPrefs.AcivementType.Kills, 0, UnityEngine.Random.Range(2, 6) * 10, End);
                int Monster = TmpMonster();
                // When no common enemy is found, the monster goal is left out of this cycle.
                if (Monster >= 0)
                    TmpGoal(AchievementsPrefs.AcivementType.MonsterKill, Monster, UnityEngine.Random.Range(3, 11), End);
                TmpGoal(AchievementsPrefs.AcivementType.DistanceAll, 0, UnityEngine.Random.Range(1, 6) * 500, End);
                TmpGoal(AchievementsPrefs.AcivementType.ArenaWins, 0, UnityEngine.Random.Range(1, 4), End);

                Save();
                Fresh = true;
            }

            // The timers UI reloads after a new cycle, or when an updater other than the last one
            // loaded has been set.
            if (GoalsTimer != null && (Fresh || GoalsTimer != LoadedTimer))
            {
                LoadedTimer = GoalsTimer;
                GoalsTimer.LoadData();
            }
        }

        static void TmpGoal(AchievementsPrefs.AcivementType Type, int ID, int Target, string End)
        {
            // Range(0, 3) picks one of the first three RewardType values.
            AchievementsPrefs.RewardType rType = (AchievementsPrefs.RewardType)UnityEngine.Random.Range(0, 3);
            // Emeralds pay 1 or 2, Coins 500 to 2000 in steps of 100, and the remaining type 5 to
            // 15.
            int rValue = rType == AchievementsPrefs.RewardType.Emeralds ? UnityEngine.Random.Range(1, 3) : rType == AchievementsPrefs.RewardType.Coins ? UnityEngine.Random.Range(5, 21) * 100 : UnityEngine.Random.Range(5, 16);
            CurrentPrefs.Acivements.Add(new AchievementsPrefs.AchivementClass { Type = Type, ID = ID, TmpG = Target, End = End, Tmp = true, rType = rType, rValue = rValue });
        }

        /// <summary>
        /// A common (ChanceToMeet above 15) enemy of the area of the last city the hero has
        /// passed, or -1 when there is none.
        /// </summary>
        static int TmpMonster()
        {
            // Without a CharactersStorage instance the distance counts as 0.
            int Distance = Characters.CharactersStorage.Instance != null ? Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart : 0;
            List<int> Enemies = new List<int>();
            // Each city replaces the list with its own common enemies, and the loop stops at the
            // first city beyond the hero's distance once the list is not empty: with cities at 0
            // and 100 and the hero at 50, the first city's enemies are kept, or the second city's
            // if the first had none.
            foreach (var City in SettingsGlobal.Instance.CitiesList)
            {
                if (City.DistanceFromStart > Distance && Enemies.Count > 0)
                    break;
                Enemies.Clear();
                foreach (int ID in City.EnemiesInArea)
                {
                    // An enemy counts as common when its ChanceToMeet is above 15.
                    if (SettingsGlobal.Instance.EnemyDictionary[ID].ChanceToMeet > 15)
                        Enemies.Add(ID);
                }
            }
            return Enemies.Count > 0 ? Enemies[UnityEngine.Random.Range(0, Enemies.Count)] : -1;
        }

        /// <summary>
        /// Counts progress. Distance and TowerHeight take the current value, the rest an increase.
        /// Each step reached (DistanceAchives, powers of 10 for kills, powers of the enemy's
        /// AchivementModify for monster kills, a city reached, a timed target met before its End)
        /// adds a reward waiting to be claimed.
        /// </summary>
        public static void AddAchiveValue(AchievementsPrefs.AcivementType Type, int ID, int Value)
        {
            // The cycle check runs first, so an expired cycle is replaced before the value is
            // counted.
            GenerateTempAchivements();
            DateTime Now = DateTime.UtcNow;

            foreach (AchievementsPrefs.AchivementClass A in CurrentPrefs.Acivements)
            {
                // Only goals of this type with this exact ID take the value, timed and permanent
                // alike.
                if (A.Type != Type || A.ID != ID)
                    continue;

                if (A.Tmp)
                {
                    // A timed goal counts only while it is below its target and before its End,
                    // and its progress is capped at the target: with a target of 30, a value of 25
                    // and an increase of 10 it becomes 30 and one reward waits, and later events
                    // leave it unchanged.
                    if (A.Value < A.TmpG && DateTime.ParseExact(A.End, SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture) > Now)
                    {
                        A.Value = Mathf.Min(A.Value + Value, A.TmpG);
                        if (A.Value >= A.TmpG)
                            Pending(A, 1);
                    }
                    continue;
                }

                int Old = A.Value;
                if (Type == AchievementsPrefs.AcivementType.Distance)
                {
                    // Distance never goes down: a value at or below the stored one changes
                    // nothing.
                    if (Value <= Old)
                        continue;
                    A.Value = Value;
                    for (int i = 0; i < DistanceAchives.Count; i++)
                    {
                        // Every step passed in one update counts: going from 900 to 2100 passes
                        // 1000 and 2000, each adding a reward and unlocking its achievement.
                        if (Old < DistanceAchives[i] && DistanceAchives[i] <= Value)
                        {
                            Pending(A, 1);
                            Unlock(DistanceIds[i]);
                        }
                    }
                    // City goals are set from the same distance, and each pays once, when first
                    // reached.
                    ReachCities(Value);
                    Board(GPGSIds.leaderboard_largest_distance, Value);
                }
                else if (Type == AchievementsPrefs.AcivementType.TowerHeight)
                {
                    // Tower height replaces the stored value, lower or higher, and pays no step
                    // reward.
                    A.Value = Value;
                    Board(GPGSIds.leaderboard_tower_height, Value);
                }
                else
                {
                    A.Value += Value;
                    if (Type == AchievementsPrefs.AcivementType.Kills)
                    {
                        // With powers of 10, a kill count rising from 95 to 105 passes 100 and
                        // adds one reward; one rising from 0 to 10 passes 10.
                        Pending(A, Steps(10, Old, A.Value));
                        Board(GPGSIds.leaderboard_monster_killer, A.Value);
                    }
                    else if (Type == AchievementsPrefs.AcivementType.MonsterKill)
                        Pending(A, Steps(SettingsGlobal.Instance.EnemyDictionary[ID].AchivementModify, Old, A.Value));
                    else if (Type == AchievementsPrefs.AcivementType.ArenaWins)
                        Board(GPGSIds.leaderboard_arena_wins, A.Value);
                }
            }

            // LoadAchivements adds no permanent DistanceAll goal; the running total for the
            // leaderboard is kept under its own key, Achive_Traveled.
            if (Type == AchievementsPrefs.AcivementType.DistanceAll)
            {
                int Traveled = PlayerPrefsLoader.GetInt("Achive_Traveled") + Value;
                PlayerPrefsLoader.SetInt("Achive_Traveled", Traveled);
                Board(GPGSIds.leaderboard_distance_traveled, Traveled);
            }

            Save();
        }

        /// <summary>
        /// How many powers of Base lie in (Old, New].
        /// </summary>
        static int Steps(float Base, int Old, int New)
        {
            int Count = 0;
            // A base of 1 or less would never let P pass New, so such a base counts nothing.
            if (Base <= 1)
                return 0;
            // P takes the powers of Base up to New: with Base 3, Old 5 and New 30, the powers 9
            // and 27 count, giving 2.
            for (float P = Base; P <= New; P *= Base)
            {
                if (P > Old)
                    Count += 1;
            }
            return Count;
        }

        static void ReachCities(int Distance)
        {
            foreach (var City in SettingsGlobal.Instance.CitiesList)
            {
                // Only cities with a positive distance that the hero has reached are checked; a
                // Value of 0 marks one not yet paid.
                if (City.DistanceFromStart <= 0 || City.DistanceFromStart > Distance)
                    continue;
                AchievementsPrefs.AchivementClass A = CurrentPrefs.Acivements.Find(a => !a.Tmp && a.Type == AchievementsPrefs.AcivementType.CityAchive && a.ID == City.ID);
                if (A != null && A.Value == 0)
                {
                    A.Value = 1;
                    Pending(A, 1);
                }
            }
        }

        static void Pending(AchievementsPrefs.AchivementClass A, int Count)
        {
            if (Count <= 0)
                return;
            A.NotReceived += Count;
            // New steps reopen a goal that was already claimed, so ReceiveReward will pay again.
            A.Received = false;
        }

        /// <summary>
        /// Pays rValue in rType for every step waiting on this goal (emeralds are Mana, coins in
        /// hundredths); a timed goal that ran out unmet pays nothing.
        /// </summary>
        public static void ReceiveReward(AchievementsPrefs.AchivementClass Achivement)
        {
            // A claimed goal with no new steps pays nothing.
            if (Achivement.Received)
                return;

            // Every waiting step pays rValue, so 3 steps of a 5-brick goal pay 15; a goal with no
            // steps waiting pays 0 but is still marked claimed, so the next new cycle removes it
            // if it is timed.
            int Pay = Achivement.rValue * Achivement.NotReceived;
            Achivement.NotReceived = 0;
            Achivement.Received = true;

            Characters.Parameters.ParametersClass.Parameters P = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes;
            if (Achivement.rType == AchievementsPrefs.RewardType.Coins)
                P.Coins += Pay;
            else if (Achivement.rType == AchievementsPrefs.RewardType.Bricks)
                P.Bricks += Pay;
            else
                P.Mana += Pay;

            Save();
            // Both the goals and the character's parameters are saved after paying.
            Characters.CharactersStorage.SaveLocalCharParameters(false);
        }

        static void Save()
        {
            PlayerPrefsLoader.SetString("Char_Achievements", JsonUtility.ToJson(CurrentPrefs));
        }

        static bool Online()
        {
            return Social.localUser.authenticated && SettingsGlobal.Instance.isAchievements;
        }

        static void Unlock(string Id)
        {
            // Reports 100 percent progress, which unlocks the achievement, and ignores the result.
            if (Online())
                Social.ReportProgress(Id, 100.0, Success => { });
        }

        static void Board(string Id, int Value)
        {
            // On first use a board is added to both the dictionary and the list, and after that
            // only its value changes; the local copy is updated whether or not the user is online.
            AchievementsLeaderboardProgress.LeaderboardClass L;
            if (!Leaderboards.LeaderboardsDictionary.TryGetValue(Id, out L))
            {
                L = new AchievementsLeaderboardProgress.LeaderboardClass { board = Id };
                Leaderboards.LeaderboardsDictionary[Id] = L;
                Leaderboards.LeaderboardsList.Add(L);
            }
            L.value = Value;
            if (Online())
                Social.ReportScore(Value, Id, Success => { });
        }
    }
}
