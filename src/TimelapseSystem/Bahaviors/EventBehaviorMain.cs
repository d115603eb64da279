/*
 * Advances the hero one step per call through a small integer state machine: walking along a line
 * of cities, meeting and fighting enemies in turns, dying and waiting to respawn, or fighting
 * opponents stored in the saved arena record. EventOccured is the entry point: it dispatches on
 * CurrentCharacterState to the walking, arena or fighting routine, then handles the death and
 * arena-win waits. The selection routines fill EnemyMain.EnemyActiveObjectsPool, and the fighting
 * routine picks its target from that pool and removes it when it dies or escapes. All state lives
 * in static fields, so turn order, counters and cached animator scripts persist between calls. The
 * player's parameters are saved at the end of every call.
 */
using UnityEngine;
using System.Collections.Generic;

using Characters;
using Characters.Actions;
using Characters.Enemy;
using Characters.Parameters;
using Characters.Generator;

using AchievementsSystem;
using AchievementsSystem.Classes;

using Arena;
using Arena.Classes;

using TutorialSystem;

using ADS;

using BattleSystem;

using SystemMessage;

using AppSettings;

using Audio;

using UI;
using UI.EnemyInfo;
using UI.InSceneInfo.CharTopInfo;

using ResourcesLoader;

namespace TimelapseSystem.Bahaviors
{
    /// <summary>
    /// Every member is static, so the class holds one shared game state, and each call to
    /// EventOccured is one tick of it.
    /// </summary>
    public class EventBehaviorMain
    {
        /// <summary>
        /// State codes used here are 0 for walking or waiting for an arena opponent, 1 for
        /// fighting, 2 for a dead hero and 3 for a won arena fight. Each routine returns the next
        /// code, and EventOccured stores it.
        /// </summary>
        public static int CurrentCharacterState = 0;

        /// <summary>
        /// Marks whose turn it is in a fight: true means the hero strikes and false means the enemy
        /// does. Every encounter starts with false, so the enemy hits first, and each fighting tick
        /// flips it.
        /// </summary>
        private static bool TicTac = true;
        /// <summary>
        /// Holds the name returned by the last enemy selection, or "false" when none was spawned.
        /// </summary>
        private static string EnemyString = string.Empty;
        /// <summary>
        /// Caches the local hero's animator event script, fetched lazily from its
        /// PlayerCharacterUpdater the first time any routine needs it.
        /// </summary>
        private static PlayerCharacterAnimatorEvents PlayerAnimatorEvents = null;
        /// <summary>
        /// Cleared after an enemy dies and when an encounter starts, so the next fight picks up the new
        /// target's animator even after an escape or a clicker kill.
        /// </summary>
        private static PlayerCharacterAnimatorEvents EnemyAnimatorEvents = null;
        /// <summary>
        /// True only for the first EventOccured call. That call skips both the five-second wait and
        /// the full-overlap check, so a hero in state 2 or 3 on that call respawns at once.
        /// </summary>
        private static bool FirstLoad = true;

        /// <summary>
        /// Marks when the current arena wait began. MinValue means it has not started, so the next
        /// arena tick starts it instead of rolling for an opponent.
        /// </summary>
        private static System.DateTime StartArenaTimer = System.DateTime.MinValue;
        /// <summary>
        /// Time of the last arena win; state 3 waits five seconds from it before respawning.
        /// </summary>
        private static System.DateTime ArenaWinTimer = System.DateTime.MinValue;

        /// <summary>
        /// Counts forward steps taken while the target city lies behind the hero. At 20 it resets
        /// and a message offers the way back to town.
        /// </summary>
        public static int ReturnCounter = 0;
        /// <summary>
        /// Fight ticks left before a rare enemy escapes. It is set when a rare enemy is chosen and
        /// decremented on every fight tick against it.
        /// </summary>
        public static int EnemyRunCounter = 0;

        /// <summary>
        /// Per-candidate weight ranges for the enemy roll: x is the inclusive start and y the
        /// exclusive end of each enemy's slice. Index i matches EnemiesInArea[i] of the chosen
        /// city.
        /// </summary>
        private static List<Vector2> EnemyGraduation = new List<Vector2>();
        /// <summary>
        /// Icon and text pairs for the floating combat text over the hero and over the enemy. They
        /// are cleared at the start of each fight tick and filled by that tick's strike.
        /// </summary>
        private static List<string> MessageCharIcon = new List<string>();
        private static List<string> MessageCharText = new List<string>();
        private static List<string> MessageEnemyIcon = new List<string>();
        private static List<string> MessageEnemyText = new List<string>();

