/*
 * Walks the player through a multi-upgrade of 15 levels on the map after the TutorialPrestige11
 * step is dismissed. The static register hooks the tutorial dismiss event and, once the map socket
 * at index 0 exists, unsubscribes and shows this step. While shown, add_listeners and
 * on_dismiss_start attach and detach the upgrade and popup handlers as a pair. Upgrades made in
 * multi-upgrade mode accumulate in m_counter. Update dismisses the step whenever the
 * FireworkFoundry's 15-upgrade info turns invalid or hits a milestone before TutorialMilestone01
 * is done.
 */
using System;
using UnityEngine;

public class TutorialPrestige12 : TutorialInteractionHighlight
{
	// SERIALIZED FIELDS
	[SerializeField] private GameObject m_display_multiplier;
	[SerializeField] private UILabel m_label_profit_multiplier;

	// DATA MEMBERS
	private const int UPGRADE_COUNT = 15;
	/// <summary>
	/// Running total of upgrade counts seen while multi-upgrade is active; reaching UPGRADE_COUNT
	/// ends the step.
	/// </summary>
	private int m_counter;

	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialPrestige12>()) return;
		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (TutorialManager.FocusMapSocket.is_index_valid(0))
		{
			TutorialManager.FocusMapSocket[0].toggle_widgets(true);
		}

		// Set multiplier
		var multiplier = PlayerManager.get_prestige_income_bonus(LineageType.Earth) * Math.Max(1d, PerkManager.get_total_value(PerkType.Income, LineageType.Earth));
		// multiplier is the Earth prestige income bonus times the Earth income perk total, floored
		// at 1 so a perk total below 1 cannot shrink it: a bonus of 2 with perks of 0.5 gives 2,
		// and with perks of 3 gives 6.
		var msg_multiplier = StringDefinitions.build_percent(multiplier);
		UIHelper.set_loc(m_label_profit_multiplier, "PHRASE_PROFIT_MULTIPLIER", msg_multiplier);
		NGUITools.SetActive(m_display_multiplier, true);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
		PopupBase.on_popup_show_event -= on_popup_show_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		return TutorialManager.fetch_socket_transform(index);
	}

	private void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		if (!WidgetMapBuildingInfo.IsMultiUpgradeActive) return;

		// Count is added rather than 1, so a multi-upgrade of 10 followed by one of 5 reaches 15
		// and dismisses.
		m_counter += upgrade_info.Count;
		if (m_counter < UPGRADE_COUNT) return;

		dismiss();
	}

	void on_popup_show_listener(PopupBase popup)
	{
		dismiss();
	}

	void Update()
	{
		// Upgrade 15
		var franchise = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
		var upgrade_info = franchise.get_upgrade_info(UPGRADE_COUNT);
		// Checked every frame: an invalid 15-upgrade info, or a milestone reached while
		// TutorialMilestone01 is incomplete, ends this step at once.
		if (!upgrade_info.IsValid) dismiss();
		else if (upgrade_info.IsMilestone && !TutorialManager.is_complete<TutorialMilestone01>())
		{ dismiss(); }
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialPrestige11)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		// Wait for map socket to expand
		if (!TutorialManager.FocusMapSocket.is_index_valid(0)) return;

		// Returning early above keeps the dismiss listener attached, so a later TutorialPrestige11
		// dismissal can retry; only a passing check detaches it before showing.
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialPrestige12>();
	}
}
