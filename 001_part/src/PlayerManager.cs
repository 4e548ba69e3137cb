using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// This class handles player information such as user names and levels.
/// </summary>
public class PlayerManager : MonoBehaviourSingletonTycoon<PlayerManager>
{
	#region Constants
	public const string DEFAULT_USER_NAME = "Player";
	public const string DEFAULT_USER_PREFIX = "Player#";
	public const string SAVE_KEY_LEVEL = "Player::Level";
	private const string SAVE_KEY_USER_ID = "Player::UserID";
	private const string SAVE_KEY_USER_NAME = "Player::UserName";
	/// <summary>
	/// PRESTIGE_EVENT_DELAY is a const, so it is already available to this static initializer even
	/// though it is declared on the next line. The one cached instance is reused on every prestige.
	/// </summary>
	private static readonly YieldInstruction WAIT_FOR_PRESTIGE_EVENT = new WaitForSeconds(PRESTIGE_EVENT_DELAY);
	const float PRESTIGE_EVENT_DELAY = 3f;
	/// <summary>
	/// Each purchased franchise adds ceil((tier + 1) / 10) prestige, at least 1; for example, tier
	/// 0 adds 1, tier 9 adds 1 and tier 10 adds 2.
	/// </summary>
	const float PRESTIGE_FRANCHISE_DENOMINATOR = 10f;
	#endregion

	#region Variables
	public static event Action on_player_level_changed_event = null;
	public static event Action<bool> on_player_prestige_start_event = null;
	public static event Action<bool, PlayerResourceDelta> on_player_prestige_complete_event = null;
	public static event Action<LineageType> on_prestige_income_coefficient_changed_event = null;

	static Dictionary<LineageType, PlayerResourceDelta> s_prestige_premium_currency_price = new Dictionary<LineageType, PlayerResourceDelta>();
	static Dictionary<LineageType, double> s_prestige_income_coefficients = new Dictionary<LineageType, double>();
	/// <summary>
	/// When the player holds at least one prestige token, the token is the price and it takes
	/// precedence over premium currency.
	/// </summary>
	static PlayerResourceDelta s_prestige_without_reset = new PlayerResourceDelta(PlayerResourceType.TokenPrestige, 1);

	static Coroutine s_coroutine_prestige = null;
	#endregion

