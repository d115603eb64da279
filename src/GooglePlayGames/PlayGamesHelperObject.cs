/*
 * Declares the internal contract for the platform-specific client: it builds a platform
 * configuration from client settings, creates a token client, fetches player stats through a
 * callback and places popups, and it adds a progress-reporting delegate.
 */
using System;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);

        void SetGravityForPopups(IntPtr apiClient, GooglePlayGames.BasicApi.Gravity gravity);
    }

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

}
