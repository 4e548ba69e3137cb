/*
 * Popup for jumping between kingdoms and lineages on the map screen. Awake collects the kingdom
 * and lineage widgets from their grids in sorted order, and each show repopulates them from the
 * active lineage. A click dismisses first, then either snaps the map to a kingdom or switches
 * lineage. It does nothing more if the map screen is absent or the choice is already current. A
 * static check decides whether the feature is offered, and the transform getters expose widgets to
 * other code.
 */
using System;
using UnityEngine;

public partial class PopupFastTravel : PopupBase
{
    public const FranchiseType REQUIRED_FRANCHISE = FranchiseType.MuseumOfRiches;

    /// <summary>
    /// Offered once the Space or Jungle lineage is unlocked, or the highest Earth kingdom unlocked
    /// has an enum value above 2. It is also offered if any of three franchises has been bought at
    /// least once.
    /// </summary>
    public static bool IsAvailable
    {
        get
        {
            if (KingdomManager.is_lineage_unlocked(LineageType.Space) ||
                KingdomManager.is_lineage_unlocked(LineageType.Jungle))
            {
                return true;
            }

            if ((int)KingdomManager.get_max_kingdom_unlocked(LineageType.Earth) > 2)
            {
                return true;
            }

            return (Statistics.get_num_purchases(FranchiseType.MuseumOfRiches) > 0 ||
                    Statistics.get_num_purchases(FranchiseType.NationalSpySupply) > 0 ||
                    Statistics.get_num_purchases(FranchiseType.KickbackBank)  > 0);
        }
    }

    [SerializeField] UIGrid m_grid_kingdom_widgets;
    [SerializeField] UIGrid m_grid_lineage_widgets;

    [SerializeField] UILabel m_label_active_lineage;

    WidgetFastTravelKingdom[] m_widgets_kingdom;
    WidgetFastTravelLineage[] m_widgets_lineage;

    /// <summary>
    /// Returns the last active kingdom widget. It is null before Awake has run or when no widget is
    /// active.
    /// </summary>
    public Transform TransformWidgetKingdomLast
    {
        get
        {
            var widget = m_widgets_kingdom != null 
                       ? System.Array.FindLast(m_widgets_kingdom, x => x.is_active())
                       : null;

            return widget != null ? widget.transform : null;
        }
    }

    /// <summary>
    /// Uses the last widget matching the lineage, and returns null if none matches.
    /// </summary>
    public Transform get_transform_widget_lineage(LineageType lineage_type)
    {
        var widget = m_widgets_lineage != null 
                   ? System.Array.FindLast(m_widgets_lineage, x => x.LineageType == lineage_type)
                   : null;

        return widget != null ? widget.transform : null;
    }

    public void on_kingdom_click(KingdomType kingdom_type)
    {
        // Dismisses before any check, so the popup closes even when the click changes nothing.
        dismiss();

        var screen = ScreenManager.get<ScreenMap>();
        if (screen == null)
        {
            return;
        }

        if (kingdom_type == screen.VisibleKingdomType)
        {
            return;
        }

        screen.snap_to_kingdom(kingdom_type);
    }

    public void on_lineage_click(LineageType lineage_type)
    {
        dismiss();

        var screen = ScreenManager.get<ScreenMap>();
        if (screen == null)
        {
            return;
        }

        if (lineage_type == KingdomManager.ActiveLineage)
        {
            return;
        }

        // The map switches first, and then the manager records the new active lineage.
        screen.switch_lineage(lineage_type);
        KingdomManager.set_active_lineage(lineage_type);
    }

    public void on_lineage_unavailable_click(WidgetFastTravelLineage widget)
    {
        if (widget == null)
        {
            return;
        }

        // Looks up the kingdom the lineage transitions to and that kingdom's house base cost, then
        // shows the cost as the unlock hint. If any lookup is missing, nothing is shown.
        var transition_to = KingdomManager.get_transition_to(widget.LineageType);
        if (transition_to == KingdomType.Invalid)
        {
            return;
        }

        var house = BuildingManager.get_house(transition_to);
        if (house == null)
        {
            return;
        }

        var description = Localization.Format("DESCRIPTION_LOCKED_CURRENCY_SOFT",
            StringDefinitions.build_string(house.Definition.CostBase));

        show_widget_unavailable_info(widget.transform, description);
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        refresh_widgets();
    }

    /// <summary>
    /// Fills the kingdom widgets with the active lineage's kingdoms in order (spare widgets hide)
    /// and refreshes the lineage widgets.
    /// </summary>
    void refresh_widgets()
    {
        var kingdom_types = KingdomManager.KINGDOMS[KingdomManager.ActiveLineage];
        for (int i = 0; i < m_widgets_kingdom.Length; ++i)
        {
            // For example, five widgets and three kingdoms populate widgets 0 to 2 and pass null
            // to widgets 3 and 4.
            m_widgets_kingdom[i].populate(i < kingdom_types.Count ? KingdomManager.get_kingdom_definition(kingdom_types[i]) : null);
        }

        for (int i = 0; i < m_widgets_lineage.Length; ++i)
        {
            m_widgets_lineage[i].refresh();
        }

        UIHelper.set_value(m_label_active_lineage, StringDefinitions.DISPLAY_NAMES_LINEAGE[KingdomManager.ActiveLineage]);
        m_grid_kingdom_widgets.Reposition();
        m_grid_lineage_widgets.Reposition();
    }

    protected override void Awake()
    {
        base.Awake();

        // widgets
        m_widgets_kingdom = m_grid_kingdom_widgets.get_sorted_components_in_direct_children<WidgetFastTravelKingdom>();
        m_widgets_lineage = m_grid_lineage_widgets.get_sorted_components_in_direct_children<WidgetFastTravelLineage>();
    }
}
