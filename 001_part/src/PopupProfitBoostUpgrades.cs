/*
 * Upgrades popup that sells a longer duration or a higher multiplier for the active lineage's
 * profit boost. Each click reads the upgrade price: cheap upgrades buy at once, and dearer ones
 * first open PopupConfirmationPremium with the matching confirm method as OnConfirm. A confirm
 * method refreshes, charges the price, applies the upgrade, starts that upgrade's tween, and
 * schedules another refresh after m_refresh_delay. refresh cancels any such pending call, resets
 * both tweens and rewrites every label from ProfitBoostManager.
 */
using UnityEngine;

public class PopupProfitBoostUpgrades : PopupBase
{
	#region Fields
	[SerializeField] GameObject m_background_multiplier;
	[SerializeField] GameObject m_background_multiplier_duration;

	[SerializeField] UIButton m_button_duration;
	[SerializeField] UIButton m_button_multiplier;

	[SerializeField] UILabel m_label_duration_current;
	[SerializeField] UILabel m_label_duration_next;
	[SerializeField] UILabel m_label_duration_price;
	[SerializeField] UILabel m_label_multiplier_current;
	[SerializeField] UILabel m_label_multiplier_next;
	[SerializeField] UILabel m_label_multiplier_price;

	[SerializeField] GameObject m_display_duration;
	[SerializeField] GameObject m_display_duration_max;
	[SerializeField] GameObject m_display_multiplier_max;

	[SerializeField] TweenController m_tween_controller_duration;
	[SerializeField] TweenController m_tween_controller_multiplier;

	[SerializeField] float m_refresh_delay;

	/// <summary>
	/// Delayed refresh scheduled by a confirm method; refresh stops it before rebuilding.
	/// </summary>
	Coroutine m_coroutine_refresh;
	#endregion

	#region Methods
	public void on_upgrade_duration_click()
	{
		var lineage_type = KingdomManager.ActiveLineage;
		var upgrade      = ProfitBoostManager.get_duration_upgrade_price(lineage_type);

		// Prices under 30 skip confirmation: for example, 25 buys straight away, while 30 or more
		// opens PopupConfirmationPremium first.
		if (upgrade.Amount < 30.0)
		{
			on_confirm_duration();
			return;
		}

		var new_duration      = StringDefinitions.build_timer(ProfitBoostManager.get_duration_next(lineage_type));
		var description       = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_DURATION_00", StringDefinitions.build_string(upgrade));
		var description_extra = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_DURATION_01", new_duration);

		PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_CONFIRM_PURCHASE_PROFIT_BOOST_DURATION"), description, description_extra, UIShowSource.PopupProfitBoostUpgradesButtonDuration);

		// The callback goes on the static OnConfirm after the popup is shown.
		PopupConfirmationPremium.OnConfirm = on_confirm_duration;
	}

	public void on_upgrade_multiplier_click()
	{
		var lineage_type = KingdomManager.ActiveLineage;
		var upgrade      = ProfitBoostManager.get_multiplier_upgrade_price(lineage_type);

		// Uses the same 30 threshold as the duration upgrade.
		if (upgrade.Amount < 30.0)
		{
			on_confirm_multiplier();
			return;
		}

		var new_multiplier    = StringDefinitions.double_to_string(ProfitBoostManager.get_multiplier_next(lineage_type), 2, true);
		var description       = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_MULTIPLIER_00", StringDefinitions.build_string(upgrade));
		var description_extra = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_MULTIPLIER_01", new_multiplier);

		PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_CONFIRM_PURCHASE_PROFIT_BOOST_MULTIPLIER"), description, description_extra, UIShowSource.PopupProfitBoostUpgradesButtonMultiplier);

		PopupConfirmationPremium.OnConfirm = on_confirm_multiplier;
	}
	#endregion

	#region Overrides
	protected override void on_show_start()
	{
		base.on_show_start();

		refresh();
	}

