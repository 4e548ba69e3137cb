/*
 * Spawns, pools and counts animated flyoff objects that travel to a player-resource widget, and
 * reports how long each burst lasts so callers can hold HUD input until it ends. Callers go
 * through show_player_resource_flyoffs or show_flyoffs, which work out a count, find the
 * destination with get_widget and call show_flyoff once per object with staggered delays.
 * show_flyoff takes a pooled object, recycles an active one when a global cap is reached, or
 * instantiates a prefab, then records it in static active lists and counters. The dismiss listener
 * hooked up by setup undoes that bookkeeping and returns the object to the pool. Awake must run
 * before any spawn, because every reparent indexes the depth-to-panel map it fills and a missing
 * depth throws.
 */
using System.Collections.Generic;

using UnityEngine;


/*==========================================================================*\
|* FlyoffManager
\*==========================================================================*/
public class FlyoffManager : MonoBehaviourSingletonTycoon<FlyoffManager>
{
#region Implementation
/*==========================================================================*\
|* Data Members
\*==========================================================================*/
//---------------------------------------------------------------------------
// Public
//---------------------------------------------------------------------------
//---------------------------------------------------------------------------
// Private
//---------------------------------------------------------------------------
    private const float BONUS_TEXT_DELAY = 1f;

    /// <summary>
    /// Exponent applied to the part of an amount above COUNT_LINEAR_CAP, so flyoff counts grow
    /// sublinearly past five.
    /// </summary>
    private const float COUNT_EXPONENT = 0.55f;
    /// <summary>
    /// Seconds between consecutive flyoffs in a burst; reported durations also add one step per
    /// flyoff.
    /// </summary>
    private const float SPAWN_DELAY = 0.075f;
    /// <summary>
    /// Near-zero scale toggle_depth uses to hide a depth panel without deactivating it.
    /// </summary>
    private static readonly Vector3 HIDDEN_SCALE = new Vector3(0.0001f, 0.0001f, 0.0001f);

    /// <summary>
    /// Upper bound on flyoffs per burst from get_flyoff_count; any larger amount yields exactly
    /// this.
    /// </summary>
    private const int COUNT_MAX = 10;
    /// <summary>
    /// Amounts up to this value map one-to-one to a flyoff count.
    /// </summary>
    private const int COUNT_LINEAR_CAP = 5;
    /// <summary>
    /// Cap on active non-text flyoffs; once reached, show_flyoff replays an already active instance
    /// instead of adding one.
    /// </summary>
    private const int GLOBAL_MAX = 40;
    /// <summary>
    /// Same cap for text flyoffs, which are counted apart from all others.
    /// </summary>
    private const int GLOBAL_MAX_TEXT = 8;
    /// <summary>
    /// show_player_resource_flyoffs&lt;T&gt; limits a burst to this minus the active non-text
    /// flyoffs, but never below one.
    /// </summary>
    private const int TOTAL_RESOURCE_MAX = 30;

    /// <summary>
    /// Live flyoffs per resource type; setup zeroes every entry, and all readers use the indexer,
    /// so an unseeded type throws.
    /// </summary>
    private static Dictionary<PlayerResourceType, int> s_num_flyoffs_resource = new Dictionary<PlayerResourceType, int>(10);

    /// <summary>
    /// Filled by Awake; every reparent looks up the panel for a flyoff's depth here, and the
    /// dismiss listener treats a flyoff as managed only if it is parented to that panel.
    /// </summary>
    private static Dictionary<FlyoffDepth, Transform> s_panel_transforms = new Dictionary<FlyoffDepth, Transform>();

    /// <summary>
    /// Flyoffs currently playing, keyed by type; show_flyoff adds, the dismiss listener removes.
    /// </summary>
    private static Dictionary<System.Type, List<FlyoffBase> > s_active_flyoffs = new Dictionary<System.Type, List<FlyoffBase> >();
    /// <summary>
    /// Dismissed flyoffs waiting for reuse, keyed by runtime type; show_flyoff pops from here
    /// before instantiating.
    /// </summary>
    private static Dictionary<System.Type, List<FlyoffBase> > s_flyoff_pool = new Dictionary<System.Type, List<FlyoffBase> >();
    /// <summary>
    /// Filled through register_resource from FlyoffPlayerResource.register; lets
    /// show_player_resource_flyoffs&lt;T&gt; find the resource for T.
    /// </summary>
    private static Dictionary<System.Type, PlayerResourceType> s_flyoff_to_player_resource = new Dictionary<System.Type, PlayerResourceType>();
    /// <summary>
    /// Base animation length per flyoff type; get_flyoff_duration adds the spawn stagger on top.
    /// </summary>
    private static Dictionary<System.Type, float> s_durations = new Dictionary<System.Type, float>();
    /// <summary>
    /// Types whose amount text uses the bonus string and starts BONUS_TEXT_DELAY later.
    /// </summary>
    private static List<System.Type> s_bonus_types = new List<System.Type>(20);
    /// <summary>
    /// Compared with GLOBAL_MAX by is_at_max; raised in show_flyoff, lowered in the dismiss
    /// listener.
    /// </summary>
    private static int s_num_active_flyoffs = 0;
    /// <summary>
    /// Text counterpart of the counter above, compared with GLOBAL_MAX_TEXT.
    /// </summary>
    private static int s_num_active_flyoffs_text = 0;

