/*
 * Tests language choice, the settings' data, hero save and load, pref clearing and sound options,
 * mostly by calling the components directly instead of through scenes. Obj, Frames and Until are
 * internal helpers: Obj finds a scene object by name, Frames steps the engine, and Until steps
 * real-time frames for server replies. SavedHero puts the same account into the server store and
 * the prefs, so that a CharactersStorage created afterwards loads it and sends saves back.
 * TestSetup.Reset with keepPrefs acts as an app restart within a test.
 */
using System;
using System.Globalization;
using System.Linq;
using AppSettings;
using Audio;
using Characters;
using Example;
using LocalOptions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Language, saved hero, prefs and sounds (issue 3).</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Skips destroyed entries and gives null when no object has the name.
        /// </summary>
        internal static GameObject Obj(string name) => Engine.Objects.FirstOrDefault(g => g != null && g.name == name);
        internal static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
        /// <summary>Frames in real time (the server answers in real time), at most 10 s.</summary>
        internal static bool Until(Func<bool> done)
        {
            // Checks at most 300 frames, then tests done once more after the last one.
            for (int i = 0; i < 300 && !done(); i++)
                Commands.Frame();
            return done();
        }

        [Fact]
        public void LanguageChoiceIsAppliedSavedAndUsedOnNextStart()
        {
            TestSetup.Reset();
            TestSetup.StartServer();
            Engine.LoadScene(0);
            Frames(3);
            CanvasGroup dialog = Obj("LangDialog").GetComponent<CanvasGroup>();
            // The language dialog shows on first start, before any language is saved.
            Assert.Equal(1f, dialog.alpha);

            Commands.Run("tap ru");
            // Tapping a language hides the dialog, loads that language's texts and saves the
            // choice under SelectedLang.
            Assert.Equal(0f, dialog.alpha);
            Assert.Equal("ru", TranslationEngine.Instance.Language);
            Assert.Equal("промах", TranslationEngine.Instance.Trans["Battle_Miss"]);
            Assert.Equal("ru", PlayerPrefs.GetString("SelectedLang"));

            // The options reopen the dialog; a new choice closes it again.
            Commands.Run("tap Options");
            Assert.True(Engine.RunUntil(() => Commands.Visible(Obj("LangButton"))));
            Commands.Run("tap LangButton");
            // Reopening the dialog from the options clears LangIsSelected until a new language is
            // tapped.
            Assert.Equal(1f, dialog.alpha);
            Assert.False(LangSelector.LangIsSelected);
            Commands.Run("tap en");
            Assert.True(LangSelector.LangIsSelected);
            Assert.Equal("miss", TranslationEngine.Instance.Trans["Battle_Miss"]);

            TestSetup.Reset(keepPrefs: true);
            // With a language already saved, the next start skips the dialog on its first frame.
            PlayerPrefsLoader.SetString("SelectedLang", "ru");
            Engine.LoadScene(0);
            Frames(1);
            Assert.Equal(0f, Obj("LangDialog").GetComponent<CanvasGroup>().alpha);
            Assert.Equal("ru", TranslationEngine.Instance.Language);
        }

        /// <summary>The options of any scene, not only the start screen's, open the dialog.</summary>
        [Fact]
        public void CityOptionsOpenTheLanguageDialog()
        {
            TestSetup.Reset();
            TestSetup.StartServer();
            PlayerPrefsLoader.SetString("SelectedLang", "en");
            Engine.LoadScene(2);
            Commands.Run("tap Options");
            Assert.True(Engine.RunUntil(() => Commands.Visible(Obj("LangButton")), 100));
            Commands.Run("tap LangButton");
            Assert.Equal(1f, Obj("LangDialog").GetComponent<CanvasGroup>().alpha);
            Commands.Run("tap ru");
            Assert.Equal("ru", TranslationEngine.Instance.Language);
        }

        [Fact]
        public void UnknownLanguageFallsBackToEnglish()
        {
            TestSetup.Reset();
            // An unknown code falls back to English.
            TranslationEngine.Instance.SelectLanguage("xx");
            Assert.Equal("en", TranslationEngine.Instance.Language);
            Assert.Equal("Kill %name%", TranslationEngine.Instance.Trans["Achive_Timers_mKills"]);
        }

        /// <summary>Every text the settings name has an entry in every language.</summary>
        [Fact]
        public void EveryLanguageNamesEveryCityEnemyItemAndFloor()
        {
            TestSetup.Reset();
            SettingsGlobal s = SettingsGlobal.Instance;
            // Keys come from cities, enemies, items and tower floors. The query is lazy, so it is
            // built once and read again for each language.
            var keys = s.CitiesList.Select(c => "Achive_City_" + c.ID).Concat(s.EnemyList.Select(e => e.Parameters.Name))
                .Concat(s.ItemsList.Select(i => i.Localaise_Name)).Concat(s.TowerFloorsList.Select(f => f.Localise_Name));
            foreach (string code in new[] { "en", "ru" })
            {
                TranslationEngine.Instance.SelectLanguage(code);
                // The message names the language and the missing key.
                Assert.All(keys, k => Assert.True(TranslationEngine.Instance.Trans.ContainsKey(k), code + ": " + k));
            }
        }

        [Fact]
        public void SettingsKeepCitiesInDistanceOrderFromZero()
        {
            TestSetup.Reset();
            var cities = SettingsGlobal.Instance.CitiesList;
            Assert.Equal(0, cities[0].DistanceFromStart);
            // Zip pairs each city with the next. Distances 0, 10 and 25 give the pairs (0, 10) and
            // (10, 25), and every pair must rise strictly.
            Assert.True(cities.Zip(cities.Skip(1), (a, b) => a.DistanceFromStart < b.DistanceFromStart).All(x => x));
            Assert.Contains(SettingsGlobal.Instance.EnemyDictionary.Values, e => e.ChanceToMeet <= 15);
            Assert.Equal(new[] { 1, 2, 3 }, SettingsGlobal.Instance.TowerFloorsDictionary.Keys.OrderBy(k => k));
            // The city at list index 1 is the one with ID 2, and the dictionary lookup of its
            // first shop item must give the same item as the list.
            Assert.Equal(SettingsGlobal.Instance.CitiesList[1].ItemsInShop[0], SettingsGlobal.Instance.CitiesDictionary[2].ItemsInShopDictinary[SettingsGlobal.Instance.CitiesList[1].ItemsInShop[0].ID]);
        }

        static GameServer.Server.Account SavedHero(string param)
        {
            // The server account and the prefs share the hash and AccID 7, so loading and saving
            // both point at this account.
            var server = TestSetup.StartServer();
            var acc = new GameServer.Server.Account { AccID = 7, Hash = Guid.NewGuid().ToString("N"), Character_Name = "Ann" };
            lock (server.Store)
                server.Store.Accounts.Add(acc);
            PlayerPrefsLoader.SetString("ServerHashCode", acc.Hash);
            PlayerPrefsLoader.SetString("Character_Name", "Ann");
            PlayerPrefsLoader.SetInt("Character_ID", 7);
            PlayerPrefsLoader.SetString("Character_Gender", "Female");
            PlayerPrefsLoader.SetString("Character_Parameters", param);
            // A request object is added so saves can reach the server.
            new GameObject("Server").AddComponent<Server.Request>();
            return acc;
        }

        [Fact]
        public void HeroIsLoadedFromPrefsAndSentAtMostOnceAMinuteUnlessPushed()
        {
            TestSetup.Reset();
            // Under this culture times read with dots, so the save must not depend on the current
            // culture.
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI"); // a device whose times read 22.05.10
            var acc = SavedHero("{\"Coins\":900,\"InventroryItemsList\":[{\"ID\":2,\"ItemCount\":3}]}");
            var storage = new GameObject("CharactersStorage").AddComponent<CharactersStorage>();

            var p = storage.PlayerCharParams;
            Assert.Equal(("Ann", 7, Characters.Parameters.ParametersClass.CharacterGenderState.Female, 900), (p.Name, p.AccID, p.Gender, p.CharParametes.Coins));
            Assert.Equal(3, p.CharParametes.InventroryItems[2].ItemCount);

            // The first save reaches the server. The second updates the prefs at once but is not
            // sent within the next 10 frames, as a minute has not passed. Passing true sends it
            // anyway.
            CharactersStorage.SaveLocalCharParameters();
            Assert.True(Until(() => acc.Param.Contains("900")));
            p.CharParametes.Coins = 1000;
            CharactersStorage.SaveLocalCharParameters();
            Assert.Contains("\"Coins\":1000", PlayerPrefs.GetString("Character_Parameters"));
            for (int i = 0; i < 10; i++) Commands.Frame();
            Assert.DoesNotContain("1000", acc.Param);
            CharactersStorage.SaveLocalCharParameters(true);
            Assert.True(Until(() => acc.Param.Contains("1000")));
        }

        [Fact]
        public void OldInventoryListSurvivesTheNextSaveAndLoad()
        {
            TestSetup.Reset();
            // Uses the old InventroryItemsList field name in the saved JSON.
            SavedHero("{\"InventroryItemsList\":[{\"ID\":2,\"ItemCount\":3}]}");
            new GameObject("CharactersStorage").AddComponent<CharactersStorage>();
            CharactersStorage.SaveLocalCharParameters();

            // After a save and a restart keeping prefs, the item count of 3 must still load.
            TestSetup.Reset(keepPrefs: true);
            var storage = new GameObject("CharactersStorage").AddComponent<CharactersStorage>();
            Assert.Equal(3, storage.PlayerCharParams.CharParametes.InventroryItems[2].ItemCount);
        }

        [Fact]
        public void SoftClearWipesTheHeroButKeepsLanguageAndOptions()
        {
            TestSetup.Reset();
            SavedHero("{}");
            PlayerPrefsLoader.SetString("SelectedLang", "ru");
            LocalOptionsMain.LocalSettings.MusicToggle = false;
            LocalOptionsMain.SavePrefs();

            // Hero and account keys are removed, and language and option keys stay.
            PlayerPrefsLoader.SoftClear();
            Assert.False(PlayerPrefsLoader.HasKey("Character_Name") || PlayerPrefsLoader.HasKey("ServerHashCode") || PlayerPrefsLoader.HasKey("Character_ID"));
            Assert.Equal("ru", PlayerPrefsLoader.GetString("SelectedLang"));
            // Nulling the options makes the next read load them from prefs, which shows the music
            // setting survived the clear.
            LocalOptionsMain.LocalSettings = null;
            Assert.False(LocalOptionsMain.LocalSettings.MusicToggle);
        }

        [Fact]
        public void SoundsAndMusicPlayOnlyAsTheOptionsAllow()
        {
            TestSetup.Reset();
            AudioMain.PlaySound("Stroke1");
            AudioMain.PlayMusic();
            Assert.Equal("Sounds/Stroke1", AudioMain.Instance.SoundSource.PlayedClips.Single().name);
            Assert.True(AudioMain.Instance.MusicSource.isPlaying && AudioMain.Instance.MusicSource.loop);

            // With sounds off, neither the tower scene's sound nor a UI click plays: the sound
            // source keeps its one earlier clip and the UI source stays empty.
            LocalOptionsMain.LocalSettings.SoundToggle = false;
            new GameObject("Tower").AddComponent<TowerSceneScript>().SoundAudio("BuildFireSound");
            AudioMain.PlayUISound("Click");
            Assert.Single(AudioMain.Instance.SoundSource.PlayedClips);
            Assert.Empty(AudioMain.Instance.UISource.PlayedClips);

            AudioMain.StopMusic();
            // Music is stopped first, so the check below sees that PlayMusic does not start it
            // again while music is off.
            LocalOptionsMain.LocalSettings.MusicToggle = false;
            AudioMain.PlayMusic();
            Assert.False(AudioMain.Instance.MusicSource.isPlaying);
        }
    }
}
