/*
 * Turns house tap events into a smoothed tap income rate and decides how often taps drop special
 * rewards. on_house_tap_listener adds income and timestamps to the current streak, and
 * income_per_second_coroutine samples that shared static state on a fixed cadence: it computes
 * IncomePerSecond, decays it once tapping stops, reports the streak's peak, and counts down toward
 * the idle event. The chance getters combine data-driven base odds with timed-effect coefficients,
 * quest bonuses and one-time forced drops whose flags and tap thresholds live in SaveSystem. Midas
 * tiers are stored per lineage under keys built in setup, so setup must run before any tier lookup
 * or purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The serialized instance fields below are read through TapManager.Data, either copied once in
/// setup or read on each chance query; every other member is static and shared by all callers.
/// </summary>
public class TapManager : MonoBehaviourSingletonTycoon<TapManager>
{
	public const int MIDAS_TAP_REQUIRED_LEVEL = 5;

	// If this value is too high, IncomePerSecond will initially be much higher than expected during a session,
	//	resulting in an inflated value of OfflineIncomePerSecond.
	// If this value is too low, IncomePerSecond will be too low if the player taps, stops, then taps again.
	private const double INCOME_PER_SECOND_DECAY_IDLE = 0.2;

	// Determines how "reactive" IncomePerSecond is to consistent tapping.
	// If lower:
	//	IncomePerSecond will become non-zero quicker while tapping consistently.
	//	IncomePerSecond will decrease to zero quicker when the player stops tapping.
	// If higher:
	//	IncomePerSecond will require more consistent tapping before becoming non-zero.
	//	IncomePerSecond will take longer to converge to zero when the player stops tapping.
	private const float INCOME_PER_SECOND_REFRESH_RATE_ACTIVE = 0.33f;
	/// <summary>
	/// Sampling interval while idle. Together with INCOME_PER_SECOND_DECAY_IDLE it sets the
	/// per-sample decay factor exp(-0.1 / 0.2) = exp(-0.5) ≈ 0.607. An idle rate therefore falls to
	/// about 0.7% of its value after ten idle samples, roughly one second.
	/// </summary>
	private const float INCOME_PER_SECOND_REFRESH_RATE_IDLE = 0.1f;

	/// <summary>
	/// These multiply the gold empire and premium drop chances while the matching tap quest is
	/// active. For example, a gold empire chance of 0.02 becomes 0.025.
	/// </summary>
	private const float QUEST_COEFFICIENT_TAP_GOLD_EMPIRE = 1.25f;
	private const float QUEST_COEFFICIENT_TAP_PREMIUM = 1.25f;

	/// <summary>
	/// Countdown lengths for s_tap_idle_timer. set_tap_idle_timer picks 1 while a TapIncome or
	/// TapCrit lucky event is current and 60 otherwise.
	/// </summary>
	private const float TAP_IDLE_DURATION = 60f;
	private const float TAP_IDLE_DURATION_LUCKY_EVENT = 1f;
	/// <summary>
	/// Base fraction of tap income. TapIncomeCoefficient multiplies it by get_tap_multiplier: with
	/// no Midas tier and one 2× timed effect that is 0.02 × 2.0 = 0.04, and with tier 0 alone it is
	/// 0.02 × 2.0 = 0.04 as well.
	/// </summary>
	private const double TAP_INCOME_COEFFICIENT_BASE = 2.0 / 100.0;

	/// <summary>
	/// Number of house taps after a reset before each reward's one-time forced drop. The getter
	/// returns 1.0 once the lineage's house tap count is strictly greater than the count at reset
	/// plus this value, so 500 means the 501st further tap.
	/// </summary>
	private const int NUM_TAPS_FORCED_CRATE_KEY = 500;
	private const int NUM_TAPS_FORCED_CURRENCY_GOLD_EMPIRE = 500;
	private const int NUM_TAPS_FORCED_CURRENCY_PREMIUM = 1000;

	/// <summary>
	/// These SaveSystem keys persist between runs. setup calls the reset_forced_* methods, which
	/// overwrite the flags and thresholds every time setup runs.
	/// </summary>
	private const string SAVE_KEY_FORCED_CRATE_KEY = "TapManager::ForcedCrateKey";
	private const string SAVE_KEY_FORCED_CURRENCY_GOLD_EMPIRE = "TapManager::ForcedCurrencyGoldEmpire";
	private const string SAVE_KEY_FORCED_CURRENCY_PREMIUM = "TapManager::ForcedCurrencyPremium";
	/// <summary>
	/// Prefix only. setup appends each lineage's cached enum name, giving one tier key per lineage.
	/// </summary>
	private const string SAVE_KEY_MIDAS_TIER = "TapManager::MidasTier";
	private const string SAVE_KEY_NUM_TAPS_FORCED_CRATE_KEY = "TapManager::ForcedCrateKeyCount";
	private const string SAVE_KEY_NUM_TAPS_FORCED_CURRENCY_GOLD_EMPIRE = "TapManager::ForcedCurrencyGoldEmpireCount";
	private const string SAVE_KEY_NUM_TAPS_FORCED_CURRENCY_PREMIUM = "TapManager::ForcedCurrencyPremiumCount";

	/// <summary>
	/// Indexed by tier 0..8. A stored tier of -1 means no tier has been bought. Lookups outside the
	/// range fall back to coefficient 1.0 and price 0.0. The coefficient grows by 1.0 per tier
	/// while the cost rises faster.
	/// </summary>
	private static readonly List<MidasTier> MIDAS_TIERS = new List<MidasTier>()
	{
		new MidasTier(coefficient: 2.0, cost:   50),
		new MidasTier(coefficient: 3.0, cost:   56),
		new MidasTier(coefficient: 4.0, cost:   64),
		new MidasTier(coefficient: 5.0, cost:   72),
		new MidasTier(coefficient: 6.0, cost:   82),
		new MidasTier(coefficient: 7.0, cost:   94),
		new MidasTier(coefficient: 8.0, cost:  108),
		new MidasTier(coefficient: 9.0, cost:  124),
		new MidasTier(coefficient: 10.0, cost:  142),
	};

	/// <summary>
	/// Timed effects per reward currency. get_timed_effect_coefficient sums them to scale drop
	/// chances.
	/// </summary>
	private static Dictionary<PlayerResourceType, List<TimedEffect>> s_timed_effects = new Dictionary<PlayerResourceType, List<TimedEffect>>(4);
	/// <summary>
	/// Timed tap-income effects per lineage. get_tap_timed_effect_coefficient sums them into the
	/// tap multiplier.
	/// </summary>
	private static Dictionary<LineageType, List<TimedEffect>> s_timed_effects_tap = new Dictionary<LineageType, List<TimedEffect>>(4);
	/// <summary>
	/// Filled by setup. Indexing it before setup, or with a lineage missing from
	/// EnumList.LINEAGE_TYPE, throws KeyNotFoundException.
	/// </summary>
	private static Dictionary<LineageType, string> s_save_keys_midas_tier = new Dictionary<LineageType, string>(4);

	/// <summary>
	/// Handle for the sampling coroutine, passed by ref to start_coroutine in setup.
	/// </summary>
	private static Coroutine s_coroutine_idle = null;

	/// <summary>
	/// Streak state written by on_house_tap_listener. The idle branch of
	/// calculate_income_per_second zeroes the counter and both income totals, so the next
	/// soft-currency tap starts a new streak and records a new first time.
	/// </summary>
	private static double s_tap_counter = 0.0;
	/// <summary>
	/// Per-sample multiplier for the idle decay, about 0.607. It is set once when the coroutine
	/// body first runs.
	/// </summary>
	private static double s_tap_idle_decay = 0.0;
	private static double s_tap_income = 0.0;
	private static double s_tap_income_no_advisors = 0.0;
	/// <summary>
	/// Highest rate seen in the current streak. It is reported through on_tap_streak_complete_event
	/// and then cleared once the counter is back at zero.
	/// </summary>
	private static double s_tap_income_peak = 0.0;
	private static double s_tap_time_first = 0.0;
	private static double s_tap_time_last = 0.0;
	/// <summary>
	/// Starts at float.MaxValue so the countdown cannot reach zero before setup assigns a real
	/// duration.
	/// </summary>
	private static float s_tap_idle_timer = float.MaxValue;

	/// <summary>
	/// Designer-set tuning values. setup copies the chance and income coefficient for critical taps
	/// into static properties; the per-reward chances are read again on every query.
	/// </summary>
	[SerializeField] private double m_critical_tap_income_coefficient;
	[SerializeField] private float m_critical_tap_chance;
	[SerializeField] private float m_critical_tap_crate_key_chance;
	[SerializeField] private float m_critical_tap_festival_chance;
	[SerializeField] private float m_critical_tap_festival_chance_low;
	[SerializeField] private float m_critical_tap_gold_empire_chance;
	[SerializeField] private float m_critical_tap_premium_chance;

	public static event System.Action on_midas_tap_upgraded_event = null;
	/// <summary>
	/// Can fire on consecutive samples. Once s_tap_idle_timer is at or below zero, the coroutine
	/// calls set_tap_idle on every pass until a tap or a suppressed idle restarts the timer.
	/// </summary>
	public static event System.Action on_tap_idle_event = null;
	public static event System.Action<double> on_tap_streak_complete_event = null; //Passing peak TPS
	public static event System.Action<LineageType> on_timed_tap_multiplier_added_event = null;

	/// <summary>
	/// When this names a reward, that reward's chance getter returns 1.0, subject to the gates
	/// checked before it. Invalid means no override.
	/// </summary>
	public static PlayerResourceType DebugPlayerResourceType { get; private set; } = PlayerResourceType.Invalid;
	public static double CriticalTapIncomeCoefficient { get; private set; }
	public static float CriticalTapChance { get; private set; }
	public static double IncomePerSecondNoAdvisors { get; private set; } = 0.0;
	public static double IncomePerSecond { get; private set; } = 0.0;
	/// <summary>
	/// While true, set_tap_idle restarts the countdown instead of marking idle and raising the idle
	/// event.
	/// </summary>
	public static bool IsSupressed { get; set; } = false;
	public static bool IsTapIdling { get; private set; } = false;
	/// <summary>
	/// Counts every non-null house tap, including taps that are not soft currency. It is zeroed
	/// only when a resume starts a new session.
	/// </summary>
	public static int NumHouseTapsThisSession { get; private set; } = 0;
	public static float TapColliderResetDelay { get; private set; } = 0.1f;

	//Forced
	public static bool HasHadForcedCrateKey
	{
		// Each access goes straight to SaveSystem; nothing is cached in this class.
		get => SaveSystem.get_bool(SAVE_KEY_FORCED_CRATE_KEY);
		private set => SaveSystem.set_bool(SAVE_KEY_FORCED_CRATE_KEY, value);
	}

	public static bool HasHadForcedCurrencyGoldEmpire
	{
		get => SaveSystem.get_bool(SAVE_KEY_FORCED_CURRENCY_GOLD_EMPIRE);
		private set => SaveSystem.set_bool(SAVE_KEY_FORCED_CURRENCY_GOLD_EMPIRE, value);
	}

	public static bool HasHadForcedCurrencyPremium
	{
		get => SaveSystem.get_bool(SAVE_KEY_FORCED_CURRENCY_PREMIUM);
		private set => SaveSystem.set_bool(SAVE_KEY_FORCED_CURRENCY_PREMIUM, value);
	}

	//Midas
	public static double MidasTapCoefficient => get_midas_tap_coefficient(tier: MidasTierCurrent);
	/// <summary>
	/// Clamped through MidasTierNext, so at the top tier this equals MidasTapCoefficient.
	/// </summary>
	public static double MidasTapCoefficientNext => get_midas_tap_coefficient(tier: MidasTierNext);
	/// <summary>
	/// Reads the active lineage's stored tier. It is -1 when none has been bought, which makes
	/// MidasTapCoefficient 1.0.
	/// </summary>
	public static int MidasTierCurrent => get_midas_tier_current(lineage_type: KingdomManager.ActiveLineage);
	public static int MidasTierMax => (TapManager.MIDAS_TIERS.Count - 1); //Zero Indexed
	/// <summary>
	/// From -1 this gives tier 0, with coefficient 2.0. At tier 8 the current and next tiers are
	/// equal.
	/// </summary>
	public static int MidasTierNext => Mathf.Min(MidasTierCurrent + 1, MidasTierMax);

	//Forced
	public static int NumTapsForcedCrateKey
	{
		get => SaveSystem.get_int(SAVE_KEY_NUM_TAPS_FORCED_CRATE_KEY);
		private set => SaveSystem.set_int(SAVE_KEY_NUM_TAPS_FORCED_CRATE_KEY, value);
	}

	public static int NumTapsForcedCurrencyGoldEmpire
	{
		get => SaveSystem.get_int(SAVE_KEY_NUM_TAPS_FORCED_CURRENCY_GOLD_EMPIRE);
		private set => SaveSystem.set_int(SAVE_KEY_NUM_TAPS_FORCED_CURRENCY_GOLD_EMPIRE, value);
	}

	public static int NumTapsForcedCurrencyPremium
	{
		get => SaveSystem.get_int(SAVE_KEY_NUM_TAPS_FORCED_CURRENCY_PREMIUM);
		private set => SaveSystem.set_int(SAVE_KEY_NUM_TAPS_FORCED_CURRENCY_PREMIUM, value);
	}

	/// <summary>
	/// Includes both the Midas and the timed tap bonuses. The NoTimedBonus variant multiplies by
	/// the raw Midas coefficient instead, so with no tier it gives 0.02 × 1.0.
	/// </summary>
	public static double TapIncomeCoefficient => (TAP_INCOME_COEFFICIENT_BASE * get_tap_multiplier(lineage: KingdomManager.ActiveLineage));
	public static double TapIncomeCoefficientNoTimedBonus => (TAP_INCOME_COEFFICIENT_BASE * MidasTapCoefficient);
		
	//
	// GENERAL
	//

	public static void setup()
	{
		// add_listeners unsubscribes first, so running setup again does not register the handlers
		// twice.
		add_listeners();

		// Copied once. Later edits to the data object take effect only when setup runs again.
		TapManager.CriticalTapChance = TapManager.Data.m_critical_tap_chance;
		TapManager.CriticalTapIncomeCoefficient = TapManager.Data.m_critical_tap_income_coefficient;
		TapManager.DebugPlayerResourceType = PlayerResourceType.Invalid;
		// Builds the per-lineage key map that get_midas_tier_current, increment_midas_tier and
		// debug_set_midas_tier index into.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage = EnumList.LINEAGE_TYPE[i];
			TapManager.s_save_keys_midas_tier[lineage] = (TapManager.SAVE_KEY_MIDAS_TIER + EnumCache.LINEAGE_TYPE[lineage]);
		}

		// Each reset clears the reward's flag and moves its threshold to the current house tap
		// count plus its constant. A forced drop is therefore due only after more than 500 further
		// taps (1000 for premium), counted from this setup.
		TapManager.reset_forced_crate_key();
		TapManager.reset_forced_currency_gold_empire();
		TapManager.reset_forced_currency_premium();
		// Gives the countdown a real starting value before the coroutine begins subtracting from
		// it.
		TapManager.set_tap_idle_timer();

		// The coroutine runs for the life of the owner and drives both the rate sampling and the
		// idle countdown.
		TapManager.start_coroutine(TapManager.income_per_second_coroutine(), ref s_coroutine_idle);
	}

	//
	// PUBLIC
	//

	public static void add_tap_effect_coefficient(LineageType lineage, TimedEffect timed_effect)
	{
		// Null effects and effects with no time left are ignored, and no list is created for them.
		if (timed_effect == null || timed_effect.SecondsRemaining <= 0.0)
			return;

		if (!TapManager.s_timed_effects_tap.TryGetValue(lineage, out List<TimedEffect> timed_effects))
		{
			timed_effects = new List<TimedEffect>();
			TapManager.s_timed_effects_tap[lineage] = timed_effects;
		}

		timed_effects.add_unique(timed_effect);
		// Raised after every accepted call, whatever add_unique did with the effect.
		TapManager.on_timed_tap_multiplier_added_event?.Invoke(lineage);
	}

	/// <summary>
	/// Unlike add_tap_effect_coefficient, this raises no event.
	/// </summary>
	public static void add_timed_effect_coefficient(PlayerResourceType player_resource_type, TimedEffect timed_effect)
	{
		if (timed_effect == null || timed_effect.SecondsRemaining <= 0.0)
			return;

		if (!TapManager.s_timed_effects.TryGetValue(player_resource_type, out List<TimedEffect> timed_effects))
		{
			timed_effects = new List<TimedEffect>();
			TapManager.s_timed_effects[player_resource_type] = timed_effects;
		}

		timed_effects.add_unique(timed_effect);
	}

	public static double get_midas_tap_coefficient(int tier)
	{
		// Only the upper end is clamped: tier 20 becomes 8 and gives 10.0, while -1 stays out of
		// range and gives 1.0.
		tier = Mathf.Min(tier, TapManager.MidasTierMax);
		return (TapManager.MIDAS_TIERS.is_index_valid(tier) ? TapManager.MIDAS_TIERS[tier].TapCoefficient : 1.0);
	}

	public static double get_midas_tap_price(int tier)
	{
		// No clamping here, so tier 9 and tier -1 both cost 0.0.
		return (TapManager.MIDAS_TIERS.is_index_valid(tier) ? TapManager.MIDAS_TIERS[tier].Cost : 0.0);
	}

	public static int get_midas_tier_current(LineageType lineage_type)
	{
		// The default of -1 marks a lineage with no tier bought.
		return SaveSystem.get_int(key: TapManager.s_save_keys_midas_tier[lineage_type], default_value: -1);
	}

	public static int get_midas_tier_next(LineageType lineage_type)
	{
		//Always allow the player to upgrade if they can afford; `MidasTier` limits to the max allowable tier.
		return Mathf.Min(get_midas_tier_current(lineage_type) + 1, TapManager.MidasTierMax);
	}

	/// <summary>
	/// Among the lineage's effects whose window contains time, returns the one with the fewest
	/// seconds remaining. It returns null when the lineage has no list, the list is empty, or no
	/// effect is active.
	/// </summary>
	public static TimedEffect get_next_timed_tap_effect(LineageType lineage, double time = 0.0)
	{
		if (!TapManager.s_timed_effects_tap.TryGetValue(lineage, out List<TimedEffect> timed_effects) || timed_effects.is_null_or_empty())
			return null;

		// A time of zero or less means the current time.
		if (time <= 0.0)
			time = Main.CurrentTime;

		TimedEffect timed_effect = null;
		for (int i = 0; i < timed_effects.Count; ++i)
		{
			TimedEffect temp = timed_effects.value_or_default(i);
			// Both window bounds are inclusive, and null entries are skipped.
			if (temp != null && time >= temp.TimeBegin && time <= temp.TimeEnd)
			{
				if (timed_effect == null || temp.SecondsRemaining < timed_effect.SecondsRemaining)
					timed_effect = temp;
			}
		}
		return timed_effect;
	}

	public static double get_tap_chance_crate_key()
	{
		//Debug
		if (TapManager.DebugPlayerResourceType == PlayerResourceType.CrateKey)
			return 1.0;

		//have to take 50 taps before we can get a Crate key from a regular tap. (The Facebook permission took them like 1000 taps in one session?)
		//Also Crate Keys are not available for a Facebook user who has not granted permission to post on their timeline.
		int num_taps = Statistics.get_num_taps_house(KingdomManager.ActiveLineage);
		// These gates are checked before the forced drop. A pending forced key waits until the tap
		// count reaches 50, the Facebook reward feature is available, and no lucky event has time
		// remaining.
		if (num_taps < 50 || !FacebookRewardManager.IsAvailable || LuckyEventManager.SecondsRemaining > 0.0)
			return 0.0;

		//Force Crate Key drop at tap x.
		if (!TapManager.HasHadForcedCrateKey && num_taps > TapManager.NumTapsForcedCrateKey)
		{
			TapManager.HasHadForcedCrateKey = true;
			return 1.0;
		}

		//Crate Keys will no longer scale by Gold Empire bonuses
		return (TapManager.Data.m_critical_tap_crate_key_chance * TapManager.get_timed_effect_coefficient(PlayerResourceType.CrateKey, 0.0));
	}

	public static double get_tap_chance_festival()
	{
		//Exit if no festival.
		if (FestivalManager.FeatureState != FeatureState.Active)
			return 0.0;

		//Debug
		if (PlayerResourceManager.is_currency_festival(TapManager.DebugPlayerResourceType))
			return 1.0;

		//Reduced odds if festival limit is reached.
		if (PlayerResourceManager.is_at_daily_limit_tap(FestivalManager.ActiveCurrencyFestival))
			return TapManager.Data.m_critical_tap_festival_chance_low;

		// The reduced chance at the daily limit is returned unscaled. Only this normal path
		// applies the active festival currency's timed coefficient.
		return (TapManager.Data.m_critical_tap_festival_chance * TapManager.get_timed_effect_coefficient(FestivalManager.ActiveCurrencyFestival, 0.0));
	}

	public static double get_tap_chance_gold_empire()
	{
		// This availability check comes before the debug override, so forcing gold empire has no
		// effect while it is unavailable.
		if (!GoldEmpireManager.IsAvailable)
			return 0.0;
		
		//Debug
		if (TapManager.DebugPlayerResourceType == PlayerResourceType.CurrencyGoldEmpire)
			return 1.0;
		
		//Force Gold Empire drop at tap x.
		if (!TapManager.HasHadForcedCurrencyGoldEmpire && Statistics.get_num_taps_house(KingdomManager.ActiveLineage) > TapManager.NumTapsForcedCurrencyGoldEmpire)
		{
			// Consumed the same way as the crate key: the flag is set by the query that returns
			// 1.0.
			TapManager.HasHadForcedCurrencyGoldEmpire = true;
			return 1.0;
		}

		double critical_tap_chance = (TapManager.Data.m_critical_tap_gold_empire_chance * TapManager.get_timed_effect_coefficient(PlayerResourceType.CurrencyGoldEmpire, 0.0));
		// Example: a base of 0.01 with a 2× timed effect gives 0.02, and 0.025 while the
		// TapCurrencyGoldEmpire quest is active.
		return (QuestManager.is_active(QuestType.TapCurrencyGoldEmpire) ? (critical_tap_chance * TapManager.QUEST_COEFFICIENT_TAP_GOLD_EMPIRE) : critical_tap_chance);
	}

	/// <summary>
	/// Premium has no availability gate. Only the debug override, the forced drop and the scaled
	/// base chance decide it.
	/// </summary>
	public static double get_tap_chance_currency_premium()
	{
		//Debug
		if (TapManager.DebugPlayerResourceType == PlayerResourceType.CurrencyPremium)
			return 1.0;
		
		//Force Premium Currency drop at tap x.
		if (!TapManager.HasHadForcedCurrencyPremium && Statistics.get_num_taps_house(KingdomManager.ActiveLineage) > TapManager.NumTapsForcedCurrencyPremium)
		{
			TapManager.HasHadForcedCurrencyPremium = true;
			return 1.0;
		}

		double critical_tap_chance = (TapManager.Data.m_critical_tap_premium_chance * TapManager.get_timed_effect_coefficient(PlayerResourceType.CurrencyPremium, 0.0));
		return (QuestManager.is_active(QuestType.TapCurrencyPremium) ? (critical_tap_chance * TapManager.QUEST_COEFFICIENT_TAP_PREMIUM) : critical_tap_chance);
	}

	/// <summary>
	/// Adds the two sources rather than multiplying them, and counts each only above 1.0. Midas
	/// tier 0 (2.0) plus a 3× timed effect gives 5.0; with neither it returns 1.0. The Midas part
	/// always comes from the active lineage, whatever lineage is passed.
	/// </summary>
	public static double get_tap_multiplier(LineageType lineage)
	{
		//Tap Modifier multiples.
		double tap_modifier = 0.0;

		//Midas
		double midas_bonus = TapManager.MidasTapCoefficient;
		if (midas_bonus > 1.0)
			tap_modifier += midas_bonus;

		//Timed Effects
		double timed_bonus = TapManager.get_tap_timed_effect_coefficient(lineage: lineage);
		if (timed_bonus > 1.0)
			tap_modifier += timed_bonus;

		return (tap_modifier <= 0.0 ? 1.0 : tap_modifier);
	}

	/// <summary>
	/// A lineage with no list has no effects and gets the neutral 1.0.
	/// </summary>
	public static double get_tap_timed_effect_coefficient(LineageType lineage)
	{
		if (!TapManager.s_timed_effects_tap.TryGetValue(lineage, out List<TimedEffect> timed_effects))
			return 1.0;
		return TapManager.get_coefficient(timed_effects);
	}

	/// <summary>
	/// time is passed on to get_coefficient, where zero means now.
	/// </summary>
	public static double get_timed_effect_coefficient(PlayerResourceType player_resource_type, double time = 0.0)
	{
		if (!TapManager.s_timed_effects.TryGetValue(player_resource_type, out List<TimedEffect> timed_effects))
			return 1.0;
		return TapManager.get_coefficient(timed_effects, time);
	}

	/// <summary>
	/// Returns the stored list itself, so a caller's changes affect later coefficients. The empty
	/// list returned for a missing lineage is not stored.
	/// </summary>
	public static List<TimedEffect> get_tap_timed_effects(LineageType lineage)
	{
		if (TapManager.s_timed_effects_tap.TryGetValue(lineage, out List<TimedEffect> timed_effects))
			return timed_effects;
		return new List<TimedEffect>();
	}

	/// <summary>
	/// Does nothing at MidasTierMax; from -1 the first call stores 0. It then marks tapping idle,
	/// or restarts the countdown when suppressed, and raises the upgrade event last.
	/// </summary>
	public static void increment_midas_tier(LineageType lineage_type)
	{
		int current = TapManager.get_midas_tier_current(lineage_type);
		if (current >= TapManager.MidasTierMax)
			return;

		SaveSystem.set_int(key: TapManager.s_save_keys_midas_tier[lineage_type], value: (current + 1));
		TapManager.set_tap_idle();

		TapManager.on_midas_tap_upgraded_event?.Invoke();
	}

	/// <summary>
	/// True when any of the lineage's effects ends between now and now + duration, as
	/// MathHelper.within judges. It is false when the lineage has no list.
	/// </summary>
	public static bool is_timed_multiplier_expiring(LineageType lineage_type, double duration)
	{
		double time = (Main.CurrentTime + duration);
		if (TapManager.s_timed_effects_tap.TryGetValue(lineage_type, out List<TimedEffect> timed_effects))
		{
			for (int i = 0; i < timed_effects.Count; ++i)
			{
				if (MathHelper.within(timed_effects[i].TimeEnd, bound1: Main.CurrentTime, bound2: time))
					return true;
			}
		}

		return false;
	}

	public static void reset_forced_crate_key()
	{
		TapManager.HasHadForcedCrateKey = false;
		// The threshold is relative to the active lineage's house tap count at the moment of the
		// call.
		TapManager.NumTapsForcedCrateKey = (Statistics.get_num_taps_house(KingdomManager.ActiveLineage) + TapManager.NUM_TAPS_FORCED_CRATE_KEY);
	}

	public static void reset_forced_currency_gold_empire()
	{
		TapManager.HasHadForcedCurrencyGoldEmpire = false;
		TapManager.NumTapsForcedCurrencyGoldEmpire = (Statistics.get_num_taps_house(KingdomManager.ActiveLineage) + TapManager.NUM_TAPS_FORCED_CURRENCY_GOLD_EMPIRE);
	}

	public static void reset_forced_currency_premium()
	{
		TapManager.HasHadForcedCurrencyPremium = false;
		TapManager.NumTapsForcedCurrencyPremium = (Statistics.get_num_taps_house(KingdomManager.ActiveLineage) + TapManager.NUM_TAPS_FORCED_CURRENCY_PREMIUM);
	}

	//
	// DEBUG
	//

	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_cycle_tap_override()
	{
		// Invalid and premium are always offered; the others only when their getter reports a
		// chance above zero. Those getter calls can also trip a pending forced drop and set its
		// flag.
		List<PlayerResourceType> debug_resources = new List<PlayerResourceType>()
		{
			PlayerResourceType.Invalid,
			PlayerResourceType.CurrencyPremium,
		};

		//Active festival currency.
		if (TapManager.get_tap_chance_festival() > 0.0)
			debug_resources.Add(FestivalManager.ActiveCurrencyFestival);

		//Crate Key currency.
		if (TapManager.get_tap_chance_crate_key() > 0.0)
			debug_resources.Add(PlayerResourceType.CrateKey);

		//Gold Empire currency
		if (TapManager.get_tap_chance_gold_empire() > 0.0)
			debug_resources.Add(PlayerResourceType.CurrencyGoldEmpire);

		// IndexOf gives -1 for an override not in the list, so the cycle restarts at Invalid, and
		// stepping past the end wraps to index 0. Example: with [Invalid, CurrencyPremium,
		// CrateKey] and the override at CurrencyPremium, the next value is CrateKey.
		int index = debug_resources.IndexOf(TapManager.DebugPlayerResourceType) + 1;
		if (!debug_resources.is_index_valid(index))
			index = 0;

		TapManager.DebugPlayerResourceType = debug_resources[index];
	}

	/// <summary>
	/// Calls are compiled away unless DEBUG or UNITY_EDITOR is defined. The tier is written without
	/// clamping; no event is raised and idle state is left alone.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_set_midas_tier(LineageType lineage_type, int tier)
	{
		SaveSystem.set_int(TapManager.s_save_keys_midas_tier[lineage_type], tier);
	}

	//
	// CLASSES
	//
	private class MidasTier
	{
		/// <summary>
		/// One row of the Midas table: the coefficient that get_tap_multiplier adds for this tier,
		/// and its purchase price.
		/// </summary>
		public MidasTier(double coefficient, double cost)
		{
			this.TapCoefficient = coefficient;
			this.Cost = cost;
		}

		public double TapCoefficient { get; set; }
		public double Cost { get; set; } //Currency Premium
	}

	//
	// VALIDATION
	//

	public override void editor_validate()
	{
	}

	//
	// EVENT LISTENERS
	//
	private static void add_listeners()
	{
		// Removing before adding keeps each handler subscribed once, even when setup runs
		// repeatedly.
		remove_listeners();
		BuildingHouse.on_house_tap_event += on_house_tap_listener;
		KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event += on_lucky_event_complete_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	private static void remove_listeners()
	{
		BuildingHouse.on_house_tap_event -= on_house_tap_listener;
		KingdomManager.on_lineage_changed_event -= on_lineage_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event -= on_lucky_event_complete_listener;
		SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
	}

	//
	// PRIVATE
	//

	private static void calculate_income_per_second(bool is_idle)
	{
		//Haven't tapped in awhile, apply decay and exit early.
		if (is_idle)
		{
			// Idle: both rates shrink by the decay factor on each sample, and the streak
			// accumulators clear so the next tap starts fresh.
			TapManager.IncomePerSecond *= TapManager.s_tap_idle_decay;
			TapManager.IncomePerSecondNoAdvisors *= TapManager.s_tap_idle_decay;
			TapManager.s_tap_counter = TapManager.s_tap_income = TapManager.s_tap_income_no_advisors = 0.0;
		}
		else if (TapManager.s_tap_counter == 1.0)
		{
			// A single tap has no time span, so its income is taken directly as the per-second
			// rate.
			TapManager.IncomePerSecond = TapManager.s_tap_income;
			TapManager.IncomePerSecondNoAdvisors = TapManager.s_tap_income_no_advisors;
			TapManager.s_tap_income_peak = Math.Max(TapManager.s_tap_income_peak, TapManager.IncomePerSecond);
		}
		else
		{
			//Apply normal TPS calculation.
			double delta = (TapManager.s_tap_time_last - TapManager.s_tap_time_first);
			if (delta >= 1.0) //Avoid crazy values for really fast tapping.
			{
				TapManager.IncomePerSecond = (TapManager.s_tap_income / delta);
				TapManager.IncomePerSecondNoAdvisors = (TapManager.s_tap_income_no_advisors / delta);
				TapManager.s_tap_income_peak = Math.Max(TapManager.s_tap_income_peak, TapManager.IncomePerSecond);
			}
		}

		//Zero out extremely small numbers.
		if (TapManager.IncomePerSecond < (BuildingManager.IncomePerSecond * 0.0001))
			TapManager.IncomePerSecond = 0.0;
		// The same floor as the line above, using the building rate without advisors: at 10,000
		// per second, anything under 1.0 becomes 0.
		if (TapManager.IncomePerSecondNoAdvisors < (BuildingManager.IncomePerSecondNoAdvisors * 0.0001))
			TapManager.IncomePerSecondNoAdvisors = 0.0;

		//Bail if we are still tapping or nothing to check peak on.
		if (TapManager.s_tap_income_peak <= 0.0 || TapManager.s_tap_counter > 0.0)
			return;

		//We are idling and had a peak TPS
		TapManager.on_tap_streak_complete_event?.Invoke(TapManager.s_tap_income_peak);
		// Cleared after reporting, so each streak's peak is sent once.
		TapManager.s_tap_income_peak = 0.0;
	}

	private static void set_tap_idle()
	{
		// Suppression keeps the idle flag off and restarts the countdown, so no idle event fires
		// while it is set.
		if (TapManager.IsSupressed)
		{
			TapManager.IsTapIdling = false;
			TapManager.set_tap_idle_timer();
		}
		else
		{
			TapManager.IsTapIdling = true;
			TapManager.on_tap_idle_event?.Invoke();
		}
	}

	private static void set_tap_idle_timer()
	{
		// Restarts from the full duration every time; the value is shortened only for the two tap
		// lucky event types.
		TapManager.s_tap_idle_timer = TapManager.TAP_IDLE_DURATION;

		// Need to accelerate between tap tap quests
		if (LuckyEventManager.CurrentLuckyEventType == LuckyEventType.TapIncome ||
			LuckyEventManager.CurrentLuckyEventType == LuckyEventType.TapCrit)
		{
			TapManager.s_tap_idle_timer = TapManager.TAP_IDLE_DURATION_LUCKY_EVENT;
		}
	}

	private static double get_coefficient(List<TimedEffect> timed_effects, double time = 0.0)
	{
		// Sums the bonuses above 1.0 from effects at time, so 2× and 3× give 5×, not 6×. Bonuses
		// at or below 1.0 are skipped, and the result is never under 1.0.
		double coefficient = 0.0;
		if (time <= 0.0)
			time = Main.CurrentTime;
		for (int i = 0; i < timed_effects.Count; ++i)
		{
			TimedEffect timed_effect = timed_effects.value_or_default(i);
			if (timed_effect != null)
			{
				//add less than 1.0 effects, but clamp the final min to 1.0.
				double bonus = timed_effect.get_bonus(value: 1.0, time: time);
				if (bonus > 1.0)
					coefficient += bonus;
			}
		}
		return GameHelperTycoon.max(1.0, coefficient);
	}

	private static IEnumerator income_per_second_coroutine()
	{
		// exp(-0.1 / 0.2) ≈ 0.607; calculate_income_per_second reads it on idle samples.
		TapManager.s_tap_idle_decay = Math.Exp(-TapManager.INCOME_PER_SECOND_REFRESH_RATE_IDLE / INCOME_PER_SECOND_DECAY_IDLE);

		YieldInstruction wait_for_active = new WaitForSeconds(TapManager.INCOME_PER_SECOND_REFRESH_RATE_ACTIVE);
		YieldInstruction wait_for_idle = new WaitForSeconds(TapManager.INCOME_PER_SECOND_REFRESH_RATE_IDLE);
		while (true)
		{
			// Idle means more than 0.33 since the last tap. Idle samples run every 0.1 and active
			// samples every 0.33.
			bool is_idle = ((Main.CurrentTime - TapManager.s_tap_time_last) > TapManager.INCOME_PER_SECOND_REFRESH_RATE_ACTIVE);
			float delay = (is_idle ? TapManager.INCOME_PER_SECOND_REFRESH_RATE_IDLE : TapManager.INCOME_PER_SECOND_REFRESH_RATE_ACTIVE);

			// Skips the calculation when every rate and accumulator is effectively zero. In that
			// case the streak-complete check is skipped too.
			if (TapManager.s_tap_income > 0.0000001 || TapManager.IncomePerSecond > 0.0000001 || TapManager.s_tap_income_no_advisors > 0.0000001 || TapManager.IncomePerSecondNoAdvisors > 0.0000001)
				TapManager.calculate_income_per_second(is_idle);

			// Counts down by the planned delay, not by measured time.
			TapManager.s_tap_idle_timer -= delay;
			if (TapManager.s_tap_idle_timer <= 0.0f)
				TapManager.set_tap_idle();

			yield return (is_idle ? wait_for_idle : wait_for_active);
		}
	}

	//
	// EVENT LISTENERS
	//

	private static void on_application_resume_listener(bool is_new_session_on_return)
	{
		// Only a resume that starts a new session resets the session tap count.
		if (is_new_session_on_return)
			TapManager.NumHouseTapsThisSession = 0;
	}

	private static void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
	{
		if (tap_info == null)
			return;

		// Only soft-currency taps feed the rate. Every non-null tap still counts toward the
		// session and clears idling below.
		if (PlayerResourceManager.is_currency_soft(tap_info.PlayerResourceType))
		{
			TapManager.s_tap_time_last = Main.CurrentTime;
			TapManager.s_tap_counter++;

			//Set the initial timestamp for tap events. This is used to determine how fast the player is tapping.
			if (TapManager.s_tap_counter == 1.0)
				TapManager.s_tap_time_first = TapManager.s_tap_time_last;

			TapManager.s_tap_income += tap_info.Amount;

			// Income affected by advisors goes into the total only; everything else is also added
			// to the no-advisors total.
			if (!tap_info.IsAffectedByAdvisors)
				TapManager.s_tap_income_no_advisors += tap_info.Amount;
		}

		TapManager.NumHouseTapsThisSession++;

		TapManager.IsTapIdling = false;
		// Each tap restarts the countdown, so the idle event needs a full quiet period.
		TapManager.set_tap_idle_timer();
	}

	private static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
	{
		// Clears the streak and both rates without firing the streak event, because the peak is
		// zeroed too. Tap times are left as they are.
		TapManager.s_tap_income_peak = TapManager.s_tap_counter = TapManager.s_tap_income_no_advisors = TapManager.s_tap_income = 0;
		TapManager.IncomePerSecond = TapManager.IncomePerSecondNoAdvisors = 0.0;
	}

	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		if (lucky_event == null)
			return;

		// Accepting a tap lucky event marks idle at once, unless tapping is suppressed.
		if (lucky_event.LuckyEventType == LuckyEventType.TapIncome || lucky_event.LuckyEventType == LuckyEventType.TapCrit)
			set_tap_idle();
	}

	private static void on_lucky_event_complete_listener(LuckyEventTimedEffect luck_event_effect)
	{
		if (luck_event_effect == null)
			return;

		// set_tap_idle_timer picks 1 or 60 from whichever lucky event type is current at this
		// moment.
		if (luck_event_effect.LuckyEventType == LuckyEventType.TapIncome || luck_event_effect.LuckyEventType == LuckyEventType.TapCrit)
			set_tap_idle_timer();
	}

	//
	// UNIT TEST
	//
	static bool unit_test_HasHadForcedCurrencyGoldEmpire()
	{
		// Expects the saved flag to read false at the start, so it depends on the save state when
		// the test runs.
		Unit.test(!TapManager.HasHadForcedCurrencyGoldEmpire);
		TapManager.HasHadForcedCurrencyGoldEmpire = true;
		Unit.test(TapManager.HasHadForcedCurrencyGoldEmpire);

		return true;
	}

	static bool unit_test_HasHadForcedCurrencyPremium()
	{
		Unit.test(!TapManager.HasHadForcedCurrencyPremium);
		TapManager.HasHadForcedCurrencyPremium = true;
		Unit.test(TapManager.HasHadForcedCurrencyPremium);

		return true;
	}

	static bool unit_test_HasHadForcedCrateKey()
	{
		Unit.test(!TapManager.HasHadForcedCrateKey);
		TapManager.HasHadForcedCrateKey = true;
		Unit.test(TapManager.HasHadForcedCrateKey);

		return true;
	}

	static bool unit_test_MidasTapCoefficient()
	{
		Unit.test(TapManager.MidasTapCoefficient == TapManager.get_midas_tap_coefficient(tier: TapManager.MidasTierCurrent));

		return true;
	}

	static bool unit_test_MidasTapCoefficientNext()
	{
		Unit.test(TapManager.MidasTapCoefficientNext == TapManager.get_midas_tap_coefficient(tier: TapManager.MidasTierNext));

		return true;
	}

	static bool unit_test_MidasTierCurrent()
	{
		Unit.test(TapManager.MidasTierCurrent == TapManager.get_midas_tier_current(KingdomManager.ActiveLineage));

		return true;
	}

	static bool unit_test_MidasTierMax()
	{
		Unit.test(TapManager.MidasTierMax == (TapManager.MIDAS_TIERS.Count - 1));

		return true;
	}

	static bool unit_test_MidasTierNext()
	{
		Unit.test(TapManager.MidasTierNext == Mathf.Min(TapManager.MidasTierCurrent + 1, TapManager.MidasTierMax));

		return true;
	}

	static bool unit_test_NumTapsForcedCrateKey()
	{
		// Assumes the stored threshold reads 0 before it is written.
		Unit.test(TapManager.NumTapsForcedCrateKey == 0);
		TapManager.NumTapsForcedCrateKey = 5;
		Unit.test(TapManager.NumTapsForcedCrateKey == 5);

		return true;
	}

	static bool unit_test_NumTapsForcedCurrencyGoldEmpire()
	{
		Unit.test(TapManager.NumTapsForcedCurrencyGoldEmpire == 0);
		TapManager.NumTapsForcedCurrencyGoldEmpire = 3;
		Unit.test(TapManager.NumTapsForcedCurrencyGoldEmpire == 3);

		return true;
	}

	static bool unit_test_NumTapsForcedCurrencyPremium()
	{
		Unit.test(TapManager.NumTapsForcedCurrencyPremium == 0);
		TapManager.NumTapsForcedCurrencyPremium = 4;
		Unit.test(TapManager.NumTapsForcedCurrencyPremium == 4);

		return true;
	}

	static bool unit_test_TapIncomeCoefficient()
	{
		// With no timed effects, get_tap_multiplier equals the Midas coefficient, or 1.0 with no
		// tier, so both coefficients match.
		TapManager.s_timed_effects_tap.Clear();
		Unit.test(TapManager.TapIncomeCoefficient == TapManager.TapIncomeCoefficientNoTimedBonus);

		//Validate no stack of single Timed Modifier.
		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 2.0);
		temp.add_time(100.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);
		// 0.04 = 0.02 × 2.0 holds only with Earth active and no Midas tier; a tier 0 coefficient
		// would add 2.0 and give 0.08.
		Unit.test(TapManager.TapIncomeCoefficient == 0.04);
		temp.clear();
		TapManager.s_timed_effects_tap.Clear();
		return true;
	}

	static bool unit_test_TapIncomeCoefficientNoTimedBonus()
	{
		TapManager.s_timed_effects_tap.Clear();
		Unit.test(TapManager.TapIncomeCoefficientNoTimedBonus == TAP_INCOME_COEFFICIENT_BASE * TapManager.MidasTapCoefficient);

		//Validate no stack of single Timed Modifier.
		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 2.0);
		temp.add_time(100.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);
		// The timed effect must leave this value unchanged.
		Unit.test(TapManager.TapIncomeCoefficientNoTimedBonus == TAP_INCOME_COEFFICIENT_BASE * TapManager.MidasTapCoefficient);
		temp.clear();
		TapManager.s_timed_effects_tap.Clear();
		return true;
	}

	//
	// TESTS - method order is top down.
	//
	static bool unit_test_setup()
	{
		// Runs setup for real, which starts the coroutine that on_unit_test_start_listener stops.
		TapManager.setup();

		//Change critical tap chance/income to what data object has.
		Unit.test(TapManager.CriticalTapChance == TapManager.Data.m_critical_tap_chance);
		Unit.test(TapManager.CriticalTapIncomeCoefficient == TapManager.Data.m_critical_tap_income_coefficient);
		
		//Midas
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage = EnumList.LINEAGE_TYPE[i];
			Unit.test(!string.IsNullOrEmpty(TapManager.s_save_keys_midas_tier[lineage]));
		}

		//Forced
		Unit.test(!TapManager.HasHadForcedCrateKey);
		Unit.test(!TapManager.HasHadForcedCurrencyGoldEmpire);
		Unit.test(!TapManager.HasHadForcedCurrencyPremium);

		//Misc
		Unit.test(TapManager.s_tap_idle_timer > 0.0);
		
		// Confirms start_coroutine stored a handle through the ref argument.
		Unit.test(TapManager.s_coroutine_idle != null);
		return true;
	}

	static bool unit_test_add_tap_effect_coefficient()
	{
		TapManager.s_timed_effects_tap.Clear();
		// With no list for Earth, the neutral 1.0 is expected.
		Unit.test(TapManager.get_tap_timed_effect_coefficient(LineageType.Earth) == 1.0);

		//Validate no stack of single Timed Modifier.
		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 5.0);
		temp.add_time(100.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);
		// A single 5× effect sums to exactly 5.0.
		Unit.test(TapManager.get_tap_timed_effect_coefficient(LineageType.Earth) == 5.0);
		temp.clear();
		TapManager.s_timed_effects_tap.Clear();
		return true;
	}

	static bool unit_test_add_timed_effect_coefficient()
	{
		//Validate single Timed Modifier + no less than 1 modifier.
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
		{
			PlayerResourceType resource = EnumList.PLAYER_RESOURCE_TYPE[i];

			// The null effect is ignored, so the coefficient stays neutral.
			TapManager.add_timed_effect_coefficient(player_resource_type: resource, timed_effect: null);
			Unit.test(TapManager.get_timed_effect_coefficient(resource) == 1.0);

			//Add single timed effect.
			TimedEffect temp = new TimedEffect(tag: $"UNIT_TEST_{i}", multiplier: (i + 1));
			temp.add_time(1.0);
			TapManager.add_timed_effect_coefficient(player_resource_type: resource, timed_effect: temp);
			// Resource i gets multiplier i + 1, so each check expects a distinct value.
			Unit.test(TapManager.get_timed_effect_coefficient(resource) == (i + 1));
			temp.clear();
		}
		TapManager.s_timed_effects.Clear();

		return true;
	}

	static bool unit_test_get_midas_tap_coefficient()
	{
		// -1 is out of range and falls back to 1.0.
		Unit.test(TapManager.get_midas_tap_coefficient(-1) == 1.0);

		for (int i = 0; i <= TapManager.MidasTierMax; ++i)
			Unit.test(TapManager.get_midas_tap_coefficient(i) > 1.0);

		return true;
	}

	static bool unit_test_get_midas_tap_price()
	{
		// -1 is out of range and falls back to a price of 0.0.
		Unit.test(TapManager.get_midas_tap_price(-1) == 0.0);

		for (int i = 0; i <= TapManager.MidasTierMax; ++i)
			Unit.test(TapManager.get_midas_tap_price(i) > 0.0);

		return true;
	}

	static bool unit_test_get_midas_tier_current()
	{
		//Set to a known default.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage = EnumList.LINEAGE_TYPE[i];

			// Expects the -1 default, so no tier may be stored for any lineage when this runs.
			Unit.test(TapManager.get_midas_tier_current(lineage) == (-1));

			//Change and test.
			SaveSystem.set_int(key: TapManager.s_save_keys_midas_tier[lineage], value: 3);
			Unit.test(TapManager.get_midas_tier_current(lineage) == 3);
		}

		return true;
	}

	static bool unit_test_get_midas_tier_next()
	{
		//Set to a known default.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage = EnumList.LINEAGE_TYPE[i];
			Unit.test(TapManager.get_midas_tier_next(lineage) == 0);
			Unit.test(TapManager.get_midas_tier_next(lineage) <= TapManager.MidasTierMax);

			//Change and test.
			SaveSystem.set_int(key: TapManager.s_save_keys_midas_tier[lineage], value: 3);
			// 3 + 1 = 4, below the clamp of 8.
			Unit.test(TapManager.get_midas_tier_next(lineage) == 4);
		}

		return true;
	}

	static bool unit_test_get_next_timed_tap_effect()
	{
		TapManager.s_timed_effects_tap.Clear();
		// Earth has no list after Clear, so null is expected.
		Unit.test(TapManager.get_next_timed_tap_effect(LineageType.Earth, 0.0) == null);

		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 10.0);
		temp.add_time(100.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);

		TimedEffect timed_effect = TapManager.get_next_timed_tap_effect(LineageType.Earth, 0.0);
		Unit.test(timed_effect != null);
		Unit.test(timed_effect.Multiplier == 10.0);
		// Expects the effect to report its full 100 seconds right after being added.
		Unit.test(timed_effect.SecondsRemaining == 100.0);

		// 100.0 is an absolute time, and the test expects it to fall outside the effect's window.
		timed_effect = TapManager.get_next_timed_tap_effect(LineageType.Earth, 100.0);
		Unit.test(timed_effect == null);

		temp.clear();
		TapManager.s_timed_effects_tap.Clear();
		return true;
	}

	static bool unit_test_get_tap_chance_crate_key()
	{
		//Can't get crate key drop if player hasn't tapped enough.
		Unit.test(TapManager.get_tap_chance_crate_key() == 0.0);

		//Grant a Crate Key.
		PlayerResourceManager.add_amount(PlayerResourceType.CrateKey, 1.0, PlayerResourceSource.UnitTest);
		Unit.test(TapManager.get_tap_chance_crate_key() == 1.0);
		Unit.test(TapManager.HasHadForcedCrateKey);

		//More taps do not guarantee more drops.
		Unit.test(TapManager.get_tap_chance_crate_key() > 0.0);
		Unit.test(TapManager.get_tap_chance_crate_key() < 1.0);
		Unit.test(TapManager.get_tap_chance_crate_key() == TapManager.Data.m_critical_tap_crate_key_chance);

		return true;
	}

	static bool unit_test_get_tap_chance_festival()
	{
		//No active Festival.
		Unit.test(TapManager.get_tap_chance_festival() == 0.0);

		//Not testing for an active Festival, yet
		return true;
	}

	static bool unit_test_get_tap_chance_gold_empire()
	{

		//Player hasn't Gold Empire unlocked and can't get drop.
		Unit.test(TapManager.get_tap_chance_gold_empire() == 0.0);

		//Grant a Gold Empire currency.
		PlayerResourceManager.add_amount(PlayerResourceType.CurrencyGoldEmpire, 1.0, PlayerResourceSource.UnitTest);
		// Expects the forced drop to be due and consumed by this call.
		Unit.test(TapManager.get_tap_chance_gold_empire() == 1.0);
		Unit.test(TapManager.HasHadForcedCurrencyGoldEmpire);

		//More taps do not guarantee more drops.
		Unit.test(TapManager.get_tap_chance_gold_empire() > 0.0);
		Unit.test(TapManager.get_tap_chance_gold_empire() < 1.0);
		Unit.test(TapManager.get_tap_chance_gold_empire() == TapManager.Data.m_critical_tap_gold_empire_chance);

		return true;
	}

	static bool unit_test_get_tap_chance_currency_premium()
	{
		Unit.test(TapManager.get_tap_chance_currency_premium() > 0.0);
		Unit.test(TapManager.get_tap_chance_currency_premium() < 1.0);

		Unit.test(TapManager.get_tap_chance_currency_premium() == 1.0);
		Unit.test(TapManager.HasHadForcedCurrencyPremium);

		//More taps do not guarantee more drops.
		Unit.test(TapManager.get_tap_chance_currency_premium() > 0.0);
		Unit.test(TapManager.get_tap_chance_currency_premium() < 1.0);
		Unit.test(TapManager.get_tap_chance_currency_premium() == TapManager.Data.m_critical_tap_premium_chance);
		return true;
	}

	static bool unit_test_get_tap_multiplier()
	{
		TapManager.s_timed_effects_tap.Clear();
		Unit.test(TapManager.get_tap_multiplier(LineageType.Earth) == 1.0);

		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 7.0);
		temp.add_time(100.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);
		// 7.0 requires no Midas tier on the active lineage, since any tier's coefficient would be
		// added to the timed 7.0.
		Unit.test(TapManager.get_tap_multiplier(LineageType.Earth) == 7.0);
		temp.clear();
		TapManager.s_timed_effects_tap.Clear();
		return true;
	}

	static bool unit_test_get_tap_timed_effect_coefficient()
	{
		return true;
	}

	static bool unit_test_get_timed_effect_coefficient()
	{
		//Validate single Timed Modifier + no less than 1 modifier.
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
		{
			PlayerResourceType resource = EnumList.PLAYER_RESOURCE_TYPE[i];
			// Expects no timed effects stored for any resource at this point.
			Unit.test(TapManager.get_timed_effect_coefficient(resource) == 1.0);

			//Add single timed effect.
			TimedEffect temp = new TimedEffect(tag: $"UNIT_TEST_{i}", multiplier: (i + 1));
			temp.add_time(1.0);
			TapManager.add_timed_effect_coefficient(player_resource_type: resource, timed_effect: temp);
			Unit.test(TapManager.get_timed_effect_coefficient(resource) == (i + 1));
			temp.clear();
		}
		TapManager.s_timed_effects.Clear();

		return true;
	}

	static bool unit_test_get_tap_timed_effects()
	{
		TapManager.s_timed_effects_tap.Clear();
		// A missing lineage yields a fresh empty list rather than null.
		List<TimedEffect> timed_effects = TapManager.get_tap_timed_effects(LineageType.Earth);
		Unit.test(timed_effects != null);
		Unit.test(timed_effects.Count == 0);

		//Stack timed effects, make sure we only get one back.
		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 6.0);
		temp.add_time(300.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);
		timed_effects = TapManager.get_tap_timed_effects(LineageType.Earth);
		Unit.test(timed_effects != null);
		Unit.test(timed_effects.Count == 1);
		Unit.test(timed_effects[0] != null);
		Unit.test(timed_effects[0].Multiplier == 6.0);
		Unit.test(timed_effects[0].SecondsRemaining == 300.0);

		temp.clear();
		TapManager.s_timed_effects_tap.Clear();
		return true;
	}

	static bool unit_test_increment_midas_tier()
	{
		//Increment each midas tier we have.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage = EnumList.LINEAGE_TYPE[i];
			int before = TapManager.get_midas_tier_current(lineage);
			TapManager.increment_midas_tier(lineage);
			// Holds only while every lineage is below MidasTierMax; at the max the tier does not
			// change.
			Unit.test(TapManager.get_midas_tier_current(lineage) != before);
		}

		//Making sure we restart tap timer.
		Unit.test(TapManager.IsTapIdling);

		return true;
	}

	static bool unit_test_is_timed_multiplier_expiring()
	{
		TapManager.s_timed_effects_tap.Clear();
		// No list for Earth, so nothing can be expiring.
		Unit.test(!TapManager.is_timed_multiplier_expiring(LineageType.Earth, 333.0));

		TimedEffect temp = new TimedEffect(tag: "UNIT_TEST", multiplier: 8.0);
		temp.add_time(333.0);
		TapManager.add_tap_effect_coefficient(LineageType.Earth, temp);

		//Not expiring.
		Unit.test(!TapManager.is_timed_multiplier_expiring(LineageType.Earth, 0.0));
		Unit.test(!TapManager.is_timed_multiplier_expiring(LineageType.Earth, 333.0));

		//Expiring.
		Unit.test(TapManager.is_timed_multiplier_expiring(LineageType.Earth, 333.1));
		temp.clear();
		TapManager.s_timed_effects_tap.Clear();

		return true;
	}

	static bool unit_test_reset_forced_crate_key()
	{
		//Set to a known default.
		TapManager.HasHadForcedCrateKey = true;
		// Seeds values that reset_forced_crate_key must overwrite.
		TapManager.NumTapsForcedCrateKey = 0;

		//Reset the world.
		TapManager.reset_forced_crate_key();
		Unit.test(!TapManager.HasHadForcedCrateKey);
		Unit.test(TapManager.NumTapsForcedCrateKey == (Statistics.get_num_taps_house(KingdomManager.ActiveLineage) + TapManager.NUM_TAPS_FORCED_CRATE_KEY));

		return true;
	}

	static bool unit_test_reset_forced_currency_gold_empire()
	{
		//Set to a known default.
		TapManager.HasHadForcedCurrencyGoldEmpire = true;
		TapManager.NumTapsForcedCurrencyGoldEmpire = 0;

		//Reset the world.
		TapManager.reset_forced_currency_gold_empire();
		Unit.test(!TapManager.HasHadForcedCurrencyGoldEmpire);
		Unit.test(TapManager.NumTapsForcedCurrencyGoldEmpire == (Statistics.get_num_taps_house(KingdomManager.ActiveLineage) + TapManager.NUM_TAPS_FORCED_CURRENCY_GOLD_EMPIRE));

		return true;
	}

	static bool unit_test_reset_forced_currency_premium()
	{
		//Set to a known default.
		TapManager.HasHadForcedCurrencyPremium = true;
		TapManager.NumTapsForcedCurrencyPremium = 0;

		//Reset the world.
		TapManager.reset_forced_currency_premium();
		Unit.test(!TapManager.HasHadForcedCurrencyPremium);
		Unit.test(TapManager.NumTapsForcedCurrencyPremium == (Statistics.get_num_taps_house(KingdomManager.ActiveLineage) + TapManager.NUM_TAPS_FORCED_CURRENCY_PREMIUM));

		return true;
	}
	
	static bool unit_test_calculate_income_per_second()
	{
		//Ignores values below some threshold.
		TapManager.s_tap_income = 1000.0;
		TapManager.s_tap_income_no_advisors = 100.0;
		TapManager.s_tap_income_peak = 10;
		// The counter is 0 and there is no time span, so no rate is set. Because the peak of 10 is
		// positive with the counter at 0, the streak event fires and clears the peak.
		TapManager.calculate_income_per_second(is_idle: false);
		Unit.test(TapManager.IncomePerSecond == 0.0);
		Unit.test(TapManager.IncomePerSecondNoAdvisors == 0.0);
		Unit.test(TapManager.s_tap_income_peak == 0.0);

		TapManager.s_tap_income = 1000.0;
		TapManager.s_tap_income_no_advisors = 100.0;
		TapManager.s_tap_income_peak = 10;
		TapManager.s_tap_time_first = 0.0;
		TapManager.s_tap_time_last = 1.0;
		// A span of 1.0 gives 1000 per second. The peak then rises to 1000, is reported and is
		// cleared as before.
		TapManager.calculate_income_per_second(is_idle: false);
		Unit.test(TapManager.IncomePerSecond == (TapManager.s_tap_income / (TapManager.s_tap_time_last - TapManager.s_tap_time_first)));
		Unit.test(TapManager.IncomePerSecondNoAdvisors == (TapManager.s_tap_income_no_advisors / (TapManager.s_tap_time_last - TapManager.s_tap_time_first)));
		Unit.test(TapManager.s_tap_income_peak == 0.0);

		//Idle decays + calculates peak.
		double value = 1.0;
		TapManager.s_tap_income_no_advisors = value;
		TapManager.s_tap_income = value;
		TapManager.s_tap_counter = value;
		// The idle branch multiplies the rates by s_tap_idle_decay (about 0.607 once the coroutine
		// has run) and clears the counter.
		TapManager.calculate_income_per_second(is_idle: true);
		Unit.test(TapManager.IncomePerSecond < 1000.0);
		Unit.test(TapManager.IncomePerSecondNoAdvisors < 100.0);
		Unit.test(TapManager.s_tap_counter == 0.0);

		return true;
	}

	static bool unit_test_set_tap_idle()
	{
		//Tap Idle.
		TapManager.set_tap_idle();
		// IsSupressed was cleared by the test start listener, so this call marks idle.
		Unit.test(TapManager.IsTapIdling);

		//Tap Idle suppressed.
		TapManager.s_tap_idle_timer = 0.0f;
		TapManager.IsSupressed = true;
		TapManager.set_tap_idle();
		Unit.test(!TapManager.IsTapIdling);
		// Suppression restarted the countdown from zero.
		Unit.test(TapManager.s_tap_idle_timer > 0.0f);

		return true;
	}

	static bool unit_test_set_tap_idle_timer()
	{
		TapManager.s_tap_idle_timer = 0.0f;
		TapManager.set_tap_idle_timer();
		// Expects 60, which holds only when no tap lucky event is current.
		Unit.test(TapManager.s_tap_idle_timer == TapManager.TAP_IDLE_DURATION);

		return true;
	}

	static bool unit_test_get_coefficient()
	{
		return true;
	}

	static bool unit_test_income_per_second_coroutine()
	{
		//I'm not sure on our exact values here to really test this current implementation in a meaning way.
		return true;
	}

	static bool unit_test_on_application_resume_listener()
	{
		TapManager.NumHouseTapsThisSession = 1;

		//No change to taps.
		TapManager.on_application_resume_listener(false);
		Unit.test(TapManager.NumHouseTapsThisSession == 1);

		//Should reset to zero.
		TapManager.on_application_resume_listener(true);
		Unit.test(TapManager.NumHouseTapsThisSession == 0);

		return true;
	}

	static bool unit_test_on_house_tap_listener()
	{
		//Null data
		TapManager.NumHouseTapsThisSession = 0;
		TapManager.IsTapIdling = true;
		// A null tap must change nothing.
		TapManager.on_house_tap_listener(null);

		//No changes on null data
		Unit.test(TapManager.NumHouseTapsThisSession == 0);
		Unit.test(TapManager.IsTapIdling);

		//Update 
		BuildingHouse.TapInfo tap_info = new BuildingHouse.TapInfo(null) //Not valid for currency testing.
		{
			PlayerResourceType = PlayerResourceType.CrateKey,
			Amount = 1.0,
			IsAffectedByAdvisors = true,
			IsCritical = true
		};
		// A CrateKey tap counts toward the session but not toward the rate.
		TapManager.on_house_tap_listener(tap_info);

		//Changes - removing tap idle.
		Unit.test(!TapManager.IsTapIdling);
		Unit.test(TapManager.NumHouseTapsThisSession > 0);

		//No change - only soft currency counts.
		Unit.test(TapManager.s_tap_time_last == 0);
		Unit.test(TapManager.s_tap_counter == 0);
		Unit.test(TapManager.s_tap_income == 0);
		Unit.test(TapManager.s_tap_income_no_advisors == 0);

		//Changes.
		tap_info.PlayerResourceType = PlayerResourceType.CurrencySoftA;
		TapManager.on_house_tap_listener(tap_info);
		Unit.test(!TapManager.IsTapIdling);
		Unit.test(TapManager.NumHouseTapsThisSession > 0);
		Unit.test(TapManager.s_tap_time_last > 0);
		Unit.test(TapManager.s_tap_counter > 0);
		Unit.test(TapManager.s_tap_income == 1.0);
		// IsAffectedByAdvisors is true, so the no-advisors total stays 0.
		Unit.test(TapManager.s_tap_income_no_advisors == 0.0);

		return true;
	}

	static bool unit_test_on_lineage_changed_listener()
	{
		double value;

		//Set some known values.
		value = 1.0;
		// s_tap_time_last is set but not checked afterwards, because the listener leaves tap times
		// alone.
		TapManager.s_tap_time_last = value;
		TapManager.s_tap_income_peak = value;
		TapManager.s_tap_counter = value;
		TapManager.s_tap_income_no_advisors = value; 
		TapManager.s_tap_income = value;
		TapManager.IncomePerSecond = TapManager.IncomePerSecondNoAdvisors = value;

		//Reset world.
		TapManager.on_lineage_changed_listener(LineageType.Invalid, LineageType.Invalid);

		//Make sure all values re-set.
		Unit.test(TapManager.IncomePerSecond == 0.0);
		Unit.test(TapManager.IncomePerSecondNoAdvisors == 0.0);
		Unit.test(TapManager.s_tap_income == 0.0);
		Unit.test(TapManager.s_tap_income_no_advisors == 0.0);
		Unit.test(TapManager.s_tap_counter == 0.0);
		Unit.test(TapManager.s_tap_income_peak == 0.0);

		return true;
	}

	static bool unit_test_on_lucky_event_accepted_listener()
	{
		//Pass null data.
		TapManager.IsTapIdling = true;
		// A null event must leave the idle flag untouched.
		TapManager.on_lucky_event_accepted_listener(null);
		Unit.test(TapManager.IsTapIdling);

		//Test mainly means raising the IsIdle flag. Too lazy to make a lucky event to test in this scope. Not a lot of value for that test anyhow.
		return true;
	}

	static bool unit_test_on_lucky_event_complete_listener()
	{
		//Pass null data.
		TapManager.s_tap_idle_timer = 0.0f;
		// A null effect must leave the timer untouched.
		TapManager.on_lucky_event_complete_listener(null);
		Unit.test(TapManager.s_tap_idle_timer == 0.0f);

		//Not able to test much given values, not a lot of value for that test anyhow.
		return true;
	}

	//
	// UNIT TEST SETUP
	// 
	private static void unit_test_add_listener()
	{
		// Remove-then-add keeps exactly one subscription.
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}

	private static void on_unit_test_start_listener()
	{
		// Stops the sampling coroutine so it cannot change rates or the idle timer during a test.
		TapManager.stop_all_coroutines();

		// s_tap_time_first and s_tap_idle_timer are not reset here, so tests that depend on them
		// set them directly.
		TapManager.IncomePerSecond = TapManager.IncomePerSecondNoAdvisors = TapManager.s_tap_income = TapManager.s_tap_income_no_advisors = TapManager.s_tap_counter = TapManager.s_tap_income_peak = TapManager.s_tap_time_last = 0.0;
		TapManager.NumHouseTapsThisSession = 0;
		TapManager.IsSupressed = TapManager.IsTapIdling = false;
		TapManager.s_timed_effects.Clear();
		TapManager.s_timed_effects_tap.Clear();
	}
}
