/*
 * Tracks one kind of player resource, keeping its amount, daily counters and since-prestige total
 * in SaveSystem under keys built from m_save_key_id, and announcing each change through static
 * events. setup must run before amounts are read or changed, because it builds the save keys and
 * caches the soft-currency flag. It also subscribes to advisor events, whose listeners call
 * refresh to recompute the daily tap limit from active advisor counts. change_amount clamps to
 * AmountMax, updates the counters, reports to Statistics, then raises the per-category event
 * followed by the general one.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;



[Serializable]
public class PlayerResource : DefinitionBase {
	
    /// <summary>
    /// Not readonly, so other code can reassign which festival currency counts as the default.
    /// </summary>
    public static PlayerResourceType DEFAULT_PLAYER_RESOURCE_TYPE_FESTIVAL = PlayerResourceType.CurrencyFestivalEaster;

    /// <summary>
    /// Shared by every instance; supplies the extra amount below 0.001 that patch_amount and
    /// change_amount add to stored amounts.
    /// </summary>
    private static readonly System.Random Rand = new System.Random();


    /// <summary>
    /// Category events raised by send_events, which picks at most one per change by resource type
    /// and passes the resource, the signed delta and the source. Being static, each one fires for
    /// every instance of that category.
    /// </summary>
    public static event Action<PlayerResource, double, PlayerResourceSource> on_crate_key_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_currency_festival_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_currency_gold_empire_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_currency_premium_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_currency_prestige_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_currency_soft_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_income_multiplier_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_quest_point_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_token_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_vip_changed_event = null;
    public static event Action<PlayerResource, double, PlayerResourceSource> on_vip_time_changed_event = null;
    /// <summary>
    /// Raised after the category event for every change that reaches send_events, whatever the
    /// type.
    /// </summary>
    public static event Action<PlayerResource, double, PlayerResourceSource> on_player_resource_changed_event = null;
	
	
    [SerializeField] protected PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
    [SerializeField] protected double m_amount_start;
    [SerializeField] protected double m_amount_max;
	
    /// <summary>
    /// Serialized limits; a value of zero or less means no daily limit, as the HasReachedDailyLimit
    /// properties show.
    /// </summary>
    [SerializeField] protected double m_daily_limit_lucky_event;
    [SerializeField] protected double m_daily_limit_tap_base;
    [SerializeField] protected double m_daily_limit_tap_coefficient;
	[SerializeField] private string m_save_key_id;
	
	
    /// <summary>
    /// Effective tap limit computed by refresh; it stays 0, meaning no limit, until refresh runs.
    /// </summary>
    private double m_daily_limit_tap;

    /// <summary>
    /// Built in setup and null before it, so Amount and the counters need setup to have run.
    /// </summary>
    private string m_save_key_amount;
    private string m_save_key_amount_daily_lucky_event;
    private string m_save_key_amount_daily_tap;
    private string m_save_key_amount_since_prestige;
	
	
	/// <summary>
	/// Cached by setup from PlayerResourceManager.is_currency_soft; non-soft gains get the small
	/// random extra in change_amount.
	/// </summary>
	private bool m_is_currency_soft;

	
	public PlayerResource() {}

	public override string DisplayName {
		get {
            // Uses the localized name table only once the game is initialized, otherwise the
            // cached raw enum name.
            return (Main.IsGameInitialized) ? StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[m_player_resource_type] : EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type];
        }
    }
	
	public override string UniqueID {
		get { return m_save_key_id; }
	}
	
	public override int SortWeight {
		get { return (int)m_player_resource_type; }
		// Writes are ignored; the weight is always the enum value.
		set {}
	}

	
    public PlayerResourceType PlayerResourceType {
        get { return m_player_resource_type; }
    }

    public double Amount {
        get {
            // m_amount_start is passed as the default value for the read.
            double amount = SaveSystem.get_double(m_save_key_amount, m_amount_start);
			
			// These soft currencies are returned unrounded, keeping fractional amounts.
			if (m_player_resource_type == PlayerResourceType.CurrencySoftA || m_player_resource_type == PlayerResourceType.CurrencySoftB || m_player_resource_type == PlayerResourceType.CurrencySoftC) {
                return amount;
            }
			// Values below 1, negatives included, read as 0, e.g. 0.0006 gives 0. NaN fails this
			// test and Floor returns it unchanged, which lets setup detect it.
			if (amount < 1.0) 																					{ return 0; }
			
            // Drops the random extra, e.g. a stored 42.0006 reads as 42.
            return Math.Floor(amount);
        }
        // Writes straight to the save with no clamping and no events.
        private set {
            SaveSystem.set_double(m_save_key_amount, value);
        }
    }
    public double AmountDailyLuckyEvent {
        get {
            return SaveSystem.get_double(m_save_key_amount_daily_lucky_event, 0.0);
        }
        private set {
            SaveSystem.set_double(m_save_key_amount_daily_lucky_event, value);
        }
    }
    public double AmountDailyTap {
        get {
            return SaveSystem.get_double(m_save_key_amount_daily_tap, 0.0);
        }
        private set {
            SaveSystem.set_double(m_save_key_amount_daily_tap, value);
        }
    }
    public double AmountSincePrestige {
        get {
            return SaveSystem.get_double(m_save_key_amount_since_prestige, 0.0);
        }
        private set {
            SaveSystem.set_double(m_save_key_amount_since_prestige, value);
        }
    }
    public double AmountStart {
        get { return m_amount_start; }
    }

    public double AmountMax {
        get { return m_amount_max; }
        set { m_amount_max = value; }
    }

    public bool IsMaxed {
        get { return (Amount >= AmountMax); }
    }


    public bool HasReachedDailyLimitLuckyEvent {
        // A limit of zero or less never counts as reached.
        get { return (LimitDailyLuckyEvent > 0 ? AmountDailyLuckyEvent >= LimitDailyLuckyEvent : false); }
    }
    public bool HasReachedDailyLimitTap {
        get { return (LimitDailyTap > 0 ? AmountDailyTap >= LimitDailyTap : false); }
    }
	
	
    public double LimitDailyLuckyEvent {
        get {
            // For the premium currency, the A/B variable replaces the serialized limit.
            if (m_player_resource_type == PlayerResourceType.CurrencyPremium) {
                return ABVariables.CURRENCY_PREMIUM_DAILY_LIMIT_LUCKY_EVENT.Value;
            }
            return m_daily_limit_lucky_event;
        }
    }
    public double LimitDailyTap {
        get { return m_daily_limit_tap; }
    }


    public virtual void setup() {
        // Subscribes on every call of setup.
        add_listeners();
		
        // With a save key id of "Gold", the keys become "ResourceGold",
        // "ResourceGoldDailyLuckyEvent", "ResourceGoldDailyTap" and "ResourceGoldSincePrestige".
        m_save_key_amount = "Resource" + m_save_key_id;
        m_save_key_amount_daily_lucky_event = m_save_key_amount + "DailyLuckyEvent";
        m_save_key_amount_daily_tap = m_save_key_amount + "DailyTap";
        m_save_key_amount_since_prestige = m_save_key_amount + "SincePrestige";
        m_is_currency_soft = PlayerResourceManager.is_currency_soft(m_player_resource_type);
        // Caps the maximum at 1e308, just under the largest double, so sums near the cap stay
        // finite.
        m_amount_max = Math.Min(m_amount_max, 1e308);

        // A stored NaN is replaced by the value Statistics.get_max_amount returns for this type,
        // plus the random extra.
        if (Double.IsNaN(Amount)) {
            patch_amount(Statistics.get_max_amount(m_player_resource_type));
        }
    }
    /// <summary>
    /// Sets the tap limit to ceil(base + coefficient × active advisors with the matching tap perk).
    /// With base 10, coefficient 2.5 and 3 advisors, the limit is ceil(17.5) = 18.
    /// </summary>
    public void refresh()
    {
        m_daily_limit_tap = m_daily_limit_tap_base;

        // A negative coefficient keeps the plain base limit.
        if (m_daily_limit_tap_coefficient < 0) {
            return;
        }

        int amount = 0;
        if (m_player_resource_type == PlayerResourceType.CrateKey)                  { amount = AdvisorManager.get_num_active_advisors(PerkType.TapCrateKeyFrequency);  }
        else if (PlayerResourceManager.is_currency_festival(m_player_resource_type)){ amount = AdvisorManager.get_num_active_advisors(PerkType.TapFestivalFrequency);  }
        else if (m_player_resource_type == PlayerResourceType.CurrencyGoldEmpire)   { amount = AdvisorManager.get_num_active_advisors(PerkType.TapGoldEmpireFrequency);}
        else if (m_player_resource_type == PlayerResourceType.CurrencyPremium)      {
			// Overwrites the stored base, but the limit set above used the earlier base, so with
			// zero advisors the new base only applies on the next refresh.
			m_daily_limit_tap_base = ABVariables.CURRENCY_PREMIUM_DAILY_LIMIT_TAP.Value;
			amount = AdvisorManager.get_num_active_advisors(PerkType.TapPremiumFrequency);
		}

        // With no matching advisors, or a type without a tap perk, the limit stays at the base.
        if (amount == 0) { return; }

        m_daily_limit_tap = Math.Ceiling(m_daily_limit_tap_base + m_daily_limit_tap_coefficient * amount);
    }

    public void reset_amount_daily() {
        AmountDailyLuckyEvent = 0;
        AmountDailyTap = 0;
    }
    /// <summary>
    /// Calls are compiled out unless DEBUG or UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void debug_reset() {
        // Sends the difference back to the start amount through change_amount, so statistics and
        // events still see it, tagged with the Debug source.
        change_amount(AmountStart - Amount, PlayerResourceSource.Debug);
    }
	
	
	 /// <summary>
	 /// Overwrites the amount directly, with no clamping, statistics or events. The added extra is
	 /// below 0.001, so the Amount getter floors it away for non-soft types.
	 /// </summary>
	 public void patch_amount(double amount) {
        Amount = amount + (Rand.NextDouble() * 0.001);
    }
	
    /// <summary>
    /// Compares against the getter's value, which is floored for non-soft types.
    /// </summary>
    public bool has_amount(double quantity) {
		return Amount >= quantity;
    }

	
    public virtual void change_amount(double delta, PlayerResourceSource source) {
        // A zero delta changes nothing and raises no events.
        if (delta == 0) { return; }
		
		// Written as Amount > AmountMax - delta to avoid overflowing near 1e308. With max 100,
		// amount 95 and delta 10, 95 > 90, so the amount becomes 100.
		if(Amount > AmountMax - delta) 										{ Amount = AmountMax; }
		else if(!m_is_currency_soft && delta > 0) 							{ Amount += delta + (Rand.NextDouble() * 0.001);}
        else																{ Amount += delta; }

        // Any change from the Prestige source resets the since-prestige total, whatever the sign
        // of the delta.
        if (source == PlayerResourceSource.Prestige) 						{ AmountSincePrestige = 0; }
		else {
			// Only gains count toward the since-prestige total, which is capped at AmountMax in
			// the same overflow-safe way.
			if(delta > 0) {
			if(AmountSincePrestige > AmountMax - delta)					{ AmountSincePrestige = AmountMax;}
			else														{ AmountSincePrestige += delta; }
			}
		}
        // Daily counters record only gains from their own source and are not capped; the
        // HasReachedDailyLimit properties compare them with the limits.
        if (delta > 0) {
            if (source == PlayerResourceSource.LuckyEvent)              { AmountDailyLuckyEvent += delta; }
            if (source == PlayerResourceSource.Tap)                     { AmountDailyTap += delta; }
        }

        // Runs after all saves are written, so Statistics and event listeners read the updated
        // values.
        Statistics.update_player_resource(this, delta, source);
        send_events(delta, source);
    }

    /// <summary>
    /// The editor name always uses the raw enum name, even when localized names exist.
    /// </summary>
    public override void editor_validate() {
        m_editor_display_name = EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type];
    }
	
	
    private void add_listeners() {
		AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
		AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
	}

    /// <summary>
    /// The category is chosen by resource type; a type with no case raises only the general event.
    /// </summary>
    private void send_events(double delta, PlayerResourceSource source) {
        switch (m_player_resource_type) {
            case PlayerResourceType.CrateKey:
                if (on_crate_key_changed_event != null) {
                    on_crate_key_changed_event(this, delta, source);
                }
                break;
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
                if (on_currency_festival_changed_event != null) {
                    on_currency_festival_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.CurrencyGoldEmpire:
                if (on_currency_gold_empire_changed_event != null) {
                    on_currency_gold_empire_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.CurrencyPremium:
                if (on_currency_premium_changed_event != null) {
                    on_currency_premium_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.CurrencyPrestigeA:
            case PlayerResourceType.CurrencyPrestigeB:
            case PlayerResourceType.CurrencyPrestigeC:
                if (on_currency_prestige_changed_event != null) {
                    on_currency_prestige_changed_event(this, delta, source);
                }
                break;
			case PlayerResourceType.CurrencySoftA:
			case PlayerResourceType.CurrencySoftB:
			case PlayerResourceType.CurrencySoftC:
                if (on_currency_soft_changed_event != null) {
                    on_currency_soft_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.IncomeMultiplierA:
            case PlayerResourceType.IncomeMultiplierB:
            case PlayerResourceType.IncomeMultiplierC:
                if (on_income_multiplier_changed_event != null) {
                    on_income_multiplier_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.QuestPoint:
                if (on_quest_point_changed_event != null) {
                    on_quest_point_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.TokenGachaBronze:
            case PlayerResourceType.TokenGachaSilver:
            case PlayerResourceType.TokenGachaGold:
            case PlayerResourceType.TokenPrestige:
            case PlayerResourceType.TokenProfitBoost:
            case PlayerResourceType.TokenQuest:
            case PlayerResourceType.TokenQuestRefresh:
            case PlayerResourceType.TokenProductCurrencySoft:
            case PlayerResourceType.TokenFortuneWheel:
                if (on_token_changed_event != null) {
                    on_token_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.VIP:
                if (on_vip_changed_event != null) {
                    on_vip_changed_event(this, delta, source);
                }
                break;
            case PlayerResourceType.VIPTime:
                if (on_vip_time_changed_event != null) {
                    on_vip_time_changed_event(this, delta, source);
                }
                break;
        }
		
		
        if (on_player_resource_changed_event != null) { on_player_resource_changed_event(this, delta, source); }
    }

	
	/// <summary>
	/// Advisor changes can change the perk counts that refresh uses, so the tap limit is
	/// recomputed.
	/// </summary>
	private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor) { refresh(); }
    private void on_advisor_preset_activated_listener(LineageType lineage_type) { refresh(); }

}
