/*
 * Lists the tournament rewards for the current league in a scrollable list. Advisor activations,
 * advisor preset changes, enrollment and tournament state changes only set m_is_data_dirty. The
 * next show passes that flag to refresh_scrollable_base, and fetch_data clears it whenever the
 * rewards are fetched.
 */
using UnityEngine;

/*==========================================================================================================================================

    # Instances:

        - Main: [Hud -> BottomLeft -> ButtonOverlay -> WidgetTournamentLauncher -> ButtonRewards or [Hud -> BottomLeft -> ButtonOverlay -> PopupTournamentAnnouncement -> Panel -> ButtonRewards]

    # Prefab:

        - Main: [UI/Prefabs/Screens/Tycoon/ScreenTournamentRewards.prefab]

    # Description:

        - Displays a list of rewards and percentiles for the global tournament.

==========================================================================================================================================*/

public class ScreenTournamentRewards : ScreenScrollable
{
    #region Public

    public void on_advisors_click()
    {
        PopupManager.show<PopupAdvisorTournament>(UIShowSource.ScreenTournamentRewardsButtonAdvisors);
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    #region Protected

    protected override void on_show_start()
    {
        base.on_show_start();
        // The dirty flag set by the listeners tells the scrollable base whether to fetch the data
        // again on this show.
        refresh_scrollable_base(m_is_data_dirty);
        refresh();
    }

    protected override ISortable[] fetch_data()
    {
        // The flag is cleared before the IsShowing check, so a call made while hidden also marks
        // the data clean even though it returns an empty array.
        m_is_data_dirty = false;
        if (!IsShowing) { return new ISortable[0]; }

        // Rewards come from the league that is current at fetch time.
        return TournamentManager.get_rewards(TournamentManager.CurrentLeague).ToArray();
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
        AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
        TournamentManager.on_tournament_enroll_event += on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    #endregion

    #region Handlers

    /// <summary>
    /// This listener, like the three after it, only sets the dirty flag. The list is rebuilt on the
    /// next show, not while it is open.
    /// </summary>
    private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
    {
        m_is_data_dirty = true;
    }

    private void on_advisor_preset_activated_listener(LineageType lineage_type)
    {
        m_is_data_dirty = true;
    }

    private void on_tournament_enroll_listener()
    {
        m_is_data_dirty = true;
    }

    private void on_tournament_state_changed_listener()
    {
        m_is_data_dirty = true;
    }

    #endregion
}
