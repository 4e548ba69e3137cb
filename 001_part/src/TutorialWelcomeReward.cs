using UnityEngine;
using System.Collections.Generic;

public class TutorialWelcomeReward : TutorialBase
{
	/// <summary>
	/// The objective flag is kept through SaveSystem under this key, so a met objective persists
	/// across sessions.
	/// </summary>
	private const string SAVE_KEY_OBJECTIVE = "TutorialWelcomeReward";

	/// <summary>
	/// Exactly one of these three groups ends up active in on_show_start, depending on which reward
	/// lists are non-empty.
	/// </summary>
	[SerializeField] private GameObject[] m_display_advisor;
	[SerializeField] private GameObject[] m_display_both;
	[SerializeField] private GameObject[] m_display_currency_soft;

	public static bool IsObjectiveMet 
	{
		get { return SaveSystem.get_bool(SAVE_KEY_OBJECTIVE, false); }
		private set { SaveSystem.set_bool(SAVE_KEY_OBJECTIVE, value); }
	}

	/// <summary>
	/// Null means the reward lists have not been built yet; both getters call build_rewards lazily
	/// on first access.
	/// </summary>
	private static List<RewardAdvisor> s_advisors = null;
	private static List<RewardPlayerResource> s_rewards;

	public static List<RewardAdvisor> RewardAdvisors
	{
		get
		{
			if(s_advisors == null)
				build_rewards();
			return s_advisors;
		}
	}
	public static List<RewardPlayerResource> Rewards
	{
		get
		{
			if(s_rewards == null)
				build_rewards();
			return s_rewards;
		}
	}

	public static void build_rewards()
	{
		// Once both lists exist they are never rebuilt, so later changes to the A/B value have no
		// effect.
		if(s_advisors != null && s_rewards != null) return;

		s_advisors = new List<RewardAdvisor>();
		s_rewards = new List<RewardPlayerResource>();

		// Entries are pipe-separated. For example, "500|X" yields a 500 soft-currency reward, plus
		// an advisor reward if "X" resolves to an advisor.
		string[] ids = ABVariables.TUTORIAL_LEVEL_04_REWARDS.Value.Split('|');

        foreach (string id in ids)
		{
			//First check if this is a number.
			double amount = 0.0;
			// Numbers that are zero or negative fail this test and fall through to the advisor
			// lookup. Entries that are neither positive numbers nor known advisors are dropped.
			if(double.TryParse(id, out amount) && amount > 0)
			{
				//we found a resource.
				var reward = new RewardPlayerResource(PlayerResourceType.CurrencySoftA, amount, RewardSource.Tutorial, TierType.Bronze, false);
				s_rewards.Add(reward);
            }
			else
			{
				//Check if it's an advisor.
				var advisor = AdvisorManager.get_advisor(id);
				if(advisor != null)
				{
					//we found an advisor reward.
					var reward = new RewardAdvisor();
					reward = reward.build(advisor.UniqueID, RewardSource.Tutorial);
					s_advisors.Add(reward);
				}
			}
		}
	}
	
	public static void register()
	{
		//not need to continue if we already completed this.
		if(TutorialManager.is_complete<TutorialWelcomeReward>())
			return;

		// The purchase listener is only attached for this A/B variant, while the heartbeat
		// listener is attached regardless.
		if (ABVariables.TUTORIAL_LEVEL_04.Value == "TutorialWelcomeObjective")
			BuildingBase.on_building_purchase_event += on_building_purchase_listener;
		
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		List<RewardAdvisor> advisors = RewardAdvisors;
		List<RewardPlayerResource> rewards = Rewards;

        // With nothing to grant, the popup closes immediately instead of showing empty widgets.
        if ((advisors.Count + rewards.Count) == 0)
        {
            dismiss();
            return;
        }

		// For example, one advisor and no currency activates only the advisor group.
		NGUITools.SetActive(m_display_advisor, advisors.Count > 0 && rewards.Count == 0);
		NGUITools.SetActive(m_display_both, advisors.Count > 0 && rewards.Count > 0);
		NGUITools.SetActive(m_display_currency_soft, advisors.Count == 0 && rewards.Count > 0);

		int index = 0;
		// Widgets are filled in sorted order, resources first and then advisors. The index
		// advances only when a widget was actually populated.
		m_widgets_reward = GameHelper.get_sorted_component_list<WidgetReward>(this);
		//add the player resources first.
		for(int r=0; r<rewards.Count; r++) 
		{
			WidgetReward widget = m_widgets_reward.value_or_default(index);
			if(widget == null) continue;
			
			widget.populate(rewards[r]);
			index++;
		}
		
		//now add advisors
        for(int a=0; a<advisors.Count; a++) 
		{
			WidgetReward widget = m_widgets_reward.value_or_default(index);
			if(widget == null) continue;
			
			widget.populate(advisors[a]);
			index++;
		}
	}
	
