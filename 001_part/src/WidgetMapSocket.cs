/*
 * Binds one BuildingBase to a map slot: a pooled world object under m_world_object_anchor and
 * pooled NGUI widgets (info panel, name, milestone, tap indicator) under m_widget_anchor. populate
 * tears down the previous building's transient widgets and builds the slot for the new one, and
 * refresh and toggle_widgets adjust it afterwards. Awake subscribes the listeners to static game
 * events and OnDestroy removes them. Since those events fire for every building, most listeners
 * first compare the event's building with Building. Taps go from on_click into the house or world
 * object, and the resulting tap and income events come back through listeners that pick flyoffs
 * and effects. All sockets share one scroll view and one tap-delay counter.
 */
using UnityEngine;

public class WidgetMapSocket : MonoBehaviour
{
	/// <summary>
	/// Minimum seconds between two maturation income flyoffs from this socket, enforced through
	/// m_maturation_flyoff_next_time.
	/// </summary>
	private const float INCOME_FLYOFF_COOLDOWN = 0.8f;
	private const float LOCKED_DISPLAY_TIME = 1.5f;

	/// <summary>
	/// Staggered delay for franchise tap effects: it starts at 0.15s and grows by 0.35s per tap, so
	/// the delays are nominally 0.15, 0.5, 0.85 and 1.2, and it wraps back to the start once it
	/// reaches 1.55.
	/// </summary>
	private const float DELAY_START = 0.15f;
	private const float DELAY_STEP = 0.35f;
	private const float DELAY_MAX = 1.55f;

	/// <summary>
	/// Seconds the expanded collider stays active after a house tap before it is switched off
	/// again.
	/// </summary>
	private const float TAP_COLLIDER_RESET_DELAY = 0.5f;

	/// <summary>
	/// Shared by all sockets; found once in a socket's parents and handed to each info widget that
	/// is created.
	/// </summary>
	private static UIScrollView s_scroll_view = null;

	[SerializeField] private GameObject m_display_empty = null;
	[SerializeField] private GameObject m_expanded_collider = null;

	[SerializeField] private Transform m_world_object_anchor = null;
	[SerializeField] private Transform m_widget_anchor = null;
	[SerializeField] private Transform m_building_info_anchor = null;
	[SerializeField] private Transform m_tap_flyoff_anchor = null;

	/// <summary>
	/// Flyoff count passed to every currency burst in on_tap_effects.
	/// </summary>
	[SerializeField] private int m_tap_flyoff_count = 0;

	private VisualEffectBase m_effect_maturation = null;
	private VisualEffectLooping m_effect_upgrade_multi = null;

	private WidgetMapBuildingInfo m_widget_building_info = null;
	private WidgetMapBuildingMilestone m_widget_building_miletone = null;
	private WidgetMapBuildingName m_widget_building_name = null;
	private WidgetMapTapIndicator m_widget_tap_indicator = null;

	private WorldObjectBuilding m_world_object_building = null;

    private Transform m_transform = null;

    /// <summary>
    /// Time.time before which show_maturation_flyoff_text stays silent.
    /// </summary>
    private float m_maturation_flyoff_next_time = 0f;

    /// <summary>
    /// One options object reused for every text flyoff; show_flyoff_text resets it first so fields
    /// from an earlier flyoff don't carry over.
    /// </summary>
    private Choreography.Options m_flyoff_text_options = new Choreography.Options();

    /// <summary>
    /// Records whether m_effect_maturation was spawned for a lucky event, so the lucky event
    /// completion only removes that kind of effect.
    /// </summary>
    private VisualEffectMaturationType m_effect_maturation_type = VisualEffectMaturationType.Invalid;

    /// <summary>
    /// Critical flag of the latest franchise tap income, read later by the delayed on_tap_effects;
    /// when several taps are queued, every delayed call sees the newest value.
    /// </summary>
    private bool m_is_tap_critical = false;

    public BuildingBase Building { get; private set; } = null;

    /// <summary>
    /// The socket counts as visible when its world y lies within -1 to 0.5 and it is active in the
    /// hierarchy; for example, y = 0.7 is off screen. m_transform is cached in Awake, so this is
    /// false before Awake has run.
    /// </summary>
    public bool IsOnScreen
    {
        get
        {
            return (m_transform != null) && (m_transform.position.y >= -1f) && (m_transform.position.y <= 0.5f) && gameObject.activeInHierarchy;
        }
    }

    public Vector3 ScreenPosition
    {
        get
        {
            return GameHelperTycoon.screen_position(m_transform);
        }
    }

    /// <summary>
    /// Reads or moves the info anchor in its parent's space; m_building_info_anchor must be
    /// assigned in the inspector.
    /// </summary>
    public Vector3 BuildingInfoAnchorPosition
    {
        get
        {
            return m_building_info_anchor.localPosition;
        }
        set
        {
            m_building_info_anchor.localPosition = value;
        }
    }