        /// <summary>
        /// States 0 and 1 are exclusive (else if), so an encounter found while walking is fought
        /// from the next tick on. The death and win checks are separate ifs, so a death or win
        /// produced this tick is handled in the same call.
        /// </summary>
        public static void EventOccured(bool IsArena = false)
        {
            if (CurrentCharacterState == 0)
            {
                if (IsArena)
                {
                    CurrentCharacterState = ArenaBattleBehavior();
                }
                else
                {
                    CurrentCharacterState = DefaultWalkingBehavior();
                }
            }
            else if(CurrentCharacterState == 1)
            {
                CurrentCharacterState = DefaultFightingBehavior(IsArena);
            }
            // While dead, the death animation is replayed every tick. Once five seconds have
            // passed since CharacterDeath, Overlap is called on each tick until FullOverlap is
            // set, and only then does the hero respawn.
            if (CurrentCharacterState == 2)
            {
                if(PlayerAnimatorEvents == null)
                {
                    PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                }
                PlayerAnimatorEvents.Death();

                System.TimeSpan ts = System.DateTime.UtcNow.Subtract(CharactersStorage.Instance.PlayerCharParams.CharacterDeath);
                if(ts.TotalSeconds > 5f || FirstLoad)
                {
                    SceneOverlaper.Overlap();
                    if(SceneOverlaper.FullOverlap || FirstLoad)
                    {
                        EventBehaviorCharRespawn.Respawn(IsArena);
                        // Clearing the arena timer makes the next arena tick restart the
                        // one-second wait before the next opponent.
                        StartArenaTimer = System.DateTime.MinValue;
                    }
                }
            }
            // An arena win goes through the same wait, overlap and respawn sequence, timed from
            // ArenaWinTimer instead of the death time.
            if (CurrentCharacterState == 3)
            {
                System.TimeSpan ts = System.DateTime.UtcNow.Subtract(ArenaWinTimer);
                if (ts.TotalSeconds > 5f || FirstLoad)
                {
                    SceneOverlaper.Overlap();
                    if (SceneOverlaper.FullOverlap || FirstLoad)
                    {
                        EventBehaviorCharRespawn.Respawn(IsArena);
                        StartArenaTimer = System.DateTime.MinValue;
                    }
                }
            }

            FirstLoad = false;
            // Runs on every tick whatever the state, so distance, health and other changes from
            // this tick are persisted.
            CharactersStorage.SaveLocalCharParameters(false);
        }

