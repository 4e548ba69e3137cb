/*
 * Runs the timed lucky-event cycle. A coroutine waits until the saved next-event time, then picks
 * an event (a cached debug definition, a scripted first event on Earth, or a random weighted
 * definition) and raises it as pending. The player then accepts it, doubles it or lets it expire.
 * Accepting either claims an instant event or starts a timed effect; accepting or expiring then
 * clears the pending event and schedules the next one, with a delay drawn from a cooldown tier
 * that moves by how long the player took to respond. Decline, expiry and incent counters live in
 * SaveSystem, while per-lineage bonus coefficients are recomputed whenever perks or advisors
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class LuckyEventManager : MonoBehaviourSingletonTycoon<LuckyEventManager>
{
    public const double INCENTIVIZED_COEFFICIENT = 2.0;

    private const float POLL_RATE = 0.5f;

    /// <summary>
    /// One parsed cooldown range. Value draws a new random number between Min and Max on every
    /// read, so two reads in one expression can differ.
    /// </summary>
    private class CooldownTier
    {
        public float Min { get; set; }
        public float Max { get; set; }

        public float Value { get { return UnityEngine.Random.Range( Min, Max ); } }
    }

    /// <summary>
    /// A franchise upgrade pulls the next event forward only when at most this many seconds remain
    /// before it.
    /// </summary>
    private const double THRESHOLD_BUILDING_UPGRADE = 10.0;
    /// <summary>
    /// IsDoublingAvailable needs at least 3 declined video offers in total, or a
    /// DeclineSessionCounter of 2, which takes declines in three consecutive sessions.
    /// </summary>
    private const int THRESHOLD_DECLINE_INCENT = 3;
    private const int THRESHOLD_DECLINE_SESSIONS = 2;

    private const string SAVE_KEY_DECLINE_COUNTER = "LuckyEventManager::DeclineCounter";
    private const string SAVE_KEY_DECLINE_SESSION = "LuckyEventManager::DeclineSession";
    private const string SAVE_KEY_DECLINE_SESSION_COUNTER = "LuckyEventManager::DeclineSessionCounter";

    private const string SAVE_KEY_EXPIRED_COUNTER = "LuckyEventManager::ExpiredCounter";
    private const string SAVE_KEY_EXPIRED_SESSION = "LuckyEventManager::ExpiredSession";
    private const string SAVE_KEY_EXPIRED_SESSION_COUNTER = "LuckyEventManager::ExpiredSessionCounter";

    private const string SAVE_KEY_COOLDOWN_TIER = "LuckyEventManager::CooldownTier";
    private const string SAVE_KEY_INCENT_COOLDOWN = "LuckyEventManager::IncentCooldown";
    private const string SAVE_KEY_REWARD_MULTIPLIER = "LuckyEventManager::RewardMultiplier";
    private const string SAVE_KEY_TIME_NEXT_EVENT = "LuckyEventManager::DateNextEvent";

    public static event Action<LuckyEvent> on_lucky_event_accepted_event = null;
    public static event Action<LuckyEvent> on_lucky_event_available_event = null;
    public static event Action<LuckyEventTimedEffect> on_lucky_event_complete_event = null;
    public static event Action<LuckyEvent> on_lucky_event_expired_event = null;

    /// <summary>
    /// Per-lineage multipliers filled by update_bonus_coefficient for each lineage during setup.
    /// The get_ methods look lineages up directly, so an entry must exist before it is read.
    /// </summary>
    private static Dictionary<LineageType, double> s_bonus_coefficient_duration = new Dictionary<LineageType, double>();
    private static Dictionary<LineageType, double> s_bonus_coefficient_value = new Dictionary<LineageType, double>();

    /// <summary>
    /// Filled by setup. At least one tier must parse, since CooldownTierCurrent clamps to Count - 1
    /// and callers index this list directly.
    /// </summary>
    private static List<CooldownTier> s_cooldown_tiers = new List<CooldownTier>( 7 );

    /// <summary>
    /// One shared wait object serves every timer poll.
    /// </summary>
    private static readonly YieldInstruction WAIT_FOR_POLL = new WaitForSeconds( POLL_RATE );

    [SerializeField]
    private LuckyEventDefinition[] m_lucky_event_effects_default = null;
    [SerializeField]
    private LuckyEventDefinition[] m_lucky_event_effects_non_converter = null;

    /// <summary>
    /// Built from an AB string on first need and then kept. Index N is the event offered when N
    /// Earth events have been collected.
    /// </summary>
    private static List<LuckyEvent> s_first_lucky_events = null;

    private static Coroutine s_coroutine_timer = null;

    /// <summary>
    /// Cached on first read, so later changes to the price variable aren't picked up.
    /// </summary>
    private static PlayerResourceDelta s_doubling_price = null;

    /// <summary>
    /// Debug-chosen definition that select_lucky_event uses once in place of the normal pick.
    /// </summary>
    public static LuckyEventDefinition CachedLuckyEvent { get; set; }
    public static LuckyEventTimedEffect CurrentTimedEvent { get; private set; }
    /// <summary>
    /// Offered event awaiting accept or expire; null between offers.
    /// </summary>
    public static LuckyEvent PendingLuckyEvent { get; private set; }

    /// <summary>
    /// Set to true when the trigger is caused by the cached event - useful to *not* mark the delivery time as 'lucky event sent', when using the cheat.
    /// </summary>
    public static bool IsTriggeredFromCache { get; private set; }

    public static int CooldownTierCurrent
    {
        // Reads default to the AB starting tier, and both reads and writes clamp to valid indices,
        // so ++ or -- at either end stays put. For example, with 7 tiers, 6 + 1 is saved as 6.
        get { return Mathf.Clamp( SaveSystem.get_int( SAVE_KEY_COOLDOWN_TIER, ABVariables.LUCKY_EVENTS_STARTING_COOLDOWN_TIER.Value ), 0, s_cooldown_tiers.Count - 1 ); }
        private set { SaveSystem.set_int( SAVE_KEY_COOLDOWN_TIER, Mathf.Clamp( value, 0, s_cooldown_tiers.Count - 1 ) ); }
    }

    /// <summary>
    /// The currently active lucky event.
    /// </summary>
    /// <value>The type of the current lucky event.</value>
    public static LuckyEventType CurrentLuckyEventType => CurrentTimedEvent != null ? CurrentTimedEvent.LuckyEventType : LuckyEventType.Invalid;

    public static int DeclineCounter
    {
        get { return SaveSystem.get_int( SAVE_KEY_DECLINE_COUNTER, 0 ); }
        private set { SaveSystem.set_int( SAVE_KEY_DECLINE_COUNTER, value ); }
    }

    public static int DeclineSession
    {
        get { return SaveSystem.get_int( SAVE_KEY_DECLINE_SESSION, 0 ); }
        private set { SaveSystem.set_int( SAVE_KEY_DECLINE_SESSION, value ); }
    }

    public static int DeclineSessionCounter
    {
        get { return SaveSystem.get_int( SAVE_KEY_DECLINE_SESSION_COUNTER, 0 ); }
        private set { SaveSystem.set_int( SAVE_KEY_DECLINE_SESSION_COUNTER, value ); }
    }

    /// <summary>
    /// Cost of the doubling event.
    /// </summary>
    public static PlayerResourceDelta DoublingPrice
    {
        get
        {
            if( s_doubling_price == null )
            {
                s_doubling_price = new PlayerResourceDelta( PlayerResourceType.CurrencyPremium, ABVariables.LUCKY_EVENTS_DOUBLING_PRICE.Value );
            }

            return s_doubling_price;
        }
    }

    public static int ExpiredCounter
    {
        get { return SaveSystem.get_int( SAVE_KEY_EXPIRED_COUNTER, 0 ); }
        private set { SaveSystem.set_int( SAVE_KEY_EXPIRED_COUNTER, value ); }
    }

    public static int ExpiredSession
    {
        get { return SaveSystem.get_int( SAVE_KEY_EXPIRED_SESSION, 0 ); }
        private set { SaveSystem.set_int( SAVE_KEY_EXPIRED_SESSION, value ); }
    }

    public static int ExpiredSessionCounter
    {
        get { return SaveSystem.get_int( SAVE_KEY_EXPIRED_SESSION_COUNTER, 0 ); }
        private set { SaveSystem.set_int( SAVE_KEY_EXPIRED_SESSION_COUNTER, value ); }
    }

    /// <summary>
    /// Determines whether this feature is available to the player.
    /// </summary>
    /// <value>True if available, false otherwise.</value>
    public static bool IsAvailable => BuildingManager.get_purchased_count( KingdomManager.ActiveLineage, BuildingType.Franchise ) >= ABVariables.LUCKY_EVENTS_INTRO_BUILDING.Value;
    /// <summary>
    /// Paid doubling needs the feature switch, the required level, at least one collected Earth
    /// event and enough declined video offers.
    /// </summary>
    public static bool IsDoublingAvailable => ABVariables.LUCKY_EVENTS_DOUBLING_AVAILABLE.Value && PlayerManager.Level >= ABVariables.LUCKY_EVENTS_INCENT_REQUIRED_LEVEL.Value && Statistics.get_num_lucky_events_collected( LineageType.Earth ) > 0 && (DeclineCounter >= THRESHOLD_DECLINE_INCENT || DeclineSessionCounter >= THRESHOLD_DECLINE_SESSIONS);
    /// <summary>
    /// A video offer needs the incent cooldown counted down to 0, the feature switch and level, a
    /// collected Earth event, and an available video.
    /// </summary>
    public static bool IsIncentAvailable => 
        IncentCooldown <= 0 && 
        ABVariables.LUCKY_EVENTS_INCENT_ENABLED.Value && 
        PlayerManager.Level >= ABVariables.LUCKY_EVENTS_INCENT_REQUIRED_LEVEL.Value && 
        Statistics.get_num_lucky_events_collected( LineageType.Earth ) > 0 &&
        IncentivizeManager.IsVideoAvailable;
    public static int IncentCooldown
    {
        get { return SaveSystem.get_int( SAVE_KEY_INCENT_COOLDOWN, 0 ); }
        // Negative values are stored as 0.
        private set { SaveSystem.set_int( SAVE_KEY_INCENT_COOLDOWN, Mathf.Max( 0, value ) ); }
    }

    /// <summary>
    /// The currently pending lucky event.
    /// </summary>
    /// <value>The type of the pending lucky event.</value>
    public static LuckyEventType PendingLuckyEventType => PendingLuckyEvent != null ? PendingLuckyEvent.LuckyEventType : LuckyEventType.Invalid;

    public static double SecondsRemaining => CurrentTimedEvent != null ? CurrentTimedEvent.SecondsRemaining : 0.0;
    /// <summary>
    /// Clamped at 0. It grows once the scheduled time has passed, and schedule_next_event treats it
    /// as the player's response delay.
    /// </summary>
    public static double SecondsSinceCurrentEvent => Math.Max( 0.0, Main.CurrentTime - TimeNextEvent );
    public static double SecondsUntilNextEvent => Math.Max( 0.0, TimeNextEvent - Main.CurrentTime );

    public static double TimeNextEvent
    {
        // Absolute time in Main.CurrentTime units, and 0 when nothing has been saved.
        get { return SaveSystem.get_double( SAVE_KEY_TIME_NEXT_EVENT, 0.0 ); }
        private set { SaveSystem.set_double( SAVE_KEY_TIME_NEXT_EVENT, value ); }
    }

    // MonoBehaviourSingleton

    public static void setup()
    {
        // With the feature off, nothing is set up and no listeners are added, so nothing here ever
        // triggers an event.
        if( !ABVariables.LUCKY_EVENTS_ENABLED.Value )
        {
            return;
        }

        add_listeners();

        // Skips index 0 of EnumList.LINEAGE_TYPE; the get_bonus_coefficient_ methods answer
        // LineageType.Invalid without a lookup.
        for( int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i )
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[ i ];

            update_bonus_coefficient( lineage_type );
        }

        // AB variables will be set up by the time we call this.
        {
            // Tiers are separated by '|', each holding "min max" split by one space; for example,
            // "30 60|60 120" gives two tiers. A malformed entry stops parsing and returns from
            // setup, which keeps only the earlier tiers and skips the definition setup and the
            // incent cooldown below.
            string[] cooldown_tiers_text = ABVariables.LUCKY_EVENTS_COOLDOWN_TIERS.Value.Split( '|' );

            for( int i = 0; i < cooldown_tiers_text.Length; ++i )
            {
                string[] cooldown_tier_text = cooldown_tiers_text[ i ].Split( ' ' );

                if( cooldown_tier_text.Length != 2 )
                {
                    return;
                }

                float min = 0.0f;
                if( !float.TryParse( cooldown_tier_text[ 0 ], out min ) )
                {
                    return;
                }

                float max = 0.0f;
                if( !float.TryParse( cooldown_tier_text[ 1 ], out max ) )
                {
                    return;
                }

                s_cooldown_tiers.Add( new CooldownTier()
                {
                    Min = min, Max = max
                } );
            }
        }

        for( int i = 0; i < Data.m_lucky_event_effects_default.Length; ++i )
        {
            Data.m_lucky_event_effects_default[ i ].setup();
        }

        for( int i = 0; i < Data.m_lucky_event_effects_non_converter.Length; ++i )
        {
            Data.m_lucky_event_effects_non_converter[ i ].setup();
        }

        // When no incent cooldown has been saved yet, it gets a random start value instead of 0.
        if( !SaveSystem.has_key( SAVE_KEY_INCENT_COOLDOWN, SaveKeyType.Other ) )
        {
            reset_incent_cooldown();
        }
    }

    // COMMANDS

    public static void accept_lucky_event()
    {
        if( PendingLuckyEvent == null )
        {
            return;
        }

        // Any acceptance ends the expiry streak.
        ExpiredCounter = 0;
        ExpiredSessionCounter = 0;

        update_bonus_coefficient( KingdomManager.ActiveLineage );

        // For a video-doubling offer, a watched video applies the doubling, and an unwatched one
        // counts as a decline. DeclineSessionCounter grows only when the last decline was in the
        // previous session and resets otherwise, so it counts a run of consecutive sessions.
        if( PendingLuckyEvent.DoublingType == LuckyEventDoubling.IncentVideo )
        {
            if( PendingLuckyEvent.IsIncentivized )
            {
                PendingLuckyEvent.apply_video( true );
            }
            else
            {
                if( DeclineSession == Main.Session - 1 )
                {
                    ++DeclineSessionCounter;
                }
                else
                {
                    DeclineSessionCounter = 0;
                }

                ++DeclineCounter;
                DeclineSession = Main.Session;
            }
        }
        else if( PendingLuckyEvent.DoublingType == LuckyEventDoubling.None && IncentCooldown > 0 )
        {
            // Each plain event counts the incent cooldown down by one, so a video offer can return
            // after that many plain events.
            --IncentCooldown;
        }

        // A doubled event, whether paid or by video, clears both decline counters.
        if( PendingLuckyEvent.IsDoubled )
        {
            DeclineCounter = 0;
            DeclineSessionCounter = 0;
        }

        // Instant events pay out now. Others become the timed effect, whose remaining time the
        // timer coroutine polls before completing it.
        if( PendingLuckyEvent.IsInstant )
        {
            PendingLuckyEvent.claim();
        }
        else
        {
            CurrentTimedEvent = new LuckyEventTimedEffect( PendingLuckyEvent );
            start_coroutine( timer_coroutine(), ref s_coroutine_timer );
        }

        if( on_lucky_event_accepted_event != null )
        {
            on_lucky_event_accepted_event( PendingLuckyEvent );
        }

        // Runs after the accepted event is raised, so listeners still see PendingLuckyEvent until
        // schedule_next_event clears it.
        schedule_next_event();
    }

    public static bool double_lucky_event()
    {
        // Returns false with nothing charged when no event is pending or doubling isn't offered.
        // Otherwise it charges DoublingPrice and doubles the event only if the charge succeeds.
        if( PendingLuckyEvent == null || !IsDoublingAvailable )
        {
            return false;
        }

        if( !PlayerResourceManager.remove_amount( DoublingPrice, PlayerResourceSource.LuckyEvent ) )
        {
            return false;
        }

        PendingLuckyEvent.set_doubled( true );

        return true;
    }

    public static void expire_lucky_event()
    {
        if( PendingLuckyEvent == null )
        {
            return;
        }

        // Same streak rule as declines: expiries in consecutive sessions raise
        // ExpiredSessionCounter, and a gap resets it.
        if( ExpiredSession == Main.Session - 1 )
        {
            ++ExpiredSessionCounter;
        }
        else
        {
            ExpiredSessionCounter = 0;
        }

        ++ExpiredCounter;
        ExpiredSession = Main.Session;

        if( on_lucky_event_expired_event != null )
        {
            on_lucky_event_expired_event( PendingLuckyEvent );
        }

        schedule_next_event();
    }

    public static double get_bonus_coefficient_duration( LineageType lineage_type )
    {
        // Invalid returns 0; any other lineage must already have an entry from
        // update_bonus_coefficient.
        return lineage_type == LineageType.Invalid ? 0.0 : s_bonus_coefficient_duration[lineage_type];
    }
    public static double get_bonus_coefficient_value( LineageType lineage_type )
    {
        return lineage_type == LineageType.Invalid ? 0.0 : s_bonus_coefficient_value[lineage_type];
    }

    public static void incent_video_successful()
    {
        if( PendingLuckyEvent == null )
        {
            return;
        }

        // After a watched video, restarts the incent cooldown and marks the pending event doubled
        // and incentivized; accept_lucky_event then turns this into apply_video.
        reset_incent_cooldown();

        PendingLuckyEvent.set_doubled( true );
        PendingLuckyEvent.IsIncentivized = true;
    }

    public static void reset_incent_cooldown()
    {
        // The int overload of Random.Range excludes the maximum, so min 3 and max 6 give 3, 4 or
        // 5.
        IncentCooldown = UnityEngine.Random.Range( ABVariables.LUCKY_EVENTS_INCENT_COOLDOWN_MIN.Value, ABVariables.LUCKY_EVENTS_INCENT_COOLDOWN_MAX.Value );
    }

    /// <summary>
    /// Forces an immediate lucky event, if one is currently cached.
    /// </summary>
    public static void trigger_cached_lucky_event()
    {
        if( CachedLuckyEvent == null )
        {
            return;
        }

        // Makes the event due now so trigger_lucky_event can offer it at once.
        TimeNextEvent = Main.CurrentTime;

        trigger_lucky_event();
    }

    /// <summary>
    /// Starts the initial timer.
    /// </summary>
    public static void start_timer()
    {
        // A player with no collected Earth event and no saved time gets no timer here; the first
        // event then comes from a franchise upgrade instead.
        if( Statistics.get_num_lucky_events_collected( LineageType.Earth ) == 0 && !SaveSystem.has_key( SAVE_KEY_TIME_NEXT_EVENT, SaveKeyType.Other ) )
        {
            return;
        }

        // Previous versions used a flawed cooldown time for the first event, which has been found to be too long.
        // This identifies those cases, and gives the user an event now and shortened cooldown second event.
        if( TimeNextEvent < Main.CurrentTime || SecondsUntilNextEvent > s_cooldown_tiers[ CooldownTierCurrent ].Value )
        {
            // For example, a draw of 120 sets the event 60 ahead. The comparison and this line
            // each make their own random draw.
            TimeNextEvent = Main.CurrentTime + ( s_cooldown_tiers[ CooldownTierCurrent ].Value * 0.5 );
        }

        start_coroutine( timer_coroutine(), ref s_coroutine_timer );
    }

    // DEBUG

    [System.Diagnostics.Conditional( "DEBUG" ), System.Diagnostics.Conditional( "UNITY_EDITOR" )]
    public static void debug_cycle_lucky_event()
    {
        // IndexOf gives -1 for null or an unknown entry, so the +1 starts at index 0. Stepping
        // past the last entry clears the cache, so the cycle runs through every definition and
        // then none.
        int current_index_v1 = Array.IndexOf( Data.m_lucky_event_effects_default, CachedLuckyEvent ) + 1;

        if( current_index_v1 >= Data.m_lucky_event_effects_default.Length )
        {
            CachedLuckyEvent = null;
        }
        else
        {
            CachedLuckyEvent = Data.m_lucky_event_effects_default.value_or_default( current_index_v1 );
        }
    }

    [System.Diagnostics.Conditional( "UNITY_EDITOR" ), System.Diagnostics.Conditional( "DEBUG" )]
    public static void debug_end_early( float time )
    {
        // Shortens a running effect, or else expires a pending one after the given delay.
        if( CurrentTimedEvent != null )
        {
            CurrentTimedEvent.set_time( time );
        }
        else if( PendingLuckyEvent != null )
        {
            wait_to_call( expire_lucky_event, time, false );
        }
    }

    [System.Diagnostics.Conditional( "UNITY_EDITOR" ), System.Diagnostics.Conditional( "DEBUG" )]
    public static void debug_trigger_early( float time )
    {
        TimeNextEvent = Main.CurrentTime + time;

        start_coroutine( timer_coroutine(), ref s_coroutine_timer );
    }

    [System.Diagnostics.Conditional( "DEBUG" ), System.Diagnostics.Conditional( "UNITY_EDITOR" )]
    public static void debug_set_incent_cooldown( int cooldown )
    {
        IncentCooldown = cooldown;
    }

    // MonoBehaviourSingletonTycoon

    public override void editor_validate()
    {
        Array.ForEach( m_lucky_event_effects_default, x => x.editor_validate() );
        Array.ForEach( m_lucky_event_effects_non_converter, x => x.editor_validate() );
    }

    // MonoBehaviourSingleton

    protected override void on_stop_all_coroutines()
    {
        // Forgets the timer handle once all coroutines have been stopped.
        s_coroutine_timer = null;
    }

    // INTERNAL

    private static void add_listeners()
    {
        AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
        AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
        AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
        PerkPrestige.on_perk_activated_event += on_perk_activated_listener;
        PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
    }

    private static void build_first_events()
    {
        if( s_first_lucky_events != null )
        {
            return;
        }

        // Each entry is "type,size,value,duration,doubling", and entries are separated by '|'. An
        // entry with the wrong field count is logged and skipped, and one with an invalid type,
        // size or number is skipped silently. Either way, later entries shift down to lower
        // collection counts.
        string[] definitions_text = ABVariables.LUCKY_EVENTS_FIRST.Value.Split( '|' );

        s_first_lucky_events = new List<LuckyEvent>( definitions_text.Length );

        for( int i = 0; i < definitions_text.Length; ++i )
        {
            string[] definition_text = definitions_text[ i ].Split( ',' );
            if( definition_text.Length != 5 )
            {
                Debug.LogError( definitions_text[ i ] );
                continue;
            }

            LuckyEventType type = LuckyEventDefinition.get_lucky_event_type( definition_text[ 0 ] );
            if( type == LuckyEventType.Invalid )
            {
                continue;
            }

            LuckyEventSize size = LuckyEventDefinition.get_lucky_event_size( definition_text[ 1 ] );
            if( size == LuckyEventSize.Invalid )
            {
                continue;
            }

            double value = 0.0;
            if( !double.TryParse( definition_text[ 2 ], out value ) )
            {
                continue;
            }

            double duration = 0.0;
            if( !double.TryParse( definition_text[ 3 ], out duration ) )
            {
                continue;
            }

            LuckyEventDoubling doubling_type = LuckyEventDefinition.get_lucky_event_doubling_type( definition_text[ 4 ] );

            s_first_lucky_events.Add( new LuckyEvent( new LuckyEventDefinition( type, size, value, duration ), LineageType.Earth, doubling_type ) );
        }
    }

    private static void complete_lucky_event()
    {
        if( CurrentTimedEvent == null )
        {
            return;
        }

        // Cleared before the event is raised, so listeners see no current timed effect and get the
        // finished one as the argument.
        LuckyEventTimedEffect timed_event = CurrentTimedEvent;

        CurrentTimedEvent = null;

        if( on_lucky_event_complete_event != null )
        {
            on_lucky_event_complete_event( timed_event );
        }
    }

    private static void select_lucky_event()
    {
        // A pending event is never replaced.
        if( PendingLuckyEvent != null )
        {
            return;
        }

        IsTriggeredFromCache = false;

        // A cached debug event takes precedence, carries no doubling offer and is used only once.
        if( CachedLuckyEvent != null && CachedLuckyEvent.LuckyEventType != LuckyEventType.Invalid )
        {
            PendingLuckyEvent = new LuckyEvent( CachedLuckyEvent, KingdomManager.ActiveLineage, LuckyEventDoubling.None );
            CachedLuckyEvent = null;

            IsTriggeredFromCache = true;

            return;
        }

        // Paid doubling takes priority over the video offer; with neither, the event has no
        // doubling.
        LuckyEventDoubling doubling_type = IsDoublingAvailable ? LuckyEventDoubling.CurrencyPremium : IsIncentAvailable ? LuckyEventDoubling.IncentVideo : LuckyEventDoubling.None;

        // Lucky events always start with the pre-defined lucky events.
        if( KingdomManager.ActiveLineage == LineageType.Earth )
        {
            int count = Statistics.get_num_lucky_events_collected( LineageType.Earth );

            build_first_events();

            // While Earth's collected count indexes the scripted list, that entry is offered; with
            // 2 collected, for example, entry 2. Its doubling is replaced by the current offer
            // only if it was scripted with one, so scripted plain events stay plain.
            if( s_first_lucky_events.is_index_valid( count ) )
            {
                PendingLuckyEvent = s_first_lucky_events[ count ];

                if( PendingLuckyEvent.DoublingType != LuckyEventDoubling.None )
                {
                    PendingLuckyEvent.DoublingType = doubling_type;
                }

                return;
            }
        }

        // Get one of the available definition.
        LuckyEventDefinition[]  lucky_event_effects = ProductManager.HasPurchasedProductIAP || !ABVariables.LUCKY_EVENTS_NON_CONVERTER.Value ? Data.m_lucky_event_effects_default : Data.m_lucky_event_effects_non_converter;
        LuckyEventDefinition    lucky_event_effect = lucky_event_effects.get_random_weighted_entry();

        // With no definition picked, the cycle is rescheduled rather than left with nothing
        // pending and no timer.
        if( lucky_event_effect == null )
        {
            schedule_next_event();

            return;
        }

        PendingLuckyEvent = new LuckyEvent( lucky_event_effect, KingdomManager.ActiveLineage, doubling_type );
    }

    private static void schedule_next_event()
    {
        PendingLuckyEvent = null;

        // The tier moves by response time: slower than the high delay moves one tier up, faster
        // than the low delay one down, and anything between leaves it unchanged.
        if( SecondsSinceCurrentEvent > ABVariables.LUCKY_EVENTS_TOAST_INTERACTION_DELAY_HIGH.Value )
        {
            ++CooldownTierCurrent;
        }
        else if( SecondsSinceCurrentEvent < ABVariables.LUCKY_EVENTS_TOAST_INTERACTION_DELAY_LOW.Value )
        {
            --CooldownTierCurrent;
        }

        // The next time is now plus a tier draw plus any running effect's remaining time, so the
        // wait begins after the effect ends. For example, a draw of 300 with 60 left schedules the
        // event 360 ahead.
        TimeNextEvent = Main.CurrentTime + s_cooldown_tiers[ CooldownTierCurrent ].Value + SecondsRemaining;

        start_coroutine( timer_coroutine(), ref s_coroutine_timer );
    }

    private static void trigger_lucky_event( BuildingFranchise building_fanchise = null )
    {
        // Until enough franchises are bought in the active lineage, nothing is offered and no new
        // timer is started here.
        if( !IsAvailable )
        {
            return;
        }

        select_lucky_event();

        if( PendingLuckyEvent == null )
        {
            return;
        }

        // The franchise whose upgrade triggered the event, or null when the timer triggered it.
        PendingLuckyEvent.Franchise = building_fanchise;

        // Recomputed now so the event-type advisor bonus matches the new pending event.
        update_bonus_coefficient( KingdomManager.ActiveLineage );

        if( on_lucky_event_available_event != null )
        {
            on_lucky_event_available_event( PendingLuckyEvent );
        }
    }

    private static void update_bonus_coefficient( LineageType lineage_type )
    {
        // Rebuilt from 1.0 each time. The value multiplies in the potency bonus from perks and
        // from advisors, plus an advisor bonus for the current event type, while the duration
        // multiplies in the advisor duration bonus. Only factors above 1.0 count: a perk of 1.5
        // and an advisor of 2.0 give 3.0, and a factor of 0.8 is ignored.
        s_bonus_coefficient_duration[lineage_type] = 1.0;
        s_bonus_coefficient_value[lineage_type] = 1.0;

        double coefficient = PerkManager.get_total_value( PerkType.LuckyEventPotency, lineage_type, KingdomType.Invalid );
        if( coefficient > 1.0 )
        {
            s_bonus_coefficient_value[lineage_type] *= coefficient;
        }

        coefficient = AdvisorManager.get_total_value( PerkType.LuckyEventPotency, lineage_type, KingdomType.Invalid );
        if( coefficient > 1.0 )
        {
            s_bonus_coefficient_value[lineage_type] *= coefficient;
        }

        coefficient = AdvisorManager.get_total_value( PerkType.LuckyEventDuration, lineage_type, KingdomType.Invalid );
        if( coefficient > 1.0 )
        {
            s_bonus_coefficient_duration[lineage_type] *= coefficient;
        }

        PerkType    perk_type = PerkType.Invalid;
        // A running timed effect takes precedence over a pending event, and only three event types
        // map to a type bonus.
        LuckyEventType lucky_event_type = CurrentTimedEvent != null ? CurrentTimedEvent.LuckyEventType : PendingLuckyEvent != null ? PendingLuckyEvent.LuckyEventType : LuckyEventType.Invalid;

        coefficient = 0.0;

        switch( lucky_event_type )
        {
            case LuckyEventType.CurrencySoft: perk_type = PerkType.LuckyEventCurrencySoft; break;
            case LuckyEventType.MaturationIncome: perk_type = PerkType.LuckyEventIncome; break;
            case LuckyEventType.TapCrit: perk_type = PerkType.LuckyEventTapCrit; break;
        }

        if( perk_type == PerkType.Invalid )
        {
            return;
        }

        coefficient = AdvisorManager.get_total_value( perk_type, lineage_type, KingdomType.Invalid );
        if( coefficient > 1.0 )
        {
            s_bonus_coefficient_value[lineage_type] *= coefficient;
        }
    }

    private static IEnumerator timer_coroutine()
    {
        // Polls every 0.5 seconds instead of sleeping for the whole wait, so changes to
        // TimeNextEvent or to the effect's time take hold at the next poll.
        while( SecondsRemaining > 0.0 )
        {
            yield return WAIT_FOR_POLL;
        }

        complete_lucky_event();

        while( SecondsUntilNextEvent > 0.0 )
        {
            yield return WAIT_FOR_POLL;
        }

        trigger_lucky_event();
    }

    // LISTENERS

    private static void on_advisor_activated_listener( LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor )
    {
        update_bonus_coefficient( lineage_type );
    }

    private static void on_advisor_count_changed_listener( AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source )
    {
        // Recomputes only when a level changes, and only for the active lineage.
        if( is_new_level )
        {
            update_bonus_coefficient( KingdomManager.ActiveLineage );
        }
    }

    private static void on_advisor_preset_activated_listener( LineageType lineage_type )
    {
        update_bonus_coefficient( lineage_type );
    }

    private static void on_building_upgraded_listener( BuildingBase building, BuildingBase.UpgradeInfo upgrade_info )
    {
        if( !IsAvailable || building.BuildingType != BuildingType.Franchise || PendingLuckyEvent != null )
        {
            return;
        }

        // Before the first Earth event is collected, any franchise upgrade makes the event due at
        // once, so the first scripted event arrives with the next upgrade.
        if( Statistics.get_num_lucky_events_collected( LineageType.Earth ) == 0 )
        {
            TimeNextEvent = Main.CurrentTime;
        }

        // Otherwise an upgrade triggers only when the timer is within 10 seconds, pulling the
        // event forward to now.
        if( SecondsUntilNextEvent > THRESHOLD_BUILDING_UPGRADE )
        {
            return;
        }

        TimeNextEvent = Main.CurrentTime;

        trigger_lucky_event( building as BuildingFranchise );
    }

    private static void on_lineage_changed_listener( LineageType previous_lineage, LineageType new_lineage )
    {
        // Ends any running effect and restarts the cooldown; a pending event is dropped without
        // counting as expired.
        complete_lucky_event();
        schedule_next_event();
    }

    private static void on_perk_activated_listener( PerkPrestige perk )
    {
        update_bonus_coefficient( perk.LineageType );
    }

    private static void on_player_prestige_complete_listener( bool is_reset, PlayerResourceDelta currency_prestige_delta )
    {
        // Only reset prestiges end the effect and restart the cooldown.
        if( is_reset )
        {
            complete_lucky_event();
            schedule_next_event();
        }
    }
}
