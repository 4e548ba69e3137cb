/*
 * Advisor shop card that extends the generic shop card. After the base refresh it refreshes the
 * advisor product and hides the card when no advisor remains. Otherwise it fills the advisor view
 * and disables purchase at max level. A purchase is followed by the advisor reveal popup.
 */
using UnityEngine;

public class WidgetProductShopAdvisor : WidgetProductShop
{
	[SerializeField] protected WidgetScrollableAdvisor m_widget_advisor;

	//--------------------------//
	// Public methods           //
	//--------------------------//
	public void on_info_click()
	{
		AdvisorBase advisor = (Product as ProductShopAdvisor).Advisor;
		PopupManager.show<PopupAdvisorInfo>(advisor, UIShowSource);
	}

	public override bool is_product_valid(ProductBase product)
	{
		return product as ProductShopAdvisor != null;
	}

	public override void refresh()
	{
		base.refresh();
		refresh_advisor();
	}

	protected override void purchase()
	{
		// Initial purchase.
		base.purchase();

		// Shown after the base purchase call returns, for whatever advisor the product holds at
		// that moment.
		PopupManager.show<PopupAdvisorReveal>((Product as ProductShopAdvisor).Advisor, UIShowSource);
	}

	private void refresh_advisor()
	{
		ProductShopAdvisor product = Product as ProductShopAdvisor;
		if (product == null) { return; }

		// Runs before Advisor is read so that the null check below sees the product's current
		// advisor.
		product.refresh();

		// Advisor is null? That means it's maxed or something else went wrong.
		if (product.Advisor == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		if (m_widget_advisor != null)
		{
			m_widget_advisor.populate(product.Advisor);
		}

		if (m_button_purchase != null)
		{
			bool is_maxed = product.Advisor.IsMaxLevel;
			m_button_purchase.IsAvailable = !is_maxed;
			// Overrides the availability and maxed badge set by the base refresh; the lock badge
			// is not recomputed here.
			NGUITools.SetActive(m_display_maxed, is_maxed);
		}
	}
}
