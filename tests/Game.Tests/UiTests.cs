/*
 * Each test resets the game, starts a server and loads the city or the start screen, stepping
 * frames until the fader or the wanted object is visible. Objects are tapped by name through the
 * command runner. The tests read back prefs, static counters and UI text. They cover the options
 * toggles and their saved values, the store-rating prompt, the bonus tip, the animated top
 * counters, the chat badge and the message dialog's callback.
 */
using System;
using System.Linq;
using AppSettings;
using Audio;
using Characters;
using Example;
using LocalOptions;
using SystemMessage;
using UI;
using UI.Options;
using UnityEngine;
using Xunit;
using static Game.Tests.SettingsTests;

namespace Game.Tests
{
    /// <summary>Options, review, tip, top counters, chat badge and messages (issue 3).</summary>
    public class UiTests
    {

        /// <summary>The city (2) of a device whose language is chosen, its fader faded out.</summary>
        static GameServer.Server City()
        {
            var server = TestSetup.StartServer();
            PlayerPrefsLoader.SetString("SelectedLang", "en");
            Engine.LoadScene(2);
            // Waits up to 100 frames for the fader to clear, so the city is in view before
            // anything is tapped.
            Assert.True(Engine.RunUntil(() => FaderMain.Instance.canvasGroup.alpha == 0f, 100));
            return server;
        }

        static OptionsUI OpenOptions(string button = "Options")
        {
            Commands.Run("tap " + button);
            OptionsUI ui = UnityEngine.Object.FindObjectOfType<OptionsUI>();
            // The panel counts as open once its help field is visible. The OptionsUI found before
            // that is the one later watched for destruction.
            Assert.True(Engine.RunUntil(() => Commands.Visible(Obj("HelpInput")), 100));
            return ui;
        }

        [Fact]
        public void OptionsPanelOpensSavesTogglesAndCloses()
        {
            TestSetup.Reset();
            City();
            Assert.True(AudioMain.Instance.MusicSource.isPlaying);
            OptionsUI ui = OpenOptions();
            Assert.True(Obj("ShopButton").activeSelf);

            Commands.Run("tap Music");
            Commands.Run("tap NotifiSound");
            Assert.False(AudioMain.Instance.MusicSource.isPlaying);
            // Cleared before the reads, so the checks below do not reuse the object the taps just
            // changed.
            LocalOptionsMain.LocalSettings = null;
            Assert.False(LocalOptionsMain.LocalSettings.MusicToggle);
            Assert.False(LocalOptionsMain.LocalSettings.NotificationsSound);
            Assert.True(LocalOptionsMain.LocalSettings.NotificationsToggle);

            Commands.Run("tap CloseOptions");
            // Closing destroys the panel, which makes Unity's null check on the old reference turn
            // true.
            Assert.True(Engine.RunUntil(() => ui == null, 100));
        }

        /// <summary>Opening the panel shows the saved options without rewriting them.</summary>
        [Fact]
        public void OpeningOptionsKeepsTheSavedNotificationChoices()
        {
            TestSetup.Reset();
            // These are saved before the city loads, so opening the panel must show both off
            // without writing the toggles back.
            LocalOptionsMain.LocalSettings.NotificationsToggle = false;
            LocalOptionsMain.LocalSettings.NotificationsVibration = false;
            LocalOptionsMain.SavePrefs();
            City();
            OptionsUI ui = OpenOptions("OptionsShop");
            Assert.True(Obj("Shop").activeInHierarchy);
            Assert.False(ui.Notifi.isOn || ui.NotifiVibration.isOn);
            Assert.False(LocalOptionsMain.LocalSettings.NotificationsVibration);
        }

        [Fact]
        public void ShopButtonIsHiddenOnTheStartScreen()
        {
            TestSetup.Reset();
            TestSetup.StartServer();
            PlayerPrefsLoader.SetString("SelectedLang", "en");
            Engine.LoadScene(0);
            // Two frames let the start screen set up before the options button is tapped.
            Frames(2);
            OpenOptions();
            Assert.False(Obj("ShopButton").activeSelf);
        }

        [Fact]
        public void ReviewGivesManaOpensTheStoreAndNeverShowsAgain()
        {
            TestSetup.Reset();
            City();
            Assert.True(Engine.RunUntil(() => Commands.Visible(Obj("ReviewYes")), 100));
            int mana = CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana;
            Commands.Run("tap ReviewYes");
            // Accepting adds 5 mana, opens a store page and saves -1 under "Review". After a
            // reload the prompt does not come back.
            Assert.Equal(mana + 5, CharactersStorage.Instance.PlayerCharParams.CharParametes.Mana);
            Assert.Contains("play.google.com", Application.LastOpenedURL);
            Assert.Equal(-1, PlayerPrefs.GetInt("Review"));

            Engine.LoadScene(2);
            Frames(2);
            Assert.Null(Obj("Review"));
        }

