/*
 * Shows one tournament reward tier: its title, percentile badge and a row of reward widgets. The
 * claim button is enabled only when this tier is the reward TournamentManager reports as
 * unclaimed. Claiming locks the leaderboard screen's input, claims, waits for the save, plays
 * staggered fly-offs, reveals each advisor reward in turn, and dismisses the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetTournamentReward : MonoBehaviour 
{
    [SerializeField] private WidgetTournamentPercentile m_widget_percentile;
    [SerializeField] private UIButton m_button_claim;
    [SerializeField] private UILabel m_label_title;

    private WidgetReward[] m_widgets_reward;
    private TournamentReward m_tournament_reward;

    #region Properties
    public TournamentReward TournamentReward                    { get { return m_tournament_reward; } }
    #endregion

    #region Mono Behaviour

    public void on_claim_click() { StartCoroutine(claim_coroutine()); }

    #endregion

    public void populate(TournamentReward tournament_reward)
    {
        m_tournament_reward = tournament_reward;

        if (m_tournament_reward == null) 
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);

        UIHelper.set_value(m_label_title, tournament_reward.DisplayName);

        if (m_widget_percentile != null)
        {
            m_widget_percentile.populate(m_tournament_reward.Percentile);
        }

        // The child reward widgets are found once, sorted, and reused. Slot i gets reward i
        // through value_or_default, so slots past the end of the list get that helper's result.
        if (m_widgets_reward == null)
        {
            m_widgets_reward = GameHelper.get_sorted_components_in_children<WidgetReward>(this);
        }

        for (int i = 0; i < m_widgets_reward.Length; ++i)
        {
            m_widgets_reward[i].populate(m_tournament_reward.Rewards.value_or_default(i));
        }
        refresh();
    }

    public void refresh()
    {
        if (m_widgets_reward.is_null_or_empty()) { return; }

        for (int i = 0; i < m_widgets_reward.Length; ++i)
        {
            m_widgets_reward[i].refresh();
        }

        if (m_button_claim != null)
        {
            // This is a reference comparison, so the button is available only for the exact object
            // returned as unclaimed.
            m_button_claim.IsAvailable = (m_tournament_reward == TournamentManager.get_unclaimed_reward());    
        }      
    }

    private IEnumerator claim_coroutine()
    {
        // The same unclaimed check as refresh runs again before anything changes. If the claim
        // call fails, the screen is dismissed without any effects.
        if (m_tournament_reward == null || m_tournament_reward != TournamentManager.get_unclaimed_reward()) { yield break; }

        var screen = ScreenManager.get<ScreenTournamentLeaderboard>();
        if (screen == null) { yield break; }

        screen.disable_input(this);

        if (!TournamentManager.claim_reward())
        {
            screen.dismiss();
            yield break;
        }

        m_button_claim.IsAvailable = false;
        while (Main.IsWaitingForSave) { yield return UIManager.WAIT_FOR_UI_REFRESH; }

        // Each widget that reports fly-offs pushes the next one's delay 0.25 s later, so three
        // such widgets get delays of 0, 0.25 and 0.5. The wait afterwards is the largest value
        // returned.
        float delay         = 0f;
        float delay_step    = 0.25f;
        float total_duration = 0f;
        for (int i = 0; i < m_widgets_reward.Length; ++i)
        {
            float show_flyoff = m_widgets_reward[i].show_flyoffs(delay, delay_step);
            if (show_flyoff > 0f)
            {
                delay += delay_step;
            }

            total_duration = Mathf.Max(show_flyoff, total_duration);
        }
        
        yield return new WaitForSeconds(total_duration);

        List<RewardAdvisor> advisors = m_tournament_reward.Advisors;
        // Advisor reveals appear one at a time; each popup must close before the next opens, and
        // the screen is dismissed only after the last one.
        for (int i = 0; i < advisors.Count; i++)
        {
            PopupManager.show<PopupAdvisorReveal>(advisors[i].Advisor, UIShowSource.WidgetTournamentRewardButtonClaim);
            while (PopupManager.is_active<PopupAdvisorReveal>()) { yield return UIManager.WAIT_FOR_UI_REFRESH; }
        }

        screen.dismiss();
    }
}
