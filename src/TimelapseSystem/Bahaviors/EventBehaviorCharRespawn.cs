/*
 * Respawns the player character at a city after clearing all enemy lists and resetting the
 * character state. The city is chosen among available cities from the player's distance and
 * walking direction. The player is then placed at that city's distance facing forward, with health
 * set to the calculated maximum. StartFaderIn is called with 5 for the arena and 2 otherwise, and
 * only non-arena respawns increment BonusesTipUpdater.FailCounter.
 */
namespace TimelapseSystem.Bahaviors
{
    public class EventBehaviorCharRespawn
    {
        public static void Respawn(bool IsArena = false)
        {
            Characters.Enemy.EnemyMain.ClearAllEnemyLists();
            Characters.Actions.PlayerCharacterAnimatorEvents CharAnimator = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater>().AnimatorEventsScript;

            EventBehaviorMain.CurrentCharacterState = 0;

            // City ID used when no available city qualifies in the loop below.
            int CityID = 1;

            for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
            {
                // Cities with IsAvailable 0 are never chosen.
                if (AppSettings.SettingsGlobal.Instance.CitiesList[i].IsAvailable == 0)
                    continue;

                if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                {
                    // Walking forward, the last available city at or behind the player wins in
                    // list order, e.g. with cities at 0, 500 and 1000 a distance of 700 picks the
                    // city at 500.
                    if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                        break;

                    CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                }

                if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                {
                    // Walking backward, cities behind the player are recorded and then
                    // overwritten, and the first city at or beyond the player is taken: 700 picks
                    // 1000, and a distance past every city picks the last one.
                    if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                        CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                    else
                    {
                        CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
                        break;
                    }
                }

            }

            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].DistanceFromStart;
            // The direction is always reset to forward, whichever way the player was walking.
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health = Characters.Calculations.MaxHealth.Calculate(Characters.CharactersStorage.Instance.PlayerCharParams);

            if (!IsArena)
                FaderMain.Instance.StartFaderIn(2);
            if (IsArena)
                FaderMain.Instance.StartFaderIn(5);

            if (!IsArena)
                BonusesTipUpdater.FailCounter++;
        }

    }
}
