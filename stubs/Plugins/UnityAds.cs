// Stand-in for the Unity Ads plug-in: Show plays the placement to the end and reports Finished,
// or Failed when not initialized or when a test sets Advertisement.FailShows.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool FailShows;
        /// <summary>Placements shown to the end.</summary>
        public static int Shows;
        public static string GameId;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            GameId = gameId;
            isInitialized = true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            bool ok = isInitialized && !FailShows;
            if (ok)
                Shows++;
            showOptions?.resultCallback?.Invoke(ok ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
