/*
 * Checks start-up sign-in, hero creation, the request queue and help messages against a local
 * GameServer.Server. Fresh starts a new server, points GAME_SERVER_URL at it and sets the Play
 * Games id. Seed puts an account into the server store, and Local writes the matching device
 * prefs. The start scene then chooses between the server copy and the local save, and the test
 * reads the outcome from the active scene, the hero's parameters and the prefs. DeadUrl provides
 * an address that fails, and Drain relies on requests being served in order to wait until all
 * earlier ones are answered.
 */
using System;
using System.Linq;
using System.Threading;
using Characters;
using Characters.Generator;
using GooglePlayGames;
using UI.Options;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Account = GameServer.Server.Account;

namespace Game.Tests
{
    /// <summary>Issue 7: sign-in, hero creation, requests, saves and help messages against the server stand-in.</summary>
    public class ServerTests
    {
        /// <summary>
        /// Shared by the helpers and tests; each Fresh call replaces it.
        /// </summary>
        static GameServer.Server Srv;
        static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>Frames with a little real time each, as the replies come over the network.</summary>
        static bool Until(Func<bool> done) => Engine.RunUntil(() => { Thread.Sleep(1); return done(); }, 4000);

        /// <summary>
        /// Takes the first object in the engine's list that has a T component; First throws if none
        /// has one.
        /// </summary>
        static T Find<T>() where T : Component => Engine.Objects.Select(g => g.GetComponent<T>()).First(c => c != null);

        static void Fresh(string signedIn = null)
        {
            TestSetup.Reset();
            Srv = TestSetup.StartServer();
            // The request code reads its server address from this process-wide variable, so tests
            // that point it elsewhere set it back afterwards.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Srv.Url);
            // Null means signed out of Play Games.
            PlayGamesPlatform.SignedInId = signedIn;
        }

        /// <summary>A hero the server already holds, saved at `saved` (server time).</summary>
        static Account Seed(string gplay = null, int distance = 7, string saved = "0001-01-01 00:00:00")
        {
            // The store is locked while changed, as the server reads it from its own threads.
            lock (Srv.Store)
            {
                var a = new Account
                {
                    AccID = ++Srv.Store.LastAccID, Hash = Guid.NewGuid().ToString("N"), GPlayID = gplay, Character_Name = "Srv" + Srv.Store.LastAccID,
                    Character_Gender = "Female", Character_Recipe = "{\"Gender\":1,\"SkinType\":1,\"Hairs\":1,\"Equipment\":{\"Weapon\":5}}",
                    Param = "{\"DistanceFromStart\":" + distance + "}", Last_Active = saved
                };
                Srv.Store.Accounts.Add(a);
                return a;
            }
        }

