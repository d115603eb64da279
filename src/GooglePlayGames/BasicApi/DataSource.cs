/*
 * Enums and a delegate shared by the games API: popup gravity, where data is read from,
 * leaderboard filters, and an invitation callback with an auto-accept flag.
 */
namespace GooglePlayGames.BasicApi
{
    public enum Gravity
    {
        TOP = 48, BOTTOM = 80, LEFT = 3, RIGHT = 5, CENTER_HORIZONTAL = 1
    }

    public enum DataSource
    {
        ReadCacheOrNetwork, ReadNetworkOnly
    }

    public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

    public enum LeaderboardCollection
    {
        Public = 1, Social = 2
    }

    public enum LeaderboardStart
    {
        TopScores = 1, PlayerCentered = 2
    }

}