        [Fact]
        public void ClosingTheReviewResetsItToShowReview()
        {
            TestSetup.Reset();
            City();
            // With ShowReview at 4, closing saves 4 under "Review", and the reloaded city shows no
            // prompt.
            SettingsGlobal.Instance.ShowReview = 4;
            Commands.Run("tap ReviewClose");
            Assert.Equal(4, PlayerPrefs.GetInt("Review"));
            Engine.LoadScene(2);
            Frames(2);
            Assert.Null(Obj("Review"));
        }

        [Fact]
        public void TipShowsAfterTwoFailuresAndThreeHours()
        {
            TestSetup.Reset();
            BonusesTipUpdater.FailCounter = 2;
            City();
            Assert.True(Engine.RunUntil(() => Commands.Visible(Obj("TipClose")), 100));
            // Two saved failures bring the tip up on entry and reset the counter to 0.
            Assert.Equal(0, BonusesTipUpdater.FailCounter);

            // Two more failures within three hours: no tip.
            BonusesTipUpdater.FailCounter = 2;
            Engine.LoadScene(2);
            // The tip stays away and the counter stays at 2, because less than three hours have
            // passed since the last tip.
            Assert.True(Engine.RunUntil(() => Obj("BonusesTip") == null, 100));
            Assert.Equal(2, BonusesTipUpdater.FailCounter);
        }

        [Fact]
        public void TipWaitsForTwoFailures()
        {
            TestSetup.Reset();
            BonusesTipUpdater.FailCounter = 1;
            City();
            // One failure is below the threshold of two, so no tip is built.
            Assert.Null(Obj("BonusesTip"));
        }

        [Fact]
        public void TopCountersShowHealthCoinsBricksAndTheirChanges()
        {
            TestSetup.Reset();
            City();
            var p = CharactersStorage.Instance.PlayerCharParams.CharParametes;
            p.Health = 40;
            p.Coins = 250000;
            p.Bricks = 3;
            // The coin text is expected to read "2.5K" within 200 frames. The change indicators
            // appear along with the new values.
            Assert.True(Engine.RunUntil(() => Obj("Coins").GetComponent<UnityEngine.UI.Text>().text == "2.5K", 200));
            Assert.Equal("1", Obj("Health").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("3", Obj("Bricks").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Obj("CoinsChange").activeSelf);

            GameObject ind = Obj("BricksChange");
            float y = ind.transform.position.y;
            Frames(10);
            // The brick indicator moves down while shown, then hides and returns to its starting
            // height for its next use.
            Assert.True(ind.transform.position.y < y);
            Assert.True(Engine.RunUntil(() => !ind.activeSelf, 200));
            Assert.Equal(y, ind.transform.position.y);
        }

        [Fact]
        public void ChatBadgeCountsUnreadAndHidesAtZero()
        {
            TestSetup.Reset();
            ChatSystem.ChatSystemMain.UnreadMessages = 12;
            City();
            // Twelve unread messages show as "10+". The newline in the next check tells an exact
            // "10" apart from "10+".
            Assert.Contains("ChatCount: 10+", Commands.Run("screen"));
            RightSideIcons.SetChatMessages(10);
            Assert.Contains("ChatCount: 10\n", Commands.Run("screen"));
            RightSideIcons.SetChatMessages(0);
            // A count of zero hides the chat icon altogether.
            Assert.False(Obj("Chat").activeSelf);
        }

        [Fact]
        public void MessageShowsAndRunsItsCallbackOnYesOnly()
        {
            TestSetup.Reset();
            City();
            int runs = 0;
            SystemMessageUpdater.Instance.ShowMessage("L", "T");
            Frames(10);
            Assert.Contains("MessageText: T", Commands.Run("screen"));
            // A message without a callback has no button row.
            Assert.False(Obj("Buttons").activeSelf);

            SystemMessageUpdater.Instance.ShowMessage("L", "Go?", () => runs++);
            Commands.Run("tap No");
            SystemMessageUpdater.Instance.ShowMessage("L", "Go?", () => runs++);
            Commands.Run("tap Yes");
            // This second Yes arrives while the dialog is closing and must not run the callback
            // again. Yes also plays the Ding clip.
            Commands.Run("tap Yes"); // again while the dialog shrinks
            Assert.Equal(1, runs);
            Assert.Equal("Sounds/UI/Ding", AudioMain.Instance.UISource.PlayedClips.Last().name);
        }
    }
}
