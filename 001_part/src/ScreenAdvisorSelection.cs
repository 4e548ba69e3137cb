/*
 * Lets the player choose which advisor fills each active slot of a lineage, page through up to six
 * advisor presets, and switch lineage. show() passes through invoke_show, which stores the
 * lineage, preset index and selected slot. It then either refreshes in place, when the lineage
 * changed while the screen is visible, or hands off to base.show. refresh sets which buttons and
 * displays are visible from the preset level and unlocks, then populate_scroll_view filters the
 * advisors, sorts them and rebuilds the list. Clicking a listed advisor starts a coroutine that
 * swaps it with the slot's current advisor, and input is disabled while the tweens play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenAdvisorSelection : ScreenScrollable
{
    // Static
    private const string SAVE_KEY_SORT_TYPE = "ScreenAdvisors::SortType";
    private const string SAVE_KEY_SORT_ASCENDING = "ScreenAdvisors::SortAscending";
    /// <summary>
    /// Highest preset index. PresetIndex clamps to 0..MAX_INDEX, which gives six presets, and the
    /// next button is hidden at this index.
    /// </summary>
    private const int MAX_INDEX = 5;

    // Event
    public static event Action<int> on_advisor_slot_selected_event;

    // Editor
    [SerializeField]
    private UIButton m_button_preset_locked;
    [SerializeField]
    private UIButton m_button_preset_next;
    [SerializeField]
    private UIButton m_button_preset_previous;
    [SerializeField]
    private GameObject m_display_empty;
    [SerializeField]
    private GameObject m_display_lineage_multi;
    [SerializeField]
    private GameObject m_display_lineage_single;
    [SerializeField]
    private GameObject m_display_preset_locked;
    [SerializeField]
    private GameObject m_display_preset_unlocking;
    [SerializeField]
    private GameObject m_display_search;
    [SerializeField]
    private GameObject m_display_sort;
    [SerializeField]
    private UIGrid m_grid_advisors;
    [SerializeField]
    private UIGrid m_grid_lineages;
    [SerializeField]
    private UILabel m_label_advisor_count;
    [SerializeField]
    private UILabel m_label_advisors;
    [SerializeField]
    private UILabel m_label_passive_bonus_total;
    [SerializeField]
    private UILabel m_label_preset_next;
    [SerializeField]
    private UILabel m_label_preset_previous;
    [SerializeField]
    private UILabel m_label_preset_price;
    [SerializeField]
    private UILabel m_label_title;
    [SerializeField]
    private UIInput m_input_search;
    [SerializeField]
    private float m_preset_unlocking_duration;
    [SerializeField]
    private WidgetScrollableAdvisor m_widget_advisor_selected;
    [SerializeField]
    private UIButton[] m_buttons_lineage;
    [SerializeField]
    private WidgetAdvisorSortToggle[] m_toggles_sort;
    [SerializeField]
    private WidgetFeatureInfo[] m_widget_info;

    // Member variables - Selection
    private WidgetAdvisorSlot[] m_widget_advisor_slots;
    private List<AdvisorBase> m_advisors;
    /// <summary>
    /// Invalid means the value is not loaded yet. The AdvisorSortType getter replaces it on first
    /// read with the saved value, or Owned if nothing is saved.
    /// </summary>
    private AdvisorSortType m_advisor_sort_type = AdvisorSortType.Invalid;
    /// <summary>
    /// Perk type taken from the show arguments. sort_advisors resets it to Invalid after use, so it
    /// affects only the next sort.
    /// </summary>
    private PerkType m_advisor_sort_perk_type = PerkType.Invalid;
    /// <summary>
    /// Only written through PresetIndex, so it stays within 0..MAX_INDEX. fetch_data reads the
    /// field directly.
    /// </summary>
    private int m_preset_index;
    /// <summary>
    /// invoke_show only accepts values 0..3.
    /// </summary>
    private int m_selected_slot;

    // Member variables - Lineage
    private LineageType m_lineage_type = LineageType.Invalid;

    // Properties
    public AdvisorSortType AdvisorSortType
    {
        get
        {
            if (m_advisor_sort_type == AdvisorSortType.Invalid)
            {
                m_advisor_sort_type = SaveSystem.get_enum(SAVE_KEY_SORT_TYPE, AdvisorSortType.Owned);
            }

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
        // Not cached. Each read goes to SaveSystem, including every comparison made in
        // sort_advisors.
        get { return SaveSystem.get_bool(SAVE_KEY_SORT_ASCENDING, false); }
        set { SaveSystem.set_bool(SAVE_KEY_SORT_ASCENDING, value); }
    }
    public Transform ButtonPresetNextTransform { get { return m_button_preset_next.transform; } }
    /// <summary>
    /// Only usable after refresh has filled m_widget_advisor_slots.
    /// </summary>
    public Transform Slot00Transform { get { return (m_widget_advisor_slots[0] != null) ? m_widget_advisor_slots[0].transform : null; } }
    public Transform WidgetAdvisorSelectedTransform { get { return (m_widget_advisor_selected != null) ? m_widget_advisor_selected.transform : null; } }
    public Transform WidgetAdvisor00Transform
    {
        get
        {
            // The as-cast returns null if the first widget is not a WidgetScrollableAdvisor, and
            // the property then returns null.
            WidgetScrollableAdvisor widget = m_scrollable_base.get_widget(0) as WidgetScrollableAdvisor;
            return (widget != null) ? widget.transform : null;
        }
    }
    private int PresetIndex
    {
        get { return m_preset_index; }
        // Clamping makes stepping past the ends a no-op. For example, 5 + 1 stays 5 and 0 - 1
        // stays 0.
        set { m_preset_index = Mathf.Clamp(value, 0, MAX_INDEX); }
    }

    // Methods - Override
    public override void show(params object[] args)
    {
        // With arguments, reads a lineage, a slot number and a perk type and passes them to
        // invoke_show, which rejects an invalid lineage or a slot outside 0..3. With no arguments,
        // re-shows the current lineage on slot 0 using the stored perk type.
        if (args.Length > 0)
            invoke_show(args.get_enum(LineageType.Invalid), args.get_int(0, -1),
                        args.get_enum(PerkType.Invalid), args);
        else if (m_lineage_type != LineageType.Invalid)
            invoke_show(m_lineage_type, 0, m_advisor_sort_perk_type, args);
    }
    public override void refresh()
    {
        // Call this only on refresh never in show, otherwise when showing game state notifications which restore
        // game state in show() then broadcast back to newly initialized widgets they break
        // Advisor slot widgets are persistent, unlike catalyst widgets
        if (m_widget_advisor_slots == null)
            m_widget_advisor_slots = GameHelper.get_sorted_components_in_direct_children<WidgetAdvisorSlot>(m_grid_advisors, true);

        // Runs on every refresh so the slots follow a lineage switch.
        for (int i = 0; i < m_widget_advisor_slots.Length; ++i)
            m_widget_advisor_slots[i].LineageType = m_lineage_type; // Set lineage before advisor or we can't query preset

        // Reconfigure
        if (m_widget_unavailable_info != null)
            m_widget_unavailable_info.hide();
        // Preset indexes above preset_level are locked. With level 2 and presets unlocked, indexes
        // 0..2 show the next button, index 3 shows the locked/unlock button, and index 5 shows
        // neither.
        int preset_level = AdvisorManager.get_preset_level(m_lineage_type);
        NGUITools.SetActive(m_button_preset_locked, (PresetIndex > preset_level || !AdvisorManager.IsPresetsUnlocked) && PresetIndex < MAX_INDEX);
        NGUITools.SetActive(m_button_preset_next, PresetIndex <= preset_level && PresetIndex < MAX_INDEX && AdvisorManager.IsPresetsUnlocked);
        NGUITools.SetActive(m_button_preset_previous, PresetIndex > 0);
        NGUITools.SetActive(m_display_lineage_multi, KingdomManager.is_lineage_unlocked(LineageType.Space));
        // Exactly one of the two lineage displays is active, depending on whether Space is
        // unlocked.
        NGUITools.SetActive(m_display_lineage_single, !m_display_lineage_multi.activeSelf);
        // While browsing a locked preset, the slot grid and the selected advisor widget are
        // hidden.
        NGUITools.SetActive(m_display_preset_locked, PresetIndex > preset_level);
        NGUITools.SetActive(m_grid_advisors, !m_display_preset_locked.activeSelf);
        NGUITools.SetActive(m_widget_advisor_selected, !m_display_preset_locked.activeSelf);
        // Button i-1 belongs to LINEAGE_TYPE[i]. The current lineage's button is hidden, and the
        // others appear only once their lineage is unlocked.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            UIButton widget = m_buttons_lineage.value_or_default(i - 1); // No LineageType.Invalid button,we start at 1
            LineageType type = EnumList.LINEAGE_TYPE[i];
            if (m_lineage_type == type)
                NGUITools.SetActive(widget, false);
            else
                NGUITools.SetActive(widget, KingdomManager.is_lineage_unlocked(type));
        }
        for (int i = 0; i < m_widget_advisor_slots.Length; ++i)
            m_widget_advisor_slots[i].IsHighlighted = (m_selected_slot == i);
        // Called after the lineage buttons change visibility so the grid lays out only the active
        // ones.
        m_grid_lineages.Reposition();

        populate_scroll_view();
        refresh_text();
    }

    // Methods - Events
    public void on_get_more_click()
    {
        // The screen is dismissed before the gacha popup opens.
        dismiss();
        PopupManager.show<PopupAdvisorGacha>(UIShowSource.ScreenAdvisorSelectionButtonGetMore);
    }
    public void on_lineage_earth_click() { StartCoroutine(activate_lineage_coroutine(LineageType.Earth)); }
    public void on_lineage_jungle_click() { StartCoroutine(activate_lineage_coroutine(LineageType.Jungle)); }
    public void on_lineage_space_click() { StartCoroutine(activate_lineage_coroutine(LineageType.Space)); }
    public void on_next_preset_click() { StartCoroutine(activate_preset_next_coroutine()); }
    public void on_previous_preset_click() { StartCoroutine(activate_preset_previous_coroutine()); }
    public void on_search_click()
    {
        NGUITools.SetActive(m_display_search, !m_display_search.activeSelf);
        // Reads the state toggled on the line before, so the search and sort displays are always
        // opposite.
        NGUITools.SetActive(m_display_sort, !m_display_search.activeSelf);
    }
    public void on_search_clear_click()
    {
        m_input_search.value = string.Empty;
    }
    public void on_search_value_change()
    {
        // fetch_data returns nothing while hidden, so rebuilding then would only empty the list.
        if (IsShowing)
            populate_scroll_view();
    }
    public void on_sort_type_click()
    {
        for (int i = 0; i < m_toggles_sort.Length; ++i)
        {
            // Only the toggle that is currently pressed saves its sort type and direction. All
            // other toggles are cleared to null, so at most one shows a direction.
            if (m_toggles_sort[i] == UIToggleTriState.Current)
            {
                // Always save toggle state
                AdvisorSortType = m_toggles_sort[i].SortType;
                AdvisorSortAscending = UIToggleTriState.Current.State.Value;
            }
            else
                m_toggles_sort[i].State = null;
        }
        populate_scroll_view();
    }
    public void on_select_advisor_click(WidgetScrollableAdvisorSelection widget_advisor)
    {
        // Clicks are ignored while the page shows a preset index above the unlocked level.
        if (AdvisorManager.get_preset_level(m_lineage_type) < PresetIndex)
            return;

        AdvisorBase advisor = widget_advisor.Data as AdvisorBase; // Will be null if clicking on Add button
        // An advisor already active in any lineage is deactivated before the swap coroutine places
        // it here.
        if (advisor != null && advisor.ActiveLineage != LineageType.Invalid)
            AdvisorManager.deactivate_advisor(advisor);

        for (int i = 0; i < m_widget_info.Length; ++i)
            m_widget_info[i].hide();

        StartCoroutine(activate_advisor_coroutine(widget_advisor));
    }
    public void on_unlock_preset_click()
    {
        // Unlocking always targets the level just above the current one. Example: at level 2 while
        // browsing locked index 3, level 3 is unlocked and activated. Index 3 is then no longer
        // above the level, so refresh hides the locked display. If the player cannot afford it,
        // only the currency popup is shown and nothing changes.
        int new_level = AdvisorManager.get_preset_level(m_lineage_type) + 1;
        PlayerResourceDelta price = AdvisorManager.get_preset_price(m_lineage_type, new_level);
        if (!PlayerResourceManager.has_amount(price))
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(price, UIShowSource.ScreenAdvisorSelectionButtonPreset);
            return;
        }
        AdvisorManager.unlock_preset(m_lineage_type, new_level);
        AdvisorManager.activate_preset(m_lineage_type, new_level);
        NGUITools.SetActive(m_display_preset_unlocking, true);
        UIHelper.play(m_display_preset_unlocking.GetComponentsInChildren<UITweener>(true), true);
        UIHelper.play(m_display_preset_unlocking.GetComponentsInChildren<ParticleSystem>(true));
        // The unlocking effect stays visible for m_preset_unlocking_duration seconds, then it is
        // hidden.
        GameHelper.wait_to_call(this, () => { NGUITools.SetActive(m_display_preset_unlocking, false); }, m_preset_unlocking_duration, false);
        refresh();
    }
    public void on_unlock_preset_unavailable_click()
    {
        int preset_level = AdvisorManager.get_preset_level(m_lineage_type);
        // Preset indexes are 0-based and level L unlocks indexes 0..L, so the next locked preset
        // is number L+2 when counted from 1. Example: level 2 gives 4.
        string text = AdvisorManager.IsPresetsUnlocked ? Localization.Format("DESCRIPTION_PRESET_LEVEL_LOCKED", (preset_level + 2)) :
                                                         Localization.Format("DESCRIPTION_PRESET_REQUIREMENT", 30);
        show_widget_unavailable_info<WidgetUnavailableInfoRHS>(m_button_preset_locked.transform, text);
    }

    // Methods
    protected override ISortable[] fetch_data()
    {
        // Returns an empty array without touching the cache while the screen is hidden.
        if (!IsShowing)
            return new ISortable[0];

        // The unlocked advisors of the lineage are cached once and reused across searches and
        // sorts. invoke_show clears the cache, and an empty cache is rebuilt on every call.
        if (m_advisors.is_null_or_empty())
        {
            m_advisors = new List<AdvisorBase>(AdvisorManager.get_advisors(m_lineage_type, true));
            m_advisors.RemoveAll(x => !x.IsUnlocked);
        }

        /*
         * Remove from top to bottom 
         * List<Active Available> -----> Remove Pills
         *                  ^
         *                  |
         *                  Remove
         * Remove any advisors that are already being used somewhere in the UI
         *                  ^
         * Remove any advisors that are being used as presets
         *                  |
         */
        List<AdvisorBase> advisors_all = m_advisors;
        List<AdvisorBase> advisors_results = new List<AdvisorBase>(advisors_all.Count);
        List<AdvisorBase> advisors_preset = AdvisorManager.get_preset(m_lineage_type, m_preset_index);

        // Do the search here. Start by ignoring less than 3 chars
        string[] search_results = null;
        // Search starts at three characters. The text is lowercased and split on spaces, and every
        // term must match. Example: "fire king" becomes ["fire", "king"].
        if (m_input_search.value.Length > 2)
            search_results = m_input_search.value.ToLower().Split(' ');

        // Valid Match -> Show or Hide Advisor
        // User can type full or short natural names (charmander), or short code names (qtot12)
        // Also search for festival names from advisors that have festival powers. Like (halloween)
        // Or search for tournament advisors using "master_ta" or "ta"
        bool ta_result = GameHelperTycoon.contains_all(StringDefinitions.DISPLAY_NAME_TOURNAMENT_LOWER, search_results);
        FestivalType festival_result = FestivalType.Invalid;
        // Only the first festival whose display name contains all terms is used.
        foreach (KeyValuePair<FestivalType, string> pair in StringDefinitions.DISPLAY_NAMES_FESTIVAL_LOWER)
        {
            if (pair.Value.contains_all(search_results))
            {
                festival_result = pair.Key;
                break;
            }
        }

        for (int i = 0; i < advisors_all.Count; ++i)
        {
            AdvisorBase item = advisors_all[i];
            // Advisors active in this lineage or saved in the viewed preset are always left out,
            // whatever the search.
            if (AdvisorManager.is_active(m_lineage_type, item))
                continue;

            if (advisors_preset.contains(item))
                continue;

            // The checks run in order, and an advisor is added at most once: no search, then name
            // or perk text, then festival, then tournament.
            if (search_results.is_null_empty())
                advisors_results.Add(item);
            else if (item.DisplayNameLower.contains_all(search_results) ||
                     item.PerkDescriptionLower.contains_all(search_results))
                advisors_results.Add(item);
            else if ((festival_result != FestivalType.Invalid) && (item.FestivalType == festival_result))
                advisors_results.Add(item);
            else if (ta_result && item.IsTournament) // Use contains_all as to many "ta" strings, search will modify string "ta" before processing
                advisors_results.Add(item);
        }

        var scrollable = advisors_results.ToArray();
        // The empty display shows whenever no advisor passes the filters.
        NGUITools.SetActive(m_display_empty, scrollable.Length == 0);
        return scrollable;
    }
    protected override void on_show_start()
    {
        base.on_show_start();
        NGUITools.SetActive(m_display_preset_unlocking, false);
        NGUITools.SetActive(m_display_search, false);
        NGUITools.SetActive(m_display_sort, true);
        for (int i = 0; i < m_toggles_sort.Length; ++i)
        {
            // Toggles are restored from the saved sort. Only the matching toggle gets a direction,
            // and the rest are set to null.
            if (m_toggles_sort[i].SortType == AdvisorSortType)
                m_toggles_sort[i].State = AdvisorSortAscending;
            else
                m_toggles_sort[i].State = null;
        }

        populate_advisor_widget();
        refresh();
    }
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Clearing the search here makes the next show start unfiltered.
        m_input_search.value = string.Empty;
    }
    private void invoke_show(LineageType lineage_type, int selected_slot, PerkType perk_type, params object[] args)
    {
        // Stored before validation, so it is kept even when the call is rejected below.
        m_advisor_sort_perk_type = perk_type;

        if (lineage_type == LineageType.Invalid)
            return;
        if (selected_slot < 0 || selected_slot > 3)
            return;

        LineageType former = m_lineage_type;
        m_lineage_type = lineage_type;
        // Starts on the preset the manager reports for the lineage, clamped by PresetIndex.
        PresetIndex = AdvisorManager.get_preset_index(m_lineage_type);
        select_advisor_slot(selected_slot);
        // Clearing forces fetch_data to reload the advisors, which is needed after a lineage
        // change.
        if (m_advisors != null)
            m_advisors.Clear();

        // When the lineage changes while visible, the screen refreshes in place. Otherwise,
        // including the first show, base.show is called with the original arguments.
        if (lineage_type != former && IsShowing)
            refresh(); // Do not call this in show(), it breaks everything
        else
            base.show(args);
    }
    private void refresh_text()
    {
        int num_unlocked, num_total;
        AdvisorManager.get_num_advisors_unlocked(m_lineage_type, true, out num_unlocked, out num_total);
        UIHelper.set_progress(m_label_advisor_count, num_unlocked, num_total);
        UIHelper.set_value(m_label_advisors, StringDefinitions.PHRASE_ADVISORS_TYPE[m_lineage_type]);
        UIHelper.set_percent(m_label_passive_bonus_total, AdvisorManager.get_passive_income_bonus(m_lineage_type), 0);
        // The price of the next preset level, the same one on_unlock_preset_click charges.
        UIHelper.set_value(m_label_preset_price, AdvisorManager.get_preset_price(m_lineage_type, AdvisorManager.get_preset_level(m_lineage_type) + 1).Amount, 2, true);
        UIHelper.set_value(m_label_preset_next, PresetIndex + 2); // Conveniently Preset indexes use mod 0 but display through user pleasing mod 1
        // With 0-based index 2, the title reads 3, next reads 4 and previous reads 2, which are
        // the 1-based numbers of the neighbouring presets.
        UIHelper.set_value(m_label_preset_previous, PresetIndex);
        if (AdvisorManager.IsPresetsUnlocked)
            UIHelper.set_loc(m_label_title, "LABEL_ADVISOR_PRESET", PresetIndex + 1); // Display through user pleasing mod 1
        else
            UIHelper.set_value(m_label_title, StringDefinitions.TITLE_ADVISOR_SELECTION[m_lineage_type]);
    }
    private void populate_scroll_view()
    {
        var advisors = fetch_data();
        // fetch_data builds its results with List<AdvisorBase>.ToArray, so the runtime array is
        // AdvisorBase[]. Sorting it in place reorders the same array that rebuild receives.
        sort_advisors(advisors as AdvisorBase[]);
        m_scrollable_base.rebuild(advisors);
    }
    private void populate_advisor_widget()
    {
        if (m_widget_advisor_selected == null)
            return;

        AdvisorBase advisor = AdvisorManager.get_active_advisor(m_lineage_type, m_selected_slot);
        m_widget_advisor_selected.populate(advisor);
    }
    private void sort_advisors(AdvisorBase[] advisors)
    {
        // The comparer reads the sort type, perk and direction on every comparison.
        Array.Sort(advisors, (x, y) => { return AdvisorBase.compare(x, y, AdvisorSortType, m_advisor_sort_perk_type, AdvisorSortAscending); });
        m_advisor_sort_perk_type = PerkType.Invalid; // Clear out the temp sort type used from ScreenSpin
    }
    private void select_advisor_slot(int slot)
    {
        m_selected_slot = slot;
        populate_advisor_widget();
        // m_widget_advisor_selected is used here without a null check, unlike in
        // populate_advisor_widget.
        m_widget_advisor_selected.show_flavor_text(); // In case tutorial locked them
        // Before the first refresh there are no slot widgets, so the highlight and event are
        // skipped. refresh applies the highlight later.
        if (m_widget_advisor_slots == null)
            return;
        for (int i = 0; i < m_widget_advisor_slots.Length; ++i)
            m_widget_advisor_slots[i].IsHighlighted = (m_selected_slot == i);
        if (on_advisor_slot_selected_event != null)
            on_advisor_slot_selected_event(m_selected_slot);
    }
    /// <summary>
    /// Cycles Earth to Space to Jungle to Earth, skipping locked lineages. Earth returns Invalid
    /// while Space is locked, and Space falls back to Earth while Jungle is locked.
    /// </summary>
    private LineageType get_next_lineage_type()
    {
        switch (m_lineage_type)
        {
            case LineageType.Earth: return KingdomManager.is_lineage_unlocked(LineageType.Space) ? LineageType.Space : LineageType.Invalid;
            case LineageType.Space: return KingdomManager.is_lineage_unlocked(LineageType.Jungle) ? LineageType.Jungle : LineageType.Earth;
            case LineageType.Jungle: return LineageType.Earth;
        }

        return LineageType.Invalid;
    }

    // Enumerators
    private IEnumerator activate_advisor_coroutine(WidgetScrollableAdvisorSelection widget_advisor)
    {
        AdvisorBase old_advisor = AdvisorManager.get_active_advisor(m_lineage_type, m_selected_slot);
        AdvisorBase new_advisor = widget_advisor.Data as AdvisorBase;
        // A swap needs both a current and a new advisor. The Add button ends here with no change,
        // and an empty slot takes the new advisor directly.
        if (new_advisor == null)
            yield break; // Corner case, but if player selects Add while no advisors are available
        // An empty slot takes the new advisor directly with no animation. The full refresh
        // rebuilds the list without the now-active advisor.
        if (old_advisor == null)
        {
            AdvisorManager.activate_advisor(m_lineage_type, new_advisor, m_selected_slot, false);
            populate_advisor_widget();
            refresh();
            yield break;
        }

        // Finds the clicked advisor's cell so the old advisor can be placed in the same position
        // later.
        int index = Array.IndexOf(m_scrollable_base.Data, new_advisor);
        if (!m_scrollable_base.Data.is_index_valid(index))
            yield break; // Corner case, player might pill a widget off screen

        // Input stays disabled across both tween phases. Each wait uses the longer of the two
        // widgets' durations.
        disable_input(this);
        SoundManager.play_sound(SoundType.UIAdvisorSwap);
        float delay = widget_advisor.play_hide_tweens();
        delay = Mathf.Max(delay, m_widget_advisor_selected.play_hide_tweens());
        yield return new WaitForSeconds(delay);

        // The swap edits the scroll data and the clicked widget in place instead of rebuilding, so
        // the list keeps its order and scroll position. Only the text is refreshed afterwards.
        m_scrollable_base.Data[index] = old_advisor;
        AdvisorManager.activate_advisor(m_lineage_type, new_advisor, m_selected_slot, false);
        AdvisorManager.activate_invalidated_advisor(old_advisor);
        populate_advisor_widget();
        widget_advisor.populate(old_advisor);
        refresh_text();

        delay = widget_advisor.play_show_tweens();
        delay = Mathf.Max(delay, m_widget_advisor_selected.play_show_tweens());
        yield return new WaitForSeconds(delay);
        m_widget_advisor_selected.show_flavor_text();

        enable_input(this);
    }
    private IEnumerator activate_lineage_coroutine(LineageType lineage_type)
    {
        disable_input(this);
        // Waits for the activity indicator before switching. The selected slot is passed on so it
        // stays selected in the new lineage.
        yield return StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());
        show(lineage_type, m_selected_slot);
        enable_input(this);
        Handheld.StopActivityIndicator();
    }
    private IEnumerator activate_preset_next_coroutine()
    {
        if (PresetIndex == MAX_INDEX)
            yield break;

        disable_input(this);
        yield return StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());
        int preset_level = AdvisorManager.get_preset_level(m_lineage_type);
        // Below the unlocked level, stepping forward activates the new preset. At or just above
        // it, the index only moves so the locked preset can be viewed. Example with level 2: 1 to
        // 2 activates preset 2, while 2 to 3 only browses.
        if (PresetIndex < preset_level)
        {
            AdvisorManager.activate_preset(m_lineage_type, ++PresetIndex);
        }
        else if (PresetIndex <= (preset_level + 1))
            PresetIndex++;
        populate_advisor_widget();
        refresh();
        enable_input(this);
        Handheld.StopActivityIndicator();
    }
    private IEnumerator activate_preset_previous_coroutine()
    {
        if (PresetIndex == 0)
            yield break;

        disable_input(this);
        yield return StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());
        // Stepping back always activates the preset it lands on. Example: from locked index 3, it
        // moves to 2 and activates 2.
        AdvisorManager.activate_preset(m_lineage_type, --PresetIndex);
        populate_advisor_widget();
        refresh();
        enable_input(this);
        Handheld.StopActivityIndicator();
    }
}
