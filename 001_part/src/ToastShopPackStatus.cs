/*
 * Shows a countdown to the next shop pack refresh and opens the shop on the tier-one premium pack
 * when clicked. It can appear once per setup after the session has run for the configured delay.
 * It can appear again after the player leaves the shop, but only once the pack refresh time
 * recorded on leaving has passed. setup, the shop dismiss listener and the end of the dismiss
 * tweens all store that refresh time as the current time plus the manager's remaining seconds.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Toast used to show the time remaining until the packs in the shop refresh.
/// </summary>
public class ToastShopPackStatus : ToastBase
{
	private readonly string SAVE_KEY_TIME_DISMISSED = "ToastShopPackStatus::TimeDismissed";

	[SerializeField] private UILabel m_label_timer;

	private bool m_shop_viewed;
	private bool m_new_session;
	/// <summary>
	/// Starts at Double.MaxValue so the time comparison in is_relevant cannot pass until a real
	/// refresh time is stored.
	/// </summary>
	private double m_time_new_products = Double.MaxValue;

	
	// MAIN METHODS --------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();
		ScreenManager.show<ScreenShop>("CurrencyPremiumPackTierOne", UIShowSource.ToastShopPackStatus);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if (!ABVariables.SHOP_TOAST_PACK_STATUS_AVAILABLE.Value ||
		    ABVariables.SHOP_TOAST_PACK_STATUS_REQUIRED_LEVEL.Value > PlayerManager.Level)
		{
			return false;
		}

		if (!ProductManager.IsCurrencyPremiumPackAvailable)
			return false;

		// Once the shop has been viewed, this check alone decides the result, ahead of the running
		// on time and the session delay.
		if (m_shop_viewed)
			return (Main.CurrentTime > m_time_new_products);

		if (m_remaining_wait > 0f)
			return true;

		return (m_new_session && Main.SecondsCurrentSession >= ABVariables.SHOP_TOAST_PACK_STATUS_DELAY_TIME.Value);
	}

	public override void setup()
	{
		base.setup();
		m_new_session = true;
		m_shop_viewed = false;
		m_time_new_products = (ProductManager.SecondsRemainingPacks + Main.CurrentTime);
	}

	public override void add_listeners()
	{
		base.add_listeners();
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}

	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_SHOP_PACK_STATUS.Value;
	}

	protected override void on_show_tweens_finished()
	{
		base.on_show_tweens_finished();
		m_remaining_wait = ABVariables.SHOP_TOAST_PACK_STATUS_TIME_ON.Value;
		StartCoroutine(waiting_coroutine());
	}

	protected override void on_dismiss_tweens_finished()
	{
		base.on_dismiss_tweens_finished();
		// Clearing the flag limits the session-delay path to one showing per setup.
		m_new_session = false;
		m_time_new_products = (ProductManager.SecondsRemainingPacks + Main.CurrentTime);
	}

	protected override IEnumerator on_wait()
	{
		// The label is refreshed with the live remaining seconds each time on_wait runs, and again
		// on enable below, so it is not stale when the toast appears.
		UIHelper.set_timer(m_label_timer, ProductManager.SecondsRemainingPacks);
		yield break;
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (!(screen is ScreenShop))
			return;

		m_shop_viewed = true;
		m_time_new_products = (ProductManager.SecondsRemainingPacks + Main.CurrentTime);
	}

	private void OnEnable()
	{
		UIHelper.set_timer(m_label_timer, ProductManager.SecondsRemainingPacks);
	}
}
