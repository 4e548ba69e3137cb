/*
 * Shows a welcome panel listing the rewards held by TutorialWelcomeReward, gated by the
 * TUTORIAL_LEVEL_04 flag naming this class. A heartbeat handler retries until the player is at
 * least level 4, the UI is idle and a map screen exists, and then unsubscribes. It shows the panel
 * only at exactly level 4 with at least one reward. Otherwise it skips both this tutorial and
 * TutorialWelcomeReward.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialWelcomeObjective : TutorialBase
{
	[SerializeField]
	private GameObject[] m_display_advisor;

	[SerializeField]
	private GameObject[] m_display_both;

	[SerializeField]
	private GameObject[] m_display_currency_soft;

	private WidgetReward[] m_widgets_reward;

	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialWelcomeObjective>() && ABVariables.TUTORIAL_LEVEL_04.Value == "TutorialWelcomeObjective")
		{
			TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		List<RewardAdvisor> rewardAdvisors = TutorialWelcomeReward.RewardAdvisors;
		List<RewardPlayerResource> rewards = TutorialWelcomeReward.Rewards;
		// An empty reward set has nothing to display, so the panel dismisses itself right away.
		if (rewardAdvisors.Count + rewards.Count == 0)
		{
			dismiss();
			return;
		}
		// Exactly one group turns on: advisors only, both kinds, or resources only. For example, 2
		// advisors and 0 resources enable only m_display_advisor.
		NGUITools.SetActive(m_display_advisor, rewardAdvisors.Count > 0 && rewards.Count == 0);
		NGUITools.SetActive(m_display_both, rewardAdvisors.Count > 0 && rewards.Count > 0);
		NGUITools.SetActive(m_display_currency_soft, rewardAdvisors.Count == 0 && rewards.Count > 0);
		// num advances only after a widget is filled, so resources take the first sorted widgets
		// and advisors continue after them. When the lookup yields null, num stays put and later
		// rewards look up that same slot.
		int num = 0;
		m_widgets_reward = GameHelper.get_sorted_component_list<WidgetReward>(this, false);
		for (int i = 0; i < rewards.Count; i++)
		{
			WidgetReward widgetReward = m_widgets_reward.value_or_default(num);
			if (!(widgetReward == null))
			{
				widgetReward.populate(rewards[i]);
				num++;
			}
		}
		for (int j = 0; j < rewardAdvisors.Count; j++)
		{
			WidgetReward widgetReward2 = m_widgets_reward.value_or_default(num);
			if (!(widgetReward2 == null))
			{
				widgetReward2.populate(rewardAdvisors[j]);
				num++;
			}
		}
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		if (PlayerManager.Level < 4 || TutorialManager.is_ui_busy(true, true) || ScreenManager.get<ScreenMap>() == null)
		{
			return;
		}
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		// For example, a player who reaches level 5 before the other checks pass gets both
		// skipped, while level 4 with one reward shows the panel.
		if (PlayerManager.Level > 4 || TutorialWelcomeReward.RewardAdvisors.Count + TutorialWelcomeReward.Rewards.Count == 0)
		{
			TutorialManager.skip<TutorialWelcomeObjective>();
			TutorialManager.skip<TutorialWelcomeReward>();
		}
		else
		{
			TutorialManager.show<TutorialWelcomeObjective>();
		}
	}
}
