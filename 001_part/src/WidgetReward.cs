/*
 * Displays a reward by casting it to each supported subtype. The as-casts give null for other
 * types, so only the matching private populate acts. Both widget sets are hidden first, and the
 * reward is kept for refresh and show_flyoffs.
 */
using UnityEngine;

public class WidgetReward : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_display_advisor_perk;

    [SerializeField]
    private WidgetScrollableAdvisor[] m_widget_advisor;

    [SerializeField]
    private WidgetPlayerResourceDelta[] m_widget_player_resource;

    private RewardBase      m_reward;
    private AdvisorBase     m_advisor;

    public void populate(RewardBase reward)
    {
        m_reward = reward;

        if (reward == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);

        NGUITools.SetActive(m_widget_advisor, false);
        NGUITools.SetActive(m_widget_player_resource, false);

        populate(m_reward as RewardAdvisor);
        populate(m_reward as RewardPlayerResource);
    }

    public void refresh()
    {
        populate(m_reward as RewardPlayerResource);
    }

    /// <summary>
    /// Triggers flyoffs on each resource widget. delay_step is added to the start delay after every
    /// widget that reports a positive duration, staggering them at 0, 0.25, 0.5 and so on. Returns
    /// the largest duration reported.
    /// </summary>
    public float show_flyoffs(float delay = 0.0f, float delay_step = 0.25f)
    {
        var max_delay = 0.0f;

        for (int i = 0; i < m_widget_player_resource.Length; ++i)
        {
            var flyoff_delay = m_widget_player_resource[i].show_flyoffs(delay);

            if (flyoff_delay > 0.0f)
                delay += delay_step;

            max_delay = Mathf.Max(flyoff_delay, max_delay);
        }

        return max_delay;
    }

    private void populate(RewardAdvisor reward)
    {
        if (reward == null)
            return;

        m_advisor = reward.Advisor;

        if (m_advisor == null)
            return;

        // Random advisor rewards pass a phrase key instead of the default populate.
        for (int i = 0; i < m_widget_advisor.Length; ++i)
            if (reward.IsRandom)
                m_widget_advisor[i].populate(m_advisor, false, "PHRASE_RANDOM_ADVISOR");
            else
                m_widget_advisor[i].populate(m_advisor);

        NGUITools.SetActive(m_display_advisor_perk, false);
    }

    private void populate(RewardPlayerResource reward)
    {
        if (reward == null)
            return;

        for (int i = 0; i < m_widget_player_resource.Length; ++i)
            m_widget_player_resource[i].populate(reward);

        // The perk display follows the reward's flag; the advisor branch always hides it.
        NGUITools.SetActive(m_display_advisor_perk, reward.IsAffectedByAdvisorPerk);
    }
}