        /// <summary>The hero saved on this device just now, standing in the first city.</summary>
        static void Local(string hash, string name = "Local")
        {
            PlayerPrefs.SetString("Character_Name", name);
            PlayerPrefs.SetString("Character_Gender", "Male");
            PlayerPrefs.SetString("ServerHashCode", hash);
            PlayerPrefs.SetString("Character_Parameters", "{\"DistanceFromStart\":0}");
            // The save time is written as UTC in this fixed format, so it can be compared with the
            // server's Last_Active.
            PlayerPrefs.SetString("DataLastSave", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        static string DeadUrl()
        {
            // Starts a server and stops it at once, so requests to its URL fail.
            var s = GameServer.Server.Start(0, null);
            s.Stop();
            return s.Url;
        }

        /// <summary>Waits for a marker request: everything asked before it has been answered.</summary>
        static void Drain()
        {
            bool done = false;
            // Requests are served one at a time in order, so when this marker's reply arrives
            // every earlier request has been answered.
            global::Server.Request.Instance.Json("sendhelp", "{}", s => done = true);
            Assert.True(Until(() => done));
        }

        [Fact]
        public void SignedInPlayerGetsHisHeroByPlayGamesIdAndGoesToTheCity()
        {
            Fresh("g-" + Guid.NewGuid());
            Account a = Seed(PlayGamesPlatform.SignedInId, 0);
            Engine.LoadScene(0);
            // The account is found by Play Games id alone, with no local save, and its hash is
            // then saved on the device.
            Assert.True(Until(() => Scene == 2));
            Assert.Equal(a.Character_Name, CharactersStorage.Instance.PlayerCharParams.Name);
            Assert.Equal(a.Hash, PlayerPrefs.GetString("ServerHashCode"));
        }

        [Fact]
        public void SignedOutPlayerGetsTheNewerServerCopyByHashOnTheRoad()
        {
            Fresh();
            Account a = Seed();
            Local(a.Hash);
            Engine.LoadScene(0);
            Engine.Frame();
            // Without sign-in the version text carries this marker.
            Assert.Contains("[GPlay No Auth]", Find<StartSceneMain>().VersionText.text);
            // The server copy wins here: the hero takes its name, its AccID and its distance of 7,
            // so the game opens on the road.
            Assert.True(Until(() => Scene == 3));
            Assert.Equal(a.Character_Name, CharactersStorage.Instance.PlayerCharParams.Name);
            Assert.Equal(a.AccID, CharactersStorage.Instance.PlayerCharParams.AccID);
        }

        [Fact]
        public void OlderServerCopyKeepsTheLocalSaveButTakesTheAccount()
        {
            Fresh();
            // A server copy saved a day earlier than the local save loses to it. The local name
            // and city stay, and only the account id comes from the server.
            Account a = Seed(saved: DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            Local(a.Hash);
            Engine.LoadScene(0);
            Assert.True(Until(() => Scene == 2));
            Assert.Equal("Local", CharactersStorage.Instance.PlayerCharParams.Name);
            Assert.Equal(a.AccID, PlayerPrefs.GetInt("Character_ID"));
        }

        [Fact]
        public void RejectedHashWipesTheSaveAndShowsAMaleHero()
        {
            Fresh();
            Local("unknown-hash");
            Engine.LoadScene(0);
            // The server does not know this hash, so the hero prefs are deleted and a new male
            // body is generated on the start screen.
            Assert.True(Until(() => !PlayerPrefs.HasKey("Character_Name") && GeneratorMain.LastBody != null));
            Assert.Equal("Male", GeneratorMain.LastBody.Recipe.Gender.ToString());
            Assert.Equal(0, Scene);
        }

        [Fact]
        public void FailedRequestKeepsTheLocalSave()
        {
            Fresh();
            Local("any-hash", "Kept");
            // A failed request keeps the local save and enters the game with it.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", DeadUrl());
            Engine.LoadScene(0);
            Assert.True(Until(() => Scene == 2));
            Assert.Equal("Kept", CharactersStorage.Instance.PlayerCharParams.Name);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Srv.Url);
        }

        [Fact]
        public void WithoutASaveARandomMaleHeroStandsOnTheStartScreen()
        {
            Fresh();
            Engine.LoadScene(0);
            Assert.True(Until(() => GeneratorMain.LastBody != null));
            Assert.Equal("Male", GeneratorMain.LastBody.Recipe.Gender.ToString());
            Assert.StartsWith("mod by", Find<StartSceneMain>().VersionText.text);
            // Runs 60 frames with no exit condition to show that nothing leaves the start screen.
            Engine.RunUntil(() => false, 60);
            Assert.Equal(0, Scene);
        }

        [Fact]
        public void ShortNameShowsAMessageAndSendsNothing()
        {
            Fresh();
            Engine.LoadScene(0);
            Engine.RunUntil(() => false, 10);
            var cc = Find<CreateCharacterScript>();
            cc.CharacterName.text = "Al";
            cc.CreateCharacter();
            Engine.RunUntil(() => false, 15);
            Assert.Contains("MessageText:", Example.Commands.Run("screen"));
            // Waits until any request that might have been sent has been answered, so the store
            // check below cannot pass only because of timing.
            Drain();
            Assert.DoesNotContain(Srv.Store.Accounts, a => a.Character_Name == "Al");
        }

        [Fact]
        public void SignedInPlayerCreatesAHeroWithWeapon5AndGoesToTheCity()
        {
            Fresh("g-" + Guid.NewGuid());
            Engine.LoadScene(0);
            Assert.True(Until(() => GeneratorMain.LastBody != null));
            var cc = Find<CreateCharacterScript>();
            cc.CharacterName.text = "Maker";
            // MaleFemaleSelect(1) picks female. Stepping the look forward twice and back once must
            // give the recipe recorded after the first step.
            cc.MaleFemaleSelect(1);
            cc.CharacterSpriteSelect(1);
            string first = GeneratorMain.GenerateRecipe();
            cc.CharacterSpriteSelect(1);
            cc.CharacterSpriteSelect(0);
            Assert.Equal(first, GeneratorMain.GenerateRecipe()); // one step back shows the look before
            cc.CreateCharacter();
            Assert.True(Until(() => Scene == 2));
            Account a = Srv.Store.Accounts.Single(x => x.GPlayID == PlayGamesPlatform.SignedInId);
            Assert.Equal(("Maker", "Female"), (a.Character_Name, a.Character_Gender));
            Assert.Contains("\"Weapon\":5", a.Character_Recipe);
            Assert.Equal(a.Hash, PlayerPrefs.GetString("ServerHashCode"));
        }

        [Fact]
        public void ErrorLetsThePlayerSendAgain()
        {
            Fresh();
            Engine.LoadScene(0);
            Assert.True(Until(() => GeneratorMain.LastBody != null));
            var cc = Find<CreateCharacterScript>();
            // A random suffix keeps the name unique, so the count below sees only this test's
            // account.
            string name = "Again" + Guid.NewGuid().ToString("N").Substring(0, 6);
            cc.CharacterName.text = name;
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", DeadUrl());
            // The create request goes to the dead address and fails. The address is set back
            // straight after the call, so the retries below reach the live server.
            cc.CreateCharacter();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Srv.Url);
            Assert.True(Until(() =>
            {
                if (Scene == 2)
                    return true;
                // Creating again on every frame until the city loads must still leave exactly one
                // account with this name.
                cc.CreateCharacter();
                return false;
            }));
            Assert.Single(Srv.Store.Accounts, a => a.Character_Name == name);
        }

        [Fact]
        public void RequestsGoOneAtATimeInOrderAndLoseTheFirst3Bytes()
        {
            Fresh();
            // A fresh Request object is added, which is where Instance is taken from below.
            new GameObject("Server").AddComponent<global::Server.Request>();
            var got = new System.Collections.Generic.List<string>();
            for (int i = 1; i <= 3; i++)
            {
                // Copies the loop variable, so each callback records its own number.
                int n = i;
                global::Server.Request.Instance.Json("sendhelp", "{\"ServerHashCode\":\"queue\",\"Message\":\"q" + n + "\"}", s => got.Add(n + s));
            }
            Assert.True(Until(() => got.Count == 3));
            // Each reply carries its request's number in order, and the text passed on begins at
            // the JSON brace, as the test name says the first 3 bytes are dropped.
            Assert.All(got.Select((s, i) => (s, i)), x => Assert.StartsWith(x.i + 1 + "{", x.s));
            Assert.Equal(new[] { "q1", "q2", "q3" }, Srv.Store.Help.Where(h => h.Hash == "queue").Select(h => h.Message));

            // A server answering 200 with an empty body, then the queue goes on.
            string empty = DeadUrl();
            // Listens on the dead address and answers one request by closing the response with no
            // body.
            var http = new System.Net.HttpListener();
            http.Prefixes.Add(empty);
            http.Start();
            http.BeginGetContext(r => http.EndGetContext(r).Response.Close(), null);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", empty);
            // The address is set back right after this call, so the empty reply expected below
            // comes only if the address is taken when the request is queued.
            global::Server.Request.Instance.Json("sendhelp", "{}", s => got.Add("empty" + s));
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Srv.Url);
            Drain();
            // An empty answer still reaches the callback, as an empty string, and the queue goes
            // on to the Drain marker.
            Assert.Equal("empty", got[3]);
            http.Close();
        }

        [Fact]
        public void HelpMessageIsSentStrippedOncePer15Minutes()
        {
            Fresh();
            PlayerPrefs.SetString("ServerHashCode", "helper");
            Engine.LoadScene(0);
            Engine.RunUntil(() => false, 10);
            Find<OptionsButton>().OpenOptions();
            var ui = Find<OptionsUI>();
            ui.HelpInput.text = "Hey";
            // Of three sends, only the second is stored, with its tags removed. The first has the
            // too-short text Hey, and the third comes within 15 minutes of the second.
            ui.SendHelpMessage();
            ui.HelpInput.text = "Help <b>me</b> now";
            ui.SendHelpMessage();
            ui.SendHelpMessage();
            Drain();
            Assert.Equal(new[] { "Help me now" }, Srv.Store.Help.Where(h => h.Hash == "helper").Select(h => h.Message));
        }
    }
}