	#region Properties
	/// <summary>
	/// The coroutine handle doubles as the busy flag; it must be cleared when the coroutine
	/// finishes or is stopped, or prestige can never start again.
	/// </summary>
	public static bool IsPrestigeOccurring { get { return (s_coroutine_prestige != null); } }
	public static int Level
	{
		get { return SaveSystem.get_int(SAVE_KEY_LEVEL, 0); }
		private set
		{
			// The level only rises; lower or equal values are ignored and not saved.
			if (value > Level)
			{
				SaveSystem.set_int(SAVE_KEY_LEVEL, value);
			}
		}
	}
	public static string UserID { get { return SaveSystem.get_string(SAVE_KEY_USER_ID, string.Empty); } }
	public static string UserName { get { return SaveSystem.get_string(SAVE_KEY_USER_NAME, string.Empty); } }
	public static PlayerResourceDelta PremiumPrestigePrice
	{
		get
		{
			if (PlayerResourceManager.has_amount(s_prestige_without_reset))
			{
				return s_prestige_without_reset;
			}
			LineageType lineage_type = KingdomManager.ActiveLineage;
			// The premium price is filled in lazily for each lineage and then reused from the
			// cache.
			if (!s_prestige_premium_currency_price.ContainsKey(lineage_type))
			{
				s_prestige_premium_currency_price[lineage_type] = ProductShopCurrencyPrestige.CURRENCY_PREMIUM_PRESTIGE_PRICE;
			}
			return s_prestige_premium_currency_price[lineage_type];
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Calls the other setup methods in order to set up the Player Manager.
	/// </summary>
	public static void setup()
	{
		// Listeners are attached first so coefficient changes from advisors or perks after setup
		// are tracked; add_listeners removes them first, so repeated setup does not subscribe
		// twice.
		add_listeners();
		update_prestige_income_coefficients();

		// Patch old saves that didn't award Franchise level correctly.
		int max_franchise_tier = Statistics.get_max_franchise_tier(LineageType.Earth);
		// The level must be at least one above the highest Earth franchise tier reached.
		if (Level < max_franchise_tier + 1)
		{
			Level = max_franchise_tier + 1;
		}

		// The ID is created before the name, and only when none is saved, so an existing identity
		// survives restarts.
		if (string.IsNullOrEmpty(UserID))
		{
			set_user_id();
		}

		if (string.IsNullOrEmpty(UserName))
		{
			set_user_name();
		}
	}

	/// <summary>
	/// Calculates the amount of Cash you will have after prestiging.
	/// </summary>
	/// <returns>The value of the cash after prestiging.</returns>
	public static double calculate_soft_currency_amount_start_after_prestige(LineageType lineage_type)
	{
		double prestige_currency_amount = PlayerResourceManager.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
		double soft_currency_amount_start = PlayerResourceManager.get_amount_start(KingdomManager.CURRENCY_SOFT[lineage_type]);
		// Each unit of prestige currency held adds a share of the base starting cash; for example,
		// a start of 1000, 5 held and a coefficient of 0.1 give 1000 + 1000*5*0.1 = 1500.
		soft_currency_amount_start += (soft_currency_amount_start * prestige_currency_amount * ABVariables.PRESTIGE_CURRENCY_SOFT_COEFFICIENT[(int)lineage_type].Value);

		// The flat bonus is added after the multiplier, so it is never scaled by prestige currency
		// held, and it applies to the Earth lineage only.
		if (lineage_type == LineageType.Earth)
		{
			soft_currency_amount_start += ABVariables.PRESTIGE_BONUS_CURRENCY_SOFT.Value;
		}

		return soft_currency_amount_start;
	}

	/// <summary>
	/// Returns the minimum amount of prestige currency the player will get upon prestige.
	/// </summary>
	/// <param name="lineage_type">Lineage type.</param>
	public static double get_min_currency_prestige(LineageType lineage_type = LineageType.Invalid)
	{
		if (lineage_type == LineageType.Invalid)
		{
			lineage_type = KingdomManager.ActiveLineage;
		}

		return GameHelperTycoon.get_float(ABVariables.RESTIGE_MINIMUM_AMOUNT, lineage_type);
	}
	
	/// <summary>
	/// Calculates the amount of Legacy you will get if you prestiged now.
	/// </summary>
	/// <returns>The maximum amount of Legacy you will earn.</returns>
	/// <param name="lineage_type">Lineage type.</param>
	/// <param name="include_perks_advisor">Include perks advisor.</param>
	/// <param name="include_perks_prestige">Include perks prestige.</param>
	/// <param name="include_vip_bonus">If set to <c>true</c> include vip bonus.</param>
	/// <param name="include_franchise_bonus">If set to <c>true</c> include franchise bonus.</param>
	public static double get_potential_currency_prestige(LineageType lineage_type = LineageType.Invalid, bool include_perks_advisor = true, bool include_perks_prestige = true, bool include_vip_bonus = true, bool include_franchise_bonus = true)
	{
		if (lineage_type == LineageType.Invalid)
		{
			lineage_type = KingdomManager.ActiveLineage;
		}

		double soft_amount = PlayerResourceManager.get_amount_since_prestige(KingdomManager.CURRENCY_SOFT[lineage_type]);
		double prestige_amount = PlayerResourceManager.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
		double prestige_earned_amount_before_multipliers = 0;
		double prestige_earned_amount_franchise_bonus = include_franchise_bonus ? calculate_prestige_franchise_bonus() : 0;
		// Soft currency is divided by 10^exponent and then raised to 1/root; for example, exponent
		// 12 and root 2 turn 4e12 since prestige into sqrt(4) = 2 before the coefficient.
		double pow_denominator = Math.Pow(10, ABVariables.PRESTIGE_EARNED_EXPONENT[(int)lineage_type].Value);
		double root_exponent = 1 / ABVariables.PRESTIGE_EARNED_ROOT[(int)lineage_type].Value;
		prestige_earned_amount_before_multipliers += ABVariables.PRESTIGE_EARNED_COEFFICIENT[(int)lineage_type].Value * Math.Pow(soft_amount / pow_denominator, root_exponent);
		// Currency already held is subtracted, so each later prestige needs more cash to earn
		// anything.
		prestige_earned_amount_before_multipliers -= (prestige_amount * ABVariables.PRESTIGE_EARNED_REDUCTION_COEFFICIENT[(int)lineage_type].Value);

		// When the base is zero or negative, the perk, advisor and VIP multipliers are skipped and
		// only the franchise bonus is returned, which can be 0.
		if (prestige_earned_amount_before_multipliers <= 0)
		{
			return prestige_earned_amount_franchise_bonus;
		}

		// Multipliers
		if (include_perks_prestige)
		{
			double coefficient_perk_prestige = PerkManager.get_total_value(PerkType.PrestigePotency, lineage_type);
			// A perk total of zero would wipe the amount out, so it is applied only when positive;
			// it multiplies directly, while the advisor value below is used as a +1 bonus.
			if (coefficient_perk_prestige > double.Epsilon)
			{
				prestige_earned_amount_before_multipliers *= coefficient_perk_prestige;
			}
		}

		if (include_perks_advisor)
		{
			double coefficient_advisor_prestige = AdvisorManager.get_total_value(PerkType.PrestigePotency, lineage_type);
			if (coefficient_advisor_prestige > double.Epsilon)
			{
				prestige_earned_amount_before_multipliers *= (coefficient_advisor_prestige + 1);
			}
		}

		if (include_vip_bonus)
		{
			// The VIP coefficient adds a fraction on top; for example, 0.5 turns 100 into 150.
			prestige_earned_amount_before_multipliers += (prestige_earned_amount_before_multipliers * VIPManager.CoefficientCurrencyPrestige);

			// Detect to see if overflowed
			if (prestige_earned_amount_before_multipliers >= 1E+308)
			{
				return 1E+308 - prestige_amount;
			}
		}

		prestige_earned_amount_before_multipliers += prestige_earned_amount_franchise_bonus;
		// The result is floored to whole units and is at least 1 on this path, so any positive
		// base yields 1 even if the floor would be 0.
		return Math.Max(1, Math.Min(Math.Floor(prestige_earned_amount_before_multipliers), 1E+308));
	}
	
	/// <summary>
	/// Gets the income bonus applied from more Legacy.
	/// </summary>
	/// <returns>The amount of Cash/s that will be given bonus.</returns>
	public static double get_prestige_income_bonus(LineageType lineage_type)
	{
		PlayerResourceType prestige_currency_type = KingdomManager.CURRENCY_PRESTIGE[lineage_type];
		// Prestige Bonus is calculated based on CEILED value of Earned Prestige Currency
		double prestige_currency_amount = Math.Ceiling(PlayerResourceManager.get_amount(prestige_currency_type));
		return get_prestige_income_bonus(lineage_type, prestige_currency_amount);
	}
	
	/// <summary>
	/// Gets the income bonus applied from more Legacy.
	/// </summary>
	/// <returns>The amount of Cash/s that will be given bonus.</returns>
	public static double get_prestige_income_bonus(LineageType lineage_type, double prestige_currency_amount)
	{
		// 1 = 100%
		return Math.Min(s_prestige_income_coefficients[lineage_type] * prestige_currency_amount, 1E+306);
	}
	
	/// <summary>
	/// Returns the amount of Cash needed for X amount of Legacy points.
	/// </summary>
	public static double get_required_currency_soft_for_prestige(LineageType lineage_type, double desired_prestige)
	{
		double soft_amount = PlayerResourceManager.get_amount_since_prestige(KingdomManager.CURRENCY_SOFT[lineage_type]);
		double prestige_amount = PlayerResourceManager.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
		double pow_denominator = Math.Pow(10, ABVariables.PRESTIGE_EARNED_EXPONENT[(int)lineage_type].Value);
		double root_exponent = 1 / ABVariables.PRESTIGE_EARNED_ROOT[(int)lineage_type].Value;
		// This inverts the earning formula in get_potential_currency_prestige without perk,
		// advisor, VIP or franchise multipliers. It adds back the held-currency reduction, divides
		// by the coefficient, raises to the root and scales by 10^exponent.
		double target_soft_amount = pow_denominator * Math.Pow((desired_prestige + (prestige_amount * ABVariables.PRESTIGE_EARNED_REDUCTION_COEFFICIENT[(int)lineage_type].Value)) / ABVariables.PRESTIGE_EARNED_COEFFICIENT[(int)lineage_type].Value, 1 / root_exponent);
		target_soft_amount -= soft_amount;
		// Cash already earned since the last prestige is deducted; zero means the target is
		// already reached.
		return Math.Max(target_soft_amount, 0);
	}

	/// <summary>
	/// Gets the suggested amount of Legacy points that you should earn before prestiging.
	/// </summary>
	public static double get_suggested_prestige(LineageType lineage_type = LineageType.Invalid, double suggested_coefficient = 1)
	{
		if (lineage_type == LineageType.Invalid)
		{
			lineage_type = KingdomManager.ActiveLineage;
		}

		double prestige_amount = PlayerResourceManager.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
		return Math.Max(prestige_amount * ABVariables.PRESTIGE_SUGGESTED_AMOUNT.Value * suggested_coefficient, get_min_currency_prestige(lineage_type));
	}

	/// <summary>
	/// Returns weather the player can prestige or not.
	/// </summary>
	/// <returns><c>true</c>, if prestige is available, <c>false</c> otherwise.</returns>
	public static bool is_prestige_available(LineageType lineage_type, int stat_requirement = 0)
	{
		// The franchise bonus is excluded here, so franchises alone cannot make prestige
		// available.
		return (Statistics.get_num_prestiges(lineage_type) >= stat_requirement) && (get_potential_currency_prestige(lineage_type, true, true, true, false) >= get_min_currency_prestige(lineage_type));
	}
	
	/// <summary>
	/// Uses in game purchase calculation to determine quality of prestige.
	/// If the player can purchase all content with prestige they have, prestiging would be premature.
	/// If the player can purchase all content with prestige they already have, minimum already required, or at least 90% of post-prestige, then have enough prestige already to prestige.
	/// </summary>
	public static bool is_prestige_premature(LineageType lineage_type = LineageType.Invalid, double suggested_coefficient = 1)
	{
		if (lineage_type == LineageType.Invalid)
		{
			lineage_type = KingdomManager.ActiveLineage;
		}

		bool prestige_receive_primary = false;
		bool prestige_receive_secondary = false;
		double prestige_amount = PlayerResourceManager.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
		double post_prestige_amount = get_potential_currency_prestige(lineage_type, true, true, true, false);
		// Prestige counts as premature when the reward falls below the suggested multiple of held
		// currency or below the lineage minimum.
		prestige_receive_primary = (post_prestige_amount < prestige_amount * ABVariables.PRESTIGE_SUGGESTED_AMOUNT.Value * suggested_coefficient) || (post_prestige_amount < get_min_currency_prestige(lineage_type));
		// Before the first Earth prestige, only the primary check applies, so the purchase-cost
		// check cannot block a first prestige.
		if (Statistics.get_num_prestiges(LineageType.Earth) == 0)
		{
			prestige_receive_secondary = false;
		}
		else
		{
			// Premature also when the reward cannot cover the cost to purchase all prestige perks
			// plus one, given the total that will be held afterwards.
			prestige_receive_secondary = (PerkManager.calculate_cost_purchase_all_plus_one(KingdomManager.CURRENCY_PRESTIGE[lineage_type], prestige_amount + post_prestige_amount) > post_prestige_amount);
		}
		// If the Prestige Currency you will get is less than the suggested amount, prestiging would be premature.
		// If the Prestige Currency you will get is less than the minimum required, prestiging would be premature.
		return prestige_receive_primary || prestige_receive_secondary;
	}
	
	/// <summary>
	/// Determines whether the specified user name is a valid user name.
	/// </summary>
	/// <returns><c>true</c> if the specified value is a valid user name; otherwise, <c>false</c>.</returns>
	/// <param name="value">Value.</param>
	public static bool is_valid_user_name(string value)
	{
		// Null or empty is invalid
		if (string.IsNullOrEmpty(value))
		{
			return false;
		}

		// White-space is invalid
		value = value.Trim();
		if (string.IsNullOrEmpty(value))
		{
			return false;
		}

		// Name must be at least 3 letters
		if (value.Length < 3)
		{
			return false;
		}

		// Convert value to lower-case so banned words can be greatly chopped down
		value = value.ToLower();
		// Both sides are lower-cased, so matching ignores case. Any banned word contained anywhere
		// in the name rejects it, not only whole words.
		for (int i = 0; i < StringDefinitions.BANNED_WORDS.Length; ++i)
		{
			string banned_word = StringDefinitions.BANNED_WORDS[i].ToLower();

			// Found a banned word in the user name
			if (value.Contains(banned_word))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Performs the Prestige event, both resetting the game or just visually performing the event.
	/// </summary>
	public static void perform_prestige(bool reset)
	{
		// Only one prestige runs at a time; calls made while one is in progress are dropped, not
		// queued.
		if (IsPrestigeOccurring)
		{
			return;
		}
		start_coroutine(perform_prestige_coroutine(reset), ref s_coroutine_prestige);
	}
	
	/// <summary>
	/// When called and a user name has not been set, sets the name to the Facebook username. Otherwise sets it to the user-specified name.
	/// </summary>
	public static void set_user_name(string value = DEFAULT_USER_NAME)
	{
		// No user name changes during tournaments
		if (TournamentManager.IsEnrolled && (TournamentManager.FeatureState == FeatureState.Active || TournamentManager.FeatureState == FeatureState.Concluding))
		{
			return;
		}

		value = value.Trim();
		// The default name or an invalid one falls through to the Facebook name when one is
		// available; otherwise the trimmed input itself is saved.
		if (value != DEFAULT_USER_NAME && is_valid_user_name(value))
		{
			SaveSystem.set_string(SAVE_KEY_USER_NAME, value);
		}
		else
		{
			GCFacebookFriend facebook_user = GCFacebookManager.Instance.CurrentUser;
			if (facebook_user != null && !string.IsNullOrEmpty(facebook_user.FirstName))
			{
				if (string.IsNullOrEmpty(facebook_user.LastName))
				{
					value = facebook_user.FirstName;
				}
				else
				{
					// A last name is shortened to its initial, for example "Ann B.".
					value = string.Format("{0} {1}.", facebook_user.FirstName, facebook_user.LastName[0]);
				}
			}

			SaveSystem.set_string(SAVE_KEY_USER_NAME, value);
		}
	}

	public sealed override void editor_validate()
	{
	}
	#endregion

	#region Debug Methods
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void debug_prestige(int count)
	{
		for (int i = 0; i < count; i++)
		{
			start_coroutine(perform_prestige_coroutine(false), ref s_coroutine_prestige);
		}
	}

	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void debug_set_level(int level)
	{
		SaveSystem.set_int(SAVE_KEY_LEVEL, level);
		if (on_player_level_changed_event != null)
		{
			on_player_level_changed_event();
		}
	}
	#endregion

	#region Protected Methods

	protected sealed override void on_stop_all_coroutines()
	{
		s_coroutine_prestige = null;
	}
	#endregion

	#region Private Methods
	static void add_listeners()
	{
		// Removing first makes this call idempotent.
		remove_listeners();
		AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
		AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
		AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
		BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
		PerkPrestige.on_perk_activated_event += on_perk_activated_listener;
	}

	static void remove_listeners()
	{
		AdvisorManager.on_advisor_activated_event -= on_advisor_activated_listener;
		AdvisorManager.on_advisor_preset_activated_event -= on_advisor_preset_activated_listener;
		AdvisorBase.on_advisor_count_changed_event -= on_advisor_count_changed_listener;
		GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
		BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
		PerkPrestige.on_perk_activated_event -= on_perk_activated_listener;
	}

	static double calculate_prestige_franchise_bonus()
	{
		List<KingdomType> kingdoms = KingdomManager.KINGDOMS[KingdomManager.ActiveLineage];
		double prestige_franchise_bonus = 0;
		for (int i = 0; i < kingdoms.Count; ++i)
		{
			List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdoms[i]);
			for (int j = 0; j < franchises.Count; ++j)
			{
				BuildingFranchise franchise = franchises[j];
				if (franchise.IsPurchased)
				{
					// Tier is divided by a float constant, so the division is not truncated to an
					// integer before the ceiling.
					prestige_franchise_bonus += Math.Max(1.0, Math.Ceiling((franchise.Tier + 1) / PRESTIGE_FRANCHISE_DENOMINATOR));
				}
			}
		}
		return prestige_franchise_bonus;
	}

	/// <summary>
	/// Exchanges Cash and Prestige Currency into Legacy.
	/// </summary>
	/// <returns>The amount of Legacy earned.</returns>
	static double exchange_currencies_for_prestige(bool reset)
	{
		LineageType lineage_type = KingdomManager.ActiveLineage;
		PlayerResourceType prestige_currency_type = KingdomManager.ActiveCurrencyPrestige;
		// The amount is computed before the soft currency is reset, because the earning formula
		// reads cash earned since the last prestige.
		double prestige_earned_amount = get_potential_currency_prestige();
		PlayerResourceManager.add_amount(prestige_currency_type, prestige_earned_amount, PlayerResourceSource.Prestige);

		// Without reset the player gains prestige currency but keeps cash.
		if (reset)
		{
			PlayerResourceType soft_currency_type = KingdomManager.CURRENCY_SOFT[lineage_type];
			double soft_amount_start = calculate_soft_currency_amount_start_after_prestige(lineage_type);
			PlayerResourceManager.set_amount(soft_currency_type, soft_amount_start, PlayerResourceSource.Prestige);
		}
		return prestige_earned_amount;
	}

	/// <summary>
	/// Sets the user identifier.
	/// </summary>
	static void set_user_id()
	{
		// No user ID changes during tournaments
		if (TournamentManager.IsEnrolled && (TournamentManager.FeatureState == FeatureState.Active || TournamentManager.FeatureState == FeatureState.Concluding))
		{
			return;
		}

		if (GCFacebookManager.Instance.IsLoggedIn && GCFacebookManager.Instance.CurrentUser != null)
		{
			// A Facebook ID always replaces the stored ID once logged in.
			if (UserID != GCFacebookManager.Instance.CurrentUser.Id)
			{
				SaveSystem.set_string(SAVE_KEY_USER_ID, GCFacebookManager.Instance.CurrentUser.Id);
			}
		}
		else if (!string.IsNullOrEmpty(UserID))
		{
			// Do nothing, there's already a proper user-ID that we didn't destroy due to weak internet connection
		}
		else
		{
			string user_id = string.Empty;
			// A value equal to this string is not used as an ID.
			if (DeviceUtilities.AdvertiserID != "00000000-0000-0000-0000-000000000000")
			{
				user_id = DeviceUtilities.AdvertiserID;
			}
			// A random GUID is the fallback whenever no advertiser ID is usable.
			if (string.IsNullOrEmpty(user_id))
			{
				user_id = Guid.NewGuid().ToString();
			}

			SaveSystem.set_string(SAVE_KEY_USER_ID, user_id);
		}
	}
	
	static void update_prestige_income_coefficients()
	{
		// Index 0 of the lineage list is skipped; only entries from 1 on get coefficients.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double coefficient_prestige_potency_advisor = AdvisorManager.get_total_value(PerkType.CurrencyPrestigePotency, lineage_type);
			double coefficient_prestige_potency_prestige = PerkManager.get_total_value(PerkType.CurrencyPrestigePotency, lineage_type);
			// The base coefficient plus the advisor and perk potency totals are added together,
			// not multiplied.
			double coefficient_prestige_safe = ABVariables.PRESTIGE_INCOME_COEFFICIENT[(int)lineage_type].Value + coefficient_prestige_potency_advisor + coefficient_prestige_potency_prestige;
			// The event fires only for lineages whose coefficient actually changed or was missing.
			if (s_prestige_income_coefficients.ContainsKey(lineage_type) && (s_prestige_income_coefficients[lineage_type] == coefficient_prestige_safe))
			{
				continue;
			}

			s_prestige_income_coefficients[lineage_type] = coefficient_prestige_safe;
			if (on_prestige_income_coefficient_changed_event != null)
			{
				on_prestige_income_coefficient_changed_event(lineage_type);
			}
		}
	}
	#endregion

	#region Coroutine Methods
	static IEnumerator perform_prestige_coroutine(bool reset)
	{
		if (on_player_prestige_start_event != null)
		{
			// The start event is raised before any scrolling, so listeners see the prestige begin
			// immediately.
			on_player_prestige_start_event(reset);
		}

		// SPARK-1177 -- Play the event audio cue
		SoundManager.play_sound(SoundType.EventActivateBizbots);

		if (reset)
		{
			UIManager.scroll_to_beginning();

			// Since scrolling the map to the beginning is a blocking event, this must be synchronous before continuing
			while (UIManager.IsWaitingForMap)
			{
				yield return GameHelper.WAIT_FOR_DECISECOND;
			}
		}

		PlayerResourceType currency_prestige_type = KingdomManager.ActiveCurrencyPrestige;
		// The reward shown is at least 1 even when the exchange returns 0.
		double currency_prestige = Math.Max(1, exchange_currencies_for_prestige(reset));
		PlayerResourceDelta currency_prestige_delta = new PlayerResourceDelta(currency_prestige_type, currency_prestige);

		// Remove Buildings after delay
		if (reset)
		{
			// Buildings are cleared after the currency exchange, so the reward is computed from
			// the state before the reset.
			BuildingManager.clear_buildings(KingdomManager.ActiveLineage);

			// It's necessary to wait for a visual prestige event if the user is currently going through a tutorial (SPARK-1720 -- potentially an additional frame), but we don't want to prolong the tutorial further than needed
			do
			{
				// The body runs at least once, so a reset always waits at least the event delay;
				// during a tutorial the wait repeats until the clear finishes.
				yield return WAIT_FOR_PRESTIGE_EVENT;
			} while (BuildingManager.IsTutorialClearBuildings);
		}
		// One extra frame passes before the flag clears and completion is reported.
		yield return null;
		// The handle is cleared before the complete event, so listeners may start a new prestige.
		s_coroutine_prestige = null;
		if (on_player_prestige_complete_event != null)
		{
			on_player_prestige_complete_event(reset, currency_prestige_delta);
		}
	}
	#endregion

	#region Listeners
	static void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		update_prestige_income_coefficients();
	}

	static void on_advisor_preset_activated_listener(LineageType lineage_type)
	{
		update_prestige_income_coefficients();
	}

	static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
	{
		// Only new advisor levels change coefficients; other count changes are ignored.
		if (!is_new_level)
		{
			return;
		}
		update_prestige_income_coefficients();
	}

	static void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		// Only milestone upgrades of franchise buildings can raise the level.
		if (building == null || building.BuildingType != BuildingType.Franchise || upgrade_info == null || !upgrade_info.IsMilestone)
		{
			return;
		}

		BuildingFranchise franchise = building as BuildingFranchise;
		// The level is the franchise type's enum value plus its tier plus one.
		int player_level = (int)franchise.FranchiseType + franchise.Tier + 1;
		if (player_level <= Level)
		{
			return;
		}

		Level = player_level;
		if (on_player_level_changed_event != null)
		{
			on_player_level_changed_event();
		}
	}

