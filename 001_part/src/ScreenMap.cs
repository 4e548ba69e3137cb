/*
 * Shows a scrolling map of the active lineage's kingdoms, finds building sockets inside the map
 * widgets, and moves the view to a kingdom or building through coroutines. fetch_data builds the
 * kingdom list, and load_map_coroutine rebuilds the map and snaps to the saved kingdom. The snap
 * and lineage-switch coroutines wrap each jump in aperture animations while input is disabled on
 * this screen, both HUDs and the toaster. The selected kingdom is cached in m_selected_kingdom and
 * saved under a separate key for each lineage. switch_lineage clears that cache and sets the dirty
 * flag, so the next show or switch reloads the map.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScreenMap : ScreenScrollable
{
    #region Constants
    public const float Y_MIN_2D = -1f;
    public const float Y_MAX_2D = 1f;

    public const float Y_MIN_3D = -1f;
    public const float Y_MAX_3D = 0.5f;
    #endregion Constants

    #region Constants (Private)
    /// <summary>
    /// Awake fills {0} with each lineage's cached name, which gives one save key per lineage.
    /// </summary>
    private const string SAVE_KEY_SELECTED_KINGDOM = "ScreenMap::SelectedKingdom{0}";
    private const string TEXTURE_FAST_TRAVEL_IN_LINEAGE = "Textures/SpriteTLogo";

    /// <summary>
    /// fetch_data uses this as the kingdom count beyond the highest unlocked index, and the last of
    /// those slots becomes ComingSoon.
    /// </summary>
    private const int DEFAULT_KINGOMS_VISIBLE = 3;
    #endregion Constants (Private)

    #region Delegates & Events
    /// <summary>
    /// Raised after a snap completes, or when scrolling stops on a kingdom ordered below
    /// ComingSoon.
    /// </summary>
    public static event Action<KingdomType> on_kingdom_selected_event;
    /// <summary>
    /// Raised first in load_map_coroutine, before input is disabled.
    /// </summary>
    public static event Action on_load_map_start_event;
    /// <summary>
    /// Raised one frame after loading finishes and input is re-enabled.
    /// </summary>
    public static event Action on_load_map_complete_event;
    #endregion Delegates & Events

    #region Properties
    public static bool IsAutoTapperActive
    {
        get;
        private set;
    }

    /// <summary>
    /// load_map_coroutine sets this and clears it at its end, and switch_lineage_coroutine sets it
    /// earlier so the flag also covers the portal animation.
    /// </summary>
    public static bool IsLoading
    {
        get;
        private set;
    }

    /// <summary>
    /// True only while the aperture object is active, which happens during snap or lineage
    /// transitions.
    /// </summary>
    public bool IsApetureShowing { get { return m_animation_aperture != null && m_animation_aperture.gameObject.activeSelf; } }

    public List<MapSaveData> SaveData { get { return m_save_data; } }

    /// <summary>
    /// Returns Invalid while the scrollable is dirty or has no closest data, so callers treat an
    /// unsettled map as showing no kingdom.
    /// </summary>
    public KingdomType VisibleKingdomType
    {
        get { return IsScrollableDirty || m_scrollable_base.ClosestData == null ? KingdomType.Invalid : ((KingdomDefinition)m_scrollable_base.ClosestData).KingdomType; }
    }

    /// <summary>
    /// The getter loads lazily: while the cache is Invalid it reads the save for the active
    /// lineage, falling back to that lineage's first kingdom. The setter writes both the cache and
    /// the save. The active lineage needs a key that Awake added.
    /// </summary>
    private KingdomType SelectedKingdom
    {
        get
        {
            if (m_selected_kingdom == KingdomType.Invalid)
            {
                m_selected_kingdom = SaveSystem.get_enum<KingdomType>(m_save_key_selected_kingdom[KingdomManager.ActiveLineage], KingdomManager.ActiveLineageKingdomFirst);
            }
            return m_selected_kingdom;
        }

        set
        {
            m_selected_kingdom = value;
            SaveSystem.set_enum(m_save_key_selected_kingdom[KingdomManager.ActiveLineage], m_selected_kingdom);
        }
    }
    #endregion Properties

    #region Fields
    /// <summary>
    /// Scroll distance per second; scroll_to_socket_coroutine multiplies it by Time.deltaTime for
    /// each frame's step.
    /// </summary>
    [SerializeField] private float m_scroll_speed;

    [SerializeField] private Animation m_animation_aperture;
    [SerializeField] private AnimationClip m_clip_aperture_close;
    [SerializeField] private AnimationClip m_clip_aperture_open;

    [SerializeField] private AnimationClip m_clip_lineage_aperture_close;
    [SerializeField] private AnimationClip m_clip_lineage_aperture_open;

    [SerializeField] private WidgetIcon2D m_icon_lineage_from;
    [SerializeField] private WidgetIcon2D m_icon_lineage_to;

    [SerializeField, HideInInspector] private WidgetScrollableMap[] m_widgets_map_scrollable;

    [HideInInspector, SerializeField] private List<MapSaveData> m_save_data = new List<MapSaveData>();

    /// <summary>
    /// Filled in Awake with one formatted save key per lineage.
    /// </summary>
    private Dictionary<LineageType, string> m_save_key_selected_kingdom = new Dictionary<LineageType, string>();

    /// <summary>
    /// Invalid means the value has not been read from the save yet.
    /// </summary>
    private KingdomType m_selected_kingdom = KingdomType.Invalid;
    #endregion Fields

    #region Public Methods
    /// <summary>
    /// Back navigation is refused with false while any disable request remains after validation;
    /// otherwise the quit popup opens and true is returned.
    /// </summary>
    public override bool navigate_backwards()
    {
        validate_disable_input_requests();

        if (m_disable_input_requests.Count > 0)
        {
            return false;
        }

        PopupManager.show<PopupQuitGame>(UIShowSource.NavigateBackwards);
        return true;
    }

    /// <summary>
    /// ComingSoon has no socket. A transition kingdom is found through its house, and any other
    /// kingdom through its first franchise.
    /// </summary>
    public WidgetMapSocket get_socket(KingdomType kingdom_type)
    {
        if (kingdom_type == KingdomType.ComingSoon) { return null; }
        if (KingdomManager.is_transition(kingdom_type))
        {
            return get_socket(BuildingType.House, kingdom_type);
        }
        else
        {
            return get_socket(BuildingType.Franchise, kingdom_type);
        }
    }

    /// <summary>
    /// With a franchise type given, the first franchise of that type is used, and no match gives
    /// null. Without one, the first franchise is used, or null if the list is empty. Building types
    /// other than House and Franchise also give null.
    /// </summary>
    public WidgetMapSocket get_socket(BuildingType building_type, KingdomType kingdom_type, FranchiseType franchise_type = FranchiseType.Invalid)
    {
        BuildingBase building = null;

        if (building_type == BuildingType.House)
        {
            building = BuildingManager.get_house(kingdom_type);
        }
        else if (building_type == BuildingType.Franchise)
        {
            List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdom_type);

            if (franchise_type != FranchiseType.Invalid)
            {
                for (int i = 0; i < franchises.Count; i++)
                {
                    if (franchise_type == franchises[i].FranchiseType)
                    {
                        building = franchises[i];
                        break;
                    }
                }
            }
            else
            {
                building = franchises.Count > 0 ? franchises[0] : null;
            }
        }

        return get_socket(building);
    }

    /// <summary>
    /// Returns the first socket any map widget supplies, in array order. scroll_to_socket_coroutine
    /// keeps scrolling while this returns null.
    /// </summary>
    public WidgetMapSocket get_socket(BuildingBase building)
    {
        if (building == null)
        {
            return null;
        }

        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            WidgetMapSocket widget_map_socket = m_widgets_map_scrollable[i].get_socket(building);
            if (widget_map_socket != null)
            {
                return widget_map_socket;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the closest data directly, not VisibleKingdomType, so the dirty flag does not block
    /// the lookup.
    /// </summary>
    public WidgetMapSocket get_milestone_socket(bool has_info_expanded, bool is_mega = false)
    {
        KingdomDefinition kingdom_def = m_scrollable_base.ClosestData as KingdomDefinition;
        if (kingdom_def == null)
        {
            return null;
        }

        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            if (m_widgets_map_scrollable[i].KingdomType == kingdom_def.KingdomType)
            {
                return m_widgets_map_scrollable[i].get_milestone_socket(has_info_expanded, is_mega);
            }
        }

        return null;
    }

    /// <summary>
    /// The first pass checks only widgets of the visible kingdom, so they win. The second pass
    /// falls back to every widget. When VisibleKingdomType is Invalid, the first pass matches only
    /// widgets whose type is Invalid.
    /// </summary>
    public WidgetMapSocket get_upgradable_socket(int upgrade_count)
    {
        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            if (m_widgets_map_scrollable[i].KingdomType != VisibleKingdomType)
            {
                continue;
            }

            WidgetMapSocket widget_map_socket = m_widgets_map_scrollable[i].get_upgradable_socket(upgrade_count);
            if (widget_map_socket != null)
            {
                return widget_map_socket;
            }
        }

        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            WidgetMapSocket widget_map_socket = m_widgets_map_scrollable[i].get_upgradable_socket(upgrade_count);
            if (widget_map_socket != null)
            {
                return widget_map_socket;
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing while hidden, and the callback is dropped. A snap starts only for a real
    /// kingdom other than the visible one; otherwise the callback runs at once.
    /// </summary>
    public void snap_to_kingdom(KingdomType kingdom, Action callback = null)
    {
        if (!IsShowing)
        {
            return;
        }//only snapback if open

        if (kingdom != KingdomType.Invalid && kingdom != KingdomType.ComingSoon && kingdom != VisibleKingdomType)
        {
            StartCoroutine(snap_to_kingdom_coroutine(kingdom, true, callback));
            // Cleared so that only the coroutine invokes the callback, once, at its end.
            callback = null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Picks the same building as get_socket(KingdomType). When no franchise exists the building is
    /// null, and the coroutine then only runs the callback.
    /// </summary>
    public void scroll_to_socket(KingdomType kingdom_type, Action callback = null)
    {
        BuildingBase building = null;

        if (KingdomManager.is_transition(kingdom_type))
        {
            building = BuildingManager.get_house(kingdom_type);
        }
        else
        {
            List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdom_type);
            building = franchises.Count > 0 ? franchises[0] : null;
        }

        scroll_to_socket(building, callback);
    }

    /// <summary>
    /// While hidden nothing happens and the callback is never called.
    /// </summary>
    public void scroll_to_socket(BuildingBase building, Action callback = null)
    {
        if (!IsShowing) { return; }
        StartCoroutine(scroll_to_socket_coroutine(building, callback));
    }

    /// <summary>
    /// Centers on an existing socket and hands the callback to center_on_transform; a null socket
    /// runs the callback at once.
    /// </summary>
    public void scroll_to_socket(WidgetMapSocket socket, Action callback = null)
    {
        if (!IsShowing) { return; }
        if (socket != null)
        {
            m_scrollable_base.center_on_transform(socket.transform, true, callback);
            callback = null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Resetting the cache and dirty flag forces a reload that reads the new lineage's saved
    /// kingdom. While hidden, only the active lineage changes, and the map rebuilds on the next
    /// show through start_coroutines. While showing, StopAllCoroutines cancels any load, snap or
    /// scroll in progress on this component before the animated switch starts.
    /// </summary>
    public void switch_lineage(LineageType lineage_type, Action callback = null)
    {
        m_is_data_dirty = true;
        m_selected_kingdom = KingdomType.Invalid;

        if (!IsShowing)
        {
            KingdomManager.set_active_lineage(lineage_type);
            if (callback != null)
            {
                callback();
            }
            return;
        }

        StopAllCoroutines();
        StartCoroutine(switch_lineage_coroutine(lineage_type, callback));
    }

    public void toggle_widgets_on_sockets(bool is_visible)
    {
        for (int i = 0, length = m_widgets_map_scrollable.Length; i < length; i++)
        {
            m_widgets_map_scrollable[i].toggle_widgets_on_sockets(is_visible);
        }
    }

    public void shrink_widgets_on_sockets()
    {
        for (int i = 0, length = m_widgets_map_scrollable.Length; i < length; i++)
        {
            m_widgets_map_scrollable[i].shrink_widgets();
        }
    }
    #endregion Public Methods

    #region Protected Methods
    /// <summary>
    /// Reloads or re-centers first, then makes the socket widgets visible.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();
        start_coroutines();
        toggle_widgets_on_sockets(true);
    }

    /// <summary>
    /// Clears the dirty flag and returns every definition once the final kingdom is unlocked.
    /// Otherwise the list is cut off with ComingSoon last. Example: max unlocked index 1 with 10
    /// definitions gives count min(4, 10) = 4, filled as definitions 0 to 2 plus ComingSoon. With
    /// only 3 definitions the count is 3: definitions 0 and 1, then ComingSoon.
    /// </summary>
    protected override ISortable[] fetch_data()
    {
        m_is_data_dirty = false;

        LineageType lineage = KingdomManager.ActiveLineage;
        List<KingdomDefinition> kingdom_definitions = KingdomManager.get_kingdom_definitions(lineage);
        if (KingdomManager.is_final_kingdom_unlocked(lineage))
        {
            return kingdom_definitions.ToArray();
        }

        int kingdom_count = Mathf.Min(KingdomManager.get_max_kingdom_unlocked_index(lineage) + DEFAULT_KINGOMS_VISIBLE, kingdom_definitions.Count);

        KingdomDefinition[] result = new KingdomDefinition[kingdom_count];
        for (int i = 0; i < kingdom_count - 1; i++)
        {
            result[i] = kingdom_definitions[i];
        }

        result[result.Length - 1] = KingdomManager.get_kingdom_definition(KingdomType.ComingSoon);
        return result;
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        KingdomManager.on_kingdom_progression_event += on_kingdom_progression_listener;
        ToastBase.on_toast_click_event += on_toast_click_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
        TutorialManager.on_tutorial_skip_event += on_tutorial_skip_listener;
    }
    #endregion Protected Methods

    #region Private Methods
    /// <summary>
    /// A dirty map gets a full load. Otherwise the view re-centers on the current kingdom, which
    /// needs the scrollable to have a closest KingdomDefinition.
    /// </summary>
    private void start_coroutines()
    {
        if (m_is_data_dirty)
        {
            StartCoroutine(load_map_coroutine());
        }
        else
        {
            KingdomDefinition kingdom_def = m_scrollable_base.ClosestData as KingdomDefinition;
            scroll_to_socket(kingdom_def.KingdomType);
        }
    }

    private IEnumerator load_map_coroutine()
    {
        if (on_load_map_start_event != null) { on_load_map_start_event(); }
        IsLoading = true;
        disable_input(this);
        m_scrollable_base.StopAllCoroutines();
        // The panel stays off until the snap below finishes, so drags cannot fight the rebuild.
        m_scrollable_base.Panel.enabled = false;//disable scroll panel as the position might change

        yield return null;//ensures that scrollable base is in the right state

        // Rebuilds from fetch_data, then snaps to the saved kingdom without the aperture.
        refresh_scrollable_base(m_is_data_dirty, null);
        //center on last known kingdom type
        yield return StartCoroutine(snap_to_kingdom_coroutine(SelectedKingdom, false, null));

        SoundType music = KingdomManager.get_lineage_music(KingdomManager.ActiveLineage);
        SoundManager.play_music(music, true, 0f, true);

        m_scrollable_base.Panel.enabled = true;
        enable_input(this);
        IsLoading = false;

        yield return null;//ensures that everything that use these listeners will be setup

        if (on_load_map_complete_event != null) { on_load_map_complete_event(); }
    }

    /// <summary>
    /// When the socket is not available yet, the view scrolls a step each frame until the socket
    /// appears or move_scroll_view_transform returns false. The callback runs afterwards even if no
    /// socket was found.
    /// </summary>
    private IEnumerator scroll_to_socket_coroutine(BuildingBase building, Action callback = null)
    {
        m_scrollable_base.StopAllCoroutines();
        WidgetMapSocket socket = get_socket(building);

        if (socket == null && building != null)
        {
            // Scrolls by +1 when no kingdom is visible or the building's kingdom is ordered before
            // the visible one, and by -1 otherwise. Example: speed 600 at 60 fps moves 10 units
            // per frame.
            float direction =
                VisibleKingdomType == KingdomType.Invalid ?
                    1f :
                    (building.KingdomType < VisibleKingdomType ? 1f : -1f);

            while (socket == null)
            {
                float dy = direction * m_scroll_speed * Time.deltaTime;

                if (!m_scrollable_base.move_scroll_view_transform(dy, false, true))
                {
                    break;
                }

                socket = get_socket(building);
                yield return null;
            }
        }

        if (socket != null)
        {
            yield return m_scrollable_base.center_on_transform(socket.transform, true, null);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Input stays disabled on this screen, both HUDs and the toaster for the whole snap. The snap
    /// goes to the kingdom's data first, then centers without animation on its socket.
    /// SelectedKingdom is saved only after the move, followed by the callback and then the event.
    /// </summary>
    private IEnumerator snap_to_kingdom_coroutine(KingdomType kingdom_type, bool show_aperature, Action callback = null)
    {
        disable_input(this);
        UIManager.HUDTop.disable_input(this);
        UIManager.HUDBottom.disable_input(this);
        UIManager.Toaster.disable_input(this);
        m_scrollable_base.StopAllCoroutines();

        if (show_aperature)
        {
            // The "from" icon shows the fast-travel logo for a jump within the lineage.
            m_icon_lineage_from.change_texture(TEXTURE_FAST_TRAVEL_IN_LINEAGE);

            NGUITools.SetActive(m_animation_aperture, true);
            UIManager.refresh_banner_ads();

            SoundManager.play_sound(SoundType.UIFastTravelLocalClose);

            m_animation_aperture.Play(m_clip_aperture_close.name);
            AnimationState animation_state = m_animation_aperture[m_clip_aperture_close.name];
            // Waits for the close clip's length so the jump is hidden behind the closed aperture.
            yield return new WaitForSeconds(animation_state.length);

            yield return StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());
        }

        KingdomDefinition kingdom_definition = KingdomManager.get_kingdom_definition(kingdom_type);
        yield return m_scrollable_base.snap_to_data(kingdom_definition);

        WidgetMapSocket socket = get_socket(kingdom_type);
        if (socket != null)
        {
            yield return m_scrollable_base.center_on_transform(socket.transform, false, null);
        }

        if (show_aperature)
        {
            // Stops the indicator that start_activity_indicator_coroutine started above.
            Handheld.StopActivityIndicator();

            SoundManager.play_sound(SoundType.UIFastTravelLocalOpen);

            m_animation_aperture.Play(m_clip_aperture_open.name);
            AnimationState animation_state = m_animation_aperture[m_clip_aperture_open.name];
            yield return new WaitForSeconds(animation_state.length);

            NGUITools.SetActive(m_animation_aperture, false);
        }

        SelectedKingdom = kingdom_type;
        enable_input(this);
        UIManager.HUDTop.enable_input(this);
        UIManager.HUDBottom.enable_input(this);
        UIManager.Toaster.enable_input(this);
        UIManager.refresh_banner_ads();

        if (callback != null) { callback(); }

        if (on_kingdom_selected_event != null)
        {
            on_kingdom_selected_event(SelectedKingdom);
        }
    }

    /// <summary>
    /// The HUDs are dismissed here and shown again only at the end. When the visible kingdom is a
    /// transition and the new lineage has nothing unlocked, the socket's transition animation plays
    /// first, for the delay it returns.
    /// </summary>
    private IEnumerator switch_lineage_coroutine(LineageType new_lineage_type, Action callback = null)
    {
        UIManager.HUDTop.dismiss();
        UIManager.HUDBottom.dismiss();
        UIManager.Toaster.dismiss();

        disable_input(this);
        IsLoading = true;
        LineageType previous_lineage = KingdomManager.ActiveLineage;
        if (KingdomManager.is_transition(VisibleKingdomType) && KingdomManager.get_max_kingdom_unlocked(new_lineage_type) == KingdomType.Invalid)
        {
            KingdomDefinition kingdom_definition = KingdomManager.get_kingdom_definition(VisibleKingdomType);
            WidgetMapSocket socket = get_socket(kingdom_definition.KingdomType);

            float delay = socket.play_lineage_transition_animation();
            yield return new WaitForSeconds(delay);

            yield return StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());
        }

        //Lineage Portal animation.

        m_icon_lineage_from.change_texture(KingdomManager.get_lineage_texture_name(previous_lineage));
        // The portal shows the previous lineage's icon moving to the new one.
        m_icon_lineage_to.change_texture(KingdomManager.get_lineage_texture_name(new_lineage_type));

        NGUITools.SetActive(m_animation_aperture, true);
        UIManager.refresh_banner_ads();

        SoundManager.play_sound(SoundType.UIFastTravelLineageClose);

        m_animation_aperture.Play(m_clip_lineage_aperture_close.name);
        AnimationState animation_state = m_animation_aperture[m_clip_lineage_aperture_close.name];
        yield return new WaitForSeconds(animation_state.length);

        // The lineage must change before load_map_coroutine, so that fetch_data and
        // SelectedKingdom use the new lineage.
        KingdomManager.set_active_lineage(new_lineage_type);
        yield return StartCoroutine(load_map_coroutine());

        // Matches the indicator start in the transition branch above.
        Handheld.StopActivityIndicator();

        SoundManager.play_sound(SoundType.UIFastTravelLineageOpen);

        m_animation_aperture.Play(m_clip_lineage_aperture_open.name);
        animation_state = m_animation_aperture[m_clip_lineage_aperture_open.name];
        yield return new WaitForSeconds(animation_state.length);

        NGUITools.SetActive(m_animation_aperture, false);

        enable_input(this);
        UIManager.HUDTop.show();
        UIManager.HUDBottom.show();
        UIManager.Toaster.show();
        UIManager.refresh_banner_ads();

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Flashes the for-sale effect on the kingdom's house; nothing happens if there is no socket or
    /// no info widget.
    /// </summary>
    private void show_for_sale_effect(KingdomType kingdom_type)
    {
        WidgetMapSocket widget_map_socket = get_socket(BuildingType.House, kingdom_type);
        if (widget_map_socket == null)
        {
            return;
        }

        if (widget_map_socket.WidgetMapBuildingInfo != null)
        {
            widget_map_socket.WidgetMapBuildingInfo.show_for_sale_effect(true);
        }
    }

    #region Listeners
    /// <summary>
    /// When scrolling settles, the closest kingdom's info panel is queued only if it differs from
    /// the saved selection. The comparison runs before SelectedKingdom is updated below, so the
    /// panel appears only on a change. Kingdoms ordered at or after ComingSoon are never saved. The
    /// view then centers on the kingdom's socket and runs the queued callback.
    /// </summary>
    private void on_stopped_moving_listener()
    {
        Action callback = null;

        KingdomDefinition kingdom_def = m_scrollable_base.ClosestData as KingdomDefinition;
        if (kingdom_def == null)
        {
            return;
        }

        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            WidgetScrollableMap w = m_widgets_map_scrollable[i];

            if (w == null)
            {
                continue;
            }

            if (w.KingdomType == kingdom_def.KingdomType)
            {
                if (kingdom_def.KingdomType != SelectedKingdom)
                {
                    callback = w.show_kingdom_info;
                }
                break;
            }
        }

        if (kingdom_def.KingdomType < KingdomType.ComingSoon)
        {
            SelectedKingdom = kingdom_def.KingdomType;

            if (on_kingdom_selected_event != null)
            {
                on_kingdom_selected_event(SelectedKingdom);
            }
        }

        scroll_to_socket(kingdom_def.KingdomType, callback);
    }

    /// <summary>
    /// Any drag hides the info panel on every map widget.
    /// </summary>
    private void on_drag_started_listener()
    {
        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            m_widgets_map_scrollable[i].hide_kingdom_info();
        }
    }

    /// <summary>
    /// Reads the closest kingdom directly, ignoring the dirty flag. The map refreshes only when the
    /// progressed kingdom is in the same lineage as the one shown; fetch_data also clears the dirty
    /// flag.
    /// </summary>
    private void on_kingdom_progression_listener(KingdomType kingdom_type)
    {
        KingdomType visible_kingdom_type = m_scrollable_base.ClosestData == null ? KingdomType.Invalid : ((KingdomDefinition)m_scrollable_base.ClosestData).KingdomType;
        if (KingdomManager.get_lineage_type(kingdom_type) != KingdomManager.get_lineage_type(visible_kingdom_type))
        {
            return;
        }

        disable_input(this);

        m_scrollable_base.update_data(fetch_data());

        enable_input(this);
    }

    /// <summary>
    /// Only house and lineage toasts react. A lineage toast targets an affordable house in the
    /// kingdom the active lineage transitions away from; a house toast asks for one in the active
    /// lineage with argument 0. The view then scrolls there and flashes the for-sale effect.
    /// </summary>
    private void on_toast_click_listener(ToastBase toast)
    {
        if (!(toast is ToastHouse) && !(toast is ToastLineage))
        {
            return;
        }

        BuildingHouse house = null;

        if (toast is ToastLineage)
        {
            KingdomType transition_away_from = KingdomManager.get_transition_away(KingdomManager.ActiveLineage);
            house = BuildingManager.get_affordable_house(transition_away_from);
        }
        else
        {
            house = BuildingManager.get_affordable_house(KingdomManager.ActiveLineage, 0);
        }

        if (house == null)
        {
            return;
        }

        scroll_to_socket(house.KingdomType, () => { show_for_sale_effect(house.KingdomType); });
    }

    /// <summary>
    /// Refreshes only while the screen is showing.
    /// </summary>
    private void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (IsShowing)
        {
            refresh();
        }
    }

    /// <summary>
    /// Refreshes only while the screen is showing.
    /// </summary>
    private void on_tutorial_skip_listener(Type tutorial_type)
    {
        if (IsShowing)
        {
            refresh();
        }
    }
    #endregion Listeners
    #endregion Private Methods

    #region MonoBehaviour Methods
    /// <summary>
    /// The loop starts at index 1, so the first LINEAGE_TYPE entry gets no save key. The dirty flag
    /// makes the first show run a full load. The scroll listeners are attached here, for the
    /// component's lifetime.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            m_save_key_selected_kingdom[lineage_type] = string.Format(SAVE_KEY_SELECTED_KINGDOM, EnumCache.LINEAGE_TYPE[lineage_type]);
        }

        m_is_data_dirty = true;
        m_scrollable_base.OnStoppedMoving += on_stopped_moving_listener;
        m_scrollable_base.OnDragStarted += on_drag_started_listener;
    }
    #endregion MonoBehaviour Methods
}
