/*
 * Purchase confirmation for a premium currency product. show takes the product and amount from its
 * arguments, and invoke_show fills the labels and the product and pack widgets, or dismisses when
 * either is missing. After the show tweens end, the VIP, premium currency and gift flyoffs start
 * one delay step apart, and input stays disabled until the latest of them ends.
 */
using System;
using UnityEngine;

public class PopupPurchaseSuccessful : PopupBase
{
	#region Fields
	[SerializeField] WidgetProductIAP  m_widget_product_iap;
	[SerializeField] WidgetProductPack m_widget_pack_02;
	[SerializeField] WidgetProductPack m_widget_pack_03;
	[SerializeField] WidgetProductPack m_widget_pack_04;
	[SerializeField] UILabel           m_label_currency_premium;
	[SerializeField] UILabel           m_label_vip;
    [SerializeField] Transform         m_flyoff_origin_currency_premium;
    [SerializeField] Transform         m_flyoff_origin_vip;
	[SerializeField] float             m_flyoff_delay_step;

	ProductIAPCurrencyPremium m_product_iap;
	double                    m_amount;
	#endregion

	#region Methods
	public override void show(params object[] args)
	{
		// With no arguments nothing is shown.
		if (args.Length > 0)
			invoke_show(GameHelperTycoon.get<ProductIAPCurrencyPremium>(args), GameHelperTycoon.get_double(args, 0, -1.0), args);
	}
	#endregion

	#region Overrides
	protected override void on_show_tweens_complete()
	{
		base.on_show_tweens_complete();

		m_widget_pack_02.refresh();
		m_widget_pack_03.refresh();
		m_widget_pack_04.refresh();

		disable_input(this);

		// Example: tweens of 0.5 and a step of 0.2 start VIP at 0.7, premium currency at 0.9 and
		// the gift at 1.1; delay keeps the latest end time returned.
		var delay1 = UIHelper.get_duration(m_show_tweens) + m_flyoff_delay_step;
		var delay  = FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.VIP, m_amount, delay1, m_flyoff_origin_vip); delay1 += m_flyoff_delay_step;
		delay      = System.Math.Max(delay, FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.CurrencyPremium, m_amount, delay1, m_flyoff_origin_currency_premium)); delay1 += m_flyoff_delay_step;

		m_amount = 0.0;

		WidgetProductPack widget_pack = null;

		// The gift comes from the first pack widget holding a product, falling back to pack_04.
		if (m_widget_pack_02.Product != null) widget_pack = m_widget_pack_02;
		else if (m_widget_pack_03.Product != null) widget_pack = m_widget_pack_03;
		else widget_pack = m_widget_pack_04;

		delay = System.Math.Max(delay, widget_pack.show_gift_flyoffs(delay1, m_flyoff_delay_step));

		enable_input(this, delay);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		m_amount = 0.0;

		m_widget_product_iap.populate(null);

		m_widget_pack_02.populate(null);
		m_widget_pack_03.populate(null);
		m_widget_pack_04.populate(null);
	}

	void invoke_show(ProductIAPCurrencyPremium product, double amount, params object[] args)
	{
		// A null product or a zero amount dismisses instead of showing.
		if (product == null || amount == 0.0)
		{
			dismiss();
			return;
		}

		m_amount     = amount;
		m_product_iap = product;

		m_widget_pack_02.NGUITools_SetActive(false);
		m_widget_pack_03.NGUITools_SetActive(false);
		m_widget_pack_04.NGUITools_SetActive(false);
		m_label_vip.NGUITools_SetActive(true);

		UIHelper.set_value(m_label_currency_premium, PlayerResourceType.CurrencyPremium, m_amount, 0, 2, true);
		UIHelper.set_value(m_label_vip,              PlayerResourceType.VIP,             m_amount, 0, 2, true);

		m_widget_product_iap.populate(m_product_iap);

		// A pack gift with NumItems of 1, 2 or 3 picks pack widget 02, 03 or 04, and the other two
		// get null; without a pack gift, none is populated here.
		var gift = m_product_iap.Gifts.Find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);

		if (gift != null)
		{
			var num_items = gift.NumItems;

			m_widget_pack_02.populate(num_items == 1 ? m_product_iap : null);
			m_widget_pack_03.populate(num_items == 2 ? m_product_iap : null);
			m_widget_pack_04.populate(num_items == 3 ? m_product_iap : null);
		}

		base.show(args);
	}
	#endregion
}
