/*
 * Shows the tournament status popup, picking the active, preview, scoring or concluding panel from
 * TournamentManager.FeatureState, and choosing between two preview panels by an A/B flag.
 * show_if_pending checks a queued request against tournament availability and a claimed concluding
 * reward before asking PopupManager to show it. on_show_start builds per-lineage save keys, and
 * the tier and sub-tier saved under them decide whether the promotion banner appears.
 * on_dismiss_start saves the current league, so the banner compares against the league seen at the
 * last dismissal during an active tournament. The timer overrides read SecondsRemaining and copy
 * the timer text, and any tournament state change dismisses the popup.
 */
using UnityEngine;

/*==========================================================================================
 * This popup shows the current state of the Tournament.
 * It offers a preview of the top reward and the player's current league.
 *=========================================================================================*/

public class PopupTournamentState : PopupBase
{
    [SerializeField] private WidgetTournamentReward m_widget_reward;
    [SerializeField] private UnityEngine.GameObject m_display_active;
    [SerializeField] private UnityEngine.GameObject m_display_concluding;
    [SerializeField] private UnityEngine.GameObject m_display_facebook;
    [SerializeField] private UnityEngine.GameObject m_display_preview_a;
    [SerializeField] private UnityEngine.GameObject m_display_preview_b;
    [SerializeField] private UnityEngine.GameObject m_display_promotion;
    [SerializeField] private UnityEngine.GameObject m_display_scoring;
    [SerializeField] private UnityEngine.GameObject[] m_display_facebook_prompt;
    [SerializeField] private UILabel[] m_label_leauge;
    [SerializeField] private UILabel[] m_label_timers;

    private const string SAVE_KEY_SUB_TIER = "PopupTournamentState::SubTier{0}";
    private const string SAVE_KEY_TIER_TYPE = "PopupTournamentState::TierType{0}";

    /// <summary>
    /// Per-lineage save keys, set in on_show_start. PreviousTierType and PreviousSubTier read and
    /// write through them, so those properties must not be used before the popup has been shown
    /// once.
    /// </summary>
    private string s_save_key_current_sub_tier;
    private string s_save_key_current_tier_type;

    public static bool IsPending { get; set; }

    /// <summary>
    /// Tier type saved at the last dismissal during an active tournament. It is Bronze when nothing
    /// has been saved for this lineage.
    /// </summary>
    private TierType PreviousTierType
    {
        get { return SaveSystem.get_enum(s_save_key_current_tier_type, TierType.Bronze); }
        set { SaveSystem.set_enum(s_save_key_current_tier_type, value); }
    }

    private SubTier PreviousSubTier
    {
        get { return SaveSystem.get_enum(s_save_key_current_sub_tier, SubTier.One); }
        set { SaveSystem.set_enum(s_save_key_current_sub_tier, value); }
    }

    /// <summary>
    /// Returns true only when it shows the popup. The pending flag is dropped when tournaments are
    /// unavailable or when a concluding tournament's reward is already claimed, so a stale request
    /// is never shown later.
    /// </summary>
    public static bool show_if_pending(UIShowSource source)
    {
        if (!TournamentManager.IsAvailable)
            IsPending = false;

        if (TournamentManager.FeatureState == FeatureState.Concluding && TournamentManager.IsRewardClaimed)
            IsPending = false;

        if (!IsPending)
            return false;

        PopupManager.show<PopupTournamentState>(source);
        IsPending = false;
        return true;
    }

    public void on_advisors_click()
    {
        dismiss();
        PopupManager.show<PopupAdvisorTournament>(UIShowSource.PopupTournamentStateButtonAdvisors);
    }

    public void on_claim_click()
    {
        dismiss();
        ScreenManager.show<ScreenTournamentLeaderboard>(UIShowSource.PopupTournamentStateButtonClaim);
    }

    public void on_rewards_click()
    {
        dismiss();
        ScreenManager.show<ScreenTournamentRewards>(UIShowSource.PopupTournamentStateButtonRewards);
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // The lineage name fills the {0} in both key formats, so each lineage keeps its own
        // remembered league.
        string lineage_type = EnumCache.LINEAGE_TYPE[TournamentManager.ActiveLineage];
        s_save_key_current_sub_tier = string.Format(PopupTournamentState.SAVE_KEY_SUB_TIER, lineage_type);
        s_save_key_current_tier_type = string.Format(PopupTournamentState.SAVE_KEY_TIER_TYPE, lineage_type);

        FeatureState state = TournamentManager.FeatureState;

        NGUITools.SetActive(m_display_active, state == FeatureState.Active);
        NGUITools.SetActive(m_display_preview_a, state == FeatureState.Preview && !ABVariables.TOURNAMENTS_ALTERNATE_UX.Value);
        NGUITools.SetActive(m_display_preview_b, state == FeatureState.Preview && ABVariables.TOURNAMENTS_ALTERNATE_UX.Value);
        NGUITools.SetActive(m_display_scoring, state == FeatureState.Scoring);
        NGUITools.SetActive(m_display_concluding, state == FeatureState.Concluding);
        NGUITools.SetActive(m_display_facebook, !GCFacebookManager.Instance.IsLoggedIn);
        NGUITools.SetActive(m_display_facebook_prompt, TournamentManager.IsFacebookPromptActive);

        if (state == FeatureState.Active)
        {
            TournamentLeauge league = TournamentManager.CurrentLeague;
            // A promotion is a higher tier type, or the same or higher tier type with a higher
            // sub-tier, going by enum order. Example: saved Bronze/One against the same tier with
            // a sub-tier above One gives true; any lower tier type gives false.
            bool has_promotion = league.TierType > PreviousTierType || ((league.TierType >= PreviousTierType) && (league.SubTier > PreviousSubTier));
            NGUITools.SetActive(m_display_promotion, has_promotion);
        }

        UIHelper.set_value(m_label_leauge, TournamentManager.CurrentLeague);
        m_widget_reward.populate(TournamentManager.get_reward(Percentile.TopOne));
        start_timer();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Only an active tournament saves its league, and the next showing compares against that
        // league.
        if (TournamentManager.FeatureState == FeatureState.Active)
        {
            TournamentLeauge league = TournamentManager.CurrentLeague;
            PreviousTierType = league.TierType;
            PreviousSubTier = league.SubTier;
        }
    }

    protected override void fetch_seconds() { m_seconds = TournamentManager.SecondsRemaining; }

    /// <summary>
    /// Copies the base timer label's text to every extra timer label.
    /// </summary>
    protected override void on_timer_changed() { UIHelper.set_value(m_label_timers, m_label_timer.text); }

    protected override void add_listeners()
    {
        base.add_listeners();
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
    }

    private void on_tournament_state_changed_listener() { dismiss(); }
}