        /// <summary>
        /// Returns 0 to keep walking, 1 when an enemy was spawned and a fight starts, or 2 when the
        /// hero is dead. Nothing happens until the tutorial updater exists and the tutorial has
        /// ended. The hero moves only on ticks where the first roll passes TextOccuredChance; on
        /// other ticks he plays the run animation but stays put.
        /// </summary>
        public static int DefaultWalkingBehavior()
        {
            if(TutorialSystemUpdater.Instance == null)
            {
                return 0;
            }
            if (TutorialSystemUpdater.Instance.TutorialEnd == false)
            {
                return 0;
            }

            // A hero with no health is stamped with the death time that EventOccured counts its
            // five-second wait from.
            if(CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
            {
                CharactersStorage.Instance.PlayerCharParams.CharacterDeath = System.DateTime.UtcNow;

                if (PlayerAnimatorEvents == null)
                {
                    PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                }
                PlayerAnimatorEvents.Death();
                return 2;
            }

            if (PlayerAnimatorEvents == null)
            {
                PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
            }
            PlayerAnimatorEvents.Run(1);
            // Two independent rolls from 1 to 100. The first gates the whole step; the second is
            // kept for the encounter check after moving. With TextOccuredChance 50 and
            // ChanceToMeetEnemy 20, an encounter is rolled on about 10 percent of ticks.
            int OccuridTextCheck = Random.Range(1, 101);
            if(OccuridTextCheck <= SettingsGlobal.Instance.TextOccuredChance)
            {
                int EnemyFindFormula = Random.Range(1, 101);
                // Position before this step. The arrival checks compare it with the target city to
                // tell whether the hero crossed that city during this step.
                int CurrentCityDistance = CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart;
                int TargetCityDistance = 0;
                // Finds TargetCityDistance, the next available city in the walking direction,
                // skipping cities whose IsAvailable is 0. Walking forward, it takes the first
                // available city in list order at or beyond the hero; if there is none, it ends on
                // the last available city, which lies behind him. Example: with cities at 0, 1000
                // and 2500 and the hero at 1200, the loop stops on 2500.
                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= 0)//Начало пути - город меньше отходить не может
                {
                    for(int i = 0; i < SettingsGlobal.Instance.CitiesList.Count; i++)
                    {
                        if(SettingsGlobal.Instance.CitiesList[i].IsAvailable == 0)
                        {
                            continue;
                        }
                        if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                        {
                            TargetCityDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                            {
                                break;
                            }
                        }
                        else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                        {
                            // Walking back, the loop keeps the last available city strictly below
                            // the hero and stops at the first that is not. With cities at 0, 1000
                            // and 2500 and the hero at 1200 the result is 1000; a hero standing
                            // exactly on 1000 targets 0.
                            if(CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                            {
                                TargetCityDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                            }
                            else
                            {
                                break;
                            }
                            TargetCityDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                        }
                    }
                }
                else
                {
                    // Behind the start city, the hero is put back on it, turns forward, a fade
                    // starts, and the tick ends without moving.
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = 0;
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
                    FaderMain.Instance.StartFaderIn(2);
                    return 0;
                }

                // DistanceSpeed stays 0 if the direction is neither 1 nor -1, or if this block
                // throws before setting it. The encounter pull-back below is skipped when it is 0.
                int DistanceSpeed = 0;
                try
                {
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        // The step is MovementSpeed raised by one percent per unit of SpeedRewards
                        // times AdBonus, then rounded. Example: MovementSpeed 200, SpeedRewards 1
                        // and AdBonus 10 give 200 + 2 * 10 = 220.
                        DistanceSpeed = Mathf.RoundToInt(SettingsGlobal.Instance.MovementSpeed + SettingsGlobal.Instance.MovementSpeed / 100 * (ADSMain.ADSData.SpeedRewards * SettingsGlobal.Instance.AdBonus));
                        CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart += DistanceSpeed;
                        AchievementsSystem.Classes.AchievementsPrefs.AcivementType AchiveType = AchievementsPrefs.AcivementType.Distance;
                        // Forward steps report the absolute position to the Distance achievement
                        // and the step length to DistanceAll. Backward steps report only the step
                        // length to DistanceAll.
                        AchievementsMain.AddAchiveValue(AchiveType, 0, CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart);
                        AchiveType = AchievementsPrefs.AcivementType.DistanceAll;
                        AchievementsMain.AddAchiveValue(AchiveType, 0, DistanceSpeed);
                    }
                    else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        DistanceSpeed = Mathf.RoundToInt(SettingsGlobal.Instance.MovementSpeed + SettingsGlobal.Instance.MovementSpeed / 100 * (ADSMain.ADSData.SpeedRewards * SettingsGlobal.Instance.AdBonus));
                        CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart -= DistanceSpeed;
                        AchievementsSystem.Classes.AchievementsPrefs.AcivementType AchiveType = AchievementsPrefs.AcivementType.DistanceAll;
                        AchievementsMain.AddAchiveValue(AchiveType, 0, DistanceSpeed);
                    }
                }
                catch
                {
                }
                try
                {
                    // Reaching or passing the start city while walking back clamps the hero to 0,
                    // turns him forward and fades, which ends the tick.
                    if(CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= 0)
                    {
                        CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = 0;
                        CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
                        FaderMain.Instance.StartFaderIn(2);
                        return 0;
                    }
                    if(CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        // Forward arrival: the hero was short of the target and is now on or past
                        // it, so he is snapped onto the city and the tick ends with a fade.
                        // Example: at 2400 with the target at 2500, a 220 step lands at 2620 and
                        // is reset to 2500.
                        if(CurrentCityDistance < TargetCityDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= TargetCityDistance)
                        {
                            CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = TargetCityDistance;
                            CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
                            FaderMain.Instance.StartFaderIn(2);
                            return 0;
                        }
                        else if(CurrentCityDistance > TargetCityDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= TargetCityDistance)
                        {
                            // Past the last available city the target lies behind the hero, so
                            // every forward step here counts toward the return prompt. Each 20th
                            // such step shows the system message whose callback is
                            // ReturnToTheCity.
                            ReturnCounter++;
                            if(ReturnCounter >= 20)
                            {
                                ReturnCounter = 0;
                                string Label = TranslationEngine.Instance.Trans["System_Message_Label#5"];
                                string Text = TranslationEngine.Instance.Trans["System_Message_Text#5"];
                                SystemMessageUpdater.Instance.ShowMessage(Label, Text, ReturnToTheCity);
                            }
                        }
                    }
                    else if(CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        // A backward arrival snaps the hero onto the city and also turns him
                        // forward, so after reaching a city he walks ahead from there.
                        if(CurrentCityDistance > TargetCityDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= TargetCityDistance)
                        {
                            CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = TargetCityDistance;
                            CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
                            FaderMain.Instance.StartFaderIn(2);
                            return 0;
                        }
                    }
                    // The encounter roll is checked only when no arrival has ended the tick. A
                    // result of "false" from SelectEnemyForFight means no enemy was spawned.
                    if (EnemyFindFormula <= SettingsGlobal.Instance.ChanceToMeetEnemy)
                    {
                        EnemyString = SelectEnemyForFight();
                        if (EnemyString != "false")
                        {
                            // An encounter more than 300 from the target city takes back three
                            // quarters of the step, leaving DistanceSpeed / 4 of progress (integer
                            // division). Example: a 220 step is cut back by 220 - 55 = 165, so the
                            // hero nets 55. Near a city the full step stands.
                            if (DistanceSpeed > 0 && Mathf.Abs(CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart - TargetCityDistance) > 300)
                            {
                                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                                {
                                    CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart -= DistanceSpeed - Mathf.RoundToInt((DistanceSpeed / 4));
                                }
                                else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                                {
                                    CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart += DistanceSpeed - Mathf.RoundToInt((DistanceSpeed / 4));
                                }
                                if(CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < 0)
                                {
                                    CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = 0;
                                }
                            }

                            if (PlayerAnimatorEvents == null)
                            {
                                PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                            }
                            PlayerAnimatorEvents.Run(0);
                            // Setting TicTac to false gives the enemy the first strike of the
                            // fight.
                            TicTac = false;
                            EnemyAnimatorEvents = null;
                            return 1;
                        }
                    }
                }
                catch
                {
                }
            }

