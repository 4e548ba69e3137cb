/*
 * A LuckyEvent is one offered bonus built from a LuckyEventDefinition. The constructor turns the
 * definition's type into a player resource and amount, and Value and Duration apply the active
 * lineage's bonus coefficients each time they are read. Instant events pay out once through claim.
 * The player's answer to the reward video goes to apply_video, which raises the definition's saved
 * weight or counts a decline that, after enough declines, lowers it. LuckyEventDefinition holds
 * the authored value and duration, parses type, size and doubling names from strings, and keeps
 * weight and decline counts in SaveSystem under keys built by setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class LuckyEvent
{
    /// <summary>
    /// Null when the constructor got no definition; the getters below then fall back to false or
    /// Invalid.
    /// </summary>
    private LuckyEventDefinition m_definition;
    private bool m_is_claimed;
    /// <summary>
    /// Copied once at construction from the definition's Duration, so the VIP seconds added there
    /// are fixed at that moment, while the lineage coefficient is applied on every read.
    /// </summary>
    private double m_duration;
    
    public LuckyEvent(LuckyEventDefinition definition, LineageType lineage_type, LuckyEventDoubling doubling_type)
    {
        if (definition == null)
        {
            // Leaves PlayerResourceDelta null, so claim returns null and refresh does nothing for
            // this event.
            return;
        }

        m_definition = definition;
        m_duration = m_definition.Duration;

        LineageType = lineage_type;
        DoublingType = doubling_type;

        PlayerResourceType player_resource_type = PlayerResourceType.Invalid;
        switch (LuckyEventType)
        {
            case LuckyEventType.CurrencySoft:
                // Soft currency differs per lineage, so the active lineage's soft resource is
                // chosen here, not one picked by the lineage_type argument.
                player_resource_type = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
                break;
            case LuckyEventType.CurrencyPremium:
                player_resource_type = PlayerResourceType.CurrencyPremium;
                break;
            case LuckyEventType.TokenGachaBronze:
                player_resource_type = PlayerResourceType.TokenGachaBronze;
                break;
            case LuckyEventType.TokenGachaSilver:
                player_resource_type = PlayerResourceType.TokenGachaSilver;
                break;
            case LuckyEventType.TokenGachaGold:
                player_resource_type = PlayerResourceType.TokenGachaGold;
                break;
            case LuckyEventType.TokenPrestige:
                player_resource_type = PlayerResourceType.TokenPrestige;
                break;
            case LuckyEventType.TokenProductCurrencySoft:
                player_resource_type = PlayerResourceType.TokenProductCurrencySoft;
                break;
            case LuckyEventType.TokenProfitBoost:
                player_resource_type = PlayerResourceType.TokenProfitBoost;
                break;
        }

        // Types absent from the switch, such as MaturationIncome, TapIncome and TapCrit, stay
        // Invalid and get no PlayerResourceDelta; these are also the types IsInstant reports as
        // not instant.
        if (player_resource_type == PlayerResourceType.Invalid)
        {
            return;
        }

        // Built while IsDoubled is still false, so the amount stays undoubled until set_doubled
        // calls refresh.
        PlayerResourceDelta = new PlayerResourceDelta(player_resource_type, Value);
    }

    public PlayerResourceDelta PlayerResourceDelta { get; private set; }
    public LuckyEventDoubling DoublingType { get; set; }
    public BuildingFranchise Franchise { get; set; }
    public LineageType LineageType { get; private set; }
    public bool IsDoubled { get; private set; }
    public bool IsIncentivized { get; set; }

    public double Duration
    {
        // E.g. a 30-second event with a coefficient of 2 lasts 60 seconds; the coefficient is read
        // for whichever lineage is active at the time of the call.
        get { return m_duration * LuckyEventManager.get_bonus_coefficient_duration(KingdomManager.ActiveLineage); }
    }

    public bool IsInstant
    {
        get { return m_definition != null ? m_definition.IsInstant : false; }
    }

    public bool IsToken
    {
        get { return m_definition != null ? m_definition.IsToken : false; }
    }

    public LuckyEventType LuckyEventType
    {
        get { return m_definition != null ? m_definition.LuckyEventType : LuckyEventType.Invalid; }
    }

    public LuckyEventSize LuckyEventSize
    {
        get { return m_definition != null ? m_definition.LuckyEventSize : LuckyEventSize.Invalid; }
    }

    public double Value
    {
        // Doubling multiplies by 2 before the lineage coefficient, e.g. value 100, doubled,
        // coefficient 1.5 gives 300.
        get { return m_definition.Value * (IsDoubled ? 2 : 1) * LuckyEventManager.get_bonus_coefficient_value(KingdomManager.ActiveLineage); }
    }

    /// <summary>
    /// Pays the amount at most once: a non-instant event, a second call, or a missing or Invalid
    /// resource each return null without paying.
    /// </summary>
    public PlayerResourceDelta claim()
    {
        if (!IsInstant)
        {
            return null;
        }

        if (m_is_claimed)
        {
            return null;
        }

        if (PlayerResourceDelta == null || PlayerResourceDelta.PlayerResourceType == PlayerResourceType.Invalid)
        {
            return null;
        }

        // Marked before paying, so a call made while add_amount runs already sees the event as
        // claimed.
        m_is_claimed = true;
        PlayerResourceManager.add_amount(PlayerResourceDelta, PlayerResourceSource.LuckyEvent);

        return PlayerResourceDelta;
    }

    /// <summary>
    /// Accepting the video raises the definition's saved weight; declining counts toward the
    /// decline limit that lowers it.
    /// </summary>
    public void apply_video(bool accepted)
    {
        if (m_definition == null)
        {
            return;
        }

        if (accepted)
        {
            m_definition.update_weight();
        }
        else
        {
            m_definition.increment_declines();
        }
    }

    public void refresh()
    {
        if (PlayerResourceDelta != null)
        {
            // Recomputes the amount from Value, picking up the current doubling and the active
            // lineage's coefficient; the resource type is kept.
            PlayerResourceDelta.set(PlayerResourceDelta.PlayerResourceType, Value);
        }
    }

    public void set_doubled(bool is_doubled)
    {
        IsDoubled = is_doubled;
        refresh();
    }
}

[Serializable]
public class LuckyEventDefinition : DefinitionBase, IWeightedObject
{
    /// <summary>
    /// Small display names cover five types; LUCKY_EVENT_NAMES_BIG also holds the six token types.
    /// </summary>
    public static readonly Dictionary<LuckyEventType, string> LUCKY_EVENT_NAMES_SMALL = new Dictionary<LuckyEventType, string>()
    {
        { LuckyEventType.CurrencySoft, "SmallLumpSum" },
        { LuckyEventType.CurrencyPremium, "SmallGem" },
        { LuckyEventType.MaturationIncome, "SmallProfit" },
        { LuckyEventType.TapIncome, "SmallTapProfit" },
        { LuckyEventType.TapCrit, "SmallCritTap" },
    };

    public static readonly Dictionary<LuckyEventType, string> LUCKY_EVENT_NAMES_BIG = new Dictionary<LuckyEventType, string>()
    {
        { LuckyEventType.CurrencySoft, "BigLumpSum" },
        { LuckyEventType.CurrencyPremium, "BigGem" },
        { LuckyEventType.MaturationIncome, "BigProfit" },
        { LuckyEventType.TapIncome, "BigTapProfit" },
        { LuckyEventType.TapCrit, "BigCritTap" },
        { LuckyEventType.TokenGachaBronze, "TokenGachaBronze" },
        { LuckyEventType.TokenGachaSilver, "TokenGachaSilver" },
        { LuckyEventType.TokenGachaGold, "TokenGachaGold" },
        { LuckyEventType.TokenPrestige, "TokenPrestige" },
        { LuckyEventType.TokenProductCurrencySoft, "TokenProductCurrencySoft" },
        { LuckyEventType.TokenProfitBoost, "TokenProfitBoost" },
    };

    /// <summary>
    /// Formatted with the event type alone, so definitions of the same type but different size or
    /// value share one weight and one decline counter.
    /// </summary>
    private const string SAVE_KEY_WEIGHT = "LuckyEventManager::Reward{0}Weight";
    private const string SAVE_KEY_NUM_DECLINES = "LuckyEventManager::Reward{0}DeclineCount";

    [SerializeField] private double m_value;
    [SerializeField] private double m_duration;
    [SerializeField] private int m_default_weight;

    /// <summary>
    /// Not serialized; these keys are filled only by setup.
    /// </summary>
    private string m_save_key_weight;
    private string m_save_key_num_declines;
    private string m_unique_id;

    [SerializeField] private LuckyEventType m_lucky_event_type = LuckyEventType.Invalid;
    [SerializeField] private LuckyEventSize m_lucky_event_size = LuckyEventSize.Invalid;

    public LuckyEventDefinition(LuckyEventType lucky_event_type, LuckyEventSize lucky_event_size, double value, double duration)
    {
        m_lucky_event_type = lucky_event_type;
        m_lucky_event_size = lucky_event_size;
        m_value = value;
        m_duration = duration;

        setup();
    }

    public int Weight { get; private set; }
    public override string DisplayName
    {
        // Small reads the small table; every other size, Invalid included, reads the big one.
        get { return m_lucky_event_size == LuckyEventSize.Small ? LUCKY_EVENT_NAMES_SMALL[m_lucky_event_type] : LUCKY_EVENT_NAMES_BIG[m_lucky_event_type]; }
    }

    public override string UniqueID
    {
        get
        {
            if (string.IsNullOrEmpty(m_unique_id))
            {
                // Built once from size, type, value and duration, then cached, e.g. a small
                // CurrencySoft event gives an ID starting with "Small|CurrencySoft|".
                m_unique_id = string.Format("{0}|{1}|{2}|{3}", m_lucky_event_size, m_lucky_event_type, m_value, m_duration);
            }

            return m_unique_id;
        }
    }

    public override int SortWeight
    {
        // Every lucky event sorts the same; assigned values are discarded.
        get { return -1; }
        set { }
    }

    public LuckyEventType LuckyEventType { get { return m_lucky_event_type; } }
    public LuckyEventSize LuckyEventSize { get { return m_lucky_event_size; } }

    public double Value
    {
        get
        {
            return m_value;
        }
    }

    /// <summary>
    /// The VIP bonus seconds are added on every read, e.g. 30 authored seconds plus 10 VIP seconds
    /// give 40.
    /// </summary>
    public double Duration { get { return m_duration + VIPManager.SecondsLuckyEvent; } }

    public bool IsInstant
    {
        get
        {
            // The same eight types the LuckyEvent constructor turns into a resource: the six token
            // types plus soft and premium currency.
            return m_lucky_event_type.Equals(LuckyEventType.TokenPrestige)
                || m_lucky_event_type.Equals(LuckyEventType.TokenGachaBronze)
                || m_lucky_event_type.Equals(LuckyEventType.TokenGachaSilver)
                || m_lucky_event_type.Equals(LuckyEventType.TokenGachaGold)
                || m_lucky_event_type.Equals(LuckyEventType.TokenProfitBoost)
                || m_lucky_event_type.Equals(LuckyEventType.TokenProductCurrencySoft)
                || m_lucky_event_type.Equals(LuckyEventType.CurrencySoft)
                || m_lucky_event_type.Equals(LuckyEventType.CurrencyPremium);
        }
    }

    public bool IsToken
    {
        get
        {
            return m_lucky_event_type.Equals(LuckyEventType.TokenPrestige)
                || m_lucky_event_type.Equals(LuckyEventType.TokenGachaBronze)
                || m_lucky_event_type.Equals(LuckyEventType.TokenGachaSilver)
                || m_lucky_event_type.Equals(LuckyEventType.TokenGachaGold)
                || m_lucky_event_type.Equals(LuckyEventType.TokenProfitBoost)
                || m_lucky_event_type.Equals(LuckyEventType.TokenProductCurrencySoft);
        }
    }

    private int NumDeclines
    {
        // Saved count of declines since the weight was last reduced; 0 when nothing is saved yet.
        get { return SaveSystem.get_int(m_save_key_num_declines, 0); }
        set { SaveSystem.set_int(m_save_key_num_declines, value); }
    }

    /// <summary>
    /// The three parsers ignore case; null, empty or unmatched strings give None or Invalid instead
    /// of throwing.
    /// </summary>
    public static LuckyEventDoubling get_lucky_event_doubling_type(string lucky_event_doubling_string)
    {
        if (string.IsNullOrEmpty(lucky_event_doubling_string))
        {
            return LuckyEventDoubling.None;
        }

        try
        {
            return (LuckyEventDoubling)Enum.Parse(typeof(LuckyEventDoubling), lucky_event_doubling_string, true);
        }
        catch (Exception e)
        {

        }

        return LuckyEventDoubling.None;
    }

    public static LuckyEventSize get_lucky_event_size(string lucky_event_size_string)
    {
        if (string.IsNullOrEmpty(lucky_event_size_string))
        {
            return LuckyEventSize.Invalid;
        }

        try
        {
            return (LuckyEventSize)Enum.Parse(typeof(LuckyEventSize), lucky_event_size_string, true);
        }
        catch (Exception e)
        {

        }

        return LuckyEventSize.Invalid;
    }

    public static LuckyEventType get_lucky_event_type(string lucky_event_type_string)
    {
        if (string.IsNullOrEmpty(lucky_event_type_string))
        {
            return LuckyEventType.Invalid;
        }

        try
        {
            return (LuckyEventType)Enum.Parse(typeof(LuckyEventType), lucky_event_type_string, true);
        }
        catch (Exception e)
        {

        }

        return LuckyEventType.Invalid;
    }

    public void cache_weight()
    {
        Weight = 0;

        // Premium currency events drop out once the daily lucky-event limit for premium currency
        // is reached.
        if ((LuckyEventType == LuckyEventType.CurrencyPremium) && PlayerResourceManager.is_at_daily_limit_lucky_event(PlayerResourceType.CurrencyPremium))
        {
            return;
        }

        // Until the player has collected a lucky event in the Earth lineage, only MaturationIncome
        // events get a nonzero weight.
        if ((Statistics.get_num_lucky_events_collected(LineageType.Earth) == 0)
            && !LuckyEventType.Equals(LuckyEventType.MaturationIncome))
        {
            return;
        }

        // Otherwise the saved weight, or the authored default when none is saved yet.
        Weight = SaveSystem.get_int(m_save_key_weight, m_default_weight);
    }

    public void update_weight()
    {
        // Token events keep their weight whatever the video answer.
        if (IsToken)
        {
            return;
        }

        // Starts from the cached Weight, so cache_weight must have run first; e.g. Weight 10,
        // increase 5, cap 12 saves 12, and Weight itself changes only at the next cache_weight.
        int new_weight = Mathf.Min(ABVariables.LUCKY_EVENTS_VIDEO_WATCHED_WEIGHT_INCREASE.Value + Weight, ABVariables.LUCKY_EVENTS_VIDEO_WEIGHT_MAX.Value);
        SaveSystem.set_int(m_save_key_weight, new_weight);
    }

    public void increment_declines()
    {
        // Counted before the token check, so declines of token events are still saved though they
        // never lower a weight.
        NumDeclines++;

        if (IsToken)
        {
            return;
        }

        // E.g. limit 3, Weight 10, reduction 4: the third decline saves 6 and resets the count to
        // 0; the saved weight never goes below 0.
        if (NumDeclines >= ABVariables.LUCKY_EVENTS_DECLINE_LIMIT.Value)
        {
            int new_weight = Mathf.Max(0, Weight - ABVariables.LUCKY_EVENTS_SHOW_VIDEO_WEIGHT_REDUCTION.Value);
            SaveSystem.set_int(m_save_key_weight, new_weight);
            NumDeclines = 0;
        }
    }

    /// <summary>
    /// Builds the save keys read by NumDeclines, cache_weight, update_weight and
    /// increment_declines; the constructor calls it, and an instance made another way needs it
    /// before those are used.
    /// </summary>
    public void setup()
    {
        m_save_key_weight = string.Format(SAVE_KEY_WEIGHT, LuckyEventType);
        m_save_key_num_declines = string.Format(SAVE_KEY_NUM_DECLINES, LuckyEventType);
    }
}
