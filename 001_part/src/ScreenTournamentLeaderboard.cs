/*
 * Runs the tournament leaderboard screen, with a global tab and a friends tab. When shown, it
 * clears every contestant widget, picks the starting tab from cached friend-index and percentile
 * values, and asks TournamentManager for the player's percentile and the leaderboard. Both
 * requests answer through callbacks. When the leaderboard arrives, it is stored and the active tab
 * is filled. The global tab fills fixed widgets from the grid, and the friends tab fills the
 * scrollable list from a sorted copy of the friends. A coroutine shows a connecting overlay while
 * the server is busy and dismisses the screen after a long stretch of waiting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*==========================================================================================================================================

    # Instances:

        - Main: [Hud -> BottomLeft -> ButtonOverlay -> ButtonLeaderboard]

    # Prefab:

        - Main: [UI/Prefabs/Screens/Tycoon/ScreenTournamentLeaderboard.prefab]

    # Description:

        - Leaderboard for the global tournament. Display personal rank, the rank above, rank below, and also the global and friend's top 100.

==========================================================================================================================================*/

public class ScreenTournamentLeaderboard : ScreenScrollable
{
    #region Fields

    [SerializeField] private UIButton m_button_friends;
    [SerializeField] private UIButton m_button_global;

    [SerializeField] private GameObject m_display_active;
    [SerializeField] private GameObject m_display_connecting;
    [SerializeField] private GameObject m_display_concluding;
    [SerializeField] private GameObject m_display_default;
    [SerializeField] private GameObject m_display_facebook;
    [SerializeField] private GameObject m_display_friends;
    [SerializeField] private GameObject m_display_global;
    [SerializeField] private GameObject m_display_is_reward_claimed;
    [SerializeField] private GameObject m_display_no_data;
    [SerializeField] private GameObject[] m_display_percentile_top_one;

    [SerializeField] private UILabel m_label_concluding;
    [SerializeField] private UILabel m_label_congrats;
    [SerializeField] private UILabel m_label_reward;

    [SerializeField] private UIGrid m_grid_global;
    [SerializeField] private WidgetScrollableTournamentContestant m_widget_contestant_percentile_above;
    [SerializeField] private WidgetScrollableTournamentContestant m_widget_contestant_percentile_below;
    [SerializeField] private WidgetTournamentReward m_widget_reward_next;

    [SerializeField] private WidgetTournamentReward[] m_widget_reward_current;

    /// <summary>
    /// Global row widgets collected once in Awake from m_grid_global, in the order returned by
    /// get_sorted_component_list.
    /// </summary>
    private WidgetScrollableTournamentContestant[] m_widgets_contestant_global;

    /// <summary>
    /// Array copy of the leaderboard's friends. It is set only when a leaderboard result arrives,
    /// and is the data that fetch_data gives the scrollable list.
    /// </summary>
    private TournamentContestant[] m_contestants_friends;
    private TournamentLeaderboard m_leaderboard;

    /// <summary>
    /// Limit for m_time_out_counter in connecting_coroutine, which adds 0.1 per loop pass while
    /// waiting. About 200 consecutive waiting passes reach it.
    /// </summary>
    private const float TIME_OUT        = 20;
    private float m_time_out_counter    = 0;

    #endregion

    #region Unity API

    public void on_advisors_click()
    {
        PopupManager.show<PopupAdvisorTournament>(UIShowSource.ScreenTournamentLeaderboardButtonAdvisors);
    }

    /// <summary>
    /// Clicking the tab that is already showing does nothing. A user who is not logged in is sent
    /// to the Facebook connect flow instead of the friends list.
    /// </summary>
    public void on_friends_click()
    {
        if (m_display_friends.activeSelf) { return; }

        if (!GCFacebookManager.Instance.IsLoggedIn)
        {
            on_facebook_connect_click();
            return;
        }

        populate_friends();
    }

    public void on_global_click()
    {
        if (m_display_global.activeSelf) { return; }

        populate_global();
    }

    public void on_rewards_click()
    {
        ScreenManager.show<ScreenTournamentRewards>(UIShowSource.ScreenTournamentLeaderboardButtonRewards);
    }

