/*
 * Shared game definitions: fade modes, the achievement and leaderboard ID constants, and which
 * axes a random movement may use.
 */
using UnityEngine;

public enum FadeInOutStatus { In, Out, InOut, In_OutAfterCollision, InAfterCollision, OutAfterCollision, InOutAfterCollision }

/// <summary>
/// Each constant maps a readable achievement or leaderboard name to its ID string, and referencing
/// the constant rather than a string literal keeps every ID defined in one place.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// The constants are in no order by distance or league, so look them up by name.
    /// </summary>
    public const string achievement_400_km = "ACHIEVEMENT_400_KM_ID";
    public const string achievement_10_km = "ACHIEVEMENT_10_KM_ID";
    public const string achievement_800_km = "ACHIEVEMENT_800_KM_ID";
    public const string achievement_league_i = "ACHIEVEMENT_LEAGUE_I_ID";
    public const string achievement_1000_km = "ACHIEVEMENT_1000_KM_ID";
    public const string achievement_league_v = "ACHIEVEMENT_LEAGUE_V_ID";
    public const string achievement_mageward = "ACHIEVEMENT_MAGEWARD_ID";
    public const string achievement_300_km = "ACHIEVEMENT_300_KM_ID";
    /// <summary>
    /// Leaderboard IDs are mixed in with the achievement IDs, and the leaderboard_ prefix tells
    /// them apart.
    /// </summary>
    public const string leaderboard_largest_distance = "LEADERBOARD_LARGEST_DISTANCE_ID";
    public const string achievement_100_km = "ACHIEVEMENT_100_KM_ID";
    public const string achievement_5_km = "ACHIEVEMENT_5_KM_ID";
    public const string achievement_league_vi = "ACHIEVEMENT_LEAGUE_VI_ID";
    public const string achievement_league_iii = "ACHIEVEMENT_LEAGUE_III_ID";
    public const string leaderboard_distance_traveled = "LEADERBOARD_DISTANCE_TRAVELED_ID";
    public const string achievement_summerhand = "ACHIEVEMENT_SUMMERHAND_ID";
    public const string leaderboard_monster_killer = "LEADERBOARD_MONSTER_KILLER_ID";
    public const string achievement_league_ii = "ACHIEVEMENT_LEAGUE_II_ID";
    public const string achievement_20_km = "ACHIEVEMENT_20_KM_ID";
    public const string achievement_50_km = "ACHIEVEMENT_50_KM_ID";
    public const string achievement_150_km = "ACHIEVEMENT_150_KM_ID";
    public const string achievement_500_km = "ACHIEVEMENT_500_KM_ID";
    public const string leaderboard_arena_wins = "LEADERBOARD_ARENA_WINS_ID";
    public const string achievement_league_iv = "ACHIEVEMENT_LEAGUE_IV_ID";
    public const string achievement_250_km = "ACHIEVEMENT_250_KM_ID";
    public const string achievement_oxhorn = "ACHIEVEMENT_OXHORN_ID";
    public const string achievement_sleetspire = "ACHIEVEMENT_SLEETSPIRE_ID";
    public const string leaderboard_tower_height = "LEADERBOARD_TOWER_HEIGHT_ID";
    public const string achievement_200_km = "ACHIEVEMENT_200_KM_ID";
    public const string achievement_league_vii = "ACHIEVEMENT_LEAGUE_VII_ID";
}
/// <summary>
/// None selects no axis, and the other members name the two or three axes a random move may use.
/// </summary>
public enum RandomMoveCoordinates { None, XY, XZ, YZ, XYZ }
