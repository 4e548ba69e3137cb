/*
 * Decides when interstitial ads are requested, which revenue channel serves each one, and what
 * cooldowns and frequency caps limit them, using AB-test values from ABVariables and timestamps
 * saved through SaveSystem. Awake groups the child InternalInterstitialSetting components by type,
 * and setup then builds a white list and a lazy alias function for each placement before
 * subscribing to game and AdSystem events. Game events call queue_interstitial, and a one-second
 * coroutine drains that queue through request_interstitial. request_interstitial turns a placement
 * into a channel-suffixed alias with generate_placement_alias and asks AdSystem to cache it. The
 * load, display, fail and dismiss callbacks then move the alias from pending to active to cleared
 * and update the saved cooldown and cap times. A second endless coroutine counts idle seconds and
 * queues an Idle placement, and a coarse-location permission request is interleaved with these
 * steps and blocks interstitials while it is open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Every member is static, so state survives across scenes and is shared by all callers. The
/// MonoBehaviour instance is needed only for Awake, which reads the child settings, and as the host
/// for coroutines.
/// </summary>
public class AdManager : MonoBehaviourSingletonTycoon<AdManager>
{
	#region Constants
	/// <summary>
	/// Passed to the building and tap timed-multiplier expiry checks in
	/// IsExternalInterstitialPossible. When either multiplier is within this threshold of expiring,
	/// external interstitials are held back.
	/// </summary>
	private const double EXTERNAL_INTERSTITIAL_TIMED_MULTIPLIER_EXPIRATION_THRESHOLD = 300.0;
	private const string INTERNAL = "Internal";
	/// <summary>
	/// Used only as the initial capacity of the debug transaction list. The list can still grow
	/// past it.
	/// </summary>
	private const int MAX_INTERSTITIAL_TRANSACTIONS_TRACKED = 10;
	private const int MAX_PERMISSION_REQUESTS = 2;
	private const string PLACEMENT_ALIAS_DEFAULT = "default";
	private const string PLACEMENT_ALIAS_PREFIX_IRON_SOURCE = "IronSource_";
	private const string PLACEMENT_SUFFIX_EXTERNAL = "_External";
	private const string PLACEMENT_SUFFIX_INTERNAL = "_Internal";
	/// <summary>
	/// These strings are the persisted SaveSystem keys. Renaming one makes existing players read
	/// the default of 0 again for that value.
	/// </summary>
	private const string SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIMES_SHOWN = "AdManager::ExternalFrequencyCapTimesShown";
	private const string SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIME = "AdManager::ExternalFrequencyCapTime";
	private const string SAVE_KEY_INTERNAL_FREQUENCY_CAP_TIMES_SHOWN = "AdManager::InternalFrequencyCapTimesShown";
	private const string SAVE_KEY_INTERNAL_FREQUENCY_CAP_TIME = "AdManager::InternalFrequencyCapTime";
	private const string SAVE_KEY_LAST_EXTERNAL_INTERSTITIAL_TIME = "AdManager::LastExternalInterstitialTime";
	private const string SAVE_KEY_LAST_HOUSE_TAP_INTERSTITIAL_TIME = "AdManager::LastHouseTapInterstitialTime";
	private const string SAVE_KEY_LAST_COURSE_LOCATION_REQUEST_TIME = "AdManager::LastCourseLocationRequestTime";
	private const string SAVE_KEY_LAST_INTERSTITIAL_TIME = "AdManager::LastInterstitialTime";
	private const string SAVE_KEY_LAST_CURRENCY_PREMIUM_SPENT_TIME = "AdManager::LastCurrencyPremiumSpentTime";
	private const string SAVE_KEY_NUM_COARSE_LOCATION_REQUESTS = "AdManager::NumCorseLocationRequests";
	#endregion // Constants
	
	#region Fields
	/// <summary>
	/// Set when AdSystem reports an interstitial displayed and cleared on dismiss. While it is
	/// non-null, the idle coroutine stops counting.
	/// </summary>
	private static string s_active_placement_alias = null;
	/// <summary>
	/// Rebuilt in setup from INTERSTITIALS_INTERNAL_CHANNEL_WEIGHTS. get_random_channel only
	/// considers channels that have an entry here, so an active channel with no entry can never be
	/// rolled.
	/// </summary>
	private static List<RevenueChannelWeight> s_channel_weight = new List<RevenueChannelWeight>();
	/// <summary>
	/// Handle of the running queue-processing coroutine. queue_interstitial starts a new one only
	/// while this is null, and the coroutine resets it to null when the queue runs dry.
	/// </summary>
	private static Coroutine s_coroutine_request = null;
	/// <summary>
	/// The first incomplete debug transaction for the placement being requested.
	/// debug_add_interstitial_transaction_item writes to it.
	/// </summary>
	private static InterstitialTransaction s_current_transaction = null;
	private static string s_debug_status_idle = null;
	/// <summary>
	/// Counts whole seconds of idleness. The idle coroutine adds 1 per tick, and any touch or
	/// successful request_interstitial resets it to 0.
	/// </summary>
	private static float s_idle_counter = 0f;
	/// <summary>
	/// Filled in Awake by interstitial type. setup_interstitial_white_list can only resolve
	/// internal entries whose type has a list here, so Awake must run before setup.
	/// </summary>
	private static Dictionary<InternalInterstitialType, List<InternalInterstitialSetting>> s_internal_interstitial_settings = new Dictionary<InternalInterstitialType, List<InternalInterstitialSetting>>();
	/// <summary>
	/// One white list per placement, built in setup_internal_interstitials.
	/// generate_placement_alias indexes it directly, so a placement with no entry makes that call
	/// throw.
	/// </summary>
	private static Dictionary<InterstitialPlacement, InterstitialPlacementWhiteList> s_interstitial_white_list = new Dictionary<InterstitialPlacement, InterstitialPlacementWhiteList>();
	/// <summary>
	/// The start and end of the random cooldown range. Both at 0 means the range has not been
	/// parsed yet.
	/// </summary>
	private static int s_interstitial_cooldown_range_end = 0;
	private static int s_interstitial_cooldown_range_start = 0;
	/// <summary>
	/// Maps each placement to a closure that generates its alias when called. The alias is
	/// therefore chosen with the cooldowns and weights in force at request time, not at setup.
	/// </summary>
	private static Dictionary<InterstitialPlacement, Func<string>> s_interstitial_placement_alias_table = new Dictionary<InterstitialPlacement, Func<string>>(30);
	/// <summary>
	/// Placements waiting to be requested. Duplicates are rejected by queue_interstitial, and the
	/// list order decides which placement is tried first.
	/// </summary>
	private static List<InterstitialPlacement> s_interstitial_queue = new List<InterstitialPlacement>();
	/// <summary>
	/// True from the moment check_permissions asks for coarse location until a granted or denied
	/// callback for that permission arrives. IsInterstitialPossible returns false while it is set.
	/// </summary>
	private static bool s_is_requesting_permission = false;
	/// <summary>
	/// Non-null only during the quit flow. Both possibility checks return true early when it is
	/// set, so the quit interstitial skips the UI-state gates.
	/// </summary>
	private static Action s_on_quit_cancelled = null;
	/// <summary>
	/// Aliases requested from AdSystem but not yet displayed or failed. The loaded callback only
	/// shows aliases found here, and the idle coroutine pauses while any are waiting.
	/// </summary>
	private static List<string> s_pending_placement_aliases = new List<string>(3);
	private static List<InterstitialTransaction> s_interstitial_transaction = new List<InterstitialTransaction>(MAX_INTERSTITIAL_TRANSACTIONS_TRACKED);
	#endregion // Fields
	
	#region Properties
	/// <summary>
	/// Records the placement name of the most recent request or quit. It is set before AdSystem is
	/// asked to cache or show anything.
	/// </summary>
	public static string LastPlacementName { get; private set; }
	public static List<InterstitialTransaction> DebugInterstitialTransaction { get { return s_interstitial_transaction; } }
	public static string DebugStatusIdle { get { return s_debug_status_idle; } }
	/// <summary>
	/// Counts interstitials dismissed inside the current external cap window.
	/// on_interstitial_dismissed_listener resets it to 1 when a new window opens.
	/// </summary>
	public static int ExternalFrequencyCapInterstitialsShownCount
	{
		get { return SaveSystem.get_int(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIMES_SHOWN, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIMES_SHOWN, value); }
	}
	public static double ExternalFrequencyCapTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_EXTERNAL_FREQUENCY_CAP_TIME, value); }
	}
	/// <summary>
	/// Clamped at 0. For example, a cap time of 1200 and a current time of 1000 gives 200, and a
	/// current time of 1500 gives 0.
	/// </summary>
	public static double ExternalFrequencyCapSecondsRemaining { get { return Math.Max(0.0, ExternalFrequencyCapTime - Main.CurrentTime); } }
	public static int InternalFrequencyCapInterstitialsShownCount
	{
		get { return SaveSystem.get_int(SAVE_KEY_INTERNAL_FREQUENCY_CAP_TIMES_SHOWN, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_INTERNAL_FREQUENCY_CAP_TIMES_SHOWN, value); }
	}
	public static double InternalFrequencyCapTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_INTERNAL_FREQUENCY_CAP_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_INTERNAL_FREQUENCY_CAP_TIME, value); }
	}
	public static double InternalFrequencyCapSecondsRemaining { get { return Math.Max(0.0, InternalFrequencyCapTime - Main.CurrentTime); } }
	/// <summary>
	/// For example, with an idle cooldown of 90 and a counter of 30, this gives 60. Once the
	/// counter reaches 90 or more, it stays at 0.
	/// </summary>
	public static float IdleInterstitialSecondsRemaining { get { return Mathf.Max(ABVariables.INTERSTITIALS_COOLDOWN_IDLE.Value - s_idle_counter, 0); } }
	/// <summary>
	/// Returns true only for the IAP banner variant, and only for players who have not bought an
	/// IAP product. An empty variant or any other variant means no banner.
	/// </summary>
	public static bool IsBannerAdPossible
	{
		get
		{
			if (string.IsNullOrEmpty(ABVariables.BANNER_ADS_VARIANT.Value))
				return false;
			if (ABVariables.BANNER_ADS_VARIANT.Value == EnumCache.BANNER_AD_VARIANT[BannerAdVariant.IAP])
				return !ProductManager.HasPurchasedProductIAP;
			return false;
		}
	}
	/// <summary>
	/// True while fewer seconds than INTERSTITIALS_COOLDOWN_EXTERNAL have passed since the last
	/// external event. A saved time in the future clamps the elapsed time to 0, so that case also
	/// counts as on cooldown.
	/// </summary>
	public static bool IsExternalInterstitialOnCooldown
	{
		get
		{
			if (SecondsSinceLastExternalInterstitial < ABVariables.INTERSTITIALS_COOLDOWN_EXTERNAL.Value)
				return true;
			return false;
		}
	}
	/// <summary>
	/// A negative limit disables the cap. Otherwise the cap is reached when the window has not
	/// expired and the shown count is at or above the limit. For example, with a limit of 3, a
	/// window 100 s from ending and a count of 3, it is capped, and with a count of 2 it is not.
	/// </summary>
	public static bool IsExternalInterstitialCappedOut
	{
		get 
		{
			bool capped_out =	(ABVariables.INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_LIMIT.Value >= 0) &&
								(ExternalFrequencyCapSecondsRemaining > 0) &&
								(!(ExternalFrequencyCapInterstitialsShownCount < ABVariables.INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_LIMIT.Value));	
			if (!capped_out)
				return false;
			return true;
		}
	}
	/// <summary>
	/// The checks run in order. The editor, level, IAP and frequency-cap gates apply even in the
	/// quit flow, while a pending quit callback skips the tutorial, first-session and multiplier
	/// gates that follow.
	/// </summary>
	public static bool IsExternalInterstitialPossible
	{
		get
		{
			if (Application.isEditor)
				return false;
			if (PlayerManager.Level < ABVariables.INTERSTITIALS_REQUIRED_LEVEL_EXTERNAL.Value)
				return false;
			if (ProductManager.HasPurchasedProductIAP)
				return false;
			if (IsExternalInterstitialCappedOut)
				return false;
			if (s_on_quit_cancelled != null)
				return true;
			if (TutorialManager.is_ui_busy(true, true))
				return false;
			// In the player's first session, externals stay off for the first 1800 seconds (30
			// minutes) of play.
			if (Main.IsFirstSession && Main.SecondsInGame < 60.0 * 30.0)
				return false;
			if (BuildingManager.is_timed_multiplier_expiring(KingdomManager.ActiveIncomeMultipler, EXTERNAL_INTERSTITIAL_TIMED_MULTIPLIER_EXPIRATION_THRESHOLD))
				return false;
			if (TapManager.is_timed_multiplier_expiring(KingdomManager.ActiveLineage, EXTERNAL_INTERSTITIAL_TIMED_MULTIPLIER_EXPIRATION_THRESHOLD))
				return false;
			return true;
		}
	}
	/// <summary>
	/// Same rule as IsExternalInterstitialCappedOut, but using the internal cap limit, window time
	/// and count.
	/// </summary>
	public static bool IsInternalInterstitialCappedOut
	{
		get 
		{
			bool capped_out =	(ABVariables.INTERSTITIALS_INTERNAL_FREQUENCY_CAP_LIMIT.Value >= 0) &&
								(InternalFrequencyCapSecondsRemaining > 0) &&
								(!(InternalFrequencyCapInterstitialsShownCount < ABVariables.INTERSTITIALS_INTERNAL_FREQUENCY_CAP_LIMIT.Value));	
			if (!capped_out)
				return false;
			return true;
		}
	}
	/// <summary>
	/// These are general gates shared by every channel. Once the quit callback is set, the later
	/// gameplay checks are skipped so the quit interstitial can still appear from any screen.
	/// </summary>
	public static bool IsInterstitialPossible
	{
		get
		{
			if (!ABVariables.INTERSTITIALS_ENABLED.Value)
				return false;
			if (UIManager.IsWebRedirectActive)
				return false;
			if (TapjoyAdapter.IsViewShowing)
				return false;
			if (s_on_quit_cancelled != null)
				return true;
			if (GameplayAutomation.IsActive)
				return false;
			if (TutorialManager.is_any_active())
				return false;
			// Blocks interstitials for 5 seconds after any tutorial was shown or dismissed.
			if (Time.time - TutorialBase.get_time_show<TutorialBase>() < 5.0f)
				return false;
			if (Time.time - TutorialBase.get_time_dismiss<TutorialBase>() < 5.0f)
				return false;
			// Interstitials are only possible while ScreenMap is the active screen.
			if (!ScreenManager.is_active<ScreenMap>())
				return false;
			if (PopupManager.is_any_active())
				return false;
			if (LuckyEventManager.SecondsRemaining > 0)
				return false;
			if (PlayerManager.IsPrestigeOccurring)
				return false;
			// Keeps an interstitial from appearing on top of the system permission prompt.
			if (s_is_requesting_permission)
				return false;
			return true;
		}
	}
	/// <summary>
	/// Holds the time of the last external event. on_interstitial_displayed_listener, the failed
	/// listener and the dismissed listener can push it one second ahead of the current time.
	/// </summary>
	public static double LastExternalInterstitialTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_LAST_EXTERNAL_INTERSTITIAL_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_LAST_EXTERNAL_INTERSTITIAL_TIME, value); }
	}
	/// <summary>
	/// Written on every dismiss, internal or external, so it tracks the end of the latest
	/// interstitial of any kind.
	/// </summary>
	public static double LastInterstitialTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_LAST_INTERSTITIAL_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_LAST_INTERSTITIAL_TIME, value); }
	}
	public static double LastHouseTapInterstitialTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_LAST_HOUSE_TAP_INTERSTITIAL_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_LAST_HOUSE_TAP_INTERSTITIAL_TIME, value); }
	}
	public static double LastCurrencyPremiumSpentTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_LAST_CURRENCY_PREMIUM_SPENT_TIME, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_LAST_CURRENCY_PREMIUM_SPENT_TIME, value); }
	}
	public static List<string> PendingPlacementAliases { get { return s_pending_placement_aliases; } }
	/// <summary>
	/// Each SecondsSince property clamps to 0, so a timestamp in the future reads as "just
	/// happened" rather than as a negative value.
	/// </summary>
	public static double SecondsSinceLastExternalInterstitial { get { return Math.Max(0.0, Main.CurrentTime - LastExternalInterstitialTime); } }
	public static double SecondsSinceLastHouseTapInterstitial { get { return Math.Max(0.0, Main.CurrentTime - LastHouseTapInterstitialTime); } }
	public static double SecondsSinceLastInterstitial { get { return Math.Max(0.0, Main.CurrentTime - LastInterstitialTime); } }
	public static double SecondsSinceLastCurrencyPremiumSpent { get { return Math.Max(0.0, Main.CurrentTime - LastCurrencyPremiumSpentTime); } }
	private static double LastCourseLocationRequestTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_LAST_COURSE_LOCATION_REQUEST_TIME, 0.0); }
		set { SaveSystem.set_double(SAVE_KEY_LAST_COURSE_LOCATION_REQUEST_TIME, value); }
	}
	/// <summary>
	/// Persisted so that the MAX_PERMISSION_REQUESTS limit holds across sessions.
	/// </summary>
	private static int NumCourseLocationRequests
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_COARSE_LOCATION_REQUESTS, 0); }
		set { SaveSystem.set_int(SAVE_KEY_NUM_COARSE_LOCATION_REQUESTS, value); }
	}
	public static double SecondsSinceLastCourseLocationRequest { get { return Math.Max(0.0, Main.CurrentTime - LastCourseLocationRequestTime); } }
	#endregion // Properties
	
	#region Methods
	/// <summary>
	/// The Conditional attributes remove calls to this method unless UNITY_EDITOR or DEBUG is
	/// defined. The isDebugBuild check adds a runtime guard on top of that.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	private static void debug_add_interstitial_transaction(InterstitialPlacement placement)
	{
		if (!UnityEngine.Debug.isDebugBuild)
			return;
		
		InterstitialTransaction new_transaction = new InterstitialTransaction(placement, Time.realtimeSinceStartup);
		s_interstitial_transaction.Add(new_transaction);
	}
	
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_add_interstitial_transaction_item(InterstitialTransactionItemType item_type, string description)
	{
		// Items are only attached while a current transaction exists and has not completed.
		if (s_interstitial_transaction.is_null_or_empty())
			return;
		
		if (s_current_transaction == null)
			return;
		
		if (s_current_transaction.IsComplete)
			return;
		
		s_current_transaction.add_item(item_type, description, Time.realtimeSinceStartup);
	}
	
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_add_interstitial_transaction_item_gate(bool gate_passed, string description)
	{
	}
	
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_skip_external_interstitial_cooldown()
	{
		// Backdates the last external time by exactly the cooldown, so
		// IsExternalInterstitialOnCooldown reads false right away.
		LastExternalInterstitialTime = Main.CurrentTime - ABVariables.INTERSTITIALS_COOLDOWN_EXTERNAL.Value;
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_skip_internal_frequency_cap_cooldown()
	{
		// Setting the window end to now makes the remaining seconds 0, so the cap no longer
		// applies until the next dismiss opens a new window.
		InternalFrequencyCapTime = Main.CurrentTime;
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_skip_external_frequency_cap_cooldown()
	{
		ExternalFrequencyCapTime = Main.CurrentTime;
	}

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void debug_force_show_interstitial()
	{
		// Shows the default alias directly through AdSystem. This skips the queue, the white list
		// and every gate.
		AdSystem.show_interstitial(PLACEMENT_ALIAS_DEFAULT);
	}

	/// <summary>
	/// Stores the status only when it changes.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	private static void debug_set_status_idle(string status)
	{
		if (status == s_debug_status_idle)
			return;
		s_debug_status_idle = status;
	}
	
	/// <summary>
	/// The call order matters. First comes the resume subscription and permission check, then the
	/// banner, then the placement tables, then the channel weights, then optional pre-caching, and
	/// finally the listeners and the idle coroutine. An exception in any try block returns early,
	/// so the later steps, including add_listeners, never run.
	/// </summary>
	public static void setup()
	{
		try
		{
			SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
			check_permissions();
		}
		catch (Exception)
		{
			// Undoes the resume subscription so a failed permission check does not leave a handler
			// attached.
			SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
			return;
		}
		
		if (IsBannerAdPossible)
		{
			// Any variant value other than "Top" places the banner at the bottom.
			AdSystem.banner_position = (ABVariables.BANNER_ADS_POSITION.Value == "Top") ? AdSystemBannerPosition.Top : AdSystemBannerPosition.Bottom;
			AdSystem.enable_banner(PLACEMENT_ALIAS_DEFAULT);
		}

		// With interstitials disabled, no tables, listeners or coroutines are set up, so no
		// interstitial is ever requested.
		if (!ABVariables.INTERSTITIALS_ENABLED.Value)
			return;
		
		// NOTE: Calls to show interstitials will fail (in an error sense) if the game was built with ad services disabled.
		// Check only adds a quick lookup, but protects us against 3rd party issues or configuration errors.
		try
		{
			// Gives AdSystem the GameQuit placement name to use for show_interstitial_and_quit.
			AdSystem.quit_interstitial_placement = EnumCache.INTERSTITIAL_PLACEMENT[InterstitialPlacement.GameQuit];

			InternalInterstitialAdapter.try_setup_internal_interstitials();

			// The alias closures only read the white lists when called, so building this table
			// before setup_internal_interstitials is harmless. Both must exist before the caching
			// loop below calls generate_placement_alias.
			setup_interstitial_placement_alias_table();
			setup_internal_interstitials();
		}
		catch (Exception)
		{
			return;
		}

		// The list is cleared first, so calling setup again replaces the weights instead of
		// duplicating them.
		s_channel_weight.Clear();
		foreach (KeyValuePair<string, ABVariableInt> channel_key_pair in ABVariables.INTERSTITIALS_INTERNAL_CHANNEL_WEIGHTS)
		{
			s_channel_weight.Add(new RevenueChannelWeight(EnumCache.REVENUE_CHANNEL_TRANSPOSED[channel_key_pair.Key], channel_key_pair.Value.Value));
		}
		
		try
		{
			// If caching is enabled, we need to pre-cache external interstitials
			if (ABVariables.INTERSTITIALS_CACHING_ENABLED.Value)
			{
				// Starts at index 1 and skips the first EnumList entry. Every other placement
				// needs a white list entry, or generate_placement_alias throws and ends setup.
				for (int i = 1; i < EnumList.INTERSTITIAL_PLACEMENT.Length; ++i)
				{
					InterstitialPlacement placement = EnumList.INTERSTITIAL_PLACEMENT[i];
					string placement_alias = generate_placement_alias(placement);
					if (!string.IsNullOrEmpty(placement_alias))
						AdSystem.cache_interstitial(placement_alias);
				}
			}
		}
		catch (Exception)
		{
			return;
		}
		
		// Listeners are attached last, so event-driven requests only start once every table they
		// depend on exists.
		add_listeners();
		
		start_coroutine(interstitial_coroutine());
	}
	
	/// <summary>This method intercepts the usual quit event, passing along a direct function call that will quit the game</summary>
	public static void show_interstitial_and_quit(Action on_quit_cancelled = null)
	{
		// The callback is stored before the checks so that both possibility properties see the
		// quit flow. If any gate fails, the game quits at once with no ad. Otherwise
		// AdSystem.quit_game takes over, and the callback runs only if the quit is cancelled.
		s_on_quit_cancelled = on_quit_cancelled;
		
		// An external cooldown is checked here directly because the quit path always uses the
		// external interstitial and never goes through generate_placement_alias.
		if (!IsInterstitialPossible || !IsExternalInterstitialPossible || IsExternalInterstitialOnCooldown)
		{
			quit();
			return;
		}
		
		// If this is turned off, abort the interstitial
		if (!ABVariables.INTERSTITIALS_SHOW_TO_OFFERWALL_USERS.Value && Statistics.NumOfferWallsCompleted > 0)
		{
			quit();
			return;
		}
		
		LastPlacementName = EnumCache.INTERSTITIAL_PLACEMENT[InterstitialPlacement.GameQuit];

		AdSystem.quit_game();
	}
	
	/// <summary>
	/// Returns false when the general gates fail, and in that case the placement is re-queued for
	/// another try one second later. It also returns false when there is no alias function or the
	/// generated alias is empty. It returns true once an alias has been handed to AdSystem, even if
	/// cache_interstitial reports failure. A true result makes the queue coroutine drop every other
	/// queued placement.
	/// </summary>
	public static bool request_interstitial(InterstitialPlacement placement)
	{
		// Finds the open debug transaction for this placement, which may be null. It is assigned
		// before the gates so that debug items logged during the request attach to it.
		s_current_transaction = s_interstitial_transaction.FirstOrDefault(x => x.Placement == placement && !x.IsComplete);
		
		// If this interstitial is not possible, queue up the next one
		if (!IsInterstitialPossible)
		{
			// The queue coroutine cleared its snapshot before calling here, so this re-add lands
			// in a fresh queue. The placement keeps retrying every second until the gates pass.
			queue_interstitial(placement, true);
			return false;
		}

		Func<string> func = null;
		if (!s_interstitial_placement_alias_table.TryGetValue(placement, out func) || func == null)
			return false;
		
		// If there are no possible interstitials, skip it
		string pending_placement_alias = func();
		if (string.IsNullOrEmpty(pending_placement_alias))
			return false;
		
		// The alias is marked pending before caching, so a load callback fired synchronously
		// inside cache_interstitial can still find it and show it.
		s_pending_placement_aliases.Add(pending_placement_alias);
		// Resetting the idle counter stops the idle coroutine from queuing an Idle interstitial
		// right behind this request.
		s_idle_counter = 0f;
		
		LastPlacementName = EnumCache.INTERSTITIAL_PLACEMENT[placement];
		
		// If caching, just grab the cached interstitial
		// Otherwise, this will cache the interstitial and make the callback when it becomes available
		bool result = AdSystem.cache_interstitial(pending_placement_alias);
		// If caching fails, the alias is removed again so it does not block the idle coroutine
		// forever.
		if (!result)
			s_pending_placement_aliases.Remove(pending_placement_alias);
		
		return true;
	}
	
	/// <summary>
	/// The range is parsed from a "start,end" AB string only while both bounds are still 0. A
	/// string that does not split into exactly two parts leaves them at 0, and the string is then
	/// re-read on each call. UnityEngine.Random.Range with ints excludes the end, so "30,60" yields
	/// 30 to 59, and 0,0 yields 0.
	/// </summary>
	public static int get_random_interstitial_cooldown()
	{
		// Only request the range once
		if (s_interstitial_cooldown_range_start == 0 && s_interstitial_cooldown_range_end == 0)
		{
			string[] range = ABVariables.INTERSTITIALS_INTERNAL_RANDOM_COOLDOWN_RANGE.Value.Split(',');
			
			// If there are two numbers, correctly apply start and end
			if (range.Length == 2)
			{
				// Convert.ToInt32 throws if either part is not an integer, and the exception
				// propagates to the caller.
				s_interstitial_cooldown_range_start = System.Convert.ToInt32(range[0]);
				s_interstitial_cooldown_range_end = System.Convert.ToInt32(range[1]);
			}
		}
		return UnityEngine.Random.Range(s_interstitial_cooldown_range_start, s_interstitial_cooldown_range_end);
	}
	
	public override void editor_validate() {}
	
	/// <summary>
	/// Clears every pending alias, not only the last one, which also lets the idle coroutine resume
	/// counting.
	/// </summary>
	private static void cancel_last_interstitial_request()
	{
		// Remove last pending interstitial
		s_pending_placement_aliases.Clear();
	}
	
	/// <summary>
	/// The gates return early in order. Once all pass, the listeners are attached, the attempt
	/// counter and timestamp are saved, and the flag is set before the native request is made. A
	/// result callback therefore always finds the listeners attached, and the attempt counts even
	/// if no callback ever arrives.
	/// </summary>
	private static void check_permissions()
	{
		if (Platforms.IsAmazon)
			return;
		if (s_is_requesting_permission)
			return;
		if (!ABVariables.INTERSTITIALS_REQUEST_COARSE_LOCATION.Value)
			return;
		// The request is allowed one level before external interstitials unlock. For example, if
		// externals need level 10, the prompt can appear from level 9.
		if (PlayerManager.Level < ABVariables.INTERSTITIALS_REQUIRED_LEVEL_EXTERNAL.Value - 1)
			return;
		// At most 2 prompts in total, persisted across sessions.
		if (NumCourseLocationRequests >= MAX_PERMISSION_REQUESTS)
			return;
		// A second prompt needs a full day since the first. For example, the first prompt at t=0
		// allows the next at t ≥ GameHelper.SECONDS_PER_DAY.
		if (NumCourseLocationRequests > 0 && SecondsSinceLastCourseLocationRequest < GameHelper.SECONDS_PER_DAY)
			return;
		if (DeviceUtilities.is_permission_granted(CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessCoarseLocation))
			return;
		if (TutorialManager.is_any_active())
			return;
		
		NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted += on_request_permissions_result_granted_listener;
		NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied += on_request_permissions_result_denied_listener;
		
		NumCourseLocationRequests++;
		LastCourseLocationRequestTime = Main.CurrentTime;
		// Blocks interstitials through IsInterstitialPossible until on_request_permission_result
		// clears the flag.
		s_is_requesting_permission = true;
		
		DeviceUtilities.check_and_request_permission(CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessCoarseLocation);
	}
	
	/// <summary>
	/// Ticks once per second forever. A tick counts as idle only when the game is not paused, no
	/// web redirect or Tapjoy view is up, and no interstitial is active, pending or displayed. When
	/// the idle cooldown has elapsed, the counter resets and an Idle placement is queued.
	/// </summary>
	private static IEnumerator interstitial_coroutine()
	{
		while (true)
		{
			// The first wait comes before the checks, so the first idle second is counted one
			// second after setup.
			yield return GameHelper.WAIT_FOR_SECOND;

			if (Main.IsPaused)
				continue;
			if (UIManager.IsWebRedirectActive)
				continue;
			if (TapjoyAdapter.IsViewShowing)
				continue;

			// Skipped ticks do not reset the counter. Idleness resumes from where it was once the
			// blocking condition ends.
			if (AdSystem.is_interstitial_active())
				continue;
			if (s_pending_placement_aliases.Count > 0)
				continue;
			if (s_active_placement_alias != null)
				continue;

			s_idle_counter += 1.0f;
			// For example, with INTERSTITIALS_COOLDOWN_IDLE at 120, the 120th counted tick sets
			// the remaining time to 0 and queues Idle.
			if (IdleInterstitialSecondsRemaining <= 0)
			{
				s_idle_counter = 0f;
				queue_interstitial(InterstitialPlacement.Idle);
			}
		}
	}
	
	/// <summary>
	/// Starts at index 1 to skip the first placement entry, like the caching loop in setup.
	/// </summary>
	private static void setup_interstitial_placement_alias_table()
	{
		for (int i = 1; i < EnumList.INTERSTITIAL_PLACEMENT.Length; ++i)
		{
			InterstitialPlacement placement = EnumList.INTERSTITIAL_PLACEMENT[i];
		    // placement is declared inside the loop body, so each lambda captures its own copy
		    // instead of sharing one variable.
		    s_interstitial_placement_alias_table[placement] = () => { return generate_placement_alias(placement); };
		}
	}
	
	/// <summary>
	/// Parses a comma-separated white list string. An entry that resolves to
	/// RevenueChannel.External enables the external channel, and any other bare channel name is
	/// ignored. A "type" entry adds every internal setting of that type, and a "type.channel" entry
	/// adds the first setting of that type with the matching channel. Unknown names, types with no
	/// settings from Awake, and entries with more than two dot parts are skipped. The result
	/// replaces any earlier list for the placement.
	/// </summary>
	private static void setup_interstitial_white_list(InterstitialPlacement placement, string value)
	{
		InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();
		
		// Empty entries, such as those from trailing or doubled commas, are skipped below.
		string[] placement_types = value.Split(',');
		for (int i = 0, imax = placement_types.Length; i < imax; ++i)
		{
			string type_identifier = placement_types[i];
			if (string.IsNullOrEmpty(type_identifier))
				continue;
			
			// If it's external, everything is simple
			RevenueChannel channel = RevenueChannel.Invalid;
			// Revenue channel names are checked first, so an entry that names a channel is never
			// parsed as an internal type.
			if (EnumCache.REVENUE_CHANNEL_TRANSPOSED.TryGetValue(type_identifier, out channel))
			{
				if (channel == RevenueChannel.External)
				{
					white_list.set_external_available();
				}
				continue;
			}
			
			// If this is an internal placement, not only do we need the interstitial type,
			// we should also check for the revenue channel or specific identifier
			string[] internal_placement = type_identifier.Split('.');
			if (internal_placement.Length <= 0)
				continue;
			
			InternalInterstitialType internal_type = InternalInterstitialType.Invalid;
			if (!EnumCache.INTERNAL_INTERSTITIAL_TYPE_TRANSPOSED.TryGetValue(internal_placement[0], out internal_type))
				continue;
			
			List<InternalInterstitialSetting> internal_interstitial_list = null;
			// Types with no settings component under this object are skipped.
			if (!s_internal_interstitial_settings.TryGetValue(internal_type, out internal_interstitial_list))
				continue;
				
			// If the revenue channel is included, add all of that type
			if (internal_placement.Length == 2)
			{
				// Reuses channel as the out variable. This is safe because it is only read again
				// in the lambda below.
				if (!EnumCache.REVENUE_CHANNEL_TRANSPOSED.TryGetValue(internal_placement[1], out channel))
					continue;
				
				// FirstOrDefault picks only the first setting of that type with this channel, even
				// if there are several.
				InternalInterstitialSetting internal_interstitial = internal_interstitial_list.FirstOrDefault(x => x.RevenueChannel == channel);
					white_list.add(internal_interstitial);
			}
			else if (internal_placement.Length == 1)
			{
				internal_interstitial_list.ForEach(x => white_list.add(x));
			}
		}
		
		// The indexer assignment overwrites, so re-running setup rebuilds each list rather than
		// adding to it.
		s_interstitial_white_list[placement] = white_list;
	}
	
	/// <summary>
	/// Builds white lists only for the placements listed here. Any other placement that reaches
	/// generate_placement_alias, other than Debug, has no entry there.
	/// </summary>
	private static void setup_internal_interstitials()
	{
		setup_interstitial_white_list(InterstitialPlacement.AdvisorSwap, ABVariables.INTERSTITIALS_WHITE_LIST_ADVISOR_SWAP.Value);
		setup_interstitial_white_list(InterstitialPlacement.BuyHouse, ABVariables.INTERSTITIALS_WHITE_LIST_BUY_HOUSE.Value);
		setup_interstitial_white_list(InterstitialPlacement.GameStart, ABVariables.INTERSTITIALS_WHITE_LIST_GAME_START.Value);
		setup_interstitial_white_list(InterstitialPlacement.GameQuit, ABVariables.INTERSTITIALS_WHITE_LIST_GAME_QUIT.Value);
		setup_interstitial_white_list(InterstitialPlacement.Idle, ABVariables.INTERSTITIALS_WHITE_LIST_IDLE.Value);
		setup_interstitial_white_list(InterstitialPlacement.LuckyEventAdDeclined, ABVariables.INTERSTITIALS_WHITE_LIST_LUCKY_EVENT_AD_DECLINED.Value);
		setup_interstitial_white_list(InterstitialPlacement.LuckyEventLumpSum, ABVariables.INTERSTITIALS_WHITE_LIST_LUCKY_EVENT_LUMP_SUM.Value);
		setup_interstitial_white_list(InterstitialPlacement.LuckyEventTimer, ABVariables.INTERSTITIALS_WHITE_LIST_LUCKY_EVENT_TIMER.Value);
		setup_interstitial_white_list(InterstitialPlacement.OfferwallDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_OFFERWALL_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.PopupAdvisorGachaDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_POPUP_ADVISOR_GACHA_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.PopupConfirmationPremiumDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_POPUP_CONFIRMATION_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.PopupNotEnoughCurrencyDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_POPUP_NOT_ENOUGH_CURRENCY_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.PopupProfitBoostDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_POPUP_PROFIT_BOOST_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.PopupRebuildDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_POPUP_REBUILD_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenAdvisorSelectionDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_ADVISOR_SELECTION_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenFortuneWheelDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_FORTUNE_WHEEL_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenGoldEmpireDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_GOLD_EMPIRE_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenMapShow, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_MAP_SHOW.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenPrestigeDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_PRESTIGE_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenRewardCratesDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_REWARD_CRATES_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ScreenShopDismiss, ABVariables.INTERSTITIALS_WHITE_LIST_SCREEN_SHOP_DISMISS.Value);
		setup_interstitial_white_list(InterstitialPlacement.ToastHouse, ABVariables.INTERSTITIALS_WHITE_LIST_TOAST_HOUSE.Value);
	}
	
	/// <summary>This method determines if the interstitial may be shown based on AB/FireBase test variant settings.
	/// Every interstitial placement has a string property that dictates what features are associated with it.
	/// Interstitial types are listed in EnumCache.INTERNAL_INTERSTITIAL_TYPE_TRANSPOSED.
	/// Revenue types are listed in EnumCache.REVENUE_CHANNEL_TRANSPOSED.
	/// Identifier values are defined in the Internal Ads prefab.
	/// </summary>
	private static string generate_placement_alias(InterstitialPlacement placement)
	{
		// Debug bypasses the white list and every gate and maps to the default alias.
		if (placement == InterstitialPlacement.Debug)
			return PLACEMENT_ALIAS_DEFAULT;

		// The indexer throws for a placement with no white list.
		InterstitialPlacementWhiteList white_list = s_interstitial_white_list[placement];
		
		// Need to cache weights for white list (and white list channel, if checked) to determine correct probabilities
		white_list.cache_weight();

		// An empty white list yields null, so request_interstitial returns false and no ad is
		// cached.
		List<RevenueChannel> active_channels = white_list.get_active_channels();
		
		if (active_channels.is_null_or_empty())
			return null;
	
		// External interstitial
		if (active_channels.Contains(RevenueChannel.External)) 
		{
			// The external channel is removed when the cooldown applies, when the player has
			// completed an offerwall and the AB flag excludes them, or when
			// IsExternalInterstitialPossible is false. The remaining internal channels can still
			// win the roll.
			bool should_skip_frequency = false;
			
			// We can arbitrarily set the start time if this is a new account or if it's configured not to follow the cooldown
			bool cooldown_in_effect = IsExternalInterstitialOnCooldown;
			// GameStart can be configured to ignore the external cooldown, while the cap and other
			// external gates still apply.
			if (placement == InterstitialPlacement.GameStart && !ABVariables.INTERSTITIALS_GAME_START_OBEY_COOLDOWN.Value)
			{
				cooldown_in_effect = false;
			}
			
			if (!ABVariables.INTERSTITIALS_SHOW_TO_OFFERWALL_USERS.Value && Statistics.NumOfferWallsCompleted > 0)
			{
				should_skip_frequency = true;
			}
			
			// If using the external provider and all conditions are met
			if (should_skip_frequency || cooldown_in_effect || !IsExternalInterstitialPossible)
			{
				// Remove this provider and continue as normal
				active_channels.Remove(RevenueChannel.External);
			}
		}
		
		// Checked again because removing External may have emptied the list.
		if (active_channels.is_null_or_empty())
			return null;
		
		// Using this list of possible channels, roll against chances
		RevenueChannel roll_channel = get_random_channel(active_channels);
		
		// Invalid comes back when none of the remaining channels has a configured weight.
		if (roll_channel == RevenueChannel.Invalid)
			return null;
		
		// The external alias is the placement's cached name plus "_External". For a name P, that
		// gives "P_External".
		if (roll_channel == RevenueChannel.External)
		{
			// Return the AppLovin external placement
			return EnumCache.INTERSTITIAL_PLACEMENT[placement] + PLACEMENT_SUFFIX_EXTERNAL;
		}
		
		// If there is an internal revenue channel, there should be a corresponding internal interstitial.
		// Find it and, provided the type matches, return the placement
		white_list.InternalInterstitials.cache_weights();
		// Only settings matching the rolled channel are candidates. The weights are cached before
		// the random pick so get_random_entry sees current values.
		List<InternalInterstitialSetting> interstitial_list = white_list.InternalInterstitials.FindAll(x => x.RevenueChannel == roll_channel);

		// Returns null if no internal setting matches the rolled channel.
		InternalInterstitialSetting interstitial_setting = interstitial_list.get_random_entry();
		if (interstitial_setting == null)
			return null;
		
		interstitial_setting.cache_values();

		string placement_value = EnumCache.INTERSTITIAL_PLACEMENT[placement];
		string placement_alias = placement_value + PLACEMENT_SUFFIX_INTERNAL;
		// Registers the chosen setting's identifier with the adapter under the plain placement
		// name, while the returned alias carries the "_Internal" suffix.
		InternalInterstitialAdapter.add_placement(placement_value, new string[] { interstitial_setting.Identifier });
		return placement_alias;
	}
	
	/// <summary>
	/// Builds a weighted list from the configured weights of the given channels and rolls once.
	/// Channels with no weight entry are dropped. The unit test below gives weights External 1 and
	/// IAP 0 and expects External every time.
	/// </summary>
	private static RevenueChannel get_random_channel(List<RevenueChannel> channels)
	{
		List<RevenueChannelWeight> custom_weights = new List<RevenueChannelWeight>();
		foreach (RevenueChannel channel in channels)
		{
			RevenueChannelWeight channel_weight = s_channel_weight.FirstOrDefault(x => x.Channel == channel);
			if (channel_weight == null)
				continue;
			// The weight is refreshed before each roll so current AB values are used.
			channel_weight.cache_weight();
			custom_weights.Add(channel_weight);
		}
		
		if (custom_weights.is_null_or_empty())
			return RevenueChannel.Invalid;
		
		RevenueChannelWeight result = WeightedObjectHelper.get_random_weighted_entry(custom_weights);
		if (result != null)
			return result.Channel;
		return RevenueChannel.Invalid;
	}
	
	private static void add_listeners()
	{
		AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener;
		AdSystem.OnInterstitialLoadedEvent += on_interstitial_loaded_listener;
		AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
		AdSystem.OnInterstitialFailedEvent += on_interstitial_failed_event_listener;
		AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
		// Special case for quit, which skips placement by name
		AdSystem.OnInterstitialQuitCancelledEvent += on_interstitial_quit_cancelled_listener;
		
		// Each of the game events below only queues a placement. The queue coroutine applies the
		// gates later.
		AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
		BuildingBase.on_building_purchase_event += on_building_purchase_listener;
		InputManager.OnTouchResultEvent += on_input_listener;
		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event += on_lucky_event_complete_listener;
		LuckyEventManager.on_lucky_event_expired_event += on_lucky_event_expired_listener;
		PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;
		PopupConfirmationPremium.on_popup_confirmation_premium_decline_event += on_popup_confirmation_premium_decline_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupRebuild.on_rebuild_decline_event += on_rebuild_decline_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ToastBase.on_toast_click_event += on_toast_click_listener;
	}
	
	/// <summary>
	/// Ignores a placement that is already queued. The requeue argument does not change the
	/// behavior. Only one processing coroutine runs at a time, hosted on the singleton instance.
	/// </summary>
	private static void queue_interstitial(InterstitialPlacement placement, bool requeue = false)
	{
		if (s_interstitial_queue.Contains(placement))
			return;

		s_interstitial_queue.Add(placement);
		
		// Interstitial request will be made on next update
		if (s_coroutine_request == null)
			s_coroutine_request = MonoBehaviourSingletonTycoon<AdManager>.Data.StartCoroutine(process_interstitial_queue_coroutine());
	}
	
	/// <summary>
	/// Waits one second, then snapshots and clears the queue and tries each placement in order. The
	/// first placement whose request succeeds clears the rest, including any that failed earlier in
	/// the same pass and re-queued themselves. Placements re-queued after failed gates keep the
	/// loop alive until one succeeds or none re-queue.
	/// </summary>
	private static IEnumerator process_interstitial_queue_coroutine()
	{
		while(s_interstitial_queue.Count > 0)
		{
			// The wait before processing lets several events fired in the same moment be batched,
			// so only the first successful one in the list is shown.
			yield return GameHelper.WAIT_FOR_SECOND;
			
			// Works from a copy so that request_interstitial can re-queue into the live list while
			// it is being iterated.
			List<InterstitialPlacement> placement_list = s_interstitial_queue.ToList();
			s_interstitial_queue.Clear();
			
			// If an interstitial is selected from any of them, clear out the rest
			foreach (InterstitialPlacement placement in placement_list)
			{
				bool result = request_interstitial(placement);
				if (result)
				{
					s_current_transaction = s_interstitial_transaction.FirstOrDefault(x => x.Placement == placement && !x.IsComplete);
					s_interstitial_queue.Clear();
					break;
				}
			}
		}
		
		// Clearing the handle lets the next queue_interstitial call start a fresh coroutine.
		s_coroutine_request = null;
	}
	
	/// <summary>
	/// Shared by both result callbacks. It detaches both listeners so that the next
	/// check_permissions call can attach them again without doubling up.
	/// </summary>
	private static void on_request_permission_result()
	{
		NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted -= on_request_permissions_result_granted_listener;
		NativeUtilitiesCallbackManager.OnRequestPermissionsResultDenied -= on_request_permissions_result_denied_listener;
		s_is_requesting_permission = false;
	}
	
	/// <summary>
	/// Resuming the app gives check_permissions another chance, subject to its limit of 2 prompts a
	/// day apart.
	/// </summary>
	private static void on_application_resume_listener(bool is_new_session_on_return)
	{
		check_permissions();
	}
	
	/// <summary>
	/// Results for other permissions are ignored, so the flag stays set until the coarse-location
	/// result arrives.
	/// </summary>
	private static void on_request_permissions_result_granted_listener(CoreTech.NativeUtilities.AndroidDangerousPermissions permission)
	{
		if (permission != CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessCoarseLocation)
			return;
		
		on_request_permission_result();
	}
	private static void on_request_permissions_result_denied_listener(CoreTech.NativeUtilities.AndroidDangerousPermissions permission)
	{
		if (permission != CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessCoarseLocation)
			return;
		
		on_request_permission_result();
	}
	
	/// <summary>
	/// Only incentivized ads whose alias starts with the PLACEMENT_ALIAS_PREFIX_IRON_SOURCE prefix
	/// queue the OfferwallDismiss placement.
	/// </summary>
	private static void on_incentivized_dismissed_listener(string provider, string placement_alias)
	{
		if (placement_alias.StartsWith(PLACEMENT_ALIAS_PREFIX_IRON_SOURCE))
		{
			queue_interstitial(InterstitialPlacement.OfferwallDismiss);
		}
	}
	
	/// <summary>
	/// Shows a loaded ad only if its alias is pending, so ads pre-cached in setup or re-cached on
	/// dismiss wait until a request makes them pending. A non-internal load during the external
	/// cooldown is ignored and its alias stays pending.
	/// </summary>
	private static void on_interstitial_loaded_listener(string provider, string placement_alias)
	{
		// If the cooldown is in effect, ignore all new external interstitial requests
		// However, any previously requested interstitials will still be cached
		// For this reason, caching should be configured to be disabled
		if (!provider.StartsWith(INTERNAL) && IsExternalInterstitialOnCooldown)
			return;

		if (s_pending_placement_aliases.Contains(placement_alias))
			AdSystem.show_interstitial(placement_alias);
	}
	
	/// <summary>
	/// Moves the alias from pending to active. For external providers, it pushes the last external
	/// time to at least one second ahead.
	/// </summary>
	private static void on_interstitial_displayed_listener(string provider, string placement_alias)
	{
		s_pending_placement_aliases.Remove(placement_alias);
		s_active_placement_alias = placement_alias;

		// Internal providers are matched by "InternalInterstitial" in the provider string and do
		// not touch the external cooldown.
		if (provider.Contains("InternalInterstitial"))
			return;
		
		// Suppress the timer from starting twice in quick succession
		LastExternalInterstitialTime = System.Math.Max(LastExternalInterstitialTime, Main.CurrentTime + 1.0);
	}
	
	/// <summary>
	/// A failure still starts the external cooldown, so an external provider that keeps failing is
	/// not retried on every trigger.
	/// </summary>
	private static void on_interstitial_failed_event_listener(string provider, string placement_alias)
	{
		s_pending_placement_aliases.Remove(placement_alias);

		if (provider.Contains("InternalInterstitial"))
			return;
		
		// Suppress the timer from starting twice in quick succession
		LastExternalInterstitialTime = System.Math.Max(LastExternalInterstitialTime, Main.CurrentTime + 1.0);
	}
	
	/// <summary>
	/// Clears the active alias so idle counting resumes. It updates the frequency cap for the
	/// provider's side, records the last interstitial time, and re-caches the alias when caching is
	/// on.
	/// </summary>
	private static void on_interstitial_dismissed_listener(string provider, string placement_alias)
	{
		s_active_placement_alias = null;
		
		if (provider.Contains("InternalInterstitial"))
		{
			// A cap time of 0 or less turns off window tracking for internal ads.
			if (ABVariables.INTERSTITIALS_INTERNAL_FREQUENCY_CAP_TIME.Value > 0)
			{
				// Window example with a cap time of 3600: a dismiss at t=0 opens a window ending
				// at 3600 with count 1, a dismiss at t=100 raises the count to 2, and the first
				// dismiss after t=3600 opens a new window with count 1.
				if (InternalFrequencyCapSecondsRemaining > 0)
				{
					InternalFrequencyCapInterstitialsShownCount = InternalFrequencyCapInterstitialsShownCount + 1;
				}
				else
				{
					InternalFrequencyCapTime = Main.CurrentTime + ABVariables.INTERSTITIALS_INTERNAL_FREQUENCY_CAP_TIME.Value;
					InternalFrequencyCapInterstitialsShownCount = 1;
				}
			}
		}
		else
		{
			// External/AppLovin only cooldowns
			// Suppress the timer from starting twice in quick succession
			LastExternalInterstitialTime = System.Math.Max(LastExternalInterstitialTime, Main.CurrentTime + 1.0);

			// Same windowing as the internal branch, using the external cap time and the external
			// count.
			if (ABVariables.INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_TIME.Value > 0)
			{
				if (ExternalFrequencyCapSecondsRemaining > 0)
				{
					ExternalFrequencyCapInterstitialsShownCount = ExternalFrequencyCapInterstitialsShownCount + 1;
				}
				else
				{
					ExternalFrequencyCapTime = Main.CurrentTime + ABVariables.INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_TIME.Value;
					ExternalFrequencyCapInterstitialsShownCount = 1;
				}
			}
		}
		
		LastInterstitialTime = Main.CurrentTime;
		
		// With caching enabled, the same alias is cached again right away. It is only shown once a
		// later request marks it pending.
		if (ABVariables.INTERSTITIALS_CACHING_ENABLED.Value)
			AdSystem.cache_interstitial(placement_alias);
	}
	
	/// <summary>
	/// The callback is cleared after it runs, so the quit-flow bypass in both possibility
	/// properties ends.
	/// </summary>
	private static void on_interstitial_quit_cancelled_listener()
	{
		// Go back to the activity!
		if (s_on_quit_cancelled != null)
		{
			s_on_quit_cancelled();
			s_on_quit_cancelled = null;
		}
	}
	
	/// <summary>
	/// A null old_advisor means a slot was filled rather than swapped, so no interstitial is
	/// queued.
	/// </summary>
	private static void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		// Should NOT be called during initial setup, e.g. old_advisor is null
		if (old_advisor != null)
		{
			queue_interstitial(InterstitialPlacement.AdvisorSwap);
		}
	}
	
	/// <summary>
	/// Only house purchases queue BuyHouse. Other building types are ignored.
	/// </summary>
	private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		if (building.BuildingType == BuildingType.House)
		{
			queue_interstitial(InterstitialPlacement.BuyHouse);
		}
	}
	
	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		if (lucky_event.IsInstant)
		{
			queue_interstitial(InterstitialPlacement.LuckyEventLumpSum);
		}
		// Both checks can pass, so one accepted event can queue two placements. The queue order
		// then makes LumpSum the first one tried.
		if (lucky_event.DoublingType == LuckyEventDoubling.IncentVideo && !lucky_event.IsIncentivized)
		{
			queue_interstitial(InterstitialPlacement.LuckyEventAdDeclined);
		}
	}
	
	private static void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event_effect)
	{
		queue_interstitial(InterstitialPlacement.LuckyEventTimer);
	}
	
	private static void on_lucky_event_expired_listener(LuckyEvent lucky_event)
	{
		queue_interstitial(InterstitialPlacement.LuckyEventTimer);
	}
	
	/// <summary>
	/// A negative delta means premium currency was spent. Gains do not change the timestamp.
	/// </summary>
	private static void on_currency_premium_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		if (delta < 0)
		{
			LastCurrencyPremiumSpentTime = Main.CurrentTime;
		}
	}
	
	private static void on_popup_confirmation_premium_decline_listener()
	{
		queue_interstitial(InterstitialPlacement.PopupConfirmationPremiumDismiss);
	}
	
	/// <summary>
	/// Only the first matching popup type queues a placement. Dismissing PopupOfflineIncome counts
	/// as the GameStart placement.
	/// </summary>
	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		if (popup is PopupAdvisorGacha)
		{
			queue_interstitial(InterstitialPlacement.PopupAdvisorGachaDismiss);
		}
		else if (popup is PopupNotEnoughCurrencyPremium)
		{
			queue_interstitial(InterstitialPlacement.PopupNotEnoughCurrencyDismiss);
		}
		else if (popup is PopupOfflineIncome)
		{
			queue_interstitial(InterstitialPlacement.GameStart);
		}
		else if (popup is PopupProfitBoost)
		{
			queue_interstitial(InterstitialPlacement.PopupProfitBoostDismiss);
		}
	}
	
	/// <summary>
	/// Screens other than the six listed do not queue anything on dismiss.
	/// </summary>
	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (screen is ScreenAdvisorSelection)
		{
			queue_interstitial(InterstitialPlacement.ScreenAdvisorSelectionDismiss);
		}
		else if (screen is ScreenFortuneWheel)
		{
			queue_interstitial(InterstitialPlacement.ScreenFortuneWheelDismiss);
		}
		else if (screen is ScreenGoldEmpire)
		{
			queue_interstitial(InterstitialPlacement.ScreenGoldEmpireDismiss);
		}
		else if (screen is ScreenPrestige)
		{
			queue_interstitial(InterstitialPlacement.ScreenPrestigeDismiss);
		}
		else if (screen is ScreenRewardCrates)
		{
			queue_interstitial(InterstitialPlacement.ScreenRewardCratesDismiss);
		}
		else if (screen is ScreenShop)
		{
			queue_interstitial(InterstitialPlacement.ScreenShopDismiss);
		}
	}
	
	/// <summary>
	/// Each time ScreenMap is shown, ScreenMapShow is queued.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenMap)
		{
			queue_interstitial(InterstitialPlacement.ScreenMapShow);
		}
	}
	
	private static void on_rebuild_decline_listener()
	{
		queue_interstitial(InterstitialPlacement.PopupRebuildDismiss);
	}
	
	private static void on_toast_click_listener(ToastBase toast)
	{
		if (toast is ToastHouse)
		{
			queue_interstitial(InterstitialPlacement.ToastHouse);
		}
	}
	
	/// <summary>
	/// Any touch resets idleness. The touch list is not read, so null is accepted.
	/// </summary>
	private static void on_input_listener(List<TouchResult> touch_result)
	{
		// This will reset idle status with every user interaction
		s_idle_counter = 0f;
	}
	
	private static void quit()
	{
		Application.Quit();
	}
	
	#region On Awake
	/// <summary>
	/// Runs before setup and groups each child InternalInterstitialSetting into a list per
	/// InterstitialType. The dictionary is static, so these lists feed
	/// setup_interstitial_white_list later.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		InternalInterstitialSetting[] internal_interstitial_settings = GetComponentsInChildren<InternalInterstitialSetting>();
		for (int i = 0, imax = internal_interstitial_settings.Length; i < imax; ++i)
		{
			InternalInterstitialSetting internal_interstitial_setting = internal_interstitial_settings[i];
			// A type's list is created on first sight, and later settings of the same type are
			// appended in child order.
			if (!s_internal_interstitial_settings.ContainsKey(internal_interstitial_setting.InterstitialType))
			{
				s_internal_interstitial_settings[internal_interstitial_setting.InterstitialType] = new List<InternalInterstitialSetting>();
			}
			s_internal_interstitial_settings[internal_interstitial_setting.InterstitialType].Add(internal_interstitial_setting);
		}
	}
	#endregion // On Awake
	
	#region Unit Test
	/// <summary>
	/// The handler is removed before it is added, so repeated registration leaves exactly one
	/// subscription.
	/// </summary>
	static void unit_test_add_listener()
	{
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}
	
	static void unit_test_clear_ab_variables()
	{
		// Code empty b/c these vars are private
	}

	static void unit_test_set_ab_variables()
	{
		// Code empty b/c these vars are private
	}
	
	/// <summary>
	/// Resets shared state between tests by stopping the coroutines and emptying the queue, the
	/// white lists and the pending aliases.
	/// </summary>
	static void on_unit_test_start_listener()
	{
		MonoBehaviourSingletonTycoon<AdManager>.stop_all_coroutines();
		
		s_interstitial_queue.Clear();
		s_interstitial_white_list.Clear();
		s_pending_placement_aliases.Clear();
	}
	
	static bool unit_test_LastPlacementName()
	{
        LastPlacementName = null;
		Unit.test(string.IsNullOrEmpty(LastPlacementName));
        LastPlacementName = "LastPlacementName";
		Unit.test(LastPlacementName == "LastPlacementName");
		return true;
	}
	
	/// <summary>
	/// Assumes the saved count starts at 0 and sets it back to 0 at the end so later tests see the
	/// default.
	/// </summary>
	static bool unit_test_ExternalFrequencyCapInterstitialsShownCount()
	{
		Unit.test(ExternalFrequencyCapInterstitialsShownCount == 0);

		ExternalFrequencyCapInterstitialsShownCount = 1;
		Unit.test(ExternalFrequencyCapInterstitialsShownCount == 1);

		ExternalFrequencyCapInterstitialsShownCount = 2;
		Unit.test(ExternalFrequencyCapInterstitialsShownCount == 2);

		ExternalFrequencyCapInterstitialsShownCount = 0;
		Unit.test(ExternalFrequencyCapInterstitialsShownCount == 0);
		
		return true;
	}
	
	static bool unit_test_ExternalFrequencyCapTime()
	{
		Unit.test(ExternalFrequencyCapTime == 0);

		ExternalFrequencyCapTime = 1;
		Unit.test(ExternalFrequencyCapTime == 1);

		ExternalFrequencyCapTime = 2;
		Unit.test(ExternalFrequencyCapTime == 2);

		ExternalFrequencyCapTime = 0;
		Unit.test(ExternalFrequencyCapTime == 0);
		
		return true;
	}
	
	/// <summary>
	/// A cap time one hour ahead gives exactly one hour remaining, and a cap time of now gives 0.
	/// </summary>
	static bool unit_test_ExternalFrequencyCapSecondsRemaining()
	{
		Unit.test(ExternalFrequencyCapSecondsRemaining == Math.Max(0, ExternalFrequencyCapTime - Main.CurrentTime));
		
		ExternalFrequencyCapTime = Main.CurrentTime + 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(ExternalFrequencyCapSecondsRemaining == 1 * GameHelper.SECONDS_PER_HOUR);
		
		ExternalFrequencyCapTime = Main.CurrentTime;
		Unit.test(ExternalFrequencyCapSecondsRemaining == 0);
		
		return true;
	}
	
	static bool unit_test_InternalFrequencyCapInterstitialsShownCount()
	{
		Unit.test(InternalFrequencyCapInterstitialsShownCount == 0);

		InternalFrequencyCapInterstitialsShownCount = 1;
		Unit.test(InternalFrequencyCapInterstitialsShownCount == 1);

		InternalFrequencyCapInterstitialsShownCount = 2;
		Unit.test(InternalFrequencyCapInterstitialsShownCount == 2);

		InternalFrequencyCapInterstitialsShownCount = 0;
		Unit.test(InternalFrequencyCapInterstitialsShownCount == 0);
		
		return true;
	}
	
	static bool unit_test_InternalFrequencyCapTime()
	{
		Unit.test(InternalFrequencyCapTime == 0);

		InternalFrequencyCapTime = 1;
		Unit.test(InternalFrequencyCapTime == 1);

		InternalFrequencyCapTime = 2;
		Unit.test(InternalFrequencyCapTime == 2);

		InternalFrequencyCapTime = 0;
		Unit.test(InternalFrequencyCapTime == 0);
		
		return true;
	}
	
	static bool unit_test_InternalFrequencyCapSecondsRemaining()
	{
		Unit.test(InternalFrequencyCapSecondsRemaining == Math.Max(0, InternalFrequencyCapTime - Main.CurrentTime));
		
		InternalFrequencyCapTime = Main.CurrentTime + 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(InternalFrequencyCapSecondsRemaining == 1 * GameHelper.SECONDS_PER_HOUR);
		
		InternalFrequencyCapTime = Main.CurrentTime;
		Unit.test(InternalFrequencyCapSecondsRemaining == 0);
		
		return true;
	}
	
	/// <summary>
	/// Assumes the idle cooldown is at most one hour, so a counter of 3600 makes the remaining time
	/// 0.
	/// </summary>
	static bool unit_test_IdleInterstitialSecondsRemaining()
	{
		Unit.test(IdleInterstitialSecondsRemaining == Mathf.Max(ABVariables.INTERSTITIALS_COOLDOWN_IDLE.Value - s_idle_counter, 0));
		
		s_idle_counter = 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(IdleInterstitialSecondsRemaining == 0);
		
		return true;
	}
	
	static bool unit_test_IsBannerAdPossible()
	{
		//true b/c only method that changes this variable is setup()
		return true;
	}
	
	/// <summary>
	/// A last time one hour in the future clamps the elapsed seconds to 0, which counts as on
	/// cooldown for any positive cooldown.
	/// </summary>
	static bool unit_test_IsExternalInterstitialOnCooldown()
	{
		bool expected_result = true;
		
		Unit.test(IsExternalInterstitialOnCooldown == false);
		LastExternalInterstitialTime = Main.CurrentTime + 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(IsExternalInterstitialOnCooldown == expected_result);
		
		LastExternalInterstitialTime = 0;
		Unit.test(IsExternalInterstitialOnCooldown == false);
		
		return true;
	}
	
	/// <summary>
	/// Setting the count to 3 while the window is open only reads as capped if the AB limit is
	/// between 0 and 3. Moving the window end to now clears the cap again.
	/// </summary>
	static bool unit_test_IsExternalInterstitialCappedOut()
	{
		bool expected_result = true;
		
		Unit.test(IsExternalInterstitialCappedOut == false);
		
		ExternalFrequencyCapTime = Main.CurrentTime + 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(IsExternalInterstitialCappedOut == false);
		
		ExternalFrequencyCapInterstitialsShownCount = 3;
		Unit.test(IsExternalInterstitialCappedOut == expected_result);
		
		ExternalFrequencyCapTime = Main.CurrentTime;
		Unit.test(IsExternalInterstitialCappedOut == false);
		
		ExternalFrequencyCapInterstitialsShownCount = 0;
		Unit.test(IsExternalInterstitialCappedOut == false);
		
		return true;
	}
	
	/// <summary>
	/// Expects false in the test run. In the editor the first gate alone returns false.
	/// </summary>
	static bool unit_test_IsExternalInterstitialPossible()
	{
		Unit.test(IsExternalInterstitialPossible == false);
		return true;
	}
	
	static bool unit_test_IsInternalInterstitialCappedOut()
	{
		bool expected_result = true;
		
		Unit.test(IsInternalInterstitialCappedOut == false);
		
		InternalFrequencyCapTime = Main.CurrentTime + 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(IsInternalInterstitialCappedOut == false);
		
		InternalFrequencyCapInterstitialsShownCount = 3;
		Unit.test(IsInternalInterstitialCappedOut == expected_result);
		
		InternalFrequencyCapTime = Main.CurrentTime;
		Unit.test(IsInternalInterstitialCappedOut == false);
		
		InternalFrequencyCapInterstitialsShownCount = 0;
		Unit.test(IsInternalInterstitialCappedOut == false);
		
		return true;
	}
	
	/// <summary>
	/// Expects the general gates to fail in the test environment, for example because the map
	/// screen is not active.
	/// </summary>
	static bool unit_test_IsInterstitialPossible()
	{
		Unit.test(IsInterstitialPossible == false);
		return true;
	}
	
	static bool unit_test_LastExternalInterstitialTime()
	{
		Unit.test(LastExternalInterstitialTime == 0);

		LastExternalInterstitialTime = 1;
		Unit.test(LastExternalInterstitialTime == 1);

		LastExternalInterstitialTime = 2;
		Unit.test(LastExternalInterstitialTime == 2);

		LastExternalInterstitialTime = 0;
		Unit.test(LastExternalInterstitialTime == 0);
		
		return true;
	}
	
	static bool unit_test_LastInterstitialTime()
	{
		Unit.test(LastInterstitialTime == 0);

		LastInterstitialTime = 1;
		Unit.test(LastInterstitialTime == 1);

		LastInterstitialTime = 2;
		Unit.test(LastInterstitialTime == 2);

		LastInterstitialTime = 0;
		Unit.test(LastInterstitialTime == 0);
		
		return true;
	}
	
	static bool unit_test_LastHouseTapInterstitialTime()
	{
		Unit.test(LastHouseTapInterstitialTime == 0);

		LastHouseTapInterstitialTime = 1;
		Unit.test(LastHouseTapInterstitialTime == 1);

		LastHouseTapInterstitialTime = 2;
		Unit.test(LastHouseTapInterstitialTime == 2);

		LastHouseTapInterstitialTime = 0;
		Unit.test(LastHouseTapInterstitialTime == 0);
		
		return true;
	}
	
	static bool unit_test_LastCurrencyPremiumSpentTime()
	{
		Unit.test(LastCurrencyPremiumSpentTime == 0);

		LastCurrencyPremiumSpentTime = 1;
		Unit.test(LastCurrencyPremiumSpentTime == 1);

		LastCurrencyPremiumSpentTime = 2;
		Unit.test(LastCurrencyPremiumSpentTime == 2);

		LastCurrencyPremiumSpentTime = 0;
		Unit.test(LastCurrencyPremiumSpentTime == 0);
		
		return true;
	}
	
	static bool unit_test_SecondsSinceLastExternalInterstitial()
	{
		Unit.test(SecondsSinceLastExternalInterstitial == Math.Max(0, Main.CurrentTime - LastExternalInterstitialTime));
		
		LastExternalInterstitialTime = Main.CurrentTime - 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(SecondsSinceLastExternalInterstitial == 1 * GameHelper.SECONDS_PER_HOUR);
		
		LastExternalInterstitialTime = Main.CurrentTime;
		Unit.test(SecondsSinceLastExternalInterstitial == 0);
		
		return true;
	}
	
	static bool unit_test_SecondsSinceLastHouseTapInterstitial()
	{
		Unit.test(SecondsSinceLastHouseTapInterstitial == Math.Max(0, Main.CurrentTime - LastHouseTapInterstitialTime));
		
		LastHouseTapInterstitialTime = Main.CurrentTime - 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(SecondsSinceLastHouseTapInterstitial == 1 * GameHelper.SECONDS_PER_HOUR);
		
		LastHouseTapInterstitialTime = Main.CurrentTime;
		Unit.test(SecondsSinceLastHouseTapInterstitial == 0);
		
		return true;
	}
	
	static bool unit_test_SecondsSinceLastInterstitial()
	{
		Unit.test(SecondsSinceLastInterstitial == Math.Max(0, Main.CurrentTime - LastInterstitialTime));
		
		LastInterstitialTime = Main.CurrentTime - 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(SecondsSinceLastInterstitial == 1 * GameHelper.SECONDS_PER_HOUR);
		
		LastInterstitialTime = Main.CurrentTime;
		Unit.test(SecondsSinceLastInterstitial == 0);
		
		return true;
	}
	
	static bool unit_test_SecondsSinceLastCurrencyPremiumSpent()
	{
		Unit.test(SecondsSinceLastCurrencyPremiumSpent == Math.Max(0, Main.CurrentTime - LastCurrencyPremiumSpentTime));
		
		LastCurrencyPremiumSpentTime = Main.CurrentTime - 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(SecondsSinceLastCurrencyPremiumSpent == 1 * GameHelper.SECONDS_PER_HOUR);
		
		LastCurrencyPremiumSpentTime = Main.CurrentTime;
		Unit.test(SecondsSinceLastCurrencyPremiumSpent == 0);
		
		return true;
	}
	
	static bool unit_test_LastCourseLocationRequestTime()
	{
		Unit.test(LastCourseLocationRequestTime == 0);

		LastCourseLocationRequestTime = 1;
		Unit.test(LastCourseLocationRequestTime == 1);

		LastCourseLocationRequestTime = 2;
		Unit.test(LastCourseLocationRequestTime == 2);

		LastCourseLocationRequestTime = 0;
		Unit.test(LastCourseLocationRequestTime == 0);
		
		return true;
	}
	
	static bool unit_test_NumCourseLocationRequests()
	{
		Unit.test(NumCourseLocationRequests == 0);

		NumCourseLocationRequests = 1;
		Unit.test(NumCourseLocationRequests == 1);

		NumCourseLocationRequests = 2;
		Unit.test(NumCourseLocationRequests == 2);

		NumCourseLocationRequests = 0;
		Unit.test(NumCourseLocationRequests == 0);
		
		return true;
	}
	
	static bool unit_test_SecondsSinceLastCourseLocationRequest()
	{
		Unit.test(SecondsSinceLastCourseLocationRequest == Math.Max(0, Main.CurrentTime - LastCourseLocationRequestTime));
		
		LastCourseLocationRequestTime = Main.CurrentTime - 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(SecondsSinceLastCourseLocationRequest == 1 * GameHelper.SECONDS_PER_HOUR);
		
		LastCourseLocationRequestTime = Main.CurrentTime;
		Unit.test(SecondsSinceLastCourseLocationRequest == 0);
		
		return true;
	}
	
	/// <summary>
	/// Checks that every placement after index 0 has an alias function, and that every placement
	/// except Invalid and Debug has a white list.
	/// </summary>
	static bool unit_test_setup()
	{
		setup();
		
		for (int i = 1; i < EnumList.INTERSTITIAL_PLACEMENT.Length; ++i)
		{
			InterstitialPlacement placement = EnumList.INTERSTITIAL_PLACEMENT[i];
			Unit.test(s_interstitial_placement_alias_table.ContainsKey(placement));
		}
		
		for (int i = 0; i < EnumList.INTERSTITIAL_PLACEMENT.Length; ++i)
		{
			if (EnumList.INTERSTITIAL_PLACEMENT[i] == InterstitialPlacement.Invalid ||
				EnumList.INTERSTITIAL_PLACEMENT[i] == InterstitialPlacement.Debug)
				continue;
			
			Unit.test(s_interstitial_white_list.ContainsKey(EnumList.INTERSTITIAL_PLACEMENT[i]));
		}
		
		return true;
	}
	
	static bool unit_test_show_interstitial_and_quit()
	{
		// Can't test
		return true;
	}
	
	/// <summary>
	/// Because IsInterstitialPossible is false during tests, requesting Debug returns false and
	/// re-queues it. The test removes it afterwards.
	/// </summary>
	static bool unit_test_request_interstitial()
	{
		bool expected_result = true;
		
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.Debug) == false);
		Unit.test(request_interstitial(InterstitialPlacement.Debug) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.Debug) == expected_result);
		s_interstitial_queue.Remove(InterstitialPlacement.Debug);

		return true;
	}

	static bool unit_test_get_random_interstitial_cooldown()
	{
		return true;
	}
	
	static bool unit_test_editor_validate()
	{
		// Can not test b/c this code is empty and base method throws
		return true;
	}

	/// <summary>
	/// Starts from an empty pending list, so it relies on earlier tests cleaning up their aliases.
	/// </summary>
	static bool unit_test_cancel_last_interstitial_request()
	{
		Unit.test(s_pending_placement_aliases.Count == 0);
		s_pending_placement_aliases.Add("UnitTest");
		Unit.test(s_pending_placement_aliases.Count == 1);
		cancel_last_interstitial_request();
		Unit.test(s_pending_placement_aliases.Count == 0);
		return true;
	}

	static bool unit_test_check_permissions()
	{
		// Dependent on too many other classes to auto test
		return true;
	}
	
	static bool unit_test_interstitial_coroutine()
	{
		// Dependent on too many other classes to auto test
		return true;
	}
	
	static bool unit_test_setup_interstitial_placement_alias_table()
	{
		setup_interstitial_placement_alias_table();
		for (int i = 1; i < EnumList.INTERSTITIAL_PLACEMENT.Length; ++i)
		{
			InterstitialPlacement placement = EnumList.INTERSTITIAL_PLACEMENT[i];
			Unit.test(s_interstitial_placement_alias_table.ContainsKey(placement));
		}
		
		return true;
	}
	
	/// <summary>
	/// Builds a list under the Debug key from another placement's AB string, checks that it exists,
	/// and removes it so the setup test's Debug exclusion still holds.
	/// </summary>
	static bool unit_test_setup_interstitial_white_list()
	{
		bool expected_result = true;
		
		Unit.test(s_interstitial_white_list.ContainsKey(InterstitialPlacement.Debug) == false);
		setup_interstitial_white_list(InterstitialPlacement.Debug, ABVariables.INTERSTITIALS_WHITE_LIST_ADVISOR_SWAP.Value);
		Unit.test(s_interstitial_white_list.ContainsKey(InterstitialPlacement.Debug) == expected_result);
		Unit.test(s_interstitial_white_list[InterstitialPlacement.Debug] != null);
		s_interstitial_white_list.Remove(InterstitialPlacement.Debug);
		return true;
	}
	
	static bool unit_test_setup_internal_interstitials()
	{
		setup_internal_interstitials();
		for (int i = 0; i < EnumList.INTERSTITIAL_PLACEMENT.Length; ++i)
		{
			if (EnumList.INTERSTITIAL_PLACEMENT[i] == InterstitialPlacement.Invalid ||
				EnumList.INTERSTITIAL_PLACEMENT[i] == InterstitialPlacement.Debug)
				continue;
			
			Unit.test(s_interstitial_white_list.ContainsKey(EnumList.INTERSTITIAL_PLACEMENT[i]));
		}
		return true;
	}
	
	/// <summary>
	/// Expects Debug to map to the default alias and BuyHouse to produce no alias under the
	/// test-run gates and weights.
	/// </summary>
	static bool unit_test_generate_placement_alias()
	{
		bool expected_result = true;
		
		s_interstitial_white_list.Clear();
		setup_internal_interstitials();
		
		Unit.test(generate_placement_alias(InterstitialPlacement.Debug) == PLACEMENT_ALIAS_DEFAULT);
		
		string result = generate_placement_alias(InterstitialPlacement.BuyHouse);
		Unit.test(string.IsNullOrEmpty(result) == expected_result);
		
		s_interstitial_white_list.Clear();
		
		return true;
	}
	
	/// <summary>
	/// The first half needs BuyHouse's white list to have at least one channel with a configured
	/// weight. The second half replaces the weights so that only External has a nonzero weight.
	/// </summary>
	static bool unit_test_get_random_channel()
	{
		s_interstitial_white_list.Clear();
		setup_internal_interstitials();
		
		InterstitialPlacementWhiteList white_list = s_interstitial_white_list[InterstitialPlacement.BuyHouse];
		List<RevenueChannel> active_channels = white_list.get_active_channels();
		
		RevenueChannel result = get_random_channel(active_channels);
		Unit.test(result != RevenueChannel.Invalid);
		Unit.test(Enum.IsDefined(typeof(RevenueChannel), result));
		
		s_interstitial_white_list.Clear();
		
		// Test weights
		s_channel_weight.Clear();
		s_channel_weight.Add(new RevenueChannelWeight(RevenueChannel.External, 1));
		s_channel_weight.Add(new RevenueChannelWeight(RevenueChannel.IAP, 0));
		
		List<RevenueChannel> external_channels = new List<RevenueChannel>() { RevenueChannel.External, RevenueChannel.IAP };
		
		for (int i = 0; i < 10000; ++i)
		{
			RevenueChannel external_result = get_random_channel(external_channels);
			Unit.test(external_result == RevenueChannel.External);
		}
		
		s_channel_weight.Clear();
		
		return true;
	}
	
	static bool unit_test_add_listeners()
	{
		return true;
	}

	/// <summary>
	/// Only checks that the placement was queued. It is removed afterwards, which leaves the
	/// processing coroutine to run on an empty queue and finish.
	/// </summary>
	static bool unit_test_queue_interstitial()
	{
		bool expected_result = true;
		
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.Debug) == false);
		queue_interstitial(InterstitialPlacement.Debug);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.Debug) == expected_result);
		
		s_interstitial_queue.Remove(InterstitialPlacement.Debug);
		
		return true;
	}
	
	static bool unit_test_process_interstitial_queue_coroutine()
	{
		return true;
	}
	
	/// <summary>
	/// The permission state is flipped by hand, so no native request or listener is involved.
	/// </summary>
	static bool unit_test_on_request_permission_result()
	{
		s_is_requesting_permission = true;
		Unit.test(on_request_permission_result);
		Unit.test(s_is_requesting_permission == false);
		
		return true;
	}
	
	static bool unit_test_on_application_resume_listener()
	{
		on_application_resume_listener(true);
		return true;
	}
	
	/// <summary>
	/// A result for a different permission must leave the flag set, and only the coarse-location
	/// result clears it.
	/// </summary>
	static bool unit_test_on_request_permissions_result_granted_listener()
	{
		bool expected_result = true;
		
		s_is_requesting_permission = true;
		on_request_permissions_result_granted_listener(CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessBackgroundLocation);
		Unit.test(s_is_requesting_permission == expected_result);
		
		on_request_permissions_result_granted_listener(CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessCoarseLocation);
		Unit.test(s_is_requesting_permission == false);
		
		return true;
	}
	
	static bool unit_test_on_request_permissions_result_denied_listener()
	{
		bool expected_result = true;
		
		s_is_requesting_permission = true;
		on_request_permissions_result_denied_listener(CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessBackgroundLocation);
		Unit.test(s_is_requesting_permission == expected_result);
		
		on_request_permissions_result_granted_listener(CoreTech.NativeUtilities.AndroidDangerousPermissions.AccessCoarseLocation);
		Unit.test(s_is_requesting_permission == false);
		
		return true;
	}
	
	/// <summary>
	/// An alias without the PLACEMENT_ALIAS_PREFIX_IRON_SOURCE prefix must not queue
	/// OfferwallDismiss, and one with the prefix must.
	/// </summary>
	static bool unit_test_on_incentivized_dismissed_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		on_incentivized_dismissed_listener("provider", "Tapjoy_Almondjoy");
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.OfferwallDismiss) == false);
		
		s_interstitial_queue.Clear();
		on_incentivized_dismissed_listener("provider", "IronSource_Spinach");
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.OfferwallDismiss) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	static bool unit_test_on_interstitial_loaded_listener()
	{
		on_interstitial_loaded_listener("provider", "placement_alias");
		return true;
	}
	
	/// <summary>
	/// "provider" does not contain "InternalInterstitial", so the external branch moves
	/// LastExternalInterstitialTime away from 5.0.
	/// </summary>
	static bool unit_test_on_interstitial_displayed_listener()
	{
		s_pending_placement_aliases.Add("placement_alias");
		s_active_placement_alias = "remove_this";
		LastExternalInterstitialTime = 5.0;
		
		on_interstitial_displayed_listener("provider", "placement_alias");
		
		Unit.test(s_pending_placement_aliases.Contains("placement_alias") == false);
		Unit.test(s_active_placement_alias == "placement_alias");
		Unit.test(LastExternalInterstitialTime != 5.0);
		
		return true;
	}
	
	/// <summary>
	/// An internal provider must leave the external time at 5.0, and a non-internal provider must
	/// change it. Both must remove the pending alias.
	/// </summary>
	static bool unit_test_on_interstitial_failed_event_listener()
	{
		s_pending_placement_aliases.Add("placement_alias");
		LastExternalInterstitialTime = 5.0;

		on_interstitial_failed_event_listener("InternalInterstitial", "placement_alias");
		Unit.test(s_pending_placement_aliases.Contains("placement_alias") == false);
		Unit.test(LastExternalInterstitialTime == 5.0);
		
		s_pending_placement_aliases.Add("placement_alias");
		on_interstitial_failed_event_listener("provider", "placement_alias");
		Unit.test(s_pending_placement_aliases.Contains("placement_alias") == false);
		Unit.test(LastExternalInterstitialTime != 5.0);
		
		return true;
	}
	
	static bool unit_test_on_interstitial_dismissed_listener()
	{
		// Can't test b/c the behavior of this depends on ABVariables, which are hard to mock right now
		return true;
	}
	
	/// <summary>
	/// Adds a callback and checks that the cancel listener clears it after invoking it.
	/// </summary>
	static bool unit_test_on_interstitial_quit_cancelled_listener()
	{
		s_on_quit_cancelled += unit_test_add_listener;
		Unit.test(s_on_quit_cancelled != null);
		
		on_interstitial_quit_cancelled_listener();
		Unit.test(s_on_quit_cancelled == null);
		return true;
	}
	
	/// <summary>
	/// The advisor is passed as old_advisor with a null new one, which counts as a swap and so
	/// queues AdvisorSwap.
	/// </summary>
	static bool unit_test_on_advisor_activated_listener()
	{
		bool expected_result = true;
		AdvisorBase advisor = new AdvisorBase();
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.AdvisorSwap) == false);
		
		on_advisor_activated_listener(LineageType.Earth, 0, null, advisor);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.AdvisorSwap) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	/// <summary>
	/// A house built from a default house definition is enough to take the BuyHouse branch. The
	/// upgrade info is not read.
	/// </summary>
	static bool unit_test_on_building_purchase_listener()
	{
		bool expected_result = true;
		BuildingDefinitionHouse definition = new BuildingDefinitionHouse();
		BuildingHouse house = new BuildingHouse(definition, 0);
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.BuyHouse) == false);
		
		on_building_purchase_listener(house, null);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.BuyHouse) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	/// <summary>
	/// The first event uses Doubling None and queues only LumpSum. The second uses IncentVideo
	/// without having been incentivized, so it queues only AdDeclined.
	/// </summary>
	static bool unit_test_on_lucky_event_accepted_listener()
	{
		bool expected_result = true;
		
		LuckyEvent lucky_event = new LuckyEvent(new LuckyEventDefinition(LuckyEventType.CurrencySoft, LuckyEventSize.Small, 1, 0), LineageType.Earth, LuckyEventDoubling.None);

		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventLumpSum) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventAdDeclined) == false);
		
		on_lucky_event_accepted_listener(lucky_event);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventLumpSum) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventAdDeclined) == false);
		s_interstitial_queue.Clear();
		
		lucky_event = new LuckyEvent(new LuckyEventDefinition(LuckyEventType.TapCrit, LuckyEventSize.Big, 5.0f, 30), LineageType.Earth, LuckyEventDoubling.IncentVideo);
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventLumpSum) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventAdDeclined) == false);
		
		on_lucky_event_accepted_listener(lucky_event);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventLumpSum) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventAdDeclined) == expected_result);
		s_interstitial_queue.Clear();
		
		return true;
	}
	
	static bool unit_test_on_lucky_event_complete_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventTimer) == false);
		
		on_lucky_event_complete_listener(new LuckyEventTimedEffect(new LuckyEvent(new LuckyEventDefinition(LuckyEventType.Invalid, LuckyEventSize.Invalid, 1, 0), LineageType.Invalid, LuckyEventDoubling.None)));
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventTimer) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	static bool unit_test_on_lucky_event_expired_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventTimer) == false);
		
		on_lucky_event_expired_listener(new LuckyEvent(new LuckyEventDefinition(LuckyEventType.Invalid, LuckyEventSize.Invalid, 1, 0), LineageType.Invalid, LuckyEventDoubling.None));
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.LuckyEventTimer) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	/// <summary>
	/// The resource argument is null because only the delta is read. A delta of -1 counts as
	/// spending.
	/// </summary>
	static bool unit_test_on_currency_premium_changed_listener()
	{
		LastCurrencyPremiumSpentTime = Main.CurrentTime - 1 * GameHelper.SECONDS_PER_HOUR;
		Unit.test(LastCurrencyPremiumSpentTime != Main.CurrentTime);
		
		on_currency_premium_changed_listener(null, -1, PlayerResourceSource.Debug);
		Unit.test(LastCurrencyPremiumSpentTime == Main.CurrentTime);
		return true;
	}
	
	static bool unit_test_on_popup_confirmation_premium_decline_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupConfirmationPremiumDismiss) == false);
		
		on_popup_confirmation_premium_decline_listener();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupConfirmationPremiumDismiss) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	/// <summary>
	/// Each popup type is dismissed in turn. Earlier placements stay queued, which shows that each
	/// dismiss adds only its own placement.
	/// </summary>
	static bool unit_test_on_popup_dismiss_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupAdvisorGachaDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupNotEnoughCurrencyDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.GameStart) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupProfitBoostDismiss) == false);
		
		on_popup_dismiss_listener(new PopupAdvisorGacha());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupAdvisorGachaDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupNotEnoughCurrencyDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.GameStart) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupProfitBoostDismiss) == false);
		
		on_popup_dismiss_listener(new PopupNotEnoughCurrencyPremium());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupAdvisorGachaDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupNotEnoughCurrencyDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.GameStart) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupProfitBoostDismiss) == false);
		
		on_popup_dismiss_listener(new PopupOfflineIncome());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupAdvisorGachaDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupNotEnoughCurrencyDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.GameStart) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupProfitBoostDismiss) == false);

		on_popup_dismiss_listener(new PopupProfitBoost());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupAdvisorGachaDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupNotEnoughCurrencyDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.GameStart) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupProfitBoostDismiss) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	static bool unit_test_on_screen_dismiss_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == false);
		
		on_screen_dismiss_listener(new ScreenAdvisorSelection());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == false);
		
		on_screen_dismiss_listener(new ScreenFortuneWheel());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == false);
		
		on_screen_dismiss_listener(new ScreenGoldEmpire());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == false);
		
		on_screen_dismiss_listener(new ScreenPrestige());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == false);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == false);
		
		on_screen_dismiss_listener(new ScreenRewardCrates());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == false);
		
		on_screen_dismiss_listener(new ScreenShop());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenAdvisorSelectionDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenFortuneWheelDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenGoldEmpireDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenPrestigeDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenRewardCratesDismiss) == expected_result);
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenShopDismiss) == expected_result);

		s_interstitial_queue.Clear();
		return true;
	}
	
	static bool unit_test_on_screen_show_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenMapShow) == false);
		
		on_screen_show_listener(new ScreenMap());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ScreenMapShow) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	static bool unit_test_on_rebuild_decline_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		
		on_rebuild_decline_listener();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.PopupRebuildDismiss) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	static bool unit_test_on_toast_click_listener()
	{
		bool expected_result = true;
		
		s_interstitial_queue.Clear();
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ToastHouse) == false);
		
		on_toast_click_listener(new ToastHouse());
		Unit.test(s_interstitial_queue.Contains(InterstitialPlacement.ToastHouse) == expected_result);
		
		s_interstitial_queue.Clear();
		return true;
	}
	
	/// <summary>
	/// The listener ignores its argument, so null is enough to check the reset.
	/// </summary>
	static bool unit_test_on_input_listener()
	{
		s_idle_counter = 5;
		Unit.test(s_idle_counter == 5);
		
		on_input_listener(null);
		Unit.test(s_idle_counter == 0);
		return true;
	}
	
	static bool unit_test_quit()
	{
		// Can't test - quits the app
		return true;
	}
	
	static bool unit_test_Awake()
	{
		return true;
	}
	#endregion // Unit Test
	#endregion // Methods
}