    public WidgetMapBuildingInfo WidgetMapBuildingInfo
    {
        get
        {
            return m_widget_building_info;
        }
    }

    public bool IsInfoExpanded
    {
        get
        {
            return (m_widget_building_info != null) && m_widget_building_info.IsExpanded;
        }
    }

    /// <summary>
    /// With has_info_expanded set, the info panel must be open. The building's upgrade info must
    /// then exist and be valid, and is_mega picks the mega milestone flag instead of the normal
    /// one. Building must not be null here.
    /// </summary>
    public bool is_ready_to_milestone(bool has_info_expanded, bool is_mega = false)
    {
        if(has_info_expanded && !IsInfoExpanded)
        {
            return false;
        }
        
        BuildingBase.UpgradeInfo upgrade_info = Building.get_upgrade_info();
        if((upgrade_info == null) || !upgrade_info.IsValid)
        {
            return false;
        }
        return is_mega ? upgrade_info.IsMegaMilestone : upgrade_info.IsMilestone;
    }

    /// <summary>
    /// Ignores taps on an empty slot, an unpurchased building or a building in a locked kingdom.
    /// Franchises toggle their info panel, and houses either offer fast travel or take the tap. In
    /// both cases the world object then plays its tap, unless the fast travel popup returned early.
    /// </summary>
    public void on_click()
    {
        if((Building == null) || !Building.IsPurchased || !KingdomManager.is_kingdom_unlocked(Building.KingdomType))
        {
            return;
        }

        // Toggle building info open/closed
        if((m_widget_building_info != null) && (Building.BuildingType == BuildingType.Franchise))
        {
            if(m_widget_building_info.IsExpanded)
            {
                m_widget_building_info.shrink();
            }
            else
            {
                // Expanding also shows the name widget; shrinking leaves an existing name widget
                // as it is.
                m_widget_building_info.expand();
                show_building_name();
            }
        }

        if(Building.BuildingType == BuildingType.House)
        {
            // If this building is in the away-before-the-transition lineage, instead
            // ask if you want to return back to the home lineage.
            if(KingdomManager.get_transition_away(Building.LineageType) == Building.KingdomType)
            {
                PopupManager.show<PopupFastTravel>(UIShowSource.WidgetMapSocket);

                return;
            }

            ((BuildingHouse)Building).on_tap();

            // Stops this component's running coroutines before the collider reset below is
            // scheduled.
            StopAllCoroutines();

            // The expanded collider is enabled for TAP_COLLIDER_RESET_DELAY seconds and then
            // disabled by the delayed callback.
            NGUITools.SetActive(m_expanded_collider, true);
            GameHelper.wait_to_call(this, () =>
            {
                NGUITools.SetActive(m_expanded_collider, false);    

            }, TAP_COLLIDER_RESET_DELAY, false);

            // A Midas tier of 0 or more means Midas tapping is active, so an effect is spawned at
            // the last touch point, converted to world space through the 2D UI camera.
            if(TapManager.MidasTierCurrent >= 0)
            {
                Vector3 point_world = UIManager.Camera2D.ScreenToWorldPoint(UICamera.lastEventPosition);
                VisualEffectsManager.spawn_visual_effect(VisualEffectType.MidasTap, point_world);
            }
        }

        if(m_world_object_building != null)
        {
            m_world_object_building.on_tap();
        }
    }

    /// <summary>
    /// Returns 0 without animating unless a purchased building in a transition kingdom is on screen
    /// and has a world object; otherwise it passes on the world object's return value.
    /// </summary>
    public float play_lineage_transition_animation()
    {
        if((Building == null) || !Building.IsPurchased || !KingdomManager.is_transition(Building.KingdomType) || !IsOnScreen)
        {
            return 0f;
        }

        if(m_world_object_building == null)
        {
            return 0f;
        }

        return m_world_object_building.play_lineage_transition_animation();
    }

