/*
 * Shows one randomly chosen shop special offer as a toast and opens the shop on that offer's
 * variant when clicked. is_relevant checks A/B flags, player level, premium pack availability and
 * a cooldown since the last dismissal stored in the save system. It then requires either a
 * milestone count or a visible kingdom house that is not yet upgradable. show picks an offer by
 * weight and shifts the weights so the picked offer gains and the others lose. After the show
 * tweens finish the toast waits for the configured on time, and on_wait records the dismissal time
 * once that wait has run out.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Toast used to show a shop special offer.
/// </summary>
public class ToastShopOffer : ToastBase
{
	private readonly string SAVE_KEY_TIME_DISMISSED = "ToastShopOffer::TimeDismissed";

	[SerializeField] private int m_milestone_count;
	/// <summary>
	/// Amount added to the shown offer's weight and taken from every other offer's weight on each
	/// show.
	/// </summary>
	[SerializeField] private int m_weight_delta;
	[SerializeField] private ShopOffer[] m_offers;

	private ShopOffer m_active_offer;

	// ================================================================================================================
	// ACCESSORS --------------------------------------------------------------------------------------------------------

	private double TimeDismissed
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
	}

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();

		TimeDismissed = Main.CurrentTime;

		ScreenManager.show<ScreenShop>(m_active_offer.ProductShopVariant, UIShowSource.ToastShopOffer);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if(!ABVariables.SHOP_TOAST_OFFER_AVAILABLE.Value || ABVariables.SHOP_TOAST_OFFER_REQUIRED_LEVEL.Value > PlayerManager.Level)
			return false;

		// A toast already counting its on time stays relevant, so the checks below cannot hide it
		// mid-display.
		if (m_remaining_wait > 0f)
			return true;

		if (!ProductManager.IsCurrencyPremiumPackAvailable)
			return false;

		// Zero means no dismissal has been saved yet. The current time is stored and false is
		// returned, so the first appearance waits a full off period.
		if(TimeDismissed == 0d)
		{
			TimeDismissed = Main.CurrentTime;
			return false;
		}

		if ((Main.CurrentTime - TimeDismissed) < ABVariables.SHOP_TOAST_OFFER_TIME_OFF.Value)
			return false;

		// Past the milestone threshold the toast is relevant regardless of the house. Otherwise it
		// needs a visible, unpurchased house whose upgrade info exists but is not valid.
		if (BuildingManager.get_num_milestones(false) >= m_milestone_count)
			return true;
		
		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		if (screen_map == null)
			return false;

		BuildingHouse house = BuildingManager.get_house(screen_map.VisibleKingdomType);
		if (house == null || house.IsPurchased)
			return false;

		BuildingBase.UpgradeInfo upgrade_info = house.get_upgrade_info();
		return (upgrade_info != null && !upgrade_info.IsValid);
	}

	public override void show()
	{
		base.show();

		m_active_offer = m_offers.get_random_entry();

		for (int i = 0; i < m_offers.Length; i++)
		{
			// Example with delta 10: the shown offer at 95 goes to 105 and is clamped to 100,
			// while another offer at 15 goes to 5 and is clamped to 10.
			m_offers[i].change_weight(m_weight_delta * (m_active_offer == m_offers[i] ? 1 : -1));
			m_offers[i].set_active(m_active_offer == m_offers[i]);
		}
	}

	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_SHOP_OFFER.Value;
	}

	protected override void on_show_tweens_finished()
	{
		base.on_show_tweens_finished();
		m_remaining_wait = ABVariables.SHOP_TOAST_OFFER_TIME_ON.Value;
		StartCoroutine(waiting_coroutine());
	}

	protected override IEnumerator on_wait()
	{
		if (m_remaining_wait <= 0f)
			TimeDismissed = Main.CurrentTime;

		yield break;
	}

	// ================================================================================================================
	// DEFINITIONS ------------------------------------------------------------------------------------------------------

	[Serializable]
	private class ShopOffer : IWeightedObject
	{
		[SerializeField] private GameObject m_display;
		[SerializeField] private int m_weight;
		[SerializeField] private ProductShop.ProductVariantShop m_shop_variant = ProductShop.ProductVariantShop.Invalid;

		// INTERFACE ------------------------------------------------------------------------------------------------------

		public int Weight { get; private set; }

		// ================================================================================================================
		// ACCESSORS ------------------------------------------------------------------------------------------------------

		public ProductShop.ProductVariantShop ProductShopVariant
		{
			get { return m_shop_variant; }
		}

		// ================================================================================================================
		// MAIN METHODS ---------------------------------------------------------------------------------------------------

		// INTERFACE ------------------------------------------------------------------------------------------------------

		public void cache_weight()
		{
			Weight = m_weight;
		}

		/// <summary>
		/// Changes only m_weight. The Weight property changes only when cache_weight copies
		/// m_weight into it.
		/// </summary>
		public void change_weight(int delta)
		{
			m_weight += delta;
			// Keeps every offer weight between 10 and 100, so repeated shifts never drive a weight
			// to zero or past 100.
			m_weight = Mathf.Clamp(m_weight, 10, 100);
		}
		
		public void set_active(bool active)
		{
			NGUITools.SetActive(m_display, active);
		}
	}
}
