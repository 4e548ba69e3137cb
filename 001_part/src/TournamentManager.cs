/*
 * Runs the client side of a timed tournament feature. It decides whether the player qualifies,
 * fetches the tournament schedule from a server, and moves through Preview, Active, Scoring and
 * Concluding by comparing those dates with the game clock. setup starts setup_coroutine, which
 * requests dates, picks a lineage and its TournamentDefinition, hooks game events and calls
 * update_state; update_state schedules the next request_dates at each boundary and restarts
 * heartbeat_coroutine when the effective state changes. While the tournament is Active and the
 * player is enrolled, the heartbeat and several listeners raise a saved best income per second,
 * post it, and read back a percentile; that percentile and the league pick the reward claimed in
 * Concluding. Nearly all state is static: saved values go through SaveSystem keys, some of them
 * suffixed with the lineage, and every server call passes through send_server_call and
 * validate_response, which together track how many replies are outstanding.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Text;
using System.IO;
using System.Globalization;

using UnityEngine;

/// <summary>
/// The only instance data is the serialized definition list, reached through Data; everything else
/// is static, so it survives across setup calls and is reset only by setup, clear_data, clear_dates
/// and the unit-test start listener.
/// </summary>
public class TournamentManager : MonoBehaviourSingletonTycoon<TournamentManager>
{
	/// <summary>
	/// Raised by assign_league and at the end of setup_coroutine, after CurrentLeague has been
	/// recomputed.
	/// </summary>
	public static event System.Action on_tournament_assign_league_event;
	/// <summary>
	/// Raised by enroll once the tournament id has been saved and a league exists.
	/// </summary>
	public static event System.Action on_tournament_enroll_event;
	/// <summary>
	/// Raised by update_state when the effective FeatureState differs from the last one seen, and
	/// by clear_data unless it is called with is_silent.
	/// </summary>
	public static event System.Action on_tournament_state_changed_event;

	#region Data
	public const AssetBundleType ASSET_BUNDLE_TYPE = AssetBundleType.Tournaments;
	/// <summary>
	/// Saved id of the tournament the player enrolled in; IsEnrolled compares it with the id the
	/// server currently reports.
	/// </summary>
	public const string SAVE_KEY_TOURNAMENT_ID = "TournamentManager::ID";
	/// <summary>
	/// Holds the server tournament id captured at prestige until an enroll reply arrives;
	/// send_enrollment keeps retrying while it is non-empty.
	/// </summary>
	public const string SAVE_KEY_TOURNAMENT_PENDING = "TournamentManager::Pending";

	/// <summary>
	/// These three thresholds are checked by IsUnlocked; the prestige count is read for the Earth
	/// lineage only.
	/// </summary>
	public const int PLAYER_LEVEL_REQUIREMENT = 16;
	public const int PRESTIGE_REQUIREMENT = 2;
	public const int SESSION_REQUIREMENT = 2;

	/// <summary>
	/// Section markers written into the debug log buffer ahead of each sent or received call.
	/// </summary>
	const string HEADER_RECEIVING = "//=============================== RECEIVING ===============================\n";
	const string HEADER_SENDING = "//================================ SENDING ================================\n";
	const string DEFAULT_USER_ID = "null";
	const string KEY_ABOVE = "above";
	const string KEY_ACTION = "action";
	const string KEY_BELOW = "below";
	const string KEY_BOOL_FALSE = "false";
	const string KEY_BOOL_TRUE = "true";
	const string KEY_COUNTRY_CODE = "country_id";
	const string KEY_DATE_ACTIVE = "date_active";
	const string KEY_DATE_CONCLUDING = "date_concluding";
	const string KEY_DATE_END = "date_end";
	const string KEY_DATE_PREVIEW = "date_preview";
	const string KEY_DATE_SCORING = "date_scoring";
	const string KEY_DISPLAY_NAME = "display_name";
	const string KEY_GLOBAL = "global";
	const string KEY_FRIENDS = "friends";
	const string KEY_INCOME_PER_SECOND = "income_per_second";
	const string KEY_IS_DEBUG = "is_debug";
	/// <summary>
	/// The server names the list of global neighbours "same"; on_request_leaderboard_result reads
	/// it under this constant.
	/// </summary>
	const string KEY_NEIGHBORS = "same";
	const string KEY_PERCENTILE = "percentile";
	const string KEY_RESULTS = "results";
	const string KEY_STATE = "state";
	const string KEY_SUB_TIER = "sub_tier";
	const string KEY_TIER_TYPE = "tier_type";
	const string KEY_TOURNAMENT = "tournament";
	/// <summary>
	/// send_server_call writes the tournament id under this key on every request, and the enroll
	/// and state replies return the id under the same key.
	/// </summary>
	const string KEY_TOURNAMENT_ID = "token";
	const string KEY_USER_ID = "user_id";
	const string KEY_USER_SUB_ID = "user_sub_id";
	const string LOG_FILE_NAME = "Tournaments.log";
	/// <summary>
	/// Keys with {0} are filled with the lineage name in the ActiveLineage setter, so each lineage
	/// keeps its own tier, sub tier, cached date and income values.
	/// </summary>
	const string SAVE_KEY_DATE_CACHED = "TournamentManager::DateCached{0}";
	const string SAVE_KEY_FRIEND_INDEX = "TournamentManager::FriendIndex";
	const string SAVE_KEY_FRIEND_INDEX_PREVIOUS = "TournamentManager::FriendIndexPrevious";
	const string SAVE_KEY_INCOME_MAX = "TournamentManager::IncomeMax{0}";
	const string SAVE_KEY_INCOME_START = "TournamentManager::IncomeStart{0}";
	const string SAVE_KEY_IS_DEBUG_SERVER = "TournamentManager::IsDebugServer";
	const string SAVE_KEY_IS_EMULATING = "TournamentManager::IsEmulating";
	const string SAVE_KEY_LINEAGE_TYPE = "TournamentManager::LineageType";
	const string SAVE_KEY_PERCENTILE = "TournamentManager::Percentile";
	const string SAVE_KEY_PERCENTILE_PREVIOUS = "TournamentManager::PercentilePrevious";
	const string SAVE_KEY_REWARD_CLAIMED = "TournamentManager::RewardClaimed";
	const string SAVE_KEY_SUB_TIER = "TournamentManager::SubTier{0}";
	const string SAVE_KEY_TIER_TYPE = "TournamentManager::TierType{0}";
	/// <summary>
	/// Seconds between automatic leaderboard refreshes inside heartbeat_coroutine, measured from
	/// the last request.
	/// </summary>
	const double LEADERBOARD_DELAY = 600.0;
	/// <summary>
	/// Countdown value returned while client and server disagree or a boundary has passed; it is
	/// also the base step of the back-off in process_out_of_sync.
	/// </summary>
	const double OUT_OF_SYNC_SECONDS = 60.0;
	/// <summary>
	/// Pause after each income post in the heartbeat, so at most one post goes out per interval.
	/// </summary>
	const float HEARTBEAT_DELAY = 120f;
	/// <summary>
	/// Sentinel meaning that no friend-leaderboard position has been recorded yet.
	/// </summary>
	const int DEFAULT_FRIEND_INDEX = 10000;

	/// <summary>
	/// Installs dated after this value never see the prompt; see IsFacebookPromptActive.
	/// </summary>
	static readonly DateTime FACEBOOK_PROMPT_DATE = new DateTime(year:2018, month:06, day:01);
	static readonly YieldInstruction WAIT_FOR_HEARTBEAT = new WaitForSeconds(HEARTBEAT_DELAY);
	/// <summary>
	/// Advisors holding any of these perks change the reward tables, so activating or removing one
	/// rebuilds the rewards.
	/// </summary>
	static readonly PerkType[] ADVISOR_PERKS = new PerkType[] { PerkType.TournamentCrateKey, PerkType.TournamentCurrencyGoldEmpire };

	/// <summary>
	/// Only one leaderboard callback is stored; a second request sent before the reply arrives
	/// replaces it, and the callback is not cleared after it runs.
	/// </summary>
	static System.Action<TournamentLeaderboard> on_request_leaderboard_callback;
	/// <summary>
	/// Kept until a non-null callback replaces it, so later percentile replies, including those
	/// from heartbeat calls that pass null, invoke it again.
	/// </summary>
	static System.Action on_request_current_percentile_callback;
	/// <summary>
	/// Coroutine handles passed by ref to start_coroutine and wait_to_call; on_stop_all_coroutines
	/// clears all of them except s_coroutine_debug_enroll_contestants.
	/// </summary>
	static Coroutine s_coroutine_enrollment;
	static Coroutine s_coroutine_heartbeat;
	static Coroutine s_coroutine_debug_enroll_contestants;
	static Coroutine s_coroutine_setup;
	static Coroutine s_coroutine_update_state;
	/// <summary>
	/// Days of the week on which a tournament may run, parsed from an AB variable by clear_dates;
	/// update_state treats a tournament whose active date falls on any other day as Invalid.
	/// </summary>
	static List<DayOfWeek> s_days = new List<DayOfWeek>(7);
	static TournamentDefinition s_definition;
	/// <summary>
	/// State worked out on the client from the dates; the public FeatureState shows it only when it
	/// matches s_feature_state_server or emulation is on.
	/// </summary>
	static FeatureState s_feature_state = global::FeatureState.Invalid;
	/// <summary>
	/// Last effective state seen by update_state; comparing against it makes the heartbeat restart
	/// and the change event fire once per transition.
	/// </summary>
	static FeatureState s_feature_state_previous = global::FeatureState.Invalid;
	/// <summary>
	/// State string from the last successful state reply, converted by Main.get_feature_state.
	/// </summary>
	static FeatureState s_feature_state_server = global::FeatureState.Invalid;
	/// <summary>
	/// Schedule boundaries, expected in order preview, active, scoring, concluding, end;
	/// GameHelperTycoon.DEFAULT_DATE means not yet known.
	/// </summary>
	static DateTime s_date_preview;
	static DateTime s_date_active;
	static DateTime s_date_concluding;
	static DateTime s_date_scoring;
	static DateTime s_date_end;
	static StringBuilder s_sb;
	/// <summary>
	/// Income captured when a reset prestige starts; enroll copies it into IncomePerSecondStart.
	/// </summary>
	static double s_income_before_prestige;
	/// <summary>
	/// Widens the wait between date re-requests while stuck past a boundary: with a 60 second base,
	/// the required gap is 60, then 120, then 180 seconds. SecondsRemaining resets it to 1 whenever
	/// a future boundary exists.
	/// </summary>
	static double s_out_of_sync_multiplier;
	/// <summary>
	/// Id of the tournament the server currently reports. It is not saved, so it stays empty after
	/// a restart until a state reply arrives.
	/// </summary>
	static string s_active_tournament_id;
	/// <summary>
	/// Comma-joined ids of the friends plus the current user, sent with every leaderboard request.
	/// </summary>
	static string s_friend_ids;
	/// <summary>
	/// Cache behind SaveKey; see that property for when it is rebuilt.
	/// </summary>
	static string s_save_key;
	static string s_save_key_current_sub_tier;
	static string s_save_key_current_tier_type;
	static string s_save_key_date_cached;
	static string s_save_key_income_per_second_max;
	static string s_save_key_income_per_second_start;
	/// <summary>
	/// Both times use Main.CurrentTime and feed the leaderboard delay and the out-of-sync back-off.
	/// </summary>
	static double s_time_of_request_leaderboard;
	static double s_time_of_request_dates;
	/// <summary>
	/// Number of sent calls whose replies have not yet passed validate_response; many checks treat
	/// any non-zero value as waiting for the server.
	/// </summary>
	static int s_server_call_counter;
	static bool s_debug_enroll_contestants;
	/// <summary>
	/// Set only when IncomePerSecondMax actually rises; heartbeat_coroutine posts income only while
	/// it is set and clears it afterwards.
	/// </summary>
	static bool s_is_dirty;
	# endregion

	#region Properties
	/// <summary>
	/// Not saved; it is rebuilt from the saved tier and sub tier by assign_definition,
	/// assign_league and the debug helpers.
	/// </summary>
	public static TournamentLeauge CurrentLeague { get; private set; }
	/// <summary>
	/// Debug-only overrides; Awake sets the defaults, and Invalid tier or sub tier makes
	/// assign_league fall back to income.
	/// </summary>
	public static TierType DebugTierType { get; private set; }
	public static SubTier DebugSubTier { get; private set; }
	public static int DebugDurationPreview { get; private set; }
	public static int DebugDurationActive { get; private set; }
	public static bool IsAssetBundleOnDisk { get; private set; }
	/// <summary>
	/// Saved lineage. The setter returns early when the value is unchanged, so the lineage-suffixed
	/// keys are rebuilt only on a real change; setup resets it to Invalid so that the later
	/// assignment in setup_coroutine counts as a change.
	/// </summary>
	public static LineageType ActiveLineage
	{
		get { return SaveSystem.get_enum(TournamentManager.SAVE_KEY_LINEAGE_TYPE, LineageType.Invalid); }
		private set
		{
			if (value == ActiveLineage)
			{
				return;
			}

			SaveSystem.set_enum(TournamentManager.SAVE_KEY_LINEAGE_TYPE, value);
			// For a cached lineage name X, SAVE_KEY_SUB_TIER becomes
			// "TournamentManager::SubTierX", and the other four keys follow the same pattern.
			var lineage_str = EnumCache.LINEAGE_TYPE[value];

			s_save_key_current_sub_tier = string.Format(TournamentManager.SAVE_KEY_SUB_TIER, lineage_str);
			s_save_key_current_tier_type = string.Format(TournamentManager.SAVE_KEY_TIER_TYPE, lineage_str);
			s_save_key_date_cached = string.Format(TournamentManager.SAVE_KEY_DATE_CACHED, lineage_str);
			s_save_key_income_per_second_max = string.Format(TournamentManager.SAVE_KEY_INCOME_MAX, lineage_str);
			s_save_key_income_per_second_start = string.Format(TournamentManager.SAVE_KEY_INCOME_START, lineage_str);
		}
	}
	/// <summary>
	/// Zero-based position of the player in the friends leaderboard, written by parse_leaderboard.
	/// </summary>
	public static int CurrentFriendIndex
	{
		get { return SaveSystem.get_int(SAVE_KEY_FRIEND_INDEX, DEFAULT_FRIEND_INDEX); }
		private set { SaveSystem.set_int(SAVE_KEY_FRIEND_INDEX, value); }
	}
	/// <summary>
	/// The setter shifts the old value into PreviousPercentile only when the value changes, so
	/// setting the same percentile twice keeps the older previous value.
	/// </summary>
	public static Percentile CurrentPercentile
	{
		get { return SaveSystem.get_enum(TournamentManager.SAVE_KEY_PERCENTILE, Percentile.Invalid); }
		private set
		{
			if (value == TournamentManager.CurrentPercentile)
			{
				return;
			}

			TournamentManager.PreviousPercentile = TournamentManager.CurrentPercentile;
			SaveSystem.set_enum(TournamentManager.SAVE_KEY_PERCENTILE, value);
		}
	}
	/// <summary>
	/// Effective state seen by callers. It is Invalid when the bundle is missing, the feature is
	/// locked or any festival is running; emulation bypasses the server; otherwise a client and
	/// server mismatch, such as client Active and server Preview, reads as Invalid until the two
	/// agree.
	/// </summary>
	public static FeatureState FeatureState
	{
		get
		{
			if(!IsAssetBundleOnDisk || IsUnlocked == false)
			{
				return FeatureState.Invalid;
			}

			if (FestivalManager.FeatureState != FeatureState.Invalid)
			{
				return FeatureState.Invalid;
			}

			if (IsEmulating)
			{
				return s_feature_state;
			}

			if (s_feature_state != s_feature_state_server)
			{
				return FeatureState.Invalid;
			}

			return s_feature_state;
		}
	}
	public static bool IsAvailable { get { return TournamentManager.FeatureState != FeatureState.Invalid; } }
	/// <summary>
	/// Any one of three conditions shuts the feature off, and setup returns before starting
	/// anything: Main.IsTimeCheater, a lifetime premium currency total of at least 1,000,000, or a
	/// held amount of at least 100,000.
	/// </summary>
	public static bool IsBlacklisted
	{
		get
		{
			if (Main.IsTimeCheater == true)
			{
				return true;
			}

			if(Statistics.get_num_acquired(PlayerResourceType.CurrencyPremium) >= 1000000)
			{
				return true;
			}

			if (PlayerResourceManager.get_amount(PlayerResourceType.CurrencyPremium) >= 100000.0)
			{
				return true;
			}

			return false;
		}
	}
	/// <summary>
	/// Both saved debug flags are honoured only in debug builds; other builds read false whatever
	/// was saved.
	/// </summary>
	public static bool IsDebugServer 
	{
		get { return DebugManager.IsDebugBuild ? SaveSystem.get_bool(SAVE_KEY_IS_DEBUG_SERVER, false) : false; }
		private set { SaveSystem.set_bool(SAVE_KEY_IS_DEBUG_SERVER, value); }
	} 
	public static bool IsEmulating 
	{ 
		get { return DebugManager.IsDebugBuild ? SaveSystem.get_bool(SAVE_KEY_IS_EMULATING, false) : false; }
		private set { SaveSystem.set_bool(SAVE_KEY_IS_EMULATING, value); }
	} 
	/// <summary>
	/// True only when the saved id equals the id the server reports now, so an enrollment from a
	/// past tournament reads as not enrolled once the server moves on, and nothing reads as
	/// enrolled before the first state reply.
	/// </summary>
	public static bool IsEnrolled { get { return string.IsNullOrEmpty(s_active_tournament_id) == false && TournamentManager.TournamentID == s_active_tournament_id; } }
	/// <summary>
	/// True only when the AB flag is on, no tournament reward has been earned, the player is not
	/// logged in through GCFacebookManager, and the install date is not after FACEBOOK_PROMPT_DATE.
	/// </summary>
	public static bool IsFacebookPromptActive
	{
		get
		{
			if (ABVariables.TOURNAMENTS_FACEBOOK_PROMPT.Value == false)
			{
				return false;
			}

			if (Statistics.NumTournamentRewards > 0)
			{
				return false;
			}

			if (GCFacebookManager.Instance.IsLoggedIn == true)
			{
				return false;
			}

			if (Main.InstallDate > FACEBOOK_PROMPT_DATE)
			{
				return false;
			}

			return true;
		}
	}
	/// <summary>
	/// Reset to false by clear_data whenever setup_coroutine detects a new tournament.
	/// </summary>
	public static bool IsRewardClaimed
	{
		get { return SaveSystem.get_bool(TournamentManager.SAVE_KEY_REWARD_CLAIMED, false); }
		private set { SaveSystem.set_bool(TournamentManager.SAVE_KEY_REWARD_CLAIMED, value); }
	}
	/// <summary>
	/// Being enrolled or having earned any tournament reward keeps the feature unlocked regardless
	/// of the other checks. Otherwise it needs a non-empty day list, level 16, session 2, two Earth
	/// prestiges, at least one Earth advisor and no kingdom festival.
	/// </summary>
	public static bool IsUnlocked
	{
		get
		{
			if (IsEnrolled)
			{
				return true;
			}

			if (Statistics.NumTournamentRewards > 0)
			{
				return true;
			}

			if (string.IsNullOrEmpty(ABVariables.TOURNAMENTS_DAYS.Value) == true)
			{
				return false;
			}

			if (PlayerManager.Level < PLAYER_LEVEL_REQUIREMENT)
			{
				return false;
			}

			if (Main.Session < SESSION_REQUIREMENT)
			{
				return false;
			}

			if (Statistics.get_num_prestiges(LineageType.Earth) < PRESTIGE_REQUIREMENT)
			{
				return false;
			}

			if (Statistics.get_num_advisors_unlocked(LineageType.Earth) == 0)
			{
				return false;
			}

			if (FestivalManager.IsKingdomFestivalAvailable == true)
			{
				return false;
			}

			return true;
		}
	}
	/// <summary>
	/// True only when a tournament would be shown (a lineage is chosen and the client state is not
	/// Invalid) but the tournament bundle is not on disk.
	/// </summary>
	public static bool IsWaitingForAssetBundle
	{
		get
		{
			if(IsAssetBundleOnDisk)
			{
				return false;
			}

			if(ActiveLineage == LineageType.Invalid)
			{
				return false;
			}

			if(s_feature_state == FeatureState.Invalid)
			{
				return false;
			}

			return true;
		}
	} 
	/// <summary>
	/// Emulation never waits. Otherwise it waits while any reply is outstanding or the two states
	/// differ. It also waits when SecondsRemaining returns exactly OUT_OF_SYNC_SECONDS; reading
	/// that property can itself schedule a date re-request through process_out_of_sync.
	/// </summary>
	public static bool IsWaitingForServer
	{
		get
		{
			if(IsEmulating)
			{
				return false;
			}

			if (s_server_call_counter > 0)
			{
				return true;
			}
			
			if(s_feature_state == FeatureState.Invalid || s_feature_state_server == FeatureState.Invalid)
			{
				return false;
			}
			
			if(s_feature_state != s_feature_state_server)
			{
				return true;
			}
			
			// A real countdown of exactly 60.0 seconds also matches here, because the comparison
			// is against the sentinel value.
			if(SecondsRemaining == OUT_OF_SYNC_SECONDS)
			{
				return true;
			}
			
			return false;
		}
	}
	/// <summary>
	/// Only increases: the setter ignores values not above the stored one and marks the state dirty
	/// on a rise. For example, with 500 stored, 400 is ignored and 600 is saved. enroll resets it
	/// to zero by writing SaveSystem directly.
	/// </summary>
	public static double IncomePerSecondMax
	{
		get { return SaveSystem.get_double(s_save_key_income_per_second_max, 0.0); }
		set
		{
			if (value <= IncomePerSecondMax)
			{
				return;
			}

			SaveSystem.set_double(s_save_key_income_per_second_max, value);
			s_is_dirty = true;
		}
	}
	/// <summary>
	/// Per-lineage key; enroll stores the income captured at the start of the prestige that
	/// triggered enrollment.
	/// </summary>
	public static double IncomePerSecondStart
	{
		get { return SaveSystem.get_double(s_save_key_income_per_second_start, 0.0); }
		set { SaveSystem.set_double(s_save_key_income_per_second_start, value); }
	}
	public static int PreviousFriendIndex
	{
		get { return SaveSystem.get_int(SAVE_KEY_FRIEND_INDEX_PREVIOUS, DEFAULT_FRIEND_INDEX); }
		private set { SaveSystem.set_int(SAVE_KEY_FRIEND_INDEX_PREVIOUS, value); }
	}
	/// <summary>
	/// Defaults to TopHundred, the band a newly enrolled player starts in.
	/// </summary>
	public static Percentile PreviousPercentile
	{
		get { return SaveSystem.get_enum(TournamentManager.SAVE_KEY_PERCENTILE_PREVIOUS, Percentile.TopHundred); }
		private set { SaveSystem.set_enum(TournamentManager.SAVE_KEY_PERCENTILE_PREVIOUS, value); }
	}
	/// <summary>
	/// Seconds until the next boundary of the effective state: Preview counts to active, Active to
	/// scoring, Scoring to concluding, Concluding to end. For example, Active with scoring 90
	/// minutes away gives 5400. An Invalid effective state gives a fixed seven days, 604800
	/// seconds.
	/// </summary>
	public static double SecondsRemaining
	{
		get
		{
			// Client and server disagree, so no date can be trusted; the fixed value also signals
			// IsWaitingForServer.
			if (s_feature_state != s_feature_state_server)
			{
				return TournamentManager.OUT_OF_SYNC_SECONDS;
			}

			var end_date = s_date_preview;

			switch(FeatureState)
			{
				case FeatureState.Preview:
					end_date = s_date_active;
					break;
				case FeatureState.Active:
					end_date = s_date_scoring;
					break;
				case FeatureState.Scoring:
					end_date = s_date_concluding;
					break;
				case FeatureState.Concluding:
					end_date = s_date_end;
					break;
				case FeatureState.Invalid:
					return new TimeSpan(days:7, hours:0, minutes:0, seconds:0).TotalSeconds;
			}

			// Main.Date is the game clock used everywhere here; a future boundary means the
			// schedule is healthy, so the back-off multiplier is reset.
			if(end_date > Main.Date)
			{
				TournamentManager.s_out_of_sync_multiplier = 1.0;
				return (end_date - Main.Date).TotalSeconds;
			}

			// The boundary has already passed without a new state reply, so a delayed re-request
			// is scheduled and the fixed countdown is returned.
			process_out_of_sync();
			return TournamentManager.OUT_OF_SYNC_SECONDS;
		}
	}
	public static string TournamentID
	{
		get { return SaveSystem.get_string(SAVE_KEY_TOURNAMENT_ID, string.Empty); }
		private set { SaveSystem.set_string(SAVE_KEY_TOURNAMENT_ID, value); }
	}
	public static string TournamentPending
	{
		get { return SaveSystem.get_string(SAVE_KEY_TOURNAMENT_PENDING, string.Empty); }
		private set { SaveSystem.set_string(SAVE_KEY_TOURNAMENT_PENDING, value); }
	}

	/// <summary>
	/// Per-lineage tier. The setter refuses values lower than the stored one in enum order, so
	/// setting Gold and then Silver leaves Gold; it defaults to Bronze.
	/// </summary>
	static TierType CurrentTierType
	{
		get { return SaveSystem.get_enum(s_save_key_current_tier_type, TierType.Bronze); }
		set
		{
			var current_value = TournamentManager.CurrentTierType;
			if (value < current_value)
			{
				return;
			}

			SaveSystem.set_enum(s_save_key_current_tier_type, value);
		}
	}
	/// <summary>
	/// Not guarded like the tier; assign_league applies its own promotion-only rule before writing.
	/// </summary>
	static SubTier CurrentSubTier
	{
		get { return SaveSystem.get_enum(s_save_key_current_sub_tier, SubTier.One); }
		set { SaveSystem.set_enum(s_save_key_current_sub_tier, value); }
	}
	/// <summary>
	/// Active date of the last tournament for which clear_data ran; setup_coroutine compares it
	/// with the new active date to spot a new tournament.
	/// </summary>
	static DateTime DateCached
	{
		get { return SaveSystem.get_date(s_save_key_date_cached, GameHelperTycoon.DEFAULT_DATE); }
		set { SaveSystem.set_date(s_save_key_date_cached, value); }
	}
	/// <summary>
	/// Built as "TournamentManager::" plus the active date in the current culture's short date
	/// format. It is cleared whenever the state is Invalid or the date unknown; a valid state keeps
	/// the first key it built until the state passes through Invalid.
	/// </summary>
	static string SaveKey
	{
		get
		{
			if (FeatureState == FeatureState.Invalid || s_date_active == GameHelperTycoon.DEFAULT_DATE)
			{
				s_save_key = string.Empty;
			}
			else if (string.IsNullOrEmpty(s_save_key))
			{
				s_save_key = string.Format("{0}{1}", "TournamentManager::", s_date_active.ToShortDateString());
			}

			return s_save_key;
		}
	}
	# endregion

	# region Code
	/// <summary>
	/// Unhooks listeners and stops coroutines before resetting anything, so no earlier callback
	/// runs against half-cleared state. clear_dates reparses the allowed days, and blacklisted or
	/// locked players return with no listeners, no coroutines and an Invalid state.
	/// </summary>
	public static void setup()
	{
		TournamentManager.remove_listeners();
		TournamentManager.stop_all_coroutines();
		TournamentManager.check_asset_bundle();
		TournamentManager.clear_dates();

		TournamentManager.s_out_of_sync_multiplier = 1.0;
		TournamentManager.s_feature_state = FeatureState.Invalid;
		TournamentManager.ActiveLineage = LineageType.Invalid;

		if(TournamentManager.IsBlacklisted == true)
		{
			return;
		}

		if(TournamentManager.IsUnlocked == false)
		{
			return;
		}
		
		// The rest of the start-up (dates, lineage, definition, listeners) happens asynchronously
		// in setup_coroutine.
		TournamentManager.start_coroutine(TournamentManager.setup_coroutine(), ref TournamentManager.s_coroutine_setup);
		
		if(ABVariables.DEBUG_TOURNAMENT_LOGGING.Value == true)
		{
			TournamentManager.start_coroutine(TournamentManager.debug_log_coroutine());
		}
	} 
	
	/// <summary>
	/// Snapshots the current friend index and percentile so that later reads can be compared
	/// against them.
	/// </summary>
	public static void cache_previous_values()
	{
		TournamentManager.PreviousFriendIndex = TournamentManager.CurrentFriendIndex;
		TournamentManager.PreviousPercentile = TournamentManager.CurrentPercentile;
	}

	/// <summary>
	/// percent is the player's rank as a fraction of the field; each threshold is inclusive. For
	/// example, 0.02 gives TopTwo, 0.07 gives TopTen, 0.95 gives TopHundred, and zero or negative
	/// values give TopOne.
	/// </summary>
	public static Percentile calculate_percentile(float percent)
	{
		if (percent <= 0.01f)
		{
			return Percentile.TopOne;
		}

		if (percent <= 0.02f)
		{
			return Percentile.TopTwo;
		}

		if (percent <= 0.03f)
		{
			return Percentile.TopThree;
		}

		if (percent <= 0.1f)
		{
			return Percentile.TopTen;
		}

		if (percent <= 0.25f)
		{
			return Percentile.TopTwentyFive;
		}

		if (percent <= 0.5f)
		{
			return Percentile.TopFifty;
		}

		if (percent <= 0.8f)
		{
			return Percentile.TopEighty;
		}

		if (percent <= 0.9f)
		{
			return Percentile.TopNinety;
		}

		return Percentile.TopHundred;
	}

	/// <summary>
	/// Refreshes the cached flag that FeatureState and IsWaitingForAssetBundle read, rather than
	/// querying the disk on every property read.
	/// </summary>
	public static void check_asset_bundle()
	{
		TournamentManager.IsAssetBundleOnDisk = AssetBundleManager.is_available_on_disk(AssetBundleType.Tournaments);
	}
	
	/// <summary>
	/// Returns false when nothing is claimable. The flag is set only after reward.claim, and from
	/// then on get_unclaimed_reward returns null until clear_data resets it.
	/// </summary>
	public static bool claim_reward()
	{
		var reward = TournamentManager.get_unclaimed_reward();
		if(reward == null)
		{
			return false;
		}
		
		reward.claim();
		TournamentManager.IsRewardClaimed = true;

		return true;
	}
	
	/// <summary>
	/// Returns the first lineage in EnumList order that is_lineage_available accepts, or Invalid;
	/// with the current switch that is always Earth.
	/// </summary>
	public static LineageType find_available_lineage()
	{
		for(int i=0; i<EnumList.LINEAGE_TYPE.Length; ++i)
		{
			var lineage_type = EnumList.LINEAGE_TYPE[i];
			if(TournamentManager.is_lineage_available(lineage_type) == false)
			{
				continue;
			}

			return lineage_type;
		}

		return LineageType.Invalid;
	}
	
	/// <summary>
	/// Reads the saved tier and sub tier of any lineage without touching ActiveLineage or its
	/// cached keys; missing saves default to Bronze and One.
	/// </summary>
	public static TournamentLeauge get_current_league(LineageType lineage_type)
	{
		if(lineage_type == LineageType.Invalid)
		{
			return null;
		}
			
		var tournament_definition = TournamentManager.Data.m_tournament_definitions.Find(x => x.LineageType == lineage_type);
		if(tournament_definition == null)
		{
			return null;
		}
			
		var lineage_str = EnumCache.LINEAGE_TYPE[lineage_type];
			
		var save_key_sub_tier = string.Format(TournamentManager.SAVE_KEY_SUB_TIER, lineage_str);
		var save_key_tier_type = string.Format(TournamentManager.SAVE_KEY_TIER_TYPE, lineage_str);
			
		var tier_type = SaveSystem.get_enum(save_key_tier_type, TierType.Bronze);
		var sub_tier = SaveSystem.get_enum(save_key_sub_tier, SubTier.One);
			
		return tournament_definition.get_league(tier_type, sub_tier);
	}
	
	/// <summary>
	/// Builds the per-lineage key on the fly, so it works for lineages other than the active one.
	/// </summary>
	public static DateTime get_date_cached(LineageType lineage_type)
	{
		if(lineage_type == LineageType.Invalid)
		{
			return GameHelperTycoon.DEFAULT_DATE;
		}
		
		var lineage_string = EnumCache.LINEAGE_TYPE[lineage_type];
		var save_key = string.Format(TournamentManager.SAVE_KEY_DATE_CACHED, lineage_string);
		
		return SaveSystem.get_date(save_key, GameHelperTycoon.DEFAULT_DATE);
	}
	
	public static double get_income_per_second_max(LineageType lineage_type)
	{
		if(lineage_type == LineageType.Invalid)
		{
			return 0.0;
		}
		
		var lineage_string = EnumCache.LINEAGE_TYPE[lineage_type];		
		var save_key = string.Format(TournamentManager.SAVE_KEY_INCOME_MAX, lineage_string);
		
		return SaveSystem.get_double(save_key, 0.0);
	}

	/// <summary>
	/// Case-insensitive Enum.Parse; any exception, such as an unknown name, maps to Invalid. As
	/// Enum.Parse does, a numeric string parses to that number's enum value.
	/// </summary>
	public static Percentile get_percentile(string percentile_string)
	{
		if(string.IsNullOrEmpty(percentile_string))
		{
			return Percentile.Invalid;
		}

		try
		{
			return (Percentile)Enum.Parse(typeof(Percentile), percentile_string, true);
		}
		catch(Exception)
		{}

		return Percentile.Invalid;
	}
	
	/// <summary>
	/// Moves one band towards the top; TopOne has nothing above it and returns Invalid, as does
	/// Invalid itself.
	/// </summary>
	public static Percentile get_percentile_above(Percentile percentile)
	{
		switch (percentile)
		{
			case Percentile.TopHundred:
				return Percentile.TopNinety;

			case Percentile.TopNinety:
				return Percentile.TopEighty;

			case Percentile.TopEighty:
				return Percentile.TopFifty;

			case Percentile.TopFifty:
				return Percentile.TopTwentyFive;

			case Percentile.TopTwentyFive:
				return Percentile.TopTen;

			case Percentile.TopTen:
				return Percentile.TopThree;

			case Percentile.TopThree:
				return Percentile.TopTwo;

			case Percentile.TopTwo:
				return Percentile.TopOne;
		}

		return Percentile.Invalid;
	}

	/// <summary>
	/// Moves one band towards the bottom; TopHundred and Invalid return Invalid.
	/// </summary>
	public static Percentile get_percentile_below(Percentile percentile)
	{
		switch (percentile)
		{
			case Percentile.TopNinety:
				return Percentile.TopHundred;	

			case Percentile.TopEighty:
				return Percentile.TopNinety;

			case Percentile.TopFifty:
				return Percentile.TopEighty;

			case Percentile.TopTwentyFive:
				return Percentile.TopFifty;

			case Percentile.TopTen:
				return Percentile.TopTwentyFive;

			case Percentile.TopThree:
				return Percentile.TopTen;

			case Percentile.TopTwo:
				return Percentile.TopThree;

			case Percentile.TopOne:
				return Percentile.TopTwo;
		}

		return Percentile.Invalid;
	}

	/// <summary>
	/// These lookups return null until assign_definition has set s_definition.
	/// </summary>
	public static AdvisorBase get_random_advisor(Percentile percentile)
	{
		if(s_definition == null)
		{
			return null;
		}
		
		return s_definition.get_random_advisor(percentile);
	}
	
	public static TournamentReward get_reward(Percentile percentile)
	{
		if(s_definition == null)
		{
			return null;
		}
		
		return s_definition.get_reward(TournamentManager.CurrentLeague, percentile);
	}
	
	public static TournamentReward get_reward(TournamentLeauge league, Percentile percentile)
	{
		if(s_definition == null)
		{
			return null;
		}
		
		return s_definition.get_reward(league, percentile);
	}

	/// <summary>
	/// Looks up the definition of any lineage in the serialized list, independent of s_definition.
	/// </summary>
	public static TournamentReward get_reward(LineageType lineage_type, TournamentLeauge league, Percentile percentile)
	{
		var definition = TournamentManager.Data.m_tournament_definitions.Find(x => x.LineageType == lineage_type);
		if(definition == null)
		{
			return null;
		}

		return definition.get_reward(league, percentile); 
	}
	
	public static List<TournamentReward> get_rewards(TournamentLeauge league)
	{
		if(s_definition == null)
		{
			return null;
		}

		return s_definition.get_rewards(league);
	}

	/// <summary>
	/// Absolute distance in seconds to the start of the given state, with Invalid mapped to the end
	/// date. A boundary 2 hours in the past and one 2 hours ahead both give 7200, so the result
	/// never tells past from future.
	/// </summary>
	public static double get_seconds_until_state(FeatureState feature_state)
	{
		var end_date = GameHelperTycoon.DEFAULT_DATE;
		switch (feature_state)
		{
			case FeatureState.Preview:
				end_date = s_date_preview;
				break;

			case FeatureState.Active:
				end_date = s_date_active;
				break;

			case FeatureState.Scoring:
				end_date = s_date_scoring;
				break;

			case FeatureState.Concluding:
				end_date = s_date_concluding;
				break;

			case FeatureState.Invalid:
				end_date = s_date_end;
				break;
		}

		if (end_date < Main.Date)
		{
			return (Main.Date - end_date).TotalSeconds;
		}

		return (end_date - Main.Date).TotalSeconds;
	}

	/// <summary>
	/// Last four characters of the id, or the whole id if it is shorter; for "123456789" this gives
	/// "6789". find_friend matches the server's user_sub_id against ids by this suffix.
	/// </summary>
	public static string get_sub_id(GCFacebookFriend user)
	{
		if (user == null)
		{
			return string.Empty;
		}

		return user.Id.Substring(Math.Max(0, user.Id.Length - 4));
	}

	/// <summary>
	/// Requires a definition, enrollment, an effective Concluding state and an unclaimed reward;
	/// even then the lookup by league and percentile can return null.
	/// </summary>
	public static TournamentReward get_unclaimed_reward()
	{
		if (s_definition == null
		    || IsEnrolled == false
		    || FeatureState != FeatureState.Concluding
		    || IsRewardClaimed == true)
		{
			return null;
		}

		var reward = s_definition.get_reward(CurrentLeague, CurrentPercentile);
		return reward;
	}
	
	/// <summary>
	/// Emulation always allows enrollment. With no server id yet it starts the out-of-sync back-off
	/// and refuses. An Invalid lineage argument accepts any lineage; a named lineage must match
	/// ActiveLineage, and a user id is required.
	/// </summary>
	public static bool is_enroll_available(LineageType lineage_type = LineageType.Invalid)
	{
		if(IsEmulating)
		{
			return true;
		}
		
		if (string.IsNullOrEmpty(s_active_tournament_id))
		{
			process_out_of_sync();
			return false;
		}
		
		if (TournamentManager.IsEnrolled == true)
		{
			return false;
		}

		if (lineage_type != LineageType.Invalid && lineage_type != TournamentManager.ActiveLineage) 
		{
			return false;
		}
		
		if (string.IsNullOrEmpty(PlayerManager.UserID))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Only Earth is accepted; every other lineage, including Invalid, is refused.
	/// </summary>
	public static bool is_lineage_available(LineageType lineage_type)
	{
		switch(lineage_type)
		{
			case LineageType.Earth:
				return true;

			case LineageType.Space:
				return false;

			case LineageType.Jungle:
				return false;
		}

		return false;
	}

	/// <summary>
	/// Emulation sets the dates locally and evaluates the state at once. The server path stamps the
	/// request time that process_out_of_sync measures from, then sends an empty payload that
	/// send_server_call fills with the tournament id and user id.
	/// </summary>
	public static void request_dates()
	{
		if(IsEmulating)
		{
			set_emulator_dates();
			update_state();
			return;
		}

		s_time_of_request_dates = Main.CurrentTime;

		var data = new Dictionary<string, object>();
		send_server_call(RESTfulActionType.TournamentGetState, data, on_get_tournament_state_result);
	}

	/// <summary>
	/// The time is stamped before either branch, so the heartbeat's 600 second delay counts from
	/// the request, not the reply.
	/// </summary>
	public static void request_leaderboard(System.Action<TournamentLeaderboard> callback)
	{
		s_time_of_request_leaderboard = Main.CurrentTime;

		if (IsEmulating)
		{
			var leaderboard = TournamentEmulator.get_leaderboard();

			parse_leaderboard(leaderboard);

			if (callback != null)
			{
				callback(leaderboard);
			}
		}
		else
		{
			// Friend ids are built lazily once; later changes come through
			// on_friends_loaded_listener.
			if(s_friend_ids == null)
			{
				build_friend_ids();
			}

			on_request_leaderboard_callback = callback;

			var data = new Dictionary<string, object>()
			{
				{ KEY_FRIENDS,	    s_friend_ids	 },
			};

			send_server_call(RESTfulActionType.TournamentGetLeaderboard, data, on_request_leaderboard_result);	
		}
	}

	/// <summary>
	/// When the player is not enrolled, the callback runs at once and no call is sent. Emulation
	/// computes the percentile locally from the best income.
	/// </summary>
	public static void request_current_percentile(System.Action callback = null)
	{
		if (TournamentManager.IsEnrolled == false)
		{
			if (callback != null)
			{
				callback();
			}

			return;
		}

		if (IsEmulating)
		{
			TournamentManager.CurrentPercentile = TournamentEmulator.get_percentile(IncomePerSecondMax);

			if (callback != null)
			{
				callback();
			}

			return;
		}

		if (callback != null)
		{
			on_request_current_percentile_callback = callback;
		}

		var data = new Dictionary<string, object>()
		{	
			{KEY_INCOME_PER_SECOND,	TournamentManager.IncomePerSecondMax.ToString(CultureInfo.InvariantCulture)},
		};
			
		send_server_call(RESTfulActionType.TournamentGetPercentile, data, on_request_current_percentile_result);	
	}

	/// <summary>
	/// Uses the emulator type name as the server id so that it matches the id enroll saves during
	/// emulation. For an active time T, preview is T minus 1 day, scoring T plus 1 day, concluding
	/// 1 minute after scoring, and end 3 days after concluding.
	/// </summary>
	private static void set_emulator_dates()
	{
		s_active_tournament_id = typeof(TournamentEmulator).ToString();

		s_date_active = TournamentEmulator.DateActive;
		s_date_preview = s_date_active.Subtract(new TimeSpan(1, 0, 0, 0));
		s_date_scoring = s_date_active.AddDays(1);
		s_date_concluding = s_date_scoring.AddMinutes(1);
		s_date_end = s_date_concluding.AddDays(3);
	}

	#region DEBUG FUNCTION
	/// <summary>
	/// These Conditional attributes remove calls to the method unless UNITY_EDITOR or DEBUG is
	/// defined where it is called. It forces the debug tier and sub tier, but the tier setter still
	/// keeps a higher saved tier.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_assign_league()
	{
		if(s_definition == null)
		{
			TournamentManager.assign_definition();
		}

		TournamentManager.CurrentTierType = TournamentManager.DebugTierType;
		TournamentManager.CurrentSubTier = TournamentManager.DebugSubTier;
		TournamentManager.CurrentLeague = TournamentManager.s_definition.get_league(TournamentManager.CurrentTierType, TournamentManager.CurrentSubTier);
	}

	/// <summary>
	/// Cycles through 300, 900, 1800, 3600 and 86400 seconds and back to 300; any other value
	/// restarts at 300.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_cycle_duration_active()
	{
		switch (TournamentManager.DebugDurationActive)
		{
			case 300:
				TournamentManager.DebugDurationActive = 900;
				break;

			case 900:
				TournamentManager.DebugDurationActive = 1800;
				break;

			case 1800:
				TournamentManager.DebugDurationActive = 3600;
				break;

			case 3600:
				TournamentManager.DebugDurationActive = 86400;
				break;

			case 86400:
				TournamentManager.DebugDurationActive = 300;
				break;

			default:
				TournamentManager.DebugDurationActive = 300;
				break;
		}
	}

	/// <summary>
	/// Cycles through 0, 120, 300, 900 and 86400 seconds and back to 0; any other value restarts at
	/// 0.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_cycle_duration_preview()
	{
		switch (TournamentManager.DebugDurationPreview)
		{
			case 0:
				TournamentManager.DebugDurationPreview = 120;
				break;

			case 120:
				TournamentManager.DebugDurationPreview = 300;
				break;

			case 300:
				TournamentManager.DebugDurationPreview = 900;
				break;

			case 900:
				TournamentManager.DebugDurationPreview = 86400;
				break;

			case 86400:
				TournamentManager.DebugDurationPreview = 0;
				break;

			default:
				TournamentManager.DebugDurationPreview = 0;
				break;
		}
	}

	/// <summary>
	/// Steps the sub tier up while its underlying value is below 10, then wraps to Invalid, which
	/// makes assign_league ignore the debug override.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_cycle_sub_tier()
	{
		if ((int)TournamentManager.DebugSubTier < 10)
		{
			TournamentManager.DebugSubTier = TournamentManager.DebugSubTier + 1;
		}
		else
		{
			TournamentManager.DebugSubTier = SubTier.Invalid;
		}
	}

	/// <summary>
	/// Same wrap-around for the tier, with the limit at underlying value 3.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_cycle_tier_type()
	{
		if((int)TournamentManager.DebugTierType < 3)
		{
			TournamentManager.DebugTierType = TournamentManager.DebugTierType + 1;
		}
		else
		{
			TournamentManager.DebugTierType = TierType.Invalid;
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_delete_asset_bundle()
	{
		TournamentManager.IsAssetBundleOnDisk = false;
		AssetBundleManager.delete_asset_bundle(AssetBundleType.Tournaments);
	}

	/// <summary>
	/// Read-only accessors for debug displays; they expose the raw client and server values rather
	/// than the effective ones.
	/// </summary>
	public static void debug_get_dates(out DateTime date_preview, out DateTime date_active, out DateTime date_scoring, out DateTime date_concluding, out DateTime date_end)
	{
		date_preview = s_date_preview;
		date_active = s_date_active;
		date_scoring = s_date_scoring;
		date_concluding = s_date_concluding;
		date_end = s_date_end;
	}

	public static void debug_get_feature_state(out FeatureState feature_state_client, out FeatureState feature_state_server)
	{
		feature_state_client = s_feature_state;
		feature_state_server = s_feature_state_server;
	}

	public static string debug_get_server_id()
	{
		return s_active_tournament_id;
	}
	
	/// <summary>
	/// Emulation only. It rebuilds the whole schedule so that the current state's next boundary
	/// falls the given number of seconds from now, with one-hour gaps before it. For example,
	/// Active with 30 seconds puts scoring at now plus 30 s, active 1 hour earlier, preview 2 hours
	/// earlier, concluding 1 minute after scoring and end 3 days after that.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_set_seconds_remaining(double seconds)
	{
		if(TournamentManager.IsEmulating == false)
		{
			return;
		}

		var buffer = new TimeSpan(1, 0, 0);
		var state = TournamentManager.FeatureState;
		switch(state)
		{
			case FeatureState.Preview:
				s_date_active = Main.Date.AddSeconds(seconds);
				s_date_preview = s_date_active.Subtract(buffer);
				s_date_scoring = s_date_active.AddDays(1);
				s_date_concluding = s_date_scoring.AddMinutes(1);
				s_date_end = s_date_concluding.AddDays(3);
				break;
				
			case FeatureState.Active:
				s_date_scoring = Main.Date.AddSeconds(seconds);
				s_date_active = s_date_scoring.Subtract(buffer);
				s_date_preview = s_date_active.Subtract(buffer);
				s_date_concluding = s_date_scoring.AddMinutes(1);
				s_date_end = s_date_concluding.AddDays(3);
				break;

			case FeatureState.Scoring:
				s_date_concluding = Main.Date.AddSeconds(seconds);
				s_date_scoring = s_date_concluding.Subtract(new TimeSpan(0, 1, 0));
				s_date_active = s_date_scoring.Subtract(buffer);
				s_date_preview = s_date_active.Subtract(buffer);
				s_date_end = s_date_concluding.AddDays(3);
				break;

			case FeatureState.Concluding:
				s_date_end = Main.Date.AddSeconds(seconds);
				// In Concluding, the concluding date is placed three one-hour buffers before end,
				// not three days as elsewhere.
				s_date_concluding = s_date_end.Subtract(buffer).Subtract(buffer).Subtract(buffer);
				s_date_scoring = s_date_concluding.Subtract(new TimeSpan(0, 1, 0));
				s_date_active = s_date_scoring.Subtract(buffer);
				s_date_preview = s_date_active.Subtract(buffer);
				break;
		}

		if (TournamentManager.IsEmulating)
		{
			// Saving the shifted active date in the emulator keeps the new schedule if
			// set_emulator_dates runs again later.
			TournamentEmulator.DateActive = s_date_active;
		}

		// Re-evaluates the state once the chosen number of seconds has passed.
		TournamentManager.wait_to_call(update_state, (float)seconds);
	}

	/// <summary>
	/// Debug-server calls only; send_server_call sends the id "debug" in place of a real tournament
	/// id.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_server_calculate()
	{
		if (IsDebugServer == false)
		{
			return;
		}

		var data = new Dictionary<string, object>();
		TournamentManager.send_server_call(RESTfulActionType.TournamentDebugCalculate, data, on_debug_server_calculate_result);
	}

	/// <summary>
	/// Clears local tournament data first, then asks the debug server for a tournament that becomes
	/// active after DebugDurationPreview seconds and concludes DebugDurationActive seconds later.
	/// With the Awake defaults of 120 and 1800, it is active in 2 minutes and concludes 32 minutes
	/// from now.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_server_create(bool add_fake_users)
	{
		if(IsDebugServer == false)
		{
			return;
		}

		TournamentManager.clear_data();

		// Read and cleared by on_debug_server_create_result, which then seeds fake contestants.
		s_debug_enroll_contestants = add_fake_users;

		var format = "yyyy-MM-dd HH':'mm':'ss";
		var date_active = Main.Date.AddSeconds(DebugDurationPreview);
		var date_concluding = date_active.AddSeconds(DebugDurationActive);

		var data = new Dictionary<string, object>()
		{
			{ KEY_DATE_ACTIVE, 		date_active.ToString(format)		},
			{ KEY_DATE_CONCLUDING,	date_concluding.ToString(format)	},
			{ KEY_IS_DEBUG,         KEY_BOOL_TRUE						},
		};

		TournamentManager.send_server_call(RESTfulActionType.TournamentDebugCreate, data, on_debug_server_create_result);
	}
	
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_server_end()
	{
		if(IsDebugServer == false)
		{
			return;
		}

		var data = new Dictionary<string, object>();
		TournamentManager.send_server_call(RESTfulActionType.TournamentDebugEnd, data, on_debug_server_end_result);
	}

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void debug_server_reset()
	{
		if (IsDebugServer == false)
		{
			return;
		}
		
		var data = new Dictionary<string, object>();
		TournamentManager.send_server_call(RESTfulActionType.TournamentDebugReset, data, on_debug_server_reset_result);
		
	}

	/// <summary>
	/// Switching servers turns emulation off and restarts from cleared data, because ids and dates
	/// from the other source no longer apply.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_toggle_debug_server(bool value)
	{
		TournamentManager.IsDebugServer = value;
		TournamentManager.IsEmulating = false;
		
		TournamentManager.clear_data();
		TournamentManager.setup();
	}
	
	/// <summary>
	/// Also resets the emulator's active date and percentile override, then restarts. When
	/// emulation is on, it picks the definition for the kingdom's lineage, falling back to the
	/// first one, and sets the lineage, league and dates directly.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void debug_toggle_emulation(bool value)
	{		
		IsDebugServer = false;
		IsEmulating = value;
		TournamentEmulator.DateActive = Main.Date.AddHours(1);
		TournamentEmulator.PercentileOverride = Percentile.Invalid;

		TournamentManager.clear_data();
		TournamentManager.setup();
		
		if (IsEmulating == false)
		{
			return;
		}
		
		s_definition = TournamentManager.Data.m_tournament_definitions.Find(x => x.LineageType == KingdomManager.ActiveLineage);
		if (s_definition == null)
		{
			s_definition = TournamentManager.Data.m_tournament_definitions[0];
		}
		
		ActiveLineage = s_definition.LineageType;
		CurrentLeague = s_definition.get_league(CurrentTierType, CurrentSubTier);
		set_emulator_dates();

		update_state();
	}
	#endregion
	#endregion

	# region Monobehaviour
	/// <summary>
	/// One definition per lineage, looked up by LineageType; List.Find returns the first match if
	/// two share a lineage.
	/// </summary>
	[SerializeField] List<TournamentDefinition> m_tournament_definitions;

	/// <summary>
	/// Debug defaults. Invalid tier and sub tier mean assign_league uses income instead of a forced
	/// league.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		TournamentManager.DebugDurationPreview = 120;
		TournamentManager.DebugDurationActive = 1800;
		TournamentManager.DebugTierType = TierType.Invalid;
		TournamentManager.DebugSubTier = SubTier.Invalid;
		TournamentEmulator.PercentileOverride = Percentile.Invalid;
	}

	/// <summary>
	/// Clears the handles so they no longer point at stopped coroutines; the debug-seeding handle
	/// is left as is.
	/// </summary>
	protected override void on_stop_all_coroutines()
	{
		s_coroutine_enrollment = null;
		s_coroutine_heartbeat = null;
		s_coroutine_setup = null;
		s_coroutine_update_state = null;
	}

	public override void editor_validate()
	{
		m_tournament_definitions.ForEach(x => x.editor_validate());
	}
	# endregion

	# region Static
	/// <summary>
	/// Unsubscribes first so that repeated calls never attach a handler twice; removing a handler
	/// that is not attached leaves a C# event unchanged.
	/// </summary>
	private static void add_listeners()
	{
		TournamentManager.remove_listeners();

		AdvisorManager.on_advisor_activated_event += TournamentManager.on_advisor_activated_listener;
		AdvisorManager.on_advisor_preset_activated_event += TournamentManager.on_advisor_preset_activated_listener;
		BuildingFranchise.on_franchise_income_changed_event += TournamentManager.on_franchise_income_changed_listener;
		DownloadManager.on_bundle_load_succeeded_event += TournamentManager.on_bundle_load_succeeded_listener;
		GCFacebookManager.on_friends_loaded_event += TournamentManager.on_friends_loaded_listener;
		Main.on_game_unpause_event += TournamentManager.on_game_unpause_listener;
		PlayerManager.on_player_prestige_start_event += TournamentManager.on_player_prestige_start_listener;
		PlayerManager.on_player_prestige_complete_event += TournamentManager.on_player_prestige_complete_listener;
		TapManager.on_tap_streak_complete_event += TournamentManager.on_tap_streak_complete_listener;
	}

	private static void remove_listeners()
	{
		AdvisorManager.on_advisor_activated_event -= TournamentManager.on_advisor_activated_listener;
		AdvisorManager.on_advisor_preset_activated_event -= TournamentManager.on_advisor_preset_activated_listener;
		BuildingFranchise.on_franchise_income_changed_event -= TournamentManager.on_franchise_income_changed_listener;
		DownloadManager.on_bundle_load_succeeded_event -= TournamentManager.on_bundle_load_succeeded_listener;
		GCFacebookManager.on_friends_loaded_event -= TournamentManager.on_friends_loaded_listener;
		Main.on_game_unpause_event -= TournamentManager.on_game_unpause_listener;
		PlayerManager.on_player_prestige_start_event -= TournamentManager.on_player_prestige_start_listener;
		PlayerManager.on_player_prestige_complete_event -= TournamentManager.on_player_prestige_complete_listener;
		TapManager.on_tap_streak_complete_event -= TournamentManager.on_tap_streak_complete_listener;
	}

	/// <summary>
	/// A definition for another lineage is dropped and looked up again. An Invalid lineage is
	/// resolved first with find_available_lineage. A matching definition must exist, because
	/// s_definition is used without a null check; rewards are rebuilt and the league is read from
	/// the saved tier.
	/// </summary>
	private static void assign_definition(TournamentDefinition definition = null)
	{
		if(definition != null && definition.LineageType != TournamentManager.ActiveLineage)
		{
			definition = null;
		}

		if (TournamentManager.ActiveLineage == LineageType.Invalid)
		{
			TournamentManager.ActiveLineage = TournamentManager.find_available_lineage();
		}

		var temp_definition = definition;
		if(definition == null)
		{
			temp_definition = TournamentManager.Data.m_tournament_definitions.Find(x => x.LineageType == TournamentManager.ActiveLineage);	
		}
		
		s_definition = temp_definition;
		s_definition.build_rewards();
		
		TournamentManager.CurrentLeague = s_definition.get_league(TournamentManager.CurrentTierType, TournamentManager.CurrentSubTier);
	}

	/// <summary>
	/// The league comes from the debug override in debug builds when both debug values are set.
	/// Otherwise it comes from income: this tournament's best if positive, else the buildings'
	/// current maximum.
	/// </summary>
	private static void assign_league()
	{
		if(s_definition == null)
		{
			assign_definition();
		}
			
		TournamentLeauge league = null;
		if (DebugManager.IsDebugBuild == true
		    && TournamentManager.DebugTierType != TierType.Invalid
		    && TournamentManager.DebugSubTier != SubTier.Invalid)
		{
			league = s_definition.get_league(TournamentManager.DebugTierType, TournamentManager.DebugSubTier);
		}
		else
		{
			var income_per_second = TournamentManager.IncomePerSecondMax > 0 ? TournamentManager.IncomePerSecondMax : BuildingManager.MaxIncomePerSecond;
			league = s_definition.get_league(income_per_second);
		}

		// Promotion only. A higher tier takes both tier and sub tier; the same tier takes a higher
		// sub tier; anything lower is ignored. For example, with Silver/Three saved, Silver/Two
		// leaves it and Gold/One replaces it.
		if (league != null)
		{
			if (league.TierType > TournamentManager.CurrentTierType)
			{
				TournamentManager.CurrentTierType = league.TierType;
				TournamentManager.CurrentSubTier = league.SubTier;
			}
			else if (league.TierType == TournamentManager.CurrentTierType && league.SubTier > TournamentManager.CurrentSubTier)
			{
				TournamentManager.CurrentSubTier = league.SubTier;
			}
		}			
		
		// Re-read from the saved values, so the result reflects the promotion rule even when no
		// league was found.
		TournamentManager.CurrentLeague = s_definition.get_league(TournamentManager.CurrentTierType, TournamentManager.CurrentSubTier);
		if(IsEmulating)
		{
			TournamentEmulator.build_contestants(TournamentManager.CurrentLeague);
		}
		
		if(TournamentManager.on_tournament_assign_league_event != null)
		{
			TournamentManager.on_tournament_assign_league_event();
		}
	}

	/// <summary>
	/// Turns one server leaderboard entry into a contestant. An entry without a name, with zero
	/// income or with an unparsable percentile gives null, and callers skip it. A sub id matching
	/// the player or a friend yields a contestant built from that friend object.
	/// </summary>
	private static TournamentContestant build_contestant(Dictionary<string, object> data)
	{
		if(data == null)
		{
			return null;
		}

		var name = string.Empty;
		var id = string.Empty;
		var percentile_str = string.Empty;
		var income_per_second = 0.0;
		DictHelper.try_get_string(data, KEY_DISPLAY_NAME, out name, false);
		DictHelper.try_get_double(data, KEY_INCOME_PER_SECOND, out income_per_second, false);
		DictHelper.try_get_string(data, KEY_PERCENTILE, out percentile_str, false);
		DictHelper.try_get_string(data, KEY_USER_SUB_ID, out id, false);
		
		var percentile = TournamentManager.get_percentile(percentile_str);

		if (string.IsNullOrEmpty(name)
		    || income_per_second == 0.0
		    || percentile == Percentile.Invalid)
		{
			return null;
		}

		var fb_user = TournamentManager.find_friend(id);
		if (fb_user != null)
		{
			return new TournamentContestant(fb_user, income_per_second, percentile);
		}
		else
		{
			return new TournamentContestant(id, name, income_per_second, percentile);
		}
	}

	/// <summary>
	/// A null list gives an empty list; non-dictionary items and rejected entries are skipped, so
	/// the result can be shorter but keeps the server's order.
	/// </summary>
	private static List<TournamentContestant> build_contestants(List<object> list)
	{
		var contestants = new List<TournamentContestant>();

		if(list == null)
		{
			return contestants;
		}

		for(int i=0; i<list.Count; ++i)
		{
			var data = list[i] as Dictionary<string, object>;	
			var contestant = TournamentManager.build_contestant(data);
			if(contestant == null)
			{
				continue;
			}

			contestants.Add(contestant);
		}

		return contestants;
	}

	/// <summary>
	/// Friends "a" and "b" with current user "c" give "a,b,c"; the player's own id is included so
	/// the server can rank them among friends.
	/// </summary>
	private static void build_friend_ids()
	{
		var friend_ids = new List<string>(GCFacebookManager.Instance.FriendIds);
		if(GCFacebookManager.Instance.CurrentUser != null)
		{
			friend_ids.Add(GCFacebookManager.Instance.CurrentUser.Id);
		}

		s_friend_ids = string.Join(",", friend_ids.ToArray());
	}

	/// <summary>
	/// Resets per-tournament state in memory and in saves. Tier, sub tier, best income, current
	/// friend index and dates are untouched. is_silent skips the change event.
	/// </summary>
	private static void clear_data(bool is_silent = false)
	{
		s_definition = null;
		s_feature_state = FeatureState.Invalid;
		s_feature_state_previous = FeatureState.Invalid;
		s_feature_state_server = FeatureState.Invalid;
		s_out_of_sync_multiplier = 1.0;

		TournamentManager.ActiveLineage = LineageType.Invalid;
		// PreviousPercentile is set after this line on purpose, because this setter first shifts
		// the old value into it.
		TournamentManager.CurrentPercentile = Percentile.Invalid;
		TournamentManager.IsRewardClaimed = false;
		TournamentManager.PreviousFriendIndex = DEFAULT_FRIEND_INDEX;
		TournamentManager.PreviousPercentile = Percentile.TopHundred;
		TournamentManager.TournamentID = string.Empty;
		TournamentManager.TournamentPending = string.Empty;

		if(is_silent == true)
		{
			return;
		}

		if(TournamentManager.on_tournament_state_changed_event != null)
		{
			TournamentManager.on_tournament_state_changed_event();
		}
	}	

	/// <summary>
	/// Splits the AB value on '|' and keeps exact, case-sensitive English day names; anything else
	/// is ignored. For example, "Friday|Saturday" allows those two days. Zeroing the request time
	/// lets the next process_out_of_sync check pass its wait at once.
	/// </summary>
	private static void clear_dates()
	{
		s_days.Clear();

		var days = ABVariables.TOURNAMENTS_DAYS.Value.Split(new char[]{'|'});
		for (int i=0; i<days.Length; ++i)
		{
			switch (days[i])
			{
				case "Sunday":
					s_days.Add(DayOfWeek.Sunday);
					break;

				case "Monday":
					s_days.Add(DayOfWeek.Monday);
					break;

				case "Tuesday":
					s_days.Add(DayOfWeek.Tuesday);
					break;

				case "Wednesday":
					s_days.Add(DayOfWeek.Wednesday);
					break;

				case "Thursday":
					s_days.Add(DayOfWeek.Thursday);
					break;

				case "Friday":
					s_days.Add(DayOfWeek.Friday);
					break;

				case "Saturday":
					s_days.Add(DayOfWeek.Saturday);
					break;
			}
		}

		s_date_active = GameHelperTycoon.DEFAULT_DATE;
		s_date_preview = GameHelperTycoon.DEFAULT_DATE;
		s_date_concluding = GameHelperTycoon.DEFAULT_DATE;
		s_date_scoring = GameHelperTycoon.DEFAULT_DATE;
		s_date_end = GameHelperTycoon.DEFAULT_DATE;
		s_time_of_request_dates = 0;
	}

	/// <summary>
	/// Runs once per tournament and only in the effective Active state. It resets the percentile
	/// and friend baselines, stores the start income, saves the id and clears the pending id, which
	/// stops send_enrollment from retrying.
	/// </summary>
	private static void enroll(string tournament_id)
	{
		if(IsEnrolled == true)
		{
			return;
		}

		if(FeatureState != FeatureState.Active)
		{
			return;
		}

		// Set before PreviousPercentile so that the value shifted in by this setter is overwritten
		// with TopHundred.
		TournamentManager.CurrentPercentile = Percentile.TopHundred;
		TournamentManager.IncomePerSecondStart = s_income_before_prestige;
		TournamentManager.PreviousFriendIndex = DEFAULT_FRIEND_INDEX;
		TournamentManager.PreviousPercentile = Percentile.TopHundred;
		TournamentManager.TournamentID = tournament_id;
		TournamentManager.TournamentPending = string.Empty;
		// Written through SaveSystem because the IncomePerSecondMax setter refuses to lower the
		// value.
		SaveSystem.set_double(s_save_key_income_per_second_max, 0.0);

		if(TournamentManager.CurrentLeague == null)
		{
			assign_league();
		}

		if(IsEmulating)
		{
			TournamentEmulator.build_contestants(TournamentManager.CurrentLeague);
		}

		if(TournamentManager.on_tournament_enroll_event != null)
		{
			TournamentManager.on_tournament_enroll_event();
		}
	}

	/// <summary>
	/// Matches by suffix: the current user first, then friends in order, skipping null entries. The
	/// first match wins, so two ids sharing the same last four characters resolve to the earlier
	/// one. An empty sub_id matches the first candidate, since every string ends with the empty
	/// string.
	/// </summary>
	private static GCFacebookFriend find_friend(string sub_id)
	{
		var me = GCFacebookManager.Instance.CurrentUser;
		if(me != null && me.Id.EndsWith(sub_id) == true)
		{
			return me;
		}

		var friends = GCFacebookManager.Instance.Friends;
		for(int i=0; i<friends.Count; ++i)
		{
			var friend = friends[i];

			if(friend == null)
			{
				continue;
			}

			if (friend.Id.EndsWith(sub_id) == true)
			{
				return friend;
			}	
		}

		return null;			
	}
	
	/// <summary>
	/// Appends a block with the header, game date, UTC time and out-of-sync seconds, then the
	/// flattened request and response; debug_log_coroutine writes it to the file.
	/// </summary>
	private static void debug_log(RESTfulServerCall server_call, string header)
	{
		if(server_call == null || server_call.Data == null)
		{
			return;
		}

		if(s_sb == null)
		{
			s_sb = new StringBuilder();
			s_sb.Capacity = 4096;
		}
		
		s_sb.AppendLine(header);
		s_sb.AppendLine("Date: " + GameHelperTycoon.to_short_long_string(Main.Date));
		s_sb.AppendLine("UTC Now: " + GameHelperTycoon.to_short_long_string(System.DateTime.UtcNow));
		s_sb.AppendLine("Seconds OOS: " + Main.SecondsOutOfSync);
		s_sb.AppendLine(string.Empty);

		debug_log_dictionary(server_call.Data);
		debug_log_dictionary(server_call.ResponseData);

		s_sb.AppendLine("\n");
	}

	/// <summary>
	/// The friend index is the player's position in the Friends list. If the player is absent, the
	/// index is unchanged. The first index after a reset is copied into the previous index, so the
	/// first comparison shows no difference.
	/// </summary>
	private static void parse_leaderboard(TournamentLeaderboard leaderboard)
	{
		var me = GCFacebookManager.Instance.CurrentUser;
		if(leaderboard == null || leaderboard.Friends == null || me == null)
		{
			return;
		}

		for (int i=0; i<leaderboard.Friends.Count; ++i)
		{
			var contestant = leaderboard.Friends[i];
			if(contestant.Friend != null && contestant.Friend.Id == me.Id)
			{
				TournamentManager.CurrentFriendIndex = i;
				break;
			}
		}

		if(PreviousFriendIndex == DEFAULT_FRIEND_INDEX)
		{
			PreviousFriendIndex = CurrentFriendIndex;
		}
	}

	/// <summary>
	/// Reads results.percentile from the reply; a missing, null or unparsable value leaves
	/// CurrentPercentile unchanged.
	/// </summary>
	private static void parse_results(RESTfulServerCall server_call)
	{
		var data = default(Dictionary<string, object>);
		if(DictHelper.try_get_object(server_call.ResponseData, KEY_RESULTS, out data, false) == false)
		{
			return;
		}

		if(data == null)
		{
			return;
		}

		var percentile_str = string.Empty;
		if(DictHelper.try_get_string(data, KEY_PERCENTILE, out percentile_str, false) == false)
		{
			return;
		}

		var percentile = get_percentile(percentile_str);
		if(percentile != Percentile.Invalid)
		{
			TournamentManager.CurrentPercentile = percentile;
		}
	}

	/// <summary>
	/// Server only; the post reply carries a percentile, which on_post_income_result applies.
	/// </summary>
	private static void post_income()
	{
		if(IsEmulating)
		{
			return;
		}

		var data = new Dictionary<string, object>()
		{
			{ KEY_INCOME_PER_SECOND, TournamentManager.IncomePerSecondMax.ToString(CultureInfo.InvariantCulture)	},
		};

		send_server_call(RESTfulActionType.TournamentPostIncome, data, on_post_income_result);	
	}

	/// <summary>
	/// Does nothing while replies are outstanding or before OUT_OF_SYNC_SECONDS times the
	/// multiplier has passed since the last request_dates. With the multiplier at 1 it needs 60
	/// seconds; it then rises to 2, so the next attempt needs 120.
	/// </summary>
	private static void process_out_of_sync()
	{
		if (TournamentManager.s_server_call_counter > 0)
		{
			return;
		}

		if (Main.CurrentTime - s_time_of_request_dates < TournamentManager.OUT_OF_SYNC_SECONDS * s_out_of_sync_multiplier)
		{
			return;
		}

		TournamentManager.s_out_of_sync_multiplier += 1.0;
		TournamentManager.wait_to_call(request_dates, ref TournamentManager.s_coroutine_update_state);
	}

	/// <summary>
	/// Does nothing unless an enrollment is pending. It sends the current tier, sub tier, display
	/// name and a fixed country code "NA", then schedules itself again in 60 seconds, so retries
	/// stop only once enroll clears the pending id.
	/// </summary>
	private static void send_enrollment()
	{
		if(string.IsNullOrEmpty(TournamentManager.TournamentPending) == true)
		{
			return;
		}
		
		var user_name = PlayerManager.UserName;
		var tier_type = EnumCache.TIER_TYPE[TournamentManager.CurrentTierType];
		var sub_tier = EnumCache.SUB_TIER[TournamentManager.CurrentSubTier];
		
		var data = new Dictionary<string, object>()
		{
			{ KEY_COUNTRY_CODE, "NA"},
			{ KEY_TIER_TYPE,   	tier_type},
			{ KEY_SUB_TIER,    	sub_tier},
			{ KEY_DISPLAY_NAME, user_name},
		};

		send_server_call(RESTfulActionType.TournamentEnroll, data, on_enroll_result);
		wait_to_call(send_enrollment, ref s_coroutine_enrollment, 60f);
	}

	/// <summary>
	/// Needs both a payload and a callback; otherwise nothing is sent and the counter is unchanged.
	/// The callback has to pass through validate_response, or the outstanding-call counter never
	/// falls.
	/// </summary>
	private static void send_server_call(RESTfulActionType action_type, Dictionary<string, object> data, System.Action<GCServerRelay> on_call_finished_event)
	{
		if(data == null || on_call_finished_event == null)
		{
			return;
		}

		// ?? binds tighter than ?:, so it only covers the server id. The debug server gets
		// "debug", an enrolled player gets the saved id, and anyone else gets the server's current
		// id or an empty string.
		data[KEY_TOURNAMENT_ID] = IsDebugServer ? "debug" : IsEnrolled ? TournamentID : s_active_tournament_id ?? string.Empty;

		// The debug seeding coroutine supplies its own user ids, so a caller's value is kept.
		if(data.ContainsKey(KEY_USER_ID) == false)
		{
			data[KEY_USER_ID] = PlayerManager.UserID;
		}

		var server_call = new RESTfulServerCall(action_type, data);
		server_call.on_call_finished_event += on_call_finished_event;
		server_call.send();
		
		s_server_call_counter++;

		if(ABVariables.DEBUG_TOURNAMENT_LOGGING.Value == true)
		{
			debug_log(server_call, TournamentManager.HEADER_SENDING);
		}
	}

	/// <summary>
	/// Refreshes the bundle flag first because the effective state depends on it, and retries any
	/// pending enrollment. It then works out the client state from the definition, the allowed
	/// weekday and the date bands. For example, with preview Monday 10:00, active Tuesday 10:00 and
	/// the game clock at Monday 18:00, the result is Preview.
	/// </summary>
	private static void update_state()
	{
		check_asset_bundle();
		send_enrollment();

		if(s_definition == null)
		{
			s_feature_state = FeatureState.Invalid;
		}
		else if(s_days.Contains(s_date_active.DayOfWeek) == false)
		{
			s_feature_state = FeatureState.Invalid;
		}
		else if(Main.Date < s_date_preview)
		{
			s_feature_state = FeatureState.Invalid;
		}
		else if(Main.Date < s_date_active)
		{
			s_feature_state = FeatureState.Preview;
		}
		else if(Main.Date < s_date_scoring)
		{
			s_feature_state = FeatureState.Active;
		}
		else if(Main.Date < s_date_concluding)
		{
			s_feature_state = FeatureState.Scoring;
		}
		else if(Main.Date < s_date_end)
		{
			s_feature_state = FeatureState.Concluding;
		}
		else
		{
			s_feature_state = FeatureState.Invalid;
		}

		// Emulation has no server, so the server state is mirrored to keep FeatureState from
		// reading as a mismatch.
		if(IsEmulating == true)
		{
			s_feature_state_server = s_feature_state;
		}
		
		if (s_feature_state != FeatureState.Invalid)
		{
			// Schedules the next date fetch for the moment the current band ends, so every
			// boundary is confirmed with the server.
			TournamentManager.wait_to_call(request_dates, ref TournamentManager.s_coroutine_update_state, (float)SecondsRemaining);
		}

		// Compares the effective state rather than s_feature_state, so the restart and event also
		// fire when agreement with the server makes the state visible.
		if (FeatureState == s_feature_state_previous)
		{
			return;
		}

		s_feature_state_previous = FeatureState;
		
		TournamentManager.start_coroutine(heartbeat_coroutine(), ref TournamentManager.s_coroutine_heartbeat);
		
		if(TournamentManager.on_tournament_state_changed_event != null)
		{
			TournamentManager.on_tournament_state_changed_event();
		}
	}
	
	/// <summary>
	/// Decrements the counter for every reply, including failures, and floors it at zero. It
	/// returns null for objects that are not RESTfulServerCall or that fail
	/// RESTfulServerCall.validate_response. Each callback calls it exactly once to keep the counter
	/// balanced.
	/// </summary>
	private static RESTfulServerCall validate_response(object obj)
	{
		if((TournamentManager.s_server_call_counter -= 1) < 0)
		{
			s_server_call_counter = 0;
		}

		var server_call = obj as RESTfulServerCall;
		if(ABVariables.DEBUG_TOURNAMENT_LOGGING.Value == true)
		{
			debug_log(server_call, TournamentManager.HEADER_RECEIVING);
		}

		if(RESTfulServerCall.validate_response(server_call) == false)
		{
			return null;
		}
		
		return server_call;
	}
	# endregion

	#region Debugging
	/// <summary>
	/// Strings print as upper-cased key and value, lists print one line per element, and nested
	/// dictionaries recurse without their own key; values of any other type are skipped.
	/// </summary>
	private static void debug_log_dictionary(Dictionary<string, object> data)
	{
		if (data == null || data.Count == 0)
		{
			return;
		}

		foreach (var entry in data)
		{
			if(entry.Value is string)
			{
				s_sb.AppendLine(string.Format("{0} : {1}", entry.Key.ToUpper(), entry.Value));
			}
			else if(entry.Value is List<object>)
			{
				(entry.Value as List<object>).ForEach(x => s_sb.AppendLine(string.Format("{0} : {1}", entry.Key.ToUpper(), x)));
			}
			else if(entry.Value is Dictionary<string, object>)
			{
				debug_log_dictionary(entry.Value as Dictionary<string, object>);
			}
		}
	}

	/// <summary>
	/// Appends to a fixed file under /sdcard. If writing throws, the buffer is kept, so the next
	/// flush writes the accumulated text; after a successful write, the buffer and its capacity are
	/// released.
	/// </summary>
	private static void debug_log_to_file()
	{
		if (s_sb == null)
		{
			return;
		}

		var fp = string.Empty;
		fp = string.Format("{0}/{1}", "/sdcard", LOG_FILE_NAME);

		try
		{
			File.AppendAllText(fp, s_sb.ToString());
		}
		catch(Exception)
		{
			return;
		}
		
		s_sb.Length = 0;
		s_sb.Capacity = 0;
	}

	/// <summary>
	/// Runs while the effective state is Active and polls after each short wait. It skips the round
	/// when the player is not enrolled or replies are pending, refreshes the leaderboard every 600
	/// seconds, and records current income. Only when the best income rose does it post, request
	/// the percentile and pause for HEARTBEAT_DELAY.
	/// </summary>
	static IEnumerator heartbeat_coroutine()
	{
		while (FeatureState == FeatureState.Active)
		{
			yield return GameHelper.WAIT_FOR_SECONDS_05;

			if(IsEnrolled == false)
			{
				continue;
			}

			if (IsWaitingForServer == true)
			{
				continue;
			}
			
			if (Main.CurrentTime - s_time_of_request_leaderboard > LEADERBOARD_DELAY)
			{
				request_leaderboard(null);
			}

			IncomePerSecondMax = BuildingManager.IncomePerSecond;

			if (s_is_dirty == false)
			{
				continue;
			}

			post_income();
			request_current_percentile();
			s_is_dirty = false;
			yield return TournamentManager.WAIT_FOR_HEARTBEAT;
		}

		// Once Active ends, it fetches the final leaderboard and percentile after short waits,
		// with extra waits on the debug server. If the state becomes Concluding during those
		// waits, the Concluding block below requests them again.
		if (FeatureState == FeatureState.Scoring)
		{
			yield return GameHelper.WAIT_FOR_SECONDS_05;
			yield return GameHelper.WAIT_FOR_SECONDS_05;

			if (IsDebugServer)
			{
				yield return GameHelper.WAIT_FOR_SECONDS_05;
				yield return GameHelper.WAIT_FOR_SECONDS_05;
			}

			request_leaderboard(null);
			request_current_percentile();
		}
		
		if(FeatureState == FeatureState.Concluding)
		{
			yield return GameHelper.WAIT_FOR_SECONDS_05;
			yield return GameHelper.WAIT_FOR_SECONDS_05;

			request_leaderboard(null);
			request_current_percentile();
		}

		s_coroutine_heartbeat = null;
	}

	/// <summary>
	/// Requests dates and polls every second until no reply is outstanding. It stops when the reply
	/// gave no active date or Main.are_dates_consecutive rejects the preview, active, concluding
	/// and end dates.
	/// </summary>
	static IEnumerator setup_coroutine()
	{
		request_dates();

		while(s_server_call_counter > 0)
		{
			yield return GameHelper.WAIT_FOR_SECOND;
		}

		if(s_date_active == GameHelperTycoon.DEFAULT_DATE)
		{
			yield break;
		}
		
		if(Main.are_dates_consecutive(s_date_preview, s_date_active, s_date_concluding, s_date_end) == false)
		{
			yield break;
		}
		
		var lineage_type = TournamentManager.ActiveLineage;
		if (lineage_type == LineageType.Invalid)
		{
			lineage_type = find_available_lineage();
		}
		
		var definition = TournamentManager.Data.m_tournament_definitions.Find(x => x.LineageType == lineage_type);
		if(definition == null)
		{
			yield break;
		}
		
		// Set directly because ActiveLineage is still Invalid after setup, so its setter has not
		// built the lineage keys yet; clear_data's reset of ActiveLineage below is then a no-op
		// and leaves this key intact.
		s_save_key_date_cached = string.Format(TournamentManager.SAVE_KEY_DATE_CACHED, EnumCache.LINEAGE_TYPE[lineage_type]);
		
		// An older cached date means a new tournament, so last tournament's id, percentile and
		// claim state are wiped before the new date is saved.
		if (TournamentManager.DateCached < s_date_active)
		{
			clear_data();
			TournamentManager.DateCached = s_date_active;
		}

		// Assigned after clear_data, which resets the lineage, so that the change rebuilds all
		// lineage keys.
		TournamentManager.ActiveLineage = lineage_type;

		TournamentManager.assign_definition(definition);
		TournamentManager.add_listeners();		
		TournamentManager.update_state();
		TournamentManager.request_current_percentile();

		if (TournamentManager.IsEmulating)
		{
			TournamentEmulator.build_contestants(TournamentManager.CurrentLeague);
		}

		if (TournamentManager.IsDebugServer)
		{
			// The debug server gets a second date request once setup has finished.
			request_dates();
		}

		if(TournamentManager.on_tournament_assign_league_event != null)
		{
			TournamentManager.on_tournament_assign_league_event();
		}

		s_coroutine_setup = null;
	}

	/// <summary>
	/// Debug seeding: waits until the server is idle and the current countdown ends, builds
	/// emulator contestants for the current league, enrolls each one with its own user id, then
	/// posts each one's income. Short waits separate calls, and any failed reply stops the
	/// coroutine.
	/// </summary>
	private static IEnumerator debug_enroll_contestants_coroutine()
	{
		while (TournamentManager.IsWaitingForServer == true)
		{
			yield return GameHelper.WAIT_FOR_DECISECOND;
		}

		yield return new WaitForSeconds((float)TournamentManager.SecondsRemaining);
		
		var contestants = TournamentEmulator.build_contestants(TournamentManager.CurrentLeague);
		var tier_type = EnumCache.TIER_TYPE[TournamentManager.CurrentTierType];
		var sub_tier = EnumCache.SUB_TIER[TournamentManager.CurrentSubTier];
		yield return GameHelper.WAIT_FOR_SECONDS_05;
		for (int i = 0; i < contestants.Length; ++i)
		{
			yield return GameHelper.WAIT_FOR_DECISECOND;

			var contestant = contestants[i];
			var data = new Dictionary<string, object>()
			{
				{ KEY_USER_ID,         contestant.UniqueID },
				{ KEY_COUNTRY_CODE,		"NA"                },
				{ KEY_TIER_TYPE,        tier_type           },
				{ KEY_SUB_TIER,         sub_tier            },
				{ KEY_DISPLAY_NAME,     contestant.DisplayName}
			};

			send_server_call(RESTfulActionType.TournamentEnroll, data, on_debug_server_enroll_contestant_result);
		}

		yield return GameHelper.WAIT_FOR_SECONDS_05;
		for (int i = 0; i < contestants.Length; ++i)
		{
			yield return GameHelper.WAIT_FOR_DECISECOND;

			var contestant = contestants[i];
			var data = new Dictionary<string, object>()
			{
				{ KEY_USER_ID,			contestant.UniqueID                      },
				{ KEY_INCOME_PER_SECOND,               contestant.IncomePerSecond.ToString(CultureInfo.InvariantCulture)    },
			};

			send_server_call(RESTfulActionType.TournamentPostIncome, data, on_debug_server_post_income_result);
		}

		yield return GameHelper.WAIT_FOR_SECONDS_05;
		s_coroutine_debug_enroll_contestants = null;
	}

	/// <summary>
	/// Flushes the debug buffer to the file whenever it holds text; it loops until its coroutine is
	/// stopped.
	/// </summary>
	static IEnumerator debug_log_coroutine()
	{
		while (true)
		{
			yield return GameHelper.WAIT_FOR_SECONDS_05;

			if (s_sb == null || s_sb.Length == 0)
			{
				continue;
			}

			TournamentManager.debug_log_to_file();
		}
	}

	/// <summary>
	/// Only balances the outstanding-call counter; the reply is not used.
	/// </summary>
	private static void on_debug_server_calculate_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}
	}

	/// <summary>
	/// A new debug tournament exists, so setup re-runs to fetch it; fake contestants are seeded at
	/// most once per create request.
	/// </summary>
	private static void on_debug_server_create_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}

		TournamentManager.setup();

		if(TournamentManager.s_debug_enroll_contestants == false)
		{
			return;
		}

		TournamentManager.s_debug_enroll_contestants = false;
		TournamentManager.start_coroutine(debug_enroll_contestants_coroutine(), ref TournamentManager.s_coroutine_debug_enroll_contestants);
	}
	
	private static void on_debug_server_end_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}

		TournamentManager.setup();
	}

	/// <summary>
	/// A failed enroll or income post stops the seeding coroutine so that it does not keep sending
	/// calls.
	/// </summary>
	private static void on_debug_server_enroll_contestant_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			TournamentManager.stop_coroutine(ref s_coroutine_debug_enroll_contestants);
			return;
		}
	}

	private static void on_debug_server_post_income_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			TournamentManager.stop_coroutine(ref s_coroutine_debug_enroll_contestants);
			return;
		}
	}

	private static void on_debug_server_reset_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}

		TournamentManager.setup();
	}
	#endregion

	/// <summary>
	/// A reply without a token is ignored; enroll still applies its own guards, so a reply outside
	/// Active or after enrollment changes nothing.
	/// </summary>
	private static void on_enroll_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}
		
		var response = server_call.ResponseData;
		var tournament_id = string.Empty;
		if(DictHelper.try_get_string(response, KEY_TOURNAMENT_ID, out tournament_id, false) == false)
		{
			return;
		}

		TournamentManager.enroll(tournament_id);
	}

	/// <summary>
	/// A failed call still re-runs update_state, so the state and the next request are rescheduled
	/// from the existing dates. A reply missing the tournament object or any of its seven fields
	/// returns without applying any of them.
	/// </summary>
	private static void on_get_tournament_state_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			update_state();
			return;
		}
		
		var entry = default(Dictionary<string, object>);
		if(DictHelper.try_get_object(server_call.ResponseData, KEY_TOURNAMENT, out entry, false) == false)
		{
			return;
		}
		
		var date_preview = string.Empty;
		var date_active = string.Empty;
		var date_scoring = string.Empty;
		var date_concluding = string.Empty;
		var date_end = string.Empty;
		var state = string.Empty;
		var tournament_id = string.Empty;
		if(DictHelper.try_get_string(entry, KEY_DATE_PREVIEW, out date_preview, false) == false
			|| DictHelper.try_get_string(entry, KEY_DATE_ACTIVE, out date_active, false) == false
			|| DictHelper.try_get_string(entry, KEY_DATE_SCORING, out date_scoring, false) == false
			|| DictHelper.try_get_string(entry, KEY_DATE_CONCLUDING, out date_concluding, false) == false
			|| DictHelper.try_get_string(entry, KEY_DATE_END, out date_end, false) == false
			|| DictHelper.try_get_string(entry, KEY_STATE, out state, false) == false
			|| DictHelper.try_get_string(entry, KEY_TOURNAMENT_ID, out tournament_id, false) == false)
		{
			return;
		}
		
		// All values come from the same reply and are applied together before update_state runs.
		s_active_tournament_id = tournament_id;
		s_date_preview = GameHelperTycoon.get_date(date_preview);
		s_date_active = GameHelperTycoon.get_date(date_active);
		s_date_scoring = GameHelperTycoon.get_date(date_scoring);
		s_date_concluding = GameHelperTycoon.get_date(date_concluding);
		s_date_end = GameHelperTycoon.get_date(date_end);
		s_feature_state_server = Main.get_feature_state(state);

		update_state();
	}

	private static void on_post_income_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}

		parse_results(server_call);
	}

	/// <summary>
	/// The stored callback runs only for valid replies, after the percentile has been applied.
	/// </summary>
	private static void on_request_current_percentile_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}
		
		parse_results(server_call);

		if (on_request_current_percentile_callback != null)
		{
			on_request_current_percentile_callback();
		}
	}

	/// <summary>
	/// Each part is optional: the friends list, and under global the neighbours list with the
	/// contestants just above and below. Missing parts leave the leaderboard's defaults, and a
	/// failed call never invokes the callback.
	/// </summary>
	private static void on_request_leaderboard_result(object obj)
	{
		var server_call = TournamentManager.validate_response(obj);
		if(server_call == null)
		{
			return;
		}

		var leaderboard = new TournamentLeaderboard();
		var response = server_call.ResponseData;
		var local = default(Dictionary<string, object>);
		var global = default(Dictionary<string, object>);
		var next = default(Dictionary<string, object>);
		var list = default(List<object>);
		var neighbors = default(List<object>);
		if (DictHelper.try_get_object(response, KEY_FRIENDS, out list, false))
		{
			leaderboard.Friends = TournamentManager.build_contestants(list);
		}
		
		if (DictHelper.try_get_object(response, KEY_GLOBAL, out next, false))
		{
			if (DictHelper.try_get_object(next, KEY_NEIGHBORS, out neighbors, false))
			{
				leaderboard.Global = build_contestants(neighbors);
			}
			
			if (DictHelper.try_get_object(next, KEY_ABOVE, out local, false))
			{
				leaderboard.ContestantAbove = TournamentManager.build_contestant(local);
			}
			
			if(DictHelper.try_get_object(next, KEY_BELOW, out global, false))
			{
				leaderboard.ContestantBelow = TournamentManager.build_contestant(global);
			}
		}

		TournamentManager.parse_leaderboard(leaderboard);
		
		if(on_request_leaderboard_callback != null)
		{
			on_request_leaderboard_callback(leaderboard);
		}
	}
	# region Listeners
	/// <summary>
	/// Rebuilds rewards only when the advisor entering or leaving a slot has one of the tournament
	/// perks.
	/// </summary>
	static void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		if(s_definition == null)
		{
			return;
		}

		if (new_advisor != null && new_advisor.has_any_perk_type(TournamentManager.ADVISOR_PERKS) == true)
		{
			s_definition.build_rewards();
		}
		else if (old_advisor != null && old_advisor.has_any_perk_type(TournamentManager.ADVISOR_PERKS) == true)
		{
			s_definition.build_rewards();
		}
	}

	/// <summary>
	/// A preset can swap many advisors at once, so rewards are always rebuilt.
	/// </summary>
	static void on_advisor_preset_activated_listener(LineageType lineage_type)
	{
		if(s_definition == null)
		{
			return;
		}

		s_definition.build_rewards();
	}

	/// <summary>
	/// Any bundle load re-evaluates the state, and update_state refreshes the on-disk flag first.
	/// </summary>
	private static void on_bundle_load_succeeded_listener(string bundle_id, AssetBundle bundle)
	{
		update_state();
	} 

	private static void on_friends_loaded_listener()
	{
		TournamentManager.build_friend_ids();
	}

	/// <summary>
	/// The game clock may have jumped while paused, so the state is re-evaluated on resume.
	/// </summary>
	private static void on_game_unpause_listener()
	{
		update_state();
	}

	/// <summary>
	/// Counts only franchises of the tournament's lineage while the player is enrolled and the
	/// tournament is Active; the best-income setter keeps only rises.
	/// </summary>
	private static void on_franchise_income_changed_listener(BuildingFranchise franchise)
	{
		if (IsEnrolled
		    && FeatureState == FeatureState.Active
		    && franchise != null
		    && franchise.LineageType == ActiveLineage)
		{
			TournamentManager.IncomePerSecondMax = BuildingManager.IncomePerSecond;
		}
	}
	
	/// <summary>
	/// Only reset prestiges in the tournament's lineage record income, captured at the start so
	/// that enroll can save the figure from before the prestige.
	/// </summary>
	private static void on_player_prestige_start_listener(bool reset)
	{
		if (reset == false)
		{
			return;
		}

		if (TournamentManager.ActiveLineage == KingdomManager.ActiveLineage)
		{
			s_income_before_prestige = BuildingManager.IncomePerSecond;
		}
	}
	
	/// <summary>
	/// A reset prestige in the tournament's lineage by a player who is not yet enrolled and has a
	/// user id starts enrollment. The pending id is the server's current id, and it may be empty,
	/// in which case send_enrollment does nothing.
	/// </summary>
	private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
	{
		if (is_reset == false
		    || TournamentManager.ActiveLineage != KingdomManager.ActiveLineage
		    || TournamentManager.IsEnrolled)
		{
			return;
		}

		if(string.IsNullOrEmpty(PlayerManager.UserID))
		{
			return;
		}

		TournamentManager.TournamentPending = TournamentManager.s_active_tournament_id;
		// The league is chosen from income before enrollment is sent, so the enroll request
		// carries the promoted tier and sub tier.
		TournamentManager.assign_league();

		if (IsEmulating == true)
		{
			// Emulation enrolls at once with the emulator id, which matches the id
			// set_emulator_dates reports.
			TournamentManager.enroll(typeof(TournamentEmulator).ToString());
		}
		else
		{
			TournamentManager.send_enrollment();
		}
	}

	/// <summary>
	/// The candidate is current income plus the streak's peak. With income 1000 and peak 250, 1250
	/// is offered and kept only if it beats the stored best.
	/// </summary>
	static void on_tap_streak_complete_listener(double income_per_second_peak)
	{
		if (IsEnrolled == true
		    && FeatureState == FeatureState.Active
		    && KingdomManager.ActiveLineage == ActiveLineage)
		{
			TournamentManager.IncomePerSecondMax = BuildingManager.IncomePerSecond + income_per_second_peak;
		}
	}
	# endregion

	#region Unit Test
	# region Data	
	const string UNIT_TEST_CONTESTANT_NAME = "display_name";
	const string UNIT_TEST_CONTESTANT_PERCENTILE = "TopOne";
	const string UNIT_TEST_ID = "test";

	const string UNIT_TEST_CONTESTANT_ID = "user_sub_id";
	const double UNIT_TEST_CONTESTANT_INCOME = 1000.0;

	/// <summary>
	/// A complete entry that build_contestant accepts: a non-empty name, non-zero income, a
	/// parsable percentile and a sub id.
	/// </summary>
	static readonly Dictionary<string, object> UNIT_TEST_CONTESTANT_DATA = new Dictionary<string, object>
	{
		{ KEY_DISPLAY_NAME, 	UNIT_TEST_CONTESTANT_NAME	 		},
		{ KEY_INCOME_PER_SECOND,UNIT_TEST_CONTESTANT_INCOME			},
		{ KEY_PERCENTILE,		UNIT_TEST_CONTESTANT_PERCENTILE		},
		{ KEY_USER_SUB_ID,  	UNIT_TEST_CONTESTANT_ID				},
	};
	# endregion

	# region Properties
	/// <summary>
	/// Starts at index 1 to skip the first lineage entry; for every other lineage, it checks that
	/// each cached key contains that lineage's name.
	/// </summary>
	static bool unit_test_ActiveLineage()
	{
		Unit.test(ActiveLineage == LineageType.Invalid);
		for(int i=1; i<EnumList.LINEAGE_TYPE.Length; ++i)
		{
			var lineage = EnumList.LINEAGE_TYPE[i];

			ActiveLineage = lineage;
			Unit.test(ActiveLineage == lineage);

			var lineage_str = EnumCache.LINEAGE_TYPE[lineage];

			Unit.test(s_save_key_current_sub_tier.Contains(lineage_str));
			Unit.test(s_save_key_current_tier_type.Contains(lineage_str));
			Unit.test(s_save_key_date_cached.Contains(lineage_str));
			Unit.test(s_save_key_income_per_second_max.Contains(lineage_str));
			Unit.test(s_save_key_income_per_second_start.Contains(lineage_str));
		}

		return true;
	}

	static bool unit_test_CurrentFriendIndex()
	{
		Unit.test(CurrentFriendIndex == DEFAULT_FRIEND_INDEX);
		CurrentFriendIndex = 2;
		Unit.test(CurrentFriendIndex == 2);

		return true;
	}

	/// <summary>
	/// Steps through the percentiles and checks that every change shifts the old value into
	/// PreviousPercentile.
	/// </summary>
	static bool unit_test_CurrentPercentile()
	{
		Unit.test(CurrentPercentile == Percentile.Invalid);
		for (int i = 1; i < EnumList.PERCENTILE.Length; ++i)
		{
			var percentile = EnumList.PERCENTILE[i];
			var previous_percentile = CurrentPercentile;
			CurrentPercentile = percentile;
			Unit.test(CurrentPercentile == percentile);
			Unit.test(PreviousPercentile == previous_percentile);
		}

		return true;
	}
	
	/// <summary>
	/// Sets the client and server states directly to exercise the mismatch rule in FeatureState.
	/// </summary>
	static bool unit_test_FeatureState()
	{
		check_asset_bundle();
		if(IsAssetBundleOnDisk == false)
		{
			Unit.test(FeatureState == FeatureState.Invalid);
		}

		s_feature_state = global::FeatureState.Preview;
		s_feature_state_server = global::FeatureState.Active;
		
		Unit.test(FeatureState == FeatureState.Invalid);

		s_feature_state = global::FeatureState.Active;
		Unit.test(FeatureState == FeatureState.Invalid);
		
		Unit.test(FeatureState == FeatureState.Active);

		return true;
	}

	static bool unit_test_IsAvailable()
	{				
		Unit.test(IsAvailable == false);

		s_feature_state = global::FeatureState.Preview;
		s_feature_state_server = global::FeatureState.Active;
		
		Unit.test(IsAvailable == false);

		s_feature_state = global::FeatureState.Active;
		Unit.test(IsAvailable == false);

		check_asset_bundle();
		Unit.test(IsAvailable == true);

		return true;
	}

	/// <summary>
	/// Adds and removes premium currency through PlayerResourceManager to reach the thresholds
	/// IsBlacklisted compares against.
	/// </summary>
	static bool unit_test_IsBlacklisted()
	{
		Unit.test(IsBlacklisted == false);
		
		Unit.test(IsBlacklisted == true);
		Unit.test(IsBlacklisted == false);

		PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, 100000.0, PlayerResourceSource.UnitTest);
		Unit.test(IsBlacklisted == true);
		
		PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, 1000000.0, PlayerResourceSource.UnitTest);
		PlayerResourceManager.remove_amount(PlayerResourceType.CurrencyPremium, 1000000.0, PlayerResourceSource.UnitTest);
		Unit.test(IsBlacklisted == true);		
		return true;
	}

	/// <summary>
	/// Shows that IsEnrolled needs both the saved id and the matching server id.
	/// </summary>
	static bool unit_test_IsEnrolled()
	{
		Unit.test(IsEnrolled == false);
		TournamentID = UNIT_TEST_ID;
		Unit.test(IsEnrolled == false);
		s_active_tournament_id = UNIT_TEST_ID;
		Unit.test(IsEnrolled == true);

		return true;
	}

	static bool unit_test_IsFacebookPromptActive()
	{		
		if(GCFacebookManager.Instance.IsLoggedIn == true)
		{
			Unit.test(IsFacebookPromptActive == false);
			Unit.test(IsFacebookPromptActive == false);
		}
		else
		{
			Unit.test(IsFacebookPromptActive == false);
			Unit.test(IsFacebookPromptActive == true);
			Unit.test(IsFacebookPromptActive == false);
		}

		return true;
	}

	static bool unit_test_IsRewardClaimed()
	{
		Unit.test(IsRewardClaimed == false);
		IsRewardClaimed = true;
		Unit.test(IsRewardClaimed == true);

		return true;
	}
	
	/// <summary>
	/// Sets and clears both ids to move IsUnlocked between its enrollment shortcut and the
	/// threshold checks.
	/// </summary>
	static bool unit_test_IsUnlocked()
	{
		Unit.test(IsUnlocked == false);

		TournamentID = s_active_tournament_id = UNIT_TEST_ID;
		Unit.test(IsUnlocked == true);

		TournamentID = s_active_tournament_id = string.Empty;
		Unit.test(IsUnlocked == false);
		Unit.test(IsUnlocked == true);
		Unit.test(IsUnlocked == false);
		Unit.test(IsUnlocked == false);
		Unit.test(IsUnlocked == false);
		Unit.test(IsUnlocked == false);
		Unit.test(IsUnlocked == true);
		
		return true;
	}

	static bool unit_test_IsWaitingForAssetBundle()
	{
		Unit.test(IsWaitingForAssetBundle == false);
		
		ActiveLineage = LineageType.Earth;
		Unit.test(IsWaitingForAssetBundle == false);

		s_feature_state = FeatureState.Active;
		
		Unit.test(IsWaitingForAssetBundle == true || IsAssetBundleOnDisk);

		return true;
	}

	/// <summary>
	/// Drives the counter, the state pair and the concluding dates to reach each branch of
	/// IsWaitingForServer.
	/// </summary>
	static bool unit_test_IsWaitingForServer()
	{		
		Unit.test(IsWaitingForServer == false);
		
		s_server_call_counter = 1;
		Unit.test(IsWaitingForServer == true);
		s_server_call_counter = 0;
		
		s_feature_state = FeatureState.Active;
		s_feature_state_server = FeatureState.Active;
		Unit.test(IsWaitingForServer == true);
		
		s_feature_state_server = FeatureState.Concluding;
		Unit.test(IsWaitingForServer == true);
		
		s_date_concluding = Main.Date;
		s_date_end = s_date_concluding.AddDays(1);
		
		s_feature_state = FeatureState.Concluding;
		Unit.test(IsWaitingForServer == false);
		
		return true;
	}

	/// <summary>
	/// Setting 0 after 1e12 is ignored by the increase-only setter, so the return value checks that
	/// 1e12 remains.
	/// </summary>
	static bool unit_test_IncomePerSecondMax()
	{
		Unit.test(IncomePerSecondMax == 0.0);
		IncomePerSecondMax = 1000000000000.0;
		Unit.test(IncomePerSecondMax == 1000000000000.0);
		IncomePerSecondMax = 0.0;

		return IncomePerSecondMax == 1000000000000.0;
	}

	static bool unit_test_IncomePerSecondStart()
	{
		Unit.test(IncomePerSecondStart == 0.0);
		IncomePerSecondStart = 1000000000000.0;
		Unit.test(IncomePerSecondStart == 1000000000000.0);

		return true;
	}

	static bool unit_test_PreviousFriendIndex()
	{
		Unit.test(PreviousFriendIndex == DEFAULT_FRIEND_INDEX);
		PreviousFriendIndex = 2;
		Unit.test(PreviousFriendIndex == 2);

		return true;
	}

	static bool unit_test_PreviousPercentile()
	{
		Unit.test(PreviousPercentile == Percentile.TopHundred);
		for (int i = 1; i < EnumList.PERCENTILE.Length; ++i)
		{
			var percentile = EnumList.PERCENTILE[i];
			PreviousPercentile = percentile;
			Unit.test(PreviousPercentile == percentile);
		}

		return true;
	}
	
	/// <summary>
	/// Covers the seven-day Invalid value, the mismatch value, and a one-day Active countdown
	/// within a 0.15 second tolerance.
	/// </summary>
	static bool unit_test_SecondsRemaining()
	{
		Unit.test(SecondsRemaining == new TimeSpan(days:7, hours:0, minutes:0, seconds:0).TotalSeconds);
		s_feature_state = FeatureState.Active;
		s_feature_state_server = global::FeatureState.Concluding;
		Unit.test(SecondsRemaining == TournamentManager.OUT_OF_SYNC_SECONDS);
		s_feature_state_server = FeatureState.Active;
		s_date_scoring = Main.Date.AddDays(1);
		
		Unit.test(MathHelper.approximately(SecondsRemaining, (s_date_scoring - Main.Date).TotalSeconds, tolerance:0.15) == true);

		return true;
	}

	static bool unit_test_TournamentID()
	{
		Unit.test(string.IsNullOrEmpty(TournamentID) == true);
		TournamentID = UNIT_TEST_ID;
		Unit.test(TournamentID == UNIT_TEST_ID);

		return true;
	}
	
	static bool unit_test_TournamentPending()
	{		
		Unit.test(string.IsNullOrEmpty(TournamentPending) == true);
		TournamentPending = UNIT_TEST_ID;
		Unit.test(TournamentPending == UNIT_TEST_ID);

		return true;
	}

	/// <summary>
	/// Gold followed by Silver leaves Gold, showing the tier setter's refusal to move down.
	/// </summary>
	static bool unit_test_CurrentTierType()
	{
		Unit.test(CurrentTierType == TierType.Bronze);
		CurrentTierType = TierType.Gold;
		CurrentTierType = TierType.Silver;
		Unit.test(CurrentTierType == TierType.Gold);

		return true;
	}

	static bool unit_test_CurrentSubTier()
	{
		Unit.test(CurrentSubTier == SubTier.One);
		CurrentSubTier = SubTier.Three;
		Unit.test(CurrentSubTier == SubTier.Three);
		CurrentSubTier = SubTier.Two;
		Unit.test(CurrentSubTier == SubTier.Two);
		
		for (int i = 1; i < EnumList.SUB_TIER.Length; ++i)
		{
			var sub_tier = EnumList.SUB_TIER[i];
			CurrentSubTier = sub_tier;
			Unit.test(CurrentSubTier == sub_tier);
		}

		return true;
	}

	static bool unit_test_DateCached()
	{
		Unit.test(DateCached == GameHelperTycoon.DEFAULT_DATE);
		DateCached = Main.Date;
		Unit.test(DateCached == Main.Date);

		return true;
	}

	/// <summary>
	/// Shows SaveKey empty while the state is Invalid or the active date is unknown.
	/// </summary>
	static bool unit_test_SaveKey()
	{
		Unit.test(string.IsNullOrEmpty(SaveKey) == true);
		s_feature_state_server = s_feature_state = FeatureState.Invalid;
		Unit.test(string.IsNullOrEmpty(SaveKey) == true);
		s_date_active = Main.Date;
		Unit.test(SaveKey == string.Format("{0}{1}", "TournamentManager::" , Main.Date.ToShortDateString()));

		return true;
	}
	# endregion

	# region Code
	/// <summary>
	/// Runs setup repeatedly and checks the reset dates, multiplier, state and lineage along with
	/// the setup coroutine handle.
	/// </summary>
	static bool unit_test_setup()
	{
		setup();
		
		Unit.test(s_date_active == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_preview == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_concluding == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_scoring == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_end == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_out_of_sync_multiplier == 1.0);
		Unit.test(s_feature_state == FeatureState.Invalid);
		Unit.test(ActiveLineage == LineageType.Invalid);
		Unit.test(s_coroutine_setup == null);
		
		setup();
		Unit.test(s_coroutine_setup == null);
		setup();
		Unit.test(s_coroutine_setup == null);
		setup();
		Unit.test(s_coroutine_setup == null);
		setup();
		Unit.test(s_coroutine_setup != null);
		stop_coroutine(ref s_coroutine_setup);
		Unit.test(s_coroutine_setup == null);
		
		return true;
	}

	/// <summary>
	/// cache_previous_values copies the current friend index and percentile into the previous
	/// values.
	/// </summary>
	static bool unit_test_cache_previous_values()
	{
		cache_previous_values();
		Unit.test(PreviousFriendIndex == DEFAULT_FRIEND_INDEX);
		Unit.test(PreviousPercentile == Percentile.Invalid);

		CurrentFriendIndex = 3;
		CurrentPercentile = Percentile.TopFifty;
		cache_previous_values();
		Unit.test(PreviousFriendIndex == 3);
		Unit.test(PreviousPercentile == Percentile.TopFifty);

		return true;
	}

	/// <summary>
	/// Each exact threshold lands in its own band, confirming that the comparisons are inclusive.
	/// </summary>
	static bool unit_test_calculate_percentile()
	{
		Unit.test(calculate_percentile(0.01f) == Percentile.TopOne);
		Unit.test(calculate_percentile(0.02f) == Percentile.TopTwo);
		Unit.test(calculate_percentile(0.03f) == Percentile.TopThree);
		Unit.test(calculate_percentile(0.10f) == Percentile.TopTen);
		Unit.test(calculate_percentile(0.25f) == Percentile.TopTwentyFive);
		Unit.test(calculate_percentile(0.50f) == Percentile.TopFifty);
		Unit.test(calculate_percentile(0.80f) == Percentile.TopEighty);
		Unit.test(calculate_percentile(0.90f) == Percentile.TopNinety);

		return true;
	}

	static bool unit_test_check_asset_bundle()
	{
		check_asset_bundle();
		Unit.test(IsAssetBundleOnDisk == AssetBundleManager.is_available_on_disk(AssetBundleType.Tournaments));

		return true;
	}

	static bool unit_test_claim_reward()
	{
		claim_reward();
		Unit.test(IsRewardClaimed == false);
		
		TournamentManager.assign_definition();

		CurrentPercentile = Percentile.TopOne;
		TournamentID = s_active_tournament_id = UNIT_TEST_ID;
		
		s_feature_state_server = s_feature_state = FeatureState.Concluding;
		
		claim_reward();
		Unit.test(IsRewardClaimed == true);

		return true;
	}

	static bool unit_test_find_available_lineage()
	{
		Unit.test(find_available_lineage() == LineageType.Earth);

		return true;
	}

	static bool unit_test_get_current_league()
	{
		Unit.test(get_current_league(LineageType.Invalid) == null);
		
		var league = get_current_league(LineageType.Earth);
		Unit.test(league != null);
		Unit.test(league.TierType == TierType.Bronze);
		Unit.test(league.SubTier == SubTier.One);
		
		return true;
	}

	static bool unit_test_get_date_cached()
	{
		Unit.test(get_date_cached(LineageType.Invalid) == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(get_date_cached(LineageType.Earth) == GameHelperTycoon.DEFAULT_DATE);

		return true;
	}

	static bool unit_test_get_income_per_second_max()
	{
		Unit.test(get_income_per_second_max(LineageType.Invalid) == 0.0);
		Unit.test(get_income_per_second_max(LineageType.Earth) == 0.0);
		
		return true;
	}


	static bool unit_test_get_percentile()
	{
		for(int j=0; j<EnumList.PERCENTILE.Length; ++j)
		{
			var key = EnumList.PERCENTILE[j];
			Unit.test(get_percentile(EnumCache.PERCENTILE[key]) == key);
		}

		return true;
	}

	static bool unit_test_get_percentile_above()
	{
		Unit.test(get_percentile_above(Percentile.Invalid) == Percentile.Invalid);
		Unit.test(get_percentile_above(Percentile.TopHundred) == Percentile.TopNinety);
		Unit.test(get_percentile_above(Percentile.TopNinety) == Percentile.TopEighty);
		Unit.test(get_percentile_above(Percentile.TopEighty) == Percentile.TopFifty);
		Unit.test(get_percentile_above(Percentile.TopFifty) == Percentile.TopTwentyFive);
		Unit.test(get_percentile_above(Percentile.TopTwentyFive) == Percentile.TopTen);
		Unit.test(get_percentile_above(Percentile.TopTen) == Percentile.TopThree);
		Unit.test(get_percentile_above(Percentile.TopThree) == Percentile.TopTwo);
		Unit.test(get_percentile_above(Percentile.TopTwo) == Percentile.TopOne);
		Unit.test(get_percentile_above(Percentile.TopOne) == Percentile.Invalid);

		return true;
	}

	static bool unit_test_get_percentile_below()
	{
		Unit.test(get_percentile_below(Percentile.Invalid) == Percentile.Invalid);
		Unit.test(get_percentile_below(Percentile.TopHundred) == Percentile.Invalid);
		Unit.test(get_percentile_below(Percentile.TopNinety) == Percentile.TopHundred);
		Unit.test(get_percentile_below(Percentile.TopEighty) == Percentile.TopNinety);
		Unit.test(get_percentile_below(Percentile.TopFifty) == Percentile.TopEighty);
		Unit.test(get_percentile_below(Percentile.TopTwentyFive) == Percentile.TopFifty);
		Unit.test(get_percentile_below(Percentile.TopTen) == Percentile.TopTwentyFive);
		Unit.test(get_percentile_below(Percentile.TopThree) == Percentile.TopTen);
		Unit.test(get_percentile_below(Percentile.TopTwo) == Percentile.TopThree);
		Unit.test(get_percentile_below(Percentile.TopOne) == Percentile.TopTwo);

		return true;
	}

	static bool unit_test_get_random_advisor()
	{
		TournamentManager.assign_definition();

		var advisor = get_random_advisor(Percentile.Invalid);
		Unit.test(advisor == null);
		advisor = get_random_advisor(Percentile.TopOne);
		Unit.test(advisor != null);
		Unit.test(advisor.UnlockType == AdvisorUnlockType.Tournament);

		return true;
	}

	static bool unit_test_get_reward()
	{
		TournamentManager.assign_definition();
				
		var reward = get_reward(Percentile.Invalid);
		Unit.test(reward == null);
		
		reward = get_reward(Percentile.TopOne);
		Unit.test(reward != null);
		Unit.test(reward.Percentile == Percentile.TopOne);

		reward = get_reward((TournamentLeauge)null, Percentile.TopOne);
		Unit.test(reward == null);
		
		var league = get_current_league(LineageType.Earth);
		reward = get_reward(LineageType.Invalid, league, Percentile.TopOne);
		Unit.test(reward == null);
		reward = get_reward(LineageType.Earth, league, Percentile.TopOne);
		Unit.test(reward != null);
		Unit.test(reward.Percentile == Percentile.TopOne);

		return true;
	}

	static bool unit_test_get_rewards()
	{
		TournamentManager.assign_definition();

		var rewards = get_rewards(null);
		Unit.test(rewards.is_null_or_empty() == true);
		
		var league = get_current_league(LineageType.Earth);
		rewards = get_rewards(league);
		Unit.test(rewards.is_null_or_empty() == false);

		return true;
	}

	/// <summary>
	/// Sets the boundaries one to four days ahead and compares each state's countdown within a 0.15
	/// second tolerance.
	/// </summary>
	static bool unit_test_get_seconds_until_state()
	{
		for(int i=0; i<EnumList.FEATURE_STATE.Length; ++i)
		{
			var state = EnumList.FEATURE_STATE[i];
			Unit.test(get_seconds_until_state(state) != new TimeSpan(days:365, hours:0, minutes:0, seconds:0).TotalSeconds);
		}		
		
		s_date_preview = Main.Date.AddDays(1);
		s_date_active = Main.Date.AddDays(2);
		s_date_concluding = Main.Date.AddDays(3);
		s_date_end = Main.Date.AddDays(4);
		
		Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Preview), new TimeSpan(days:1, hours:0, minutes:0, seconds:0).TotalSeconds, tolerance:0.15) == true);
		Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Active), new TimeSpan(days:2, hours:0, minutes:0, seconds:0).TotalSeconds, tolerance:0.15) == true);
		Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Concluding), new TimeSpan(days:3, hours:0, minutes:0, seconds:0).TotalSeconds, tolerance:0.15) == true);
		Unit.test(MathHelper.approximately(get_seconds_until_state(FeatureState.Invalid), new TimeSpan(days:4, hours:0, minutes:0, seconds:0).TotalSeconds, tolerance:0.15) == true);

		return true;
	}

	static bool unit_test_get_sub_id()
	{
		var friend = default(GCFacebookFriend);
		Unit.test(string.IsNullOrEmpty(get_sub_id(friend)));

		return true;
	}

	/// <summary>
	/// Adds the definition, enrollment, Concluding state and percentile one at a time, then marks
	/// the reward claimed, checking get_unclaimed_reward after each step.
	/// </summary>
	static bool unit_test_get_unclaimed_reward()
	{
		var reward = get_unclaimed_reward();
		Unit.test(reward == null);

		TournamentManager.assign_definition();
		reward = get_unclaimed_reward();
		Unit.test(reward == null);

		TournamentID = s_active_tournament_id = UNIT_TEST_ID;
		reward = get_unclaimed_reward();
		Unit.test(reward == null);

		s_feature_state_server = s_feature_state = FeatureState.Active;
		reward = get_unclaimed_reward();
		Unit.test(reward == null);
		
		s_feature_state_server = s_feature_state = FeatureState.Concluding;
		reward = get_unclaimed_reward();
		Unit.test(reward == null);

		CurrentPercentile = Percentile.TopOne;
		reward = get_unclaimed_reward();
		Unit.test(reward != null);

		IsRewardClaimed = true;
		reward = get_unclaimed_reward();
		Unit.test(reward == null);

		return true;
	}

	static bool unit_test_is_enroll_available()
	{
		Unit.test(is_enroll_available(LineageType.Invalid) == false);

		TournamentID = s_active_tournament_id = UNIT_TEST_ID;		
		Unit.test(is_enroll_available(LineageType.Invalid) == false);
		TournamentManager.assign_definition();
		Unit.test(is_enroll_available(LineageType.Invalid) == false);

		if (string.IsNullOrEmpty(PlayerManager.UserID))
		{
			Unit.test(is_enroll_available(LineageType.Invalid) == false);
		}
		
		TournamentID = string.Empty;

		Unit.test(is_enroll_available(LineageType.Invalid) == true);

		return true;
	}

	static bool unit_test_is_lineage_available()
	{
		Unit.test(is_lineage_available(LineageType.Invalid) == false);
		Unit.test(is_lineage_available(LineageType.Space) == false);
		Unit.test(is_lineage_available(LineageType.Jungle) == false);
		Unit.test(is_lineage_available(LineageType.Earth) == true);

		return true;
	}

	static bool unit_test_request_dates()
	{
		request_dates();
		Unit.test(s_time_of_request_dates == Main.CurrentTime);
		Unit.test(IsWaitingForServer == true);

		return true;
	}

	static bool unit_test_request_leaderboard()
	{
		request_leaderboard(null);
		Unit.test(s_friend_ids != null);
		Unit.test(s_time_of_request_leaderboard == Main.CurrentTime);
		Unit.test(IsWaitingForServer == true);
		
		return true;
	}

	static bool unit_test_request_current_percentile()
	{
		request_current_percentile(null);
		Unit.test(IsWaitingForServer == false);
		
		return true;
	}

	static bool unit_test_on_stop_all_coroutines()
	{
		Unit.test(s_coroutine_enrollment == null);
		Unit.test(s_coroutine_heartbeat == null);
		Unit.test(s_coroutine_setup == null);
		Unit.test(s_coroutine_update_state == null);

		return true;
	}

	static bool unit_test_assign_definition()
	{
		assign_definition();
		Unit.test(s_definition != null);
		
		s_definition = null;
		assign_definition(TournamentManager.Data.m_tournament_definitions.first());
		Unit.test(s_definition ==  TournamentManager.Data.m_tournament_definitions.first());

		return true;
	}

	static bool unit_test_assign_league()
	{
		assign_league();
		
		Unit.test(CurrentLeague != null);
		Unit.test(CurrentLeague.TierType == TierType.Bronze);
		Unit.test(CurrentLeague.SubTier == SubTier.One);

		return true;
	}

	static bool unit_test_build_contestant()
	{
		var contestant = build_contestant(null);
		Unit.test(contestant == null);
		
		contestant = build_contestant(UNIT_TEST_CONTESTANT_DATA);
		Unit.test(contestant != null);
		Unit.test(contestant.DisplayName == UNIT_TEST_CONTESTANT_NAME);
		Unit.test(contestant.Percentile == Percentile.TopOne);
		Unit.test(contestant.UniqueID == UNIT_TEST_CONTESTANT_ID);
		Unit.test(contestant.IncomePerSecond == UNIT_TEST_CONTESTANT_INCOME);
		
		return true;
	}

	/// <summary>
	/// Null lists and null entries give empty results; three valid entries give a non-empty list.
	/// </summary>
	static bool unit_test_build_contestants()
	{
		var list = build_contestants(null);
		Unit.test(list.is_null_or_empty() == true);

		var data = new List<object>();
		data.Add(null);
		data.Add(null);
		data.Add(null);

		list = build_contestants(data);
		Unit.test(list.is_null_or_empty() == true);

		data = new List<object>();
		data.Add(UNIT_TEST_CONTESTANT_DATA);
		data.Add(UNIT_TEST_CONTESTANT_DATA);
		data.Add(UNIT_TEST_CONTESTANT_DATA);

		list = build_contestants(data);
		Unit.test(list.is_null_or_empty() == false);

		return true;
	}

	static bool unit_test_build_friend_ids()
	{
		build_friend_ids();
		Unit.test(s_friend_ids.Length == GCFacebookManager.Instance.FriendIds.Count);

		return true;
	}

	static bool unit_test_clear_data()
	{
		s_definition = TournamentManager.Data.m_tournament_definitions.first();
		s_feature_state = FeatureState.Active;
		s_feature_state_previous = FeatureState.Preview;
		s_out_of_sync_multiplier = 5.0;

		ActiveLineage = LineageType.Earth;
		CurrentPercentile = Percentile.TopOne;
		IsRewardClaimed = true;
		PreviousFriendIndex = 3;
		PreviousPercentile = Percentile.TopFifty;
		TournamentID = UNIT_TEST_ID;
		TournamentPending = UNIT_TEST_ID;

		clear_data(false);

		Unit.test(s_definition == null);
		Unit.test(s_feature_state == FeatureState.Invalid);
		Unit.test(s_feature_state_previous == FeatureState.Invalid);
		Unit.test(s_out_of_sync_multiplier == 1.0);
		Unit.test(ActiveLineage == LineageType.Invalid);
		Unit.test(CurrentPercentile == Percentile.Invalid);
		Unit.test(IsRewardClaimed == false);
		Unit.test(PreviousFriendIndex == DEFAULT_FRIEND_INDEX);
		Unit.test(PreviousPercentile == Percentile.TopHundred);
		Unit.test(TournamentID == string.Empty);
		Unit.test(TournamentPending == string.Empty);

		return true;
	}

	static bool unit_test_clear_dates()
	{
		s_date_active = Main.Date;
		s_date_preview = Main.Date;
		s_date_concluding = Main.Date;
		s_date_scoring = Main.Date;
		s_date_end = Main.Date;

		clear_dates();

		Unit.test(s_date_active == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_preview == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_concluding == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_scoring == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(s_date_end == GameHelperTycoon.DEFAULT_DATE);
		
		return true;
	}
	
	/// <summary>
	/// Enrollment takes effect only once the server id matches and both states are Active.
	/// </summary>
	static bool unit_test_enroll()
	{
		enroll(string.Empty);
		Unit.test(IsEnrolled == false);
		
		enroll(UNIT_TEST_ID);
		Unit.test(IsEnrolled == false);

		s_active_tournament_id = UNIT_TEST_ID;
		enroll(UNIT_TEST_ID);
		Unit.test(IsEnrolled == false);

		s_feature_state_server = s_feature_state = FeatureState.Active;
		enroll(UNIT_TEST_ID);
		Unit.test(IsEnrolled == true);

		return true;
	}

	static bool unit_test_find_friend()
	{
		Unit.test(find_friend(UNIT_TEST_ID) == null);

		return true;
	}

	static bool unit_test_parse_leaderboard()
	{
		Unit.test(() => { parse_leaderboard(null); });

		return true;
	}

	/// <summary>
	/// A null results object, an empty one and a valid percentile are fed through parse_results in
	/// turn.
	/// </summary>
	static bool unit_test_parse_results()
	{
		var response = new Dictionary<string, object>
		{
			{ KEY_RESULTS, null },
		};

		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentGetPercentile, response);
		server_call.debug_set_response_data(response);
		parse_results(server_call);
		Unit.test(CurrentPercentile == Percentile.Invalid);

		response[KEY_RESULTS] = new Dictionary<string, object>();
		parse_results(server_call);
		Unit.test(CurrentPercentile == Percentile.Invalid);

		response[KEY_RESULTS] = new Dictionary<string, object>
		{
			{ KEY_PERCENTILE, EnumCache.PERCENTILE[Percentile.TopOne] },
		};

		parse_results(server_call);
		Unit.test(CurrentPercentile == Percentile.TopOne);

		return true;
	}

	static bool unit_test_post_income()
	{
		post_income();
		Unit.test(IsWaitingForServer == true);

		return true;
	}

	/// <summary>
	/// Calls process_out_of_sync with and without a state mismatch and checks IsWaitingForServer
	/// after each call.
	/// </summary>
	static bool unit_test_process_out_of_sync()
	{
		process_out_of_sync();
		Unit.test(IsWaitingForServer == false);

		s_out_of_sync_multiplier = 1.0;
		process_out_of_sync();
		Unit.test(IsWaitingForServer == false);

		s_feature_state = global::FeatureState.Preview;
		s_feature_state_server = global::FeatureState.Concluding;
		process_out_of_sync();
		Unit.test(IsWaitingForServer == true);

		return true;
	}

	static bool unit_test_send_enrollment()
	{
		send_enrollment();
		Unit.test(IsWaitingForServer == false);

		TournamentPending = s_active_tournament_id = UNIT_TEST_ID;
		send_enrollment();
		Unit.test(IsWaitingForServer == true);

		return true;
	}

	/// <summary>
	/// Only a call with both a payload and a callback is sent and counted as outstanding.
	/// </summary>
	static bool unit_test_send_server_call()
	{
		send_server_call(RESTfulActionType.TournamentGetState, null, null);
		Unit.test(IsWaitingForServer == false);
		
		send_server_call(RESTfulActionType.TournamentGetState, new Dictionary<string, object>(), null);
		Unit.test(IsWaitingForServer == false);
		
		send_server_call(RESTfulActionType.TournamentGetState, null, on_get_tournament_state_result);
		Unit.test(IsWaitingForServer == false);

		send_server_call(RESTfulActionType.TournamentGetState, new Dictionary<string, object>(), on_get_tournament_state_result);
		Unit.test(IsWaitingForServer == true);

		return true;
	}

	/// <summary>
	/// Moves the dates across each band with the server state set to match and checks the resulting
	/// state and scheduled coroutines.
	/// </summary>
	static bool unit_test_update_state()
	{
		update_state();
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		assign_definition();
		update_state();
		Unit.test(FeatureState == global::FeatureState.Invalid);

		Unit.test(s_coroutine_update_state == null);
		Unit.test(s_coroutine_heartbeat == null);
		
		s_feature_state_server = global::FeatureState.Preview;
		s_date_preview = Main.Date.Subtract(new TimeSpan(1, 0, 0, 0));
		s_date_active = s_date_preview.AddDays(2);
		update_state();
		Unit.test(FeatureState == global::FeatureState.Preview);
		Unit.test(s_coroutine_update_state != null);
		
		s_feature_state_server = global::FeatureState.Active;
		s_date_preview = Main.Date.Subtract(new TimeSpan(2, 0, 0, 0));
		s_date_active = s_date_preview.AddDays(1);
		s_date_scoring = s_date_active.AddDays(2);
		update_state();
		Unit.test(FeatureState == global::FeatureState.Active);
		Unit.test(s_coroutine_update_state != null);
		Unit.test(s_coroutine_heartbeat != null);
		
		s_feature_state_server = global::FeatureState.Scoring;
		s_date_preview = Main.Date.Subtract(new TimeSpan(3, 0, 0, 0));
		s_date_active = s_date_preview.AddDays(1);
		s_date_scoring = s_date_active.AddDays(1);
		s_date_concluding = s_date_scoring.AddDays(2);
		update_state();
		Unit.test(FeatureState == global::FeatureState.Scoring);
		Unit.test(s_coroutine_update_state != null);
		
		s_feature_state_server = global::FeatureState.Concluding;
		s_date_preview = Main.Date.Subtract(new TimeSpan(4, 0, 0, 0));
		s_date_active = s_date_preview.AddDays(1);
		s_date_scoring = s_date_active.AddDays(1);
		s_date_concluding = s_date_scoring.AddDays(1);
		s_date_end = s_date_concluding.AddDays(2);
		update_state();
		Unit.test(FeatureState == global::FeatureState.Concluding);
		Unit.test(s_coroutine_update_state != null);
		
		s_feature_state_server = global::FeatureState.Invalid;
		s_date_preview = Main.Date.Subtract(new TimeSpan(5, 0, 0, 0));
		s_date_active = s_date_preview.AddDays(1);
		s_date_scoring = s_date_active.AddDays(1);
		s_date_concluding = s_date_scoring.AddDays(1);
		s_date_end = s_date_concluding.AddDays(1);
		update_state();
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		return true;
	}

	/// <summary>
	/// Null, wrong types and calls with no response are rejected; a call with response data is
	/// returned as is.
	/// </summary>
	static bool unit_test_validate_response()
	{
		Unit.test(validate_response(null) == null);
		Unit.test(validate_response(new List<string>()) == null);
		
		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentGetState, new Dictionary<string, object>());
		Unit.test(validate_response(server_call) == null);
		
		server_call.debug_set_response_data(new Dictionary<string, object>());
		Unit.test(validate_response(server_call) == server_call);

		return true;
	}

	static bool unit_test_setup_coroutine()
	{
		return true;
	}

	static bool unit_test_heartbeat_coroutine()
	{
		return true;
	}

	/// <summary>
	/// Feeds null, wrong types, an empty token and a valid token through on_enroll_result, then
	/// sets the pending and server ids before the last call.
	/// </summary>
	static bool unit_test_on_enroll_result()
	{
		assign_definition();
		s_feature_state_server = s_feature_state = FeatureState.Active;
		
		on_enroll_result(null);
		Unit.test(IsEnrolled == false);
		
		on_enroll_result(new List<string>());
		Unit.test(IsEnrolled == false);
		
		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentEnroll, new Dictionary<string, object>());
		server_call.debug_set_response_data(new Dictionary<string, object>
		{
			{ KEY_TOURNAMENT_ID,string.Empty},
		});
		
		on_enroll_result(server_call);
		Unit.test(IsEnrolled == false);
		
		server_call.debug_set_response_data(new Dictionary<string, object>
		{
			{ KEY_TOURNAMENT_ID, UNIT_TEST_ID},
		});
		
		on_enroll_result(server_call);
		Unit.test(IsEnrolled == false);
		
		TournamentPending = s_active_tournament_id = UNIT_TEST_ID;
		on_enroll_result(server_call);
		Unit.test(IsEnrolled == true);

		return true;
	}

	/// <summary>
	/// Fills the tournament fields one by one; the state stays Invalid until all seven are present.
	/// </summary>
	static bool unit_test_on_get_tournament_state_result()
	{
		assign_definition();
		
		on_get_tournament_state_result(null);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentGetState, new Dictionary<string, object>());
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		var tournament = new Dictionary<string, object>
		{
			{ KEY_TOURNAMENT_ID, UNIT_TEST_ID},
		};
		
		server_call.debug_set_response_data(new Dictionary<string, object>
		{
			{ KEY_TOURNAMENT_ID, UNIT_TEST_ID},
			{ KEY_TOURNAMENT, tournament},
		});
		
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		var date = Main.Date.Subtract(new TimeSpan(1, 0, 0, 0));
		tournament[KEY_DATE_PREVIEW] = date.ToShortDateString();
		
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		tournament[KEY_DATE_ACTIVE] = date.AddDays(2).ToShortDateString();
		
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		tournament[KEY_DATE_SCORING] = date.AddDays(3).ToShortDateString();
		
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		tournament[KEY_DATE_CONCLUDING] = date.AddDays(4).ToShortDateString();
		
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		tournament[KEY_DATE_END] = date.AddDays(5).ToShortDateString();
		
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		tournament[KEY_STATE] = EnumCache.FEATURE_STATE[FeatureState.Preview];
		on_get_tournament_state_result(server_call);
		Unit.test(FeatureState == global::FeatureState.Preview);
		
		return true;
	}

	static bool unit_test_on_post_income_result()
	{
		assign_definition();
		
		on_post_income_result(null);
		Unit.test(CurrentPercentile == Percentile.Invalid);
		
		var response = new Dictionary<string, object>
		{
			{ KEY_RESULTS, null },
		};

		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentPostIncome, response);
		server_call.debug_set_response_data(response);
		response[KEY_RESULTS] = new Dictionary<string, object>
		{
			{ KEY_PERCENTILE, EnumCache.PERCENTILE[Percentile.TopOne] },
		};
		
		on_post_income_result(server_call);
		Unit.test(CurrentPercentile == Percentile.TopOne);

		return true;
	}

	static bool unit_test_on_request_current_percentile_result()
	{
		assign_definition();
		
		on_request_current_percentile_result(null);
		Unit.test(CurrentPercentile == Percentile.Invalid);

		var response = new Dictionary<string, object>
		{
			{ KEY_RESULTS, null },
		};
		
		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentGetPercentile, response);
		server_call.debug_set_response_data(response);
		response[KEY_RESULTS] = new Dictionary<string, object>
		{
			{ KEY_PERCENTILE, EnumCache.PERCENTILE[Percentile.TopOne] },
		};
		
		on_request_current_percentile_result(server_call);
		Unit.test(CurrentPercentile == Percentile.TopOne);

		return true;
	}

	/// <summary>
	/// Captures the callback's leaderboard and checks that the friends, neighbours, above and below
	/// parts are all parsed from one reply.
	/// </summary>
	static bool unit_test_on_request_leaderboard_result()
	{
		var leaderboard = default(TournamentLeaderboard);
		on_request_leaderboard_callback = (l) => {leaderboard = l;};
		
		assign_definition();
		
		on_request_leaderboard_result(null);
		Unit.test(leaderboard == null);
		
		var server_call = new RESTfulServerCall(RESTfulActionType.TournamentGetLeaderboard, new Dictionary<string, object>());
		server_call.debug_set_response_data(new Dictionary<string, object>
		{
			{ KEY_FRIENDS, 	new List<object> { UNIT_TEST_CONTESTANT_DATA } 														},

			{ KEY_GLOBAL,  	new Dictionary<string, object>{
				{ KEY_NEIGHBORS, new List<object> { UNIT_TEST_CONTESTANT_DATA }},
				{ KEY_ABOVE, UNIT_TEST_CONTESTANT_DATA},
				{ KEY_BELOW, UNIT_TEST_CONTESTANT_DATA},}},
		});
		
		on_request_leaderboard_result(server_call);
		Unit.test(leaderboard != null);
		Unit.test(leaderboard.IsGlobalEmpty == false);
		Unit.test(leaderboard.ContestantAbove.DisplayName == UNIT_TEST_CONTESTANT_NAME);
		Unit.test(leaderboard.ContestantBelow.DisplayName == UNIT_TEST_CONTESTANT_NAME);

		return true;
	}

	static bool unit_test_on_advisor_activated_listener()
	{
		Unit.test(() => { on_advisor_activated_listener(LineageType.Invalid, 0, null, null); });
		
		return true;
	}

	static bool unit_test_on_bundle_load_succeeded_listener()
	{
		on_bundle_load_succeeded_listener(string.Empty, null);
		Unit.test(FeatureState == global::FeatureState.Invalid);
		
		return true;
	}

	static bool unit_test_on_franchise_income_changed_listener()
	{
		var franchise = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
		on_franchise_income_changed_listener(null);
		Unit.test(IncomePerSecondMax == 0.0);

		TournamentID = s_active_tournament_id = UNIT_TEST_ID;
		on_franchise_income_changed_listener(null);
		Unit.test(IncomePerSecondMax == 0.0);

		s_feature_state_server = s_feature_state = FeatureState.Active;
		on_franchise_income_changed_listener(null);
		Unit.test(IncomePerSecondMax == 0.0);

		assign_definition();
		on_franchise_income_changed_listener(franchise);
		Unit.test(IncomePerSecondMax == BuildingManager.IncomePerSecond);

		return true;
	}

	static bool unit_test_on_friends_loaded_listener()
	{
		on_friends_loaded_listener();
		Unit.test(s_friend_ids.Length == GCFacebookManager.Instance.FriendIds.Count);

		return true;
	}

	static bool unit_test_on_player_prestige_start_listener()
	{
		on_player_prestige_start_listener(reset:false);
		Unit.test(s_income_before_prestige == 0.0);

		on_player_prestige_start_listener(reset:true);
		Unit.test(s_income_before_prestige == 0.0);

		assign_definition();
		on_player_prestige_start_listener(reset:true);
		Unit.test(s_income_before_prestige == BuildingManager.IncomePerSecond);

		return true;
	}

	/// <summary>
	/// Enrollment is sent only once a definition and a server id exist.
	/// </summary>
	static bool unit_test_on_player_prestige_complete_listener()
	{
		on_player_prestige_complete_listener(is_reset:false, currency_prestige_delta:null);
		Unit.test(IsWaitingForServer == false);

		on_player_prestige_complete_listener(is_reset:true, currency_prestige_delta:null);
		Unit.test(IsWaitingForServer == false);

		assign_definition();
		s_active_tournament_id = UNIT_TEST_ID;
		on_player_prestige_complete_listener(is_reset:true, currency_prestige_delta:null);
		Unit.test(IsWaitingForServer == true);

		return true;
	}

	static bool unit_test_on_tap_streak_complete_listener()
	{
		on_tap_streak_complete_listener(0.0);
		Unit.test(IncomePerSecondMax == 0.0);

		var peak = UNIT_TEST_CONTESTANT_INCOME;
		on_tap_streak_complete_listener(peak);
		Unit.test(IncomePerSecondMax == 0.0);

		TournamentID = s_active_tournament_id = UNIT_TEST_ID;
		on_tap_streak_complete_listener(peak);
		Unit.test(IncomePerSecondMax == 0.0);

		s_feature_state_server = s_feature_state = FeatureState.Active;
		on_tap_streak_complete_listener(peak);
		Unit.test(IncomePerSecondMax == 0.0);

		assign_definition();
		on_tap_streak_complete_listener(peak);
		Unit.test(IncomePerSecondMax == peak);

		return true;
	}

	static bool unit_test_on_game_unpause_listener()
	{
		on_game_unpause_listener();
		Unit.test(FeatureState == global::FeatureState.Invalid);

		return true;
	}
	# endregion

	/// <summary>
	/// Removes before adding so that repeated registration never subscribes twice.
	/// </summary>
	static void unit_test_add_listener()
	{
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}

	static void unit_test_clear_ab_variables()
	{}
	
	static void unit_test_set_ab_variables()
	{}
	
	/// <summary>
	/// Resets statics before each unit test: stops coroutines, clears saved tournament data without
	/// raising the change event, resets dates and the bundle flag, and clears the fields clear_data
	/// leaves alone.
	/// </summary>
	static void on_unit_test_start_listener()
	{
		TournamentManager.stop_all_coroutines();
		TournamentManager.clear_data(true);
		TournamentManager.clear_dates();
		TournamentManager.check_asset_bundle();

		s_active_tournament_id = string.Empty;
		s_income_before_prestige = 0.0;
		s_server_call_counter = 0;
	}
	#endregion
}
