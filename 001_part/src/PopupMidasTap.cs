/*
 * Shows the Midas tap upgrade: the current tier, its multiplier, the price of the next tier, and a
 * buy, upgrade or maxed-out display. refresh fills in these values on show and after each
 * purchase. purchase finalizes the product and sets m_was_purchased so that refresh leaves the old
 * numbers in place. purchase_coroutine then animates the tier and multiplier changing to their new
 * values.
 */
using UnityEngine;
using System;
using System.Collections;

public class PopupMidasTap : PopupBase
{
	[SerializeField] private GameObject m_display_buy;
	[SerializeField] private GameObject m_display_tier_new;
	[SerializeField] private GameObject m_display_maxed_out;
	[SerializeField] private GameObject m_display_upgrade;
	
	[SerializeField] private UIButton m_button_purchase;
	[SerializeField] private UILabel m_label_tier;
	[SerializeField] private UILabel m_label_tier_new;
	[SerializeField] private UILabel m_label_multiplier;
	[SerializeField] private UILabel m_label_multiplier_delta;
	[SerializeField] private UILabel m_label_price;
	[SerializeField] private UITweener[] m_tweens_tier_new_in;
	[SerializeField] private UITweener[] m_tweens_tier_new_out;
	[SerializeField] private UITweener[] m_tweens_multiplier;
	[SerializeField] private float m_multiplier_delay;
	
	protected ProductShopMidasTap m_product;
	/// <summary>
	/// This stays true from purchase until purchase_coroutine starts. While it is true, refresh
	/// does not rewrite the tier and multiplier labels.
	/// </summary>
	protected bool m_was_purchased;
	
	public static event Action on_purchase_click_event;
	
	/// <summary>
	/// If the player cannot afford the upgrade, this shows the not-enough-currency popup and closes
	/// itself. Prices of 30 or more go through a premium confirmation first. Cheaper upgrades are
	/// bought at once and their animation starts right away.
	/// </summary>
	public void on_purchase_click()
	{
		if(!PlayerResourceManager.has_amount(m_product.Price))
		{
			PopupManager.show<PopupNotEnoughCurrencyPremium>(m_product.Price, UIShowSource.PopupMidasTapButtonBuy);
			dismiss();
			return;
		}
		
		if(m_product.Price.Amount >= 30)
		{
			PopupManager.show<PopupConfirmationPremium>(m_product.ConfirmTitle, m_product.ConfirmDescription00, m_product.ConfirmDescription01, UIShowSource.PopupMidasTapButtonBuy);
			// On this path the animation does not start here. on_show_tweens_complete starts it
			// when this popup is shown again with m_was_purchased already set.
			PopupConfirmationPremium.OnConfirm	= purchase;
		}
		else
		{
			purchase();
			StartCoroutine(purchase_coroutine());
		}
	}
	
	protected override void on_show_start()
	{
		base.on_show_start();
		
		m_product	= ProductManager.get_product(ProductShop.ProductVariantShop.MidasTap) as ProductShopMidasTap;
		
		NGUITools.SetActive(m_display_tier_new, false);
		
		refresh();
	}

	protected override void on_show_tweens_complete()
	{
		base.on_show_tweens_complete();

		if(m_was_purchased)
		{
			StartCoroutine(purchase_coroutine());
		}
	}
	
	protected override void purchase()
	{
		m_product.finalize_purchase(ProductSource.Interstitial, false, false);
		m_was_purchased = true;

		refresh();

		if(on_purchase_click_event != null)
		{
			on_purchase_click_event();
		}
	}
	
	private void refresh()
	{
		// Inactive popups are not refreshed.
		if(!gameObject.activeSelf)
		{
			return;
		}
		
		// if we're max currently, don't raise the tier to the next value.
		
		bool is_max			= TapManager.MidasTierCurrent >= TapManager.MidasTierMax;
		m_button_purchase.IsAvailable = !is_max;
		
		NGUITools.SetActive(m_display_maxed_out, is_max);
		// The buy display shows when the tier is maxed or has never been bought (tier below 0);
		// the upgrade display shows otherwise.
		NGUITools.SetActive(m_display_buy, is_max || TapManager.MidasTierCurrent < 0);
		NGUITools.SetActive(m_display_upgrade, !is_max && TapManager.MidasTierCurrent >= 0);
		
		// next tier cost.
		
		double price_premium	= TapManager.get_midas_tap_price(TapManager.MidasTierNext);
		UIHelper.set_value(m_label_price, price_premium, 2, true);
		
		// if we've already purchased this upgrade, don't revert the numbers
		// unless we're done scrubbing it. the raise-up sequence is run as a
		// coroutine in later sections.
		
		if(!m_was_purchased)
		{
			// A current tier of -1 is shown as level 1, with the next coefficient as its
			// multiplier. Tier 0 also shows level 1, with the current coefficient.
			int display_tier				= TapManager.MidasTierCurrent >= 0 ? TapManager.MidasTierCurrent : 0;
			double multipler_current		= TapManager.MidasTierCurrent >= 0 ? TapManager.MidasTapCoefficient : TapManager.MidasTapCoefficientNext;
			
			UIHelper.set_loc(m_label_tier, "LABEL_LVL", display_tier + 1);
			UIHelper.set_loc(m_label_multiplier, "LABEL_MIDAS_TAP_COEFFICIENT", StringDefinitions.double_to_string(multipler_current, 2, true));

			double delta					= TapManager.MidasTapCoefficientNext - TapManager.MidasTapCoefficient;
            // The delta is shown with up to one decimal place, e.g. "+2.5".
            UIHelper.set_value(m_label_multiplier_delta, "+" + StringDefinitions.double_to_string(delta, 1, true));
        }
	}
	
	private IEnumerator purchase_coroutine()
	{
		// Clearing the flag first lets later refresh calls update the labels normally.
		m_was_purchased	= false;

		// setup display.

		NGUITools.SetActive(m_display_tier_new, true);
		UIHelper.set_loc(m_label_tier_new, "LABEL_LVL", TapManager.MidasTierCurrent + 1);
		
		if(TapManager.MidasTierCurrent < TapManager.MidasTierMax)
		{
			double delta				= TapManager.MidasTapCoefficientNext - TapManager.MidasTapCoefficient;
			UIHelper.set_value(m_label_multiplier_delta, "+" + StringDefinitions.double_to_string(delta, 1, true));
		}

		// setup sequence.
		
		UIHelper.play(m_tweens_multiplier, true);
		UITweener final_tween	= UIHelper.play(m_tweens_tier_new_in, true);

		yield return new WaitForSeconds(m_multiplier_delay);
		
		// update multiplier value.

		UIHelper.set_loc(m_label_multiplier, "LABEL_MIDAS_TAP_COEFFICIENT", StringDefinitions.double_to_string(TapManager.MidasTapCoefficient, 2, true));
		
		// This waits for the remainder of the final tween, so the tier label changes at its end.
		// For example, with a 1.0 second tween and a 0.4 second delay, the multiplier changes at
		// 0.4 seconds and the tier at 1.0.
		yield return new WaitForSeconds(UIHelper.get_duration(final_tween) - m_multiplier_delay);
		
		// update tier value.
		
		UIHelper.set_loc(m_label_tier, "LABEL_LVL", TapManager.MidasTierCurrent + 1);

		// tween must play after value update to de-syncronize display.

		UIHelper.play(m_tweens_tier_new_out, true);
	}
}
