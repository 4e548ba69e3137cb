/*
 * Adapts a tournament reward to the scrollable list item interface. Data that isn't a
 * TournamentReward, null included, clears the inner widget and hides the item. Data and refresh
 * pass straight through to the inner widget.
 */
using UnityEngine;

public class WidgetScrollableTournamentReward : WidgetScrollable
{
    [SerializeField] private WidgetTournamentReward m_widget_reward;

    public override ISortable Data                       { get { return m_widget_reward.TournamentReward; } }
	
	public override void populate(object data)
    {
        TournamentReward tournament_reward = data as TournamentReward;
        if (tournament_reward == null)
        {
            m_widget_reward.populate(null);
            NGUITools.SetActive(gameObject, false);
            return;
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
            m_widget_reward.populate(tournament_reward);
        }
    }

    public override void refresh()
    {
        m_widget_reward.refresh();
    }
}
