/*
 * Tests for the achievement goals. Each test starts from a fresh save through Fresh, which can
 * also load a scene. It then drives AchievementsMain with AddAchiveValue, ReceiveReward or
 * GenerateTempAchivements and checks the saved goals. The screens are checked through their rows,
 * and Engine.Frame and Engine.RunUntil advance time when the overlay or a row must update. The
 * lasting goals are looked up by type and ID. The timed goals have one of each type per cycle and
 * end at a stored time string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AchievementsSystem;
using AchievementsSystem.Classes;
using AchievementsSystem.UI;
using AppSettings;
using Characters;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using T = AchievementsSystem.Classes.AchievementsPrefs.AcivementType;

namespace Game.Tests
{
    public class AchievementsTests
    {
        /// <summary>
        /// Goal end times and the cycle start are stored as strings in this format. At gives a UTC
        /// time that many hours from now, so a negative value gives a goal that has already ended.
        /// </summary>
        static string Fmt => SettingsGlobal.Instance.DefaultDateTimeStringFormat;
        static string At(double hours) => DateTime.UtcNow.AddHours(hours).ToString(Fmt, CultureInfo.InvariantCulture);
        static List<AchievementsPrefs.AchivementClass> Goals => AchievementsMain.CurrentPrefs.Acivements;
        /// <summary>
        /// Single throws unless the save holds exactly one lasting goal of that type and ID, so
        /// every lookup also checks that the save has no duplicates.
        /// </summary>
        static AchievementsPrefs.AchivementClass Goal(T type, int id = 0) => Goals.Single(a => !a.Tmp && a.Type == type && a.ID == id);
        static AchievementsPrefs.AchivementClass Timed(T type) => Goals.Single(a => a.Tmp && a.Type == type);

        /// <summary>A fresh save; scene: 2 loads the city (hero storage, screens), else no objects.</summary>
        static void Fresh(int scene = -1)
        {
            // CurrentPrefs is cleared after the reset. When a scene is asked for, it gets one
            // frame before LoadAchivements runs, so its objects exist when the goals load.
            TestSetup.Reset();
            AchievementsMain.CurrentPrefs = null;
            if (scene >= 0)
            {
                Engine.LoadScene(scene);
                Engine.Frame();
            }
            AchievementsMain.LoadAchivements();
        }

        [Fact]
        public void ScreenListsGoalsTimedFirstAndAClaimPays()
        {
            Fresh(2);
            var p = CharactersStorage.Instance.PlayerCharParams.CharParametes;
            // Twelve kills pass the first kill step of 10, so the kill row opens with a claim
            // waiting.
            AchievementsMain.AddAchiveValue(T.Kills, 0, 12);
            int coins = p.Coins;

            AchievementsMain.UI.OpenAchievements();
            var rows = AchievementsMain.UI.ItemElementsPool.Where(r => r.gameObject.activeSelf).ToList();
            // Expected rows: every goal except TowerHeight, with ArenaWins counted only for its
            // timed goal.
            Assert.Equal(Goals.Count(a => a.Type != T.TowerHeight && (a.Tmp || a.Type != T.ArenaWins)), rows.Count);
            Assert.True(AchievementsMain.UI.ContentObject.GetChild(0).GetComponent<AchievementsItem>().Achivement.Tmp);
            // A fresh cycle lasts four hours, so just under that time is left when the screen
            // opens.
            Assert.StartsWith("New goals in 3 hours : 59 minutes", AchievementsMain.UI.NewGoalsTimer.text);
            // The distance row shows its first target as 5. The timed walk tests below show 1000
            // as 10 and 300 as 3.
            Assert.Equal("0/5", rows.Single(r => r.Achivement == Goal(T.Distance)).FillBarText.text); // a new hero's first step

            var kills = rows.Single(r => r.Achivement == Goal(T.Kills));
            Assert.Equal("Get reward", kills.FillBarText.text);
            Assert.Equal(Color.red, kills.FillBar.color);
            // Claiming pays 1000 coins for the one waiting step. The row then moves on to the next
            // target, 100, and drops the red bar.
            kills.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Equal(coins + 1000, p.Coins);
            Assert.Equal("12/100", kills.FillBarText.text);
            Assert.NotEqual(Color.red, kills.FillBar.color);

            // A value far past the last step is set. After a frame and a second opening, the rows
            // must not be duplicated and the row shows the last target on both sides.
            Goal(T.Distance).Value = 100000; // the last step
            Engine.Frame();
            AchievementsMain.UI.OpenAchievements();
            var pool = AchievementsMain.UI.ItemElementsPool;
            Assert.Equal(pool.Count, pool.Distinct().Count());
            Assert.Equal("1000/1000", pool.Single(r => r.Achivement == Goal(T.Distance)).FillBarText.text);
        }

        [Fact]
        public void OverlayShowsTimedGoalsThenATickOrACross()
        {
            Fresh(2);
            // The generated timed goals are removed, so only the three below are shown.
            Goals.RemoveAll(a => a.Tmp);
            // met has reached its TmpG with time left, missed ended below its target, and running
            // is below its target with time left.
            var met = new AchievementsPrefs.AchivementClass { Tmp = true, Type = T.Kills, Value = 10, TmpG = 10, End = At(1) };
            var missed = new AchievementsPrefs.AchivementClass { Tmp = true, Type = T.DistanceAll, Value = 300, TmpG = 1000, End = At(-1) };
            var running = new AchievementsPrefs.AchivementClass { Tmp = true, Type = T.ArenaWins, Value = 1, TmpG = 3, End = At(1) };
            Goals.AddRange(new[] { met, missed, running });

            AchievementsMain.GoalsTimer.LoadData();
            var rows = AchievementsMain.GoalsTimer.Content.GetComponentsInChildren<GoalsTimersItem>().Where(r => r.gameObject.activeInHierarchy).ToList();
            Assert.Equal(new[] { met, missed, running }, rows.Select(r => r.Achievement));
            Assert.Equal(1f, AchievementsMain.GoalsTimer.CG.alpha);
            // missed has a TmpG of 1000, so its label reads 10 m.
            Assert.Equal("Walk 10 m", rows[1].Label.text);

            // RunUntil stops as soon as both texts show, or fails at its limit of 90. The ended,
            // unmet row gets a cross and the running row's progress reads 1/3.
            Assert.True(Engine.RunUntil(() => rows[1].TimerText.text == "✘" && rows[2].Progress.text == "1/3", 90));
            Assert.Equal("✔", rows[0].TimerText.text);
            // A missed goal is not marked as received by the overlay.
            Assert.False(missed.Received);
            Assert.False(rows[2].TimerText.gameObject.activeSelf);
        }

        [Fact]
        public void AnEndedUnmetTimedWalkOrArenaRowShowsItsProgressNotTheClaimBar()
        {
            Fresh(2);
            Goals.RemoveAll(a => a.Tmp);
            var walk = new AchievementsPrefs.AchivementClass { Tmp = true, Type = T.DistanceAll, Value = 300, TmpG = 1000, End = At(-1), Received = false };
            var arena = new AchievementsPrefs.AchivementClass { Tmp = true, Type = T.ArenaWins, Value = 1, TmpG = 3, End = At(-1), Received = false };
            Goals.AddRange(new[] { walk, arena });

            AchievementsMain.UI.OpenAchievements();
            var rows = AchievementsMain.UI.ItemElementsPool.Where(r => r.Achivement.Tmp).OrderBy(r => r.Achivement.Type).ToList();
            // While unclaimed, the ended walk row still shows the claim text. Once both goals
            // count as received, each row shows its progress instead, for example 300 of 1000 as
            // 3/10.
            Assert.Equal("Get reward", rows[0].FillBarText.text);
            Assert.True(Engine.RunUntil(() => walk.Received && arena.Received, 60));
            Assert.Equal(("3/10", "1/3"), (rows[0].FillBarText.text, rows[1].FillBarText.text));
        }

        [Fact]
        public void DistanceStepsThroughDistanceAchivesReachesCitiesAndIsSaved()
        {
            Fresh();
            // 400 is below the first distance step, so nothing waits to be claimed, yet the second
            // city is already reached.
            AchievementsMain.AddAchiveValue(T.Distance, 0, 400);
            var d = Goal(T.Distance);
            Assert.Equal(0, d.NotReceived);
            Assert.Equal(1, Goal(T.CityAchive, 2).Value);
            Assert.False(Goal(T.CityAchive, 2).Received);

            // For Distance the value follows the largest report, not a sum. Reports of 400, 1200
            // and 700 leave 1200, with two steps reached and unclaimed, and city 3 reached but not
            // city 4.
            AchievementsMain.AddAchiveValue(T.Distance, 0, 1200);
            AchievementsMain.AddAchiveValue(T.Distance, 0, 700);
            Assert.Equal((1200, 2, false), (d.Value, d.NotReceived, d.Received));
            Assert.Equal(1, Goal(T.CityAchive, 3).Value);
            Assert.Equal(0, Goal(T.CityAchive, 4).Value);

            // Loading again from the save keeps both the value and the count of waiting steps.
            AchievementsMain.CurrentPrefs = null;
            AchievementsMain.LoadAchivements();
            Assert.Equal((1200, 2), (Goal(T.Distance).Value, Goal(T.Distance).NotReceived));
        }

        [Fact]
        public void KillGoalStepsThroughPowersOfTen()
        {
            Fresh();
            var k = Goal(T.Kills);
            // Kill steps fall at 10 and 100. A total of 9 reaches none, 10 reaches one, and 105
            // reaches two.
            AchievementsMain.AddAchiveValue(T.Kills, 0, 9);
            Assert.Equal(0, k.NotReceived);
            AchievementsMain.AddAchiveValue(T.Kills, 0, 1);
            Assert.Equal(1, k.NotReceived);
            AchievementsMain.AddAchiveValue(T.Kills, 0, 95);
            Assert.Equal((105, 2), (k.Value, k.NotReceived));
        }

        [Fact]
        public void MonsterKillGoalStepsThroughPowersOfItsAchivementModify()
        {
            Fresh();
            var goblin = Goal(T.MonsterKill, 3);
            // With an AchivementModify of 5, the steps fall at 5 and 25. Totals of 4, 5 and 25
            // therefore give 0, 1 and 2 waiting steps, and the goal for monster 1 stays untouched.
            Assert.Equal(5, SettingsGlobal.Instance.EnemyDictionary[3].AchivementModify);
            AchievementsMain.AddAchiveValue(T.MonsterKill, 3, 4);
            Assert.Equal(0, goblin.NotReceived);
            AchievementsMain.AddAchiveValue(T.MonsterKill, 3, 1);
            Assert.Equal(1, goblin.NotReceived);
            AchievementsMain.AddAchiveValue(T.MonsterKill, 3, 20);
            Assert.Equal((25, 2), (goblin.Value, goblin.NotReceived));
            Assert.Equal(0, Goal(T.MonsterKill, 1).Value);
        }

        [Fact]
        public void AClaimPaysRValueInRTypeForEachWaitingStepOnce()
        {
            Fresh(2);
            var p = CharactersStorage.Instance.PlayerCharParams.CharParametes;
            int mana = p.Mana, bricks = p.Bricks;
            // Emerald rewards are paid into Mana. Two waiting steps times 2 gives 4, and one step
            // times 5 gives 5 bricks. The second brick claim finds nothing waiting and pays
            // nothing.
            var emeralds = new AchievementsPrefs.AchivementClass { rType = AchievementsPrefs.RewardType.Emeralds, rValue = 2, NotReceived = 2, Received = false };
            var brick = new AchievementsPrefs.AchivementClass { rType = AchievementsPrefs.RewardType.Bricks, rValue = 5, NotReceived = 1, Received = false };

            AchievementsMain.ReceiveReward(emeralds);
            AchievementsMain.ReceiveReward(brick);
            AchievementsMain.ReceiveReward(brick);
            Assert.Equal((mana + 4, bricks + 5), (p.Mana, p.Bricks));
            Assert.True(emeralds.Received && brick.NotReceived == 0);
        }

        [Fact]
        public void AReachedTimedGoalWaitsUnpaidAndAnEndedOneStopsCounting()
        {
            Fresh();
            var t = Timed(T.Kills);
            // A timed goal stops at its TmpG, and extra kills are dropped. It keeps one step
            // waiting, unpaid.
            AchievementsMain.AddAchiveValue(T.Kills, 0, t.TmpG + 5);
            AchievementsMain.AddAchiveValue(T.Kills, 0, 3);
            Assert.Equal((t.TmpG, 1, false), (t.Value, t.NotReceived, t.Received));

            var arena = Timed(T.ArenaWins);
            // Once a timed goal has ended it ignores new wins, while the lasting ArenaWins goal
            // still counts all 5.
            arena.End = At(-1);
            AchievementsMain.AddAchiveValue(T.ArenaWins, 0, 5);
            Assert.Equal((0, 5), (arena.Value, Goal(T.ArenaWins).Value));
        }

        [Fact]
        public void TimedGoalsLastAFourHourCycleThenNewOnesComeKeepingUnclaimed()
        {
            Fresh();
            var first = Goals.Where(a => a.Tmp).ToList();
            // The first cycle makes four timed goals in this order. Each ends four hours after the
            // start stored under TmpAchivesCycle, and the monster goal targets ID 1 or 2.
            Assert.Equal(new[] { T.Kills, T.MonsterKill, T.DistanceAll, T.ArenaWins }, first.Select(a => a.Type));
            DateTime start = DateTime.ParseExact(PlayerPrefsLoader.GetString("TmpAchivesCycle"), Fmt, CultureInfo.InvariantCulture);
            Assert.All(first, a => Assert.Equal(start.AddHours(4).ToString(Fmt, CultureInfo.InvariantCulture), a.End));
            Assert.Contains(Timed(T.MonsterKill).ID, new[] { 1, 2 });

            // A call inside a running cycle keeps the same goals.
            AchievementsMain.GenerateTempAchivements();
            Assert.Equal(first, Goals.Where(a => a.Tmp));

            // first[0] is left with an unclaimed step, and the cycle start moves back four hours
            // so the cycle has ended. Regeneration then keeps that goal, drops the others and adds
            // four new ones, five in all.
            first[0].Received = false;
            first[0].NotReceived = 1;
            PlayerPrefsLoader.SetString("TmpAchivesCycle", start.AddHours(-4).ToString(Fmt, CultureInfo.InvariantCulture));
            AchievementsMain.GenerateTempAchivements();
            var now = Goals.Where(a => a.Tmp).ToList();
            Assert.Equal(5, now.Count);
            Assert.Contains(first[0], now);
            Assert.DoesNotContain(first[1], now);
        }

        [Fact]
        public void ProgressGoesToPlayGamesOnlyWhenSignedInWithAchievementsOn()
        {
            Fresh();
            // These calls sign a player in through the stubbed Play Games platform, whose reports
            // are collected in Reported.
            PlayGamesPlatform.SignedInId = "p1";
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate(ok => { });
            try
            {
                // With achievements off, nothing is sent. With them on, a distance of 1100 sends
                // progress 100 for the 10 km achievement and the distance itself to the
                // leaderboard.
                SettingsGlobal.Instance.isAchievements = false;
                AchievementsMain.AddAchiveValue(T.Distance, 0, 600);
                Assert.Empty(PlayGamesPlatform.Reported);

                SettingsGlobal.Instance.isAchievements = true;
                AchievementsMain.AddAchiveValue(T.Distance, 0, 1100);
                Assert.Contains(new KeyValuePair<string, double>(GPGSIds.achievement_10_km, 100), PlayGamesPlatform.Reported);
                Assert.Contains(new KeyValuePair<string, double>(GPGSIds.leaderboard_largest_distance, 1100), PlayGamesPlatform.Reported);
            }
            finally
            {
                // The sign-in and the setting are restored even when an assertion fails, so later
                // tests start signed out.
                PlayGamesPlatform.SignedInId = null;
                SettingsGlobal.Instance.isAchievements = true;
            }
        }
    }
}
