/*
 * Plays the game through the text commands of Commands and through direct frame stepping, as a
 * player would, against a test server. One test covers a player's whole path: choosing a language,
 * rejecting a too-short name, creating a hero, walking the road into an enemy, and finding the
 * hero again on a second start. The other checks the fader's timing on a scene change and the
 * escape-to-quit dialog. Until steps real-time frames for server replies, and Events pushes the
 * game's event clock ahead instead.
 */
using System;
using System.Linq;
using Characters;
using Characters.Enemy;
using Example;
using TimelapseSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ExampleTests
    {
        static string Run(string line) => Commands.Run(line);
        static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>Frames in real time (the server answers in real time) until done, at most 15 s.</summary>
        static bool Until(Func<bool> done)
        {
            // Checks at most 450 frames and then tests done once more, so a condition met on the
            // last frame still counts.
            for (int i = 0; i < 450 && !done(); i++)
                Commands.Frame();
            return done();
        }

        /// <summary>Lets the event clock run ahead, one event delay a frame, until done.</summary>
        static bool Events(Func<bool> done, int max = 600) => Engine.RunUntil(() =>
        {
            // Moving the last event time back by one event delay each frame makes the event timer
            // see a full delay passed. Events such as enemy encounters then come every frame
            // instead of after real waiting.
            TimelapseMain.LastEventOccured = TimelapseMain.LastEventOccured.AddSeconds(-AppSettings.SettingsGlobal.Instance.DefaultEventOccuredDelay);
            return done();
        }, max);

        [Fact]
        public void NewPlayerCreatesHeroWalksTheRoadAndIsFoundOnSecondStart()
        {
            TestSetup.Reset();
            var server = TestSetup.StartServer();
            Engine.LoadScene(0);
            Run("wait 1");
            // The language buttons stay on screen until a language is tapped.
            Assert.Contains("[en]", Run("screen"));
            Run("tap en");
            Assert.DoesNotContain("[en]", Run("screen"));

            // A two-letter name only brings up the message box, and the hero is then named again.
            Run("type Name Al");
            Run("tap Create");
            Run("wait 0.5");
            Assert.Contains("MessageText:", Run("screen"));
            Run("tap Close");
            Run("type Name Hero");
            Run("tap Next");
            Run("tap Female");
            Run("tap Back");
            Run("tap Create");
            Assert.True(Until(() => Scene == 2));
            // Female must be stored both as the gender text and as Gender 1 in the recipe JSON.
            Assert.Contains(server.Store.Accounts, a => a.Character_Name == "Hero" && a.Character_Gender == "Female" && a.Character_Recipe.Contains("\"Gender\":1"));

            // The road: the tutorial's step, then walking out of the first city and an enemy.
            Engine.LoadScene(3);
            Run("wait 0.5");
            Run("tap TutorialNext");
            Run("tap OpenAchievements");
            Assert.NotEmpty(AchievementsSystem.AchievementsMain.UI.ItemElementsPool);
            // Events are forced until an enemy is active, and by then the hero has moved away from
            // the start.
            Assert.True(Events(() => EnemyMain.EnemyActiveObjectsPool.Count > 0));
            Assert.True(CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > 0);
            Assert.Contains("EnemyName:", Run("screen"));
            int health = CharactersStorage.Instance.PlayerCharParams.CharParametes.Health;
            Run("tap Plane");
            // Ends as soon as the enemy pool is empty or the hero has lost health.
            Assert.True(Events(() => EnemyMain.EnemyActiveObjectsPool.Count == 0 || CharactersStorage.Instance.PlayerCharParams.CharParametes.Health < health));

            TestSetup.Reset(keepPrefs: true);
            Engine.LoadScene(0);
            // Only prefs are kept, so reaching a scene past 1 shows the hero was read back from
            // them.
            Assert.True(Until(() => Scene > 1));
            Assert.Equal("Hero", CharactersStorage.Instance.PlayerCharParams.Name);
            Assert.Equal(Characters.Parameters.ParametersClass.CharacterGenderState.Female, CharactersStorage.Instance.PlayerCharParams.Gender);
        }

        [Fact]
        public void FaderFadesInHoldsLoadsAndFadesOutAndEscapeAsksToQuit()
        {
            TestSetup.Reset();
            TestSetup.StartServer();
            Engine.LoadScene(2);
            Assert.True(Engine.RunUntil(() => FaderMain.Instance.canvasGroup.alpha == 0f));

            Run("tap ToTower");
            Engine.Frame();
            // One frame after the tap the fader is partway, not jumping straight to opaque.
            Assert.InRange(FaderMain.Instance.canvasGroup.alpha, 0.01f, 0.99f);
            Assert.True(Engine.RunUntil(() => FaderMain.Instance.canvasGroup.alpha == 1f));
            Assert.EndsWith(" %", FaderMain.Instance.progressPercent.text);
            int held = 0;
            Assert.True(Engine.RunUntil(() => { held++; return Scene == 4; }));
            // The screen stays fully faded for 55 to 70 frames while the next scene loads, and the
            // progress text ends in a percent sign.
            Assert.InRange(held, 55, 70);
            Assert.Equal(1f, FaderMain.Instance.canvasGroup.alpha);
            Assert.True(Engine.RunUntil(() => FaderMain.Instance.canvasGroup.alpha == 0f));

            // Escape opens a quit dialog; No must leave QuitRequested false, and only Yes sets it.
            Run("key escape");
            Run("wait 0.3");
            Run("tap No");
            Assert.False(Application.QuitRequested);
            Run("key escape");
            Run("wait 0.3");
            Run("tap Yes");
            Assert.True(Application.QuitRequested);
        }
    }
}
