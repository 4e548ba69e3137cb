/*
 * Shows advisors in a grid of rows built from a cached, filtered list. The grid is rebuilt
 * whenever the search text or the sort toggles change. fetch_data fills m_advisors on first use
 * and drops advisors that are not listed. It then narrows the list by search terms, sorts it by
 * the saved sort type and direction, and cuts it into rows of m_num_columns. Sort type and
 * direction are kept in SaveSystem and set the tri-state toggles on each show. Dismissal unloads
 * the portraits of advisors that are locked or not active, clears the cache and empties the search
 * text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*==========================================================================================
 * This screen lists all Advisors in the game.
 *=========================================================================================*/

public class ScreenAdvisorCollection : ScreenScrollable
{
    [SerializeField] private UnityEngine.GameObject m_display_search;
    [SerializeField] private UnityEngine.GameObject m_display_sort;
    [SerializeField] private UILabel m_label_advisor_count;
    [SerializeField] private UILabel m_label_passive_bonus_total;
    [SerializeField] private UIInput m_input_search;
    [SerializeField] private int m_num_columns;
    [SerializeField] private WidgetAdvisorSortToggle[] m_toggles_sort;
    [SerializeField] private Transform m_widget_parent;

    private List<AdvisorBase> m_advisors;
    private const string SAVE_KEY_SORT_TYPE = "ScreenAdvisorCollection::SortType";
    private const string SAVE_KEY_SORT_ASCENDING = "ScreenAdvisorCollection::SortAscending";
    /// <summary>
    /// Invalid means the saved sort type has not been read yet; the getter loads it once, with
    /// Owned as the default.
    /// </summary>
    private AdvisorSortType m_advisor_sort_type = AdvisorSortType.Invalid;

    public AdvisorSortType AdvisorSortType
    {
        get
        {
            if (m_advisor_sort_type == AdvisorSortType.Invalid)
                m_advisor_sort_type = SaveSystem.get_enum(SAVE_KEY_SORT_TYPE, AdvisorSortType.Owned);
            return m_advisor_sort_type;
        }
        set
        {
            m_advisor_sort_type = value;
            SaveSystem.set_enum(SAVE_KEY_SORT_TYPE, m_advisor_sort_type);
        }
    }

    public bool AdvisorSortAscending
    {
        // Read from SaveSystem on each access; ascending when nothing is saved.
        get { return SaveSystem.get_bool(SAVE_KEY_SORT_ASCENDING, true); }
        set { SaveSystem.set_bool(SAVE_KEY_SORT_ASCENDING, value); }
    }

    public void on_gacha_click()
    {
        dismiss();
        PopupManager.show<PopupAdvisorGacha>(UIShowSource.ScreebAdvisorCollectionButtonGetMore);
    }

    public void on_search_click()
    {
        // The second call reads the state just set, so the sort display is always the opposite of
        // the search display.
        NGUITools.SetActive(m_display_search, !m_display_search.activeSelf);
        NGUITools.SetActive(m_display_sort, !m_display_search.activeSelf);
    }

    public void on_search_clear_click() { m_input_search.value = string.Empty; }

    public void on_search_value_change()
    {
        // Rebuilds only while the screen is showing.
        if (IsShowing)
            m_scrollable_base.rebuild(fetch_data());
    }

    public void on_sort_type_click()
    {
        // Only one Toggle should be active at a time.
        for (int i = 0; i < m_toggles_sort.Length; ++i)
        {
            if (m_toggles_sort[i] == UIToggleTriState.Current)
            {
                // The toggle's state gives the direction: true is ascending, false is descending.
                AdvisorSortType = m_toggles_sort[i].SortType;
                AdvisorSortAscending = UIToggleTriState.Current.State.Value;
            }
            else
                m_toggles_sort[i].State = null;
        }

        // fetch_data picks up the saved choices through AdvisorSortType and AdvisorSortAscending.
        m_scrollable_base.rebuild(fetch_data());
    }

    public void show_advisor_unavailable_info(WidgetScrollableAdvisorCollection widget)
    {
        AdvisorBase advisor = widget.Data as AdvisorBase;
        show_widget_unavailable_info(widget.PortraitAttach, advisor.DescriptionUnavailable, m_widget_parent);
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        for (int i = 0; i < m_toggles_sort.Length; ++i)
        {
            // Only the toggle that matches the saved sort type gets a direction; the others are
            // set to null.
            if (m_toggles_sort[i].SortType == AdvisorSortType)
                m_toggles_sort[i].State = AdvisorSortAscending;
            else
                m_toggles_sort[i].State = null;
        }

        int num_unlocked = AdvisorManager.NumAdvisorsUnlocked;
        int num_advisors = AdvisorManager.Advisors.Count;

        UIHelper.set_progress(m_label_advisor_count, num_unlocked, num_advisors);
        UIHelper.set_percent(m_label_passive_bonus_total, AdvisorManager.get_passive_income_bonus(KingdomManager.ActiveLineage));

        NGUITools.SetActive(m_display_search, false);
        NGUITools.SetActive(m_display_sort, true);

        m_scrollable_base.rebuild(fetch_data());
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Portraits of advisors that are unlocked and active stay loaded; all others are unloaded.
        for (int i = 0; i < m_advisors.Count; ++i)
        {
            AdvisorBase advisor = m_advisors[i];
            if (!advisor.IsUnlocked || !AdvisorManager.is_active(advisor))
                ResourceManager.unload(advisor.PortraitID);
        }

        // Clearing the list makes the next fetch_data rebuild it.
        m_advisors.Clear();
        m_input_search.value = string.Empty;
    }