    /// <summary>
    /// Toggles each display by feature state, login state, reward claim state and percentile. Every
    /// reward widget shows the reward for the current percentile. Below TopOne, the next-reward
    /// widget shows the reward for the percentile one step above, and at TopOne that widget is
    /// hidden.
    /// </summary>
    public override void refresh()
    {
        base.refresh();
        var fs          = TournamentManager.FeatureState;
        var percentile  = TournamentManager.CurrentPercentile;

        NGUITools.SetActive(m_display_active,               fs == FeatureState.Active);
        NGUITools.SetActive(m_display_concluding,           fs == FeatureState.Concluding);
        NGUITools.SetActive(m_display_default,              GCFacebookManager.Instance.IsLoggedIn);
        NGUITools.SetActive(m_display_facebook,             !GCFacebookManager.Instance.IsLoggedIn);
        NGUITools.SetActive(m_display_is_reward_claimed,    TournamentManager.IsRewardClaimed);
        NGUITools.SetActive(m_display_percentile_top_one,   percentile == Percentile.TopOne);
        NGUITools.SetActive(m_widget_reward_next,           percentile != Percentile.TopOne);

        NGUITools.SetActive(m_label_concluding, fs == FeatureState.Concluding);
        NGUITools.SetActive(m_label_timer,      fs == FeatureState.Active);

        for (int i = 0; i < m_widget_reward_current.Length; i++)
        {
            m_widget_reward_current[i].populate(TournamentManager.get_reward(percentile));
        }

        if (percentile != Percentile.TopOne)
        {
            Percentile percentile_above = TournamentManager.get_percentile_above(percentile);
            m_widget_reward_next.populate(TournamentManager.get_reward(percentile_above));
        }

        // The percentile's localized display name is the format argument for both the
        // congratulations label and the reward label.
        string percentile_display_name = Localization.Get(StringDefinitions.KEYS_DISPLAY_NAME_PERCENTILE[percentile]);
        UIHelper.set_loc(m_label_congrats, "DESCRIPTION_TOURNAMENT_CONGRATS", percentile_display_name);
        UIHelper.set_loc(m_label_reward, "LABEL_TOURNAMENT_REWARD", percentile_display_name);
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    #region Protected

    protected override void on_show_start()
    {
        base.on_show_start();
        // Widgets are populated with null when the screen opens, so they do not show rows from an
        // earlier opening before the new leaderboard arrives.
        m_widget_contestant_percentile_above.populate(null);
        m_widget_contestant_percentile_below.populate(null);

        for (int i = 0; i < m_widgets_contestant_global.Length; i++)
        {
            m_widgets_contestant_global[i].populate(null); 
        }

        // The friends tab opens first only when the friend index differs from the cached previous
        // index while the percentile is unchanged. In every other case the global tab is shown.
        // The previous values are cached by populate_global and populate_friends.
        NGUITools.SetActive(m_display_friends, (TournamentManager.CurrentFriendIndex != TournamentManager.PreviousFriendIndex && TournamentManager.CurrentPercentile == TournamentManager.PreviousPercentile));
        NGUITools.SetActive(m_display_global, !m_display_friends.is_active(false));

        // refresh runs again when the percentile reply arrives. The leaderboard reply goes to
        // on_request_leaderboard_result, which fills the active tab.
        TournamentManager.request_current_percentile(refresh);
        TournamentManager.request_leaderboard(on_request_leaderboard_result);

        StartCoroutine(connecting_coroutine());

        refresh();
        start_timer();
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        GCFacebookManager.on_login_complete_event += on_login_complete_listner;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    /// <summary>
    /// Only the friends array feeds the scrollable list. An empty array is returned while hidden or
    /// before any leaderboard has arrived.
    /// </summary>
    protected override ISortable[] fetch_data()
    {
        if (!IsShowing || m_contestants_friends == null) { return new ISortable[0]; }
        return m_contestants_friends;
    }

    protected override void fetch_seconds()
    {
        m_seconds = TournamentManager.SecondsRemaining;
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    #region Private

    private void populate_global()
    {
        m_button_friends.IsAvailable = true;
        m_button_global.IsAvailable  = false;
        NGUITools.SetActive(m_display_friends, false);
        // The no-data display is active when there is no leaderboard yet or its global list is
        // empty. Without a leaderboard the global display is also hidden.
        NGUITools.SetActive(m_display_no_data, m_leaderboard == null || m_leaderboard.IsGlobalEmpty);

        if (m_leaderboard == null)
        {
            NGUITools.SetActive(m_display_global, false);
            return;
        }

        NGUITools.SetActive(m_display_global, true);
        m_widget_contestant_percentile_above.populate(m_leaderboard.ContestantAbove);
        m_widget_contestant_percentile_below.populate(m_leaderboard.ContestantBelow);

        for (int i = 0; i < m_widgets_contestant_global.Length; i++)
        {
            // Row i of the grid receives entry i of the global list through value_or_default.
            m_widgets_contestant_global[i].populate(m_leaderboard.Global.value_or_default(i)); 
        }

        TournamentManager.cache_previous_values();
    }

    private void populate_friends()
    {
        m_button_friends.IsAvailable = false;
        m_button_global.IsAvailable  = true;
        NGUITools.SetActive(m_display_global, false);
        // Without a leaderboard, no-data is shown and the friends display is hidden. The friends
        // display becomes active only after a leaderboard exists.
        NGUITools.SetActive(m_display_no_data, m_leaderboard == null || m_leaderboard.Friends == null || m_leaderboard.Friends.Count == 0);

        if (m_leaderboard == null)
        {
            NGUITools.SetActive(m_display_friends, false);
            return;
        }

        NGUITools.SetActive(m_display_friends, true);
        // Sorts in descending order of IncomePerSecond, because y is compared to x. For example,
        // incomes 5, 9 and 7 become 9, 7, 5 before the list is rebuilt.
        Array.Sort(m_contestants_friends, (x, y) => { return y.IncomePerSecond.CompareTo(x.IncomePerSecond); });
        m_scrollable_base.rebuild(m_contestants_friends);
        TournamentManager.cache_previous_values();
    }

    /// <summary>
    /// The counter resets whenever the server is not being waited on, so only an unbroken run of
    /// waiting reaches TIME_OUT and dismisses the screen.
    /// </summary>
    private IEnumerator connecting_coroutine()
    {
        NGUITools.SetActive(m_display_connecting, TournamentManager.IsWaitingForServer);
        m_time_out_counter = 0;

        while (true)
        {
            yield return UIManager.WAIT_FOR_UI_REFRESH;
            
            if (TournamentManager.IsWaitingForServer)
            {
                NGUITools.SetActive(m_display_connecting, true);
                m_time_out_counter += 0.1f;
            }
            else
            {
                NGUITools.SetActive(m_display_connecting, false);
                m_time_out_counter = 0;
            }

            if (m_time_out_counter >= TIME_OUT) { dismiss(); }
        }
    }

    #endregion

    #region Handlers

    /// <summary>
    /// A null result is ignored and any earlier leaderboard stays. A missing friends list becomes
    /// an empty array, so the sort and rebuild in populate_friends always receive an array.
    /// </summary>
    private void on_request_leaderboard_result(TournamentLeaderboard leaderboard)
    {
        if (leaderboard == null) { return; }

        m_leaderboard         = leaderboard;
        m_contestants_friends = m_leaderboard.Friends != null ?  m_leaderboard.Friends.ToArray() : new TournamentContestant[0];

        // The tab that is active when the reply arrives is the one that gets filled.
        if (m_display_friends.activeSelf)
        {
            populate_friends();
        }
        else
        {
            populate_global();
        }
    }

    /// <summary>
    /// After a login completes, a showing screen refreshes, which switches the Facebook prompt to
    /// the default display.
    /// </summary>
    private void on_login_complete_listner()
    {
        if (IsShowing) { refresh(); }
    }

    /// <summary>
    /// A tournament state change dismisses the screen unless input is disabled, in which case the
    /// change is ignored.
    /// </summary>
    private void on_tournament_state_changed_listener()
    {
        if (IsInputDisabled) { return; }
        dismiss();
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Collects the global row widgets once, before on_show_start iterates over them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_widgets_contestant_global = GameHelper.get_sorted_component_list<WidgetScrollableTournamentContestant>(m_grid_global, false);
    }

    #endregion
}