	protected void refresh()
	{
		if (m_coroutine_refresh != null)
			StopCoroutine(m_coroutine_refresh);

		// Cleared even when nothing was running, so later checks see no pending refresh.
		m_coroutine_refresh = null;

		var lineage_type                  = KingdomManager.ActiveLineage;
		var is_upgrade_duration_enabled   = ABVariables.PROFIT_BOOST_UPGRADE_DURATION_ENABLED.Value;
		var is_upgrade_duration_max       = ProfitBoostManager.is_upgrade_duration_max(lineage_type);
		var is_upgrade_multiplier_max     = ProfitBoostManager.is_upgrade_multiplier_max(lineage_type);

		// When the duration upgrade's A/B flag is off, only the multiplier background is shown and
		// the duration section is hidden.
		m_background_multiplier_duration.NGUITools_SetActive(is_upgrade_duration_enabled);
		m_background_multiplier.NGUITools_SetActive(!is_upgrade_duration_enabled);
		m_display_duration.NGUITools_SetActive(is_upgrade_duration_enabled);
		m_display_duration_max.NGUITools_SetActive(is_upgrade_duration_max);
		m_display_multiplier_max.NGUITools_SetActive(is_upgrade_multiplier_max);

		// A maxed upgrade keeps its button visible but unavailable, next to its max display.
		m_button_duration.IsAvailable   = !is_upgrade_duration_max;
		m_button_multiplier.IsAvailable = !is_upgrade_multiplier_max;

		// Because refresh resets both tweens, the refresh after an upgrade waits m_refresh_delay
		// so the tween started by the confirm method can play first.
		m_tween_controller_duration.reset();
		m_tween_controller_multiplier.reset();

		UIHelper.set_value(m_label_duration_current,   StringDefinitions.build_timer(ProfitBoostManager.get_duration(lineage_type)));
		UIHelper.set_value(m_label_duration_next,      StringDefinitions.build_timer(ProfitBoostManager.get_duration_next(lineage_type)));
		UIHelper.set_value(m_label_duration_price,     ProfitBoostManager.get_duration_upgrade_price(lineage_type).Amount, 2, true);
		// Passes false to get_multiplier for the current value and appends an x.
		UIHelper.set_value(m_label_multiplier_current, StringDefinitions.double_to_string(ProfitBoostManager.get_multiplier(lineage_type, false), 2, true) + "x");
		UIHelper.set_value(m_label_multiplier_next,    StringDefinitions.double_to_string(ProfitBoostManager.get_multiplier_next(lineage_type), 2, true) + "x");
		UIHelper.set_value(m_label_multiplier_price,   ProfitBoostManager.get_multiplier_upgrade_price(lineage_type).Amount,    2, true);
	}

	/// <summary>
	/// Refreshing first cancels any pending delayed refresh and resets the tweens. If payment
	/// fails, the not-enough-currency popup opens and nothing is upgraded.
	/// </summary>
	void on_confirm_duration()
	{
		refresh();

		var lineage_type = KingdomManager.ActiveLineage;
		var price        = ProfitBoostManager.get_duration_upgrade_price(lineage_type);

		if (!PlayerResourceManager.remove_amount(price, PlayerResourceSource.ProfitBoostUpgradeDuration))
		{
			PopupManager.show<PopupNotEnoughCurrencyPremium>(price, UIShowSource.PopupProfitBoostUpgradesButtonDuration);
			return;
		}

		ProfitBoostManager.upgrade_duration(lineage_type);

		m_tween_controller_duration.enabled = true;
		m_coroutine_refresh = GameHelper.wait_to_call(this, refresh, m_refresh_delay);
	}

	/// <summary>
	/// Follows the same order as on_confirm_duration, using the multiplier price, upgrade and
	/// tween.
	/// </summary>
	void on_confirm_multiplier()
	{
		refresh();

		var lineage_type  = KingdomManager.ActiveLineage;
		var price         = ProfitBoostManager.get_multiplier_upgrade_price(lineage_type);

		if (!PlayerResourceManager.remove_amount(price, PlayerResourceSource.ProfitBoostUpgradeMultiplier))
		{
			PopupManager.show<PopupNotEnoughCurrencyPremium>(price, UIShowSource.PopupProfitBoostUpgradesButtonMultiplier);
			return;
		}

		ProfitBoostManager.upgrade_multiplier(lineage_type);

		m_tween_controller_multiplier.enabled = true;
		m_coroutine_refresh = GameHelper.wait_to_call(this, refresh, m_refresh_delay);
	}
	#endregion
}