    /// <summary>
    /// Call order matters: transient widgets go first so they never outlive the old building. A
    /// null building or an invalid WorldObjectID hides the whole socket and drops the info panel.
    /// The world object and info panel are reused across calls when possible, and refresh runs
    /// last, so a purchased house loses the info panel created just before.
    /// </summary>
    public void populate(BuildingBase building)
    {
        StopAllCoroutines();

        remove_building_name();
        remove_tap_indicator();
        remove_maturation_effect();
        remove_widget_building_milestone();

        Building = building;
        if((Building == null) || !Building.WorldObjectID.IsValid)
        {
            NGUITools.SetActive(gameObject, false);
            remove_widget_building_info();
            return;
        }
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(m_display_empty, false);
        NGUITools.SetActive(m_expanded_collider, false);

        // Was the world object's ResourceID changed during a transition?
        if((m_world_object_building != null) && (m_world_object_building.ResourceID != building.WorldObjectID))
        {
            m_world_object_building.return_to_pool();
            m_world_object_building = null;
        }

        if(m_world_object_building == null)
        {
            m_world_object_building = ResourceManager.create<WorldObjectBuilding>(building.WorldObjectID, m_world_object_anchor);
        }
        // create can return null, in which case the socket stays active with no building visual.
        if(m_world_object_building != null)
        {
            m_world_object_building.gameObject.SetActive(true);

            set_building_visual();
        }

        // In the final lineage, buildings of a kingdom in transition get no info panel, tap
        // indicator or refresh.
        if(KingdomManager.IsActiveLineageFinal && KingdomManager.is_transition(Building.KingdomType))
        {
            remove_widget_building_info();
            return;
        }

        // The lookup uses m_transform, so populate depends on Awake having run first.
        if(s_scroll_view == null)
        {
            s_scroll_view = NGUITools.FindInParents<UIScrollView>(m_transform);
        }
        // The info widget is created once per socket and then only repopulated with this socket
        // and its anchor.
        if(m_widget_building_info == null)
        {
            m_widget_building_info = ResourceManager.create<WidgetMapBuildingInfo>(UIPrefabReferences.get_resource_id<WidgetMapBuildingInfo>(), m_widget_anchor);
            m_widget_building_info.assign_scroll_view(s_scroll_view);
        }
        m_widget_building_info.populate(this, m_building_info_anchor);

        // The tap indicator is only offered here while tapping is idle; show_tap_indicator adds
        // its own house and state checks.
        if((m_widget_tap_indicator == null) && Building.IsPurchased && TapManager.IsTapIdling)
        {
            show_tap_indicator();
        }

        refresh();
    }

    /// <summary>
    /// Purchased houses never keep an info panel, and a null building removes it as well; any other
    /// building just refreshes the existing panel.
    /// </summary>
    public void refresh()
    {
        if((Building == null) || ((Building.BuildingType == BuildingType.House) && ((BuildingHouse)Building).IsPurchased))
        {
            remove_widget_building_info();
            return;
        }

        if(m_widget_building_info != null)
        {
            m_widget_building_info.refresh();
        }
    }

    /// <summary>
    /// Hiding always removes the tap indicator, while showing only restores it when tapping is idle
    /// and the indicator's own checks pass.
    /// </summary>
    public void toggle_widgets(bool is_visible)
    {
        if(m_widget_building_info != null)
        {
            if(is_visible)
            {
                m_widget_building_info.show();
            }
            else
            {
                m_widget_building_info.hide();
            }
        }

        if(!is_visible)
        {
            remove_tap_indicator();
        }
        else if(TapManager.IsTapIdling)
        {
            show_tap_indicator();
        }
    }

    /// <summary>
    /// The info panel is closed through shrink(false), the same call the clear listener uses, and
    /// the tap indicator is removed.
    /// </summary>
    public void shrink_widgets()
    {
        // Hide any info that's visible
        if(IsInfoExpanded)
        {
            m_widget_building_info.shrink(false);
        }

        // Remove any specialty UI
        remove_tap_indicator();
    }

    /// <summary>
    /// The name widget is created once, inactive, and placed against this socket's transform; each
    /// call then shows the building's display name on it.
    /// </summary>
    public void show_building_name()
    {
        if(Building == null)
        {
            return;
        }

        if(m_widget_building_name == null)
        {
            m_widget_building_name = ResourceManager.create<WidgetMapBuildingName>(UIPrefabReferences.get_resource_id<WidgetMapBuildingName>(), m_widget_anchor);
            m_widget_building_name.populate(m_transform);

            NGUITools.SetActive(m_widget_building_name, false);
        }
        m_widget_building_name.show(Building.DisplayName);
    }

    private void remove_building_name()
    {
        if(m_widget_building_name != null)
        {
            m_widget_building_name.return_to_pool();
            m_widget_building_name = null;
        }
    }

    /// <summary>
    /// Only a looping effect needs an explicit stop; any other effect is just released. Either way
    /// the reference is cleared, so the next maturation spawns a new effect.
    /// </summary>
    private void remove_maturation_effect()
    {
        if(m_effect_maturation != null)
        {
            if(m_effect_maturation is VisualEffectLooping)
            {
                ((VisualEffectLooping)m_effect_maturation).stop();
            }
        }
        m_effect_maturation = null;
    }

    private void remove_widget_building_info()
    {
        if(m_widget_building_info != null)
        {
            m_widget_building_info.return_to_pool();
            m_widget_building_info = null;
        }
    }

    private void remove_widget_building_milestone()
    {
        if(m_widget_building_miletone != null)
        {
            m_widget_building_miletone.return_to_pool();
            m_widget_building_miletone = null;
        }
    }

    public void remove_tap_indicator()
    {
        if(m_widget_tap_indicator != null)
        {
            m_widget_tap_indicator.return_to_pool();
            m_widget_tap_indicator = null;
        }
    }

