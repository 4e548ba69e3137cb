/*
 * Shows one kingdom row in a scrolling list, with its name, icon, advisor, franchise widgets and
 * an overall gilding bar. populate fills each child franchise widget and adds up the maximum
 * gilded levels as the goal. update_progress then adds up the current levels of the shown
 * franchises. refresh picks one of three displays from progress against the goal and whether the
 * advisor was claimed. A gilded-level event for this kingdom reruns that count and refresh, then
 * animates the bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetScrollableGoldEmpireKingdom : WidgetScrollable
{
	private const float PROGRESS_BAR_FILL_SPEED = 1f;



	[SerializeField]
	private GameObject m_display_claimable;
	[SerializeField]
	private GameObject m_display_unclaimable;
	[SerializeField]
	private GameObject m_display_max;
	[SerializeField]
	private UILabel m_label_kingdom_name;
	[SerializeField]
	private UILabel m_label_progress;
	[SerializeField]
	private UISprite m_progress_bar;
	[SerializeField]
	private WidgetIcon2D m_icon_kingdom;
	[SerializeField]
	private UIGrid m_grid_franchises;
	[SerializeField]
	private WidgetScrollableAdvisor m_widget_advisor;

	private KingdomDefinition m_kingdom;
	private AdvisorBase m_advisor;
	private int m_upgrade_goal;
	private int m_upgrade_progress;
	/// <summary>
	/// Found once from the grid's direct children and kept for later populate calls.
	/// </summary>
	private WidgetGoldEmpireFranchise[] m_widgets_franchise;

	public override ISortable Data
	{
		get { return m_kingdom; }
	}



	public void on_advisor_info_click()
	{
		PopupManager.show<PopupAdvisorInfo>(new object[] { m_advisor, UIShowSource.WidgetScrollableGoldEmpireKingdomButtonAdvisor });
	}

	public void on_advisor_claim_click()
	{
		GoldEmpireManager.claim_advisor(m_kingdom.KingdomType);
		// The advisor is claimed before the reveal popup opens, and refresh then moves the row to
		// its max state.
		PopupManager.show<PopupAdvisorReveal>(new object[] { m_advisor, UIShowSource.WidgetScrollableGoldEmpireKingdomButtonClaim });
		refresh();
	}

	public override void populate(object data)
	{
		m_kingdom = data as KingdomDefinition;
		if (m_kingdom == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		NGUITools.SetActive(gameObject, true);

		if (GameHelperTycoon.is_null_empty(m_widgets_franchise))
		{
			m_widgets_franchise = GameHelper.get_sorted_components_in_direct_children<WidgetGoldEmpireFranchise>(m_grid_franchises);
		}

		UIHelper.set_value(m_label_kingdom_name, m_kingdom.DisplayName);
		m_icon_kingdom.change_sprite(KingdomManager.get_kingdom_sprite_name(m_kingdom.KingdomType));

		m_advisor = GoldEmpireManager.get_advisor(m_kingdom.KingdomType);
		if (m_widget_advisor != null)
		{
			m_widget_advisor.populate(m_advisor);
		}

		m_upgrade_goal = 0;
		IList<BuildingFranchise> franchises = BuildingManager.get_franchises(m_kingdom.KingdomType);
		for (int widget_index = 0; widget_index < m_widgets_franchise.Length; widget_index++)
		{
			// A null franchise hides the widget at that slot.
			BuildingFranchise franchise = franchises.value_or_default(widget_index);
			if (franchise == null)
			{
				m_widgets_franchise[widget_index].populate(null);
			}
			else
			{
				// Franchises never purchased are hidden but still add their maximum level to the
				// goal, so the goal cannot be met until every listed franchise is bought and fully
				// gilded.
				m_widgets_franchise[widget_index].populate(Statistics.get_num_purchases(franchise.FranchiseType) > 0 ? franchise : null);
				m_upgrade_goal += franchise.Definition.MaxGildedLevel;
			}
		}

		update_progress();
		refresh();
	}

	public override void refresh()
	{
		if (m_kingdom == null)
		{
			return;
		}

		UIHelper.set_progress(m_label_progress, m_upgrade_progress, m_upgrade_goal);
		// A goal of zero shows a full bar and, since progress is never below zero, counts as
		// reached.
		m_progress_bar.fillAmount = m_upgrade_goal == 0 ? 1f : (float)m_upgrade_progress / m_upgrade_goal;
		bool advisor_claimed = GoldEmpireManager.has_claimed_advisor(m_kingdom.KingdomType);
		// Exactly one of these three displays is active: unclaimable below the goal, and claimable
		// or max once it is reached, depending on the claim.
		NGUITools.SetActive(m_display_claimable, m_upgrade_progress >= m_upgrade_goal && !advisor_claimed);
		NGUITools.SetActive(m_display_unclaimable, m_upgrade_progress < m_upgrade_goal);
		NGUITools.SetActive(m_display_max, m_upgrade_progress >= m_upgrade_goal && advisor_claimed);
	}

	private IEnumerator fill_progress_bar_coroutine()
	{
		float target_fill_amount = m_upgrade_goal == 0 ? 1f : (float)m_upgrade_progress / m_upgrade_goal;
		while (m_progress_bar.fillAmount < target_fill_amount)
		{
			m_progress_bar.fillAmount = Mathf.Min(target_fill_amount, m_progress_bar.fillAmount + PROGRESS_BAR_FILL_SPEED * Time.deltaTime);
			yield return null;
		}
		m_progress_bar.fillAmount = target_fill_amount;
	}

	private void on_franchise_gilded_level_listener(BuildingFranchise franchise, double cost, int gilded_level)
	{
		// Events are ignored while the row is inactive; populate recounts when it is filled again.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		if (m_kingdom == null || franchise.KingdomType != m_kingdom.KingdomType)
		{
			return;
		}

		update_progress();
		refresh();

		// A running fill is stopped so two coroutines never drive the bar at once.
		StopAllCoroutines();
		StartCoroutine(fill_progress_bar_coroutine());
	}

	private void update_progress()
	{
		m_upgrade_progress = 0;
		for (int widget_index = 0; widget_index < m_widgets_franchise.Length; widget_index++)
		{
			// Each franchise widget is refreshed as the levels are summed; hidden widgets, whose
			// Franchise is null, add nothing.
			m_widgets_franchise[widget_index].refresh();
			if (m_widgets_franchise[widget_index].Franchise != null)
			{
				m_upgrade_progress += m_widgets_franchise[widget_index].Franchise.GildedLevel;
			}
		}
	}

	private void Awake()
	{
		BuildingFranchise.on_franchise_gilded_level_event += on_franchise_gilded_level_listener;
	}

	private void OnDestroy()
	{
		// Removes the handler added in Awake.
		BuildingFranchise.on_franchise_gilded_level_event -= on_franchise_gilded_level_listener;
	}
}
