/*
 * Runs a timed income multiplier per lineage, plus an occasional bonus tier that multiplies it
 * further. Nearly all state lives in SaveSystem keys, so it survives restarts. setup must run
 * first: it attaches listeners, builds one TimedEffect per lineage and the weighted tier list,
 * then caps stored time and picks or schedules a bonus. activate_boost adds time and counts usage
 * against daily caps that check_daily_reset zeroes at midnight, while boost_expiration_coroutine
 * sleeps until the soonest valid boost runs out. select_bonus and expire_bonus hand off through
 * wait_to_call timers: a 24-hour bonus window, then a cooldown of several days.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static. start_coroutine, wait_to_call and stop_all_coroutines are called
/// unqualified and come from the singleton base class, as does on_stop_all_coroutines, which is
/// overridden here.
/// </summary>
public class ProfitBoostManager : MonoBehaviourSingletonTycoon<ProfitBoostManager>
{
    /// <summary>
    /// Five minutes: is_expiring turns true once a running boost has this many seconds or fewer
    /// left.
    /// </summary>
    public const double PROFIT_BOOST_WARNING_TIME = 300.0;
    /// <summary>
    /// Tier of the current or resumable bonus. TierType.None means no tier is chosen, so
    /// select_bonus may use the forced tier or draw one by weight.
    /// </summary>
    private const string SAVE_KEY_BONUS_TIER_TYPE = "ProfitBoostManager::BonusTierType";
    /// <summary>
    /// Tier given to players with no recorded bonus yet. It defaults to Bronze, climbs one step
    /// each time such a player is offered a window, and becomes None after Platinum.
    /// </summary>
    private const string SAVE_KEY_BONUS_TIER_TYPE_FORCED = "ProfitBoostManager::BonusTierTypeForced";
    /// <summary>
    /// Moment, on Main.CurrentTime's clock, at which the daily usage counters next return to zero.
    /// </summary>
    private const string SAVE_KEY_TIME_DAILY_RESET = "ProfitBoostManager::TimeDailyReset";
    /// <summary>
    /// Start of the 24-hour bonus window. Before it the bonus waits; more than a day after it,
    /// select_bonus starts a new cooldown.
    /// </summary>
    private const string SAVE_KEY_TIME_BONUS_AVAILABLE = "ProfitBoostManager::TimeBonusAvailable";
    /// <summary>
    /// Multiplier of a boost with no multiplier upgrades. select_bonus rejects any tier whose Value
    /// is not above it.
    /// </summary>
    private const double MULTIPLIER_BASE = 2.0;
    /// <summary>
    /// Passed to UnityEngine.Random.Range(int, int), whose upper bound is exclusive, so a cooldown
    /// lasts 3, 4, 5 or 6 whole days.
    /// </summary>
    private const int BONUS_COOLDOWN_DAYS_MAX = 7;
    private const int BONUS_COOLDOWN_DAYS_MIN = 3;
    /// <summary>
    /// Per-lineage save keys. Only Earth, Space and Jungle have entries, so indexing with any other
    /// lineage throws; that is why most methods return early on LineageType.Invalid.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_BONUS_STATE = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::BonusStateA" }, { LineageType.Space, "ProfitBoostManager::BonusStateB" }, { LineageType.Jungle, "ProfitBoostManager::BonusStateC" } };
    /// <summary>
    /// Key under which each lineage's TimedEffect is built in setup.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_INCOME_MULTIPLIER_EFFECT = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::IncomeMultiplierEffectA" }, { LineageType.Space, "ProfitBoostManager::IncomeMultiplierEffectB" }, { LineageType.Jungle, "ProfitBoostManager::IncomeMultiplierEffectC" } };
    /// <summary>
    /// Marks a lineage that boost_expiration_coroutine should watch. activate_boost sets it and
    /// expire_profit_boost clears it.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_IS_VALID = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::IsValidA" }, { LineageType.Space, "ProfitBoostManager::IsValidB" }, { LineageType.Jungle, "ProfitBoostManager::IsValidC" } };
    /// <summary>
    /// Daily count of activations made while the boost still had time left (extensions), compared
    /// with PROFIT_BOOST_MAX_ADDITIONS.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_NUM_ADDITIONS = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::NumAddTimeA" }, { LineageType.Space, "ProfitBoostManager::NumAddTimeB" }, { LineageType.Jungle, "ProfitBoostManager::NumAddTimeC" } };
    /// <summary>
    /// Daily counters, one per payment source. check_daily_reset zeroes these together with the
    /// addition and video counters.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_NUM_PURCHASES = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::NumPurchasesA" }, { LineageType.Space, "ProfitBoostManager::NumPurchasesB" }, { LineageType.Jungle, "ProfitBoostManager::NumPurchasesC" } };
    private static readonly Dictionary<LineageType, string> SAVE_KEY_NUM_TOKENS = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::NumTokensA" }, { LineageType.Space, "ProfitBoostManager::NumTokensB" }, { LineageType.Jungle, "ProfitBoostManager::NumTokensC" } };
    /// <summary>
    /// Upgrade levels persist across days. The daily reset leaves them alone; only
    /// debug_reset_upgrade sets them back to 0.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_UPGRADE_LEVEL_DURATION = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::UpgradeLevelDurationA" }, { LineageType.Space, "ProfitBoostManager::UpgradeLevelDurationB" }, { LineageType.Jungle, "ProfitBoostManager::UpgradeLevelDurationC" } };
    private static readonly Dictionary<LineageType, string> SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::UpgradeLevelMultiplierA" }, { LineageType.Space, "ProfitBoostManager::UpgradeLevelMultiplierB" }, { LineageType.Jungle, "ProfitBoostManager::UpgradeLevelMultiplierC" } };
    private static readonly Dictionary<LineageType, string> SAVE_KEY_NUM_VIDEOS = new Dictionary<LineageType, string>(3) { { LineageType.Earth, "ProfitBoostManager::NumVideosA" }, { LineageType.Space, "ProfitBoostManager::NumVideosB" }, { LineageType.Jungle, "ProfitBoostManager::NumVideosC" } };
    /// <summary>
    /// One timed multiplier per lineage, filled by setup. The Dictionary indexer throws
    /// KeyNotFoundException for a lineage not yet added, so setup must run before any getter that
    /// reads it.
    /// </summary>
    private static Dictionary<LineageType, TimedEffect> s_income_multiplier_effect = new Dictionary<LineageType, TimedEffect>(3);
    /// <summary>
    /// Tier entries in the order the weights are given, starting at Bronze. The list stays empty if
    /// the AB weight string does not split into exactly four parts.
    /// </summary>
    private static List<ProfitBoostBonus> s_bonuses = new List<ProfitBoostBonus>(4);
    /// <summary>
    /// Premium currency cost used when the player holds no boost token.
    /// </summary>
    private static PlayerResourceDelta s_activation_price = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 20);
    /// <summary>
    /// A single token. get_activation_price returns this whenever the player holds at least one.
    /// </summary>
    private static PlayerResourceDelta s_token_profit_boost = new PlayerResourceDelta(PlayerResourceType.TokenProfitBoost, 1);
    /// <summary>
    /// Handles for the bonus expiry, bonus selection and boost expiry timers. They are passed by
    /// ref to wait_to_call and start_coroutine, and boost_expiration_coroutine nulls its own handle
    /// when it finishes.
    /// </summary>
    private static Coroutine s_coroutine_bonus_expiration = null;
    private static Coroutine s_coroutine_bonus_selection = null;
    private static Coroutine s_coroutine_boost_expiration = null;





    /// <summary>
    /// Raised at the end of activate_boost with the lineage and the source that paid for it, after
    /// saves and the expiry coroutine are updated.
    /// </summary>
    public static event Action<LineageType, ProfitBoostSource> on_profit_boost_activated_event = null;
    /// <summary>
    /// Raised by expire_profit_boost once a lineage's boost has run out and been marked invalid.
    /// </summary>
    public static event Action<LineageType> on_profit_boost_expired_event = null;
    /// <summary>
    /// Raised after either upgrade level is written, even when clamping left the stored level
    /// unchanged.
    /// </summary>
    public static event Action<LineageType> on_profit_boost_upgraded_event = null;
    /// <summary>
    /// Raised by select_bonus only after a tier is loaded, saved, marked Available and scheduled to
    /// expire.
    /// </summary>
    public static event Action on_profit_boost_bonus_available_event = null;
    /// <summary>
    /// Raised on every expire_bonus call, including those select_bonus makes when the window is not
    /// open, so listeners may see it without a prior availability event.
    /// </summary>
    public static event Action on_profit_boost_bonus_expired_event = null;

    /// <summary>
    /// Loaded tier, or null outside a window. It is not saved itself; select_bonus rebuilds it from
    /// BonusTierType after a restart.
    /// </summary>
    public static ProfitBoostBonus ProfitBoostBonus { get; private set; }
    /// <summary>
    /// Tier queued by debug_cycle_tier_type. The next select_bonus uses it once and sets it back to
    /// None.
    /// </summary>
    public static TierType DebugBonusTierType { get; private set; }

    /// <summary>
    /// The window runs 24 hours from TimeBonusAvailable. Example: start 1000 and now 5000 give 1000
    /// + 86400 − 5000 = 82400 seconds; once the window has ended, Math.Max floors the result at 0.
    /// </summary>
    public static double SecondsRemainingBonus => Math.Max(0, TimeBonusAvailable + 24 * 60 * 60 - Main.CurrentTime);
    /// <summary>
    /// Zero once the window has started, positive while the cooldown still runs. setup and the
    /// unpause listener use it as the wait before select_bonus.
    /// </summary>
    public static double SecondsUntilBonusAvailable => Math.Max(0, TimeBonusAvailable - Main.CurrentTime);

    /// <summary>
    /// Stored default is 0. The tests expect that to read as a window long past, which leads
    /// select_bonus to start a cooldown.
    /// </summary>
    public static double TimeBonusAvailable
    {
        get => SaveSystem.get_double(SAVE_KEY_TIME_BONUS_AVAILABLE, 0.0);
        private set => SaveSystem.set_double(SAVE_KEY_TIME_BONUS_AVAILABLE, value);
    }

    /// <summary>
    /// Default 0 is already due, so the first check_daily_reset on a new save zeroes the counters
    /// and sets a real reset time.
    /// </summary>
    public static double TimeDailyReset
    {
        get => SaveSystem.get_double(SAVE_KEY_TIME_DAILY_RESET, 0.0);
        private set => SaveSystem.set_double(SAVE_KEY_TIME_DAILY_RESET, value);
    }

    /// <summary>
    /// Only values from Bronze through Platinum select a tier; any other value leads select_bonus
    /// to the forced tier or a weighted draw.
    /// </summary>
    private static TierType BonusTierType
    {
        get => SaveSystem.get_enum(SAVE_KEY_BONUS_TIER_TYPE, TierType.None);
        set => SaveSystem.set_enum(SAVE_KEY_BONUS_TIER_TYPE, value);
    }

    /// <summary>
    /// Defaults to Bronze before anything is saved. Once set to None it falls outside the
    /// Bronze..Platinum test in select_bonus and forcing stops.
    /// </summary>
    private static TierType BonusTierTypeForced
    {
        get => SaveSystem.get_enum(SAVE_KEY_BONUS_TIER_TYPE_FORCED, TierType.Bronze);
        set => SaveSystem.set_enum(SAVE_KEY_BONUS_TIER_TYPE_FORCED, value);
    }





    // -------------------------------------------------------------------------------------------
    public static void setup()
    {
        // Listeners are attached before any state is read, and add_listeners removes them first,
        // so calling setup again does not double them.
        add_listeners();
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_BONUS_STATE, "NULL");
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_INCOME_MULTIPLIER_EFFECT, "NULL");
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_IS_VALID, "NULL");
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_NUM_ADDITIONS, "NULL");
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_NUM_PURCHASES, "NULL");
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_NUM_TOKENS, "NULL");
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_NUM_VIDEOS, "NULL");

        // Initialize income multiplier effects
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            // Skips entry 0 of EnumList.LINEAGE_TYPE, as every per-lineage loop here does. The
            // effect dictionary therefore holds exactly the lineages that have save keys, which is
            // what unit_test_setup counts.
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            TimedEffect income_multiplier_effect = new TimedEffect(SAVE_KEY_INCOME_MULTIPLIER_EFFECT[lineage_type]);
            s_income_multiplier_effect[lineage_type] = income_multiplier_effect;
        }

        // Initialize bonuses
        string[] weights = ABVariables.PROFIT_BOOST_BONUS_WEIGHTS.Value.Split('|');
        // Expects exactly four '|'-separated weights, assigned in order from Bronze upward.
        // Example: "50|30|15|5" gives Bronze 50 and the three following tiers 30, 15 and 5; three
        // or five parts add no tiers at all.
        if (weights.Length == 4)
        {
            TierType tier_type = TierType.Bronze;
            for (int i = 0; i < weights.Length; ++i)
            {
                // A part that does not parse leaves weight at 0, and Math.Max turns a negative
                // weight into 0, so that tier is still listed but with no weight.
                int.TryParse(weights[i], out int weight);
                // The postfix increment passes the current tier and then advances it, so the four
                // entries get four consecutive TierType values starting at Bronze.
                s_bonuses.Add(new ProfitBoostBonus(tier_type++, Math.Max(0, weight)));
            }
        }

        // A tier queued before this setup call is dropped, so only a debug_cycle_tier_type call
        // made after setup affects selection.
        DebugBonusTierType = TierType.None;

        // State cannot be trusted until time is valid
        if (!SaveSystem.has_key(SAVE_KEY_TIME_BONUS_AVAILABLE, SaveKeyType.Other))
        {
            // With no window time saved, a cooldown of 3–6 days starts now and every lineage's
            // bonus state is set to Invalid. A new save therefore has no bonus at first.
            expire_bonus(true);
        }

        // Caps every lineage's stored boost time and runs the daily reset before select_bonus
        // reads any state.
        clamp_time();
        // Inside an open window this resumes the saved tier or draws one; outside it, it clears
        // the states and possibly starts a new cooldown.
        select_bonus();

        // Only when no tier was loaded does selection need waking at the end of the cooldown. A
        // loaded tier already had its expiry scheduled by select_bonus.
        if (ProfitBoostBonus == null)
        {
            wait_to_call(select_bonus, ref s_coroutine_bonus_selection, (float)SecondsUntilBonusAvailable);
        }
    }

    public static void activate_boost(LineageType lineage_type, ProfitBoostSource source)
    {
        // Invalid has no TimedEffect and no save keys, so the call does nothing and raises no
        // event.
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }

        // Activate boost
        set_boost_is_valid(lineage_type, true);

        // If boost has been activated, mark it that way
        if (get_bonus_state(lineage_type) == ProfitBoostBonus.State.Available)
        {
            // Using a boost during an open window moves the lineage from Available to Active. A
            // lineage already Expired stays Expired, so its later activations in the same window
            // get the plain multiplier.
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Active);
        }

        // Read before add_time, so it is true only when time was still running. That is what
        // counts this activation as an addition: 600 seconds left counts, 0 left does not.
        bool active = (get_seconds_remaining(lineage_type) > 0.0);

        // The multiplier is reset on every activation so that current upgrades and bonus state
        // cover the whole remaining time. The new duration stacks on top of what remains, and
        // clamp_time later cuts the total to its cap.
        double duration = get_duration(lineage_type);
        s_income_multiplier_effect[lineage_type].Multiplier = get_multiplier(lineage_type);
        s_income_multiplier_effect[lineage_type].add_time(duration);

        // Increment save key
        string key = null;
        // Each source has its own daily counter, which the matching remaining-count getter
        // compares with its AB cap. activate_boost itself does not check those caps or spend any
        // resource.
        switch (source)
        {
            case ProfitBoostSource.CurrencyPremium:
                key = SAVE_KEY_NUM_PURCHASES[lineage_type];
                break;
            case ProfitBoostSource.TokenProfitBoost:
                key = SAVE_KEY_NUM_TOKENS[lineage_type];
                break;
            case ProfitBoostSource.Video:
                key = SAVE_KEY_NUM_VIDEOS[lineage_type];
                break;
        }
        SaveSystem.increment_int(key);

        if (active)
        {
            key = SAVE_KEY_NUM_ADDITIONS[lineage_type];
            SaveSystem.increment_int(key);
        }

        // Reset time the the boost expires to trigger on_profit_boost_expired_event event
        start_coroutine(boost_expiration_coroutine(), ref s_coroutine_boost_expiration);

        // Listeners run after the save keys, the effect and the expiry coroutine are updated, so
        // they see the new end time.
        if (on_profit_boost_activated_event != null)
        {
            on_profit_boost_activated_event(lineage_type, source);
        }
    }

    /// <summary>
    /// A token is preferred whenever PlayerResourceManager reports at least one; otherwise the
    /// fixed premium price applies.
    /// </summary>
    public static PlayerResourceDelta get_activation_price()
    {
        if (PlayerResourceManager.has_amount(s_token_profit_boost))
        {
            return s_token_profit_boost;
        }
        return s_activation_price;
    }

    /// <summary>
    /// Reads Invalid whenever no tier is loaded, whatever is saved. Available, Active or Expired
    /// are therefore only seen during an open window.
    /// </summary>
    public static ProfitBoostBonus.State get_bonus_state(LineageType lineage_type)
    {
        // No bonus available
        if (lineage_type == LineageType.Invalid || ProfitBoostBonus == null)
        {
            return ProfitBoostBonus.State.Invalid;
        }
        return SaveSystem.get_enum(SAVE_KEY_BONUS_STATE[lineage_type], ProfitBoostBonus.State.Invalid);
    }

    /// <summary>
    /// Seconds one activation adds: the base plus one increment per duration upgrade level.
    /// </summary>
    public static double get_duration(LineageType lineage_type)
    {
        return get_duration_by_level(get_upgrade_level_duration(lineage_type));
    }

    /// <summary>
    /// Duration after one more level, used to preview an upgrade. It is not clamped to the maximum
    /// level.
    /// </summary>
    public static double get_duration_next(LineageType lineage_type)
    {
        return get_duration_by_level(get_upgrade_level_duration(lineage_type) + 1);
    }

    /// <summary>
    /// The premium price grows linearly with the current level and is capped. Example: price 10,
    /// increment 5 and max 30 give 20 at level 2; level 5 would be 35 but returns 30.
    /// </summary>
    public static PlayerResourceDelta get_duration_upgrade_price(LineageType lineage_type)
    {
        int level = get_upgrade_level_duration(lineage_type);
        double amount = ABVariables.PROFIT_BOOST_UPGRADE_DURATION_PRICE.Value + (level * ABVariables.PROFIT_BOOST_UPGRADE_DURATION_PRICE_INCREMENT.Value);
        amount = Math.Min(amount, ABVariables.PROFIT_BOOST_UPGRADE_DURATION_MAX_PRICE.Value);
        return new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, amount);
    }

    /// <summary>
    /// Delegates to the lineage's TimedEffect; Invalid yields 0 without touching the dictionary.
    /// </summary>
    public static double get_income_bonus(LineageType lineage_type, double value, double time)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return 0.0;
        }
        return s_income_multiplier_effect[lineage_type].get_bonus(value, time);
    }

    /// <summary>
    /// With include_bonus false the tier is ignored and only the upgraded multiplier is returned.
    /// </summary>
    public static double get_multiplier(LineageType lineage_type, bool include_bonus = true)
    {
        return get_multiplier_by_level(lineage_type, get_upgrade_level_multiplier(lineage_type), include_bonus);
    }

    /// <summary>
    /// The preview always leaves the tier out, so it shows what one more level is worth on its own.
    /// </summary>
    public static double get_multiplier_next(LineageType lineage_type)
    {
        return get_multiplier_by_level(lineage_type, get_upgrade_level_multiplier(lineage_type) + 1, false);
    }

    /// <summary>
    /// Same capped linear price formula as get_duration_upgrade_price, but using the multiplier AB
    /// values.
    /// </summary>
    public static PlayerResourceDelta get_multiplier_upgrade_price(LineageType lineage_type)
    {
        int level = get_upgrade_level_multiplier(lineage_type);
        double amount = ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_PRICE.Value + (level * ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_PRICE_INCREMENT.Value);
        amount = Math.Min(amount, ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_MAX_PRICE.Value);
        return new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, amount);
    }

    /// <summary>
    /// Runs the daily reset first, so a count left from a previous day reads as 0.
    /// </summary>
    public static int get_num_additions_done(LineageType lineage_type)
    {
        check_daily_reset();
        return SaveSystem.get_int(SAVE_KEY_NUM_ADDITIONS[lineage_type], 0);
    }

    /// <summary>
    /// No additions are allowed while this lineage's bonus is Active. Otherwise the result is the
    /// daily cap minus additions done, floored at 0: cap 3 with 1 used gives 2.
    /// </summary>
    public static int get_num_additions_remaining(LineageType lineage_type)
    {
        var state = get_bonus_state(lineage_type);
        if (ProfitBoostBonus != null && state == ProfitBoostBonus.State.Active)
        {
            return 0;
        }
        return Math.Max(0, ABVariables.PROFIT_BOOST_MAX_ADDITIONS.Value - get_num_additions_done(lineage_type));
    }

    /// <summary>
    /// The daily getters below share one pattern: run the reset check, then read the counter. The
    /// remaining-count getters return the AB cap minus that count, never below 0.
    /// </summary>
    public static int get_num_purchases_made(LineageType lineage_type)
    {
        check_daily_reset();
        return SaveSystem.get_int(SAVE_KEY_NUM_PURCHASES[lineage_type], 0);
    }

    /// <summary>
    /// Example: cap 2 with 3 purchases already counted gives 0, not −1.
    /// </summary>
    public static int get_num_purchases_remaining(LineageType lineage_type)
    {
        return Math.Max(0, ABVariables.PROFIT_BOOST_MAX_PURCHASES.Value - get_num_purchases_made(lineage_type));
    }

    public static int get_num_tokens_used(LineageType lineage_type)
    {
        check_daily_reset();
        return SaveSystem.get_int(SAVE_KEY_NUM_TOKENS[lineage_type], 0);
    }

    public static int get_num_tokens_remaining(LineageType lineage_type)
    {
        return Math.Max(0, ABVariables.PROFIT_BOOST_MAX_TOKENS.Value - get_num_tokens_used(lineage_type));
    }

    public static int get_num_videos_watched(LineageType lineage_type)
    {
        check_daily_reset();
        return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS[lineage_type], 0);
    }

    public static int get_num_videos_remaining(LineageType lineage_type)
    {
        return Math.Max(0, ABVariables.PROFIT_BOOST_MAX_VIDEOS.Value - get_num_videos_watched(lineage_type));
    }

    /// <summary>
    /// boost_expiration_coroutine uses this to choose which boost to wait on and for how long.
    /// </summary>
    public static double get_seconds_remaining(LineageType lineage_type)
    {
        return (lineage_type != LineageType.Invalid ? s_income_multiplier_effect[lineage_type].SecondsRemaining : 0.0);
    }

    /// <summary>
    /// End time on the same clock as Main.CurrentTime; the tests expect now plus the base duration
    /// right after a first activation.
    /// </summary>
    public static double get_time_end(LineageType lineage_type)
    {
        return (lineage_type != LineageType.Invalid ? s_income_multiplier_effect[lineage_type].TimeEnd : 0.0);
    }

    /// <summary>
    /// Saved level, default 0. Writes go through set_upgrade_level_duration, which clamps them to
    /// the AB maximum.
    /// </summary>
    public static int get_upgrade_level_duration(LineageType lineage_type)
    {
        return (lineage_type != LineageType.Invalid ? SaveSystem.get_int(SAVE_KEY_UPGRADE_LEVEL_DURATION[lineage_type], 0) : 0);
    }

    public static int get_upgrade_level_multiplier(LineageType lineage_type)
    {
        return (lineage_type != LineageType.Invalid ? SaveSystem.get_int(SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER[lineage_type], 0) : 0);
    }

    /// <summary>
    /// True only during the last 300 seconds of a running boost; a boost with 0 seconds left is not
    /// expiring.
    /// </summary>
    public static bool is_expiring(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return false;
        }

        double time_seconds_remaining = get_seconds_remaining(lineage_type);
        return (time_seconds_remaining > 0 && time_seconds_remaining <= PROFIT_BOOST_WARNING_TIME);
    }

    /// <summary>
    /// True at or above the AB maximum level. Invalid reports false, and upgrade_duration rejects
    /// Invalid on its own.
    /// </summary>
    public static bool is_upgrade_duration_max(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return false;
        }
        return (get_upgrade_level_duration(lineage_type) >= ABVariables.PROFIT_BOOST_UPGRADE_DURATION_MAX_LEVEL.Value);
    }

    public static bool is_upgrade_multiplier_max(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return false;
        }
        return (get_upgrade_level_multiplier(lineage_type) >= ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_MAX_LEVEL.Value);
    }

    /// <summary>
    /// Does nothing at the maximum level. Each step also extends a boost that is running, through
    /// set_upgrade_level_duration.
    /// </summary>
    public static void upgrade_duration(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid || is_upgrade_duration_max(lineage_type))
        {
            return;
        }
        set_upgrade_level_duration(lineage_type, get_upgrade_level_duration(lineage_type) + 1);
    }

    /// <summary>
    /// Does nothing at the maximum level. Each step also updates the multiplier of a boost that is
    /// running.
    /// </summary>
    public static void upgrade_multiplier(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid || is_upgrade_multiplier_max(lineage_type))
        {
            return;
        }
        set_upgrade_level_multiplier(lineage_type, get_upgrade_level_multiplier(lineage_type) + 1);
    }

    /// <summary>
    /// The Conditional attributes remove calls to these debug methods from builds that define
    /// neither UNITY_EDITOR nor DEBUG.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_cycle_tier_type()
    {
        // Only works while no tier is saved. The queued tier waits until the next select_bonus.
        if (BonusTierType != TierType.None)
        {
            return;
        }

        // Cycles None, Bronze, then each following tier up to Platinum, then back to None.
        if (DebugBonusTierType == TierType.None)
        {
            DebugBonusTierType = TierType.Bronze;
        }
        else if (DebugBonusTierType >= TierType.Bronze && DebugBonusTierType < TierType.Platinum)
        {
            ++DebugBonusTierType;
        }
        else
        {
            DebugBonusTierType = TierType.None;
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_end_bonus(double seconds)
    {
        // Backdates the window start so the window ends after the given number of seconds.
        // Example: seconds 60 gives start = now − 86400 + 60, so SecondsRemainingBonus is 60.
        TimeBonusAvailable = Main.CurrentTime - 24 * 60 * 60 + seconds;
        // Reschedules expire_bonus for that moment; the parameterless form then also starts a new
        // cooldown.
        wait_to_call(expire_bonus, ref s_coroutine_bonus_expiration, (float)SecondsRemainingBonus);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_reset_upgrade(LineageType lineage_type)
    {
        // Goes through the setters, so clamping and the upgraded event behave as in normal play.
        set_upgrade_level_duration(lineage_type, 0);
        set_upgrade_level_multiplier(lineage_type, 0);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_reset_usage(LineageType lineage_type)
    {
        // A reset time far in the future trips the more-than-a-day guard in check_daily_reset. The
        // next call pulls it back to Main.Midnight unless Main.IsTimeCheater is set.
        TimeDailyReset = float.MaxValue;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_start_bonus(double seconds)
    {
        // Moves the window start the given number of seconds ahead and wakes select_bonus when it
        // arrives.
        TimeBonusAvailable = Main.CurrentTime + seconds;
        wait_to_call(select_bonus, ref s_coroutine_bonus_selection, (float)SecondsUntilBonusAvailable);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_set_seconds_remaining(LineageType lineage_type, double time)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }
        // Overrides the remaining time and restarts the expiry coroutine, so it waits for the new
        // amount and not the old one.
        s_income_multiplier_effect[lineage_type].set_time(time);
        start_coroutine(boost_expiration_coroutine(), ref s_coroutine_boost_expiration);
    }

    public override void editor_validate() { }

    // -------------------------------------------------------------------------------------------
    protected override void on_stop_all_coroutines()
    {
        // Drops the handles of coroutines the base class has just stopped;
        // unit_test_on_stop_all_coroutines checks that both read null.
        s_coroutine_bonus_expiration = null;
        s_coroutine_boost_expiration = null;
    }





    // -------------------------------------------------------------------------------------------
    private static void add_listeners()
    {
        // Removing a handler that is not attached does nothing in C#, so removing first makes this
        // safe to repeat and keeps one subscription per event.
        remove_listeners();
        // Ad rewards and qualifying purchases restart the bonus cooldown, and unpausing re-arms
        // every timer.
        AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;
        Main.on_game_unpause_event    += on_game_unpause_listener;
        ProductBase.on_product_purchased_event += on_product_purchased_listener;
    }

    private static void remove_listeners()
    {
        AdSystem.OnRewardGrantedEvent -= on_incentivized_reward_granted_listener;
        Main.on_game_unpause_event    -= on_game_unpause_listener;
        ProductBase.on_product_purchased_event -= on_product_purchased_listener;
    }

    private static void check_daily_reset()
    {
        // It can't be reset more than a day ahead
        if (TimeDailyReset - Main.CurrentTime > 24 * 60 * 60 && !Main.IsTimeCheater)
        {
            // A reset time more than a day ahead is pulled back to Main.Midnight; otherwise the
            // counters would stay locked until that far time. A player flagged by
            // Main.IsTimeCheater keeps the far value.
            TimeDailyReset = Main.Midnight;
        }

        // Not due yet, so today's counts stand.
        if (TimeDailyReset > Main.CurrentTime)
        {
            return;
        }

        // The next reset becomes Main.Midnight, and all four counters of every lineage return to
        // 0. Upgrade levels and running boosts are untouched.
        TimeDailyReset = Main.Midnight;

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            SaveSystem.set_int(SAVE_KEY_NUM_ADDITIONS[lineage_type], 0);
            SaveSystem.set_int(SAVE_KEY_NUM_PURCHASES[lineage_type], 0);
            SaveSystem.set_int(SAVE_KEY_NUM_TOKENS[lineage_type], 0);
            SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS[lineage_type], 0);
        }
    }

    private static void clamp_time()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // The cap is one duration plus one duration per allowed addition. Example: duration
            // 3600 with 2 additions allowed gives 3600 + 7200 = 10800 seconds; anything above that
            // is cut to 10800.
            double duration = get_duration(lineage_type);
            double max_time_seconds_remaining = duration + (duration * ABVariables.PROFIT_BOOST_MAX_ADDITIONS.Value);
            if (get_seconds_remaining(lineage_type) >= max_time_seconds_remaining)
            {
                s_income_multiplier_effect[lineage_type].set_time(max_time_seconds_remaining);
            }
        }

        // Also runs the daily reset, so setup and every pass of boost_expiration_coroutine keep
        // the counters current.
        check_daily_reset();
    }

    /// <summary>
    /// Parameterless form, matching the no-argument methods given to wait_to_call; it always starts
    /// a new cooldown.
    /// </summary>
    private static void expire_bonus()
    {
        expire_bonus(true);
    }

    /// <summary>
    /// Clears the tier and every lineage's bonus state. increment_time true also pushes the next
    /// window 3–6 days out: a Random.Range result of 4 gives start = now + 345600.
    /// </summary>
    private static void expire_bonus(bool increment_time)
    {
        BonusTierType = TierType.None;
        ProfitBoostBonus = null;

        if (increment_time)
        {
            TimeBonusAvailable = Main.CurrentTime + 24 * 60 * 60 * UnityEngine.Random.Range(BONUS_COOLDOWN_DAYS_MIN, BONUS_COOLDOWN_DAYS_MAX);
        }

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            // Resetting every state to Invalid is what lets the next select_bonus mark all
            // lineages Available again.
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Invalid);
        }

        if (on_profit_boost_bonus_expired_event != null)
        {
            on_profit_boost_bonus_expired_event();
        }
    }

    /// <summary>
    /// Only Active becomes Expired; Available stays Available, so a bonus the lineage never used
    /// can still apply later in the window. The lineage also stops being watched by the coroutine.
    /// </summary>
    private static void expire_profit_boost(LineageType lineage_type)
    {
        if (get_bonus_state(lineage_type) == ProfitBoostBonus.State.Active)
        {
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Expired);
        }

        set_boost_is_valid(lineage_type, false);

        if (on_profit_boost_expired_event != null)
        {
            on_profit_boost_expired_event(lineage_type);
        }
    }

    /// <summary>
    /// Reads false for a lineage that has never been activated.
    /// </summary>
    private static bool get_boost_is_valid(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return false;
        }

        return SaveSystem.get_bool(SAVE_KEY_IS_VALID[lineage_type], false);
    }

    /// <summary>
    /// Linear in level. Example: base 3600 and increment 1800 give 3600 + 2 × 1800 = 7200 seconds
    /// at level 2.
    /// </summary>
    private static double get_duration_by_level(int level)
    {
        return ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value + ((double)level * ABVariables.PROFIT_BOOST_UPGRADE_DURATION_INCREMENT.Value);
    }

    private static double get_multiplier_by_level(LineageType lineage_type, int level, bool include_bonus = true)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return 0.0;
        }

        // Upgraded multiplier is 2 plus level times the increment; an increment of 0.5 at level 2
        // gives 3.0.
        double multiplier = MULTIPLIER_BASE + ((double)level * ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_INCREMENT.Value);
        // The tier applies only when its Value beats the upgraded multiplier and the lineage is
        // Active or Available; the two then multiply. Value 4 over 3.0 gives 12, but against 4.5
        // the tier is ignored and 4.5 is returned.
        if (include_bonus && ProfitBoostBonus != null && ProfitBoostBonus.Value > multiplier)
        {
            ProfitBoostBonus.State state = get_bonus_state(lineage_type);
            if (state == ProfitBoostBonus.State.Active || state == ProfitBoostBonus.State.Available)
            {
                return multiplier * ProfitBoostBonus.Value;
            }
        }
        return multiplier;
    }

    private static void select_bonus()
    {
        // Cleared first so that every early return below leaves no tier loaded.
        ProfitBoostBonus = null;

        // The window started more than a day ago, so it is over; the parameterless call starts a
        // new cooldown.
        if (TimeBonusAvailable < Main.CurrentTime - 24 * 60 * 60)
        {
            expire_bonus();
            return;
        }

        // The window has not started, so the states are cleared but the start time is kept.
        if (TimeBonusAvailable > Main.CurrentTime)
        {
            expire_bonus(false);
            return;
        }

        // Tier overrides
        if (DebugBonusTierType >= TierType.Bronze && DebugBonusTierType <= TierType.Platinum)
        {
            // A queued debug tier overrides the saved one and is used up.
            BonusTierType = DebugBonusTierType;
            DebugBonusTierType = TierType.None;
        }

        // When no tier is saved and Statistics reports no bonus yet, the forced tier is used
        // instead of a random draw.
        if (BonusTierType == TierType.None && Statistics.get_num_profit_boost_bonus() == 0 && BonusTierTypeForced >= TierType.Bronze && BonusTierTypeForced <= TierType.Platinum)
        {
            BonusTierType = BonusTierTypeForced;
        }

        ProfitBoostBonus bonus = null;

        // A saved tier, as after a restart inside the same window, is resumed and each lineage
        // keeps its existing state.
        if (BonusTierType >= TierType.Bronze && BonusTierType <= TierType.Platinum)
        {
            // Find yields null when s_bonuses has no entry for that tier, for example when the
            // weight string was rejected.
            bonus = s_bonuses.Find(x => x.TierType == BonusTierType);
        }

        // With no tier to resume, all states are reset to Invalid and a tier is drawn from
        // s_bonuses through WeightedObjectHelper.
        if (bonus == null)
        {
            expire_bonus(false);
            bonus = WeightedObjectHelper.get_random_weighted_entry(s_bonuses);
        }

        // With no tier, or one no better than the base 2.0, the method returns with
        // ProfitBoostBonus null and schedules no expiry.
        if (bonus == null || bonus.Value <= MULTIPLIER_BASE)
        {
            return;
        }

        // Saving the tier lets a restart within the same window resume it instead of drawing
        // again.
        BonusTierType = bonus.TierType;
        ProfitBoostBonus = bonus;

        bool made_available = false;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // Only Invalid lineages become Available, so a resumed window keeps its Active and
            // Expired ones. After a fresh draw every state is Invalid, so all of them become
            // Available.
            if (get_bonus_state(lineage_type) == ProfitBoostBonus.State.Invalid)
            {
                set_bonus_state(lineage_type, ProfitBoostBonus.State.Available);
                made_available = true;
            }
        }

        // The first time the player qualifies, force an increase in bonus.  This should help ensure
        // a positive first impression.
        if (made_available && Statistics.get_num_profit_boost_bonus() == 0)
        {
            // Each window offered before the first recorded bonus raises the forced tier one step;
            // past Platinum it becomes None and forcing stops.
            if (BonusTierTypeForced < TierType.Platinum)
            {
                BonusTierTypeForced = BonusTierTypeForced + 1;
            }
            else
            {
                BonusTierTypeForced = TierType.None;
            }
        }

        // Expiry is timed from the saved start, so a resumed window only gets the part of its 24
        // hours that is left.
        wait_to_call(expire_bonus, ref s_coroutine_bonus_expiration, (float)SecondsRemainingBonus);

        if (on_profit_boost_bonus_available_event != null)
        {
            on_profit_boost_bonus_available_event();
        }
    }

    /// <summary>
    /// Invalid has no key, so the write is skipped.
    /// </summary>
    private static void set_bonus_state(LineageType lineage_type, ProfitBoostBonus.State state)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }

        SaveSystem.set_enum(SAVE_KEY_BONUS_STATE[lineage_type], state);
    }

    private static void set_boost_is_valid(LineageType lineage_type, bool is_valid)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }
        SaveSystem.set_bool(SAVE_KEY_IS_VALID[lineage_type], is_valid);
    }

    private static void set_upgrade_level_duration(LineageType lineage_type, int level)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }

        // Clamped to 0 through the AB maximum, so int.MaxValue stores the maximum and a negative
        // level stores 0.
        SaveSystem.set_int(SAVE_KEY_UPGRADE_LEVEL_DURATION[lineage_type], Mathf.Clamp(level, 0, ABVariables.PROFIT_BOOST_UPGRADE_DURATION_MAX_LEVEL.Value));

        TimedEffect income_multiplier_effect = s_income_multiplier_effect[lineage_type];
        // A running boost gains one duration increment on the spot, and the coroutine restarts to
        // wait for the later end. A stopped boost simply uses the longer duration on its next
        // activation.
        if (income_multiplier_effect != null && income_multiplier_effect.SecondsRemaining > 0)
        {
            income_multiplier_effect.add_time(ABVariables.PROFIT_BOOST_UPGRADE_DURATION_INCREMENT.Value);
            start_coroutine(boost_expiration_coroutine(), ref s_coroutine_boost_expiration);
        }

        if (on_profit_boost_upgraded_event != null)
        {
            on_profit_boost_upgraded_event(lineage_type);
        }
    }

    private static void set_upgrade_level_multiplier(LineageType lineage_type, int level)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }

        SaveSystem.set_int(SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER[lineage_type], Mathf.Clamp(level, 0, ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_MAX_LEVEL.Value));

        TimedEffect income_multiplier_effect = s_income_multiplier_effect[lineage_type];
        if (income_multiplier_effect != null && income_multiplier_effect.SecondsRemaining > 0)
        {
            // A running boost switches to the new multiplier at once, with its remaining time
            // unchanged.
            income_multiplier_effect.Multiplier = get_multiplier(lineage_type);
        }

        if (on_profit_boost_upgraded_event != null)
        {
            on_profit_boost_upgraded_event(lineage_type);
        }
    }





    // -------------------------------------------------------------------------------------------
    private static IEnumerator boost_expiration_coroutine()
    {
        // Expires boosts one at a time in end order. Each pass waits a frame, caps the times,
        // picks the valid lineage with the least time left, sleeps that long and expires it. The
        // expired lineage is no longer valid, so the next pass takes the one after it.
        LineageType lineage_expiring = LineageType.Invalid;
        for (; ; )
        {
            // All work starts one frame after the coroutine is started.
            yield return null;

            clamp_time();

            // Find shortest remaining time
            const double INF = 60 * 60 * 24 * 7; // 1 week
            // Only times under a week can be chosen, so the loop ends when no valid boost has less
            // than a week left.
            double min_seconds_remaining = INF;
            lineage_expiring = LineageType.Invalid;
            for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
            {
                LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
                if (!get_boost_is_valid(lineage_type))
                {
                    continue;
                }
                var seconds_remaining = get_seconds_remaining(lineage_type);
                if (seconds_remaining < min_seconds_remaining)
                {
                    min_seconds_remaining = seconds_remaining;
                    lineage_expiring = lineage_type;
                }
            }

            // No active boost
            if (lineage_expiring == LineageType.Invalid)
            {
                break;
            }

            // A boost already at 0, for example one that ran out while paused, expires without
            // waiting.
            if (min_seconds_remaining > 0)
            {
                // The sleep length is fixed when it starts. Activations, upgrades and unpausing
                // restart this coroutine so that a changed end time is seen.
                yield return new WaitForSeconds((float)min_seconds_remaining);
            }

            expire_profit_boost(lineage_expiring);
        }

        // Reached only when no watched boost is left to wait on.
        check_daily_reset();

        // A null handle marks the boost timer as idle.
        s_coroutine_boost_expiration = null;
    }

    /// <summary>
    /// Time may have passed during a pause, so the expiry coroutine restarts and one bonus timer is
    /// re-armed: selection while no tier is loaded, expiry while one is.
    /// </summary>
    private static void on_game_unpause_listener()
    {
        start_coroutine(boost_expiration_coroutine(), ref s_coroutine_boost_expiration);

        if (ProfitBoostBonus == null)
        {
            wait_to_call(select_bonus, ref s_coroutine_bonus_selection, (float)SecondsUntilBonusAvailable);
        }
        else
        {
            wait_to_call(expire_bonus, ref s_coroutine_bonus_expiration, (float)SecondsRemainingBonus);
        }
    }

    private static void on_incentivized_reward_granted_listener(ref RewardInfo info)
    {
        // If bonus is active or nothing was rewarded then don't bother
        if (ProfitBoostBonus != null || info.m_reward_amount <= 0)
        {
            return;
        }

        // A reward outside a window restarts the cooldown, putting the next window 3–6 days from
        // now.
        expire_bonus();
    }

    private static void on_product_purchased_listener(ProductBase product, ProductSource source)
    {
        // If bonus is active or no qualifying product was purchased then don't bother
        if (ProfitBoostBonus != null || !(product is ProductIAPCurrencyPremium) && !(product is ProductIAPSubscription))
        {
            return;
        }

        // As with rewards, a premium currency or subscription purchase outside a window restarts
        // the cooldown.
        expire_bonus();
    }





    // -------------------------------------------------------------------------------------------
    static private bool unit_test_SecondsRemainingBonus()
    {
        // The tests expect unset keys to read as their defaults. With a start of 0 the window lies
        // in the past, so nothing remains.
        Unit.test(SecondsRemainingBonus == 0);

        // A start exactly one day ago ends now, giving 0; a start of now leaves the full 86400
        // seconds.
        TimeBonusAvailable = Main.CurrentTime - 24 * 60 * 60;
        Unit.test(SecondsRemainingBonus == 0);

        TimeBonusAvailable = Main.CurrentTime;
        Unit.test(SecondsRemainingBonus == 24 * 60 * 60);

        return true;
    }

    static private bool unit_test_SecondsUntilBonusAvailable()
    {
        // A start one day ahead gives 86400 seconds to wait, and a start one day back gives 0.
        Unit.test(SecondsUntilBonusAvailable == 0);

        TimeBonusAvailable = Main.CurrentTime + 24 * 60 * 60;
        Unit.test(SecondsUntilBonusAvailable == 24 * 60 * 60);

        TimeBonusAvailable = Main.CurrentTime - 24 * 60 * 60;
        Unit.test(SecondsUntilBonusAvailable == 0);

        return true;
    }

    static private bool unit_test_TimeBonusAvailable()
    {
        // Each stored-property test checks the default first, then that written values read back
        // exactly.
        Unit.test(TimeBonusAvailable == 0);

        TimeBonusAvailable = Main.CurrentTime;
        Unit.test(TimeBonusAvailable == Main.CurrentTime);

        TimeBonusAvailable = Main.CurrentTime + 3600;
        Unit.test(TimeBonusAvailable == Main.CurrentTime + 3600);

        return true;
    }

    static private bool unit_test_TimeDailyReset()
    {
        Unit.test(TimeDailyReset == 0);

        TimeDailyReset = Main.CurrentTime;
        Unit.test(TimeDailyReset == Main.CurrentTime);

        TimeDailyReset = Main.CurrentTime + 3600;
        Unit.test(TimeDailyReset == Main.CurrentTime + 3600);

        return true;
    }

    static private bool unit_test_BonusTierType()
    {
        // BonusTierType defaults to None, while BonusTierTypeForced below defaults to Bronze.
        Unit.test(BonusTierType == TierType.None);

        BonusTierType = TierType.Bronze;
        Unit.test(BonusTierType == TierType.Bronze);

        BonusTierType = TierType.Platinum;
        Unit.test(BonusTierType == TierType.Platinum);

        return true;
    }

    static private bool unit_test_BonusTierTypeForced()
    {
        Unit.test(BonusTierTypeForced == TierType.Bronze);

        BonusTierTypeForced = TierType.Silver;
        Unit.test(BonusTierTypeForced == TierType.Silver);

        BonusTierTypeForced = TierType.Platinum;
        Unit.test(BonusTierTypeForced == TierType.Platinum);

        return true;
    }

    static private bool unit_test_setup()
    {
        // After setup every lineage past entry 0 has an effect. Remaining time is expected to lie
        // between 0 and the base duration.
        setup();

        Unit.test(!s_income_multiplier_effect.is_null_or_empty());
        Unit.test(s_income_multiplier_effect.Count == EnumList.LINEAGE_TYPE.Length - 1);
        foreach (KeyValuePair<LineageType, TimedEffect> kv in s_income_multiplier_effect)
        {
            TimedEffect income_multiplier_effect = kv.Value;
            Unit.test(income_multiplier_effect != null);
            Unit.test(income_multiplier_effect.SecondsRemaining >= 0.0);
            Unit.test(income_multiplier_effect.SecondsRemaining <= ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value);
        }

        return true;
    }

    static private bool unit_test_activate_boost()
    {
        // Invalid is ignored and keeps 0 seconds.
        activate_boost(LineageType.Invalid, ProfitBoostSource.CurrencyPremium);
        Unit.test(get_seconds_remaining(LineageType.Invalid) == 0.0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            activate_boost(lineage_type, ProfitBoostSource.CurrencyPremium);
            Unit.test(get_seconds_remaining(lineage_type) != 0.0);

            // The current price is granted and the boost activated again to extend it.
            // activate_boost does not spend it, so time simply stacks.
            PlayerResourceDelta activation_price = get_activation_price();
            PlayerResourceManager.add_amount(activation_price, PlayerResourceSource.UnitTest);
            activate_boost(lineage_type, ProfitBoostSource.CurrencyPremium);
            Unit.test(get_seconds_remaining(lineage_type) != 0.0);
        }

        return true;
    }

    static private bool unit_test_get_activation_price()
    {
        // Without tokens the premium price is returned; after one token is granted, the token
        // delta is.
        Unit.test(get_activation_price() == s_activation_price);
        PlayerResourceManager.add_amount(s_token_profit_boost, PlayerResourceSource.UnitTest);
        Unit.test(get_activation_price() == s_token_profit_boost);
        return true;
    }

    static private bool unit_test_get_bonus_state()
    {
        // Each saved state reads back only while a tier is loaded; with ProfitBoostBonus null the
        // getter reports Invalid.
        Unit.test(get_bonus_state(LineageType.Invalid) == ProfitBoostBonus.State.Invalid);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            for (int j = 0; j < EnumList.PROFIT_BOOST_BONUS_STATE.Length; ++j)
            {
                ProfitBoostBonus.State state = EnumList.PROFIT_BOOST_BONUS_STATE[j];
                SaveSystem.set_enum(SAVE_KEY_BONUS_STATE[lineage_type], state);

                ProfitBoostBonus = null;
                Unit.test(get_bonus_state(lineage_type) == ProfitBoostBonus.State.Invalid);

                ProfitBoostBonus = s_bonuses.first();
                Unit.test(get_bonus_state(lineage_type) == state);
            }
        }

        return true;
    }

    static private bool unit_test_get_duration()
    {
        // Level 0 must equal the base duration exactly, and level 1 must be longer.
        double duration0 = ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value;

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_duration(lineage_type) == duration0);
            set_upgrade_level_duration(lineage_type, 1);
            Unit.test(get_duration(lineage_type) > duration0);
        }

        return true;
    }

    static private bool unit_test_get_duration_next()
    {
        double duration0 = ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_duration_next(lineage_type) > duration0);
        }

        return true;
    }

    static private bool unit_test_get_duration_upgrade_price()
    {
        // Level 0 costs exactly the base price; level 1 must cost more.
        double price_amount = ABVariables.PROFIT_BOOST_UPGRADE_DURATION_PRICE.Value;

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_duration_upgrade_price(lineage_type).Amount == price_amount);
            set_upgrade_level_duration(lineage_type, 1);
            Unit.test(get_duration_upgrade_price(lineage_type).Amount > price_amount);
        }

        return true;
    }

    static private bool unit_test_get_income_bonus()
    {
        // Invalid yields 0, and each real lineage must report a positive bonus for value 1 at time
        // 1.
        Unit.test(get_income_bonus(LineageType.Invalid, 1.0, 1.0) == 0.0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_income_bonus(lineage_type, 1.0, 1.0) > 0.0);
        }

        return true;
    }

    static private bool unit_test_get_multiplier()
    {
        Unit.test(get_multiplier(LineageType.Invalid, true) == 0);

        const double MULTIPLIER0 = MULTIPLIER_BASE;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_multiplier(lineage_type, true) == MULTIPLIER0);
            set_upgrade_level_duration(lineage_type, 1);
            Unit.test(get_duration(lineage_type) > MULTIPLIER0);
        }

        // Opens a window now. With no bonus recorded, select_bonus is expected to load a tier and
        // mark lineages Available, so the multiplier includes it.
        TimeBonusAvailable = Main.CurrentTime;
        select_bonus();

        Unit.test(get_multiplier(LineageType.Invalid, true) == 0.0);
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            set_upgrade_level_duration(lineage_type, 0);
            Unit.test(get_multiplier(lineage_type, true) > MULTIPLIER0);
        }

        return true;
    }

    static private bool unit_test_get_multiplier_next()
    {
        const double MULTIPLIER0 = MULTIPLIER_BASE;
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_multiplier_next(lineage_type) > MULTIPLIER0);
        }

        return true;
    }

    static private bool unit_test_get_multiplier_upgrade_price()
    {
        double amount = ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_PRICE.Value;

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_multiplier_upgrade_price(lineage_type).Amount == amount);
            set_upgrade_level_multiplier(lineage_type, 1);
            Unit.test(get_multiplier_upgrade_price(lineage_type).Amount > amount);
        }

        return true;
    }

    static private bool unit_test_get_num_additions_done()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_additions_done(lineage_type) == 0);
            SaveSystem.set_int(SAVE_KEY_NUM_ADDITIONS[lineage_type], i);
            Unit.test(get_num_additions_done(lineage_type) == i);
            // A reset time of 0 is already due, so the getter's check_daily_reset zeroes every
            // counter before reading.
            TimeDailyReset = 0;
            Unit.test(get_num_additions_done(lineage_type) == 0);
        }

        return true;
    }

    static private bool unit_test_get_num_additions_remaining()
    {
        int num_max = ABVariables.PROFIT_BOOST_MAX_ADDITIONS.Value;
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // Remaining starts at the AB cap, drops by the stored count, and returns to the cap
            // after the forced reset.
            Unit.test(get_num_additions_remaining(lineage_type) == num_max);
            SaveSystem.set_int(SAVE_KEY_NUM_ADDITIONS[lineage_type], i);
            Unit.test(get_num_additions_remaining(lineage_type) == num_max - i);
            TimeDailyReset = 0;
            Unit.test(get_num_additions_remaining(lineage_type) == num_max);
        }

        return true;
    }

    static private bool unit_test_get_num_purchases_made()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_purchases_made(lineage_type) == 0);
            SaveSystem.set_int(SAVE_KEY_NUM_PURCHASES[lineage_type], i);
            Unit.test(get_num_purchases_made(lineage_type) == i);
            TimeDailyReset = 0;
            Unit.test(get_num_purchases_made(lineage_type) == 0);
        }

        return true;
    }

    static private bool unit_test_get_num_purchases_remaining()
    {
        int num_max = ABVariables.PROFIT_BOOST_MAX_PURCHASES.Value;
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_purchases_remaining(lineage_type) == num_max);
            SaveSystem.set_int(SAVE_KEY_NUM_PURCHASES[lineage_type], i);
            Unit.test(get_num_purchases_remaining(lineage_type) == num_max - i);
            TimeDailyReset = 0;
            Unit.test(get_num_purchases_remaining(lineage_type) == num_max);
        }

        return true;
    }

    static private bool unit_test_get_num_tokens_used()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_tokens_used(lineage_type) == 0);
            SaveSystem.set_int(SAVE_KEY_NUM_TOKENS[lineage_type], i);
            Unit.test(get_num_tokens_used(lineage_type) == i);
            TimeDailyReset = 0;
            Unit.test(get_num_tokens_used(lineage_type) == 0);
        }

        return true;
    }

    static private bool unit_test_get_num_tokens_remaining()
    {
        int num_max = ABVariables.PROFIT_BOOST_MAX_TOKENS.Value;
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_tokens_remaining(lineage_type) == num_max);
            SaveSystem.set_int(SAVE_KEY_NUM_TOKENS[lineage_type], i);
            Unit.test(get_num_tokens_remaining(lineage_type) == num_max - i);
            TimeDailyReset = 0;
            Unit.test(get_num_tokens_remaining(lineage_type) == num_max);
        }

        return true;
    }

    static private bool unit_test_get_num_videos_watched()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_videos_watched(lineage_type) == 0);
            SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS[lineage_type], i);
            Unit.test(get_num_videos_watched(lineage_type) == i);
            TimeDailyReset = 0;
            Unit.test(get_num_videos_watched(lineage_type) == 0);
        }

        return true;
    }

    static private bool unit_test_get_num_videos_remaining()
    {
        int num_max = ABVariables.PROFIT_BOOST_MAX_VIDEOS.Value;
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_videos_remaining(lineage_type) == num_max);
            SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS[lineage_type], i);
            Unit.test(get_num_videos_remaining(lineage_type) == num_max - i);
            TimeDailyReset = 0;
            Unit.test(get_num_videos_remaining(lineage_type) == num_max);
        }

        return true;
    }

    static private bool unit_test_get_seconds_remaining()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_seconds_remaining(lineage_type) == 0.0);
            // A token is granted and used, so a fresh lineage then has exactly the base duration.
            PlayerResourceManager.add_amount(s_token_profit_boost, PlayerResourceSource.UnitTest);
            activate_boost(lineage_type, ProfitBoostSource.TokenProfitBoost);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_seconds_remaining(lineage_type) == 0.0);
            }
            else
            {
                Unit.test(get_seconds_remaining(lineage_type) == ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value);
            }
        }

        return true;
    }

    static private bool unit_test_get_time_end()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(!is_expiring(lineage_type));
            PlayerResourceManager.add_amount(s_token_profit_boost, PlayerResourceSource.UnitTest);
            activate_boost(lineage_type, ProfitBoostSource.TokenProfitBoost);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_time_end(lineage_type) == 0.0);
            }
            else
            {
                // Expects the end to equal now plus the base duration, with Main.CurrentTime
                // unchanged during the test.
                Unit.test(get_time_end(lineage_type) == Main.CurrentTime + ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value);
            }
        }

        return true;
    }

    static private bool unit_test_get_upgrade_level_duration()
    {
        Unit.test(get_upgrade_level_duration(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_upgrade_level_duration(lineage_type) == 0);
            SaveSystem.set_int(SAVE_KEY_UPGRADE_LEVEL_DURATION[lineage_type], i);
            Unit.test(get_upgrade_level_duration(lineage_type) == i);
        }

        return true;
    }

    static private bool unit_test_get_upgrade_level_multiplier()
    {
        Unit.test(get_upgrade_level_multiplier(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_upgrade_level_multiplier(lineage_type) == 0);
            SaveSystem.set_int(SAVE_KEY_UPGRADE_LEVEL_MULTIPLIER[lineage_type], i);
            Unit.test(get_upgrade_level_multiplier(lineage_type) == i);
        }

        return true;
    }

    static private bool unit_test_is_expiring()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(!is_expiring(lineage_type));
            PlayerResourceManager.add_amount(s_token_profit_boost, PlayerResourceSource.UnitTest);
            activate_boost(lineage_type, ProfitBoostSource.TokenProfitBoost);

            Unit.test(!is_expiring(lineage_type));

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(!is_expiring(lineage_type));
            }
            else
            {
                Unit.test(is_expiring(lineage_type));
            }
        }

        return true;
    }

    static private bool unit_test_is_upgrade_duration_max()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!is_upgrade_duration_max(lineage_type));
            set_upgrade_level_duration(lineage_type, i);
            Unit.test(!is_upgrade_duration_max(lineage_type));
            // int.MaxValue is clamped to the AB maximum, which must then count as maxed.
            set_upgrade_level_duration(lineage_type, int.MaxValue);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(!is_upgrade_duration_max(lineage_type));
            }
            else
            {
                Unit.test(is_upgrade_duration_max(lineage_type));
            }
        }

        return true;
    }

    static private bool unit_test_is_upgrade_multiplier_max()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!is_upgrade_multiplier_max(lineage_type));
            set_upgrade_level_multiplier(lineage_type, i);
            Unit.test(!is_upgrade_multiplier_max(lineage_type));
            set_upgrade_level_multiplier(lineage_type, int.MaxValue);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(!is_upgrade_multiplier_max(lineage_type));
            }
            else
            {
                Unit.test(is_upgrade_multiplier_max(lineage_type));
            }
        }

        return true;
    }

    static private bool unit_test_upgrade_duration()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // Two upgrades from level 0 give level 2; Invalid stays at 0.
            upgrade_duration(lineage_type);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_upgrade_level_duration(lineage_type) == 0);
            }
            else
            {
                Unit.test(get_upgrade_level_duration(lineage_type) == 1);
            }

            upgrade_duration(lineage_type);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_upgrade_level_duration(lineage_type) == 0);
            }
            else
            {
                Unit.test(get_upgrade_level_duration(lineage_type) == 2);
            }
        }

        return true;
    }

    static private bool unit_test_upgrade_multiplier()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            upgrade_multiplier(lineage_type);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_upgrade_level_multiplier(lineage_type) == 0);
            }
            else
            {
                Unit.test(get_upgrade_level_multiplier(lineage_type) == 1);
            }

            upgrade_multiplier(lineage_type);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_upgrade_level_multiplier(lineage_type) == 0);
            }
            else
            {
                Unit.test(get_upgrade_level_multiplier(lineage_type) == 2);
            }
        }

        return true;
    }





    // -------------------------------------------------------------------------------------------
    static private bool unit_test_on_stop_all_coroutines()
    {
        // After on_unit_test_start_listener stops all coroutines, both expiry handles must be
        // null.
        Unit.test(s_coroutine_bonus_expiration == null);
        Unit.test(s_coroutine_boost_expiration == null);
        return true;
    }

    static private bool unit_test_check_daily_reset()
    {
        // The default reset time 0 is due, so the first call sets it to Main.Midnight.
        check_daily_reset();
        Unit.test(TimeDailyReset == Main.Midnight);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_num_additions_done(lineage_type) == 0);
            Unit.test(get_num_purchases_made(lineage_type) == 0);
            Unit.test(get_num_tokens_used(lineage_type)    == 0);
            Unit.test(get_num_videos_watched(lineage_type) == 0);

            SaveSystem.set_int(SAVE_KEY_NUM_ADDITIONS[lineage_type], i);
            SaveSystem.set_int(SAVE_KEY_NUM_PURCHASES[lineage_type], i);
            SaveSystem.set_int(SAVE_KEY_NUM_TOKENS[lineage_type], i);
            SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS[lineage_type], i);
            // A second call before the reset time leaves the stored counts untouched.
            check_daily_reset();

            Unit.test(get_num_additions_done(lineage_type) == i);
            Unit.test(get_num_purchases_made(lineage_type) == i);
            Unit.test(get_num_tokens_used(lineage_type)    == i);
            Unit.test(get_num_videos_watched(lineage_type) == i);

            TimeDailyReset = 0;
            check_daily_reset();

            Unit.test(get_num_additions_done(lineage_type) == 0);
            Unit.test(get_num_purchases_made(lineage_type) == 0);
            Unit.test(get_num_tokens_used(lineage_type)    == 0);
            Unit.test(get_num_videos_watched(lineage_type) == 0);
        }

        return true;
    }

    static private bool unit_test_clamp_time()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            double duration = get_duration(lineage_type);
            double max_time_seconds_remaining = duration + (duration * ABVariables.PROFIT_BOOST_MAX_ADDITIONS.Value);
            // One hour stays below the cap and is kept; a year is cut to duration × (1 + allowed
            // additions).
            s_income_multiplier_effect[lineage_type].add_time(60 * 60);
            clamp_time();
            Unit.test(s_income_multiplier_effect[lineage_type].SecondsRemaining == 60 * 60);
            s_income_multiplier_effect[lineage_type].add_time(60 * 60 * 24 * 365);
            clamp_time();
            Unit.test(s_income_multiplier_effect[lineage_type].SecondsRemaining == max_time_seconds_remaining);
        }

        return true;
    }

    static private bool unit_test_expire_bonus()
    {
        BonusTierType = TierType.Bronze;
        ProfitBoostBonus = s_bonuses.first();
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Active);
        }

        // expire_bonus(false) leaves the start time at its default 0.
        expire_bonus(false);

        Unit.test(TimeBonusAvailable == 0);
        Unit.test(BonusTierType == TierType.None);
        Unit.test(ProfitBoostBonus == null);
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_bonus_state(lineage_type) == ProfitBoostBonus.State.Invalid);
        }

        // The bounds of 3 to 7 days contain every whole-day cooldown of 3 to 6 days that
        // Random.Range can produce.
        expire_bonus(true);
        Unit.test(TimeBonusAvailable >= Main.CurrentTime + 86400 * BONUS_COOLDOWN_DAYS_MIN);
        Unit.test(TimeBonusAvailable <= Main.CurrentTime + 86400 * BONUS_COOLDOWN_DAYS_MAX);

        return true;
    }

    static private bool unit_test_expire_profit_boost()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // With no tier loaded the state reads Invalid, so Available never turns Expired; with
            // a tier loaded, Active does.
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Available);
            expire_profit_boost(lineage_type);
            Unit.test(!get_boost_is_valid(lineage_type));
            Unit.test(get_bonus_state(lineage_type) != ProfitBoostBonus.State.Expired);

            ProfitBoostBonus = s_bonuses.first();
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Active);
            expire_profit_boost(lineage_type);
            Unit.test(get_bonus_state(lineage_type) == ProfitBoostBonus.State.Expired);
        }

        return true;
    }

    static private bool unit_test_get_boost_is_valid()
    {
        Unit.test(!get_boost_is_valid(LineageType.Invalid));
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!get_boost_is_valid(lineage_type));
            set_boost_is_valid(lineage_type, true);
            Unit.test(get_boost_is_valid(lineage_type));
            set_boost_is_valid(lineage_type, false);
            Unit.test(!get_boost_is_valid(lineage_type));
        }

        return true;
    }

    static private bool unit_test_get_duration_by_level()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            Unit.test(get_duration_by_level(i) == ABVariables.PROFIT_BOOST_UPGRADE_DURATION_BASE.Value + ((double)i * ABVariables.PROFIT_BOOST_UPGRADE_DURATION_INCREMENT.Value));
        }

        return true;
    }

    static private bool unit_test_get_multiplier_by_level()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_multiplier_by_level(lineage_type, i, true) == 0.0);
            }
            else
            {
                // Expected values are 2 plus i times the increment without the tier, then that
                // value times the tier Value once the state is Active.
                Unit.test(get_multiplier_by_level(lineage_type, i, true) == 2.0 + ((double)i * ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_INCREMENT.Value));
            }

            ProfitBoostBonus = s_bonuses.first();
            set_bonus_state(lineage_type, ProfitBoostBonus.State.Invalid);
            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_multiplier_by_level(lineage_type, i, true) == 0.0);
            }
            else
            {
                Unit.test(get_multiplier_by_level(lineage_type, i, true) == 2.0 + ((double)i * ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_INCREMENT.Value));
            }

            set_bonus_state(lineage_type, ProfitBoostBonus.State.Active);
            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_multiplier_by_level(lineage_type, i, true) == 0.0);
            }
            else
            {
                Unit.test(get_multiplier_by_level(lineage_type, i, true) == (2.0 + ((double)i * ABVariables.PROFIT_BOOST_UPGRADE_MULTIPLIER_INCREMENT.Value)) * ProfitBoostBonus.Value);
            }
        }

        return true;
    }

    static private bool unit_test_select_bonus()
    {
        // The start of 0 is long past, so a cooldown is set and no tier is loaded.
        select_bonus();
        Unit.test(ProfitBoostBonus == null);
        Unit.test(TimeBonusAvailable > Main.CurrentTime);

        // Pulled bonus
        TimeBonusAvailable = Main.CurrentTime;
        // With the window open now and no bonus recorded, the default forced tier, Bronze, is
        // chosen, its expiry is scheduled and every lineage becomes Available.
        select_bonus();
        Unit.test(ProfitBoostBonus != null);
        Unit.test(ProfitBoostBonus.Value > MULTIPLIER_BASE);
        Unit.test(BonusTierType != TierType.Invalid);
        Unit.test(BonusTierType != TierType.None);
        Unit.test(BonusTierType != TierType.Global);
        Unit.test(BonusTierType == TierType.Bronze);
        Unit.test(s_coroutine_bonus_expiration != null);
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_bonus_state(lineage_type) == ProfitBoostBonus.State.Available);
        }

        return true;
    }

    static private bool unit_test_set_bonus_state()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_bonus_state(lineage_type) == ProfitBoostBonus.State.Invalid);

            for (int j = 0; j < EnumList.PROFIT_BOOST_BONUS_STATE.Length; ++j)
            {
                ProfitBoostBonus.State state = EnumList.PROFIT_BOOST_BONUS_STATE[j];
                ProfitBoostBonus = s_bonuses.first();
                set_bonus_state(lineage_type, state);

                if (lineage_type == LineageType.Invalid)
                {
                    Unit.test(get_bonus_state(lineage_type) == ProfitBoostBonus.State.Invalid);
                }
                else
                {
                    Unit.test(get_bonus_state(lineage_type) == state);
                }
            }
        }

        return true;
    }

    static private bool unit_test_set_boost_is_valid()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!get_boost_is_valid(lineage_type));
            set_boost_is_valid(lineage_type, true);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(!get_boost_is_valid(lineage_type));
            }
            else
            {
                Unit.test(get_boost_is_valid(lineage_type));
            }
        }

        return true;
    }

    static private bool unit_test_set_upgrade_level_duration()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_upgrade_level_duration(lineage_type) == 0);

            set_upgrade_level_duration(lineage_type, i);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_upgrade_level_duration(lineage_type) == 0);
            }
            else
            {
                Unit.test(get_upgrade_level_duration(lineage_type) == i);
            }
        }

        return true;
    }

    static private bool unit_test_set_upgrade_level_multiplier()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_upgrade_level_multiplier(lineage_type) == 0);

            set_upgrade_level_multiplier(lineage_type, i);

            if (lineage_type == LineageType.Invalid)
            {
                Unit.test(get_upgrade_level_multiplier(lineage_type) == 0);
            }
            else
            {
                Unit.test(get_upgrade_level_multiplier(lineage_type) == i);
            }
        }

        return true;
    }





    // -------------------------------------------------------------------------------------------
    static private bool unit_test_boost_expiration_coroutine()
    {
        return true;
    }

    static private bool unit_test_on_game_unpause_listener()
    {
        // Re-arming must leave a boost timer handle set both with no boost and with an active
        // Earth boost.
        on_game_unpause_listener();
        Unit.test(s_coroutine_boost_expiration != null);

        PlayerResourceManager.add_amount(s_token_profit_boost, PlayerResourceSource.UnitTest);
        activate_boost(LineageType.Earth, ProfitBoostSource.TokenProfitBoost);

        on_game_unpause_listener();
        Unit.test(s_coroutine_boost_expiration != null);

        return true;
    }

    static private bool unit_test_on_incentivized_reward_granted_listener()
    {
        // A start time of 1 serves as a marker; only a cooldown restart would replace it.
        TimeBonusAvailable = 1;
        ProfitBoostBonus = s_bonuses.first();

        // Doesn't cause reset if bonus is active
        RewardInfo info = default(RewardInfo);
        on_incentivized_reward_granted_listener(ref info);
        Unit.test(TimeBonusAvailable == 1);

        // Doesn't cause reset if not rewarded
        ProfitBoostBonus = null;
        on_incentivized_reward_granted_listener(ref info);
        Unit.test(TimeBonusAvailable == 1);

        // Doesn't cause reset if rewarded while bonus is active
        ProfitBoostBonus = s_bonuses.first();
        info = new RewardInfo(null, null, null, false, 1, null, null);
        on_incentivized_reward_granted_listener(ref info);
        Unit.test(TimeBonusAvailable == 1);

        ProfitBoostBonus = null;
        info = new RewardInfo(null, null, null, false, 1, null, null);
        // No tier is loaded and a reward was granted, so the cooldown restarts and the start moves
        // more than a day ahead.
        on_incentivized_reward_granted_listener(ref info);
        Unit.test(TimeBonusAvailable > Main.CurrentTime + 24 * 60 * 60);
        return true;
    }

    static private bool unit_test_on_product_purchased_listener()
    {
        TimeBonusAvailable = 1;
        ProfitBoostBonus = s_bonuses.first();

        // Doesn't cause reset if nothing is purchased
        on_product_purchased_listener(null, ProductSource.UnitTest);
        // A null product matches neither type test, so the listener returns before doing anything.
        Unit.test(TimeBonusAvailable == 1);

        ProfitBoostBonus = null;
        on_product_purchased_listener(null, ProductSource.UnitTest);
        Unit.test(TimeBonusAvailable == 1);

        // Qualifying IAP while bonus is active
        ProfitBoostBonus = s_bonuses.first();
        var product_empire_iap = ProductManager.get_product(ProductIAPCurrencyPremium.Variant.One);
        on_product_purchased_listener(product_empire_iap, ProductSource.UnitTest);
        Unit.test(TimeBonusAvailable == 1);

        // Does not cause reset if purchased but not qualified IAP
        ProfitBoostBonus = null;
        // A soft-currency product is neither a premium IAP nor a subscription, so nothing changes.
        var product_empire_soft = ProductManager.get_product(PlayerResourceType.CurrencyGoldEmpire, ProductStandardPlayerResource.Variant.GoldEmpireSoft);
        on_product_purchased_listener(product_empire_soft, ProductSource.UnitTest);
        Unit.test(TimeBonusAvailable == 1);

        ProfitBoostBonus = null;
        product_empire_iap = ProductManager.get_product(ProductIAPCurrencyPremium.Variant.One);
        on_product_purchased_listener(product_empire_iap, ProductSource.UnitTest);
        // A premium IAP bought while no tier is loaded restarts the cooldown.
        Unit.test(TimeBonusAvailable > Main.CurrentTime + 24 * 60 * 60);

        return true;
    }

    static private void unit_test_add_listener()
    {
        // Removing first keeps a single subscription if this is called more than once.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    static private void unit_test_clear_ab_variables()
    {
    }

    static private void unit_test_set_ab_variables()
    {
    }

    static private void on_unit_test_start_listener()
    {
        // Each test starts with all timers stopped, no tier loaded and no debug tier queued.
        stop_all_coroutines();
        ProfitBoostBonus = null;
        DebugBonusTierType = TierType.None;
    }
}