    /// <summary>
    /// Only franchises get a milestone widget, created once and inactive, then shown on every call.
    /// </summary>
    private void show_building_milestone()
    {
        if((Building == null) || (Building.BuildingType != BuildingType.Franchise))
        {
            return;
        }

        if(m_widget_building_miletone == null)
        {
            m_widget_building_miletone = ResourceManager.create<WidgetMapBuildingMilestone>(UIPrefabReferences.get_resource_id<WidgetMapBuildingMilestone>(), m_widget_anchor);
            m_widget_building_miletone.populate(m_transform);

            NGUITools.SetActive(m_widget_building_miletone, false);
        }
        m_widget_building_miletone.show();
    }

    /// <summary>
    /// Never creates a second indicator, and only a purchased house gets one. Unless ignore_checks
    /// is set, the indicator is also withheld during a kingdom transition, in a locked kingdom,
    /// while a popup or tutorial is active, and during prestige.
    /// </summary>
    public void show_tap_indicator(bool ignore_checks = false)
    {
        if((m_widget_tap_indicator != null) || (Building == null) ||
            (Building.BuildingType != BuildingType.House) || !Building.IsPurchased)
        {
            return;
        }

        if(!ignore_checks)
        {
            if(KingdomManager.is_transition(Building.KingdomType))
            {
                return;
            }
            if(!KingdomManager.is_kingdom_unlocked(Building.KingdomType))
            {
                return;
            }
            if(PopupManager.is_any_active())
            {
                return;
            }
            if(TutorialManager.is_any_active())
            {
                return;
            }
            if(PlayerManager.IsPrestigeOccurring)
            {
                return;
            }
        }

        m_widget_tap_indicator = ResourceManager.create<WidgetMapTapIndicator>(UIPrefabReferences.get_resource_id<WidgetMapTapIndicator>(), m_widget_anchor);
        m_widget_tap_indicator.populate(m_transform);
    }

    /// <summary>
    /// Rate-limited by INCOME_FLYOFF_COOLDOWN and limited to franchises. The flyoff type is picked
    /// by priority: lucky event, then advisor boost, then plain. The sound and the new cooldown
    /// apply only when the flyoff path is reached.
    /// </summary>
    private void show_maturation_flyoff_text()
    {
        if(Time.time < m_maturation_flyoff_next_time)
        {
            return;
        }

        BuildingFranchise franchise = Building as BuildingFranchise;
        if(franchise == null)
        {
            return;
        }

        // Until maturation reaches 1 the text shows income per second, and after that the full
        // income; e.g. at Maturation 0.4 the per-second figure is shown.
        string income_text = StringDefinitions.build_string(franchise.CurrencySoftType,
            (franchise.Maturation < 1.0) ? franchise.IncomePerSecond : franchise.Income, 0, 2, true);
        if(franchise.IsAffectedByLuckyEvent)
        {
            show_flyoff_text<FlyoffBuildingTextLuckyEvent>(income_text, m_transform);
        }
        else if(franchise.IsIncomeBoostedByAdvisor)
        {
            show_flyoff_text<FlyoffBuildingTextAdvisor>(income_text, m_transform);
        }
        else
        {
            show_flyoff_text<FlyoffBuildingText>(income_text, m_transform);
        }
        SoundManager.play_sound(SoundType.UIProductionCycle);

        m_maturation_flyoff_next_time = Time.time + INCOME_FLYOFF_COOLDOWN;
    }

    /// <summary>
    /// Skips empty text or a missing origin. The flyoff starts at once from origin, and T picks the
    /// prefab type.
    /// </summary>
    private void show_flyoff_text<T>(string text, Transform origin) where T : FlyoffBuildingText
    {
        if(string.IsNullOrEmpty(text) || (origin == null) || (m_flyoff_text_options == null))
        {
            return;
        }
        m_flyoff_text_options.reset();
        m_flyoff_text_options.ShowDelay = 0f;
        m_flyoff_text_options.ChoreographyOrigin = origin;
        m_flyoff_text_options.Text = text;

        FlyoffManager.show_flyoff<T>(m_flyoff_text_options);
    }

    /// <summary>
    /// Franchises use their active palette and other buildings the default one. is_instant defaults
    /// to true, so OnEnable and populate apply the visual without animation.
    /// </summary>
    private void set_building_visual(bool is_instant = true)
    {
        if((Building == null) || (m_world_object_building == null))
        {
            return;
        }
        PaletteType palette = (Building.BuildingType == BuildingType.Franchise) ? ((BuildingFranchise)Building).ActivePalette : PaletteType.Default;
        m_world_object_building.set_visual(Building.VisualTier, palette, Building.IsPurchased, is_instant);
    }

