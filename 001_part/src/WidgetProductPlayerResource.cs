/*
 * Shop card that sells an amount of one player resource for a soft-currency or premium-currency
 * price. refresh shows the icon matching the price currency, greys out the buy button when the
 * player cannot afford a non-premium price, and writes the amount and price labels.
 * on_purchase_click first rejects purchases that would overflow the owned amount. It then sends a
 * shortfall to the matching not-enough-currency popup with purchase as its callback, and asks for
 * confirmation on premium prices of 30 or more.
 */
using UnityEngine;

public class WidgetProductPlayerResource : WidgetProductBase
{
	[SerializeField] protected GameObject[] m_icons_price_soft;
	[SerializeField] protected GameObject m_icon_price_premium;

	//--------------------------//
	// Properties               //
	//--------------------------//
	public ProductStandardPlayerResource Product
	{
		get { return Data as ProductStandardPlayerResource; }
	}

	public override UIShowSource UIShowSource
	{
		get
		{
			switch (Product.ProductVariant)
			{
				case ProductStandardPlayerResource.Variant.GoldEmpireSoft: 		return UIShowSource.WidgetProductPlayerResourceGoldEmpireSoft;
				case ProductStandardPlayerResource.Variant.GoldEmpirePremiumOne: return UIShowSource.WidgetProductPlayerResourceGoldEmpirePremiumOne;
				case ProductStandardPlayerResource.Variant.GoldEmpirePremiumTwo: return UIShowSource.WidgetProductPlayerResourceGoldEmpirePremiumTwo;
			}

			// Any variant not listed above maps to Untracked.
			return UIShowSource.Untracked;
		}
	}

	//--------------------------//
	// Public methods           //
	//--------------------------//
	public override bool is_product_valid(ProductBase product)
	{
		return (product as ProductStandardPlayerResource) != null;
	}

	public override void refresh()
	{
		base.refresh();

		if (Product == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		PlayerResourceType price_type = Product.Price.PlayerResourceType;

		// Icon slot i stands for lineage i, and each slot shows only when the price currency
		// equals that lineage's soft currency.
		for (int i = 0; i < m_icons_price_soft.Length; i++)
		{
			if (m_icons_price_soft[i] != null)
			{
				m_icons_price_soft[i].SetActive(price_type == KingdomManager.CURRENCY_SOFT[(LineageType)i]);
			}
		}

		if (m_icon_price_premium != null)
		{
			m_icon_price_premium.SetActive(price_type == PlayerResourceType.CurrencyPremium);
		}

		// Premium prices keep the button available even when unaffordable, so the click still
		// reaches on_purchase_click and its top-up popup; other prices need the full amount.
		m_button_purchase.IsAvailable = price_type == PlayerResourceType.CurrencyPremium || PlayerResourceManager.has_amount(Product.Price);

		UIHelper.set_value(m_label_amount, Product.Delta.Amount, 2, true);
		set_price_text();
	}

	public override void on_purchase_click()
	{
		// Test if they have enough space in their inventory.
		if (PlayerResourceManager.get_amount(Product.Delta.PlayerResourceType) > (int.MaxValue - Product.Delta.Amount))
		{
			// Reached when the owned amount plus the delta would exceed int.MaxValue. The check
			// subtracts instead of adding so it cannot overflow itself. Example: owning
			// int.MaxValue - 5 and buying 10 lands here.
			string message = Localization.Format("DESCRIPTION_PLAYER_RESOURCE_OVERFLOW", StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[Product.Delta.PlayerResourceType]);
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), message);
			return;
		}
		// Check if they have enough to purchase from their inventory.
		if (!PlayerResourceManager.has_amount(Product.Price))
		{
			// premium
			if (Product.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium)
			{
				PopupManager.show<PopupNotEnoughCurrencyPremium>(Product.Price, UIShowSource);
				// Registers purchase as the popup's static Callback, replacing whatever any other
				// widget set there.
				PopupNotEnoughCurrencyPremium.Callback = purchase;
			}
			// soft
			else if (PlayerResourceManager.is_currency_soft(Product.Price))
			{
				PopupManager.show<PopupNotEnoughCurrencySoft>(Product.Price, UIShowSource);
				// A shortfall in a currency that is neither premium nor soft reaches neither
				// branch, and the click does nothing.
				PopupNotEnoughCurrencySoft.Callback = purchase;
			}
		}
		// They have enough to purchase, now check if we need to confirm.
		else
		{
			// Check for our "confirm purchases over x" threshold.
			if (Product.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium && Product.Price.Amount >= 30)
			{
				// Premium prices at or above 30 go through confirm_purchase first. Example: a
				// price of 29 buys at once, while 30 asks for confirmation.
				confirm_purchase(Product.Price);
			}
			else
			{
				purchase();
			}
		}
	}

	//--------------------------//
	// Private/Protected methods     //
	//--------------------------//
	protected override void set_price_text()
	{
		if (Product == null)
		{
			return;
		}

		UIHelper.set_value(m_label_price, Product.Price.Amount, 2, true);
	}
}
