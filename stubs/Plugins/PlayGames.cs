// Stand-in for the Google Play Games plug-in (sign-in, achievements, leaderboards): no service here;
// the host or a test signs a player in by setting PlayGamesPlatform.SignedInId.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>Id of the player signed in on this device; null = signed out.</summary>
        public static string SignedInId;
        /// <summary>What was sent to the service: (achievement or leaderboard id, progress or score).</summary>
        public static readonly List<KeyValuePair<string, double>> Reported = new List<KeyValuePair<string, double>>();
        /// <summary>How many times the achievements / leaderboards screens were opened.</summary>
        public static int AchievementsUIShown, LeaderboardUIShown;

        static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            Report(id, progress, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Report(board, score, callback);
        }

        void Report(string id, double value, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
                Reported.Add(new KeyValuePair<string, double>(id, value));
            callback?.Invoke(ok);
        }

        public void ShowAchievementsUI()
        {
            if (user.authenticated)
                AchievementsUIShown++;
        }

        public void ShowLeaderboardUI()
        {
            if (user.authenticated)
                LeaderboardUIShown++;
        }

        class LocalUser : ILocalUser
        {
            string signedIn;

            public bool authenticated { get { return signedIn != null && signedIn == SignedInId; } }
            // The plug-in answers "0" while nobody is signed in.
            public string id { get { return authenticated ? signedIn : "0"; } }
            public string userName { get { return authenticated ? "Player " + signedIn : string.Empty; } }

            public void Authenticate(Action<bool> callback)
            {
                signedIn = SignedInId;
                callback?.Invoke(signedIn != null);
            }
        }
    }

    public interface TokenClient { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration { }
    public enum CommonStatusCodes { Success = 0 }
    public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public abstract class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats { }
    public class Stats_LoadPlayerStatsResultObject { }
}