	static void on_login_complete_listener()
	{
		// The ID is set before the name so both reflect the logged-in account.
		set_user_id();
		set_user_name();
	}

	static void on_perk_activated_listener(PerkPrestige perk)
	{
		update_prestige_income_coefficients();
	}
	#endregion

	#region Unit Tests
	static bool unit_test_IsPrestigeOccurring()
	{
		Unit.test(s_coroutine_prestige == null);
		Unit.test(!IsPrestigeOccurring);

		return true;
	}
	static bool unit_test_Level()
	{
		Unit.test(Level == 0);
		Level = 1;
		Unit.test(Level == 1);
		++Level;
		Unit.test(Level == 2);

		return true;
	}

	static bool unit_test_UserID()
	{
		Unit.test(!string.IsNullOrEmpty(UserID));
		SaveSystem.set_string(SAVE_KEY_USER_ID, "Test");
		Unit.test(UserID == "Test");

		return true;
	}
	static bool unit_test_UserName()
	{
		Unit.test(string.IsNullOrEmpty(UserName));
		SaveSystem.set_string(SAVE_KEY_USER_NAME, "Test");
		Unit.test(UserName == "Test");

		return true;
	}
	static bool unit_test_PremiumPrestigePrice()
	{
		PlayerResourceDelta premium_prestige_price = PremiumPrestigePrice;
		Unit.test(premium_prestige_price != null);
		Unit.test(premium_prestige_price.Amount != 0);
		Unit.test(premium_prestige_price.PlayerResourceType == PlayerResourceType.CurrencyPremium);

		PlayerResourceManager.add_amount(PlayerResourceType.TokenPrestige, 10, PlayerResourceSource.UnitTest);
		premium_prestige_price = PremiumPrestigePrice;
		Unit.test(premium_prestige_price != null);
		Unit.test(premium_prestige_price.Amount == 1);
		Unit.test(premium_prestige_price.PlayerResourceType == PlayerResourceType.TokenPrestige);

		return true;
	}