	public void on_claim_click()
	{
		CoroutineManager.Instance.start_coroutine(this, "claim_coroutine", claim_coroutine());
	}

	private WidgetReward[] m_widgets_reward;
	private System.Collections.IEnumerator claim_coroutine()
	{
		// Input is blocked for the whole sequence, so repeated clicks cannot start a second claim.
		disable_input (this);
					
		List<RewardAdvisor> advisors = RewardAdvisors;
		List<RewardPlayerResource> rewards = Rewards;

		//claim all the player resources first.
		for(int r=0; r<rewards.Count; r++) 
		{
			rewards[r].claim();
		}
		
		//now claim advisors
        for(int a=0; a<advisors.Count; a++) 
		{
			advisors[a].claim();
		}
		
		// Flyoff starts are staggered by 0.25 s for each widget that reports a positive duration,
		// so three animating widgets start at 0, 0.25 and 0.5. The wait then lasts as long as the
		// longest duration returned.
		float delay = 0f;
		float delay_step = .25f;
		float total_duration = 0f;
		for(int i=0; i<m_widgets_reward.Length; i++)
		{
			float duration = m_widgets_reward[i].show_flyoffs(delay, delay_step);
			if(duration > 0f) delay += delay_step;
			total_duration = Mathf.Max(duration, total_duration);
		}

		yield return new WaitForSeconds(total_duration);
		
		tombstone();
		
		//Show any claimed advisors if we got any.
		for (int i=0; i<advisors.Count; i++) 
		{
			PopupManager.show<PopupAdvisorReveal>(advisors[i].Advisor, UIShowSource.Tutorial);
			while(PopupManager.is_active<PopupAdvisorReveal>())
				yield return UIManager.WAIT_FOR_UI_REFRESH;
		}
	
		dismiss();
	}

	private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		// Only a Franchise purchase in MotoCity satisfies the objective.
		if (building.BuildingType != BuildingType.Franchise || building.KingdomType != KingdomType.MotoCity) return;

		IsObjectiveMet = true;
		// Removing the handler before adding it keeps it from being subscribed twice when several
		// qualifying purchases happen.
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		unsubscribe_and_show();
	}

	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		unsubscribe_and_show();
	}

	private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

	private static void unsubscribe_and_show()
    {
        // An empty A/B value skips this tutorial entirely.
        if (string.IsNullOrEmpty(ABVariables.TUTORIAL_LEVEL_04.Value))
        {
            TutorialManager.skip<TutorialWelcomeReward>();
            return;
        }
        // The tutorial waits for the objective, player level 4 or higher, an idle UI and a map
        // screen. Any failed check leaves the listeners attached so a later event can retry.
        if (!IsObjectiveMet || PlayerManager.Level < 4) return;
        if (TutorialManager.is_ui_busy(true, true)) return;

        var screenMap = ScreenManager.get<ScreenMap>();
        if (screenMap == null) return;

        // All three handlers are detached before showing, so the tutorial is shown only once per
        // registration.
        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		TutorialManager.show<TutorialWelcomeReward>();
	}
}
