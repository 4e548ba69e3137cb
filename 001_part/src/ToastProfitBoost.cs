/*
 * Shows the profit boost state for the active lineage as a toast: whether a boost is running,
 * whether it is about to expire, the bonus tier, the multiplier and a countdown. show and every
 * profit boost or bonus event call refresh, which re-reads the remaining seconds, redraws all
 * displays and restarts timer_coroutine. The coroutine counts m_seconds down locally in
 * half-second steps, redrawing on each step, and re-reads the manager when its local count runs
 * out. The unpause listener also re-reads the time so a pause does not leave the count stale.
 * Clicking opens the profit boost popup.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Toast used to display profit boost status.
/// </summary>
public class ToastProfitBoost : ToastBase
{
	[SerializeField] private WidgetStarRarity[] m_widget_star_rarity;
	[SerializeField] private GameObject[] m_display_default;
	[SerializeField] private GameObject[] m_display_video;
	[SerializeField] private GameObject[] m_display_active;
	[SerializeField] private GameObject[] m_display_inactive;
	[SerializeField] private GameObject[] m_display_warning;
	[SerializeField] private GameObject[] m_display_none;
	[SerializeField] private GameObject[] m_display_bronze;
	[SerializeField] private GameObject[] m_display_silver;
	[SerializeField] private GameObject[] m_display_gold;
	[SerializeField] private GameObject[] m_display_platinum;
	[SerializeField] private UILabel[] m_label_multiplier;
	[SerializeField] private UILabel[] m_label_timer;

	private Coroutine m_timer_coroutine;
	/// <summary>
	/// Local countdown of the active lineage's remaining boost time, reset from ProfitBoostManager
	/// by fetch_seconds and lowered by timer_coroutine between fetches.
	/// </summary>
	private double m_seconds;

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();
		PopupManager.show<PopupProfitBoost>(UIShowSource.ToastProfitBoost);
	}

	public override void show()
	{
		base.show();
		// The video layout follows an A/B flag. The default layout is turned on only when no video
		// object is active after this line, so these two lines must stay in this order.
		NGUITools.SetActive(m_display_video, ABVariables.PROFIT_BOOST_TOAST_VIDEO_LAYOUT.Value);
		NGUITools.SetActive(m_display_default, !GameHelperTycoon.is_any_active(m_display_video, false));
		refresh();
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		// The toast stays hidden until the highest unlocked Earth kingdom has an enum value above
		// zero.
		return (int) KingdomManager.get_max_kingdom_unlocked(LineageType.Earth) > 0;
	}

	public override void add_listeners()
	{
		base.add_listeners();
		Main.on_game_unpause_event += on_game_unpause_listener;
		ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_expired_event += on_profit_boost_expired_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event += on_profit_boost_upgraded_listener;
		ProfitBoostManager.on_profit_boost_bonus_available_event += on_profit_boost_bonus_activated_listener;
		ProfitBoostManager.on_profit_boost_bonus_expired_event += on_profit_boost_bonus_expired_listener;
	}

	private void fetch_seconds()
	{
		m_seconds = ProfitBoostManager.get_seconds_remaining(KingdomManager.ActiveLineage);
	}

	private void refresh()
	{
		fetch_seconds();
		refresh_displays();

		// Stopping the running timer before starting another keeps a single countdown lowering
		// m_seconds. A coroutine is started only while the object is active in the hierarchy.
		if (m_timer_coroutine != null)
			StopCoroutine(m_timer_coroutine);

		if (gameObject.activeInHierarchy)
			m_timer_coroutine = StartCoroutine(timer_coroutine());
	}

	private void refresh_displays()
	{
		ProfitBoostBonus.State bonus_state = ProfitBoostManager.get_bonus_state(KingdomManager.ActiveLineage);
		// A bonus tier is shown only while the bonus state is Invalid or Available. Any other
		// state falls back to TierType.None.
		bool bonus_relevant = bonus_state == ProfitBoostBonus.State.Invalid ||
							  bonus_state == ProfitBoostBonus.State.Available;

		NGUITools.SetActive(m_display_warning, ProfitBoostManager.is_expiring(KingdomManager.ActiveLineage));
		NGUITools.SetActive(m_display_active, m_seconds > 0d);
		NGUITools.SetActive(m_display_inactive, m_seconds <= 0d);
		NGUITools.SetActive(m_display_none, false);
		NGUITools.SetActive(m_display_bronze, false);
		NGUITools.SetActive(m_display_silver, false);
		NGUITools.SetActive(m_display_gold, false);
		NGUITools.SetActive(m_display_platinum, false);

		// Because tier_type is None whenever bonus_relevant is false, reaching any tier case below
		// implies bonus_relevant is true. All tier displays were switched off above, so only the
		// chosen one ends up on.
		TierType tier_type = (bonus_relevant && ProfitBoostManager.ProfitBoostBonus != null) ? ProfitBoostManager.ProfitBoostBonus.TierType : TierType.None;

		switch (tier_type)
		{
			case TierType.None:
				NGUITools.SetActive(m_display_none, true);
				break;
			case TierType.Bronze:
				NGUITools.SetActive(m_display_bronze, bonus_relevant);
				break;
			case TierType.Silver:
				NGUITools.SetActive(m_display_silver, bonus_relevant);
				break;
			case TierType.Gold:
				NGUITools.SetActive(m_display_gold, bonus_relevant);
				break;
			case TierType.Platinum:
				NGUITools.SetActive(m_display_platinum, bonus_relevant);
				break;
		}

		UIHelper.set_timer(m_label_timer, m_seconds);
		UIHelper.set_loc(m_label_multiplier, "LABEL_PROFIT_MULTIPLIER",
			StringDefinitions.double_to_string(ProfitBoostManager.get_multiplier(KingdomManager.ActiveLineage, true), 2, true));

		// The star widgets get the same tier, so they receive None whenever no bonus tier is
		// shown.
		for (int i = 0; i < m_widget_star_rarity.Length; i++)
			m_widget_star_rarity[i].populate(tier_type);
	}

	// TIMER
	private IEnumerator timer_coroutine()
	{
		fetch_seconds();
	
		// Example: with 1.2 seconds fetched, the loop draws 0.7, then 0.2, then -0.3. At that
		// point the manager is asked again, and if the boost was extended the loop continues with
		// the new value.
		while (m_seconds > 0d)
		{
			m_seconds -= 0.5d;
			refresh_displays();

			yield return UIManager.WAIT_FOR_TIMER;

			if (m_seconds <= 0d)
				fetch_seconds();
		}

		UIHelper.set_value(m_label_timer, "0:00");
		yield return UIManager.WAIT_FOR_TIMER;

		// The handle is cleared before refresh so refresh does not stop this coroutine while it is
		// still running. refresh then starts a new one, which repeats this end sequence each wait
		// step while no boost time remains.
		m_timer_coroutine = null;
		refresh();
	}

	// SIGNALS --------------------------------------------------------------------------------------------------------

	// When the game unpauses.
	private void on_game_unpause_listener()
	{
		fetch_seconds();
	}

	// When a Profit Boost is activated.
	private void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
	{
		refresh();
	}

	// When a Profit Boost has expired.
	private void on_profit_boost_expired_listener(LineageType lineage_type)
	{
		refresh();
	}

	// When a Profit Boost has been upgraded.
	private void on_profit_boost_upgraded_listener(LineageType lineage_type)
	{
		refresh();
	}

	// When a Profit Boost Bonus has been activated.
	private void on_profit_boost_bonus_activated_listener()
	{
		refresh();
	}

	// When a Profit Boost Bonus has expired.
	private void on_profit_boost_bonus_expired_listener()
	{
		refresh();
	}

	private void OnDisable()
	{
		// Unity stops coroutines when the object is disabled, so the handle is dropped rather than
		// left pointing at a stopped coroutine.
		m_timer_coroutine = null;
	}
}
