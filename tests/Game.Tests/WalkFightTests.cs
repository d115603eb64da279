/*
 * Enters the road (scene 3) or the arena (scene 5) with a saved strong hero and a slowed event
 * clock, then moves the game one event at a time with Tick and Meet. Static helpers read the
 * hero's parameters, the global settings and the scene index, and other test classes import them.
 * Fights are followed through EventBehaviorMain's state, the enemy pools, coins, bricks,
 * achievements and saved prefs. In the asserts, state 1 is a fight, 0 walking, 2 after a death and
 * 3 after an arena win. Spells are cast with taps, and the last tests cover floating notes and
 * character looks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AchievementsSystem;
using AchievementsSystem.Classes;
using AppSettings;
using Arena.Classes;
using Characters;
using Characters.Actions;
using Characters.Enemy;
using Characters.Generator;
using Characters.Parameters;
using ClickerSystem;
using TimelapseSystem;
using TimelapseSystem.Bahaviors;
using UI.InSceneInfo.CharTopInfo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The road and the arena: walking, fights, spells and the looks of the heroes.</summary>
    public class WalkFightTests
    {
        /// <summary>
        /// These shortcuts are shared with the other test classes through using static: the hero's
        /// live parameters, the global settings and the loaded scene's build index.
        /// </summary>
        internal static ParametersClass.Parameters P => CharactersStorage.Instance.PlayerCharParams.CharParametes;
        internal static SettingsGlobal S => SettingsGlobal.Instance;
        internal static int Scene => SceneManager.GetActiveScene().buildIndex;
        /// <summary>
        /// Skin 1, hair 2 and weapon 5 produce the part names Body_Skin1, Hair_Style2 and Weapon5
        /// that the looks test expects.
        /// </summary>
        const string Recipe = "{\"Gender\":0,\"SkinType\":1,\"Hairs\":2,\"Equipment\":{\"Weapon\":5}}";

        /// <summary>A saved hero (strong, sure-handed, tutorials done) enters the scene; the event clock is left to the test.</summary>
        internal static void Enter(int scene, int distance = 100, Action before = null)
        {
            // Every entry starts from a reset with a new server and prefs file, so saves from an
            // earlier test do not carry over.
            TestSetup.Reset();
            TestSetup.StartServer();
            PlayerPrefsLoader.SetString("Character_Name", "Hero");
            PlayerPrefsLoader.SetString("Character_Gender", "Male");
            PlayerPrefsLoader.SetString("Character_Recipe", Recipe);
            // All four scenes are marked tutorial-done so no steps hold events back. The stage
            // test overwrites this through before.
            PlayerPrefsLoader.SetString("TutorialInfo", "{\"EndTutorialScenesIndex\":[2,3,4,5]}");
            // The very high health keeps the hero alive through fights unless a test lowers it, as
            // the death test does by setting it to 1.
            PlayerPrefsLoader.SetString("Character_Parameters", JsonUtility.ToJson(new ParametersClass.Parameters
                { DistanceFromStart = distance, Health = 100000, Coins = 1500, Bricks = 10, Strength = 100, Dexterity = 1000 }));
            // A 1000-second delay stops events from firing on their own. With enemy chance 0, a
            // walking tick meets no one unless Meet raises the chance.
            S.DefaultEventOccuredDelay = 1000;
            S.TextOccuredChance = 100;
            S.ChanceToMeetEnemy = 0;
            // Runs after these defaults and before the load, so it can replace any saved pref or
            // setting.
            before?.Invoke();
            Engine.LoadScene(scene);
            Engine.Frame();
        }

        static void Tick(bool arena = false)
        {
            EventBehaviorMain.EventOccured(arena);
            Engine.Frame();
        }

        /// <summary>The next walking tick meets one of these enemies of the first city's area.</summary>
        static EnemyMain.EnemyInfoClass Meet(params int[] ids)
        {
            // The chance is set to 100 for one tick only, so later ticks meet no one.
            // Single().Single() fails unless exactly one pool holds exactly one enemy.
            S.CitiesDictionary[1].EnemiesInArea = ids.ToList();
            S.ChanceToMeetEnemy = 100;
            Tick();
            S.ChanceToMeetEnemy = 0;
            return EnemyMain.EnemyActiveObjectsPool.Values.Single().Single();
        }

        /// <summary>
        /// Takes the first animator from the player's animator events, or from the enemy's when
        /// there is no player component.
        /// </summary>
        static Animator Anim(GameObject g) => (g.GetComponent<PlayerCharacterUpdater>()?.AnimatorEventsScript ?? g.GetComponent<EnemyUpdater>().AnimatorEventsScript).Anim[0];

        /// <summary>
        /// Moves a private static timer of EventBehaviorMain 10 seconds into the past, so the next
        /// tick sees it as run out. A misspelt field name fails at the null that GetField returns.
        /// </summary>
        static void Past(string timer) => typeof(EventBehaviorMain).GetField(timer, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.UtcNow.AddSeconds(-10));

        [Fact]
        public void LeavingTheSceneMidFightEmptiesThePoolsAndTheHeroWalksOn()
        {
            Enter(3);
            Meet(1);
            Assert.Equal(1, EventBehaviorMain.CurrentCharacterState);
            Engine.LoadScene(2);
            // Loading another scene mid-fight empties the active pool. The first tick after that
            // drops the state to 0, and the second walks the hero from 100 to 120.
            Assert.Empty(EnemyMain.EnemyActiveObjectsPool);
            Tick();
            Assert.Equal(0, EventBehaviorMain.CurrentCharacterState);
            Tick();
            Assert.Equal(120, P.DistanceFromStart);
        }

        [Fact]
        public void WalkEventsMoveTheHeroAndReachingACityFadesToIt()
        {
            Enter(3, 285);
            S.DefaultEventOccuredDelay = 30;
            // The last event was 30.5 s ago against a 30 s delay, so one frame fires one event.
            // That moves the hero from 285 to 295 and starts the Run animation.
            TimelapseMain.LastEventOccured = DateTime.UtcNow.AddSeconds(-30.5);
            Engine.Frame();
            Assert.Equal(295, P.DistanceFromStart);
            Assert.True(Anim(CharactersStorage.Instance.LocalPlayerObject).GetBool("Run"));

            Tick();
            // The next event reaches 300, and the test expects a fade into the city scene.
            Assert.Equal(300, P.DistanceFromStart);
            Assert.True(Engine.RunUntil(() => Scene == 2));
        }

        [Fact]
        public void FightTheEnemyStrikesFirstTurnsAlternateAndAKillPays()
        {
            Enter(3);
            var slime = Meet(1);
            Assert.Equal(1, EventBehaviorMain.CurrentCharacterState);
            Assert.Equal("Enemy_Slime", slime.Parameters.Name);

            Tick();
            // The enemy strikes first: after one tick only the slime's Punch flag is set. The hero
            // has either lost health or a Miss text is showing.
            Assert.True(Anim(slime.Object).GetBool("Punch"));
            Assert.False(Anim(CharactersStorage.Instance.LocalPlayerObject).GetBool("Punch"));
            Assert.True(P.Health < 100000 || Engine.Objects.Any(g => g.activeInHierarchy && g.GetComponent<UnityEngine.UI.Text>()?.text == TranslationEngine.Instance.Trans["Battle_Miss"]));

            Tick();
            Assert.Equal(0, EventBehaviorMain.CurrentCharacterState);
            Assert.Empty(EnemyMain.EnemyActiveObjectsPool);
            // The second tick kills the slime. The state returns to 0, the pool empties, coins go
            // from 1500 to 1800, bricks from 10 to 11, and one kill is counted.
            Assert.Equal(1800, P.Coins);
            Assert.Equal(11, P.Bricks);
            Assert.Contains(AchievementsMain.CurrentPrefs.Acivements, a => a.Type == AchievementsPrefs.AcivementType.Kills && a.Value == 1);
            Engine.Frame();
            // The death state and animation are set on the frame after the kill.
            Assert.Equal(EnemyUpdater.CharacterState.Death, slime.Object.GetComponent<EnemyUpdater>().CurrentCharacterState);
            Assert.True(Anim(slime.Object).GetBool("Death"));
        }

        [Fact]
        public void DeathShowsTheLoseLabelThenRespawnsAtTheLastOpenCityBehind()
        {
            Enter(3, 1600);
            // City 4's area holds enemy 3 at distance 1600. The enemy's huge dexterity and the
            // hero's single point of health make the next tick fatal.
            S.CitiesDictionary[4].EnemiesInArea = new List<int> { 3 };
            S.ChanceToMeetEnemy = 100;
            Tick();
            var goblin = EnemyMain.EnemyActiveObjectsPool["Goblin"][0];
            goblin.Parameters.CharParametes.Dexterity = 100000;
            P.Health = 1;
            Tick();
            Assert.Equal(2, EventBehaviorMain.CurrentCharacterState);
            Assert.True(LoseLabel.Instance.gameObject.activeSelf);

            // Backdating the death time lets the next tick start the cover. The tick after that
            // puts the hero at 800, counts one failure for the tip and loads the city.
            CharactersStorage.Instance.PlayerCharParams.CharacterDeath = DateTime.UtcNow.AddSeconds(-10);
            Tick();
            Assert.True(Engine.RunUntil(() => SceneOverlaper.FullOverlap));
            Tick();
            Assert.Equal(800, P.DistanceFromStart);
            Assert.Equal(1, BonusesTipUpdater.FailCounter);
            Assert.True(Engine.RunUntil(() => Scene == 2));
            Assert.False(SceneOverlaper.FullOverlap); // the next death waits for the new scene's cover
        }

        [Fact]
        public void RareEnemyFleesAfterHealthOver5000TicksAndTheNextEnemyPunchesItself()
        {
            Enter(3);
            AchievementsMain.AddAchiveValue(AchievementsPrefs.AcivementType.MonsterKill, 4, 11); // its chance falls to 1
            var beetle = Meet(4);
            // Meeting a rare enemy raises the rare label's Show flag.
            Assert.True(RareLabel.Instance.Anim.GetBool("Show"));
            Tick();
            Assert.Equal(1, EventBehaviorMain.CurrentCharacterState);
            Tick();
            Assert.Equal(0, EventBehaviorMain.CurrentCharacterState);
            Assert.Equal(EnemyUpdater.CharacterState.Escape, beetle.Object.GetComponent<EnemyUpdater>().CurrentCharacterState);
            // Two ticks later the fight is over: the beetle is in Escape and the coins are
            // unchanged at 1500.
            Assert.Equal(1500, P.Coins);

            var slime = Meet(1);
            Tick();
            // The next enemy met gets its first strike on its own tick, with the slime's Punch
            // flag set as in an ordinary fight.
            Assert.True(Anim(slime.Object).GetBool("Punch"));
        }

        [Fact]
        public void EnemiesWaitCloseInDieAndArePooledThenDestroyed()
        {
            Enter(3);
            var slime = Meet(1);
            Transform t = slime.Object.transform;
            Engine.Frame();
            // One frame after the meeting, the enemy stands between x 6 and 8. After 60 more
            // frames it has closed in to about x 2.
            Assert.InRange(t.position.x, 6f, 8f);
            Engine.RunUntil(() => false, 60);
            Assert.InRange(t.position.x, 2f, 2.1f);

            // Forcing Escape sets the Escape animator flag on the next frame.
            slime.Object.GetComponent<EnemyUpdater>().CurrentCharacterState = EnemyUpdater.CharacterState.Escape;
            Engine.Frame();
            Assert.True(Anim(slime.Object).GetBool("Escape"));

            // Removing enemies from the scene deactivates the object and parks it in the idle
            // pool. The next selection reuses that same object, reset to Idle.
            EnemyMain.RemoveAllFromeScene();
            Assert.False(slime.Object.activeSelf);
            Assert.Same(slime.Object, EnemyMain.EnemyObjectsPool["Slime"].Single());
            EventBehaviorMain.SelectEnemyForFight();
            Assert.Same(slime.Object, EnemyMain.EnemyActiveObjectsPool["Slime"].Single().Object);
            Assert.Equal(EnemyUpdater.CharacterState.Idle, slime.Object.GetComponent<EnemyUpdater>().CurrentCharacterState);

            // Clearing the lists destroys the pooled object, and Unity's null comparison turns
            // true a frame later.
            EnemyMain.ClearAllEnemyLists();
            Engine.Frame();
            Assert.True(slime.Object == null);
        }

        [Fact]
        public void RewardForTimeAwayPaysKillsNearTheNearestCity()
        {
            Enter(3, 100, () =>
            {
                // Saved three hours back, in the settings' date format, before the scene loads and
                // pays the reward for the time away.
                PlayerPrefsLoader.SetString("LastEventOccured", DateTime.UtcNow.AddHours(-3).ToString(S.DefaultDateTimeStringFormat));
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fi-FI"); // times read 22.05.10
            });
            Assert.True(P.Coins > 1500);
            var reward = UI.BackgroundReward.BackgroundRewardUpdater.Instance;
            // The reward text is the coins gained divided by 100 with integer division. For
            // example, 300 gained shows "+3".
            Assert.Equal("+" + (P.Coins - 1500) / 100, reward.CoinsText.text);
            // A text starting with the translated slime name shows which enemy was counted for the
            // reward.
            Assert.Contains(Engine.Objects, g => g.activeInHierarchy && g.GetComponent<UnityEngine.UI.Text>()?.text.StartsWith(TranslationEngine.Instance.Trans["Enemy_Slime"]) == true);

            DateTime clock = TimelapseMain.LastEventOccured;
            TestSetup.Reset(keepPrefs: true); // the next start reads the event clock back, to the second
            S.DefaultEventOccuredDelay = 1000;
            Engine.LoadScene(3);
            Engine.Frame();
            // Subtracting the tick remainder drops the sub-second part, so a clock of 10:00:05.7
            // must read back as 10:00:05.
            Assert.Equal(clock.AddTicks(-(clock.Ticks % TimeSpan.TicksPerSecond)), TimelapseMain.LastEventOccured);
        }

        [Fact]
        public void SpellsSpendChargeMeetResistanceAndAnEmptiedBarHurtsAndKills()
        {
            Enter(3);
            var slime = Meet(1);
            // Both clicker health fields are set to 200, so the bar starts full at a known value.
            slime.Parameters.CharParametes.ClickerHealth = slime.Parameters.CharParametes._ClickerHealth = 200;
            Example.Commands.Run("tap Fire");
            Example.Commands.Run("tap Plane");
            // Choosing Fire and tapping the target takes the bar from 200 to 80, shows health 800
            // and leaves fire charge at 0.95.
            Assert.Equal(80f, slime.Parameters.CharParametes._ClickerHealth, 3);
            Assert.Equal(800, slime.Parameters.CharParametes.Health);
            Assert.Equal(0.95f, ClickerSystemMain.ElementsCharge.Fire, 3);
            GameObject effect = ClickerSystemMain.ParticleEffectsList["Firebolt"].Single();
            // The firebolt effect is pooled under its name and aimed at the slime.
            Assert.Same(slime.Object, effect.GetComponent<EffectSettings>().Target);

            Engine.RunUntil(() => !effect.activeSelf);
            Example.Commands.Run("tap Plane");
            // After the effect ends, a second tap empties the bar. Health drops by 2200 from 800,
            // the slime dies and pays 300 coins, and the same effect object is used again.
            Assert.Equal(800 - 2200, slime.Parameters.CharParametes.Health);
            Assert.Empty(EnemyMain.EnemyActiveObjectsPool);
            Assert.Equal(1800, P.Coins);
            Assert.Same(effect, ClickerSystemMain.ParticleEffectsList["Firebolt"].Single());
            Engine.Frame();
            // The enemy info panel hides on the frame after the kill.
            Assert.False(UI.EnemyInfo.EnemyInfoUI.Instance.gameObject.activeSelf);

            var wolf = Meet(2);
            ClickerSystemMain.ElementsCharge.Fire = 0.5f;
            // With fire at 0.5 and marked exhausted, a tap leaves the wolf's bar at 100, and the
            // button at index 2 turns red.
            ClickerSystemMain.ElementsCharge.FireExhausted = true;
            Engine.Frame();
            Example.Commands.Run("tap Plane");
            Engine.Frame();
            Assert.Equal(100f, wolf.Parameters.CharParametes._ClickerHealth);
            Assert.Equal(Color.red, ClickerSystemMain.Panel.Buttons[2].color);
        }

        [Fact]
        public void ArenaOpponentComesFromArenaInfoAndAWinIsCountedAndRespawnsInTheArena()
        {
            // Gender 1 in the rival's recipe makes it load under the FemalePlayer pool key.
            var rival = new ArenaClass.OpponentClass { Name = "Rival", Recipe = "{\"Gender\":1,\"SkinType\":2}", Params = "{\"Stamina\":2,\"Dexterity\":1}" };
            Enter(5, 300, () => PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(new ArenaClass { OpponentsForFight = { rival } })));
            Tick(true);
            Tick(true);
            // The two arena ticks before the start timer runs out bring no opponent.
            Assert.Empty(EnemyMain.EnemyActiveObjectsPool);

            Past("StartArenaTimer");
            Tick(true);
            var opponent = EnemyMain.EnemyActiveObjectsPool["FemalePlayer"].Single();
            // Health comes from the rival's saved parameters, and its name shows in the info
            // panel. Taking the rival removes it from the saved list.
            Assert.Equal(2000, opponent.Parameters.CharParametes.Health);
            Assert.Equal("Rival", UI.EnemyInfo.EnemyInfoUI.Instance.NameText.text);
            Assert.Empty(JsonUtility.FromJson<ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info")).OpponentsForFight);
            // The opponent is its own object, separate from the local hero, even though both use
            // player bodies.
            Assert.NotSame(opponent.Object, CharactersStorage.Instance.LocalPlayerObject);

            Tick(true);
            Tick(true);
            // Two ticks win the fight: state 3, the winner label, one saved win and one arena-win
            // achievement.
            Assert.Equal(3, EventBehaviorMain.CurrentCharacterState);
            Assert.True(WinnerLabel.Instance.gameObject.activeSelf);
            Assert.Equal(1, JsonUtility.FromJson<ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info")).Wins);
            Assert.Contains(AchievementsMain.CurrentPrefs.Acivements, a => a.Type == AchievementsPrefs.AcivementType.ArenaWins && a.Value == 1);

            // Running out the win timer starts the cover. The next tick returns to walking, in the
            // arena scene 5 rather than the city.
            Past("ArenaWinTimer");
            Tick(true);
            Assert.True(Engine.RunUntil(() => SceneOverlaper.FullOverlap));
            Tick(true);
            Assert.Equal(0, EventBehaviorMain.CurrentCharacterState);
            Assert.True(Engine.RunUntil(() => WinnerLabel.Instance == null || !WinnerLabel.Instance.gameObject.activeSelf));
            Assert.Equal(5, Scene);
        }

        [Fact]
        public void ASpellThatEmptiesAnArenaOpponentLeavesTheWinToTheFight()
        {
            var rival = new ArenaClass.OpponentClass { Name = "Rival", Recipe = "{\"Gender\":0,\"SkinType\":1}", Params = "{\"Stamina\":2}" };
            Enter(5, 300, () => PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(new ArenaClass { OpponentsForFight = { rival } })));
            Tick(true);
            Past("StartArenaTimer");
            Tick(true);
            var opponent = EnemyMain.EnemyActiveObjectsPool["MalePlayer"].Single();
            // With the bar at 50, one tap takes health to 0 or below, but the win is only counted
            // on the next tick.
            opponent.Parameters.CharParametes._ClickerHealth = 50;
            Example.Commands.Run("tap Plane");
            Assert.True(opponent.Parameters.CharParametes.Health <= 0);

            Tick(true);
            Assert.Equal(3, EventBehaviorMain.CurrentCharacterState);
            Assert.Equal(1, JsonUtility.FromJson<ArenaClass>(PlayerPrefsLoader.GetString("Arena_Info")).Wins);
        }

        [Fact]
        public void FloatingNotesRiseOverTheHeroAndReturnToThePool()
        {
            Enter(3);
            GameObject hero = CharactersStorage.Instance.LocalPlayerObject;
            // One note with a heart icon and the text "-5".
            CharTopInfoMain.StartInfo(hero, new List<string> { "UI/Heart_1" }, new List<string> { "-5" });
            var note = hero.GetComponentInChildren<CharTopInfoUpdater>();
            Assert.Contains(note.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "-5" && t.gameObject.activeInHierarchy);

            // The note hides within 90 frames and joins the starter's disabled list. The next
            // StartInfo, with a null icon, takes it back out instead of building a new note.
            Assert.True(Engine.RunUntil(() => !note.gameObject.activeSelf, 90));
            var starter = hero.GetComponentInChildren<CharTopInfoCanvasStarter>();
            Assert.Same(note, starter.DiasableInfo.Single());
            CharTopInfoMain.StartInfo(hero, new List<string> { null }, new List<string> { "+1" });
            Assert.Empty(starter.DiasableInfo);
            Assert.True(note.gameObject.activeSelf);
        }

        [Fact]
        public void LooksAreRandomWithinTheSettingsAndARecipeShowsItsPartsOnce()
        {
            Enter(3);
            GeneratorUpdater body = CharactersStorage.Instance.LocalPlayerObject.transform.GetChild(0).GetComponent<GeneratorUpdater>();
            // The saved recipe yields three parts in this order, with one animator per part.
            Assert.Equal(new[] { "Body_Skin1(Clone)", "Hair_Style2(Clone)", "Weapon5(Clone)" }, Enumerable.Range(0, body.transform.childCount).Select(i => body.transform.GetChild(i).name));
            Assert.Equal(3, body.AnimatorEvents.Anim.Count);

            var settings = new GameObject("GeneratorSettings").AddComponent<GeneratorSettings>();
            // With 3 skins, hairs and armours and 5 weapons, random looks fall in 1 to 3 and 1 to
            // 5.
            settings.Settings.Add(new GeneratorSettings.SettingsClass { Name = "Male", Skins = { "a", "b", "c" }, Hairs = { "a", "b", "c" }, Armour = { "a", "b", "c" }, Weapon = { "a", "b", "c", "d", "e" } });
            GeneratorMain.RandomGenerate(body);
            Assert.InRange(body.Recipe.SkinType, 1, 3);
            Assert.InRange(body.Recipe.Equipment.Armour, 1, 3);
            Assert.InRange(body.Recipe.Equipment.Weapon, 1, 5);

            body.Recipe = JsonUtility.FromJson<Characters.Generator.Classes.RecipeClass>("{\"Gender\":0,\"SkinType\":1,\"Hairs\":2,\"Equipment\":{\"Helmet\":1,\"Weapon\":5}}");
            // A recipe with a helmet adds a fourth part and hides the hair while showing the
            // helmet. The regenerated recipe keeps the helmet.
            GeneratorMain.LoadRecipe(body);
            Assert.Equal(4, body.transform.childCount);
            Assert.False(body.LoadedElements["PixeledCharacters/Male/Hairs/Hair_Style2"].activeSelf);
            Assert.True(body.LoadedElements["PixeledCharacters/Male/Helmet/Helmet1"].activeSelf);
            Assert.Contains("\"Helmet\":1", GeneratorMain.GenerateRecipe(body));
        }
    }
}
