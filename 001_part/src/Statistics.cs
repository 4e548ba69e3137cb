/*
 * Records what the player does as counters and high-water marks in SaveSystem, and answers queries
 * about them. setup() subscribes the listeners to gameplay events, and resource code calls
 * update_player_resource and the patch methods directly. Together these turn each event into an
 * increment or a new maximum under a saved key. Each key is "Statistics::" plus a counter name,
 * and keyed counters also append an enum name, so a writer and a reader meet only when they build
 * the same string. The getters and get_statistic read the values back, summing per-lineage
 * counters for totals and choosing between the per-lineage and global form of a statistic.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Lifetime counters of what the player did, kept in SaveSystem under "Statistics::" keys and
/// updated from the game's events. "This level" counters restart whenever the player level
/// changes. setup() must run before the events it listens to fire.
/// </summary>
public static class Statistics
{
    /// <summary>
    /// Stands in as the key for every Invalid enum member in the key dictionaries. get_double
    /// returns 0 for it without asking SaveSystem.
    /// </summary>
    public const string NULL = "NULL";

    /// <summary>
    /// Raised at most once per kingdom for the lifetime of the save, because a saved flag blocks
    /// any repeat.
    /// </summary>
    public static event Action<KingdomType> on_kingdom_selected_first_time_event;

    /// <summary>
    /// A const, so build_save_keys can use it while the static dictionary fields below are still
    /// being initialised.
    /// </summary>
    private const string SAVE_KEY_PREFIX = "Statistics::";

    /// <summary>
    /// One key per resource; Invalid holds NULL.
    /// </summary>
    public static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_PLAYER_RESOURCE_ACQUIRED = build_save_keys<PlayerResourceType>("Acquired");
    /// <summary>
    /// Public so other code can read one lineage's tap count by key. Its strings match
    /// get_key("NumTapsHouse", lineage): for Earth both give "Statistics::NumTapsHouseEarth".
    /// </summary>
    public static readonly Dictionary<LineageType, string> SAVE_KEY_NUM_TAPS_HOUSE = build_save_keys<LineageType>("NumTapsHouse");

    /// <summary>
    /// The two "ThisLevel" dictionaries are set back to 0 for every resource in
    /// on_player_level_changed_listener.
    /// </summary>
    private static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_PLAYER_RESOURCE_ACQUIRED_THIS_LEVEL = build_save_keys<PlayerResourceType>("AcquiredThisLevel");
    private static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_PLAYER_RESOURCE_SPENT = build_save_keys<PlayerResourceType>("Spent");
    private static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_PLAYER_RESOURCE_SPENT_THIS_LEVEL = build_save_keys<PlayerResourceType>("SpentThisLevel");
    /// <summary>
    /// High-water mark per resource. update_player_resource raises it, and nothing here lowers it.
    /// </summary>
    private static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_PLAYER_RESOURCE_MAX = build_save_keys<PlayerResourceType>("Max");

    /// <summary>
    /// Fixed keys with no enum suffix. Each holds one counter for the whole save.
    /// </summary>
    private const string SAVE_KEY_NUM_ACQUIRED_CRATE_KEY_FACEBOOK = SAVE_KEY_PREFIX + "NumAcquiredCrateKeyFacebook";
    private const string SAVE_KEY_NUM_ACQUIRED_OFFER_WALL_THIS_LEVEL = SAVE_KEY_PREFIX + "NumAcquiredOfferWallThisLevel";
    private const string SAVE_KEY_NUM_CURRENCY_PREMIUM_GACHA = SAVE_KEY_PREFIX + "NumCurrencyPremiumGacha";
    private const string SAVE_KEY_NUM_CURRENCY_PREMIUM_REFUND = SAVE_KEY_PREFIX + "NumCurrencyPremiumRefund";
    private const string SAVE_KEY_NUM_FRANCHISE_UPGRADES_THIS_LEVEL = SAVE_KEY_PREFIX + "NumFranchiseUpgradesThisLevel";
    private const string SAVE_KEY_NUM_OFFER_WALLS_COMPLETED = SAVE_KEY_PREFIX + "NumOfferWallsCompleted";
    private const string SAVE_KEY_NUM_PROFIT_BOOST = SAVE_KEY_PREFIX + "NumProfitBoost";
    private const string SAVE_KEY_NUM_PROFIT_BOOST_BONUS = SAVE_KEY_PREFIX + "NumProfitBoostBonus";
    private const string SAVE_KEY_NUM_QUESTS_COMPLETE = SAVE_KEY_PREFIX + "NumQuestsComplete";
    private const string SAVE_KEY_NUM_QUESTS_COMPLETE_RARE = SAVE_KEY_PREFIX + "NumQuestsCompleteRare";
    private const string SAVE_KEY_NUM_REWARD_CRATES = SAVE_KEY_PREFIX + "NumRewardCrates";
    private const string SAVE_KEY_NUM_REWARD_CRATES_DAILY_GIFT = SAVE_KEY_PREFIX + "NumRewardCratesDailyGift";
    private const string SAVE_KEY_NUM_REWARD_CRATES_GOLD = SAVE_KEY_PREFIX + "NumRewardCratesGold";
    private const string SAVE_KEY_NUM_REWARD_QUEST = SAVE_KEY_PREFIX + "NumRewardQuest";
    private const string SAVE_KEY_NUM_REWARD_QUEST_CRATE = SAVE_KEY_PREFIX + "NumRewardQuestCrate";
    private const string SAVE_KEY_NUM_SENT_REQUESTS_CRATE_KEY = SAVE_KEY_PREFIX + "NumSentRequestsCrateKey";
    private const string SAVE_KEY_NUM_TOURNAMENT_REWARDS = SAVE_KEY_PREFIX + "NumTournamentRewards";
    private const string SAVE_KEY_NUM_VIDEOS_COMPLETED = SAVE_KEY_PREFIX + "NumVideosCompleted";
    private const string SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_LEVEL = SAVE_KEY_PREFIX + "NumVideosCompletedThisLevel";
    private const string SAVE_KEY_OFFER_WALL_CURRENCY_PREMIUM = SAVE_KEY_PREFIX + "OfferWallCurrencyPremium";
    /// <summary>
    /// Written on each player level change and read by SecondsThisLevel.
    /// </summary>
    private const string SAVE_KEY_TIME_LEVEL_START = SAVE_KEY_PREFIX + "TimeLevelStart";
    /// <summary>
    /// Written on every building upgrade and read by SecondsSinceUpgrade.
    /// </summary>
    private const string SAVE_KEY_TIME_UPGRADE = SAVE_KEY_PREFIX + "TimeUpgrade";

    // Name parts of the keyed counters, completed by an enum name, e.g. "Statistics::NumPrestigesEarth".
    private const string NUM_ADVISORS_BUILDING = "NumAdvisorsBuilding";
    /// <summary>
    /// These names become keys only after get_key appends a suffix. A few also take a second enum
    /// before it: NUM_UPGRADES + BuildingType.House + Earth gives
    /// "Statistics::NumUpgradesHouseEarth".
    /// </summary>
    private const string NUM_ADVISORS_SWAPPED = "NumAdvisorsSwapped";
    private const string NUM_ADVISORS_UNLOCKED = "NumAdvisorsUnlocked";
    private const string NUM_GACHA_SPINS = "NumGachaSpins";
    private const string NUM_GILDED_FRANCHISE = "NumGildedFranchise";
    private const string NUM_GILDED_TIER = "NumGildedTier";
    private const string NUM_LUCKY_EVENTS = "NumLuckyEvents";
    private const string NUM_PRESTIGES = "NumPrestiges";
    private const string NUM_PURCHASES_FRANCHISE = "NumPurchasesFranchise";
    private const string NUM_PURCHASES_HOUSE = "NumPurchasesHouse";
    private const string NUM_TAPS_CRATE_KEY = "NumTapsCrateKey";
    private const string NUM_TAPS_CRITICAL = "NumTapsCritical";
    private const string NUM_TAPS_CURRENCY_GOLD_EMPIRE = "NumTapsCurrencyGoldEmpire";
    private const string NUM_TAPS_CURRENCY_SOFT = "NumTapsCurrencySoft";
    private const string NUM_UPGRADES = "NumUpgrades";
    private const string KINGDOM_SELECTED = "KingdomSelected";
    private const string MAX_FRANCHISE_TIER = "MaxFranchiseTier";
    private const string MAX_INCOME_PER_SECOND = "MaxIncomePerSecond";
    private const string MAX_INCOME_PER_SECOND_KINGDOM = "MaxIncomePerSecondKingdom";
    private const string MAX_LEVEL_FRANCHISE = "MaxLevelFranchise";
    private const string MAX_LEVEL_FRANCHISE_TYPE = "MaxLevelFranchiseType";

    /// <summary>
    /// The value is stored by add_double, so it is read as a double and truncated: a stored 3.0
    /// returns 3.
    /// </summary>
    public static int NumAcquiredCrateKeyFacebook { get { return (int)SaveSystem.get_double(SAVE_KEY_NUM_ACQUIRED_CRATE_KEY_FACEBOOK); } }
    /// <summary>
    /// Stored by add_double from premium currency deltas, so it is kept as a double and can hold
    /// fractional sums.
    /// </summary>
    public static double NumAcquiredOfferWallThisLevel { get { return SaveSystem.get_double(SAVE_KEY_NUM_ACQUIRED_OFFER_WALL_THIS_LEVEL); } }
    public static double NumCurrencyPremiumGacha { get { return SaveSystem.get_double(SAVE_KEY_NUM_CURRENCY_PREMIUM_GACHA); } }
    public static double NumCurrencyPremiumRefund { get { return SaveSystem.get_double(SAVE_KEY_NUM_CURRENCY_PREMIUM_REFUND); } }
    /// <summary>
    /// Grows by the number of levels in each franchise upgrade, not by one per upgrade event.
    /// </summary>
    public static int NumFranchiseUpgradesThisLevel { get { return SaveSystem.get_int(SAVE_KEY_NUM_FRANCHISE_UPGRADES_THIS_LEVEL); } }
    public static int NumOfferWallsCompleted { get { return SaveSystem.get_int(SAVE_KEY_NUM_OFFER_WALLS_COMPLETED); } }
    public static int NumQuestsComplete { get { return SaveSystem.get_int(SAVE_KEY_NUM_QUESTS_COMPLETE); } }
    public static int NumRewardCrates { get { return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_CRATES); } }
    public static int NumRewardCratesDailyGift { get { return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_CRATES_DAILY_GIFT); } }
    public static int NumRewardQuest { get { return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_QUEST); } }
    public static int NumRewardQuestCrate { get { return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_QUEST_CRATE); } }
    public static int NumSentRequestsCrateKey { get { return SaveSystem.get_int(SAVE_KEY_NUM_SENT_REQUESTS_CRATE_KEY); } }
    public static int NumTournamentRewards { get { return SaveSystem.get_int(SAVE_KEY_NUM_TOURNAMENT_REWARDS); } }
    public static int NumVideosCompleted { get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS_COMPLETED); } }
    public static int NumVideosCompletedThisLevel { get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_LEVEL); } }
    public static double OfferWallCurrencyPremium { get { return SaveSystem.get_double(SAVE_KEY_OFFER_WALL_CURRENCY_PREMIUM); } }
    // Both count from install until the first level change or upgrade.
    public static double SecondsSinceUpgrade { get { return Main.CurrentTime - SaveSystem.get_double(SAVE_KEY_TIME_UPGRADE, Main.InstallTime); } }
    /// <summary>
    /// The difference is in whatever unit Main.CurrentTime uses, and the default is only used while
    /// no level start has been saved.
    /// </summary>
    public static double SecondsThisLevel { get { return Main.CurrentTime - SaveSystem.get_double(SAVE_KEY_TIME_LEVEL_START, Main.InstallTime); } }

    public static void setup()
    {
        // Removing a handler that is not subscribed does nothing in C#, so setup() can run more
        // than once without adding a second subscription. This only holds while this list matches
        // remove_listeners entry for entry.
        remove_listeners();

        // Every handler below writes straight to SaveSystem, so an event raised before this line
        // is simply not counted.
        AdSystem.OnRewardGrantedEvent += on_reward_granted_listener;
        AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
        AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        BuildingFranchise.on_franchise_gilded_level_event += on_franchise_gilded_level_listener;
        BuildingFranchise.on_franchise_gilded_tier_event += on_franchise_gilded_tier_listener;
        BuildingFranchise.on_franchise_income_changed_event += on_franchise_income_changed_listener;
        BuildingHouse.on_house_tap_event += on_house_tap_listener;
        GCFacebookManager.on_app_request_completed_event += on_app_request_completed_listener;
        LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
        PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
        PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
        ProductBase.on_product_purchased_event += on_product_purchased_listener;
        ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
        QuestDefinition.on_quest_progress_complete_event += on_quest_progress_complete_listener;
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
        ScreenMap.on_kingdom_selected_event += on_kingdom_selected_listener;
        TournamentReward.on_tournament_reward_claim_event += on_tournament_reward_claim_listener;
    }

    private static void remove_listeners()
    {
        AdSystem.OnRewardGrantedEvent -= on_reward_granted_listener;
        AdvisorBase.on_advisor_count_changed_event -= on_advisor_count_changed_listener;
        AdvisorManager.on_advisor_activated_event -= on_advisor_activated_listener;
        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
        BuildingFranchise.on_franchise_gilded_level_event -= on_franchise_gilded_level_listener;
        BuildingFranchise.on_franchise_gilded_tier_event -= on_franchise_gilded_tier_listener;
        BuildingFranchise.on_franchise_income_changed_event -= on_franchise_income_changed_listener;
        BuildingHouse.on_house_tap_event -= on_house_tap_listener;
        GCFacebookManager.on_app_request_completed_event -= on_app_request_completed_listener;
        LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
        PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
        PlayerManager.on_player_prestige_complete_event -= on_player_prestige_complete_listener;
        ProductBase.on_product_purchased_event -= on_product_purchased_listener;
        ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
        QuestDefinition.on_quest_progress_complete_event -= on_quest_progress_complete_listener;
        RewardBase.on_reward_claim_event -= on_reward_claim_listener;
        ScreenMap.on_kingdom_selected_event -= on_kingdom_selected_listener;
        TournamentReward.on_tournament_reward_claim_event -= on_tournament_reward_claim_listener;
    }

    // Resources

    /// <summary>
    /// Called by PlayerResource on every change: gains count as acquired, losses as spent, and the
    /// highest amount held is kept.
    /// </summary>
    public static void update_player_resource(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        // update_player_resource is called for every change, so it first drops changes that have
        // no counter to land in.
        PlayerResourceType type = player_resource.PlayerResourceType;
        // Invalid maps to the NULL key, and writing to it would create a counter under the literal
        // key "NULL". A zero delta is neither a gain nor a loss.
        if (type == PlayerResourceType.Invalid || delta == 0)
        {
            return;
        }

        if (delta > 0)
        {
            // Gains go to both the lifetime and the this-level total. For example, +50 premium
            // from an offer wall source adds 50 to four counters: acquired, acquired this level,
            // offer wall premium, and offer wall this level.
            add_double(SAVE_KEY_PLAYER_RESOURCE_ACQUIRED[type], delta);
            add_double(SAVE_KEY_PLAYER_RESOURCE_ACQUIRED_THIS_LEVEL[type], delta);

            // The source checks are separate ifs, not else-ifs, so each one only needs its own
            // type and source to match.
            if (type == PlayerResourceType.CrateKey && source == PlayerResourceSource.Facebook)
            {
                add_double(SAVE_KEY_NUM_ACQUIRED_CRATE_KEY_FACEBOOK, delta);
            }
            if (type == PlayerResourceType.CurrencyPremium && source == PlayerResourceSource.PushNotificationRefund)
            {
                add_double(SAVE_KEY_NUM_CURRENCY_PREMIUM_REFUND, delta);
            }
            if (type == PlayerResourceType.CurrencyPremium && (source == PlayerResourceSource.Tapjoy || source == PlayerResourceSource.IronSource))
            {
                add_double(SAVE_KEY_OFFER_WALL_CURRENCY_PREMIUM, delta);
                add_double(SAVE_KEY_NUM_ACQUIRED_OFFER_WALL_THIS_LEVEL, delta);
            }
        }
        else
        {
            // The delta is negated so spent totals stay positive: a delta of -30 adds 30 to both
            // spent counters.
            add_double(SAVE_KEY_PLAYER_RESOURCE_SPENT[type], -delta);
            add_double(SAVE_KEY_PLAYER_RESOURCE_SPENT_THIS_LEVEL[type], -delta);
        }

        // Runs for losses as well as gains. It compares the resource's current Amount with the
        // saved maximum, and it also fills in the maximum the first time a resource is seen, when
        // the saved value reads as 0.
        if (player_resource.Amount > get_max_amount(type))
        {
            SaveSystem.set_double(SAVE_KEY_PLAYER_RESOURCE_MAX[type], player_resource.Amount);
        }
    }

    /// <summary>
    /// Sets the acquired total after PlayerResourceManager corrected a balance.
    /// </summary>
    public static void patch_player_resource(PlayerResourceType player_resource_type, double amount_acquired)
    {
        // Overwrites the lifetime acquired total instead of adding to it. The this-level total and
        // the maximum are left as they are.
        SaveSystem.set_double(SAVE_KEY_PLAYER_RESOURCE_ACQUIRED[player_resource_type], amount_acquired);
    }

    public static double get_num_acquired(PlayerResourceType player_resource_type)
    {
        // Goes through get_double, so an Invalid type returns 0 instead of reading a save key.
        return get_double(SAVE_KEY_PLAYER_RESOURCE_ACQUIRED, player_resource_type);
    }

    public static double get_num_acquired_this_level(PlayerResourceType player_resource_type)
    {
        return get_double(SAVE_KEY_PLAYER_RESOURCE_ACQUIRED_THIS_LEVEL, player_resource_type);
    }

    public static double get_num_spent(PlayerResourceType player_resource_type)
    {
        return get_double(SAVE_KEY_PLAYER_RESOURCE_SPENT, player_resource_type);
    }

    public static double get_num_spent_this_level(PlayerResourceType player_resource_type)
    {
        return get_double(SAVE_KEY_PLAYER_RESOURCE_SPENT_THIS_LEVEL, player_resource_type);
    }

    /// <summary>
    /// Also used by update_player_resource as the value to beat when it records a new maximum.
    /// </summary>
    public static double get_max_amount(PlayerResourceType player_resource_type)
    {
        return get_double(SAVE_KEY_PLAYER_RESOURCE_MAX, player_resource_type);
    }

    // Buildings

    public static int get_num_purchases(BuildingBase building)
    {
        // Franchises are counted by FranchiseType and every other building by its KingdomType.
        // This matches how add_purchase writes the counts.
        BuildingFranchise franchise = building as BuildingFranchise;
        return (franchise != null) ? get_num_purchases(franchise.FranchiseType) : get_num_house_purchases(building.KingdomType);
    }

    public static int get_num_purchases(FranchiseType franchise_type)
    {
        return get_int(NUM_PURCHASES_FRANCHISE, franchise_type);
    }

    public static int get_num_house_purchases(KingdomType kingdom_type)
    {
        return get_int(NUM_PURCHASES_HOUSE, kingdom_type);
    }

    public static int get_num_purchases(BuildingType building_type)
    {
        int count = 0;
        // Starts at 1, so the first entry of EnumList.LINEAGE_TYPE is never added to the total.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            count += get_num_purchases(EnumList.LINEAGE_TYPE[i], building_type);
        }
        return count;
    }

    /// <summary>
    /// Any building type other than Franchise or House gives 0.
    /// </summary>
    public static int get_num_purchases(LineageType lineage_type, BuildingType building_type)
    {
        int count = 0;
        if (building_type == BuildingType.Franchise)
        {
            // Walks every FranchiseType value and keeps those KingdomManager maps to this lineage.
            // The total is therefore the sum of each matching franchise's own counter.
            foreach (FranchiseType franchise_type in Enum.GetValues(typeof(FranchiseType)))
            {
                if (franchise_type != FranchiseType.Invalid && KingdomManager.get_lineage_type(franchise_type) == lineage_type)
                {
                    count += get_num_purchases(franchise_type);
                }
            }
        }
        else if (building_type == BuildingType.House)
        {
            // Houses are grouped the same way, through each kingdom's lineage.
            foreach (KingdomType kingdom_type in Enum.GetValues(typeof(KingdomType)))
            {
                if (kingdom_type != KingdomType.Invalid && KingdomManager.get_lineage_type(kingdom_type) == lineage_type)
                {
                    count += get_num_house_purchases(kingdom_type);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// A building owned in a save that has no purchase recorded, e.g. one released after the
    /// player rebuilt, counts as purchased once.
    /// </summary>
    public static void patch_num_purchases(BuildingBase building)
    {
        // After the first patch the count is 1, so calling this again on the same building adds
        // nothing more.
        if (building.Level > 0 && get_num_purchases(building) == 0)
        {
            add_purchase(building);
        }
    }

    /// <summary>
    /// Reads "NumUpgrades" plus the building type, per lineage. These are the same keys
    /// on_building_upgraded_listener increments by each upgrade's level count.
    /// </summary>
    public static int get_num_upgrades(BuildingType building_type)
    {
        int count = 0;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            count += get_int(NUM_UPGRADES + building_type, EnumList.LINEAGE_TYPE[i]);
        }
        return count;
    }

    public static int get_max_franchise_tier(LineageType lineage_type)
    {
        return get_int(MAX_FRANCHISE_TIER, lineage_type);
    }

    public static int get_max_level_franchise(LineageType lineage_type)
    {
        return get_int(MAX_LEVEL_FRANCHISE, lineage_type);
    }

    public static FranchiseType get_max_level_franchise_type(LineageType lineage_type)
    {
        // Returns Invalid until some franchise in the lineage has set a new level record.
        return SaveSystem.get_enum(get_key(MAX_LEVEL_FRANCHISE_TYPE, lineage_type), FranchiseType.Invalid);
    }

    /// <summary>
    /// The kingdom that reached the lineage's highest income per second; the lineage's first
    /// kingdom until any income was recorded.
    /// </summary>
    public static KingdomType get_max_income_per_second_kingdom_type(LineageType lineage_type)
    {
        // Indexes KINGDOMS by lineage, so it needs a lineage KingdomManager has kingdoms for.
        return SaveSystem.get_enum(get_key(MAX_INCOME_PER_SECOND_KINGDOM, lineage_type), KingdomManager.KINGDOMS[lineage_type][0]);
    }

    // Taps

    public static int get_num_taps_house()
    {
        // Uses the dictionary overload of sum_lineages, which reads the same strings as
        // on_house_tap_listener writes.
        return sum_lineages(SAVE_KEY_NUM_TAPS_HOUSE);
    }

    public static int get_num_taps_house(LineageType lineage_type)
    {
        return SaveSystem.get_int(SAVE_KEY_NUM_TAPS_HOUSE[lineage_type]);
    }

    public static int get_num_crit_taps()
    {
        // Total critical taps over every lineage after the first list entry.
        return sum_lineages(NUM_TAPS_CRITICAL);
    }

    // Other counters

    public static int get_num_prestiges()
    {
        // Sums the per-lineage prestige counts, which are keyed by the lineage of the prestige
        // currency in on_player_prestige_complete_listener.
        return sum_lineages(NUM_PRESTIGES);
    }

    public static int get_num_prestiges(LineageType lineage_type)
    {
        return get_int(NUM_PRESTIGES, lineage_type);
    }

    public static int get_num_lucky_events_collected()
    {
        return sum_lineages(NUM_LUCKY_EVENTS);
    }

    public static int get_num_lucky_events_collected(LineageType lineage_type)
    {
        return get_int(NUM_LUCKY_EVENTS, lineage_type);
    }

    /// <summary>
    /// Advisors without a lineage are counted under Invalid and only in the total.
    /// </summary>
    public static int get_num_advisors_unlocked()
    {
        // The Invalid bucket is added on top of the lineage sum, because sum_lineages starts at
        // index 1 and would leave it out.
        return get_num_advisors_unlocked(LineageType.Invalid) + sum_lineages(NUM_ADVISORS_UNLOCKED);
    }

    public static int get_num_advisors_unlocked(LineageType lineage_type)
    {
        return get_int(NUM_ADVISORS_UNLOCKED, lineage_type);
    }

    public static int get_num_gacha_spins()
    {
        return sum_lineages(NUM_GACHA_SPINS);
    }

    public static int get_num_gacha_spins(LineageType lineage_type)
    {
        // Covers Bronze, Silver and Gold only. Spins of any other tier are stored but not included
        // in this sum.
        return get_num_gacha_spins(lineage_type, TierType.Bronze)
             + get_num_gacha_spins(lineage_type, TierType.Silver)
             + get_num_gacha_spins(lineage_type, TierType.Gold);
    }

    public static int get_num_gacha_spins(LineageType lineage_type, TierType tier_type)
    {
        // The key has the tier, then the lineage: Gold on Earth is
        // "Statistics::NumGachaSpinsGoldEarth".
        return get_int(NUM_GACHA_SPINS + tier_type, lineage_type);
    }

    public static int get_num_profit_boost()
    {
        // Counts every profit boost activation, whatever its lineage or source.
        return SaveSystem.get_int(SAVE_KEY_NUM_PROFIT_BOOST);
    }

    public static int get_num_profit_boost_bonus()
    {
        return SaveSystem.get_int(SAVE_KEY_NUM_PROFIT_BOOST_BONUS);
    }

    public static int get_num_quest_complete_rare()
    {
        return SaveSystem.get_int(SAVE_KEY_NUM_QUESTS_COMPLETE_RARE);
    }

    // StatisticType queries

    /// <summary>
    /// Statistics kept per lineage; the house purchase statistics name Earth's kingdoms.
    /// </summary>
    public static bool is_statistic_supported(LineageType lineage_type, StatisticType statistic_type)
    {
        // No per-lineage statistic exists for Invalid. get_statistic(lineage, type) then falls
        // back to the global value, or to 0.
        if (lineage_type == LineageType.Invalid)
        {
            return false;
        }
        // Relies on PurchasedHouseA through PurchasedHouseI being consecutive in StatisticType. A
        // lineage answers these only when it is Earth.
        if (statistic_type >= StatisticType.PurchasedHouseA && statistic_type <= StatisticType.PurchasedHouseI)
        {
            return lineage_type == LineageType.Earth;
        }

        // Every type listed here has a per-lineage case in get_statistic(lineage, type). Adding a
        // case here without one there makes that method return 0.
        switch (statistic_type)
        {
            case StatisticType.Taps:
            case StatisticType.TapCritical:
            case StatisticType.TapCurrencySoft:
            case StatisticType.TapCurrencyGoldEmpire:
            case StatisticType.TapCrateKey:
            case StatisticType.CollectedLuckyEvents:
            case StatisticType.UnlockedAdvisors:
            case StatisticType.SwappedAdvisors:
            case StatisticType.BuildingAdvisors:
            case StatisticType.PurchasedHouses:
            case StatisticType.PurchasedFranchises:
            case StatisticType.UpgradedHouses:
            case StatisticType.UpgradedFranchises:
            case StatisticType.CurrentHighestLevelFranchise:
            case StatisticType.UpgradedFood:
            case StatisticType.UpgradedShopping:
            case StatisticType.UpgradedEntertainment:
            case StatisticType.UpgradedIndustrial:
            case StatisticType.UpgradedPublic:
            case StatisticType.UpgradedCommerce:
            case StatisticType.AcquiredCurrencyPrestige:
            case StatisticType.AcquiredCurrencySoft:
            case StatisticType.AcquiredIncomeMultiplier:
            case StatisticType.SpentCurrencyPrestige:
            case StatisticType.SpentCurrencySoft:
            case StatisticType.SpentIncomeMultiplier:
            case StatisticType.CurrentCurrencyPrestige:
            case StatisticType.CurrentCurrencySoft:
            case StatisticType.CurrentIncomeMultiplier:
            case StatisticType.CurrentIncomeSoft:
            case StatisticType.MaxCurrencyPrestige:
            case StatisticType.MaxCurrencySoft:
            case StatisticType.MaxIncomeMultiplier:
            case StatisticType.MaxIncomeSoft:
            case StatisticType.GildedFranchise:
            case StatisticType.GildedTierGold:
            case StatisticType.GildedTierPlatinum:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Statistics with a value across all lineages; the lineage currencies have none.
    /// </summary>
    public static bool is_statistic_supported_globaly(StatisticType statistic_type)
    {
        // Invalid and the lineage currency, income and highest-level statistics have no meaningful
        // sum across lineages. Every other type, including ones not listed anywhere, counts as
        // global.
        switch (statistic_type)
        {
            case StatisticType.Invalid:
            case StatisticType.CurrentHighestLevelFranchise:
            case StatisticType.AcquiredCurrencyPrestige:
            case StatisticType.AcquiredCurrencySoft:
            case StatisticType.AcquiredIncomeMultiplier:
            case StatisticType.SpentCurrencyPrestige:
            case StatisticType.SpentCurrencySoft:
            case StatisticType.SpentIncomeMultiplier:
            case StatisticType.CurrentCurrencyPrestige:
            case StatisticType.CurrentCurrencySoft:
            case StatisticType.CurrentIncomeMultiplier:
            case StatisticType.CurrentIncomeSoft:
            case StatisticType.MaxCurrencyPrestige:
            case StatisticType.MaxCurrencySoft:
            case StatisticType.MaxIncomeMultiplier:
            case StatisticType.MaxIncomeSoft:
                return false;
        }
        return true;
    }

    /// <summary>
    /// The value across all lineages; 0 for a statistic with no global value.
    /// </summary>
    public static double get_statistic(StatisticType statistic_type)
    {
        // The offset from PurchasedHouseA becomes the numeric KingdomType: PurchasedHouseC is 2
        // past A, so it reads the kingdom whose value is 2.
        if (statistic_type >= StatisticType.PurchasedHouseA && statistic_type <= StatisticType.PurchasedHouseI)
        {
            return get_num_house_purchases((KingdomType)(statistic_type - StatisticType.PurchasedHouseA));
        }

        // These statistics are single global values. They are answered directly and never summed
        // per lineage.
        switch (statistic_type)
        {
            case StatisticType.AcquiredCurrencyPremium: return get_num_acquired(PlayerResourceType.CurrencyPremium);
            case StatisticType.SpentCurrencyPremium: return get_num_spent(PlayerResourceType.CurrencyPremium);
            case StatisticType.CurrentCurrencyPremium: return PlayerResourceManager.get_amount(PlayerResourceType.CurrencyPremium);
            case StatisticType.MaxCurrencyPremium: return get_max_amount(PlayerResourceType.CurrencyPremium);
            case StatisticType.NumQuestsComplete: return NumQuestsComplete;
            case StatisticType.NumRewardCrates: return NumRewardCrates;
            case StatisticType.NumRewardCratesGold: return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_CRATES_GOLD);
            case StatisticType.NumVideosCompleted: return NumVideosCompleted;
            case StatisticType.SecondsInGame: return Main.SecondsInGame;
            case StatisticType.SecondsSinceInstall: return Main.SecondsSinceInstall;
            case StatisticType.Session: return Main.Session;
        }

        // Returns 0 before the loop, so the lineage currency statistics never have to be looked up
        // for a lineage-wide total.
        if (!is_statistic_supported_globaly(statistic_type))
        {
            return 0;
        }

        double total = 0;
        // Otherwise the statistic is the sum of its per-lineage values, again skipping the first
        // list entry.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            total += get_statistic(EnumList.LINEAGE_TYPE[i], statistic_type);
        }
        // Unlocks of advisors with no lineage are only in the Invalid bucket, so they are added
        // here. For example, 3 on Earth, 2 in another lineage and 1 under Invalid give 6.
        if (statistic_type == StatisticType.UnlockedAdvisors)
        {
            total += get_num_advisors_unlocked(LineageType.Invalid);
        }
        return total;
    }

    /// <summary>
    /// The value for one lineage; statistics not kept per lineage give their global value.
    /// </summary>
    public static double get_statistic(LineageType lineage_type, StatisticType statistic_type)
    {
        // House purchase statistics pass is_statistic_supported for Earth but are still sent to
        // the global form, which reads the matching kingdom directly.
        if (!is_statistic_supported(lineage_type, statistic_type)
            || (statistic_type >= StatisticType.PurchasedHouseA && statistic_type <= StatisticType.PurchasedHouseI))
        {
            // An Invalid lineage asking for a statistic with no global value gets 0. Otherwise the
            // global value is returned, so NumQuestsComplete for Earth gives the lifetime total.
            return (lineage_type == LineageType.Invalid && !is_statistic_supported_globaly(statistic_type)) ? 0 : get_statistic(statistic_type);
        }

        // Only reached for a lineage that supports the statistic, so Invalid never indexes these
        // KingdomManager tables.
        PlayerResourceType currency_soft = KingdomManager.CURRENCY_SOFT[lineage_type];
        PlayerResourceType currency_prestige = KingdomManager.CURRENCY_PRESTIGE[lineage_type];
        PlayerResourceType income_multiplier = KingdomManager.INCOME_MULTIPLIER[lineage_type];

        switch (statistic_type)
        {
            case StatisticType.Taps: return get_num_taps_house(lineage_type);
            case StatisticType.TapCritical: return get_int(NUM_TAPS_CRITICAL, lineage_type);
            case StatisticType.TapCurrencySoft: return get_int(NUM_TAPS_CURRENCY_SOFT, lineage_type);
            case StatisticType.TapCurrencyGoldEmpire: return get_int(NUM_TAPS_CURRENCY_GOLD_EMPIRE, lineage_type);
            case StatisticType.TapCrateKey: return get_int(NUM_TAPS_CRATE_KEY, lineage_type);
            case StatisticType.CollectedLuckyEvents: return get_num_lucky_events_collected(lineage_type);
            case StatisticType.UnlockedAdvisors: return get_num_advisors_unlocked(lineage_type);
            case StatisticType.SwappedAdvisors: return get_int(NUM_ADVISORS_SWAPPED, lineage_type);
            case StatisticType.BuildingAdvisors: return get_int(NUM_ADVISORS_BUILDING, lineage_type);
            case StatisticType.PurchasedHouses: return get_num_purchases(lineage_type, BuildingType.House);
            case StatisticType.PurchasedFranchises: return get_num_purchases(lineage_type, BuildingType.Franchise);
            case StatisticType.UpgradedHouses: return get_int(NUM_UPGRADES + BuildingType.House, lineage_type);
            case StatisticType.UpgradedFranchises: return get_int(NUM_UPGRADES + BuildingType.Franchise, lineage_type);
            // Current and max income statistics ask BuildingManager and SaveSystem at query time;
            // only the max is saved here.
            case StatisticType.CurrentHighestLevelFranchise: return BuildingManager.get_highest_level(lineage_type, BuildingType.Franchise);
            case StatisticType.UpgradedFood: return get_int(NUM_UPGRADES + FranchiseCategory.Food, lineage_type);
            case StatisticType.UpgradedShopping: return get_int(NUM_UPGRADES + FranchiseCategory.Shopping, lineage_type);
            case StatisticType.UpgradedEntertainment: return get_int(NUM_UPGRADES + FranchiseCategory.Entertainment, lineage_type);
            case StatisticType.UpgradedIndustrial: return get_int(NUM_UPGRADES + FranchiseCategory.Industrial, lineage_type);
            case StatisticType.UpgradedPublic: return get_int(NUM_UPGRADES + FranchiseCategory.Public, lineage_type);
            case StatisticType.UpgradedCommerce: return get_int(NUM_UPGRADES + FranchiseCategory.Commerce, lineage_type);
            case StatisticType.AcquiredCurrencyPrestige: return get_num_acquired(currency_prestige);
            case StatisticType.AcquiredCurrencySoft: return get_num_acquired(currency_soft);
            case StatisticType.AcquiredIncomeMultiplier: return get_num_acquired(income_multiplier);
            case StatisticType.SpentCurrencyPrestige: return get_num_spent(currency_prestige);
            case StatisticType.SpentCurrencySoft: return get_num_spent(currency_soft);
            case StatisticType.SpentIncomeMultiplier: return get_num_spent(income_multiplier);
            case StatisticType.CurrentCurrencyPrestige: return PlayerResourceManager.get_amount(currency_prestige);
            case StatisticType.CurrentCurrencySoft: return PlayerResourceManager.get_amount(currency_soft);
            case StatisticType.CurrentIncomeMultiplier: return PlayerResourceManager.get_amount(income_multiplier);
            case StatisticType.CurrentIncomeSoft: return BuildingManager.get_income_per_second(lineage_type);
            case StatisticType.MaxCurrencyPrestige: return get_max_amount(currency_prestige);
            case StatisticType.MaxCurrencySoft: return get_max_amount(currency_soft);
            case StatisticType.MaxIncomeMultiplier: return get_max_amount(income_multiplier);
            case StatisticType.MaxIncomeSoft: return SaveSystem.get_double(get_key(MAX_INCOME_PER_SECOND, lineage_type));
            case StatisticType.GildedFranchise: return get_int(NUM_GILDED_FRANCHISE, lineage_type);
            case StatisticType.GildedTierGold: return get_int(NUM_GILDED_TIER + TierType.Gold, lineage_type);
            case StatisticType.GildedTierPlatinum: return get_int(NUM_GILDED_TIER + TierType.Platinum, lineage_type);
        }
        // Only reached by a type that is_statistic_supported accepts but the switch above has no
        // case for.
        return 0;
    }

    // Helpers

    private static Dictionary<T, string> build_save_keys<T>(string name) where T : struct, IConvertible
    {
        // Works for any enum with a member whose name is "Invalid". For
        // PlayerResourceType.CurrencyPremium and name "Acquired" it stores
        // "Statistics::AcquiredCurrencyPremium".
        Dictionary<T, string> keys = new Dictionary<T, string>();
        foreach (T value in Enum.GetValues(typeof(T)))
        {
            keys[value] = (value.ToString() == "Invalid") ? NULL : SAVE_KEY_PREFIX + name + value;
        }
        return keys;
    }

    /// <summary>
    /// The suffix is appended through its string form, so enum values give their member names.
    /// </summary>
    private static string get_key(string name, object suffix)
    {
        return SAVE_KEY_PREFIX + name + suffix;
    }

    private static int get_int(string name, object suffix)
    {
        return SaveSystem.get_int(get_key(name, suffix));
    }

    /// <summary>
    /// A read, add and write on SaveSystem. The delta is 1 by default, or a level count for
    /// upgrades.
    /// </summary>
    private static void increment(string name, object suffix, int delta = 1)
    {
        string key = get_key(name, suffix);
        SaveSystem.set_int(key, SaveSystem.get_int(key) + delta);
    }

    private static double get_double<T>(Dictionary<T, string> keys, T value)
    {
        // A lookup of a value missing from the dictionary throws. Every enum value gets an entry
        // from build_save_keys, though, so only a value outside the enum could fail.
        string key = keys[value];
        return (key == NULL) ? 0 : SaveSystem.get_double(key);
    }

    private static void add_double(string key, double delta)
    {
        SaveSystem.set_double(key, SaveSystem.get_double(key) + delta);
    }

    /// <summary>
    /// Starts at index 1, the same rule get_statistic and get_num_purchases use for their totals.
    /// </summary>
    private static int sum_lineages(string name)
    {
        int count = 0;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            count += get_int(name, EnumList.LINEAGE_TYPE[i]);
        }
        return count;
    }

    private static int sum_lineages(Dictionary<LineageType, string> keys)
    {
        int count = 0;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            count += SaveSystem.get_int(keys[EnumList.LINEAGE_TYPE[i]]);
        }
        return count;
    }

    private static void add_purchase(BuildingBase building)
    {
        // Must key purchases the same way get_num_purchases(BuildingBase) reads them, by
        // FranchiseType or by KingdomType.
        BuildingFranchise franchise = building as BuildingFranchise;
        if (franchise != null)
        {
            increment(NUM_PURCHASES_FRANCHISE, franchise.FranchiseType);
        }
        else
        {
            increment(NUM_PURCHASES_HOUSE, building.KingdomType);
        }
    }

    // Listeners

    private static void on_reward_granted_listener(ref RewardInfo info)
    {
        // Zero grants are ignored, as IncentivizeManager does.
        if (info.m_reward_amount == 0)
        {
            return;
        }

        // Offer wall grants only count as completed offer walls. They never reach the video
        // counters below.
        if (info.m_is_offerwall)
        {
            SaveSystem.set_int(SAVE_KEY_NUM_OFFER_WALLS_COMPLETED, NumOfferWallsCompleted + 1);
            return;
        }

        // Both video counters rise together. Only the this-level one is reset on a level change.
        SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS_COMPLETED, NumVideosCompleted + 1);
        SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_LEVEL, NumVideosCompletedThisLevel + 1);
    }

    private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
    {
        // Only first unlocks count; further level-ups of an owned advisor are ignored. An advisor
        // with an Invalid lineage lands in the Invalid bucket that get_num_advisors_unlocked()
        // adds in.
        if (advisor != null && is_new_unlock)
        {
            increment(NUM_ADVISORS_UNLOCKED, advisor.LineageType);
        }
    }

    private static void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase advisor, AdvisorBase advisor_old)
    {
        if (advisor == null)
        {
            return;
        }

        // Each activation counts as placing an advisor. A swap also needs an earlier, different
        // advisor in the slot: filling an empty slot adds 1 to building only, while replacing A
        // with B adds 1 to both.
        increment(NUM_ADVISORS_BUILDING, lineage_type);
        if (advisor_old != null && advisor_old != advisor)
        {
            increment(NUM_ADVISORS_SWAPPED, lineage_type);
        }
    }

    /// <summary>
    /// A rebuild of a building never bought before raises this with no upgrade info.
    /// </summary>
    private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Any non-null building counts, whether or not upgrade info came with the event.
        if (building != null)
        {
            add_purchase(building);
        }
    }

    private static void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // The upgrade counts come from upgrade_info.Count, so an event without it records nothing,
        // not even the upgrade time.
        if (building == null || upgrade_info == null)
        {
            return;
        }

        LineageType lineage_type = building.LineageType;
        // Adds the number of levels gained: buying 10 levels at once adds 10, not 1.
        increment(NUM_UPGRADES + building.BuildingType, lineage_type, upgrade_info.Count);
        // Set for houses and franchises alike, before the franchise-only steps below.
        SaveSystem.set_double(SAVE_KEY_TIME_UPGRADE, Main.CurrentTime);

        BuildingFranchise franchise = building as BuildingFranchise;
        if (franchise == null)
        {
            return;
        }

        // Category keys share the "NumUpgrades" prefix with the building type keys, e.g.
        // "Statistics::NumUpgradesFoodEarth".
        increment(NUM_UPGRADES + franchise.Definition.FranchiseCategory, lineage_type, upgrade_info.Count);
        SaveSystem.set_int(SAVE_KEY_NUM_FRANCHISE_UPGRADES_THIS_LEVEL, NumFranchiseUpgradesThisLevel + upgrade_info.Count);

        if (franchise.Tier > get_max_franchise_tier(lineage_type))
        {
            SaveSystem.set_int(get_key(MAX_FRANCHISE_TIER, lineage_type), franchise.Tier);
        }
        // A strictly greater level is needed, so on a tie the stored franchise type stays as the
        // one that reached the level first.
        if (franchise.Level > get_max_level_franchise(lineage_type))
        {
            SaveSystem.set_int(get_key(MAX_LEVEL_FRANCHISE, lineage_type), franchise.Level);
            SaveSystem.set_enum(get_key(MAX_LEVEL_FRANCHISE_TYPE, lineage_type), franchise.FranchiseType);
        }
    }

    private static void on_franchise_gilded_level_listener(BuildingFranchise franchise, double income_bonus, int level)
    {
        // One per gilding event, whatever level or income bonus it brings.
        increment(NUM_GILDED_FRANCHISE, franchise.LineageType);
    }

    private static void on_franchise_gilded_tier_listener(BuildingFranchise franchise, TierType tier_type)
    {
        // Keyed by tier. get_statistic reads only the Gold and Platinum counters.
        increment(NUM_GILDED_TIER + tier_type, franchise.LineageType);
    }

    /// <summary>
    /// Keeps the lineage's highest kingdom income per second and the kingdom that reached it.
    /// </summary>
    private static void on_franchise_income_changed_listener(BuildingFranchise franchise)
    {
        LineageType lineage_type = franchise.LineageType;
        // Takes the income of the franchise's whole kingdom, so the record is a kingdom total per
        // lineage, not one franchise's income.
        double income = BuildingManager.get_income_per_second(franchise.KingdomType);
        string key = get_key(MAX_INCOME_PER_SECOND, lineage_type);

        // The kingdom is saved only with a new maximum. Until then
        // get_max_income_per_second_kingdom_type falls back to the lineage's first kingdom.
        if (income > SaveSystem.get_double(key))
        {
            SaveSystem.set_double(key, income);
            SaveSystem.set_enum(get_key(MAX_INCOME_PER_SECOND_KINGDOM, lineage_type), franchise.KingdomType);
        }
    }

    private static void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
    {
        LineageType lineage_type = tap_info.House.LineageType;
        string key = SAVE_KEY_NUM_TAPS_HOUSE[lineage_type];
        // Every tap counts here. Critical and resource counters below are extra breakdowns of the
        // same tap.
        SaveSystem.set_int(key, SaveSystem.get_int(key) + 1);

        if (tap_info.IsCritical)
        {
            increment(NUM_TAPS_CRITICAL, lineage_type);
        }

        // The resource checks are else-ifs, so a tap adds to at most one of the three. Taps for
        // other resource types appear only in the total and critical counts.
        if (PlayerResourceManager.is_currency_soft(tap_info.PlayerResourceType))
        {
            increment(NUM_TAPS_CURRENCY_SOFT, lineage_type);
        }
        else if (tap_info.PlayerResourceType == PlayerResourceType.CurrencyGoldEmpire)
        {
            increment(NUM_TAPS_CURRENCY_GOLD_EMPIRE, lineage_type);
        }
        else if (tap_info.PlayerResourceType == PlayerResourceType.CrateKey)
        {
            increment(NUM_TAPS_CRATE_KEY, lineage_type);
        }
    }

    /// <summary>
    /// Crate key requests sent to friends; ScreenFacebookRequest names them by the resource.
    /// </summary>
    private static void on_app_request_completed_listener(List<string> friend_ids, string app_request_type)
    {
        if (friend_ids != null && app_request_type == PlayerResourceType.CrateKey.ToString())
        {
            // Adds one per friend in the request: a request to 5 friends adds 5.
            SaveSystem.set_int(SAVE_KEY_NUM_SENT_REQUESTS_CRATE_KEY, NumSentRequestsCrateKey + friend_ids.Count);
        }
    }

    private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        if (lucky_event != null)
        {
            increment(NUM_LUCKY_EVENTS, lucky_event.LineageType);
        }
    }

    private static void on_player_level_changed_listener()
    {
        // Invalid is skipped because its keys are the NULL placeholder.
        foreach (PlayerResourceType player_resource_type in Enum.GetValues(typeof(PlayerResourceType)))
        {
            if (player_resource_type != PlayerResourceType.Invalid)
            {
                SaveSystem.set_double(SAVE_KEY_PLAYER_RESOURCE_ACQUIRED_THIS_LEVEL[player_resource_type], 0);
                SaveSystem.set_double(SAVE_KEY_PLAYER_RESOURCE_SPENT_THIS_LEVEL[player_resource_type], 0);
            }
        }
        SaveSystem.set_double(SAVE_KEY_NUM_ACQUIRED_OFFER_WALL_THIS_LEVEL, 0);
        SaveSystem.set_int(SAVE_KEY_NUM_FRANCHISE_UPGRADES_THIS_LEVEL, 0);
        SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS_COMPLETED_THIS_LEVEL, 0);
        // Restarts the SecondsThisLevel clock at the moment of the level change.
        SaveSystem.set_double(SAVE_KEY_TIME_LEVEL_START, Main.CurrentTime);
    }

    private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
    {
        if (currency_prestige_delta != null)
        {
            // The lineage comes from the prestige currency's type, not from the kingdom on screen.
            // is_reset is not used.
            increment(NUM_PRESTIGES, KingdomManager.get_lineage_type(currency_prestige_delta.PlayerResourceType));
        }
    }

    /// <summary>
    /// Gacha spins per lineage and tier, and the premium currency paid for them.
    /// </summary>
    private static void on_product_purchased_listener(ProductBase product, ProductSource source)
    {
        ProductAdvisorGachaSpin spin = product as ProductAdvisorGachaSpin;
        // Other products are ignored here; resource gains and losses from purchases reach
        // update_player_resource instead.
        if (spin == null)
        {
            return;
        }

        increment(NUM_GACHA_SPINS + spin.TierType, spin.LineageType);
        if (spin.Price != null && spin.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium)
        {
            // Only a premium currency price adds to the gacha spend. Spins paid in any other
            // resource are counted but add no cost.
            add_double(SAVE_KEY_NUM_CURRENCY_PREMIUM_GACHA, spin.Price.Amount);
        }
    }

    /// <summary>
    /// An activation that turned on an offered bonus also counts as a bonus.
    /// </summary>
    private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        // Counted for every activation, before the bonus state is checked.
        SaveSystem.set_int(SAVE_KEY_NUM_PROFIT_BOOST, get_num_profit_boost() + 1);

        // Reads the bonus state after activation; the null check covers a ProfitBoostBonus that is
        // not set.
        if (ProfitBoostManager.ProfitBoostBonus != null && ProfitBoostManager.get_bonus_state(lineage_type) == ProfitBoostBonus.State.Active)
        {
            SaveSystem.set_int(SAVE_KEY_NUM_PROFIT_BOOST_BONUS, get_num_profit_boost_bonus() + 1);
        }
    }

    private static void on_quest_progress_complete_listener(QuestDefinition quest)
    {
        SaveSystem.set_int(SAVE_KEY_NUM_QUESTS_COMPLETE, NumQuestsComplete + 1);

        // Rare quests count in both the total and the rare counter.
        if (QuestManager.is_rare(quest))
        {
            SaveSystem.set_int(SAVE_KEY_NUM_QUESTS_COMPLETE_RARE, get_num_quest_complete_rare() + 1);
        }
    }

    private static void on_reward_claim_listener(RewardBase reward)
    {
        switch (reward.Source)
        {
            // Sources not listed here add nothing in this switch, but can still count as gold
            // below.
            case RewardSource.CrateKey: SaveSystem.set_int(SAVE_KEY_NUM_REWARD_CRATES, NumRewardCrates + 1); break;
            case RewardSource.DailyGift: SaveSystem.set_int(SAVE_KEY_NUM_REWARD_CRATES_DAILY_GIFT, NumRewardCratesDailyGift + 1); break;
            case RewardSource.Quest: SaveSystem.set_int(SAVE_KEY_NUM_REWARD_QUEST, NumRewardQuest + 1); break;
            case RewardSource.QuestCrate: SaveSystem.set_int(SAVE_KEY_NUM_REWARD_QUEST_CRATE, NumRewardQuestCrate + 1); break;
        }

        // Independent of the source switch, so a gold quest crate raises both the quest crate and
        // the gold crate counters.
        if (reward.TierType == TierType.Gold)
        {
            SaveSystem.set_int(SAVE_KEY_NUM_REWARD_CRATES_GOLD, SaveSystem.get_int(SAVE_KEY_NUM_REWARD_CRATES_GOLD) + 1);
        }
    }

    /// <summary>
    /// Raises on_kingdom_selected_first_time_event the first time the map shows each kingdom.
    /// </summary>
    private static void on_kingdom_selected_listener(KingdomType kingdom_type)
    {
        string key = get_key(KINGDOM_SELECTED, kingdom_type);
        if (SaveSystem.get_bool(key))
        {
            return;
        }

        // The flag is saved before the event is raised, so a handler that selects the same kingdom
        // again finds it set and does not raise it a second time.
        SaveSystem.set_bool(key, true);
        if (on_kingdom_selected_first_time_event != null)
        {
            on_kingdom_selected_first_time_event(kingdom_type);
        }
    }

    private static void on_tournament_reward_claim_listener(TournamentReward reward)
    {
        // One per claim, whatever the reward holds.
        SaveSystem.set_int(SAVE_KEY_NUM_TOURNAMENT_REWARDS, NumTournamentRewards + 1);
    }
}
