/*
 * Keeps three lifetime scores in a static name-to-score map and posts them through
 * LeaderboardsManager to both listed adapters, but only after something has changed. setup
 * subscribes to franchise purchases, house taps and completed prestiges, and each of these
 * listeners only sets a dirty flag. post_scores later refreshes the map from Statistics, posts it
 * and clears the flag. setup also initializes LeaderboardsManager and then calls post_scores,
 * which does nothing unless a listener has already marked the scores dirty.
 */
using System.Collections.Generic;

public static class LeaderboardManager
{
    private const string LEADERBOARD_LIFETIME_FRANCHISES_BOUGHT = "Lifetime Businesses Bought";
    private const string LEADERBOARD_LIFETIME_PRESTIGES = "Lifetime Bizbot Activations";
    private const string LEADERBOARD_LIFETIME_HOUSE_TAPS = "Lifetime House Taps";

    private static readonly List<string> LEADERBOARD_ADAPTERS = new List<string>()
    {
        "GameCenterLeaderboardsAdapter",
        "GooglePlayGamesLeaderboardsAdapter"
    };

    /// <summary>
    /// Set by any tracked event and cleared after a post. While it is false, post_scores skips both
    /// the Statistics reads and the post.
    /// </summary>
    private static bool s_is_dirty = false;

    private static Dictionary<string, int> s_leaderboards = new Dictionary<string, int>()
    {
        { LEADERBOARD_LIFETIME_FRANCHISES_BOUGHT, 0 },
        { LEADERBOARD_LIFETIME_PRESTIGES, 0 },
        { LEADERBOARD_LIFETIME_HOUSE_TAPS, 0 }
    };

    public static void post_scores()
    {
        if (!s_is_dirty)
        {
            return;
        }

        // When IsTimeCheater is true, the map keeps its previous values but is still posted and
        // the flag still cleared. Those are the last values read, or zeros if none were ever read.
        if (!Main.IsTimeCheater)
        {
            s_leaderboards[LEADERBOARD_LIFETIME_FRANCHISES_BOUGHT] = Statistics.get_num_purchases(BuildingType.Franchise);
            s_leaderboards[LEADERBOARD_LIFETIME_PRESTIGES] = Statistics.get_num_prestiges();
            s_leaderboards[LEADERBOARD_LIFETIME_HOUSE_TAPS] = Statistics.get_num_taps_house();
        }

        LeaderboardsManager.post_score(s_leaderboards, LEADERBOARD_ADAPTERS);
        s_is_dirty = false;
    }

    public static void setup()
    {
        add_listeners();
        LeaderboardsManager.initialize();
        post_scores();
    }

    private static void add_listeners()
    {
        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
        BuildingHouse.on_house_tap_event += on_house_tap_listener;
        PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
    }

    private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Purchases of other building types change no tracked score, so the flag stays as it was.
        if (building.BuildingType != BuildingType.Franchise)
        {
            return;
        }

        s_is_dirty = true;
    }

    private static void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
    {
        s_is_dirty = true;
    }

    private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
    {
        s_is_dirty = true;
    }
}
