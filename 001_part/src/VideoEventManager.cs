/*
 * Runs a one-day rewarded-video event whose kind comes from an A/B variable. setup picks the kind,
 * falling back from a locked prestige kind to CurrencyPrestigeA. It opens a one-day window at the
 * configured date and resets the saved amount and watch count when that date differs from the
 * cached one. update_state derives Active or Invalid from the clock, reschedules itself for the
 * window end, wipes saved data when the event lapses, and raises a change event only on
 * transitions. Each successful video bumps the saved watch count and returns a reward of the
 * cached amount. State lives in statics plus SaveSystem keys, which the unit_test methods set
 * directly.
 */
using System;
using UnityEngine;

public class VideoEventManager : MonoBehaviourSingletonTycoon<VideoEventManager>
{
	public static event Action on_video_event_state_changed_event;

	public static PlayerResourceType ActivePlayerResource { get; private set; }
	public static VideoEventType ActiveVideoEvent { get; private set; }
	/// <summary>
	/// Persisted under a save key, so it survives restarts. While it is zero, setup leaves
	/// ActivePlayerResource Invalid.
	/// </summary>
	public static double CurrencyAmount { get { return SaveSystem.get_double(SAVE_KEY_CURRENCY_AMOUNT); } private set { SaveSystem.set_double(SAVE_KEY_CURRENCY_AMOUNT, value); } }
	public static DateTime DateActive { get { return s_date_active; } }
	public static FeatureState FeatureState { get
		{
			// Reports Invalid unless both an event kind and a resource are chosen, even when the
			// backing state is Active. For example, a cached amount of 0 keeps the resource
			// Invalid, so IsAvailable is false.
			if(ActiveVideoEvent == VideoEventType.Invalid || ActivePlayerResource == PlayerResourceType.Invalid) { return FeatureState.Invalid; }
			return s_feature_state;
		} }
	public static bool IsAvailable { get { return FeatureState != FeatureState.Invalid; } }
	/// <summary>
	/// The limit is the A/B value but never below MIN_NUM_VIDEOS; watched videos are subtracted and
	/// the result is clamped at 0. With a limit of 2 and 1 watched, max(3,2)-1 gives 2. With 5
	/// watched, it gives 0.
	/// </summary>
	public static int NumVideosRemaining { get { return Mathf.Max(0, Mathf.Max(MIN_NUM_VIDEOS, ABVariables.VIDEO_EVENT_LIMIT.Value) - NumVideosWatched); } }
	public static int NumVideosWatched { get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS); } private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); } }
	public static double SecondsRemaining
	{
		get
		{
			// Outside Active the end falls back to DEFAULT_DATE, so the live window end is used
			// only while Active.
			DateTime end_time = GameHelperTycoon.DEFAULT_DATE;
			if(FeatureState == FeatureState.Active)
			{
				end_time = s_date_end;
			}
			// An end already past yields 0 rather than a negative span. For example, an end 86400
			// seconds ahead returns 86400.
			return end_time < Main.Date ? 0 : (end_time - Main.Date).TotalSeconds;
		}
	}

	/// <summary>
	/// Holds the start date of the event that last filled the saved amount and count. setup
	/// compares it with the current start to detect a new event.
	/// </summary>
	private static DateTime DateCached { get { return SaveSystem.get_date(SAVE_KEY_DATE_CACHED, GameHelperTycoon.DEFAULT_DATE); } set { SaveSystem.set_date(SAVE_KEY_DATE_CACHED, value); } }

	private const string SAVE_KEY_CURRENCY_AMOUNT = "VideoEventManager::CurrencyAmount";
	private const string SAVE_KEY_DATE_CACHED = "VideoEventManager::DateCached";
	private const string SAVE_KEY_NUM_VIDEOS = "VideoEventManager::NumVideos";

	private const int MIN_NUM_VIDEOS = 3;

	/// <summary>
	/// Serialized on the singleton instance and read through Data in cache_data: the amount for
	/// gold-empire events and the amount for prestige events.
	/// </summary>
	[SerializeField] private double m_amount_gold_empire;
	[SerializeField] private double m_coefficient_prestige;

	/// <summary>
	/// Holds the pending timed call of update_state. It is passed by ref so wait_to_call can
	/// replace it.
	/// </summary>
	private static Coroutine s_coroutine_update_state;

	private static DateTime s_date_active = default(DateTime);
	private static DateTime s_date_end = default(DateTime);
	private static FeatureState s_feature_state = FeatureState.Invalid;
	/// <summary>
	/// The last state that raised the change event. Comparing against it makes update_state fire
	/// only on transitions.
	/// </summary>
	private static FeatureState s_feature_state_previous = FeatureState.Invalid;

	public static void setup()
	{
		// Reset all statics first, so a repeated setup never reuses the previous window or state.
		s_date_active = s_date_end = default(DateTime);
		s_feature_state_previous = s_feature_state = FeatureState.Invalid;
		ActivePlayerResource = PlayerResourceType.Invalid;

		// The A/B string is parsed case-insensitively. Empty or unknown text yields Invalid, which
		// is never unlocked and so ends setup below.
		ActiveVideoEvent = get_video_event_type(ABVariables.VIDEO_EVENT_TYPE.Value);
		if(!is_unlocked(ActiveVideoEvent))
		{
			// A locked CurrencyPrestigeB or CurrencyPrestigeC falls back to CurrencyPrestigeA when
			// that one is unlocked. Any other locked kind disables the event.
			if(is_prestige(ActiveVideoEvent) && is_unlocked(VideoEventType.CurrencyPrestigeA))
			{
				ActiveVideoEvent = VideoEventType.CurrencyPrestigeA;
			}
			else
			{
				ActiveVideoEvent = VideoEventType.Invalid;
			}
		}

		if(ActiveVideoEvent == VideoEventType.Invalid)
		{
			return;
		}
		s_date_active = GameHelperTycoon.get_date(ABVariables.VIDEO_EVENT_DATE_ACTIVE);
		// The window runs exactly one day from the configured start: active when start <= now <
		// end.
		s_date_end = s_date_active.AddDays(1);
		// A different start date means a new event. Wipe the amount and watch count, then store
		// the fresh amount and the date. The same date keeps progress across sessions.
		if(s_date_active != DateCached)
		{
			clear_data();
			cache_data();
		}
		// The resource is set only when an amount exists, which, through FeatureState, also gates
		// availability.
		if(CurrencyAmount > 0)
		{
			ActivePlayerResource = get_player_resource_type(ActiveVideoEvent);
		}
		// State is evaluated before subscribing, so the first change event can fire during setup.
		update_state();
		add_listeners();
	}

	public static LineageType get_lineage_type(VideoEventType video_event_type)
	{
		switch(video_event_type)
		{
			case VideoEventType.CurrencyPrestigeA: return LineageType.Earth;
			case VideoEventType.CurrencyPrestigeB: return LineageType.Space;
			case VideoEventType.CurrencyPrestigeC: return LineageType.Jungle;
		}
		return LineageType.Invalid;
	}

	public static PlayerResourceType get_player_resource_type(VideoEventType video_event_type)
	{
		switch(video_event_type)
		{
			case VideoEventType.CurrencyPrestigeA: return PlayerResourceType.CurrencyPrestigeA;
			case VideoEventType.CurrencyPrestigeB: return PlayerResourceType.CurrencyPrestigeB;
			case VideoEventType.CurrencyPrestigeC: return PlayerResourceType.CurrencyPrestigeC;
			case VideoEventType.FortuneWheel: return PlayerResourceType.TokenFortuneWheel;
			case VideoEventType.GoldEmpire: return PlayerResourceType.CurrencyGoldEmpire;
		}
		return PlayerResourceType.Invalid;
	}

	/// <summary>
	/// Null or empty text is caught up front. Any other text that Enum.Parse rejects throws, and
	/// the exception is swallowed to return Invalid.
	/// </summary>
	public static VideoEventType get_video_event_type(string video_event_string)
	{
		if(string.IsNullOrEmpty(video_event_string))
		{
			return VideoEventType.Invalid;
		}
		try
		{
			return (VideoEventType)Enum.Parse(typeof(VideoEventType), video_event_string, true);
		}
		catch(Exception) { }
		return VideoEventType.Invalid;
	}

	/// <summary>
	/// Does not check availability itself, so callers gate it with is_video_available. The count is
	/// raised before the reward is built, and the reward uses the current cached amount and
	/// resource.
	/// </summary>
	public static RewardPlayerResource incent_video_successful()
	{
		NumVideosWatched++;
		return new RewardPlayerResource(ActivePlayerResource, CurrencyAmount, RewardSource.VideoEvent);
	}

	/// <summary>
	/// Uses the FeatureState property, so it also requires a chosen resource, not just an open
	/// window.
	/// </summary>
	public static bool is_active(VideoEventType video_event_type)
	{
		return video_event_type == ActiveVideoEvent &&
			FeatureState == FeatureState.Active;
	}

	public static bool is_prestige(VideoEventType video_event_type)
	{
		switch(video_event_type)
		{
			case VideoEventType.CurrencyPrestigeA:
			case VideoEventType.CurrencyPrestigeB:
			case VideoEventType.CurrencyPrestigeC: { return true; }
		}
		return false;
	}

	/// <summary>
	/// Maps a lineage to its prestige kind and answers true only while Active with that kind
	/// chosen. Any other lineage yields false.
	/// </summary>
	public static bool is_prestige_active(LineageType lineage_type)
	{
		if(FeatureState != FeatureState.Active)
		{
			return false;
		}

		switch(lineage_type)
		{
			case LineageType.Earth: { return ActiveVideoEvent == VideoEventType.CurrencyPrestigeA; }
			case LineageType.Space: { return ActiveVideoEvent == VideoEventType.CurrencyPrestigeB; }
			case LineageType.Jungle: { return ActiveVideoEvent == VideoEventType.CurrencyPrestigeC; }
		}
		return false;
	}

	/// <summary>
	/// CurrencyPrestigeA needs more than one Earth prestige, while CurrencyPrestigeB and
	/// CurrencyPrestigeC need at least one. Any other kind, including Invalid, is locked.
	/// </summary>
	public static bool is_unlocked(VideoEventType video_event_type)
	{
		switch(video_event_type)
		{
			case VideoEventType.CurrencyPrestigeA: { return Statistics.get_num_prestiges(LineageType.Earth) > 1; }
			case VideoEventType.CurrencyPrestigeB: { return Statistics.get_num_prestiges(LineageType.Space) > 0; }
			case VideoEventType.CurrencyPrestigeC: { return Statistics.get_num_prestiges(LineageType.Jungle) > 0; }
			case VideoEventType.FortuneWheel: { return FortuneWheelManager.IsAvailable; }
			case VideoEventType.GoldEmpire: { return GoldEmpireManager.IsAvailable; }
		}
		return false;
	}

	public static bool is_prestige_video_available(LineageType lineage_type)
	{
		if(!is_prestige_active(lineage_type))
		{
			return false;
		}

		// Beyond the active check, a video also needs a network connection and at least one
		// remaining view.
		return NetworkStateManager.isConnected && NumVideosRemaining > 0;
	}

	/// <summary>
	/// Checks the state first, then the kind, then connectivity and the remaining count. Every
	/// check must pass.
	/// </summary>
	public static bool is_video_available(VideoEventType video_event_type)
	{
		if(FeatureState != FeatureState.Active)
		{
			return false;
		}
		if(video_event_type != ActiveVideoEvent)
		{
			return false;
		}

		return NetworkStateManager.isConnected && NumVideosRemaining > 0;
	}

	/// <summary>
	/// Calls compile away unless DEBUG or UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_cycle_video_event_type()
	{
		VideoEventType video_event_type = ActiveVideoEvent;
		do
		{
			// Steps to the next kind and wraps after GoldEmpire to Invalid, skipping locked kinds.
			// Invalid is never unlocked, so the wrap passes through it. Returning to the start
			// kind stops the loop, which prevents endless cycling when nothing else is unlocked.
			if(video_event_type < VideoEventType.GoldEmpire)
			{
				video_event_type++;
			}
			else
			{
				video_event_type = VideoEventType.Invalid;
			}
			if(video_event_type == ActiveVideoEvent)
			{
				break;
			}
		}
		while(!is_unlocked(video_event_type));
		// Only the kind changes. The resource, amount and window stay as they were.
		ActiveVideoEvent = video_event_type;
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_end_early(double seconds)
	{
		// Moves the end to now plus the given seconds and reschedules update_state for that span.
		// Outside Active, SecondsRemaining is 0, so the call runs immediately.
		s_date_end = Main.Date.AddSeconds(seconds);
		wait_to_call(update_state, ref s_coroutine_update_state, (float)SecondsRemaining);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_start_early(VideoEventType video_event_type, double seconds)
	{
		// Sets the kind and its resource and refills the saved amount without touching the window
		// dates.
		ActiveVideoEvent = video_event_type;
		ActivePlayerResource = get_player_resource_type(ActiveVideoEvent);
		cache_data();
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_start_early(double seconds)
	{
		// Shifts the start to now plus seconds. With a positive value, now falls before the start,
		// so update_state reports Invalid and schedules nothing.
		s_date_active = Main.Date.AddSeconds(seconds);
		s_date_end = s_date_active.AddDays(1);
		update_state();
	}

	public override void editor_validate() { }

	protected override void on_stop_all_coroutines()
	{
		// Clears the handle once coroutines are stopped, so update_state starts a fresh timed call
		// next time.
		s_coroutine_update_state = null;
	}

	static void add_listeners()
	{
		// Re-evaluates on unpause, so a window that opened or closed while the game was paused is
		// picked up.
		Main.on_game_unpause_event += on_game_unpause_listener;
	}

	static void cache_data()
	{
		// Recording the start date lets the next setup on the same event skip the wipe.
		DateCached = s_date_active;
		PlayerResourceType prt = PlayerResourceType.Invalid;
		// Uses the same kind-to-resource mapping as get_player_resource_type.
		switch(ActiveVideoEvent)
		{
			case VideoEventType.CurrencyPrestigeA: prt = PlayerResourceType.CurrencyPrestigeA; break;
			case VideoEventType.CurrencyPrestigeB: prt = PlayerResourceType.CurrencyPrestigeB; break;
			case VideoEventType.CurrencyPrestigeC: prt = PlayerResourceType.CurrencyPrestigeC; break;
			case VideoEventType.FortuneWheel: prt = PlayerResourceType.TokenFortuneWheel; break;
			case VideoEventType.GoldEmpire: prt = PlayerResourceType.CurrencyGoldEmpire; break;
		}
		// Prestige currencies get the prestige value and gold empire gets its configured amount.
		// Any other valid resource gets 1. Invalid leaves the amount unchanged, which is 0 after
		// clear_data.
		if(PlayerResourceManager.is_currency_prestige(prt))
		{
			CurrencyAmount = MonoBehaviourSingletonTycoon<VideoEventManager>.Data.m_coefficient_prestige;
		}
		else if(prt == PlayerResourceType.CurrencyGoldEmpire)
		{
			CurrencyAmount = MonoBehaviourSingletonTycoon<VideoEventManager>.Data.m_amount_gold_empire;
		}
		else if(prt != PlayerResourceType.Invalid)
		{
			CurrencyAmount = 1;
		}
	}

	static void clear_data()
	{
		CurrencyAmount = 0;
		// Resetting the cached date makes the next setup with a real start date see a mismatch and
		// refill the data.
		DateCached = GameHelperTycoon.DEFAULT_DATE;
		NumVideosWatched = 0;
	}

	static void on_game_unpause_listener()
	{
		update_state();
	}

	static void update_state()
	{
		// The window is half-open, so at exactly the end time the state is already Invalid.
		if(Main.Date >= s_date_active && Main.Date < s_date_end)
		{
			s_feature_state = FeatureState.Active;
		}
		else
		{
			s_feature_state = FeatureState.Invalid;
		}

		// Only an open window schedules the next check, at its end, which flips the state to
		// Invalid.
		if(s_feature_state != FeatureState.Invalid)
		{
			wait_to_call(update_state, ref s_coroutine_update_state, (float)SecondsRemaining);
		}

		// Compares the public FeatureState, which also needs a chosen kind and resource, against
		// the last reported value. For example, after a restart within the window, the previous
		// value is Invalid and the new one Active, so the event fires once.
		if(FeatureState == s_feature_state_previous)
		{
			return;
		}
		s_feature_state_previous = FeatureState;

		// When the event lapses, the amount and watch count are wiped, but ActivePlayerResource
		// and ActiveVideoEvent keep their values.
		if(s_feature_state == FeatureState.Invalid)
		{
			clear_data();
		}

		if(on_video_event_state_changed_event != null)
		{
			on_video_event_state_changed_event();
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	static void debug_set_video_event_type(VideoEventType video_event_type)
	{
		// Opens a one-day window starting now for the given kind, refills the amount, then
		// recomputes state so listeners hear about the change.
		ActiveVideoEvent = video_event_type;
		s_date_active = Main.Date;
		s_date_end = s_date_active.AddDays(1);
		cache_data();
		ActivePlayerResource = get_player_resource_type(ActiveVideoEvent);
		update_state();
	}

	/// <summary>
	/// Each test assumes the statics were reset by on_unit_test_start_listener before it runs.
	/// </summary>
	static bool unit_test_DateActive()
	{
		Unit.test(DateActive == GameHelperTycoon.DEFAULT_DATE);
		s_date_active = Main.Date;
		Unit.test(DateActive == Main.Date);
		s_date_active = Main.DEFAULT_DATE;
		Unit.test(DateActive == Main.DEFAULT_DATE);
		return true;
	}

	static bool unit_test_FeatureState()
	{
		// The Active backing state stays hidden until both an event kind and a resource are set.
		Unit.test(FeatureState == FeatureState.Invalid);
		s_feature_state = FeatureState.Active;
		Unit.test(FeatureState == FeatureState.Invalid);
		ActiveVideoEvent = VideoEventType.CurrencyPrestigeA;
		Unit.test(FeatureState == FeatureState.Invalid);
		ActivePlayerResource = PlayerResourceType.CurrencyPrestigeA;
		Unit.test(FeatureState == FeatureState.Active);
		return true;
	}

	static bool unit_test_IsAvailable()
	{
		Unit.test(IsAvailable == false);
		s_feature_state = FeatureState.Active;
		Unit.test(IsAvailable == false);
		ActiveVideoEvent = VideoEventType.CurrencyPrestigeA;
		Unit.test(IsAvailable == false);
		ActivePlayerResource = PlayerResourceType.CurrencyPrestigeA;
		Unit.test(IsAvailable == true);
		return true;
	}

	/// <summary>
	/// Uses the raw A/B limit as the expected remaining count with nothing watched, then checks
	/// that overshooting the limit clamps to 0.
	/// </summary>
	static bool unit_test_NumVideosRemaining()
	{
		int num_videos = ABVariables.VIDEO_EVENT_LIMIT.Value;
		Unit.test(NumVideosRemaining == num_videos);
		NumVideosWatched++;
		Unit.test(NumVideosRemaining == num_videos - 1);
		NumVideosWatched = num_videos + 1;
		Unit.test(NumVideosRemaining == 0);
		return true;
	}

	static bool unit_test_NumVideosWatched()
	{
		Unit.test(NumVideosWatched == 0);
		NumVideosWatched++;
		Unit.test(NumVideosWatched == 1);
		NumVideosWatched++;
		Unit.test(NumVideosWatched == 2);
		NumVideosWatched = 0;
		Unit.test(NumVideosWatched == 0);
		return true;
	}

	/// <summary>
	/// A past end and a default state both give 0, and an end one day ahead gives 86400.
	/// </summary>
	static bool unit_test_SecondsRemaining()
	{
		Unit.test(SecondsRemaining == 0);
		s_date_end = Main.Date.Subtract(new TimeSpan(24, 0, 0));
		Unit.test(SecondsRemaining == 0);
		s_date_end = Main.Date.AddSeconds(86400);
		Unit.test(SecondsRemaining == 86400);
		return true;
	}

	static bool unit_test_CurrencyAmount()
	{
		Unit.test(CurrencyAmount == 0);
		CurrencyAmount++;
		Unit.test(CurrencyAmount == 1);
		CurrencyAmount++;
		Unit.test(CurrencyAmount == 2);
		CurrencyAmount = 0;
		Unit.test(CurrencyAmount == 0);
		return true;
	}

	static bool unit_test_DateCached()
	{
		Unit.test(DateCached == GameHelperTycoon.DEFAULT_DATE);
		DateCached = Main.Date;
		Unit.test(DateCached == Main.Date);
		DateCached = Main.DEFAULT_DATE;
		Unit.test(DateCached == Main.DEFAULT_DATE);
		return true;
	}

	/// <summary>
	/// The expectations depend on the A/B variables and unlock state present at each of the two
	/// setup calls.
	/// </summary>
	static bool unit_test_setup()
	{
		setup();
		Unit.test(ActiveVideoEvent == VideoEventType.Invalid);
		setup();
		Unit.test(ActiveVideoEvent == VideoEventType.FortuneWheel);
		Unit.test(s_date_active.Year == Main.Date.Year);
		Unit.test(s_date_active.Month == Main.Date.Month);
		Unit.test(s_date_active.Day == Main.Date.Day);
		Unit.test(s_date_end == s_date_active.AddDays(1));
		Unit.test(ActivePlayerResource == PlayerResourceType.TokenFortuneWheel);
		Unit.test(CurrencyAmount == 1);
		Unit.test(FeatureState == FeatureState.Active);
		return true;
	}

	static bool unit_test_get_lineage_type()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			LineageType lineage_type = get_lineage_type(video_event_type);
			switch(video_event_type)
			{
				case VideoEventType.CurrencyPrestigeA: Unit.test(lineage_type == LineageType.Earth); break;
				case VideoEventType.CurrencyPrestigeB: Unit.test(lineage_type == LineageType.Space); break;
				case VideoEventType.CurrencyPrestigeC: Unit.test(lineage_type == LineageType.Jungle); break;
				default: Unit.test(lineage_type == LineageType.Invalid); break;
			}
		}
		return true;
	}

	static bool unit_test_get_player_resource_type()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			PlayerResourceType prt = get_player_resource_type(video_event_type);
			switch(video_event_type)
			{
				case VideoEventType.CurrencyPrestigeA: Unit.test(prt == PlayerResourceType.CurrencyPrestigeA); break;
				case VideoEventType.CurrencyPrestigeB: Unit.test(prt == PlayerResourceType.CurrencyPrestigeB); break;
				case VideoEventType.CurrencyPrestigeC: Unit.test(prt == PlayerResourceType.CurrencyPrestigeC); break;
				case VideoEventType.FortuneWheel: Unit.test(prt == PlayerResourceType.TokenFortuneWheel); break;
				case VideoEventType.GoldEmpire: Unit.test(prt == PlayerResourceType.CurrencyGoldEmpire); break;
				default: Unit.test(prt == PlayerResourceType.Invalid); break;
			}
		}
		return true;
	}

	static bool unit_test_get_video_event_type()
	{
		Unit.test(get_video_event_type(null) == VideoEventType.Invalid);
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			Unit.test(get_video_event_type(EnumCache.VIDEO_EVENT_TYPE[video_event_type]) == video_event_type);
		}
		return true;
	}

	static bool unit_test_incent_video_successful()
	{
		Unit.test(incent_video_successful() != null);
		Unit.test(NumVideosWatched == 1);
		return true;
	}

	static bool unit_test_is_active()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			s_feature_state = FeatureState.Invalid;
			Unit.test(is_active(video_event_type) == false);
			if(video_event_type == VideoEventType.Invalid)
			{
				Unit.test(is_active(video_event_type) == false);
			}
			else
			{
				Unit.test(is_active(video_event_type) == true);
			}
		}
		return true;
	}

	static bool unit_test_is_prestige()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			switch(video_event_type)
			{
				case VideoEventType.CurrencyPrestigeA:
				case VideoEventType.CurrencyPrestigeB:
				case VideoEventType.CurrencyPrestigeC: { Unit.test(is_prestige(video_event_type)); } break;
				default: { Unit.test(!is_prestige(video_event_type)); } break;
			}
		}
		return true;
	}

	static bool unit_test_is_prestige_active()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			LineageType lineage_type = get_lineage_type(video_event_type);
			s_feature_state = FeatureState.Invalid;
			Unit.test(is_prestige_active(lineage_type) == false);
			if(is_prestige(video_event_type))
			{
				Unit.test(is_prestige_active(lineage_type) == true);
			}
			else
			{
				Unit.test(is_prestige_active(lineage_type) == false);
			}
		}
		return true;
	}

	static bool unit_test_is_unlocked()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			switch(video_event_type)
			{
				case VideoEventType.CurrencyPrestigeA: { Unit.test(is_unlocked(video_event_type) == Statistics.get_num_prestiges(LineageType.Earth) > 1); } break;
				case VideoEventType.CurrencyPrestigeB: { Unit.test(is_unlocked(video_event_type) == Statistics.get_num_prestiges(LineageType.Space) > 0); } break;
				case VideoEventType.CurrencyPrestigeC: { Unit.test(is_unlocked(video_event_type) == Statistics.get_num_prestiges(LineageType.Jungle) > 0); } break;
				case VideoEventType.FortuneWheel: { Unit.test(is_unlocked(video_event_type) == FortuneWheelManager.IsAvailable); } break;
				case VideoEventType.GoldEmpire: { Unit.test(is_unlocked(video_event_type) == GoldEmpireManager.IsAvailable); } break;
				default: { Unit.test(is_unlocked(video_event_type) == false); } break;
			}
		}
		return true;
	}

	static bool unit_test_is_video_available()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			VideoEventType video_event_type = EnumList.VIDEO_EVENT_TYPE[i];
			s_feature_state = FeatureState.Invalid;
			Unit.test(is_video_available(video_event_type) == false);
			if(video_event_type == VideoEventType.Invalid)
			{
				Unit.test(is_video_available(video_event_type) == false);
			}
			else
			{
				Unit.test(is_video_available(video_event_type) == true);
			}
		}
		return true;
	}

	static bool unit_test_on_stop_all_coroutines()
	{
		Unit.test(s_coroutine_update_state == null);
		return true;
	}

	/// <summary>
	/// Cycles every kind through cache_data and checks the amount rule for each one. Invalid stays
	/// 0 only because nothing has set the amount before it in the loop.
	/// </summary>
	static bool unit_test_cache_data()
	{
		for(int i = 0; i < EnumList.VIDEO_EVENT_TYPE.Length; i++)
		{
			ActiveVideoEvent = EnumList.VIDEO_EVENT_TYPE[i];
			cache_data();
			Unit.test(DateCached == s_date_active);
			switch(ActiveVideoEvent)
			{
				case VideoEventType.CurrencyPrestigeA:
				case VideoEventType.CurrencyPrestigeB:
				case VideoEventType.CurrencyPrestigeC: { Unit.test(CurrencyAmount == Data.m_coefficient_prestige); } break;
				case VideoEventType.GoldEmpire: { Unit.test(CurrencyAmount == Data.m_amount_gold_empire); } break;
				case VideoEventType.Invalid: { Unit.test(CurrencyAmount == 0); } break;
				default: { Unit.test(CurrencyAmount == 1); } break;
			}
		}
		return true;
	}

	/// <summary>
	/// Fills all three saved values first, so the test proves each one is reset.
	/// </summary>
	static bool unit_test_clear_data()
	{
		CurrencyAmount = 1;
		DateCached = Main.Date;
		NumVideosWatched = 1;
		clear_data();
		Unit.test(CurrencyAmount == 0);
		Unit.test(DateCached == GameHelperTycoon.DEFAULT_DATE);
		Unit.test(NumVideosWatched == 0);
		return true;
	}

	/// <summary>
	/// With the default dates, and then with only the start set, the window is empty, so no call is
	/// scheduled. Once the end is a day ahead, the state turns Active and a timed call exists.
	/// </summary>
	static bool unit_test_update_state()
	{
		update_state();
		Unit.test(s_feature_state == FeatureState.Invalid);
		Unit.test(s_coroutine_update_state == null);
		s_date_active = Main.Date;
		update_state();
		Unit.test(s_feature_state == FeatureState.Invalid);
		Unit.test(s_coroutine_update_state == null);
		s_date_end = s_date_active.AddSeconds(86400);
		update_state();
		Unit.test(s_feature_state == FeatureState.Active);
		Unit.test(s_coroutine_update_state != null);
		return true;
	}

	static void unit_test_add_listener()
	{
		// Removing before adding keeps repeated registration from attaching the handler twice.
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}

	static void unit_test_clear_ab_variables() { }

	static void unit_test_set_ab_variables() { }

	/// <summary>
	/// Stops pending calls and resets every static to its Invalid default. The SaveSystem values
	/// are not touched here.
	/// </summary>
	static void on_unit_test_start_listener()
	{
		stop_all_coroutines();
		ActivePlayerResource = PlayerResourceType.Invalid;
		ActiveVideoEvent = VideoEventType.Invalid;
		s_date_active = s_date_end = default(DateTime);
		s_feature_state_previous = s_feature_state = FeatureState.Invalid;
	}
}