    /// <summary>
    /// Panel roots per depth, copied into the static map on Awake and deactivated by the debug test
    /// suite.
    /// </summary>
    [SerializeField]    private Transform m_panel_transform_popups;
    [SerializeField]    private Transform m_panel_transform_screens;
    [SerializeField]    private Transform m_panel_transform_world;
    [SerializeField]    private Transform m_panel_transform_maturation;
#endregion


/*==========================================================================*\
|* Methods
\*==========================================================================*/
#region Methods
    #region Overrides
    protected override void Awake()
    {
        base.Awake();

        // The map is static but filled from this instance's fields; indexer assignment overwrites,
        // so a later Awake replaces the panels instead of throwing.
        s_panel_transforms[FlyoffDepth.Popups] = m_panel_transform_popups;
        s_panel_transforms[FlyoffDepth.Screens] = m_panel_transform_screens;
        s_panel_transforms[FlyoffDepth.World] = m_panel_transform_world;
        s_panel_transforms[FlyoffDepth.Maturation] = m_panel_transform_maturation;
    }
    #endregion


    #region API
    /// <summary>
    /// Must run before flyoffs are shown: it hooks dismiss recycling and seeds the per-resource
    /// counters that show_flyoff and is_any_active index directly. Each call adds the listener
    /// again and resets every counter to zero.
    /// </summary>
    public static void setup()
    {
        add_listeners();

        for (int ii=0; ii<EnumList.PLAYER_RESOURCE_TYPE.Length; ii++)
        {
            PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[ii];
                s_num_flyoffs_resource[player_resource_type] = 0;
        }
    }

    public static void toggle_depth(FlyoffDepth depth, bool visible)
    {
        // Scaling leaves the panel's objects active, so flyoffs under a hidden panel keep their
        // counters and active entries.
        s_panel_transforms[depth].localScale = (visible) ? Vector3.one : HIDDEN_SCALE;
    }

    public static void toggle_all_depths(bool visible)
    {
        toggle_depth(FlyoffDepth.Popups, visible);
        toggle_depth(FlyoffDepth.Screens, visible);
        toggle_depth(FlyoffDepth.World, visible);
        toggle_depth(FlyoffDepth.Maturation, visible);
    }

    /// <summary>
    /// Overwrites any earlier duration for the type.
    /// </summary>
    public static void register_duration(System.Type type, float duration)
    {
        s_durations[type] = duration;
    }

    public static void register_resource(System.Type type, PlayerResourceType player_resource_type)
    {
        s_flyoff_to_player_resource[type] = player_resource_type;
    }

    public static void register_bonus(System.Type type)
    {
        // Appends without a duplicate check; get_resource_text_options only tests whether the type
        // is present.
        s_bonus_types.Add(type);
    }

    /// <summary>
    /// Exact type only: flyoffs stored under a different type, even a subclass of T, are not
    /// counted.
    /// </summary>
    public static bool is_active<T>() where T : FlyoffBase
    {
        List<FlyoffBase> flyoffs = null;

        if (!s_active_flyoffs.TryGetValue(typeof(T), out flyoffs))
        {
            return false;
        }

        return (flyoffs.Count > 0);
    }