	static bool unit_test_setup()
	{
		// Setup and make sure prestige income coefficients are correct
		setup();
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(s_prestige_income_coefficients[lineage_type] > 0);
		}

		// Verify player data is valid
		Unit.test(Level != 0);
		Unit.test(!string.IsNullOrEmpty(UserID));
		Unit.test(!string.IsNullOrEmpty(UserName));
		return true;
	}
	static bool unit_test_calculate_soft_currency_amount_start_after_prestige()
	{
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			// No prestige currency starts returns initial amount
			double soft_currency_amount_start = calculate_soft_currency_amount_start_after_prestige(lineage_type);
			Unit.test(soft_currency_amount_start > 0);
		}
		return true;
	}
	static bool unit_test_get_min_currency_prestige()
	{
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double min_currency_prestige = get_min_currency_prestige(lineage_type);
			Unit.test(min_currency_prestige > 0);
		}
		return true;
	}
	static bool unit_test_get_potential_currency_prestige()
	{
		// Prestige currency would give zero with zero soft currency
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double potential_currency_prestige = get_potential_currency_prestige(lineage_type);
			Unit.test(potential_currency_prestige == 0);
		}

		// Prestige currency would be correct amount with huge amount of cash
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			PlayerResourceManager.add_amount(KingdomManager.CURRENCY_SOFT[lineage_type], 1E+100, PlayerResourceSource.UnitTest);
			double potential_currency_prestige = get_potential_currency_prestige(lineage_type);
			Unit.test(potential_currency_prestige > 0);
		}
		return true;
	}
	static bool unit_test_get_prestige_income_bonus()
	{
		// Prestige income bonus would give at zero with zero prestige currency
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double prestige_currency_bonus = get_prestige_income_bonus(lineage_type);
			Unit.test(prestige_currency_bonus == 0);
		}
		// Prestige income bonus would a number > 0 with a huge amount of prestige currency
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			PlayerResourceManager.add_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type], 1E+100, PlayerResourceSource.UnitTest);
			double prestige_currency_bonus = get_prestige_income_bonus(lineage_type);
			Unit.test(prestige_currency_bonus > 0);
		}
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double prestige_currency_bonus = get_prestige_income_bonus(lineage_type, 1E+100);
			Unit.test(prestige_currency_bonus > 0);
		}
		return true;
	}
	static bool unit_test_get_required_currency_soft_for_prestige()
	{
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double required_currency_soft_for_prestige = get_required_currency_soft_for_prestige(lineage_type, 1E+100);
			Unit.test(required_currency_soft_for_prestige > 0);
		}
		return true;
	}
	static bool unit_test_get_suggested_prestige()
	{
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double suggested_prestige = get_suggested_prestige(lineage_type, 1);
			Unit.test(suggested_prestige > 0);
		}
		return true;
	}
	static bool unit_test_is_prestige_available()
	{
		// With zero prestige currency, prestige should never be available
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(!is_prestige_available(lineage_type, 0));
		}

		// With huge amount of cash, prestige should always be available
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			PlayerResourceManager.add_amount(KingdomManager.CURRENCY_SOFT[lineage_type], 1E+100, PlayerResourceSource.UnitTest);
			Unit.test(is_prestige_available(lineage_type, 0));
		}
		return true;
	}
	static bool unit_test_is_prestige_premature()
	{
		// With zero prestige currency for soft currency given, prestige will always seem premature
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(is_prestige_premature(lineage_type, 1));
		}

		// With huge amount of cash, prestige will never be premature
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			PlayerResourceManager.add_amount(KingdomManager.CURRENCY_SOFT[lineage_type], 1E+100, PlayerResourceSource.UnitTest);
			Unit.test(!is_prestige_premature(lineage_type, 1));
		}
		return true;
	}
	static bool unit_test_is_valid_user_name()
	{
		Unit.test(!is_valid_user_name(null));
		Unit.test(!is_valid_user_name("AB"));
		for (int i = 0; i < StringDefinitions.BANNED_WORDS.Length; i++)
		{
			Unit.test(!is_valid_user_name(StringDefinitions.BANNED_WORDS[i]));
		}
		Unit.test(is_valid_user_name("Test"));
		return true;
	}
	static bool unit_test_perform_prestige()
	{
		Unit.test(s_coroutine_prestige == null);
		Unit.test(!IsPrestigeOccurring);

		perform_prestige(false);
		Unit.test(s_coroutine_prestige != null);
		Unit.test(IsPrestigeOccurring);

		return true;
	}
	static bool unit_test_set_user_name()
	{
		Unit.test(string.IsNullOrEmpty(UserName));
		set_user_name("Test");
		Unit.test(UserName == "Test");

		return true;
	}

	static bool unit_test_on_stop_all_coroutines()
	{
		Unit.test(s_coroutine_prestige == null);

		return true;
	}

	static bool unit_test_calculate_prestige_franchise_bonus()
	{
		double bonus = calculate_prestige_franchise_bonus();
		Unit.test(bonus == 0);

		bonus = calculate_prestige_franchise_bonus();
		Unit.test(bonus > 0);
		return true;
	}
	static bool unit_test_exchange_currencies_for_prestige()
	{
		// Deplete soft currency to make sure resetting prestige actually resets prestige currency
		PlayerResourceDelta soft_currency = new PlayerResourceDelta(KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage], 1E+100);
		PlayerResourceManager.add_amount(soft_currency, PlayerResourceSource.UnitTest);
		exchange_currencies_for_prestige(true);
		Unit.test(!PlayerResourceManager.has_amount(soft_currency));

		// Deplete prestige currency to make sure not resetting prestige actually doesn't affect prestige currency
		PlayerResourceManager.add_amount(soft_currency, PlayerResourceSource.UnitTest);
		exchange_currencies_for_prestige(false);
		Unit.test(PlayerResourceManager.has_amount(soft_currency));
		
		return true;
	}
	static bool unit_test_set_user_id()
	{
		set_user_id();
		Unit.test(!string.IsNullOrEmpty(UserID));

		return true;
	}
	
	static bool unit_test_update_prestige_income_coefficients()
	{
		// Initial coefficients, no perks or advisors
		update_prestige_income_coefficients();
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(s_prestige_income_coefficients[lineage_type] > 0);
		}
		return true;
	}
	static bool unit_test_perform_prestige_coroutine()
	{
		return true;
	}

	static bool unit_test_on_advisor_activated_listener()
	{
		on_advisor_activated_listener(LineageType.Earth, 0, null, null);
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(s_prestige_income_coefficients[lineage_type] > 0);
		}
		return true;
	}
	static bool unit_test_on_advisor_preset_activated_listener()
	{
		on_advisor_preset_activated_listener(LineageType.Earth);
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(s_prestige_income_coefficients[lineage_type] > 0);
		}
		return true;
	}
	static bool unit_test_on_advisor_count_changed_listener()
	{
		on_advisor_count_changed_listener(null, true, true, AdvisorSource.UnitTest);
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(s_prestige_income_coefficients[lineage_type] > 0);
		}
		return true;
	}
	static bool unit_test_on_building_upgraded_listener()
	{
		// Franchise null
		on_building_upgraded_listener(null, null);
		Unit.test(Level == 0);

		// Franchise correct type and milestone.
		BuildingBase building = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
		BuildingBase.UpgradeInfo upgrade_info = new BuildingBase.UpgradeInfo(){ IsMilestone = true};
		on_building_upgraded_listener(building, upgrade_info);
		Unit.test(Level > 0);
		return true;
	}
	static bool unit_test_on_login_complete_listener()
	{
		on_login_complete_listener();
		Unit.test(!string.IsNullOrEmpty(UserID));
		return true;
	}
	static bool unit_test_on_perk_activated_listener()
	{
		on_perk_activated_listener(null);
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(s_prestige_income_coefficients[lineage_type] > 0);
		}
		return true;
	}

	static void unit_test_add_listener()
	{
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}

	static void on_unit_test_start_listener()
	{
		// Coroutines are stopped so the prestige flag is cleared before tests run.
		stop_all_coroutines();
		set_user_id();
	}
	#endregion
}
