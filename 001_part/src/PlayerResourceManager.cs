/*
 * Keeps the player's resource balances in a static map keyed by PlayerResourceType, filled in
 * Awake from the serialized list, and routes gains, spends, patches and queries through guard
 * checks on that map. setup must run after Awake: it subscribes to pause, unpause and
 * premium-change events, raises income multipliers to a floor of 1, reloads the premium history
 * from SaveSystem and starts two coroutines. Gains and spends go through add_amount and
 * remove_amount, whose checks drop invalid, negative or out-of-season input, and spends and
 * has_amount first reconcile the stored amount with Statistics totals in is_amount_valid. Premium
 * currency changes are written into a 100-slot text history that is saved on pause, and large
 * jumps, either in one change or between two poll samples, set a persisted cheater flag. A second
 * coroutine clears per-resource daily counters at each midnight, and the unit-test region at the
 * end exercises these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All runtime state is static, so callers use the class name rather than an instance; the
/// serialized list on the scene object seeds s_resource_map in Awake and is walked again by setup,
/// refresh and the editor helpers.
/// </summary>
public class PlayerResourceManager : MonoBehaviourSingletonTycoon<PlayerResourceManager>
{
    /// <summary>
    /// For a delta of 50 from a source named Shop that leaves a balance of 1200, this gives "+50
    /// from Shop [1200]"; {0} is the delta formatted with N0, {1} the source name from EnumCache
    /// and {2} the balance after the change.
    /// </summary>
    private const string CURRENCY_PREMIUM_TEMPLATE_EARNED = "+{0} from {1} [{2}]";
    /// <summary>
    /// Used when the delta is zero or negative; N0 keeps the minus sign and no plus is added, so a
    /// delta of -30 gives "-30 on Shop [1170]".
    /// </summary>
    private const string CURRENCY_PREMIUM_TEMPLATE_SPENT  = "{0} on {1} [{2}]";

    /// <summary>
    /// Keys under which SaveSystem persists the joined history text, the cheater flag and the daily
    /// reset time.
    /// </summary>
    private const string SAVE_KEY_CURRENCY_PREMIUM_HISTORY = "PlayerResourceManager::CurrencyPremiumHistory";
    private const string SAVE_KEY_IS_CURRENCY_PREMIUM_CHEATER = "PlayerResourceManager::IsCurrencyPremiumCheater";
    private const string SAVE_KEY_TIME_FREE_CURRENCY_LIMIT_RESET = "PlayerResourceManager::TimeDailyCurrencyReset";

    /// <summary>
    /// A single premium change at least this large in on_currency_premium_changed_listener, or a
    /// rise at least this large between two samples in poll_coroutine, sets the cheater flag.
    /// </summary>
    private const double CURRENCY_PREMIUM_THRESHOLD = 29962.353;
    /// <summary>
    /// Capacity of s_currency_premium_history; once the write index reaches the last slot, older
    /// entries are shifted out instead of the array growing.
    /// </summary>
    private const int NUM_CURRENCY_PREMIUM_HISTORY = 100;

    /// <summary>
    /// Inspector-assigned resources; Awake copies them into s_resource_map, and setup and refresh
    /// walk the list through Data.
    /// </summary>
    [SerializeField] private List<PlayerResource> m_resources;

    /// <summary>
    /// Shared lookup for every call; a type is valid only if Awake registered it here. Nothing in
    /// this class clears the map, so entries from an earlier Awake stay, and a later resource with
    /// the same type overwrites the earlier one.
    /// </summary>
    private static Dictionary<PlayerResourceType, PlayerResource> s_resource_map = new Dictionary<PlayerResourceType, PlayerResource>();
    /// <summary>
    /// Handles written through start_coroutine by ref; on_stop_all_coroutines clears only the
    /// daily-reset handle.
    /// </summary>
    private static Coroutine s_coroutine_poll;
    private static Coroutine s_coroutine_reset_daily_currency;
    /// <summary>
    /// Fixed-size array of formatted premium entries with null unused slots, paired with the index
    /// of the next slot to write; load_currency_premium_history rebuilds both.
    /// </summary>
    private static string[] s_currency_premium_history;
    private static int s_currency_premium_history_index;

    /// <summary>
    /// Raised by patch_amount only when its send_event argument is true, and carries the new
    /// absolute amount rather than the change.
    /// </summary>
    public static event Action<PlayerResourceType, double> on_player_resource_patch_event = null;

    /// <summary>
    /// Only ever set to true in this class; reads default to false when no value has been saved.
    /// </summary>
    public static bool IsCurrencyPremiumCheater
    {
        get { return SaveSystem.get_bool(SAVE_KEY_IS_CURRENCY_PREMIUM_CHEATER, false); }
        private set { SaveSystem.set_bool(SAVE_KEY_IS_CURRENCY_PREMIUM_CHEATER, value); }
    }

    /// <summary>
    /// Saved time that reset_daily_currency_coroutine compares with Main.CurrentTime and
    /// Main.InstallTime; it reads as 0 before anything is saved.
    /// </summary>
    public static double TimeDailyCurrencyReset
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_FREE_CURRENCY_LIMIT_RESET, 0); }
        private set { SaveSystem.set_double(SAVE_KEY_TIME_FREE_CURRENCY_LIMIT_RESET, value); }
    }

    /// <summary>
    /// Sets up the manager.
    /// </summary>
    public static void setup()
    {
        // add_listeners removes any earlier subscription first, so repeated setup calls leave one
        // subscription per handler.
        add_listeners();

        // setup relies on Awake having filled s_resource_map, because the checks and later calls
        // look resources up in the map rather than in this list.
        List<PlayerResource> resources = Data.m_resources;
        for (int i = 0; i < resources.Count; ++i)
        {
            PlayerResource pr = Data.m_resources[i];
            pr.setup();

            // Income multipliers below 1 are patched up to 1; add_amount treats an amount of
            // exactly 1 specially and absorbs it into the first gain, as traced there.
            if (PlayerResourceManager.is_income_multiplier(pr.PlayerResourceType)
                && pr.Amount < 1f)
                pr.patch_amount(1);
        }

        // Loading replaces the history array and resets its index, so premium entries recorded
        // before this line are discarded.
        load_currency_premium_history();

        // The handles are stored through ref so on_stop_all_coroutines and the unit tests can
        // inspect or clear them; the poll coroutine loops without end.
        start_coroutine(poll_coroutine(), ref s_coroutine_poll);
        start_coroutine(reset_daily_currency_coroutine(), ref s_coroutine_reset_daily_currency);
    }

    /// <summary>
    /// A null delta counts as not a festival currency; each PlayerResourceDelta overload below uses
    /// the same null guard before deferring to the type overload.
    /// </summary>
    public static bool is_currency_festival(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_currency_festival(player_resource.PlayerResourceType);
    }

    public static bool is_currency_festival(PlayerResourceType player_resource_type)
    {
        // Membership is an explicit case list, so a new festival currency has to be added here;
        // unit_test_is_currency_festival checks this list against the CurrencyFestival name prefix
        // for every type.
        switch (player_resource_type)
        {
            case PlayerResourceType.CurrencyFestivalEaster:
            case PlayerResourceType.CurrencyFestivalSummer:
            case PlayerResourceType.CurrencyFestivalMotoCity:
            case PlayerResourceType.CurrencyFestivalHalloween:
            case PlayerResourceType.CurrencyFestivalThanksgiving:
            case PlayerResourceType.CurrencyFestivalChristmas:
            case PlayerResourceType.CurrencyFestivalCapitalistHill:
            case PlayerResourceType.CurrencyFestivalSuperBowl:

            case PlayerResourceType.CurrencyFestivalValentines:
            case PlayerResourceType.CurrencyFestivalStPatricks:
            case PlayerResourceType.CurrencyFestivalSpring:
            case PlayerResourceType.CurrencyFestivalFathersDay:
            case PlayerResourceType.CurrencyFestivalIndependenceDay:
            case PlayerResourceType.CurrencyFestivalLaborDay:
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_currency_prestige(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_currency_prestige(player_resource.PlayerResourceType);
    }

    /// <summary>
    /// Like the soft, income multiplier and quest checks below, this is a fixed case list that its
    /// unit test compares against the enum name prefix.
    /// </summary>
    public static bool is_currency_prestige(PlayerResourceType player_resource_type)
    {
        switch (player_resource_type)
        {
            case PlayerResourceType.CurrencyPrestigeA:
            case PlayerResourceType.CurrencyPrestigeB:
            case PlayerResourceType.CurrencyPrestigeC:
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_currency_soft(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_currency_soft(player_resource.PlayerResourceType);
    }

    public static bool is_currency_soft(PlayerResourceType player_resource_type)
    {
        switch (player_resource_type)
        {
            case PlayerResourceType.CurrencySoftA:
            case PlayerResourceType.CurrencySoftB:
            case PlayerResourceType.CurrencySoftC:
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_incentivized(PlayerResourceSource player_resource_type)
    {
        // Returns true for the eight listed Video sources and the two third-party sources; every
        // other source, including Product ones, returns false. Its unit test checks only the
        // positive cases.
        switch (player_resource_type)
        {
            case PlayerResourceSource.VideoEvent:
            case PlayerResourceSource.VideoExchange:
            case PlayerResourceSource.VideoFestival:
            case PlayerResourceSource.VideoFortuneWheel:
            case PlayerResourceSource.VideoNEC:
            case PlayerResourceSource.VideoOfflineIncome:
            case PlayerResourceSource.VideoRewardVault:
            case PlayerResourceSource.VideoVIP:
            
            // Unlike other video types, these come from third parties.
            case PlayerResourceSource.IronSource:
            case PlayerResourceSource.Tapjoy:  
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_income_multiplier(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_income_multiplier(player_resource.PlayerResourceType);
    }

    public static bool is_income_multiplier(PlayerResourceType player_resource_type)
    {
        switch (player_resource_type)
        {
            case PlayerResourceType.IncomeMultiplierA:
            case PlayerResourceType.IncomeMultiplierB:
            case PlayerResourceType.IncomeMultiplierC:
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_product(PlayerResourceSource source)
    {
        // The listed sources must match every source whose name starts with Product, which
        // unit_test_is_product enforces.
        switch (source)
        {
            case PlayerResourceSource.ProductGacha:
            case PlayerResourceSource.ProductGoldEmpire:
            case PlayerResourceSource.ProductInterstitial:
            case PlayerResourceSource.ProductShop:
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the type is a quest type.
    /// </summary>
    public static bool is_quest(PlayerResource player_resource)
    {
        return player_resource != null
               && is_quest(player_resource.PlayerResourceType);
    }

    /// <summary>
    /// Returns true if the type is a quest type.
    /// </summary>
    public static bool is_quest(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_quest(player_resource.PlayerResourceType);
    }

    /// <summary>
    /// Returns true if the type is a quest type.
    /// </summary>
    public static bool is_quest(PlayerResourceType player_resource_type)
    {
        // TokenQuest and TokenQuestRefresh are listed here and in is_token, so a type can be both
        // a quest and a token.
        switch (player_resource_type)
        {
            case PlayerResourceType.QuestPoint:
            case PlayerResourceType.TokenQuest:
            case PlayerResourceType.TokenQuestRefresh:
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the type is a token type.
    /// </summary>
    public static bool is_token(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_token(player_resource.PlayerResourceType);
    }

    /// <summary>
    /// Returns true if the type is a token type.
    /// </summary>
    public static bool is_token(PlayerResourceType player_resource_type)
    {
        // Token membership includes the quest tokens and the three gacha tokens, so is_token is
        // true for every type is_token_gacha accepts.
        switch (player_resource_type)
        {
            case PlayerResourceType.TokenPrestige:
            case PlayerResourceType.TokenProfitBoost:
            case PlayerResourceType.TokenQuest:
			case PlayerResourceType.TokenQuestRefresh:
            
            // In the spirit of the term "token," these currencies were "won" at minigames.
            // Note: we don't use current naming conventions for these currencies, as they're saved directly to user's devices.
            // Changing these naming conventions would create a lot of unnecessary work, and player save/goal would break.
		    case PlayerResourceType.TokenProductCurrencySoft:
		    case PlayerResourceType.TokenFortuneWheel:
            
            // Same situation as above, though are technically GachaMachineActivatable 
		    case PlayerResourceType.TokenGachaBronze:
		    case PlayerResourceType.TokenGachaSilver:
		    case PlayerResourceType.TokenGachaGold:
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true if the type is a token gacha type.
    /// </summary>
    public static bool is_token_gacha(PlayerResourceDelta player_resource)
    {
        return player_resource != null
               && is_token_gacha(player_resource.PlayerResourceType);
    }

    /// <summary>
    /// Returns true if the type is a token gacha type.
    /// </summary>
    public static bool is_token_gacha(PlayerResourceType player_resource_type)
    {
        switch (player_resource_type)
        {
            case PlayerResourceType.TokenGachaBronze:
            case PlayerResourceType.TokenGachaSilver:
            case PlayerResourceType.TokenGachaGold:
		    {
			    return true;
		    }
		}

		return false;
	}

    /// <summary>
    /// Turns saved or configured text into a type, returning Invalid for null, empty or unmatched
    /// text. Enum.Parse is called case-insensitively and also accepts numeric text, so the legacy
    /// switch below runs only when parsing throws, and its names must match exactly in case.
    /// </summary>
    public static PlayerResourceType get_player_resource_type(string player_resource_string)
    {
        // Note: can be null.
        if (string.IsNullOrEmpty(player_resource_string))
            return PlayerResourceType.Invalid;

        try
        {
            return (PlayerResourceType) Enum.Parse(typeof(PlayerResourceType), player_resource_string, true);
        }
        catch (Exception)
        {
            // Reached only after a parse failure; "CurrencySoft" then maps to CurrencySoftA and
            // the six older gacha, prestige, profit boost and quest names map to their token
            // types.
            switch (player_resource_string)
            {
                case "CurrencySoft":
                    return PlayerResourceType.CurrencySoftA;

                // Quests refactor -> these quests were never reported in prod (as the code path was not exercised).
                // While a proper saving solution would be to save them as GachaMachineActivatable,
                // we have no need for this right now.
                case "GachaSoftOneFive":    return PlayerResourceType.TokenGachaBronze;
                case "GachaPremiumOneFive": return PlayerResourceType.TokenGachaSilver;
                case "GachaPremiumThreeFive": return PlayerResourceType.TokenGachaGold;
                case "PrestigeWithoutReset":return PlayerResourceType.TokenPrestige;
                case "ProfitBoostRefill": return PlayerResourceType.TokenProfitBoost;
                case "QuestCompletion": return PlayerResourceType.TokenQuest;
            }
        }

        // Also reached when the catch finds no legacy name, so unknown text never throws out of
        // this method.
        return PlayerResourceType.Invalid;
    }

    /// <summary>
    /// Adds the given amount to the player resource.
    /// </summary>
    public static void add_amount(List<PlayerResourceDelta> list, PlayerResourceSource source)
    {
        // A null list is ignored; each delta is applied on its own, so one rejected entry does not
        // stop the rest.
        if (list == null)
            return;

        for (int i = 0; i < list.Count; ++i)
            add_amount(list[i], source);
    }

    /// <summary>
    /// Adds the given amount to the player resource.
    /// </summary>
    public static void add_amount(PlayerResourceDelta player_resource_delta, PlayerResourceSource source)
    {
        // A null delta is ignored, matching the list overload above.
        if (player_resource_delta != null)
            add_amount(player_resource_delta.PlayerResourceType, player_resource_delta.Amount, source);
    }

    /// <summary>
    /// Adds the given amount to the player resource.
    /// </summary>
    public static void add_amount(PlayerResourceType player_resource_type, double delta, PlayerResourceSource source)
    {
        // Each guard silently drops the call, in this order: zero delta, a type not in
        // s_resource_map, a negative delta, and a festival currency other than
        // FestivalManager.ActiveCurrencyFestival. Decreases have to go through remove_amount
        // instead.
        if (delta == 0d)
            return;

        if (!is_valid(player_resource_type))
            return;

        if (delta < 0d)
            return;

        if (is_currency_festival(player_resource_type) && player_resource_type != FestivalManager.ActiveCurrencyFestival)
            return;

        // An income multiplier at exactly 1 has that 1 absorbed into the gain: at 1, adding 2
        // passes 1 to change_amount and leaves 2; at 2, adding 10 leaves 12; at 0 after
        // remove_all, adding 1 gives 1. Adding 1 at 1 passes a delta of 0.
        if (is_income_multiplier(player_resource_type))
            delta -= (get_amount(player_resource_type) == 1d ? 1 : 0);

        // The source travels with the change; the unit tests expect LuckyEvent and Tap sources to
        // raise AmountDailyLuckyEvent and AmountDailyTap.
        s_resource_map[player_resource_type].change_amount(delta, source);
    }

    /// <summary>
    /// Removes all of the given amount from the player resource.
    /// </summary>
    public static bool remove_amount(PlayerResourceType player_resource_type, double delta, PlayerResourceSource source)
    {
        // Returns false without any change on a zero or negative delta or an unregistered type.
        // is_amount_valid runs before the balance check and may itself patch the amount down, in
        // which case this removal is refused even if the patched amount would cover it.
        if (delta == 0d)
            return false;

        if (!is_valid(player_resource_type))
            return false;

        if (delta < 0)
            return false;

        // is_amount_valid indexes s_resource_map directly, so the is_valid check above must come
        // first.
        if (!is_amount_valid(player_resource_type))
            return false;

        PlayerResource player_resource = s_resource_map[player_resource_type];

        // An insufficient balance leaves the amount unchanged and returns false; there is no
        // partial removal.
        if (player_resource.has_amount(delta))
        {
            player_resource.change_amount(-delta, source);
            return true;
        }

        return false;
    }
	
    /// <summary>
    /// Removes all of the given amount from the player resource.
    /// </summary>
    public static bool remove_all(PlayerResourceType player_resource_type, PlayerResourceSource source)
    {
        // The valid check must come before the map index, which would throw for an unregistered
        // type. A zero balance returns false because remove_amount rejects a zero delta.
        if (!is_valid(player_resource_type))
            return false;

        return remove_amount(player_resource_type, s_resource_map[player_resource_type].Amount, source);
    }

    /// <summary>
    /// Fetch the currency premium history.
    /// </summary>
    public static string[] fetch_currency_premium_history()
    {
        // Saving first makes the persisted text match what the caller sees; the returned array is
        // the live buffer, so later premium changes alter it in place.
        save_currency_premium_history();

        return s_currency_premium_history;
    }

    /// <summary>
    /// Like every getter below, an unregistered type reads as 0 instead of throwing.
    /// </summary>
    public static double get_amount(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].Amount;
    }

    public static double get_amount_start(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].AmountStart;
    }

    public static double get_amount_daily_lucky_event(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].AmountDailyLuckyEvent;
    }
    
    public static double get_amount_daily_tap(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].AmountDailyTap;
    }

    /// <summary>
    /// Limits come straight from the resource; an unregistered type reads as a limit of 0.
    /// </summary>
    public static double get_limit_daily_lucky_event(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].LimitDailyLuckyEvent;
    }

    public static double get_limit_daily_tap(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].LimitDailyTap;
    }

    /// <summary>
    /// Reads the resource's own cap; is_amount_maxed and is_any_amount_maxed use the resource's
    /// IsMaxed flag rather than comparing with this here.
    /// </summary>
    public static double get_amount_max(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].AmountMax;
    }

    public static double get_amount_since_prestige(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return 0d;

        return s_resource_map[player_resource_type].AmountSincePrestige;
    }

    /// <summary>
    /// A null delta counts as not affordable.
    /// </summary>
    public static bool has_amount(PlayerResourceDelta data)
    {
        if (data == null)
            return false;

        return has_amount(data.PlayerResourceType, data.Amount);
    }

    public static bool has_amount(PlayerResourceType player_resource_type, double quantity)
    {
        if (!is_valid(player_resource_type))
            return false;

        // A query can change state: for non-soft currencies is_amount_valid may patch the balance
        // down to the Statistics total and report false, so has_amount can fail even when the
        // stored amount covered the quantity.
        return is_amount_valid(player_resource_type) && s_resource_map[player_resource_type].has_amount(quantity);
    }

    public static bool is_amount_maxed(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return false;

        return s_resource_map[player_resource_type].IsMaxed;
    }

    /// <summary>
    /// Scans every registered resource and stops at the first one that reports itself maxed; an
    /// empty map gives false.
    /// </summary>
    public static bool is_any_amount_maxed()
    {
        foreach (KeyValuePair<PlayerResourceType, PlayerResource> kvp in s_resource_map)
            if (kvp.Value.IsMaxed)
                return true;

        return false;
    }

    /// <summary>
    /// Reports the resource's own daily-limit flag; unregistered types are never at the limit.
    /// </summary>
    public static bool is_at_daily_limit_lucky_event(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return false;

        return s_resource_map[player_resource_type].HasReachedDailyLimitLuckyEvent;
    }
    
    public static bool is_at_daily_limit_tap(PlayerResourceType player_resource_type)
    {
        if (!is_valid(player_resource_type))
            return false;

        return s_resource_map[player_resource_type].HasReachedDailyLimitTap;
    }

    public static bool is_valid(PlayerResourceType player_resource_type)
    {
        // Validity means only registration by Awake; every public query and mutation here checks
        // it before indexing the map.
        return s_resource_map.ContainsKey(player_resource_type);
    }

    public static void patch_amount(PlayerResourceType player_resource_type, double amount, bool send_event = false)
    {
        if (!is_valid(player_resource_type))
            return;

        PlayerResource player_resource = s_resource_map[player_resource_type];

        // delta is taken before the patch so the premium history records the change; patching from
        // 120 to 100 logs -20 with source Patch.
        double delta = amount - player_resource.Amount;
        player_resource.patch_amount(amount);

        // Calling the listener directly logs the patch and applies the cheater threshold to an
        // upward patch of that size.
        if (player_resource_type == PlayerResourceType.CurrencyPremium)
            on_currency_premium_changed_listener(player_resource, delta, PlayerResourceSource.Patch);

        // Observers receive the absolute amount, not the delta.
        if (send_event && on_player_resource_patch_event != null)
            on_player_resource_patch_event(player_resource_type, amount);
    }

    public static void refresh()
    {
        // Walks the serialized list, which holds the same objects Awake put into s_resource_map.
        List<PlayerResource> list = Data.m_resources;
        for (int i = 0; i < list.Count; ++i)
            list[i].refresh();
    }

    /// <summary>
    /// Removes all of the resource amount from the player resource.
    /// </summary>
    public static bool remove_amount(PlayerResourceDelta data, PlayerResourceSource source)
    {
        // A null delta is refused with false before any lookup.
        if (data == null)
            return false;

        return remove_amount(data.PlayerResourceType, data.Amount, source);
    }

    /// <summary>
    /// Set the amount for the given resource type.
    /// </summary>
    public static void set_amount(PlayerResourceType player_resource_type, double amount, PlayerResourceSource source)
    {
        // Done as remove_all then add_amount, so the add rules apply: an inactive festival
        // currency ends at 0, and an income multiplier starting from 0 takes the full amount. If
        // remove_all is refused, the amount is added to whatever remains, so 5 left plus 100 gives
        // 105.
        remove_all(player_resource_type, source);
        add_amount(player_resource_type, amount, source);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_reset_all()
    {
        foreach (KeyValuePair<PlayerResourceType, PlayerResource> kvp in s_resource_map)
        {
        }
    }

    /// <summary>
    /// The Conditional attributes drop calls to this method unless DEBUG or UNITY_EDITOR is
    /// defined; it clears daily counters on every registered resource without touching
    /// TimeDailyCurrencyReset.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_reset_daily_currency_amounts()
    {
        foreach (KeyValuePair<PlayerResourceType, PlayerResource> kvp in s_resource_map)
            kvp.Value.reset_amount_daily();
    }

    public override void editor_validate()
    {
        m_resources.ForEach(x =>
        {
        });

        // Sorting by EditorDisplayName only reorders the inspector list; runtime lookups go
        // through s_resource_map keyed by type, so list order does not change which resource a
        // type finds.
        m_resources.Sort((x, y) => x.EditorDisplayName.CompareTo(y.EditorDisplayName));
    }

    /// <summary>
    /// Reads the serialized list from the scene object named "PlayerResourceManager", so it works
    /// in the editor before Awake has filled s_resource_map; it returns false when that object or
    /// its component is missing.
    /// </summary>
    public static bool editor_is_valid(PlayerResourceType player_resource_type)
    {
        GameObject go = GameObject.Find("PlayerResourceManager");
        if (go == null)
            return false;

        PlayerResourceManager prm = go.GetComponent<PlayerResourceManager>();
        if (prm == null)
            return false;

        return prm.m_resources.Find(x => x.PlayerResourceType == player_resource_type) != null;
    }

    protected override void on_stop_all_coroutines()
    {
        // Only the daily-reset handle is cleared; unit_test_on_stop_all_coroutines expects it to
        // be null after coroutines are stopped.
        s_coroutine_reset_daily_currency = null;
    }

    private static void add_listeners()
    {
        // Removing before adding keeps exactly one subscription per handler; removing a handler
        // that was never added is a no-op for C# events.
        remove_listeners();

        Main.on_game_pause_event += on_game_pause_listener;
        Main.on_game_unpause_event += on_game_unpause_listener;

        PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;
    }

    private static void remove_listeners()
    {
        Main.on_game_pause_event -= on_game_pause_listener;
        Main.on_game_unpause_event -= on_game_unpause_listener;

        PlayerResource.on_currency_premium_changed_event -= on_currency_premium_changed_listener;
    }

    /// <summary>
    /// Reconciles a non-soft balance with Statistics totals and returns false after correcting it.
    /// Soft currencies, balances above 1E+13, zero balances and balances at or below max(10,
    /// AmountStart) are accepted without the comparison.
    /// </summary>
    private static bool is_amount_valid(PlayerResourceType player_resource_type)
    {
        if (is_currency_soft(player_resource_type))
            return true;
        PlayerResource player_resource = s_resource_map[player_resource_type];

        if (player_resource.Amount > 1E+13)
        {
            // Too big, not worth thinking about, it's fine
            return true;
        }

        // start is both the small-balance cutoff and the third argument to
        // MathHelper.approximately; with AmountStart 50 any balance up to 50 is accepted, and with
        // AmountStart 0 the cutoff is 10.
        double start = Math.Max(10, player_resource.AmountStart);

        // We could have obtained some money due to luck - this will eventually even out and cause a premium user
        // to have a premium count ending in a lot of 0s.  So we can try to math out if it actually happens though

        if (player_resource.Amount == 0 || player_resource.Amount <= start)
            return true;

        // Worked example: AmountStart 50, acquired 200 and spent 100 give expected 250 and
        // new_amount 150. A stored 5000 is not approximately 150, so new_val is min(max(0, 150),
        // 5000) = 150, the balance is patched to 150 with the event, Statistics receives 100 + 150
        // = 250, and false is returned.
        double expected = Math.Floor(Statistics.get_num_acquired(player_resource_type) + player_resource.AmountStart);
        double spent = Math.Floor(Statistics.get_num_spent(player_resource_type));
        double new_amount = Math.Floor(expected - spent);
        if (!MathHelper.approximately(new_amount, player_resource.Amount, start))
        {
            // The clamp keeps the corrected value between 0 and the current amount, so
            // reconciliation can lower a balance but never raise it.
            double new_val = Math.Min(Math.Max(0, new_amount), player_resource.Amount);

            // Do the patching
            patch_amount(player_resource_type, new_val, true);
            // player_resource.Amount is new_val by now, so Statistics is given spent plus the
            // corrected balance.
            Statistics.patch_player_resource(player_resource_type, spent + player_resource.Amount);
            return false;
        }
        return true;
    }

    private static void save_currency_premium_history()
    {
        // string.Join writes null slots as empty text, so unused slots become empty segments
        // between the separators.
        SaveSystem.set_string(SAVE_KEY_CURRENCY_PREMIUM_HISTORY, string.Join("|", s_currency_premium_history));
    }

    private static void load_currency_premium_history()
    {
        // Resets the index and allocates a fresh array, discarding in-memory entries; with nothing
        // saved, Split yields one empty segment and the index stays 0.
        s_currency_premium_history_index = 0;
        s_currency_premium_history = new string[NUM_CURRENCY_PREMIUM_HISTORY];

        string premium_history = SaveSystem.get_string(SAVE_KEY_CURRENCY_PREMIUM_HISTORY, string.Empty);
        string[] history = premium_history.Split('|');

        // Empty segments, including those left by null slots, are skipped, so loaded entries pack
        // into the front of the array and the index ends at their count.
        foreach (string entry in history)
            if (!string.IsNullOrEmpty(entry))
                s_currency_premium_history[s_currency_premium_history_index++] = entry;
    }

    /// <summary>
    /// Samples the premium balance, waits, and samples again. A rise of at least
    /// CURRENCY_PREMIUM_THRESHOLD during the wait is undone by setting the balance back to the
    /// first sample with source Patch, and the cheater flag is set; smaller rises and any fall are
    /// left alone.
    /// </summary>
    private static IEnumerator poll_coroutine()
    {
        while (true)
        {
            double currency_premium = get_amount(PlayerResourceType.CurrencyPremium);

            yield return GameHelper.WAIT_FOR_SECOND;

            if (get_amount(PlayerResourceType.CurrencyPremium) - currency_premium >= CURRENCY_PREMIUM_THRESHOLD)
            {
                set_amount(PlayerResourceType.CurrencyPremium, currency_premium, PlayerResourceSource.Patch);

                IsCurrencyPremiumCheater = true;
            }
        }
    }

    private static IEnumerator reset_daily_currency_coroutine()
    {
        yield return GameHelper.WAIT_FOR_SECONDS_05;

        // A saved time earlier than install time, including the unsaved default of 0, is replaced
        // with Main.Midnight before the loop starts.
        if (TimeDailyCurrencyReset < Main.InstallTime)
            TimeDailyCurrencyReset = Main.Midnight;

        while (true)
        {
            // While the saved time is still ahead, the coroutine waits Main.SecondsUntilMidnight;
            // when it has already passed, as after the app was closed across midnight, the reset
            // runs at once.
            if (TimeDailyCurrencyReset > Main.CurrentTime)
                yield return new WaitForSeconds((float) Main.SecondsUntilMidnight);
            // The next reset time is saved before the counters are cleared, and each pass yields
            // one frame before checking the time again.
            TimeDailyCurrencyReset = Main.Midnight;

            foreach (KeyValuePair<PlayerResourceType, PlayerResource> kvp in s_resource_map)
                kvp.Value.reset_amount_daily();

            yield return null;
        }
    }

    /// <summary>
    /// Runs from PlayerResource.on_currency_premium_changed_event and directly from patch_amount.
    /// Only a positive delta can reach the threshold, so spending never sets the flag.
    /// </summary>
    private static void on_currency_premium_changed_listener(PlayerResource player_resource
                                                             , double delta, PlayerResourceSource source)
    {
        if (delta >= CURRENCY_PREMIUM_THRESHOLD)
            IsCurrencyPremiumCheater = true;

        // The clamp keeps the index a legal slot before it is used to write.
        s_currency_premium_history_index = Mathf.Clamp(s_currency_premium_history_index, 0, NUM_CURRENCY_PREMIUM_HISTORY - 1);

        // A delta of exactly 0 takes the spent template, producing "0 on ...".
        string entry = string.Format(delta > 0 ? CURRENCY_PREMIUM_TEMPLATE_EARNED : CURRENCY_PREMIUM_TEMPLATE_SPENT
                                      , delta.ToString("N0")
                                      , EnumCache.PLAYER_RESOURCE_SOURCE[source]
                                      , player_resource.Amount);

        // At the last slot, slots 1 to 99 are copied into a new array at 0 to 98, dropping the
        // entry at slot 0; the new entry goes into slot 99 and the index stays there. Otherwise
        // the entry fills the next slot and the index advances.
        if (s_currency_premium_history_index == NUM_CURRENCY_PREMIUM_HISTORY - 1)
        {
            string[] history = new string[NUM_CURRENCY_PREMIUM_HISTORY];
            Array.Copy(s_currency_premium_history, 1, history, 0, NUM_CURRENCY_PREMIUM_HISTORY - 1);
            s_currency_premium_history = history;
            s_currency_premium_history[s_currency_premium_history_index] = entry;
        }
        else
            s_currency_premium_history[s_currency_premium_history_index++] = entry;
    }

    private static void on_game_pause_listener()
    {
        // This and fetch_currency_premium_history are the only places the history is written to
        // SaveSystem.
        save_currency_premium_history();
    }

    private static void on_game_unpause_listener()
    {
        // Restarting the daily reset coroutine on unpause rechecks the saved reset time against
        // the current time, so a midnight passed during the pause triggers a reset on the first
        // pass.
        start_coroutine(reset_daily_currency_coroutine(), ref s_coroutine_reset_daily_currency);
    }

    protected override void Awake()
    {
        base.Awake();

        // Registration happens in Awake, before setup, so is_valid and the getters work only after
        // this has run on the scene instance.
        for (int i = 0; i < m_resources.Count; ++i)
            s_resource_map[m_resources[i].PlayerResourceType] = m_resources[i];
    }

    #region Unit Test

    private static bool unit_test_IsCurrencyPremiumCheater()
    {
        // Assumes a save with no cheater flag, then leaves the flag set for later tests.
        Unit.test(!IsCurrencyPremiumCheater);

        IsCurrencyPremiumCheater = true;

        Unit.test(IsCurrencyPremiumCheater);

        return true;
    }

    private static bool unit_test_TimeDailyCurrencyReset()
    {
        // Assumes no saved reset time, then stores the current time.
        Unit.test(TimeDailyCurrencyReset == 0);

        TimeDailyCurrencyReset = Main.CurrentTime;

        Unit.test(TimeDailyCurrencyReset == Main.CurrentTime);

        return true;
    }

    private static bool unit_test_setup()
    {
        setup();

        // Checks the multiplier floor from setup, that history was allocated, and that the daily
        // reset handle was stored.
        for (int i = 0; i < PlayerResourceManager.Data.m_resources.Count; ++i)
        {
            PlayerResource pr = PlayerResourceManager.Data.m_resources[i];
            if (is_income_multiplier(pr.PlayerResourceType))
                Unit.test(pr.Amount == 1);
        }

        Unit.test(!s_currency_premium_history.is_null_or_empty());
        Unit.test(s_coroutine_reset_daily_currency != null);

        return true;
    }

    private static bool unit_test_is_currency_festival()
    {
        Unit.test(!is_currency_festival(null));
        // Compares the explicit case list with the enum name prefix for every type, so a new
        // CurrencyFestival type missing from the switch fails here.
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(is_currency_festival(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].StartsWith("CurrencyFestival"));
        }

        return true;
    }

    private static bool unit_test_is_currency_prestige()
    {
        Unit.test(!is_currency_prestige(null));
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(is_currency_prestige(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].StartsWith("CurrencyPrestige"));
        }

        return true;
    }

    private static bool unit_test_is_currency_soft()
    {
        Unit.test(!is_currency_soft(null));
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(is_currency_soft(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].StartsWith("CurrencySoft"));
        }

        return true;
    }

    private static bool unit_test_is_incentivized()
    {
        Unit.test(is_incentivized(PlayerResourceSource.VideoEvent));
        Unit.test(is_incentivized(PlayerResourceSource.VideoExchange));
        Unit.test(is_incentivized(PlayerResourceSource.VideoFestival));
        Unit.test(is_incentivized(PlayerResourceSource.VideoFortuneWheel));
        Unit.test(is_incentivized(PlayerResourceSource.VideoNEC));
        Unit.test(is_incentivized(PlayerResourceSource.VideoOfflineIncome));
        Unit.test(is_incentivized(PlayerResourceSource.VideoRewardVault));
        Unit.test(is_incentivized(PlayerResourceSource.VideoVIP));

        Unit.test(is_incentivized(PlayerResourceSource.IronSource));
        Unit.test(is_incentivized(PlayerResourceSource.Tapjoy));

        return true;
    }

    private static bool unit_test_is_income_multiplier()
    {
        Unit.test(!is_income_multiplier(null));
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(is_income_multiplier(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].StartsWith("IncomeMultiplier"));
        }

        return true;
    }

    private static bool unit_test_is_product()
    {
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_SOURCE.Length; ++i)
        {
            PlayerResourceSource type = EnumList.PLAYER_RESOURCE_SOURCE[i];
            Unit.test(is_product(type) == EnumCache.PLAYER_RESOURCE_SOURCE[type].StartsWith("Product"));
        }

        return true;
    }

    private static bool unit_test_is_quest()
    {
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            // Uses Contains rather than a prefix, so every type with Quest anywhere in its name,
            // including TokenQuest and TokenQuestRefresh, must be accepted by is_quest.
            Unit.test(is_quest(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].Contains("Quest"));
        }

        return true;
    }

    private static bool unit_test_is_token()
    {
        Unit.test(!is_token(null));
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            // Every type whose name starts with Token must appear in is_token's switch, including
            // the gacha tokens.
            Unit.test(is_token(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].StartsWith("Token"));
        }

        return true;
    }

    private static bool unit_test_is_token_gacha()
    {
        Unit.test(!is_token_gacha(null));
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(is_token_gacha(type) == EnumCache.PLAYER_RESOURCE_TYPE[type].StartsWith("TokenGacha"));
        }

        return true;
    }

    private static bool unit_test_get_player_resource_type()
    {
        Unit.test(get_player_resource_type(null) == PlayerResourceType.Invalid);

        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            // Round-trips each enum name through get_player_resource_type, which succeeds on the
            // Enum.Parse path.
            Unit.test(get_player_resource_type(EnumCache.PLAYER_RESOURCE_TYPE[type]) == type);
        }

        return true;
    }

    private static bool unit_test_add_amount()
    {
        List<PlayerResourceDelta> list = new List<PlayerResourceDelta>
        {
            new PlayerResourceDelta(PlayerResourceType.CrateKey, 1),
            new PlayerResourceDelta(PlayerResourceType.CurrencyPrestigeA, 1)
        };
        add_amount(list, PlayerResourceSource.UnitTest);
        Unit.test(get_amount(PlayerResourceType.CrateKey) == 1);
        Unit.test(get_amount(PlayerResourceType.CurrencyPrestigeA) == 1);
        remove_all(PlayerResourceType.CrateKey, PlayerResourceSource.UnitTest);
        remove_all(PlayerResourceType.CurrencyPrestigeA, PlayerResourceSource.UnitTest);

        // Starts at index 1 and skips festival currencies, which add_amount ignores unless active.
        // Income multipliers go 1, 2 after adding 2, then 12 after adding 10, because the 1 is
        // absorbed; other types go 1, 3, 13. VIPTime is expected to stay at 0 after a gain.
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];

            if (is_currency_festival(type))
                continue;

            remove_all(type, PlayerResourceSource.UnitTest);
            add_amount(new PlayerResourceDelta(type, 1), PlayerResourceSource.UnitTest);

            if (type == PlayerResourceType.VIPTime)
            {
                Unit.test(get_amount(type) == 0);
            }
            else
            {
                Unit.test(get_amount(type) == 1);
                add_amount(type, 0, PlayerResourceSource.UnitTest);
                Unit.test(get_amount(type) == 1);
                add_amount(type, 2, PlayerResourceSource.UnitTest);
                Unit.test(get_amount(type) == (is_income_multiplier(type) ? 2 : 3));
                add_amount(type, 10, PlayerResourceSource.UnitTest);
                Unit.test(get_amount(type) == (is_income_multiplier(type) ? 12 : 13));
            }
        }

        return true;
    }

    private static bool unit_test_remove_all()
    {
        add_amount(PlayerResourceType.CurrencyPrestigeA, 10, PlayerResourceSource.UnitTest);
        remove_all(PlayerResourceType.CurrencyPrestigeA, PlayerResourceSource.UnitTest);
        Unit.test(get_amount(PlayerResourceType.CurrencyPrestigeA) == 0);

        return true;
    }

    private static bool unit_test_fetch_currency_premium_history()
    {
        string[] history = fetch_currency_premium_history();

        Unit.test(!history.is_null_or_empty());
        Unit.test(history == s_currency_premium_history);

        return true;
    }

    private static bool unit_test_get_amount()
    {
        Unit.test(get_amount(PlayerResourceType.Invalid) == 0);
        Unit.test(get_amount(PlayerResourceType.CurrencyPremium) > 0);

        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_amount(type) >= 0);
        }

        return true;
    }

    private static bool unit_test_get_amount_start()
    {
        Unit.test(get_amount_start(PlayerResourceType.Invalid) == 0);
        Unit.test(get_amount_start(PlayerResourceType.CurrencyPremium) > 0);

        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_amount_start(type) >= 0);
        }

        return true;
    }

    private static bool unit_test_get_amount_daily_lucky_event()
    {
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_amount_daily_lucky_event(type) == 0);
        }

        // A LuckyEvent gain of 1 is expected to count toward the lucky event daily counter; the
        // Tap test below does the same for taps.
        add_amount(PlayerResourceType.CurrencyPremium, 1, PlayerResourceSource.LuckyEvent);
        Unit.test(get_amount_daily_lucky_event(PlayerResourceType.CurrencyPremium) == 1);

        return true;
    }

    private static bool unit_test_get_amount_daily_tap()
    {
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_amount_daily_tap(type) == 0);
        }

        add_amount(PlayerResourceType.CurrencyPremium, 1, PlayerResourceSource.Tap);
        Unit.test(get_amount_daily_tap(PlayerResourceType.CurrencyPremium) == 1);

        return true;
    }

    private static bool unit_test_get_limit_daily_lucky_event()
    {
        Unit.test(get_limit_daily_lucky_event(PlayerResourceType.Invalid) == 0);
        Unit.test(get_limit_daily_lucky_event(PlayerResourceType.CurrencyPremium) != 0);

        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_limit_daily_lucky_event(type) >= 0);
        }

        return true;
    }

    private static bool unit_test_get_limit_daily_tap()
    {
        Unit.test(get_limit_daily_tap(PlayerResourceType.Invalid) == 0);
        Unit.test(get_limit_daily_tap(PlayerResourceType.CurrencyPremium) != 0);

        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_limit_daily_tap(type) >= 0);
        }

        return true;
    }

    private static bool unit_test_get_amount_max()
    {
        Unit.test(get_amount_max(PlayerResourceType.Invalid) == 0);
        // CurrencySoftA is expected to have a cap of 1e+308 while CurrencyPremium has a different
        // one.
        Unit.test(get_amount_max(PlayerResourceType.CurrencyPremium) != 1e+308);
        Unit.test(get_amount_max(PlayerResourceType.CurrencySoftA) == 1e+308);

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_amount_max(type) > 0);
        }

        return true;
    }

    private static bool unit_test_get_amount_since_prestige()
    {
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(get_amount_since_prestige(type) == 0);
        }

        add_amount(PlayerResourceType.CurrencyPremium, 1, PlayerResourceSource.UnitTest);
        Unit.test(get_amount_since_prestige(PlayerResourceType.CurrencyPremium) == 1);

        return true;
    }

    private static bool unit_test_has_amount()
    {
        Unit.test(!has_amount(null));
        Unit.test(!has_amount(PlayerResourceType.Invalid, 1));

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            // Each type should afford its start amount, or 1 for income multipliers after the
            // setup floor; these calls run is_amount_valid and may reconcile balances along the
            // way.
            if (is_income_multiplier(type))
                Unit.test(has_amount(new PlayerResourceDelta(type, 1)));
            else
                Unit.test(has_amount(new PlayerResourceDelta(type, get_amount_start(type))));

            if (is_currency_festival(type))
                continue;

            add_amount(type, 1, PlayerResourceSource.UnitTest);

            if (type == PlayerResourceType.VIPTime)
                Unit.test(!has_amount(new PlayerResourceDelta(type, 1)));
            else
                Unit.test(has_amount(new PlayerResourceDelta(type, 1)));
        }

        Unit.test(!has_amount(PlayerResourceType.Invalid, 1));

        return true;
    }

    private static bool unit_test_is_amount_maxed()
    {
        Unit.test(!is_amount_maxed(PlayerResourceType.Invalid));

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(!is_amount_maxed(type));

            if (is_currency_festival(type))
                continue;

            add_amount(type, 1, PlayerResourceSource.UnitTest);
            Unit.test(!is_amount_maxed(type));

            // Adding 1e+308 should push each non-festival type except VIPTime to its cap.
            add_amount(type, 1e+308, PlayerResourceSource.UnitTest);

            if (type == PlayerResourceType.VIPTime)
                Unit.test(!is_amount_maxed(type));
            else
                Unit.test(is_amount_maxed(type));
        }

        Unit.test(!is_amount_maxed(PlayerResourceType.Invalid));

        return true;
    }

    private static bool unit_test_is_any_amount_maxed()
    {
        Unit.test(!is_any_amount_maxed());

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];

            if (is_currency_festival(type))
                continue;

            add_amount(type, 1e+308, PlayerResourceSource.UnitTest);

            if (type == PlayerResourceType.VIPTime)
                Unit.test(!is_any_amount_maxed());
            else
                Unit.test(is_any_amount_maxed());

            // Removing the amount again lets the next iteration start with nothing maxed; this
            // relies on remove_all succeeding.
            remove_all(type, PlayerResourceSource.UnitTest);
        }

        return true;
    }

    private static bool unit_test_is_at_daily_limit_lucky_event()
    {
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(!is_at_daily_limit_lucky_event(type));

            if (is_currency_festival(type))
                continue;

            add_amount(type, 1000, PlayerResourceSource.LuckyEvent);
            // After 1000 LuckyEvent units, a type should be at its lucky event limit exactly when
            // its limit is positive.
            Unit.test(is_at_daily_limit_lucky_event(type) == s_resource_map[type].LimitDailyLuckyEvent > 0);
        }

        return true;
    }

    private static bool unit_test_is_at_daily_limit_tap()
    {
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(!is_at_daily_limit_tap(type));

            if (is_currency_festival(type))
                continue;

            add_amount(type, 1000, PlayerResourceSource.Tap);
            Unit.test(is_at_daily_limit_tap(type) == s_resource_map[type].LimitDailyTap > 0);
        }

        return true;
    }

    private static bool unit_test_is_valid()
    {
        Unit.test(!is_valid(PlayerResourceType.Invalid));

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
            Unit.test(is_valid(EnumList.PLAYER_RESOURCE_TYPE[i]));

        return true;
    }

    private static bool unit_test_patch_amount()
    {
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            // Patches every registered type to 100 with the event raised; for CurrencyPremium the
            // change is also logged in the history.
            patch_amount(type, 100, true);
            Unit.test(MathHelper.approximately(get_amount(type), 100));
        }

        return true;
    }

    private static bool unit_test_refresh()
    {
        refresh();

        return true;
    }

    private static bool unit_test_remove_amount()
    {
        Unit.test(!remove_amount(null, PlayerResourceSource.UnitTest));

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];

            double amount = get_amount(type);
            if (amount > 0)
                Unit.test(remove_amount(type, amount, PlayerResourceSource.UnitTest));

            if (is_currency_festival(type))
                continue;

            // Traces 3 added and 2 removed leaving 1, then 1 removed to 0, then 10 added and 1
            // removed to 9, then the delta overload removing 1 to 8.
            add_amount(type, 3, PlayerResourceSource.UnitTest);
            remove_amount(type, 2, PlayerResourceSource.UnitTest);

            if (type == PlayerResourceType.VIPTime)
            {
                Unit.test(get_amount(type) == 0);
            }
            else
            {
                Unit.test(MathHelper.approximately(get_amount(type), 1));
                remove_amount(type, 1, PlayerResourceSource.UnitTest);
                Unit.test(get_amount(type) == 0);

                add_amount(type, 10, PlayerResourceSource.UnitTest);

                remove_amount(type, 1, PlayerResourceSource.UnitTest);
                Unit.test(MathHelper.approximately(get_amount(type), 9));
                Unit.test(remove_amount(new PlayerResourceDelta(type, 1), PlayerResourceSource.UnitTest));
                Unit.test(MathHelper.approximately(get_amount(type), 8));
            }
        }


        return true;
    }

    private static bool unit_test_set_amount()
    {
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];

            if (is_currency_festival(type))
                continue;

            // set_amount should leave exactly 100 for every non-festival type, with VIPTime again
            // expected to stay at 0.
            set_amount(type, 100, PlayerResourceSource.UnitTest);

            if (type == PlayerResourceType.VIPTime)
                Unit.test(get_amount(type) == 0);
            else
                Unit.test(MathHelper.approximately(get_amount(type), 100));
        }

        return true;
    }

    private static bool unit_test_on_stop_all_coroutines()
    {
        Unit.test(s_coroutine_reset_daily_currency == null);

        return true;
    }

    private static bool unit_test_is_amount_valid()
    {
        // Try fiddling with it since we're officially in unit test mode

        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType type = EnumList.PLAYER_RESOURCE_TYPE[i];
            Unit.test(is_amount_valid(type));

            if (is_currency_soft(type))
                continue;

            PlayerResource resource = s_resource_map[type];
            // Patching the resource directly to 1e6 bypasses Statistics, so is_amount_valid sees a
            // mismatch, lowers the balance and returns false; the test expects AmountStart
            // afterwards, which holds when Statistics shows no net acquisitions.
            resource.patch_amount(1e6);
            Unit.test(!is_amount_valid(type));
            Unit.test(resource.Amount == resource.AmountStart);

            set_amount(type, 100, PlayerResourceSource.UnitTest);
            Unit.test(is_amount_valid(type));
        }

        return true;
    }

    private static bool unit_test_save_currency_premium_history()
    {
        save_currency_premium_history();

        Unit.test(SaveSystem.has_key(SAVE_KEY_CURRENCY_PREMIUM_HISTORY, SaveKeyType.Other));

        return true;
    }

    private static bool unit_test_load_currency_premium_history()
    {
        load_currency_premium_history();

        Unit.test(!s_currency_premium_history.is_null_or_empty());

        return true;
    }

    private static bool unit_test_poll_coroutine()
    {
        // Can't unit test, it changes the flow of the current unit test

        return true;
    }

    private static bool unit_test_reset_daily_currency_coroutine()
    {
        return true;
    }

    private static bool unit_test_on_currency_premium_changed_listener()
    {
        // After reloading, the index is expected to be 1 after one entry, so the test assumes no
        // saved history. A delta of 1 writes an entry containing "+1" to slot 0, and -1 writes one
        // containing "-1" to slot 1 through the spent template.
        load_currency_premium_history();

        PlayerResource currency_premium = s_resource_map[PlayerResourceType.CurrencyPremium];
        on_currency_premium_changed_listener(currency_premium, 1, PlayerResourceSource.UnitTest);

        Unit.test(s_currency_premium_history_index == 1);
        Unit.test(!string.IsNullOrEmpty(s_currency_premium_history[0]));
        Unit.test(s_currency_premium_history[0].Contains("+1"));
        Unit.test(s_currency_premium_history[0].Contains(EnumCache.PLAYER_RESOURCE_SOURCE[PlayerResourceSource.UnitTest]));

        on_currency_premium_changed_listener(currency_premium, -1, PlayerResourceSource.UnitTest);

        Unit.test(s_currency_premium_history[1].Contains("-1"));

        return true;
    }

    private static bool unit_test_on_game_pause_listener()
    {
        on_game_pause_listener();

        Unit.test(SaveSystem.has_key(SAVE_KEY_CURRENCY_PREMIUM_HISTORY, SaveKeyType.Other));

        return true;
    }

    private static bool unit_test_on_game_unpause_listener()
    {
        on_game_unpause_listener();

        Unit.test(s_coroutine_reset_daily_currency != null);

        return true;
    }

    private static void unit_test_add_listener()
    {
        // Removing before adding keeps a single subscription across repeated calls.
        UnitTestManager.on_unit_test_start_event -= unit_test_on_start_listener;
        UnitTestManager.on_unit_test_start_event += unit_test_on_start_listener;
    }

    private static void unit_test_on_start_listener()
    {
        // Calls stop_all_coroutines when tests start; unit_test_on_stop_all_coroutines then
        // expects the daily reset handle to be null.
        stop_all_coroutines();
    }

    #endregion
}