    /// <summary>
    /// Exclusions must match keys exactly, and a type whose active list is empty counts as
    /// inactive.
    /// </summary>
    public static bool is_any_active(List<System.Type> exclusions = null)
    {
        foreach (KeyValuePair<System.Type, List<FlyoffBase> > pair in s_active_flyoffs)
        {
            if
            (
                (exclusions != null)
            &&  (exclusions.Contains(pair.Key))
            )
            {
                continue;
            }

            if (pair.Value.Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_any_active(PlayerResourceType player_resource_type)
    {
        // Throws for a resource type setup did not seed.
        return s_num_flyoffs_resource[player_resource_type] > 0;
    }

    /// <summary>
    /// Spawns flyoff_count flyoffs from one template, each SPAWN_DELAY after the previous; e.g.
    /// delay 0 and count 3 gives show delays 0, 0.075 and 0.15. The returned duration comes from
    /// get_flyoff_duration and excludes the starting delay.
    /// </summary>
    public static float show_flyoffs<T>(Choreography.Options options_template, int flyoff_count, float delay = 0f)
        where T : FlyoffBase
    {
        for (int ii=0; ii<flyoff_count; ii++)
        {
            Choreography.Options options = options_template;
            options.ShowDelay = delay;
            FlyoffManager.show_flyoff<T>(options);
            delay += SPAWN_DELAY;
        }

        return get_flyoff_duration<T>(flyoff_count);
    }

    /// <summary>
    /// Gets an instance in one of three ways: when the cap for its kind is reached and T has an
    /// active list, the first active flyoff is switched off and replayed with the new options;
    /// otherwise a pooled one is popped; failing both, a prefab is instantiated and reparented.
    /// Returns silently when instantiation gives null.
    /// </summary>
    public static void show_flyoff<T>(Choreography.Options options)
        where T : FlyoffBase
    {
        List<FlyoffBase> flyoffs = null;
        System.Type type = typeof(T);
        T flyoff = default(T);

        // Cleared when an active flyoff is recycled, because it is already in the active list and
        // the counters.
        bool active_flyoff_count = true;
        // IsSubclassOf is strict, so only types deriving from FlyoffTextUp count as text here.
        bool is_text = type.IsSubclassOf(typeof(FlyoffTextUp));

        if
        (
            is_at_max(is_text)
        &&  s_active_flyoffs.TryGetValue(type, out flyoffs)
        &&  (flyoffs != null)
        )
        {
            active_flyoff_count = false;
            flyoff = flyoffs.first() as T;
            NGUITools.SetActive(flyoff, false);
        }
        else if (s_flyoff_pool.TryGetValue(type, out flyoffs) && (flyoffs != null))
        {
            flyoff = flyoffs.pop() as T;
        }

        if (flyoff == null)
        {
            flyoff = UIPrefabReferences.instantiate<T>();

            if (flyoff == null)
            {
                return;
            }

            // Only new instances need reparenting; pooled ones already sit under their depth
            // panel, which the dismiss listener requires.
            UIHelper.reparent(flyoff, s_panel_transforms[flyoff.Depth]);
        }

        if (active_flyoff_count)
        {
            FlyoffPlayerResource player_resource_flyoff = flyoff as FlyoffPlayerResource;

            if (player_resource_flyoff != null)
            {
                // Throws if setup did not seed this resource type.
                s_num_flyoffs_resource[player_resource_flyoff.PlayerResourceType]++;
            }

            if
            (
                !s_active_flyoffs.TryGetValue(type, out flyoffs)
            ||  (flyoffs == null)
            )
            {
                // Active list is created lazily per type, with room for 20.
                flyoffs = new List<FlyoffBase>(20);
                s_active_flyoffs[type] = flyoffs;
            }

            flyoffs.Add(flyoff);

            if (is_text)
            {
                s_num_active_flyoffs_text++;
            }
            else
            {
                s_num_active_flyoffs++;
            }
        }

        flyoff.play(options);
    }

    /// <summary>
    /// E.g. with 40 non-text flyoffs active this returns true for non-text, and show_flyoff
    /// recycles instead of adding.
    /// </summary>
    public static bool is_at_max(bool is_text)
    {
        if (is_text)
        {
            return (s_num_active_flyoffs_text >= GLOBAL_MAX_TEXT);
        }

        return (s_num_active_flyoffs >= GLOBAL_MAX);
    }

    public static WidgetPlayerResource prep_popup_resource_flyoffs(PlayerResourceDelta change_data)
    {
        if (change_data == null)
        {
            // A null delta gives no widget.
            return null;
        }

        return prep_popup_resource_flyoffs(change_data.PlayerResourceType);
    }

    /// <summary>
    /// Returns the destination widget, pausing it with pause(-1f) only when no flyoff of that
    /// resource is in flight and it is not paused yet. Returns null when get_widget finds nothing.
    /// </summary>
    public static WidgetPlayerResource prep_popup_resource_flyoffs(PlayerResourceType player_resource_type)
    {
        WidgetPlayerResource widget = get_widget(player_resource_type);

        if (widget == null)
        {
            return null;
        }

        if (!is_any_active(player_resource_type) && !widget.IsPaused)
        {
            widget.pause(-1f);
        }

        return widget;
    }

    /// <summary>
    /// Disables HUD input for the requestor's UIBase, then spawns one lineage flyoff per loop step
    /// while the counter is below amount, so 2.5 spawns three, with no count compression and only
    /// show_flyoff's global cap. The returned duration, also handed to enable_input, is a single
    /// text flyoff's duration.
    /// </summary>
    public static float show_midas_tap_flyoffs
    (
        MonoBehaviour requestor,
        LineageType lineage_type,
        double amount,
        float delay = 0f,
        Transform start = null,
        Transform end = null
    )
    {
        // Uses the requestor itself when it is a UIBase, otherwise the nearest UIBase among its
        // parents.
        UIBase uibase = ((requestor is UIBase) ? requestor : NGUITools.FindInParents<UIBase>(requestor.transform)) as UIBase;

        UIManager.HUDTop.disable_input(uibase);

        float total_duration = 0f;
        Choreography.Options options = new Choreography.Options();
        for (int ii=0; ii<amount; ii++)
        {
            // One Options object is reused, so it is reset before each fill.
            options.reset();
            options.ShowDelay = delay;
            options.BezierOptions.Start = start;
            options.BezierOptions.End = end;

            switch (lineage_type)
            {
                case LineageType.Earth:     FlyoffManager.show_flyoff<FlyoffMidasTapA>(options);        break;
                case LineageType.Space:     FlyoffManager.show_flyoff<FlyoffMidasTapB>(options);        break;
                case LineageType.Jungle:    FlyoffManager.show_flyoff<FlyoffMidasTapC>(options);        break;
            }

            // The delay still advances for a lineage type the switch does not match, though
            // nothing is spawned.
            delay += SPAWN_DELAY;
        }
        total_duration += get_flyoff_duration<FlyoffTextUpPlayerResource>(1);

        UIManager.HUDTop.enable_input(uibase, total_duration);

        return total_duration;
    }

    public static float show_player_resource_flyoffs
    (
        MonoBehaviour requestor,
        PlayerResourceDelta delta,
        float delay = 0f,
        Transform origin_transform = null
    )
    {
        // A null requestor or delta shows nothing and returns 0.
        if (requestor == null || delta == null)
        {
            return 0f;
        }

        // add_duration_text stays false on this path.
        return show_player_resource_flyoffs(requestor, delta.PlayerResourceType, delta.Amount, delay, origin_transform);
    }

    /// <summary>
    /// Maps the resource type to its flyoff class and runs the generic burst with widget pull and
    /// text enabled. HUD input for the requestor's UIBase is disabled first and handed the final
    /// duration. Unlisted types that are not festival currencies show nothing and return 0; a -1
    /// from the generic method passes through unchanged.
    /// </summary>
    public static float show_player_resource_flyoffs
    (
        MonoBehaviour requestor,
        PlayerResourceType player_resource_type,
        double amount,
        float delay = 0f,
        Transform start = null,
        bool add_duration_text = false
    )
    {
        if (requestor == null)
        {
            return 0f;
        }

        UIBase uibase = ((requestor is UIBase) ? requestor : NGUITools.FindInParents<UIBase>(requestor.transform)) as UIBase;

        UIManager.HUDTop.disable_input(uibase);

        float total_duration = 0f;
        switch (player_resource_type)
        {
            case PlayerResourceType.CrateKey:
                total_duration = show_player_resource_flyoffs<FlyoffCrateKey>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencyGoldEmpire:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencyGoldEmpire>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencyPremium:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencyPremium00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencyPrestigeA:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencyPrestigeA00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencyPrestigeB:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencyPrestigeB00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencyPrestigeC:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencyPrestigeC00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencySoftA:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencySoftA00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencySoftB:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencySoftB00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.CurrencySoftC:
                total_duration = show_player_resource_flyoffs<FlyoffCurrencySoftC00>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.IncomeMultiplierA:
                total_duration = show_player_resource_flyoffs<FlyoffIncomeMultiplierA>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.IncomeMultiplierB:
                total_duration = show_player_resource_flyoffs<FlyoffIncomeMultiplierB>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.IncomeMultiplierC:
                total_duration = show_player_resource_flyoffs<FlyoffIncomeMultiplierC>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.QuestPoint:
                total_duration = show_player_resource_flyoffs<FlyoffQuestPoint>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenFortuneWheel:
                total_duration = show_player_resource_flyoffs<FlyoffTokenFortuneWheel>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenGachaBronze:
                total_duration = show_player_resource_flyoffs<FlyoffTokenGachaBronze>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenGachaSilver:
                total_duration = show_player_resource_flyoffs<FlyoffTokenGachaSilver>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenGachaGold:
                total_duration = show_player_resource_flyoffs<FlyoffTokenGachaGold>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenPrestige:
                total_duration = show_player_resource_flyoffs<FlyoffTokenPrestige>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenProductCurrencySoft:
                total_duration = show_player_resource_flyoffs<FlyoffTokenProductCurrencySoft>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenProfitBoost:
                total_duration = show_player_resource_flyoffs<FlyoffTokenProfitBoost>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenQuest:
                total_duration = show_player_resource_flyoffs<FlyoffTokenQuest>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.TokenQuestRefresh:
                total_duration = show_player_resource_flyoffs<FlyoffTokenQuestRefresh>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.VIP:
                total_duration = show_player_resource_flyoffs<FlyoffVIP>(amount, delay, start, true, true);
                break;
            case PlayerResourceType.VIPTime:
                total_duration = show_player_resource_flyoffs<FlyoffVIPTime>(amount, delay, start, true, true);
                break;
            default:
                // Festival currencies are not fixed cases, so they are matched by query and share
                // FlyoffCurrencyFestival.
                if (PlayerResourceManager.is_currency_festival(player_resource_type))
                {
                    total_duration = show_player_resource_flyoffs<FlyoffCurrencyFestival>(amount, delay, start, true, true);
                }
                break;
        }

        if (add_duration_text)
        {
            // Extends the returned wait by one resource text flyoff.
            total_duration += get_flyoff_duration<FlyoffTextUpPlayerResource>(1);
        }

        UIManager.HUDTop.enable_input(uibase, total_duration);

        return total_duration;
    }

    /// <summary>
    /// Runs one burst of T toward its resource widget and returns the burst duration, or -1 when T
    /// has no resource mapping or no widget is found. The widget is paused while idle, optionally
    /// pulled to the foreground after delay, unpaused by the first flyoff's finish event, and its
    /// depth restored once the burst and text are over.
    /// </summary>
    public static float show_player_resource_flyoffs<T>(double amount, float delay = 0f, object start = null, bool pull_widget = false, bool show_text = true)
        where T : FlyoffPlayerResource
    {
        System.Type type = typeof(T);

        if (!s_flyoff_to_player_resource.ContainsKey(type))
        {
            // register_flyoff creates one hidden instance, which ends up in the pool; if the
            // mapping is still missing afterwards the method returns -1.
            register_flyoff<T>();
        }

        PlayerResourceType player_resource_type = PlayerResourceType.Invalid;

        if (!s_flyoff_to_player_resource.TryGetValue(type, out player_resource_type))
        {
            return -1f;
        }

        WidgetPlayerResource widget = get_widget(player_resource_type);

        if (widget == null)
        {
            return -1f;
        }

        // Pauses only on the first burst for this resource; a burst already in flight has paused
        // it.
        if (!is_any_active(player_resource_type) && !widget.IsPaused)
        {
            widget.pause(-1f);
        }

        if (pull_widget)
        {
            wait_to_call
            (
                () =>
                {
                    widget.pull_to_foreground(true);
                },
                delay
            );
        }

        // E.g. amount 100 gives 10 from get_flyoff_count; with 25 non-text flyoffs active, 30 - 25
        // caps it at 5; with 30 or more active the minimum drops to zero or below and Max lifts it
        // to 1. Amount 0 also spawns one flyoff.
        int count = Mathf.Max(1, Mathf.Min(get_flyoff_count(amount), TOTAL_RESOURCE_MAX - s_num_active_flyoffs));
        // For a count up to 5 this is base + count * 0.075, e.g. base + 0.225 for 3.
        float total_duration = get_flyoff_duration<T>(count);

        if (show_text)
        {
            // The text starts after the burst ends: total_duration excludes the caller's delay, so
            // delay is added back.
            show_flyoff<FlyoffTextUpPlayerResource>(get_resource_text_options<T>(widget, player_resource_type, amount, total_duration + delay));
        }

        bool is_festival = PlayerResourceManager.is_currency_festival(player_resource_type);
        Choreography.Options options = new Choreography.Options();

        for (int ii=0; ii<count; ii++)
        {
            options.reset();
            options.ShowDelay = delay;
            options.BezierOptions.Start = start;
            options.BezierOptions.End = widget.FlyoffDestination;
            // Festival flyoffs are marked as having a moving end point.
            options.BezierOptions.IsEndMoving = is_festival;

            if (ii == 0)
            {
                // Only the first flyoff carries the unpause, so the widget is unpaused once per
                // burst.
                options.BezierOptions.OnFinishedEvent += widget.unpause;
            }

            FlyoffManager.show_flyoff<T>(options);
            delay += SPAWN_DELAY;
        }

        if (pull_widget)
        {
            wait_to_call
            (
                () =>
                {
                    // Skipped when a popup or screen still requests the widget's currency; see
                    // resolve_widget_depth.
                    resolve_widget_depth(widget);
                },
                total_duration + (show_text ? get_flyoff_duration<FlyoffTextUpPlayerResource>(1): 0f)
            );
        }

        return total_duration;
    }

    /// <summary>
    /// Base duration of T plus one SPAWN_DELAY per flyoff in the compressed count; e.g. base 1.0
    /// and amount 3 gives 1.225. Registers T on first lookup and returns -1 if no duration is
    /// recorded.
    /// </summary>
    public static float get_flyoff_duration<T>(int amount = 1)
        where T : FlyoffBase
    {
        System.Type type = typeof(T);

        if (!s_durations.ContainsKey(type))
        {
            register_flyoff<T>();
        }

        float base_duration = 0f;

        if (!s_durations.TryGetValue(type, out base_duration))
        {
            return -1f;
        }

        return base_duration + (get_flyoff_count(amount) * SPAWN_DELAY);
    }
    #endregion


    #region Editor
    public override void editor_validate()
    {
    }
    #endregion


    #region Debug
    /// <summary>
    /// Calls are compiled in only for editor or DEBUG builds; unlike toggle_depth, this deactivates
    /// all four panels.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_enter_test_suite()
    {
        NGUITools.SetActive(Data.m_panel_transform_popups, false);
        NGUITools.SetActive(Data.m_panel_transform_screens, false);
        NGUITools.SetActive(Data.m_panel_transform_world, false);
        NGUITools.SetActive(Data.m_panel_transform_maturation, false);
    }
    #endregion


    #region Helpers
    /// <summary>
    /// Finds the widget flyoffs should fly to by checking open popups and screens in a fixed order,
    /// falling back to the HUD top widget for the type. Order matters: an open purchase-success
    /// popup sends premium and VIP to the HUD premium widget first, and an open fortune wheel
    /// screen takes every type not handled before it, so later checks run only when it is closed.
    /// </summary>
    private static WidgetPlayerResource get_widget(PlayerResourceType player_resource_type)
    {
        PopupPurchaseSuccessful popup = PopupManager.get<PopupPurchaseSuccessful>();

        if (popup != null)
        {
            if
            (
                (player_resource_type == PlayerResourceType.CurrencyPremium)
            ||  (player_resource_type == PlayerResourceType.VIP)
            )
            {
                return UIManager.HUDTop.get_widget(PlayerResourceType.CurrencyPremium);
            }
        }

        if (player_resource_type == PlayerResourceType.QuestPoint)
        {
            ScreenQuests screen = ScreenManager.get<ScreenQuests>();

            if (screen != null)
            {
                return screen.WidgetQuestPoint;
            }
        }

        ScreenFortuneWheel screen_fortune_wheel = ScreenManager.get<ScreenFortuneWheel>();

        if (screen_fortune_wheel != null)
        {
            if (PlayerResourceManager.is_currency_festival(player_resource_type))
            {
                return screen_fortune_wheel.WidgetPlayerResourceFestival;
            }
            else
            {
                return (player_resource_type == PlayerResourceType.TokenFortuneWheel) ?
                                screen_fortune_wheel.WidgetPlayerResourceToken :
                                screen_fortune_wheel.WidgetPlayerResource;
            }
        }

        if (PlayerResourceManager.is_currency_prestige(player_resource_type))
        {
            ScreenPrestige screen = ScreenManager.get<ScreenPrestige>();

            if (screen != null)
            {
                return screen.WidgetCurrencyPrestige;
            }
        }

        if (player_resource_type == PlayerResourceType.CurrencyGoldEmpire)
        {
            PopupCurrencyGoldEmpireOffer popup_gec = PopupManager.get<PopupCurrencyGoldEmpireOffer>();

            if (popup_gec != null)
            {
                return popup_gec.WidgetCurrencyGoldEmpire;
            }

            ScreenGoldEmpire screen = ScreenManager.get<ScreenGoldEmpire>();

            if (screen != null)
            {
                return screen.WidgetCurrencyGoldEmpire;
            }
        }

        if (player_resource_type == PlayerResourceType.CrateKey)
        {
            ScreenRewardCrates screen = ScreenManager.get<ScreenRewardCrates>();

            if (screen != null)
            {
                return screen.WidgetCrateKey;
            }

            ScreenFacebookInbox screen_inbox = ScreenManager.get<ScreenFacebookInbox>();

            if (screen_inbox != null)
            {
                return screen_inbox.WidgetCrateKey;
            }
        }

        if (PlayerResourceManager.is_income_multiplier(player_resource_type))
        {
            ScreenShop screen = ScreenManager.get<ScreenShop>();

            if (screen != null)
            {
                return screen.WidgetIncomeMultiplier;
            }
        }

        if (player_resource_type == PlayerResourceType.VIP)
        {
            ScreenShop screen = ScreenManager.get<ScreenShop>();

            if (screen != null)
            {
                return screen.WidgetVIP;
            }

            // With the shop closed, VIP goes to the HUD premium widget, not a VIP one.
            return UIManager.HUDTop.get_widget(PlayerResourceType.CurrencyPremium);
        }

        if (PlayerResourceManager.is_currency_festival(player_resource_type))
        {
            ScreenFestivalLauncher screen_launcher = ScreenManager.get<ScreenFestivalLauncher>();

            if (screen_launcher != null)
            {
                return screen_launcher.WidgetCurrencyFestival;
            }

            ScreenFestivalObjectives screen_objectives = ScreenManager.get<ScreenFestivalObjectives>();

            if (screen_objectives != null)
            {
                return screen_objectives.WidgetCurrencyFestival;
            }

            // On the map screen, festival currency goes to the toaster's widget.
            if (ScreenManager.is_active<ScreenMap>())
            {
                return UIManager.Toaster.WidgetCurrencyFestival;
            }
        }

        return UIManager.HUDTop.get_widget(player_resource_type);
    }

    /// <summary>
    /// Any amount above COUNT_MAX returns COUNT_MAX, so the int cast below only sees amounts up to
    /// 10; fractions are truncated, e.g. 4.9 gives 4.
    /// </summary>
    public static int get_flyoff_count(double amount)
    {
        int est_count = COUNT_MAX;

        if (amount > est_count)
        {
            return est_count;
        }

        return get_flyoff_count((int)amount);
    }

    /// <summary>
    /// Instantiates count hidden instances of T straight into its pool under their depth panel,
    /// creating the pool list if needed.
    /// </summary>
    private static void preload_flyoff<T>(int count)
        where T : FlyoffBase
    {
        System.Type type = typeof(T);
        List<FlyoffBase> flyoffs = null;

        if (!s_flyoff_pool.TryGetValue(type, out flyoffs))
        {
            flyoffs = new List<FlyoffBase>(20);
            s_flyoff_pool[type] = flyoffs;
        }

        for (int ii=0; ii<count; ii++)
        {
            FlyoffBase flyoff = UIPrefabReferences.instantiate<T>();
            UIHelper.reparent(flyoff, s_panel_transforms[flyoff.Depth]);
            NGUITools.SetActive(flyoff, false);
            flyoffs.Add(flyoff);
        }
    }

    /// <summary>
    /// Linear up to 5, then 5 plus ceil((amount - 5)^0.55), capped at 10. E.g. 6 gives 5 + 1 = 6,
    /// 10 gives 5 + ceil(2.42) = 8, 20 gives 5 + ceil(4.43) = 10. Zero and negative amounts come
    /// back unchanged.
    /// </summary>
    private static int get_flyoff_count(int amount)
    {
        return (amount <= COUNT_LINEAR_CAP) ?
                    amount :
                    Mathf.Min(Mathf.CeilToInt(Mathf.Pow(amount - COUNT_LINEAR_CAP, COUNT_EXPONENT)) + COUNT_LINEAR_CAP, COUNT_MAX);
    }

    /// <summary>
    /// Builds options for the amount text, placed at the widget's text origin and shown after
    /// delay.
    /// </summary>
    private static Choreography.Options get_resource_text_options<T>(WidgetPlayerResource widget,
                                                                     PlayerResourceType player_resource_type,
                                                                     double amount,
                                                                     float delay)
        where T : FlyoffPlayerResource
    {
        Choreography.Options options = new Choreography.Options();
        options.ShowDelay = delay;
        options.ChoreographyOrigin = widget.FlyoffTextOrigin;

        if (s_bonus_types.Contains(typeof(T)))
        {
            options.Text = StringDefinitions.build_bonus_string(player_resource_type, amount);
            // Bonus text waits one extra second beyond the burst.
            options.ShowDelay += BONUS_TEXT_DELAY;
        }
        else
        {
            options.Text = StringDefinitions.build_string(player_resource_type, amount, 1, 2, true);
        }

        return options;
    }

    /// <summary>
    /// Creates one instance of T so the type can register itself, hides it, then passes it to the
    /// dismiss listener, which pools it because the reparent put it under its depth panel. A null
    /// instance leaves nothing registered, and callers then return -1.
    /// </summary>
    private static void register_flyoff<T>()
        where T : FlyoffBase
    {
        T flyoff = UIPrefabReferences.instantiate<T>();

        if (flyoff == null)
        {
            return;
        }

        UIHelper.reparent(flyoff, s_panel_transforms[flyoff.Depth]);
        NGUITools.SetActive(flyoff, false);
        on_flyoff_dimsiss_listener(flyoff);
    }

    /// <summary>
    /// Puts the widget back under its own parent unless a popup or screen still requests that
    /// currency: the premium request is checked for the premium widget, the soft request for any
    /// soft currency.
    /// </summary>
    private static void resolve_widget_depth(WidgetPlayerResource widget)
    {
        if (widget.PlayerResourceType == PlayerResourceType.CurrencyPremium)
        {
            if
            (
                PopupManager.is_currency_premium_requested()
            ||  ScreenManager.is_currency_premium_requested()
            )
            {
                return;
            }
        }

        if (PlayerResourceManager.is_currency_soft(widget.PlayerResourceType))
        {
            if
            (
                PopupManager.is_currency_soft_requested()
            ||  ScreenManager.is_currency_soft_requested()
            )
            {
                return;
            }
        }

        widget.restore_parent();
    }
    #endregion
#endregion


#region Callbacks
/*==========================================================================*\
|* Callbacks
\*==========================================================================*/
//---------------------------------------------------------------------------
// Public
//---------------------------------------------------------------------------
//---------------------------------------------------------------------------
// Private
//---------------------------------------------------------------------------
    private static void add_listeners()
    {
        // Every dismissed flyoff reaches the listener; the listener itself filters out ones not
        // under their depth panel.
        FlyoffBase.on_dismiss_event += on_flyoff_dimsiss_listener;
    }

    /// <summary>
    /// Undoes show_flyoff's bookkeeping and pools the flyoff. Flyoffs not parented to their depth
    /// panel are ignored. If the flyoff is in its type's active list it is removed and the
    /// per-resource and global counters are lowered; either way it is added to the pool, so an
    /// instance never made active, such as register_flyoff's, also becomes reusable.
    /// </summary>
    private static void on_flyoff_dimsiss_listener(FlyoffBase flyoff)
    {
        if (flyoff.transform.parent != s_panel_transforms[flyoff.Depth])
        {
            return;
        }

        PlayerResourceType player_resource_type = PlayerResourceType.Invalid;
        FlyoffPlayerResource player_resource_flyoff = flyoff as FlyoffPlayerResource;

        if (player_resource_flyoff != null)
        {
            player_resource_type = player_resource_flyoff.PlayerResourceType;
        }

        List<FlyoffBase> flyoffs = null;
        // Runtime type, matching the typeof(T) key show_flyoff used when T is the concrete class.
        System.Type type = flyoff.GetType();

        if
        (
            s_active_flyoffs.TryGetValue(type, out flyoffs)
        &&  flyoffs.Contains(flyoff)
        )
        {
            flyoffs.Remove(flyoff);

            if (player_resource_type != PlayerResourceType.Invalid)
            {
                s_num_flyoffs_resource[player_resource_type]--;
            }

            // Counts as text here whenever it is a FlyoffTextUp, including that class itself.
            if (flyoff is FlyoffTextUp)
            {
                s_num_active_flyoffs_text--;
            }
            else
            {
                s_num_active_flyoffs--;
            }
        }

        if (!s_flyoff_pool.TryGetValue(type, out flyoffs))
        {
            flyoffs = new List<FlyoffBase>(20);
            s_flyoff_pool[type] = flyoffs;
        }

        // No duplicate check: a flyoff dismissed twice is added to the pool twice.
        flyoffs.Add(flyoff);
    }
#endregion
}
