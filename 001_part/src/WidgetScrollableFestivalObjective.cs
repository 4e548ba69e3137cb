/*
 * Shows one festival objective as a row in a scrollable list. populate takes the objective, fills
 * the name, lock and reward views and the sub-objective widgets, then calls refresh. refresh works
 * out the completed count, progress bar and lock state, and switches the display objects on or
 * off. Awake subscribes to the static festival-currency and reward-claim events, which call
 * refresh while the row is active with an objective, and OnDestroy unsubscribes. The buttons open
 * the advisor info popup or hand the reward to the popup manager.
 */
using System;
using UnityEngine;


public class WidgetScrollableFestivalObjective : WidgetScrollable
{
    //_Object Variables___________________________________
    [SerializeField] private GameObject m_display_claimed;
    [SerializeField] private GameObject m_display_complete;
    [SerializeField] private GameObject m_display_incomplete;
    [SerializeField] private GameObject m_display_locked;
    [SerializeField] private GameObject m_display_ready;
    [SerializeField] private GameObject m_display_unlocked;
    [SerializeField] private UILabel m_label_display_name;
    [SerializeField] private UILabel m_label_locked;
    [SerializeField] private UILabel m_label_progress;
    [SerializeField] private UISprite m_progress_bar;
    [SerializeField] private UIGrid m_grid;
    [SerializeField] private WidgetReward m_widget_reward;

    //_Object References___________________________________
    private WidgetFestivalSubObjective[] m_widgets_sub_objective;

    //_Properties_____________________________________________
    public override ISortable Data
    {
        get
        {
            return m_festival_objective;
        }
    }

    //_Class Variables___________________________________
    private FestivalObjective m_festival_objective;

    //_Advisor Variables___________________________________
    private AdvisorBase m_advisor;

    //_Events_____________________________________________
    public void on_advisor_info_click()
    {
        if (m_advisor != null)
        {
            PopupManager.show<PopupAdvisorInfo>(m_advisor, UIShowSource.WidgetScrollableFestivalObjectiveButtonAdvisor);
        }
    }

    public void on_claim_click()
    {
        PopupManager.handle_reward(m_festival_objective.Reward,
            false, source: UIShowSource.WidgetScrollableFestivalObjectiveButtonClaim);
    }

    //_Console Functions_____________________________________________
    public override void populate(object data)
    {
        // A null or non-FestivalObjective value hides the row, and refresh and both listeners then
        // return early.
        m_festival_objective = data as FestivalObjective;

        if (m_festival_objective == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);

        if (GameHelperTycoon.is_null_empty(m_widgets_sub_objective))
        {
            m_widgets_sub_objective = GameHelper.get_sorted_components_in_direct_children<WidgetFestivalSubObjective>(m_grid);
        }

        UIHelper.set_value(m_label_display_name, m_festival_objective.DisplayName);
        // The locked label states the required amount, built in the active festival currency.
        UIHelper.set_loc(m_label_locked, "PHRASE_COLLECT", StringDefinitions.build_string(FestivalManager.ActiveCurrencyFestival, m_festival_objective.Requirement));
        m_widget_reward.populate(m_festival_objective.Reward);

        // The loop runs over the grid's children, not the objective's sub-objectives, and
        // value_or_default lets extra children get the default value.
        for (int i = 0; i < m_widgets_sub_objective.Length; i++)
        {
            m_widgets_sub_objective[i].populate(
                m_festival_objective,
                m_festival_objective.SubObjectives.value_or_default(i)
            );
        }

        if (m_festival_objective.Reward is RewardAdvisor)
        {
            m_advisor = (m_festival_objective.Reward as RewardAdvisor).Advisor;
        }
        
        refresh();
    }

    public override void refresh()
    {
        if (m_festival_objective == null)
        {
            return;
        }

        for (int i = 0; i < m_widgets_sub_objective.Length; i++)
        {
            m_widgets_sub_objective[i].refresh();
        }
        
        // Progress is a fraction that is scaled and floored, e.g. 0.74 with 4 sub-objectives gives
        // floor(2.96) = 2 completed.
        int total_sub_objectives    = m_festival_objective.SubObjectives.Length;
        int completed_sub_objectives = Mathf.FloorToInt(m_festival_objective.Progress * total_sub_objectives);
        // Locked only when the requirement is strictly above the player's current festival
        // currency, so an equal amount counts as unlocked.
        bool is_locked = m_festival_objective.Requirement > PlayerResourceManager.get_amount(FestivalManager.ActiveCurrencyFestival);

        UIHelper.set_progress(m_label_progress, completed_sub_objectives, total_sub_objectives);
        // With no sub-objectives the bar is full rather than dividing by zero, and the complete
        // display also shows because 0 >= 0.
        m_progress_bar.fillAmount = total_sub_objectives == 0 ? 1.0f : (float)completed_sub_objectives / total_sub_objectives;

        NGUITools.SetActive(m_display_claimed, m_festival_objective.IsClaimed);
        // A claimed objective always shows as complete and never as incomplete, so these two
        // displays never show together.
        NGUITools.SetActive(m_display_complete, completed_sub_objectives >= total_sub_objectives || m_festival_objective.IsClaimed);
        NGUITools.SetActive(m_display_incomplete, completed_sub_objectives < total_sub_objectives && !m_festival_objective.IsClaimed);
        NGUITools.SetActive(m_display_locked, is_locked);
        // The ready display depends only on the claim state, not on lock or completion.
        NGUITools.SetActive(m_display_ready, !m_festival_objective.IsClaimed);
        NGUITools.SetActive(m_display_unlocked, !is_locked);
    }

    //_Listeners_____________________________________________
    private void add_listeners()
    {
        // Removing first means a second add_listeners call leaves one subscription per handler
        // rather than two.
        remove_listeners();
        PlayerResource.on_currency_festival_changed_event += on_currency_festival_changed_listener;
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
    }

    private void remove_listeners()
    {
        PlayerResource.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
        RewardBase.on_reward_claim_event -= on_reward_claim_listener;
    }

    private void on_currency_festival_changed_listener(PlayerResource player_resource, double delta,
        PlayerResourceSource source)
    {
        // The events are static, so they reach rows that are hidden or not yet populated, and
        // those rows skip the refresh.
        if (gameObject == null || !gameObject.activeInHierarchy || m_festival_objective == null)
        {
            return;
        }

        refresh();
    }

    private void on_reward_claim_listener(RewardBase reward)
    {
        if (!gameObject.activeInHierarchy || m_festival_objective == null)
        {
            return;
        }

        refresh();
    }

    //_Mono_____________________________________________
    void OnDestroy()
    {
        // The static events would otherwise keep calling this component after it is destroyed.
        remove_listeners();
    }

    void Awake()
    {
        add_listeners();
    }
}
