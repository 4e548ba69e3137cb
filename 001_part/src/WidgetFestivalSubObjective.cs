/*
 * Shows one reward tier of a festival objective: its goal, progress, reward, a set of state
 * displays and a claim button. populate binds the objective and the tier, then calls refresh,
 * which reads the tier's progress and the player's festival currency. A listener added in Awake
 * also refreshes on every festival currency change while the object is active. A claim runs as a
 * coroutine that locks the festival screen's input, waits for the reward flyoff, claims the reward
 * and unlocks the input. m_coroutine_claim blocks a second claim and pauses refresh until the
 * first claim ends.
 */
using UnityEngine;
using System.Collections;

public class WidgetFestivalSubObjective : MonoBehaviour
{
	[SerializeField] private GameObject m_display_claimed;
	[SerializeField] private GameObject m_display_complete;
	[SerializeField] private GameObject m_display_incomplete;
	[SerializeField] private GameObject m_display_locked;
	[SerializeField] private GameObject m_display_ready;
	[SerializeField] private GameObject m_display_unlocked;
	[SerializeField] private UILabel m_label_goal;
	[SerializeField] private UILabel m_label_progress;
	[SerializeField] private UILabel m_label_reward_name;
	[SerializeField] private UISprite m_progress_bar;
	[SerializeField] private WidgetReward m_widget_reward;

	private FestivalObjective m_festival_objective;
	private FestivalObjective.SubObjective m_sub_objective;
	/// <summary>
	/// Non-null only while a claim runs; on_claim_click and refresh check it, and populate stops
	/// it.
	/// </summary>
	private Coroutine m_coroutine_claim;

	//public
	public void on_claim_click()
	{
		if(m_coroutine_claim != null)
		{
			return;
		}

		m_coroutine_claim = StartCoroutine(claim_coroutine());
	}

	public void populate(FestivalObjective objective, FestivalObjective.SubObjective sub_objective)
	{
		m_festival_objective = objective;
		m_sub_objective = sub_objective;
		if(m_festival_objective == null || m_sub_objective == null)
		{
			NGUITools.SetActive(this.gameObject, false);
			return;
		}

		NGUITools.SetActive(this.gameObject, true);

		// Repopulating cancels an unfinished claim so it cannot finish against the new
		// sub-objective, and releases the screen input the claim locked.
		if(m_coroutine_claim != null)
		{
			StopCoroutine(m_coroutine_claim);
			ScreenManager.toggle_input_top_screen(this, true);
		}

		UIHelper.set_loc(m_label_goal, "PHRASE_COLLECT", StringDefinitions.build_string(FestivalManager.ActiveCurrencyFestival, m_sub_objective.Goal, 0, 2, true));
		UIHelper.set_value(m_label_reward_name, m_sub_objective.Reward.DisplayName);

		m_widget_reward.populate(m_sub_objective.Reward);
		m_coroutine_claim = null;

		refresh();
	}

	public void refresh()
	{
		if(m_sub_objective == null || m_coroutine_claim != null)
		{
			return;
		}

		double goal = m_sub_objective.Goal;
		// Progress is stored as a fraction of the goal, so it is scaled here; for example, 0.25 of
		// a goal of 400 gives 100, shown against 400.
		double progress = m_sub_objective.Progress * goal;
		// The tier is locked while the objective's requirement exceeds the currency held, for
		// example a requirement of 500 with 300 held.
		bool locked = m_festival_objective.Requirement > PlayerResourceManager.get_amount(FestivalManager.ActiveCurrencyFestival);

		UIHelper.set_progress(m_label_progress, progress, goal);
		// A zero goal would divide by zero, so it shows a full bar instead.
		m_progress_bar.fillAmount = goal == 0 ? 1f : ((float)progress / (float)goal);

		NGUITools.SetActive(m_display_claimed, m_sub_objective.IsClaimed);
		NGUITools.SetActive(m_display_complete, progress >= goal || m_sub_objective.IsClaimed);
		NGUITools.SetActive(m_display_incomplete, progress < goal && !m_sub_objective.IsClaimed);
		NGUITools.SetActive(m_display_locked, locked);
		NGUITools.SetActive(m_display_ready, !m_sub_objective.IsClaimed);
		NGUITools.SetActive(m_display_unlocked, !locked);
	}

	//private
	private void add_listeners()
	{
		// Removing the handler first keeps it from being added twice if this runs again.
		remove_listeners();

		PlayerResource.on_currency_festival_changed_event += on_currency_festival_changed_listener;
	}

	private void remove_listeners()
	{
		PlayerResource.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
	}

	private IEnumerator claim_coroutine()
	{
		if(m_sub_objective == null)
		{
			yield break;
		}

		// Only player resource rewards can be claimed here; any other reward kind ends the
		// coroutine before the input is locked.
		RewardPlayerResource reward = m_sub_objective.Reward as RewardPlayerResource;
		if(reward == null)
		{
			yield break;
		}

		ScreenFestivalObjectives screen = ScreenManager.get<ScreenFestivalObjectives>();
		if(screen == null)
		{
			yield break;
		}

		screen.disable_input(this);
		// The claim waits for the delay returned by the flyoff call, and the flyoffs start from
		// the reward widget.
		float delay = FlyoffManager.show_player_resource_flyoffs(this, reward.PlayerResourceDelta, 0f, m_widget_reward.transform);
		yield return new WaitForSeconds(delay);
		reward.claim();
		screen.enable_input(this);

		m_coroutine_claim = null;

		// Called only after the handle is cleared, otherwise refresh would return early; it also
		// makes up for the refreshes skipped during the claim.
		refresh();
	}

	//events
	private void on_currency_festival_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		if(this.gameObject == null || !this.gameObject.activeInHierarchy || m_sub_objective == null)
		{
			return;
		}

		refresh();
	}

	//mono
	private void OnDestroy()
	{
		remove_listeners();
	}
	
	private void OnDisable()
	{
		// Disabling stops the claim coroutine, so the screen input it locked is released and the
		// handle is cleared to allow new claims.
		if(m_coroutine_claim != null)
		{
			ScreenManager.toggle_input_top_screen(this, true);
		}
		m_coroutine_claim = null;
	}
	
	private void Awake()
	{
		add_listeners();
	}
}
