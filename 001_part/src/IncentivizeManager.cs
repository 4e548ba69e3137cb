/*
 * Tracks rewards from incentivized videos and offer walls and runs a daily bonus, keeping all of
 * its state in static members backed by SaveSystem keys. setup subscribes to AdSystem and
 * UIManager events, restores the saved bonus types, rolls a new bonus if one is due, and reloads
 * the pending offer wall points. Granted offer wall rewards are added to one of two pending point
 * lists, and each list is mirrored in the save as a ':'-joined string. apply_offer_wall_points
 * later pays out every entry as crate keys or premium currency, consumes the daily bonus for
 * IncentType.Tapjoy, and empties the list. Video grants only raise a watch counter, which
 * IsVideoAvailable resets once its stored reset time has passed.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Manages tapjoy offer wall logic.
/// </summary>
public class IncentivizeManager : MonoBehaviourSingletonTycoon<IncentivizeManager>
{
	// static - SaveKey
	private const string SAVE_KEY_IRON_SOURCE             = "IncentivizeManager::IronSourceOfferWallRewards";
	/// <summary>
	/// SaveSystem reads and writes each key through the static properties and helpers below, so the
	/// values survive restarts. The two point-list keys hold ':'-joined strings rather than
	/// numbers.
	/// </summary>
	private const string SAVE_KEY_NUM_VIDEOS              = "IncentivizeManager::NumVideos";
	private const string SAVE_KEY_TAPJOY                  = "IncentivizeManager::OfferWallRewards";
	private const string SAVE_KEY_TAPJOY_DAILY_BONUS      = "IncentivizeManager::TapjoyDailyBonus";
	private const string SAVE_KEY_TAPJOY_DAILY_BONUS_AVAILABLE = "IncentivizeManager::TapjoyDailyBonusAvailable";
	private const string SAVE_KEY_TAPJOY_DAILY_BONUS_PREVIOUS = "IncentivizeManager::TapjoyDailyBonusPrevious";
	private const string SAVE_KEY_TAPJOY_DAILY_BONUS_REFRESH_TIME = "IncentivizeManager::TapjoyDailyRewardRefreshTime";
	private const string SAVE_KEY_TIME_OFFER_WALL         = "IncentivizeManager::LastOfferWallTime";
	private const string SAVE_KEY_TIME_VIDEO              = "IncentivizeManager::LastVideoTime";
	private const string SAVE_KEY_TIME_VIDEO_RESET        = "IncentivizeManager::TimeVideoReset";


	// static - misc
	private const char   SEPARATOR                             = ':';
	/// <summary>
	/// Bounds and scale for TapjoyDailyBonus: the amount is the pending IncentType.Tapjoy points
	/// times 0.1, held between 1 and 100 and floored to a whole number.
	/// </summary>
	private const double TAPJOY_DAILY_BONUS_MAX                = 100.0;
	private const double TAPJOY_DAILY_BONUS_MIN                = 1.0;
	private const double TAPJOY_DAILY_BONUS_MULTIPLIER         = 0.1;


	/// <summary>
	/// Gets the last type of incentivized ad watched.
	/// </summary>
	/// <value>The last ad incent.</value>
	public static IncentType    LastIncentType     { get; private set; }


	/// <summary>
	/// Gets the total number of videos watched.
	/// </summary>
	/// <value>The total number ofvideos watched.</value>
	public static int           NumVideosWatched   { get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS, 0); } private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); } }


	/// <summary>
	/// Gets the time the offer wall last paid out.
	/// </summary>
	/// <value>The offer wall time.</value>
	public static double        TimeOfferWall     { get { return SaveSystem.get_double(SAVE_KEY_TIME_OFFER_WALL, 0.0); } private set { SaveSystem.set_double(SAVE_KEY_TIME_OFFER_WALL, value); } }


	/// <summary>
	/// Gets the time the video last played.
	/// </summary>
	/// <value>The video time.</value>
	public static double        TimeVideo         { get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO, 0.0); } private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO, value); } }


	/// <summary>
	/// Gets the time that videos can be played until or 0 when it resets.
	/// </summary>
	/// <value>The time until videos can be played.</value>
	public static double        TimeVideoReset    { get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET, 0.0); } private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value); } }


	/// <summary>
	/// Gets a value indicating whether any video is available, regardless of watch count.
	/// </summary>
	/// <value><c>true</c> if anr video is available; otherwise, <c>false</c>.</value>
	public static bool IsVideoAvailable
	{
		get
		{
			// The getter has a side effect. Once the stored reset time is earlier than
			// Main.CurrentTime, the watch count goes back to zero and the reset time moves to
			// Main.Midnight. With the default of 0.0, the first read performs this reset as well.
			if (TimeVideoReset < Main.CurrentTime)
			{
				NumVideosWatched = 0;
				TimeVideoReset   = Main.Midnight;
			}

			// Availability also needs a network connection. The count is compared strictly, so
			// with a limit of 5 the fifth watch makes this false until the next reset.
			return NetworkStateManager.isConnected && NumVideosWatched < ABVariables.VIDEO_GLOBAL_LIMIT.Value;
		}
	}


	/// <summary>
	/// Gets a value indicating whether the player can collect the daily bonus.
	/// </summary>
	/// <value><c>true</c> if tapjoy daily bonus is available; otherwise, <c>false</c>.</value>
	public static bool IsTapjoyDailyBonusAvailable
	{
		get
		{
			// Refreshing first means that, for an unlocked player whose refresh time has passed,
			// the flag reads true even if nothing has called refresh since.
			refresh_tapjoy_daily_bonus();

			return SaveSystem.get_bool(SAVE_KEY_TAPJOY_DAILY_BONUS_AVAILABLE, false);
		}

		private set { SaveSystem.set_bool(SAVE_KEY_TAPJOY_DAILY_BONUS_AVAILABLE, value); }
	}


	/// <summary>
	/// Gets a value indicating whether player unlocked tapjoy daily bonus.
	/// </summary>
	/// <value><c>true</c> if tapjoy daily bonus is locked; otherwise, <c>false</c>.</value>
	public static bool IsTapjoyDailyBonusLocked
	{
		// Compared strictly, so a player exactly at the unlock level is unlocked. consume, refresh
		// and the debug cooldown reset all return early while this is true.
		get { return PlayerManager.Level < ABVariables.TAPJOY_DAILY_BONUS_UNLOCK_LEVEL.Value; }
	}


	/// <summary>
	/// Gets the tapjoy daily bonus, scaled by the pending tapjoy offer wall points.
	/// </summary>
	/// <value>The tapjoy daily bonus.</value>
	public static PlayerResourceDelta TapjoyDailyBonus
	{
		get
		{
			// Refreshing here can roll a new resource type before the amount is built. The amount
			// depends only on pending IncentType.Tapjoy points: 111 pending gives 111 × 0.1 =
			// 11.1, which lies within 1–100 and floors to 11. With nothing pending, the amount
			// rises to the minimum of 1.
			refresh_tapjoy_daily_bonus();
			double value = get_points(IncentType.Tapjoy) * TAPJOY_DAILY_BONUS_MULTIPLIER;
			value        = MathHelperTycoon.clamp(value, TAPJOY_DAILY_BONUS_MIN, TAPJOY_DAILY_BONUS_MAX);
			value        = MathHelperTycoon.floor_to_multiple(value, 1);

			// The type is whatever refresh last picked. It stays PlayerResourceType.Invalid while
			// the bonus is locked and no type was ever saved.
			return new PlayerResourceDelta(s_tapjoy_daily_bonus, value);
		}
	}


	/// <summary>
	/// Gets the time the tapjoy daily bonus refreshes next.
	/// </summary>
	/// <value>The tapjoy daily bonus refresh time.</value>
	public static double TapjoyDailyBonusRefreshTime
	{
		// Time after which refresh_tapjoy_daily_bonus may roll a new bonus. Refresh sets it to
		// Main.Midnight, and 0.0 makes the next refresh run at once.
		get { return SaveSystem.get_double(SAVE_KEY_TAPJOY_DAILY_BONUS_REFRESH_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_TAPJOY_DAILY_BONUS_REFRESH_TIME, value); }
	}

	/// <summary>
	/// Resource types the daily bonus may be drawn from. SerializeField lets them be assigned
	/// through the Unity inspector.
	/// </summary>
	[SerializeField]
	private PlayerResourceType[] m_tapjoy_daily_bonus_pool;

	/// <summary>
	/// Pending offer wall awards not yet paid out, one entry per grant, kept alongside their saved
	/// strings. s_points_tapjoy pays out as CurrencyPremium and s_points_iron_source as CrateKey in
	/// apply_offer_wall_points.
	/// </summary>
	private static List<double>              s_points_tapjoy          = new List<double>(4);
	private static List<double>              s_points_iron_source     = new List<double>(4);
	/// <summary>
	/// The current and previous daily bonus types. Both are saved, so setup can restore them and
	/// refresh can avoid repeating the previous one.
	/// </summary>
	private static PlayerResourceType        s_tapjoy_daily_bonus     = PlayerResourceType.Invalid;
	private static PlayerResourceType        s_tapjoy_daily_bonus_previous = PlayerResourceType.Invalid;


	/// <summary>
	/// Sets a tapjoy daily bonus. Used to test different bonus types.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_force_tapjoy_daily_bonus(PlayerResourceType type)
	{
		// Changes only the in-memory type and leaves the saved key untouched, so setup or the next
		// refresh that runs replaces it.
		s_tapjoy_daily_bonus = type;
	}


	/// <summary>
	/// Resets the tapjoy daily bonus collect time.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_reset_tapjoy_daily_bonus_cooldown()
	{
		if (IsTapjoyDailyBonusLocked)
			return;

		IsTapjoyDailyBonusAvailable   = true;
		// Zeroing the refresh time lets the refresh below pass its time check, so a new type is
		// rolled and the bonus becomes available again.
		TapjoyDailyBonusRefreshTime   = 0.0;

		refresh_tapjoy_daily_bonus();
	}


	/// <summary>
	/// Resets the offer wall points for the given offer wall source. For debugging.
	/// </summary>
	/// <param name="source">Source.</param>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_reset_offer_wall_points(PlayerResourceSource source)
	{
		// Any source other than PlayerResourceSource.IronSource falls through to the Tapjoy list
		// and key.
		List<double> points = s_points_tapjoy;
		string save_key     = SAVE_KEY_TAPJOY;

		if (source == PlayerResourceSource.IronSource)
		{
			points   = s_points_iron_source;
			save_key = SAVE_KEY_IRON_SOURCE;
		}

		// Both the in-memory list and its saved string are cleared, so a later
		// load_offer_wall_points does not bring the points back.
		points.Clear();

		SaveSystem.delete_key(save_key, SaveKeyType.Other);
	}


	/// <summary>
	/// Raises the instance setup event.
	/// </summary>
	public static void setup()
	{
		// Listeners are attached first. add_listeners removes them beforehand, so calling setup
		// again does not subscribe twice.
		add_listeners();

		LastIncentType            = IncentType.Invalid;
		// Both types are restored before refresh because refresh copies the current type into the
		// previous one and excludes that type from the next roll.
		s_tapjoy_daily_bonus      = (PlayerResourceType)SaveSystem.get_enum<PlayerResourceType>(SAVE_KEY_TAPJOY_DAILY_BONUS, PlayerResourceType.Invalid);
		s_tapjoy_daily_bonus_previous = (PlayerResourceType)SaveSystem.get_enum<PlayerResourceType>(SAVE_KEY_TAPJOY_DAILY_BONUS_PREVIOUS, PlayerResourceType.Invalid);

		// Refresh runs before the point lists are reloaded, so its
		// has_points(IncentType.IronSource) check sees whatever the in-memory list held before
		// this call.
		refresh_tapjoy_daily_bonus();
		// Loading replaces each list's contents with the parsed saved string, dropping any entries
		// that existed only in memory.
		load_offer_wall_points(s_points_iron_source, SAVE_KEY_IRON_SOURCE);
		load_offer_wall_points(s_points_tapjoy, SAVE_KEY_TAPJOY);
	}


	/// <summary>
	/// Consumes the tapjoy daily reward.
	/// </summary>
	public static void consume_tapjoy_daily_reward()
	{
		// Reading IsTapjoyDailyBonusAvailable may itself run a refresh and turn the flag on.
		if (IsTapjoyDailyBonusLocked || !IsTapjoyDailyBonusAvailable)
			return;

		// The flag is cleared before the payout, so a second call in the same refresh period
		// returns early. The amount is computed now from the pending IncentType.Tapjoy points,
		// which is why apply_offer_wall_points calls this before clearing them.
		IsTapjoyDailyBonusAvailable = false;
		PlayerResourceManager.add_amount(TapjoyDailyBonus, PlayerResourceSource.TapjoyDailyBonus);
	}


	/// <summary>
	/// Adds offer wall points.
	/// </summary>
	/// <param name="player_resource_delta">Player resource delta.</param>
	/// <param name="source">Source.</param>
	public static void add_offer_wall_points(PlayerResourceDelta player_resource_delta, PlayerResourceSource source)
	{
		if (player_resource_delta == null)
			return;

		// Only PlayerResourceSource.Debug, Tutorial and UnitTest are accepted here. Grants from
		// the offer walls arrive through on_incentivized_reward_granted_listener, which calls the
		// private overload directly.
		if (source != PlayerResourceSource.Debug && source != PlayerResourceSource.Tutorial && source != PlayerResourceSource.UnitTest)
			return;

		// @NOTE: Because of the way that resume and crate card items work for incent ad and offerwalls, only cash and keys are supported for now.
		if (player_resource_delta.PlayerResourceType != PlayerResourceType.CurrencyPremium && player_resource_delta.PlayerResourceType != PlayerResourceType.CrateKey)
			return;

		// CrateKey deltas go to the IronSource list and CurrencyPremium deltas to the Tapjoy list,
		// matching what apply_offer_wall_points pays out for each. The private overload also drops
		// amounts of zero or less.
		add_offer_wall_points
		(
			player_resource_delta.Amount,
			(player_resource_delta.PlayerResourceType == PlayerResourceType.CrateKey) ? PlayerResourceSource.IronSource : PlayerResourceSource.Tapjoy
		);
	}


	/// <summary>
	/// Applies the offer wall points.
	/// </summary>
	/// <param name="source">Source.</param>
	public static void apply_offer_wall_points(PlayerResourceSource source)
	{
		// Sources other than IronSource and Tapjoy map to IncentType.Invalid and return below
		// without touching any list.
		IncentType type = get_incent_type(source);
		
		if (type != IncentType.IronSource && type != IncentType.Tapjoy)
			return;

		PlayerResourceType pr_type = (type == IncentType.IronSource) ? PlayerResourceType.CrateKey : PlayerResourceType.CurrencyPremium;
		List<double> values        = (type == IncentType.IronSource) ? s_points_iron_source : s_points_tapjoy;
		string save_key            = (type == IncentType.IronSource) ? SAVE_KEY_IRON_SOURCE : SAVE_KEY_TAPJOY;

		// Each stored grant is paid as its own add_amount call. Pending entries of 1, 2 and 3
		// yield three payouts totalling 6 rather than one payout of 6.
		for (int i = 0; i < values.Count; i++)
		{
			PlayerResourceManager.add_amount(pr_type, values[i], source);
		}

		// The daily bonus must be consumed before values.Clear(), because TapjoyDailyBonus scales
		// with the points still pending. Once they are cleared, the amount would drop to
		// TAPJOY_DAILY_BONUS_MIN.
		if (type == IncentType.Tapjoy)
			consume_tapjoy_daily_reward();

		// Clearing the list and deleting its saved key together keep memory and save data in step,
		// so a restart does not pay the same points twice.
		values.Clear();
		SaveSystem.delete_key(save_key, SaveKeyType.Other);
	}


	/// <summary>
	/// Gets the type of the incent for the given player resource source.
	/// </summary>
	/// <returns>The incent type.</returns>
	/// <param name="source">Source.</param>
	public static IncentType get_incent_type(PlayerResourceSource source)
	{
		// Only the two offer wall sources have an incent type. Every other source, Invalid
		// included, gives IncentType.Invalid, which the point methods treat as having no points.
		switch (source)
		{
			case PlayerResourceSource.IronSource:
				return IncentType.IronSource;

			case PlayerResourceSource.Tapjoy:
				return IncentType.Tapjoy;
			
			default:
				return IncentType.Invalid;
		}
	}


	/// <summary>
	/// Gets the total points earned from the given source offer walls. Includes only points not yet awarded.
	/// </summary>
	/// <returns>The points earned so far.</returns>
	/// <param name="source">Source.</param>
	public static double get_points(PlayerResourceSource source)
	{
		return get_points(get_incent_type(source));
	}


	/// <summary>
	/// Gets the total points earned from the given incent type. Includes only points not yet awarded.
	/// </summary>
	/// <returns>The points earned so far.</returns>
	/// <param name="incent_type">Incent type.</param>
	public static double get_points(IncentType incent_type)
	{
		// Unsupported types return 0.0 instead of selecting a list.
		if (incent_type != IncentType.IronSource && incent_type != IncentType.Tapjoy)
			return 0.0;

		List<double> points = (incent_type == IncentType.Tapjoy) ? s_points_tapjoy : s_points_iron_source;
		double value        = 0.0;

		// The sum covers only pending entries. apply_offer_wall_points empties the list after
		// paying out, so the total returns to 0.0.
		for (int i = 0; i < points.Count; i++)
		{
			value += points[i];
		}

		return value;
	}


	/// <summary>
	/// Determines whether the given incent type has points.
	/// </summary>
	/// <returns><c>true</c> if the incent type has points; otherwise, <c>false</c>.</returns>
	/// <param name="incent_type">Source.</param>
	public static bool has_points(IncentType incent_type)
	{
		if (incent_type != IncentType.IronSource && incent_type != IncentType.Tapjoy)
			return false;

		// Entries added by the private overload are above zero, so any pending entry makes this
		// true.
		return get_points(incent_type) > 0.0;
	}


	private static void add_listeners()
	{
		// Removing before adding keeps exactly one subscription per handler. Removing a handler
		// that was never added has no effect.
		remove_listeners();
		
		AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;
		UIManager.on_incent_redirect_event += on_incent_redirect_listener;
	}


	private static void remove_listeners()
	{
		AdSystem.OnRewardGrantedEvent -= on_incentivized_reward_granted_listener;
		UIManager.on_incent_redirect_event -= on_incent_redirect_listener;
	}


	private static void add_offer_wall_points(double amount, PlayerResourceSource source)
	{
		// Zero and negative amounts are dropped, as are sources that have no pending list.
		if (amount <= 0.0)
			return;

		if (source != PlayerResourceSource.IronSource && source != PlayerResourceSource.Tapjoy)
			return;

		string save_key  = SAVE_KEY_TAPJOY;
		List<double> values = s_points_tapjoy;

		if (source == PlayerResourceSource.IronSource)
		{
			values = s_points_iron_source;
			save_key = SAVE_KEY_IRON_SOURCE;
		}

		// After the append, the whole list is serialized again and saved, so the saved string
		// matches memory. For entries 1, 2 and 3 it becomes "1:2:3".
		values.Add(amount);

		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < values.Count; i++)
		{
			if (sb.Length > 0)
				sb.Append(SEPARATOR);

			sb.Append(values[i].ToString());
		}

		SaveSystem.set_string(save_key, sb.ToString());
	}


	private static void load_offer_wall_points(List<double> list, string save_key)
	{
		// The list is cleared first, so loading replaces its contents rather than appending to
		// them.
		list.Clear();

		// A missing key yields an empty string, whose Split gives one empty token that TryParse
		// rejects, leaving the list empty. Any other unparsable token is skipped the same way.
		string   values = SaveSystem.get_string(save_key, string.Empty);
		string[] tokens = values.Split(SEPARATOR);
		double   point;

		for (int i = 0; i < tokens.Length; i++)
		{
			if (double.TryParse(tokens[i], out point))
				list.Add(point);
		}
	}


	private static void on_incentivized_reward_granted_listener(ref RewardInfo info)
	{
		// Grants with a zero amount are ignored completely, so neither counters nor timestamps
		// change.
		if (info.m_reward_amount == 0)
			return;

		// Grants that are not from an offer wall count as videos. They record the time, raise the
		// watch count that IsVideoAvailable compares against the limit, and add no points.
		if (!info.m_is_offerwall)
		{
			TimeVideo = Main.CurrentTime;
			NumVideosWatched++;

			return;
		}

		PlayerResourceSource source = PlayerResourceSource.Invalid;

		// The provider is matched by substring, with "Tapjoy" checked first. A name containing
		// neither leaves the source Invalid, and the grant is dropped without updating
		// TimeOfferWall.
		if (info.m_provider_name.Contains("Tapjoy"))
		{
			source = PlayerResourceSource.Tapjoy;
		}
		else if (info.m_provider_name.Contains("IronSource"))
		{
			source = PlayerResourceSource.IronSource;
		}
		
		if (source == PlayerResourceSource.Invalid)
			return;

		TimeOfferWall = Main.CurrentTime;

		// The amount is stored as pending points rather than paid out. apply_offer_wall_points
		// pays it later.
		add_offer_wall_points(info.m_reward_amount, source);
	}


	private static void on_incent_redirect_listener(IncentType incent_type)
	{
		// Records which incent type the UI redirected to. Only setup and the unit-test start
		// listener reset it.
		LastIncentType = incent_type;
	}


	private static void refresh_tapjoy_daily_bonus()
	{
		// A refresh time still in the future, or equal to now, leaves the current bonus in place.
		// Locked players never get a type rolled.
		if (IsTapjoyDailyBonusLocked || TapjoyDailyBonusRefreshTime >= Main.CurrentTime)
			return;

		// The outgoing type becomes the previous one and is saved before the roll, so the
		// exclusion below survives a restart.
		s_tapjoy_daily_bonus_previous = s_tapjoy_daily_bonus;
		SaveSystem.set_enum<PlayerResourceType>(SAVE_KEY_TAPJOY_DAILY_BONUS_PREVIOUS, s_tapjoy_daily_bonus_previous);

		// The pool is copied into a new list, so the removals below leave the source array
		// unchanged.
		List<PlayerResourceType> list = new List<PlayerResourceType>(Data.m_tapjoy_daily_bonus_pool);

		// CurrencyGoldEmpire is offered only while GoldEmpireManager.IsAvailable is true.
		if (!GoldEmpireManager.IsAvailable)
			list.RemoveAll(x => x == PlayerResourceType.CurrencyGoldEmpire);

		// Remove crate keys unless the player is going to get one soon.
		bool crate_key_available = FacebookRewardManager.IsAvailable || Statistics.get_num_acquired(PlayerResourceType.CrateKey) > 0.0 || has_points(IncentType.IronSource);

		if (!crate_key_available)
			list.RemoveAll(x => x == PlayerResourceType.CrateKey);

		// The previous type is excluded only when more than one candidate remains, so a pool
		// reduced to that single type can still repeat it.
		if (list.Count > 1)
			list.RemoveAll(x => x == s_tapjoy_daily_bonus_previous);

		// The pick is saved and made available, and the next refresh is scheduled for
		// Main.Midnight. No further roll happens until then unless the refresh time is reset.
		s_tapjoy_daily_bonus                        = list.get_random_entry();
		SaveSystem.set_enum<PlayerResourceType>(SAVE_KEY_TAPJOY_DAILY_BONUS, s_tapjoy_daily_bonus);

		IsTapjoyDailyBonusAvailable                 = true;
		TapjoyDailyBonusRefreshTime                 = Main.Midnight;
	}


	#region Overrides
	public override void editor_validate()
	{
	}

	private static void unit_test_clear_ab_variables()
	{
	}


	private static bool unit_test_IsVideoAvailable()
	{
		// Assumes the stored reset time starts in the past, so this first read resets the count to
		// zero and the reset time to Main.Midnight.
		Unit.test(IsVideoAvailable == NetworkStateManager.isConnected);
		Unit.test(NumVideosWatched == 0);
		Unit.test(TimeVideoReset == Main.Midnight);

		// At the limit, the strict comparison makes videos unavailable regardless of the
		// connection.
		NumVideosWatched = ABVariables.VIDEO_GLOBAL_LIMIT.Value;

		Unit.test(IsVideoAvailable == false);

		NumVideosWatched = 1;
		// Setting the reset time back to 0 forces the next read to zero the count again.
		TimeVideoReset = 0;

		Unit.test(IsVideoAvailable == NetworkStateManager.isConnected);
		Unit.test(NumVideosWatched == 0);
		Unit.test(TimeVideoReset == Main.Midnight);

		return true;
	}


	private static bool unit_test_IsTapjoyDailyBonusAvailable()
	{
		bool available = true;

		SaveSystem.set_bool(SAVE_KEY_TAPJOY_DAILY_BONUS_AVAILABLE, false);
		// As long as Main.Midnight is not before Main.CurrentTime, the refresh is skipped, so the
		// getter returns the raw saved flag.
		TapjoyDailyBonusRefreshTime = Main.Midnight;

		Unit.test(IsTapjoyDailyBonusAvailable == false);

		SaveSystem.set_bool(SAVE_KEY_TAPJOY_DAILY_BONUS_AVAILABLE, true);
		Unit.test(IsTapjoyDailyBonusAvailable == available);

		return true;
	}


	private static bool unit_test_IsTapjoyDailyBonusLocked()
	{
		bool locked = true;

		Unit.test(IsTapjoyDailyBonusLocked == locked);

		Unit.test(IsTapjoyDailyBonusLocked == false);

		return true;
	}


	private static bool unit_test_NumVideosWatched()
	{
		Unit.test(NumVideosWatched == 0);

		NumVideosWatched = 1;
		Unit.test(NumVideosWatched == 1);

		NumVideosWatched = 0;
		Unit.test(NumVideosWatched == 0);

		return true;
	}


	private static bool unit_test_TapjoyDailyBonus()
	{
		s_points_tapjoy.Clear();
		add_offer_wall_points(111.0, PlayerResourceSource.Tapjoy);
		Unit.test(TapjoyDailyBonus != null);
		Unit.test(TapjoyDailyBonus.Amount == 11.0);

		return true;
	}


	private static bool unit_test_TapjoyDailyBonusRefreshTime()
	{
		SaveSystem.delete_key(SAVE_KEY_TAPJOY_DAILY_BONUS_REFRESH_TIME, SaveKeyType.Other);
		Unit.test(TapjoyDailyBonusRefreshTime == 0.0);

		// Writes through SaveSystem directly to check that the getter reads the same key.
		SaveSystem.set_double(SAVE_KEY_TAPJOY_DAILY_BONUS_REFRESH_TIME, 9001.0);
		Unit.test(TapjoyDailyBonusRefreshTime == 9001.0);

		return true;
	}


	private static bool unit_test_TimeOfferWall()
	{
		Unit.test(TimeOfferWall == 0.0);

		TimeOfferWall = Main.CurrentTime;
		Unit.test(TimeOfferWall == Main.CurrentTime);

		TimeOfferWall = 0.0;
		Unit.test(TimeOfferWall == 0.0);

		return true;
	}


	private static bool unit_test_TimeVideo()
	{
		Unit.test(TimeVideo == 0.0);

		TimeVideo = Main.CurrentTime;
		Unit.test(TimeVideo == Main.CurrentTime);

		TimeVideo = 0.0;
		Unit.test(TimeVideo == 0.0);

		return true;
	}


	private static bool unit_test_TimeVideoReset()
	{
		Unit.test(TimeVideoReset == 0.0);

		TimeVideoReset = Main.CurrentTime;
		Unit.test(TimeVideoReset == Main.CurrentTime);

		TimeVideoReset = 0.0;
		Unit.test(TimeVideoReset == 0.0);

		return true;
	}


	private static bool unit_test_setup()
	{
		Unit.test(setup);

		Unit.test(LastIncentType == IncentType.Invalid);
		Unit.test(s_points_tapjoy != null);
		Unit.test(s_points_iron_source != null);

		return true;
	}


	private static bool unit_test_consume_daily_reward()
	{
		TapjoyDailyBonusRefreshTime = 0.0;
		IsTapjoyDailyBonusAvailable = true;
		// The first TapjoyDailyBonus read rolls a new type and moves the refresh time to midnight.
		// Later reads, including the one inside consume_tapjoy_daily_reward, therefore see the
		// same type and amount.
		PlayerResourceType pr_type  = TapjoyDailyBonus.PlayerResourceType;
		double amount               = TapjoyDailyBonus.Amount;
		PlayerResourceManager.remove_all(pr_type, PlayerResourceSource.Debug);
		Unit.test(PlayerResourceManager.get_amount(pr_type) == 0.0);

		consume_tapjoy_daily_reward();

		Unit.test(PlayerResourceManager.get_amount(pr_type) == amount);

		return true;
	}


	private static bool unit_test_add_offer_wall_points()
	{
		// Crosses every resource type with every source. Debug, Tutorial and UnitTest sources with
		// CrateKey or CurrencyPremium leave the matching points, and every other source must leave
		// both lists at 0.
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType pr_type  = EnumList.PLAYER_RESOURCE_TYPE[i];
			PlayerResourceDelta pr      = new PlayerResourceDelta(pr_type, 1.0);

			for (int j = 0; j < EnumList.PLAYER_RESOURCE_SOURCE.Length; j++)
			{
				PlayerResourceSource source = EnumList.PLAYER_RESOURCE_SOURCE[j];

				s_points_iron_source.Clear();
				s_points_tapjoy.Clear();
				add_offer_wall_points(pr, source);

				if (source == PlayerResourceSource.Debug || source == PlayerResourceSource.Tutorial || source == PlayerResourceSource.UnitTest)
				{
					if (pr_type == PlayerResourceType.CrateKey)
					{
						Unit.test(get_points(PlayerResourceSource.IronSource) == pr.Amount);
					}
					else if (pr_type == PlayerResourceType.CurrencyPremium)
					{
						Unit.test(get_points(PlayerResourceSource.Tapjoy) == pr.Amount);
					}
				}
				else
				{
					Unit.test(get_points(source) == 0.0);
					Unit.test(get_points(PlayerResourceSource.IronSource) == 0.0);
					Unit.test(get_points(PlayerResourceSource.Tapjoy) == 0.0);
				}
			}
		}

		return true;
	}


	private static bool unit_test_apply_offer_wall_points()
	{
		// Remove all resources beforehand.
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType pr_type  = EnumList.PLAYER_RESOURCE_TYPE[i];
			PlayerResourceManager.remove_all(pr_type, PlayerResourceSource.UnitTest);
		}


		for (int i = 0; i < EnumList.PLAYER_RESOURCE_SOURCE.Length; i++)
		{
			PlayerResourceSource source = EnumList.PLAYER_RESOURCE_SOURCE[i];

			for (int j = 0; j < EnumList.PLAYER_RESOURCE_TYPE.Length; j++)
			{
				PlayerResourceType pr_type  = EnumList.PLAYER_RESOURCE_TYPE[j];
				PlayerResourceManager.remove_all(pr_type, PlayerResourceSource.UnitTest);

				s_points_iron_source.Clear();
				s_points_tapjoy.Clear();

				// Applying with empty lists must pay nothing before the real check.
				apply_offer_wall_points(source);
				Unit.test(!PlayerResourceManager.has_amount(pr_type, 1.0));

				PlayerResourceDelta pr      = new PlayerResourceDelta(pr_type, 1.0);
				// UnitTest is an accepted source, so CrateKey or CurrencyPremium deltas become
				// pending points. Only the matching source then pays them out, and every other
				// pairing must leave the resource empty.
				add_offer_wall_points(pr, PlayerResourceSource.UnitTest);
				apply_offer_wall_points(source);

				if (pr_type == PlayerResourceType.CrateKey && source == PlayerResourceSource.IronSource)
				{
					Unit.test(PlayerResourceManager.has_amount(pr_type, pr.Amount));
				}
				else if (pr_type == PlayerResourceType.CurrencyPremium && source == PlayerResourceSource.Tapjoy)
				{
					Unit.test(PlayerResourceManager.has_amount(pr_type, pr.Amount));
				}
				else
				{
					Unit.test(!PlayerResourceManager.has_amount(pr_type, 1.0));
				}
			}
		}

		return true;
	}


	private static bool unit_test_get_incent_type()
	{
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_SOURCE.Length; i++)
		{
			PlayerResourceSource source = EnumList.PLAYER_RESOURCE_SOURCE[i];

			if (source == PlayerResourceSource.IronSource)
			{
				Unit.test(get_incent_type(source) == IncentType.IronSource);
			}
			else if (source == PlayerResourceSource.Tapjoy)
			{
				Unit.test(get_incent_type(source) == IncentType.Tapjoy);
			}
			else
			{
				Unit.test(get_incent_type(source) == IncentType.Invalid);
			}
		}

		return true;
	}


	private static bool unit_test_get_points()
	{
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType pr_type  = EnumList.PLAYER_RESOURCE_TYPE[i];
			PlayerResourceDelta pr      = new PlayerResourceDelta(pr_type, 1.0);

			for (int j = 0; j < EnumList.PLAYER_RESOURCE_SOURCE.Length; j++)
			{
				PlayerResourceSource source = EnumList.PLAYER_RESOURCE_SOURCE[j];
				s_points_iron_source.Clear();
				s_points_tapjoy.Clear();

				add_offer_wall_points(pr, PlayerResourceSource.UnitTest);

				if (pr_type == PlayerResourceType.CrateKey && source == PlayerResourceSource.IronSource)
				{
					Unit.test(get_points(source) == pr.Amount);
				}
				else if (pr_type == PlayerResourceType.CurrencyPremium && source == PlayerResourceSource.Tapjoy)
				{
					Unit.test(get_points(source) == pr.Amount);
				}
				else
				{
					Unit.test(get_points(source) == 0.0);
				}
			}

			// Repeats the check by IncentType, covering IncentType.Invalid and any other type,
			// which must report zero.
			for (int j = 0; j < EnumList.INCENT_TYPE.Length; j++)
			{
				IncentType incent_type = EnumList.INCENT_TYPE[j];
				s_points_iron_source.Clear();
				s_points_tapjoy.Clear();

				add_offer_wall_points(pr, PlayerResourceSource.UnitTest);

				if (incent_type == IncentType.IronSource && pr_type == PlayerResourceType.CrateKey)
				{
					Unit.test(get_points(incent_type) == pr.Amount);
				}
				else if (incent_type == IncentType.Tapjoy && pr_type == PlayerResourceType.CurrencyPremium)
				{
					Unit.test(get_points(incent_type) == pr.Amount);
				}
				else
				{
					Unit.test(get_points(incent_type) == 0.0);
				}
			}
		}

		return true;
	}


	private static bool unit_test_has_points()
	{
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType pr_type  = EnumList.PLAYER_RESOURCE_TYPE[i];
			PlayerResourceDelta pr      = new PlayerResourceDelta(pr_type, 1.0);

			s_points_iron_source.Clear();
			s_points_tapjoy.Clear();

			add_offer_wall_points(pr, PlayerResourceSource.UnitTest);

			for (int j = 0; j < EnumList.INCENT_TYPE.Length; j++)
			{
				IncentType incent_type = EnumList.INCENT_TYPE[j];

				if (incent_type == IncentType.IronSource && pr_type == PlayerResourceType.CrateKey)
				{
					Unit.test(has_points(incent_type));
				}
				else if (incent_type == IncentType.Tapjoy && pr_type == PlayerResourceType.CurrencyPremium)
				{
					Unit.test(has_points(incent_type));
				}
				else
				{
					Unit.test(has_points(incent_type) == false);
				}
			}
		}

		return true;
	}


	private static bool unit_test_load_offer_wall_points()
	{
		s_points_iron_source.Clear();
		s_points_tapjoy.Clear();

		// Each add rewrites the saved string and each reload rebuilds the list from it, so the
		// count grows 1, 2, 3 with the newest value present.
		add_offer_wall_points(1.0, PlayerResourceSource.IronSource);
		load_offer_wall_points(s_points_iron_source, SAVE_KEY_IRON_SOURCE);
		Unit.test(s_points_iron_source.Count == 1 && s_points_iron_source.Contains(1.0));

		add_offer_wall_points(2.0, PlayerResourceSource.IronSource);
		load_offer_wall_points(s_points_iron_source, SAVE_KEY_IRON_SOURCE);
		Unit.test(s_points_iron_source.Count == 2 && s_points_iron_source.Contains(2.0));

		add_offer_wall_points(3.0, PlayerResourceSource.IronSource);
		load_offer_wall_points(s_points_iron_source, SAVE_KEY_IRON_SOURCE);
		Unit.test(s_points_iron_source.Count == 3 && s_points_iron_source.Contains(3.0));


		add_offer_wall_points(1.0, PlayerResourceSource.Tapjoy);
		load_offer_wall_points(s_points_tapjoy, SAVE_KEY_TAPJOY);
		Unit.test(s_points_tapjoy.Count == 1 && s_points_tapjoy.Contains(1.0));

		add_offer_wall_points(2.0, PlayerResourceSource.Tapjoy);
		load_offer_wall_points(s_points_tapjoy, SAVE_KEY_TAPJOY);
		Unit.test(s_points_tapjoy.Count == 2 && s_points_tapjoy.Contains(2.0));

		add_offer_wall_points(3.0, PlayerResourceSource.Tapjoy);
		load_offer_wall_points(s_points_tapjoy, SAVE_KEY_TAPJOY);
		Unit.test(s_points_tapjoy.Count == 3 && s_points_tapjoy.Contains(3.0));

		return true;
	}


	private static bool unit_test_on_incentivized_reward_granted_listener()
	{
		// A default RewardInfo has a zero amount, so the call must change nothing.
		RewardInfo reward_info = new RewardInfo();

		on_incentivized_reward_granted_listener(ref reward_info);
		Unit.test(NumVideosWatched == 0);
		Unit.test(TimeOfferWall == 0.0);
		Unit.test(TimeVideo == 0.0);
		Unit.test(get_points(PlayerResourceSource.IronSource) == 0.0);
		Unit.test(get_points(PlayerResourceSource.Tapjoy) == 0.0);

		reward_info = new RewardInfo("IronSource", null, null, false, 0, null, null);

		on_incentivized_reward_granted_listener(ref reward_info);
		Unit.test(NumVideosWatched == 0);
		Unit.test(TimeOfferWall == 0.0);
		Unit.test(TimeVideo == 0.0);
		Unit.test(get_points(PlayerResourceSource.IronSource) == 0.0);
		Unit.test(get_points(PlayerResourceSource.Tapjoy) == 0.0);

		// A grant of 1 that is not from an offer wall counts as a video even though a provider is
		// named, and it adds no points.
		reward_info = new RewardInfo("IronSource", null, null, false, 1, null, null);

		on_incentivized_reward_granted_listener(ref reward_info);
		Unit.test(NumVideosWatched == 1);
		Unit.test(TimeOfferWall == 0.0);
		Unit.test(TimeVideo == Main.CurrentTime);
		Unit.test(get_points(PlayerResourceSource.IronSource) == 0.0);
		Unit.test(get_points(PlayerResourceSource.Tapjoy) == 0.0);

		// The same provider as an offer wall grant stores one IronSource point and stamps
		// TimeOfferWall, leaving the video count alone.
		reward_info = new RewardInfo("IronSource", null, null, true, 1, null, null);

		on_incentivized_reward_granted_listener(ref reward_info);
		Unit.test(NumVideosWatched == 1);
		Unit.test(TimeOfferWall == Main.CurrentTime);
		Unit.test(TimeVideo == Main.CurrentTime);
		Unit.test(get_points(PlayerResourceSource.IronSource) == 1.0);
		Unit.test(get_points(PlayerResourceSource.Tapjoy) == 0.0);

		reward_info = new RewardInfo("Tapjoy", null, null, true, 1, null, null);

		on_incentivized_reward_granted_listener(ref reward_info);
		Unit.test(NumVideosWatched == 1);
		Unit.test(TimeOfferWall == Main.CurrentTime);
		Unit.test(TimeVideo == Main.CurrentTime);
		Unit.test(get_points(PlayerResourceSource.IronSource) == 1.0);
		Unit.test(get_points(PlayerResourceSource.Tapjoy) == 1.0);

		return true;
	}


	private static bool unit_test_on_incent_redirect_listener()
	{
		for (int i = 0; i < EnumList.INCENT_TYPE.Length; i++)
		{
			IncentType incent_type = EnumList.INCENT_TYPE[i];

			on_incent_redirect_listener(incent_type);
			Unit.test(LastIncentType == incent_type);
		}

		return true;
	}


	private static bool unit_test_refresh_tapjoy_daily_bonus()
	{
		TapjoyDailyBonusRefreshTime = 0.0;
		IsTapjoyDailyBonusAvailable = false;
		s_tapjoy_daily_bonus        = PlayerResourceType.Invalid;

		Unit.test(TapjoyDailyBonus.PlayerResourceType == PlayerResourceType.Invalid);
		Unit.test(TapjoyDailyBonus.PlayerResourceType != PlayerResourceType.Invalid);
		Unit.test(TapjoyDailyBonus.Amount == TAPJOY_DAILY_BONUS_MIN);

		return true;
	}


	/// <summary>
	/// Sets up the unit test listeners.
	/// </summary>
	private static void unit_test_add_listener()
	{
		// Removing before adding keeps a single subscription when this runs repeatedly.
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}


	private static void on_unit_test_start_listener()
	{
		// Resets only in-memory state. Saved point strings and counters are left as they are.
		LastIncentType = IncentType.Invalid;
		s_points_iron_source.Clear();
		s_points_tapjoy.Clear();
	}
	#endregion
}
