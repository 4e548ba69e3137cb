/*
 * Runs the tournament launcher screen. It shows one of two layouts, chosen by the
 * TOURNAMENTS_ALTERNATE_UX flag, sets up the top-one reward widget and starts a countdown to the
 * tournament's end. The enroll button stays disabled while enrollment is closed, and refresh keeps
 * re-running itself until enrollment opens. Clicking enroll dismisses the screen and opens a
 * login, user-name or prestige popup, depending on the Facebook login state and the same flag. Any
 * tournament state change dismisses the screen.
 */
using UnityEngine;

/*==========================================================================================================================================

    # Instances:

        - Main:
        [Hud -> BottomLeft -> ButtonOverlay -> WidgetTournamentLauncher -> ButtonLauncher] or [Hud -> BottomLeft -> ButtonOverlay -> PopupTournamentAnnouncement -> Panel -> ButtonContinue]

    # Prefab:

        - Main: [UI/Prefabs/Screens/Tycoon/ScreenTournamentLauncher.prefab]

    # Description:

        - Display information for the global tournament, game's daily competition.

==========================================================================================================================================*/

public class ScreenTournamentLauncher : ScreenBase
{
    #region Fields

    [SerializeField] private WidgetTournamentReward m_widget_reward;
    [SerializeField] private UIButton m_button_enroll;
    [SerializeField] private UILabel m_label_enroll;
    [SerializeField] private UILabel m_label_timer_b;
    [SerializeField] private GameObject m_display_a;
    [SerializeField] private GameObject m_display_b;
    [SerializeField] private GameObject m_display_b_rewards;
    [SerializeField] private GameObject[] m_display_facebook_prompt;

    #endregion

    #region Properties

    /// <summary>
    /// Exposes the enroll button's transform to other code.
    /// </summary>
    public Transform ButtonEnrollTransform
    {
        get { return m_button_enroll.transform; }
    }

    /// <summary>
    /// Returns the reward widget's transform while that widget is active in the hierarchy, and the
    /// rewards container of the alternate layout otherwise, so callers get whichever one is on
    /// screen.
    /// </summary>
    public Transform WidgetTournamentRewardTransform
    {
        get { return m_widget_reward.gameObject.activeInHierarchy ? m_widget_reward.transform : m_display_b_rewards.transform; }
    }

    #endregion

    #region Unity API

    public void on_advisors_click()
    {
        PopupManager.show<PopupAdvisorTournament>(UIShowSource.ScreenTournamentLauncherButtonAdvisors);
    }

    /// <summary>
    /// The screen is dismissed before a popup is chosen. A user who is not logged in, or who has no
    /// current Facebook user, gets the user-name popup under the alternate layout and the login
    /// popup otherwise. Only a logged-in user with a current user object goes straight to the
    /// prestige popup.
    /// </summary>
    public void on_enroll_click()
    {
        dismiss();
        if (!GCFacebookManager.Instance.IsLoggedIn || GCFacebookManager.Instance.CurrentUser == null)
        {
            if (ABVariables.TOURNAMENTS_ALTERNATE_UX.Value)
            {
                PopupManager.show<PopupTournamentUserName>(UIShowSource.ScreenTournamentLauncherButtonEnroll);
            }
            else
            {
                PopupManager.show<PopupTournamentLogin>(UIShowSource.ScreenTournamentLauncherButtonEnroll);
            }
        }
        else
        {
            PopupManager.show<PopupTournamentPrestige>(UIShowSource.ScreenTournamentLauncherButtonEnroll);
        }
    }

    public void on_rewards_click()
    {
        ScreenManager.show<ScreenTournamentRewards>(UIShowSource.ScreenTournamentLauncherButtonRewards);
    }

    /// <summary>
    /// While enrollment for the active lineage is unavailable, refresh schedules itself again
    /// through GameHelper.wait_to_call with a delay of 1. It keeps doing this until enrollment
    /// opens and the button becomes available.
    /// </summary>
    public override void refresh()
    {
        base.refresh();
        bool is_enroll_available = TournamentManager.is_enroll_available(KingdomManager.ActiveLineage);
        m_button_enroll.IsAvailable = is_enroll_available;

        if (!is_enroll_available)
        {
            GameHelper.wait_to_call(this, refresh, 1);
        }
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    #region Protected

    protected override void on_show_start()
    {
        base.on_show_start();
        // The two displays are toggled from the same flag, so exactly one of them is active. The
        // enroll label uses the matching text: LABEL_PLAY_NOW for the alternate layout and
        // LABEL_TOURNAMENT_ENROLL otherwise.
        NGUITools.SetActive(m_display_a, !ABVariables.TOURNAMENTS_ALTERNATE_UX.Value);
        NGUITools.SetActive(m_display_b, ABVariables.TOURNAMENTS_ALTERNATE_UX.Value);
        NGUITools.SetActive(m_display_facebook_prompt, TournamentManager.IsFacebookPromptActive);
        UIHelper.set_loc(m_label_enroll, ABVariables.TOURNAMENTS_ALTERNATE_UX.Value ? "LABEL_PLAY_NOW" : "LABEL_TOURNAMENT_ENROLL");
        // The reward widget always previews the TopOne reward, whatever the player's own standing.
        m_widget_reward.populate(TournamentManager.get_reward(Percentile.TopOne));
        refresh();
        start_timer();
    }

    /// <summary>
    /// Feeds the base timer the seconds left in the tournament, which the timer started in
    /// on_show_start counts down.
    /// </summary>
    protected override void fetch_seconds()
    {
        m_seconds = TournamentManager.SecondsRemaining;
    }

    /// <summary>
    /// Copies the base timer label's text into the second layout's timer label, so both layouts
    /// show the same countdown.
    /// </summary>
    protected override void on_timer_changed()
    {
        base.on_timer_changed();
        UIHelper.set_value(m_label_timer_b, m_label_timer.text);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Any tournament state change dismisses the screen, because the enrollment state and timer it
    /// shows may no longer hold.
    /// </summary>
    private void on_tournament_state_changed_listener()
    {
        dismiss();
    }

    #endregion
}