            return 0;
        }
        /// <summary>
        /// The first call only starts StartArenaTimer, and no opponent is rolled until at least one
        /// second has passed. Returns 0 to wait, 1 when an opponent was spawned, or 2 when the hero
        /// is dead. The hero does not move here and there is no second roll: passing
        /// TextOccuredChance is enough to spawn the next stored opponent, if one remains.
        /// </summary>
        private static int ArenaBattleBehavior()
        {
            if (PlayerAnimatorEvents == null)
            {
                PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
            }
            if (StartArenaTimer == System.DateTime.MinValue)
            {
                StartArenaTimer = System.DateTime.UtcNow;
                return 0;
            }
            System.TimeSpan ts = System.DateTime.UtcNow.Subtract(StartArenaTimer);
            if (ts.TotalSeconds < 1d)
            {
                return 0;
            }

            if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
            {
                CharactersStorage.Instance.PlayerCharParams.CharacterDeath = System.DateTime.UtcNow;

                if (PlayerAnimatorEvents == null)
                {
                    PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                }
                PlayerAnimatorEvents.Death();
                return 2;
            }
            PlayerAnimatorEvents.Run(0);
            int OccuridTextCheck = Random.Range(1, 101);
            if (OccuridTextCheck <= SettingsGlobal.Instance.TextOccuredChance)
            {
                Debug.Log("Arena Event Text Occured");
                EnemyString = SelectArenaEnemyForFight();
                if (EnemyString != "false")
                {
                    // As in walking, the opponent strikes first.
                    TicTac = false;
                    return 1;
                }
            }


            return 0;
        }
        /// <summary>
        /// Spawns a weighted-random enemy for the hero's current zone and registers it in
        /// EnemyMain.EnemyActiveObjectsPool. Returns the enemy's name, or "false" when the roll
        /// picks nothing. The enemy info panel is reloaded either way.
        /// </summary>
        public static string SelectEnemyForFight()
        {
            string Result = "false";
            int CityID = 0;
            // Picks the zone city by position, without checking IsAvailable. Walking forward, the
            // hero belongs to the next city once he is past the midpoint between two cities;
            // walking back, he belongs to the nearer city on either side of the midpoint. Example
            // with city A at 0 and city B at 1000 (midpoint 500): forward, 400 gives A and 600
            // gives B; backward, 600 gives B and 400 gives A.
            for (int i = 0; i < SettingsGlobal.Instance.CitiesList.Count; i++)
            {
                if (i > 0)
                {
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        int PreviousCityDistance = SettingsGlobal.Instance.CitiesList[i - 1].DistanceFromStart;
                        int CurrentCityDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                        int Center = ((CurrentCityDistance - PreviousCityDistance) / 2) + PreviousCityDistance;
                        if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < Center)
                        {
                            break;
                        }
                        else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= Center && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= CurrentCityDistance)
                        {
                            CityID = SettingsGlobal.Instance.CitiesList[i].ID;
                            break;
                        }
                    }
                    else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        int PreviousCityDistance = SettingsGlobal.Instance.CitiesList[i - 1].DistanceFromStart;
                        int CurrentCityDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                        int Center = ((CurrentCityDistance - PreviousCityDistance) / 2) + PreviousCityDistance;
                        if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > Center && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < CurrentCityDistance)
                        {
                            CityID = SettingsGlobal.Instance.CitiesList[i].ID;
                            break;
                        }
                        else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= Center && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > PreviousCityDistance)
                        {
                            CityID = SettingsGlobal.Instance.CitiesList[i - 1].ID;
                            break;
                        }
                    }
                }
                // Fallback when no branch above has decided: the last city at or behind the hero
                // keeps the zone. If there is none, CityID stays 0.
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                {
                    CityID = SettingsGlobal.Instance.CitiesList[i].ID;
                }
            }
            // Removes enemy IDs that have no EnemyDictionary entry from the city's own list, so
            // the removal lasts for later calls. The q-- re-checks the index that the next item
            // shifted into.
            for (int q = 0; q < SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea.Count; q++)
            {
                if (!SettingsGlobal.Instance.EnemyDictionary.ContainsKey(SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea[q]))
                {
                    SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea.RemoveAt(q);
                    q--;
                }
            }

            // Builds back-to-back weight ranges. Example: weights 50, 30 and 7 give the ranges
            // [0,50), [50,80) and [80,87), with mx ending at 87.
            EnemyGraduation.Clear();
            int mx = 0;//max
            for (int i = 0; i < SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea.Count; i++)
            {
                SettingsGlobal.EnemyListClass Enemy = SettingsGlobal.Instance.EnemyDictionary[SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea[i]];
                int ChanceToMeet = Enemy.ChanceToMeet;

                // Rare enemies (ChanceToMeet of 15 or less) have their weight cut by this hero's
                // MonsterKill count for them. With no achievement data or no record the weight is
                // 1; with 1 to 10 kills it drops by ten percent per kill; above 10 kills it is 1.
                // A record with 0 or fewer kills leaves the base weight.
                if (ChanceToMeet <= 15)
                {
                    if(AchievementsMain.CurrentPrefs == null)
                    {
                        ChanceToMeet = 1;
                    }
                    else
                    {
                        AchievementsSystem.Classes.AchievementsPrefs.AchivementClass achivementClass = null;
                        for (int j1 = 0; j1 < AchievementsMain.CurrentPrefs.Acivements.Count; j1++)
                        {
                            if (AchievementsMain.CurrentPrefs.Acivements[j1].Type == AchievementsPrefs.AcivementType.MonsterKill && AchievementsMain.CurrentPrefs.Acivements[j1].ID == Enemy.ID)
                            {
                                achivementClass = AchievementsMain.CurrentPrefs.Acivements[j1];
                                break;
                            }
                        }
                        if (achivementClass != null)
                        {
                            if (achivementClass.Value <= 10 && achivementClass.Value > 0)
                            {
                                // Example: a base weight of 10 with 3 kills gives 10 - 0.1 * 30 =
                                // 7. With 10 kills the result is 0, and the clamp below raises it
                                // to 1.
                                ChanceToMeet = Mathf.RoundToInt(Enemy.ChanceToMeet - (Enemy.ChanceToMeet / 100f) * (achivementClass.Value / 0.1f));
                            }
                            else if (achivementClass.Value > 10)
                            {
                                ChanceToMeet = 1;
                            }
                        }
                        else
                        {
                            ChanceToMeet = 1;
                        }
                        if (ChanceToMeet < 1)
                        {
                            ChanceToMeet = 1;
                        }
                    }
                }
                EnemyGraduation.Add(new Vector2(mx, mx + ChanceToMeet));
                mx += ChanceToMeet;
            }
            int ID = 0;
            // The int Random.Range excludes its top value, so the roll runs from 0 to mx - 1, over
            // every weight. If mx is 0, the roll matches no range and ID stays 0.
            int Right = Random.Range(0, mx);
            // Finds the slice that contains the roll. ID 0 is the value for no pick.
            for (int i = 0; i < SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea.Count; i++)
            {
                if (Right >= EnemyGraduation[i].x)
                {
                    if (Right < EnemyGraduation[i].y)
                    {
                        ID = SettingsGlobal.Instance.CitiesDictionary[CityID].EnemiesInArea[i];
                        break;
                    }
                }
            }
            if (ID != 0)
            {
                // A rare pick shows the rare label and gets Health / 5000 fight ticks before it
                // escapes (integer division). Example: 12000 health gives 2, and anything under
                // 5000 gives 0, which escapes on the first fight tick.
                if (SettingsGlobal.Instance.EnemyDictionary[ID].ChanceToMeet <= 15)
                {
                    RareLabel.Instance.Show();
                    EnemyRunCounter = SettingsGlobal.Instance.EnemyDictionary[ID].Parameters.CharParametes.Health / 5000;
                }
                GameObject EnemyObj = null;
                EnemyUpdater EnemyUpdater = null;

                // Reuses the first parked object from the inactive pool for this prefab name,
                // moving it back to the prefab's stored position and rotation and resetting its
                // animator events. Otherwise a fresh instance is made at that pose.
                if (EnemyMain.EnemyObjectsPool.ContainsKey(SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab) && EnemyMain.EnemyObjectsPool[SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab].Count > 0)
                {
                    EnemyObj = EnemyMain.EnemyObjectsPool[SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab][0];
                    EnemyMain.EnemyObjectsPool[SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab].RemoveAt(0);
                    GameObject OriginalGameObject = Loader.Load("Enemy/" + SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab, typeof(GameObject)) as GameObject;
                    EnemyObj.transform.position = OriginalGameObject.transform.position;
                    EnemyObj.transform.rotation = OriginalGameObject.transform.rotation;
                    EnemyUpdater = EnemyObj.GetComponent<EnemyUpdater>();
                    EnemyUpdater.AnimatorEventsScript.Reset();
                }
                if (EnemyObj == null)
                {
                    GameObject OriginalGameObject = Loader.Load("Enemy/" + SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab, typeof(GameObject)) as GameObject;
                    EnemyObj = GameObject.Instantiate(OriginalGameObject, OriginalGameObject.transform.position, OriginalGameObject.transform.rotation);
                }

                // Active enemies are grouped by prefab name. DefaultFightingBehavior finds the
                // group again by stripping "(Clone)", which Unity's Instantiate appends to the
                // prefab name, from the object's name.
                if (!EnemyMain.EnemyActiveObjectsPool.ContainsKey(SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab))
                {
                    EnemyMain.EnemyActiveObjectsPool.Add(SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab, new List<EnemyMain.EnemyInfoClass>());
                }
                EnemyMain.EnemyInfoClass EnemyActiveInfo = new EnemyMain.EnemyInfoClass();
                EnemyActiveInfo.Object = EnemyObj;
                EnemyActiveInfo.ID = ID;
                // The JSON round trip gives this enemy its own copy of the template parameters, so
                // damage taken in the fight does not change the EnemyDictionary entry.
                // _ClickerHealth starts equal to ClickerHealth.
                string EnemyParameters = JsonUtility.ToJson(SettingsGlobal.Instance.EnemyDictionary[ID].Parameters);
                EnemyActiveInfo.Parameters = JsonUtility.FromJson<ParametersClass>(EnemyParameters);
                EnemyActiveInfo.Parameters.CharParametes._ClickerHealth = EnemyActiveInfo.Parameters.CharParametes.ClickerHealth;
                EnemyMain.EnemyActiveObjectsPool[SettingsGlobal.Instance.EnemyDictionary[ID].EnemyPrefab].Add(EnemyActiveInfo);
                EnemyObj.SetActive(true);

                Result = EnemyActiveInfo.Parameters.Name;
            }
            EnemyInfoUI.Instance.Load();
            return Result;
        }
        /// <summary>
        /// Spawns the next arena opponent from the saved "Arena_Info" record, building a character
        /// from the stored recipe and parameters and registering it in the active pool. The
        /// opponent is then removed from the record and the record is saved, so each stored
        /// opponent is fought once. Returns the opponent's name, or "false" when there is no record
        /// or no opponent left.
        /// </summary>
        private static string SelectArenaEnemyForFight()
        {
            string Result = "false";
            if (PlayerPrefsLoader.HasKey("Arena_Info"))
            {
                ArenaClass ArenaInfo = JsonUtility.FromJson<ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info"));
                if (ArenaInfo.OpponentsForFight.Count > 0)
                {
                    int EnemyID = Random.Range(0, ArenaInfo.OpponentsForFight.Count);
                    Characters.Generator.Classes.RecipeClass Recipe = JsonUtility.FromJson<Characters.Generator.Classes.RecipeClass>(ArenaInfo.OpponentsForFight[EnemyID].Recipe);
                    Debug.Log("Recipe: " + ArenaInfo.OpponentsForFight[EnemyID].Recipe);
                    // The prefab is chosen by the recipe's gender. The copy is placed at a fixed
                    // arena spot, and its negative x scale mirrors it horizontally.
                    GameObject OriginalGameObject = Loader.Load("Player/" + Recipe.Gender.ToString() + "Player", typeof(GameObject)) as GameObject;
                    Vector3 Position = new Vector3(6f, 0.8f, 35.37328f);
                    GameObject TargetPlayer = GameObject.Instantiate(OriginalGameObject, Position, OriginalGameObject.transform.rotation);
                    TargetPlayer.transform.localScale = new Vector3(-0.8f, 0.8f, 0.8f);
                    PlayerCharacterUpdater EnemyUpdater = TargetPlayer.GetComponent<PlayerCharacterUpdater>();
                    EnemyUpdater.NormalPoint = Position;
                    EnemyUpdater.FightingPoint = new Vector3(2, 0.8f, 35.37328f);
                    GeneratorUpdater EnemyGenerator = TargetPlayer.transform.GetChild(0).GetComponent<GeneratorUpdater>();
                    EnemyGenerator.Recipe = Recipe;
                    Result = ArenaInfo.OpponentsForFight[EnemyID].Name;
                    if (!EnemyMain.EnemyActiveObjectsPool.ContainsKey(OriginalGameObject.name))
                    {
                        EnemyMain.EnemyActiveObjectsPool.Add(OriginalGameObject.name, new List<EnemyMain.EnemyInfoClass>());
                    }
                    EnemyMain.EnemyInfoClass EnemyActiveInfo = new EnemyMain.EnemyInfoClass();
                    EnemyActiveInfo.Object = TargetPlayer;
                    EnemyActiveInfo.Name = Result;
                    // The stored Params hold only the character parameters, and health is
                    // recomputed from them with MaxHealth.Calculate.
                    string EnemyParameters = ArenaInfo.OpponentsForFight[EnemyID].Params;
                    EnemyActiveInfo.Parameters.CharParametes = JsonUtility.FromJson<ParametersClass.Parameters>(EnemyParameters);
                    Debug.Log("Params " + ArenaInfo.OpponentsForFight[EnemyID].Params);
                    int Health = Characters.Calculations.MaxHealth.Calculate(EnemyActiveInfo.Parameters);
                    EnemyActiveInfo.Parameters.CharParametes.Health = Health;
                    // ClickerHealth is a tenth of that health, with a minimum of 2500. Example:
                    // 40000 health gives 4000, while 12000 gives 1200, which is raised to 2500.
                    EnemyActiveInfo.Parameters.CharParametes.ClickerHealth = Mathf.RoundToInt(EnemyActiveInfo.Parameters.CharParametes.Health / 10);
                    if(EnemyActiveInfo.Parameters.CharParametes.ClickerHealth < 2500f)
                    {
                        EnemyActiveInfo.Parameters.CharParametes.ClickerHealth = 2500f;
                    }
                    EnemyActiveInfo.Parameters.CharParametes._ClickerHealth = EnemyActiveInfo.Parameters.CharParametes.ClickerHealth;
                    EnemyMain.EnemyActiveObjectsPool[OriginalGameObject.name].Add(EnemyActiveInfo);
                    // Equipment from the stored parameters overrides the recipe's equipment before
                    // GeneratorMain.LoadRecipe is called with this generator.
                    EnemyGenerator.Recipe.Equipment.Armour = EnemyActiveInfo.Parameters.CharParametes.Equipment.Armour;
                    EnemyGenerator.Recipe.Equipment.Gloves = EnemyActiveInfo.Parameters.CharParametes.Equipment.Gloves;
                    EnemyGenerator.Recipe.Equipment.Helmet = EnemyActiveInfo.Parameters.CharParametes.Equipment.Helmet;
                    EnemyGenerator.Recipe.Equipment.Shoes = EnemyActiveInfo.Parameters.CharParametes.Equipment.Shoes;
                    EnemyGenerator.Recipe.Equipment.Weapon = EnemyActiveInfo.Parameters.CharParametes.Equipment.Weapon;
                    GeneratorMain.LoadRecipe(EnemyGenerator);
                    EnemyUpdater.AnimatorEventsScript.Run(0);

                    // The opponent is removed from the record only after it has been spawned and
                    // registered.
                    ArenaInfo.OpponentsForFight.RemoveAt(EnemyID);
                    PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(ArenaInfo));
                }
            }

            EnemyInfoUI.Instance.Load(true);
            return Result;
        }

        /// <summary>
        /// Picks a target from the active pool and lets the side whose turn it is strike once.
        /// Returns 1 to go on; 0 after a walking kill, an escape or an empty pool; 2 when the hero
        /// died; or 3 after an arena win. The floating text for the strike is shown over the
        /// character who was struck before returning.
        /// </summary>
        public static int DefaultFightingBehavior(bool IsArena = false)
        {
            MessageCharIcon.Clear();
            MessageCharText.Clear();
            MessageEnemyIcon.Clear();
            MessageEnemyText.Clear();

            int State = 1;

            EnemyMain.EnemyInfoClass EnemyTarget = null;
            // The target is re-picked at random each tick: first a random group, then a random
            // entry in it. With a single active enemy this is always the same one.
            if (EnemyMain.EnemyActiveObjectsPool.Count > 1)
            {
                List<string> TargetInEnemyActivepool = new List<string>(EnemyMain.EnemyActiveObjectsPool.Keys);
                string TargetName = TargetInEnemyActivepool[Random.Range(0, TargetInEnemyActivepool.Count)];

                if (EnemyMain.EnemyActiveObjectsPool[TargetName].Count > 1)
                {
                    int RndID = Random.Range(0, EnemyMain.EnemyActiveObjectsPool[TargetName].Count);
                    EnemyTarget = EnemyMain.EnemyActiveObjectsPool[TargetName][RndID];
                }
                else
                {
                    EnemyTarget = EnemyMain.EnemyActiveObjectsPool[TargetName][0];
                }
            }
            else if (EnemyMain.EnemyActiveObjectsPool.Count == 1)
            {
                List<string> TargetInEnemyActivepool = new List<string>(EnemyMain.EnemyActiveObjectsPool.Keys);
                string TargetName = TargetInEnemyActivepool[0];

                if (EnemyMain.EnemyActiveObjectsPool[TargetName].Count > 1)
                {
                    int RndID = Random.Range(0, EnemyMain.EnemyActiveObjectsPool[TargetName].Count);
                    EnemyTarget = EnemyMain.EnemyActiveObjectsPool[TargetName][RndID];
                }
                else
                {
                    EnemyTarget = EnemyMain.EnemyActiveObjectsPool[TargetName][0];
                }
            }
            else if (EnemyMain.EnemyActiveObjectsPool.Count == 0)
            {
                Debug.Log("No Enemy In Pool For Fight");
                return 0;
            }

            if (PlayerAnimatorEvents == null)
            {
                PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
            }

            // The enemy animator is cached for the fight. Arena opponents are player characters,
            // so their script comes from PlayerCharacterUpdater instead of EnemyUpdater.
            if (EnemyAnimatorEvents == null)
            {
                if (IsArena == false)
                {
                    EnemyAnimatorEvents = EnemyTarget.Object.GetComponent<EnemyUpdater>().AnimatorEventsScript;
                }
                else
                {
                    EnemyAnimatorEvents = EnemyTarget.Object.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                }
            }
            // These overrides make sure a death already reached is processed. A dead enemy with a
            // living hero forces the hero's turn, whose branch handles the kill; a dead hero with
            // a living enemy forces the enemy's turn, whose branch handles the loss.
            if (EnemyTarget.Parameters.CharParametes.Health <= 0 && CharactersStorage.Instance.PlayerCharParams.CharParametes.Health > 0)
            {
                TicTac = true;
            }
            if (EnemyTarget.Parameters.CharParametes.Health > 0 && CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
            {
                TicTac = false;
            }
            // Outside the arena, each tick against a rare enemy spends one from EnemyRunCounter,
            // on both sides' turns. At 0 or below the enemy flees: it is marked Escape, leaves the
            // active pool and is added to the death pool, the hero runs on, and walking resumes
            // with no rewards.
            if (IsArena == false && SettingsGlobal.Instance.EnemyDictionary[EnemyTarget.ID].ChanceToMeet <= 15)
            {
                EnemyRunCounter -= 1;
                if (EnemyRunCounter <= 0)
                {
                    EnemyTarget.Object.GetComponent<EnemyUpdater>().CurrentCharacterState = EnemyUpdater.CharacterState.Escape;
                    EnemyAnimatorEvents.Escape();
                    if (PlayerAnimatorEvents == null)
                    {
                        PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                    }
                    PlayerAnimatorEvents.Run(1);
                    string ObjName = EnemyTarget.Object.name.Replace("(Clone)", string.Empty);
                    for (int i = 0; i < EnemyMain.EnemyActiveObjectsPool[ObjName].Count; i++)
                    {
                        if (EnemyMain.EnemyActiveObjectsPool[ObjName][i].Object == EnemyTarget.Object)
                        {
                            EnemyMain.EnemyActiveObjectsPool[ObjName].RemoveAt(i);
                            if (EnemyMain.EnemyActiveObjectsPool[ObjName].Count == 0)
                            {
                                EnemyTarget.Object.GetComponent<EnemyUpdater>().CurrentCharacterState = EnemyUpdater.CharacterState.Escape;
                                EnemyMain.EnemyActiveObjectsPool.Remove(ObjName);
                            }
                            break;
                        }
                    }

                    EnemyMain.EnemyDeathObjectsPool.Add(EnemyTarget.Object);
                    State = 0;
                    return State;
                }
            }
            // On the hero's turn, damage is shown divided by 100 and rounded, so 2300 shows as
            // -23, while 0 shows the translated miss text.
            if (TicTac)
            {
                PlayerAnimatorEvents.Punch(1);
                AudioMain.PlaySound("Stroke1");
                BattleSystemPuncher.DamageInfoClass Damage = null;
                if (EnemyTarget.Parameters.CharParametes.Health > 0)
                {
                    Damage = BattleSystemPuncher.Punch(CharactersStorage.Instance.PlayerCharParams, EnemyTarget.Parameters);
                    MessageEnemyIcon.Add("UI/Heart_1");
                    if (Damage.Damage != 0)
                    {
                        MessageEnemyText.Add("-" + Mathf.RoundToInt(Damage.Damage / 100));
                    }
                    else
                    {
                        MessageEnemyText.Add(TranslationEngine.Instance.Trans["Battle_Miss"]);
                    }
                }
                else
                {
                    // If the enemy is already dead, a made-up result flagged as a kill sends this
                    // tick into the kill branch.
                    Damage = new BattleSystemPuncher.DamageInfoClass();
                    Damage.TargetDeath = true;
                }
                // On a kill, the target is found in its group by object identity and removed; an
                // emptied group is dropped and its object is marked dead. Rewards, achievements
                // and the enemy's death animation follow only when the target was found. Walking
                // returns to state 0 at once, while the arena returns state 3 with ArenaWinTimer
                // stamped so the win wait starts now.
                if (Damage.TargetDeath)
                {
                    if (IsArena == false)
                    {
                        if (PlayerAnimatorEvents == null)
                        {
                            PlayerAnimatorEvents = CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;
                        }
                        PlayerAnimatorEvents.Run(1);
                    }
                    bool TargetInPoolFinded = false;
                    string ObjName = EnemyTarget.Object.name.Replace("(Clone)", string.Empty);
                    for (int i = 0; i < EnemyMain.EnemyActiveObjectsPool[ObjName].Count; i++)
                    {
                        if (EnemyMain.EnemyActiveObjectsPool[ObjName][i].Object == EnemyTarget.Object)
                        {
                            EnemyMain.EnemyActiveObjectsPool[ObjName].RemoveAt(i);
                            if (EnemyMain.EnemyActiveObjectsPool[ObjName].Count == 0)
                            {
                                if (IsArena)
                                {
                                    EnemyTarget.Object.GetComponent<PlayerCharacterUpdater>().CurrentCharacterState = PlayerCharacterUpdater.CharacterState.Death;
                                }
                                else
                                {
                                    EnemyTarget.Object.GetComponent<EnemyUpdater>().CurrentCharacterState = EnemyUpdater.CharacterState.Death;
                                }
                                EnemyMain.EnemyActiveObjectsPool.Remove(ObjName);
                            }
                            TargetInPoolFinded = true;
                            break;
                        }
                    }
                    if (TargetInPoolFinded)
                    {
                        EnemyMain.EnemyDeathObjectsPool.Add(EnemyTarget.Object);
                        EnemyAnimatorEvents.Death();
                        EnemyAnimatorEvents = null;

                        if (IsArena == false)
                        {
                            // The hero's message lists are passed in here, and whatever they hold
                            // is shown over the hero at the end of this tick.
                            EventBehaviorAddRewards.Add(EnemyTarget, MessageCharIcon, MessageCharText);
                            AchievementsSystem.Classes.AchievementsPrefs.AcivementType AchiveType = AchievementsPrefs.AcivementType.MonsterKill;
                            AchievementsMain.AddAchiveValue(AchiveType, EnemyTarget.ID, 1);
                            AchiveType = AchievementsPrefs.AcivementType.Kills;
                            AchievementsMain.AddAchiveValue(AchiveType, 0, 1);
                        }
                        else
                        {
                            AchievementsMain.AddAchiveValue(AchievementsPrefs.AcivementType.ArenaWins, 0, 1);
                            WinnerLabel.Instance.Show();

                            ArenaMain.AddWin();
                        }
                    }
                    if (IsArena == false)
                    {
                        State = 0;
                    }
                    else
                    {
                        ArenaWinTimer = System.DateTime.UtcNow;
                        State = 3;
                    }
                    EnemyInfoUI.Instance.Load();
                }
                // The hero's strike is done, so the next tick is the enemy's.
                TicTac = false;
            }
            else if (!TicTac)
            {
                // The enemy's turn mirrors the hero's, with the damage shown over the hero. A
                // killing blow, or a hero already at zero health, stamps CharacterDeath, plays the
                // death animation, shows the lose label and sound, and returns 2 so EventOccured
                // starts the respawn wait.
                EnemyAnimatorEvents.Punch(1);
                AudioMain.PlaySound("Stroke2");
                BattleSystemPuncher.DamageInfoClass Damage = null;
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health > 0)
                {
                    Damage = BattleSystemPuncher.Punch(EnemyTarget.Parameters, CharactersStorage.Instance.PlayerCharParams);
                    MessageCharIcon.Add("UI/Heart_1");
                    if (Damage.Damage != 0)
                    {
                        MessageCharText.Add("-" + Mathf.RoundToInt(Damage.Damage / 100));
                    }
                    else
                    {
                        MessageCharText.Add(TranslationEngine.Instance.Trans["Battle_Miss"]);
                    }
                }
                else
                {
                    Damage = new BattleSystemPuncher.DamageInfoClass();
                    Damage.TargetDeath = true;
                }
                if (Damage.TargetDeath)
                {
                    CharactersStorage.Instance.PlayerCharParams.CharacterDeath = System.DateTime.UtcNow;
                    PlayerAnimatorEvents.Death();
                    LoseLabel.Instance.Show();
                    Audio.AudioMain.PlayUISound("Lose");
                    State = 2;
                }
                TicTac = true;
            }
            // Enemy text gets the extra false, true arguments when walking back or in the arena,
            // and hero text gets them when walking back. With a direction other than 1 or -1, that
            // text is not shown.
            if (MessageEnemyIcon.Count > 0 && MessageEnemyText.Count > 0)
            {
                if (IsArena == false)
                {
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        CharTopInfoMain.StartInfo(EnemyTarget.Object, MessageEnemyIcon, MessageEnemyText);
                    }
                    else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        CharTopInfoMain.StartInfo(EnemyTarget.Object, MessageEnemyIcon, MessageEnemyText, false, true);
                    }
                }
                else
                {
                    CharTopInfoMain.StartInfo(EnemyTarget.Object, MessageEnemyIcon, MessageEnemyText, false, true);
                }
            }
            if (MessageCharIcon.Count > 0 && MessageCharText.Count > 0)
            {
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                {
                    CharTopInfoMain.StartInfo(CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText);
                }
                else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                {
                    CharTopInfoMain.StartInfo(CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText, false, true);
                }
            }
            return State;
        }

        /// <summary>
        /// Callback for the return prompt shown while walking: it sets the state back to walking
        /// and respawns with the default argument.
        /// </summary>
        public static void ReturnToTheCity()
        {
            CurrentCharacterState = 0;
            EventBehaviorCharRespawn.Respawn();
        }
    }
}
