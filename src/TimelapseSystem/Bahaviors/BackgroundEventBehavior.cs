/*
 * Grants rewards once at least an hour has passed since TimelapseMain.LastEventOccured.
 * EventOccured first finds the city the player is nearest along the route, using the midpoint
 * between consecutive cities and the walking direction. It then rolls an enemy total scaled by the
 * elapsed hours (capped at 6) and splits it among that city's enemies whose ChanceToMeet exceeds
 * 15. The coin value of those kills is added to the player, and the BackgroundReward window opens
 * with the kill counts and the coins divided by 100.
 */
using InventorySystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TimelapseSystem.Bahaviors
{
    public class BackgroundEventBehavior
    {
        public static void EventOccured()
        {
            DateTime CurrentTime = DateTime.UtcNow;
            TimeSpan Span = CurrentTime.Subtract(TimelapseMain.LastEventOccured);

            if (Span.TotalHours >= 1f)
            {
                // City ID whose enemy list is used; it stays 0 if no city in the loop below is
                // chosen.
                int CityPlayersNear = 0;

                for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
                {
                    if (i > 0)
                    {
                        if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                        {
                            int PrevCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList[i - 1].DistanceFromStart;
                            int CurrCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                            // Integer midpoint between consecutive cities, e.g. prev 100 and
                            // current 300 give 200.
                            int HalfDistance = ((CurrCityDistance - PrevCityDistance) / 2) + PrevCityDistance;

                            // Walking forward, with cities at 100 and 300: a distance of 250 picks
                            // the city at 300, while 150 stops the search with the city at 100
                            // already chosen by the fallback in the previous pass.
                            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < HalfDistance)
                                break;
                            else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= HalfDistance
                                && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= CurrCityDistance)
                            {
                                CityPlayersNear = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                                break;
                            }
                        }
                        else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                        {
                            int PrevCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList[i - 1].DistanceFromStart;
                            int CurrCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
                            int HalfDistance = ((CurrCityDistance - PrevCityDistance) / 2) + PrevCityDistance;

                            // Walking backward, with cities at 100 and 300: a distance of 250
                            // picks the city at 300 and 150 picks the city at 100; a distance
                            // exactly at either city falls through to the fallback below.
                            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > HalfDistance
                                && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < CurrCityDistance)
                            {
                                CityPlayersNear = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                                break;
                            }
                            else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= HalfDistance
                                && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > PrevCityDistance)
                            {
                                CityPlayersNear = AppSettings.SettingsGlobal.Instance.CitiesList[i - 1].ID;
                                break;
                            }
                        }
                    }

                    // Fallback, also run for the first city: each city at or behind the player
                    // records its ID, and later ones override earlier ones.
                    if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                        CityPlayersNear = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                }

                 
                // Convert.ToInt32 rounds to the nearest whole number, with halves going to even:
                // 1.5 hours gives 2 and 2.5 hours gives 2; the cap then limits this to 6.
                int ConvertSpan = Convert.ToInt32(Span.TotalHours);

                if (ConvertSpan > 6)
                    ConvertSpan = 6;

                // The integer Random.Range excludes its upper bound, so one hour gives 3 to 9
                // enemies and six hours give 18 to 59.
                int EnemyCounter = UnityEngine.Random.Range(ConvertSpan * 3, ConvertSpan * 10);

                Dictionary<int, int> EnemyFinishCount = new Dictionary<int, int>();

                for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityPlayersNear].EnemiesInArea.Count; i++)
                {
                    // Enemy IDs missing from EnemyDictionary, or with ChanceToMeet of 15 or less,
                    // get no kills.
                    if (!AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey(AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityPlayersNear].EnemiesInArea[i]))
                        continue;
                    else if (AppSettings.SettingsGlobal.Instance.EnemyDictionary[AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityPlayersNear].EnemiesInArea[i]].ChanceToMeet <= 15)
                        continue;

                    // Each enemy takes between 1 and one less than the remaining total, e.g. a
                    // remaining 9 with a draw of 4 leaves 5; at a remaining 1 Unity returns 1,
                    // which empties the total and ends the loop.
                    int EnemyKillCount = UnityEngine.Random.Range(1, EnemyCounter);
                    EnemyCounter -= EnemyKillCount;

                    if (EnemyKillCount > 0)
                        EnemyFinishCount.Add(AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityPlayersNear].EnemiesInArea[i], EnemyKillCount);

                    if (EnemyCounter <= 0)
                        break;
                }

                int CoinsReward = 0;

                foreach (var FinishKill in EnemyFinishCount)
                {
                    // Coins per kill times the kill count, e.g. 2 kills of an enemy worth 150 add
                    // 300.
                    CoinsReward += AppSettings.SettingsGlobal.Instance.EnemyDictionary[FinishKill.Key].Parameters.CharParametes.Coins * FinishKill.Value;
                }

                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins += CoinsReward;

                // The player gets the full reward, but the window shows it divided by 100 with
                // integer division, e.g. 250 shows as 2.
                UI.BackgroundReward.BackgroundRewardUpdater.Instance.Open(EnemyFinishCount, CoinsReward / 100);
            }
        }
    }
}