    protected override ISortable[] fetch_data()
    {
        // A zero or negative column count would break the row calculation, so an empty set is
        // returned; the same happens when the screen is not showing.
        if (!IsShowing || m_num_columns <= 0)
            return new ISortable[0];

        if (m_advisors.is_null_or_empty())
        {
            m_advisors = new List<AdvisorBase>(AdvisorManager.Advisors);
            AdvisorUnlockType festival_unlock_type = AdvisorManager.get_unlock_type(FestivalManager.ActiveFestival, false);
            AdvisorUnlockType festival_unlock_type_gacha = AdvisorManager.get_unlock_type(FestivalManager.ActiveFestival, true);
            // Locked festival advisors are dropped unless their unlock type matches the active
            // festival's normal or gacha unlock type. Unlocked festival advisors always stay.
            m_advisors.RemoveAll(x => x.FestivalType != FestivalType.Invalid && !x.IsUnlocked && x.UnlockType != festival_unlock_type && x.UnlockType != festival_unlock_type_gacha);

            // An empty TOURNAMENTS_DAYS value hides every tournament advisor.
            if (string.IsNullOrEmpty(ABVariables.TOURNAMENTS_DAYS.Value))
                m_advisors.RemoveAll(x => x.UnlockType == AdvisorUnlockType.Tournament);

            m_advisors.RemoveAll(x => x.UnlockType == AdvisorUnlockType.Tutorial && !x.IsUnlocked);
        }

        List<AdvisorBase> advisors = m_advisors;

        // Search starts at three characters. The terms are the lowercase text split on spaces. An
        // advisor matches when contains_all holds for its lowercase name or perk description, when
        // the terms matched a festival name and the advisor belongs to that festival, or when they
        // matched the tournament name and the advisor is a tournament advisor.
        if (m_input_search.value.Length > 2)
        {
            string[] search_terms = m_input_search.value.ToLower().Split(' ');
            bool is_tournament = GameHelperTycoon.contains_all(StringDefinitions.DISPLAY_NAME_TOURNAMENT_LOWER, search_terms);

            FestivalType festival_type = FestivalType.Invalid;
            // Only the first festival whose display name matches is used.
            foreach (KeyValuePair<FestivalType, string> pair in StringDefinitions.DISPLAY_NAMES_FESTIVAL_LOWER)
            {
                if (GameHelperTycoon.contains_all(pair.Value, search_terms))
                {
                    festival_type = pair.Key;
                    break;
                }
            }

            advisors = advisors.FindAll(x => GameHelperTycoon.contains_all(x.DisplayNameLower, search_terms) || GameHelperTycoon.contains_all(x.PerkDescriptionLower, search_terms) || (festival_type != FestivalType.Invalid && x.FestivalType == festival_type) || (is_tournament && x.IsTournament));
        }

        // Without a search this sorts the cached list in place; with one, it sorts the filtered
        // copy.
        sort_advisors(advisors);
        int num_advisors = advisors.Count;
        // Example: 10 advisors in 4 columns gives CeilToInt(2.5) = 3 rows.
        int num_rows = Mathf.CeilToInt((float)num_advisors / (float)m_num_columns);
        WidgetScrollableAdvisorRow.WidgetData[] data = new WidgetScrollableAdvisorRow.WidgetData[num_rows];

        for (int i = 0; i < num_rows; ++i)
        {
            data[i] = new WidgetScrollableAdvisorRow.WidgetData(i, m_num_columns);

            // The advisor index is row times columns plus column. In the example, the last row
            // fills columns 0 and 1 with indices 8 and 9 and leaves the rest unset.
            for (int j = 0; j < m_num_columns && (i * m_num_columns + j) < num_advisors; ++j)
                data[i].Advisors[j] = advisors[i * m_num_columns + j];
        }

        return data;
    }

    private void sort_advisors(List<AdvisorBase> advisors)
    {
        // Descending order comes from swapping the compared pair.
        if (AdvisorSortAscending)
            advisors.Sort((x, y) => AdvisorBase.compare(x, y, AdvisorSortType));
        else
            advisors.Sort((x, y) => AdvisorBase.compare(y, x, AdvisorSortType));
    }

    /// <summary>
    /// Dragging the list hides the unavailable-info widget and drops the reference to it.
    /// </summary>
    private void on_drag_started_listener() { if (m_widget_unavailable_info != null) { m_widget_unavailable_info.hide(); m_widget_unavailable_info = null; } }

    protected override void Awake()
    {
        base.Awake();
        m_scrollable_base.OnDragStarted += on_drag_started_listener;
    }
}