    /// <summary>
    /// Reacts only to milestone upgrades of this building, animating the visual when the socket is
    /// on screen. When the upgrade count differs from the building's level the milestone widget is
    /// shown; otherwise a franchise shows its name.
    /// </summary>
    private void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if((building != Building) || !upgrade_info.IsMilestone || (m_world_object_building == null))
        {
            return;
        }
        set_building_visual(!IsOnScreen);

        if(upgrade_info.Count != building.Level)
        {
            show_building_milestone();
        }
        else if(building.BuildingType == BuildingType.Franchise)
        {
            show_building_name();
        }
    }

    /// <summary>
    /// The visual is animated only when the socket is on screen and applied instantly otherwise.
    /// </summary>
    private void on_building_rebuild_listener(BuildingBase building)
    {
        if(building != Building)
        {
            return;
        }
        set_building_visual(!IsOnScreen);
    }

    /// <summary>
    /// A cleared building always goes back to the default palette. When an info panel exists and
    /// the socket is on screen, a traded label and a prestige currency burst of 50 fly from the
    /// panel; the panel is then shrunk and refreshed whether or not it is on screen.
    /// </summary>
    private void on_building_clear_listener(BuildingBase building)
    {
        if((building != Building) || (m_world_object_building == null))
        {
            return;
        }
        m_world_object_building.set_visual(building.VisualTier, PaletteType.Default, building.IsPurchased, !IsOnScreen);

        if(m_widget_building_info == null)
        {
            return;
        }

        // Flyoffs
        if(IsOnScreen)
        {
            show_flyoff_text<FlyoffBuildingTextTraded>(Localization.Get("LABEL_TRADED"), m_transform);

            // The burst type follows the active prestige currency, and any other value shows only
            // the traded label.
            switch(KingdomManager.ActiveCurrencyPrestige)
            {
                case PlayerResourceType.CurrencyPrestigeA:
                {
                    FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencyPrestigeA00>(50d, 0f,
                        m_widget_building_info.transform);
                    break;
                }
                case PlayerResourceType.CurrencyPrestigeB:
                {
                    FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencyPrestigeB00>(50d, 0f,
                        m_widget_building_info.transform);
                    break;
                }
                case PlayerResourceType.CurrencyPrestigeC:
                {
                    FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencyPrestigeC00>(50d, 0f,
                        m_widget_building_info.transform);
                    break;
                }
            }
        }

        m_widget_building_info.shrink(false);
        m_widget_building_info.refresh();
    }

    /// <summary>
    /// Refreshes the info panel on every socket whatever was rebuilt; the cost is not used.
    /// </summary>
    private void on_rebuild_listener(PlayerResourceDelta cost)
    {
        if(m_widget_building_info != null)
        {
            m_widget_building_info.refresh();
        }
    }

    /// <summary>
    /// Only a house in the lineage where the advisor was activated reacts. The first tap perk
    /// relevant to this kingdom offers the tap indicator, and the break keeps it to one attempt
    /// however many perks match.
    /// </summary>
    private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
    {
        if((Building == null) || (Building.BuildingType != BuildingType.House) || (lineage_type != Building.LineageType))
        {
            return;
        }

        if(new_advisor == null)
        {
            return;
        }
        for(int i = 0; i < new_advisor.Perks.Length; ++i)
        {
            AdvisorPerk perk = new_advisor.Perks[i];
            if(!perk.IsTapPerk || !perk.is_relevant(Building.KingdomType))
            {
                continue;
            }

            // This advisor can extend an existing tap bonus, tell the player
            show_tap_indicator();

            break;
        }
    }

    /// <summary>
    /// Only this building's maturation, and only while on screen. The flyoff is rate-limited inside
    /// its method, but the effect is spawned only when no maturation effect is alive, and its type
    /// is recorded for the lucky event completion.
    /// </summary>
    private void on_franchise_maturation_listener(BuildingFranchise franchise)
    {
        if((franchise == null) || (Building == null) || (Building != franchise) ||
            !IsOnScreen)
        {
            return;
        }

        show_maturation_flyoff_text();

        if(m_effect_maturation == null)
        {
            if(Building.IsAffectedByLuckyEvent)
            {
                m_effect_maturation_type = VisualEffectMaturationType.LuckyEvent;
                m_effect_maturation = VisualEffectsManager.spawn_visual_effect(VisualEffectMaturationType.LuckyEvent, m_world_object_anchor);
            }
            else
            {
                m_effect_maturation_type = VisualEffectMaturationType.Invalid;
                m_effect_maturation = VisualEffectsManager.spawn_visual_effect_maturation(Building.LineageType, franchise.Maturation, m_world_object_anchor);
            }
        }
    }

    /// <summary>
    /// Palette changes apply only to a purchased building and are set instantly, even when the
    /// socket is on screen.
    /// </summary>
    private void on_franchise_palette_changed_listener(BuildingFranchise franchise, PaletteType palette_previous, PaletteType palette_current)
    {
        if((Building != franchise) || !Building.IsPurchased)
        {
            return;
        }

        // Set this building's orchestration material color for its active palette
        m_world_object_building.set_visual(Building.VisualTier, palette_current, Building.IsPurchased, true);
    }

    /// <summary>
    /// Static, so taps on different franchises draw from the same counter and their effects stagger
    /// against each other.
    /// </summary>
    private static float s_delay = DELAY_START;
    private void on_franchise_tap_income_listener(BuildingFranchise franchise, bool is_critical)
    {
        if(Building != franchise)
        {
            return;
        }

        // Flyoffs
        m_is_tap_critical = is_critical;
        // The effects run after the current delay, which then advances for the next tap.
        GameHelper.wait_to_call(this, on_tap_effects, s_delay, false);

        s_delay += DELAY_STEP;
        if(s_delay >= DELAY_MAX)
        {
            s_delay = DELAY_START;
        }
    }

    /// <summary>
    /// Shared by the delayed franchise tap path and the direct house tap path. Lucky tap or
    /// maturation income events, and lucky crits on a critical tap, show the lucky burst. An active
    /// Midas tier or a timed tap coefficient above 1 uses the 02 currency variants, and otherwise
    /// the 01 variants are used. A lineage other than the three listed shows no burst, but the
    /// world object tap still plays.
    /// </summary>
    private void on_tap_effects()
    {
        LuckyEventType lucky_event_type = LuckyEventManager.CurrentLuckyEventType;
        double tap_coefficient = TapManager.get_tap_timed_effect_coefficient(Building.LineageType);

        if(lucky_event_type == LuckyEventType.TapIncome || lucky_event_type == LuckyEventType.MaturationIncome
            || (m_is_tap_critical && lucky_event_type == LuckyEventType.TapCrit))
        {
            FlyoffManager.show_player_resource_flyoffs<FlyoffLuckyEvent>(m_tap_flyoff_count, 0f, ScreenPosition);
        }
        else if((TapManager.MidasTierCurrent >= 0) || (tap_coefficient > 1d))
        {
            switch(Building.LineageType)
            {
                case LineageType.Earth:
                    {
                        FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencySoftA02>(m_tap_flyoff_count, 0f, ScreenPosition);
                        break;
                    }
                case LineageType.Space:
                    {
                        FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencySoftB02>(m_tap_flyoff_count, 0f, ScreenPosition);
                        break;
                    }
                case LineageType.Jungle:
                    {
                        FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencySoftC02>(m_tap_flyoff_count, 0f, ScreenPosition);
                        break;
                    }
            }
        }
        else
        {
            switch(Building.LineageType)
            {
                case LineageType.Earth:
                    {
                        FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencySoftA01>(m_tap_flyoff_count, 0f, ScreenPosition);
                        break;
                    }
                case LineageType.Space:
                    {
                        FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencySoftB01>(m_tap_flyoff_count, 0f, ScreenPosition);
                        break;
                    }
                case LineageType.Jungle:
                    {
                        FlyoffManager.show_player_resource_flyoffs<FlyoffCurrencySoftC01>(m_tap_flyoff_count, 0f, ScreenPosition);
                        break;
                    }
            }
        }

        if(m_world_object_building != null)
        {
            m_world_object_building.on_tap();
        }
    }

    /// <summary>
    /// Every socket receives this event, so the tap indicator check runs before the building check:
    /// any house tap removes all indicators unless a tutorial is active. Crate keys, empire gold,
    /// premium and festival currencies show only a resource flyoff and skip the tap effects.
    /// </summary>
    private void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
    {
        if(!TutorialManager.is_any_active())
        {
            remove_tap_indicator();
        }

        if(Building != tap_info.House)
        {
            return;
        }

        if(tap_info.PlayerResourceType == PlayerResourceType.CrateKey)
        {
            FlyoffManager.show_player_resource_flyoffs<FlyoffMapCrateKey>(
                tap_info.Amount, 0f, ScreenPosition);
            return;
        }

        if(tap_info.PlayerResourceType == PlayerResourceType.CurrencyGoldEmpire)
        {
            FlyoffManager.show_player_resource_flyoffs<FlyoffMapCurrencyGoldEmpire>(
                tap_info.Amount, 0f, ScreenPosition);
            return;
        }

        if(tap_info.PlayerResourceType == PlayerResourceType.CurrencyPremium)
        {
            FlyoffManager.show_player_resource_flyoffs<FlyoffMapCurrencyPremium>(
                tap_info.Amount, 0f, ScreenPosition);
            return;
        }

        if(PlayerResourceManager.is_currency_festival(tap_info.PlayerResourceType))
        {
            FlyoffManager.show_player_resource_flyoffs<FlyoffMapCurrencyFestival>(
                tap_info.Amount, 0f, ScreenPosition);
            return;
        }

        // Spawn appropriate income flyoff text
        LuckyEventType lucky_event_type = LuckyEventManager.CurrentLuckyEventType;

        string amount_text = StringDefinitions.build_string(tap_info.PlayerResourceType, 
            tap_info.Amount, 1, 2, true);
        // Priority: a lucky crit on a critical tap, then lucky tap income on a normal tap, then
        // Midas, then critical, then advisor, then plain. For example, a critical tap during lucky
        // tap income falls through to the Midas or critical text.
        if((lucky_event_type == LuckyEventType.TapCrit) && tap_info.IsCritical)
        {
            show_flyoff_text<FlyoffBuildingTextCriticalHitLuckyEvent>(amount_text, m_tap_flyoff_anchor);
        }
        else if((lucky_event_type == LuckyEventType.TapIncome) && !tap_info.IsCritical)
        {
            show_flyoff_text<FlyoffBuildingTextLuckyEvent>(amount_text, m_tap_flyoff_anchor);
        }
        else if(TapManager.MidasTierCurrent >= 0)
        {
            if(tap_info.IsCritical)
            {
                if(tap_info.IsAffectedByAdvisors)
                {
                    show_flyoff_text<FlyoffBuildingTextCriticalHitMidasTapAdvisor>(amount_text, m_tap_flyoff_anchor);
                }
                else
                {
                    show_flyoff_text<FlyoffBuildingTextCriticalHitMidasTap>(amount_text, m_tap_flyoff_anchor);
                }
            }
            else if(tap_info.IsAffectedByAdvisors)
            {
                show_flyoff_text<FlyoffBuildingTextMidasTapAdvisor>(amount_text, m_tap_flyoff_anchor);
            }
            else
            {
                show_flyoff_text<FlyoffBuildingTextMidasTap>(amount_text, m_tap_flyoff_anchor);
            }
        }
        else if(tap_info.IsCritical)
        {
            if(tap_info.IsAffectedByAdvisors)
            {
                show_flyoff_text<FlyoffBuildingTextCriticalHitAdvisor>(amount_text, m_tap_flyoff_anchor);
            }
            else
            {
                show_flyoff_text<FlyoffBuildingTextCriticalHit>(amount_text, m_tap_flyoff_anchor);
            }
        }
        else if(tap_info.IsAffectedByAdvisors)
        {
            show_flyoff_text<FlyoffBuildingTextAdvisor>(amount_text, m_tap_flyoff_anchor);
        }
        else
        {
            show_flyoff_text<FlyoffBuildingText>(amount_text, m_tap_flyoff_anchor);
        }

        // Tap Effect Flyoffs
        on_tap_effects();
    }

    /// <summary>
    /// Removing the effect of an affected building lets the next maturation spawn the lucky event
    /// effect in its place.
    /// </summary>
    private void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        if((Building != null) && Building.IsAffectedByLuckyEvent)
        {
            remove_maturation_effect();
        }
    }

    /// <summary>
    /// Shows the lucky event marker at this socket's screen position, only for the franchise the
    /// event names and only while on screen.
    /// </summary>
    private void on_lucky_event_available_listener(LuckyEvent lucky_event)
    {
        if((Building == null) || (lucky_event.Franchise != Building) || !IsOnScreen)
        {
            return;
        }
        FlyoffManager.show_flyoff<FlyoffMapLuckyEvent>(new Choreography.Options()
        {
            BezierOptions = { Start = ScreenPosition }
        });
    }

    /// <summary>
    /// Runs on every socket and removes only maturation effects that were spawned for a lucky
    /// event.
    /// </summary>
    private void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event_effect)
    {
        if(m_effect_maturation_type == VisualEffectMaturationType.LuckyEvent)
        {
            remove_maturation_effect();
        }
    }

    /// <summary>
    /// The multi-upgrade effect is stopped but its reference is kept, so a later begin can resume
    /// it.
    /// </summary>
    private void on_multi_upgrade_end_listener(BuildingBase building)
    {
        if((building != Building) || (m_effect_upgrade_multi == null))
        {
            return;
        }
        m_effect_upgrade_multi.stop();
    }

    /// <summary>
    /// The running effect is stopped on every socket before the building check. The matching socket
    /// then resumes its existing effect or spawns a new one; the spawned effect is held only when
    /// it is a VisualEffectLooping.
    /// </summary>
    private void on_multi_upgrade_begin_listener(BuildingBase building)
    {
        if(m_effect_upgrade_multi != null)
        {
            m_effect_upgrade_multi.stop();
        }

        if(building != Building)
        {
            return;
        }

        if(m_effect_upgrade_multi == null)
        {
            m_effect_upgrade_multi = VisualEffectsManager.spawn_visual_effect(VisualEffectType.BuildingUpgradeMulti, m_world_object_anchor) as VisualEffectLooping;
        }
        else
        {
            m_effect_upgrade_multi.resume();
        }
    }

    /// <summary>
    /// A single upgrade ends any multi-upgrade effect and plays the single upgrade effect once at
    /// the world object anchor.
    /// </summary>
    private void on_single_upgrade_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if(building != Building)
        {
            return;
        }

        if(m_effect_upgrade_multi != null)
        {
            m_effect_upgrade_multi.stop();
        }
        VisualEffectsManager.spawn_visual_effect(VisualEffectType.BuildingUpgradeSingle, m_world_object_anchor);
    }

    /// <summary>
    /// Clears the maturation effect and the tap indicator on every socket when prestige starts.
    /// </summary>
    private void on_player_prestige_start_listener(bool reset)
    {
        remove_maturation_effect();
        remove_tap_indicator();
    }

    /// <summary>
    /// show_tap_indicator still applies its full checks here.
    /// </summary>
    private void on_tap_idle_listener()
    {
        show_tap_indicator();
    }

    /// <summary>
    /// Clears whichever reference points at the finished effect, so later checks spawn a new one
    /// instead of touching a finished effect.
    /// </summary>
    private void on_visual_effect_complete_event(VisualEffectBase visual_effect)
    {
        if(visual_effect == m_effect_maturation)
        {
            m_effect_maturation = null;
        }
        else if(visual_effect == m_effect_upgrade_multi)
        {
            m_effect_upgrade_multi = null;
        }
    }

    /// <summary>
    /// Runs after Awake on each activation; set_building_visual does nothing until populate has
    /// assigned a building.
    /// </summary>
    private void OnEnable()
    {
        remove_building_name();
        set_building_visual();
    }

    private void Awake()
    {
        // Cached first because IsOnScreen, populate and the widget anchoring all read m_transform.
        m_transform = transform;

        AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
        BuildingFranchise.on_franchise_maturation_event += on_franchise_maturation_listener;
        BuildingFranchise.on_franchise_palette_changed_event += on_franchise_palette_changed_listener;
        BuildingFranchise.on_franchise_tap_income_event += on_franchise_tap_income_listener;
        BuildingHouse.on_house_tap_event += on_house_tap_listener;
        BuildingManager.on_rebuild_event += on_rebuild_listener;
        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        BuildingBase.on_building_rebuild_event += on_building_rebuild_listener;
        BuildingBase.on_building_clear_event += on_building_clear_listener;
        LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
        LuckyEventManager.on_lucky_event_available_event += on_lucky_event_available_listener;
        LuckyEventManager.on_lucky_event_complete_event += on_lucky_event_complete_listener;
        PlayerManager.on_player_prestige_start_event += on_player_prestige_start_listener;
        TapManager.on_tap_idle_event += on_tap_idle_listener;
        VisualEffectBase.on_visual_effect_complete_event += on_visual_effect_complete_event;
        global::WidgetMapBuildingInfo.on_multi_upgrade_begin_event += on_multi_upgrade_begin_listener;
        global::WidgetMapBuildingInfo.on_multi_upgrade_end_event += on_multi_upgrade_end_listener;
        global::WidgetMapBuildingInfo.on_single_upgrade_event += on_single_upgrade_listener;
    }

    /// <summary>
    /// Must mirror Awake line for line, or the static events would keep calling listeners on a
    /// destroyed socket.
    /// </summary>
    private void OnDestroy()
    {
        AdvisorManager.on_advisor_activated_event -= on_advisor_activated_listener;
        BuildingFranchise.on_franchise_maturation_event -= on_franchise_maturation_listener;
        BuildingFranchise.on_franchise_palette_changed_event -= on_franchise_palette_changed_listener;
        BuildingFranchise.on_franchise_tap_income_event -= on_franchise_tap_income_listener;
        BuildingHouse.on_house_tap_event -= on_house_tap_listener;
        BuildingManager.on_rebuild_event -= on_rebuild_listener;
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
        BuildingBase.on_building_rebuild_event -= on_building_rebuild_listener;
        BuildingBase.on_building_clear_event -= on_building_clear_listener;
        LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
        LuckyEventManager.on_lucky_event_available_event -= on_lucky_event_available_listener;
        LuckyEventManager.on_lucky_event_complete_event -= on_lucky_event_complete_listener;
        PlayerManager.on_player_prestige_start_event -= on_player_prestige_start_listener;
        TapManager.on_tap_idle_event -= on_tap_idle_listener;
        VisualEffectBase.on_visual_effect_complete_event -= on_visual_effect_complete_event;
        global::WidgetMapBuildingInfo.on_multi_upgrade_begin_event -= on_multi_upgrade_begin_listener;
        global::WidgetMapBuildingInfo.on_multi_upgrade_end_event -= on_multi_upgrade_end_listener;
        global::WidgetMapBuildingInfo.on_single_upgrade_event -= on_single_upgrade_listener;
    }
}
