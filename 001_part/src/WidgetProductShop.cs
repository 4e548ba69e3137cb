/*
 * Generic shop card for ProductShop items. refresh sets the purchase button's availability,
 * applying per-variant rules for the Midas tier cap and prestige eligibility, and derives the lock
 * badge from the result. set_price_text shows either a free label with the token balance, or a
 * premium badge with the formatted amount. on_purchase_click chooses among the Midas popup, a
 * video offer, the not-enough-premium popup, a confirmation for premium prices of 30 or more, or a
 * direct purchase, and then raises the static click event. confirm_purchase builds its dialog from
 * the product's own confirm texts.
 */
using System;
using UnityEngine;

public class WidgetProductShop : WidgetProductBase
{
	/// <summary>
	/// Raised after every click, whichever branch ran, with the clicked widget as its argument.
	/// </summary>
	public static event Action<WidgetProductShop> on_purchase_click_event;

	[SerializeField] protected UILabel m_label_description;
	[SerializeField] protected UILabel m_label_timer;
	[SerializeField] protected UILabel m_label_token_amount;

	[SerializeField] protected GameObject m_display_lock;
	[SerializeField] protected GameObject m_display_maxed;
	[SerializeField] protected GameObject m_display_new;
	[SerializeField] protected GameObject m_display_premium;
	[SerializeField] protected GameObject m_display_price_currency;
	[SerializeField] protected GameObject m_display_price_video;
	[SerializeField] protected GameObject m_display_tokens;
	
	//--------------------------//
	// Properties               //
	//--------------------------//
	public override UIShowSource UIShowSource
	{
		get
		{
			switch (Product.ProductVariant)
			{
				case ProductShop.ProductVariantShop.AdvisorCustom: 					   	return UIShowSource.WidgetProductShopAdvisorCustom;
				case ProductShop.ProductVariantShop.AdvisorOne: 					   	return UIShowSource.WidgetProductShopAdvisorOne;
				case ProductShop.ProductVariantShop.AdvisorTwo: 					   	return UIShowSource.WidgetProductShopAdvisorTwo;
				case ProductShop.ProductVariantShop.AdvisorThree: 					   	return UIShowSource.WidgetProductShopAdvisorThree;
				case ProductShop.ProductVariantShop.AdvisorFour: 					   	return UIShowSource.WidgetProductShopAdvisorFour;
				case ProductShop.ProductVariantShop.AdvisorFive: 						return UIShowSource.WidgetProductShopAdvisorFive;
				case ProductShop.ProductVariantShop.AdvisorSix: 						return UIShowSource.WidgetProductShopAdvisorSix;
				case ProductShop.ProductVariantShop.CurrencyPrestige: 					return UIShowSource.WidgetProductShopPrestige;
				case ProductShop.ProductVariantShop.CurrencySoftOne: 					return UIShowSource.WidgetProductShopCurrencySoftOne;
				case ProductShop.ProductVariantShop.CurrencySoftTwo: 					return UIShowSource.WidgetProductShopCurrencySoftTwo;
				case ProductShop.ProductVariantShop.IncomeMultiplierOne: 				return UIShowSource.WidgetProductShopIncomeMultiplierOne;
				case ProductShop.ProductVariantShop.IncomeMultiplierTwo: 				return UIShowSource.WidgetProductShopIncomeMultiplierTwo;
				case ProductShop.ProductVariantShop.MidasTap: 							return UIShowSource.WidgetProductShopMidasTap;
				case ProductShop.ProductVariantShop.TimedIncomeMultiplierOne: 			return UIShowSource.WidgetProductShopTimedIncomeMultiplierOne;
				case ProductShop.ProductVariantShop.TimedIncomeMultiplierTwo: 			return UIShowSource.WidgetProductShopTimedIncomeMultiplierTwo;
				case ProductShop.ProductVariantShop.TimedIncomeMultiplierThree: 		return UIShowSource.WidgetProductShopTimedIncomeMultiplierThree;
				case ProductShop.ProductVariantShop.TimedIncomeMultiplierFour: 			return UIShowSource.WidgetProductShopTimedIncomeMultiplierFour;
				case ProductShop.ProductVariantShop.TimedIncomeMultiplierFive: 			return UIShowSource.WidgetProductShopTimedIncomeMultiplierFive;
				case ProductShop.ProductVariantShop.TimedIncomeMultiplierSix: 			return UIShowSource.WidgetProductShopTimedIncomeMultiplierSix;
				case ProductShop.ProductVariantShop.TimedTapMultiplierOne: 				return UIShowSource.WidgetProductShopTimedTapMultiplierOne;
				case ProductShop.ProductVariantShop.TimedTapMultiplierTwo: 				return UIShowSource.WidgetProductShopTimedTapMultiplierTwo;
				case ProductShop.ProductVariantShop.TimedTapMultiplierThree: 			return UIShowSource.WidgetProductShopTimedTapMultiplierThree;
				case ProductShop.ProductVariantShop.TimedTapMultiplierFour: 			return UIShowSource.WidgetProductShopTimedTapMultiplierFour;
				case ProductShop.ProductVariantShop.TimedTapMultiplierFive: 			return UIShowSource.WidgetProductShopTimedTapMultiplierFive;
				case ProductShop.ProductVariantShop.TimedTapMultiplierSix: 				return UIShowSource.WidgetProductShopTimedTapMultiplierSix;
				case ProductShop.ProductVariantShop.InterstitialTokenGachaOne: 			return UIShowSource.WidgetProductShopInterstitialTokenGachaOne;
				case ProductShop.ProductVariantShop.InterstitialTokenGachaTwo: 			return UIShowSource.WidgetProductShopInterstitialTokenGachaTwo;
				case ProductShop.ProductVariantShop.InterstitialTokenGachaGold: 		return UIShowSource.WidgetProductShopInterstitialTokenGachaGold;
			}

			// Any variant not listed above maps to Untracked.
			return UIShowSource.Untracked;
		}
	}

	public ProductShop Product
	{
		get { return Data as ProductShop; }
	}

	//--------------------------//
	// Public methods           //
	//--------------------------//
	public override bool is_product_valid(ProductBase product)
	{
		return product as ProductShop != null;
	}

	public override void refresh()
	{
		base.refresh();

		if (Product == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		if (m_button_purchase != null)
		{
			// Available is the default; the variant checks below may override it.
			m_button_purchase.IsAvailable = true;
		}

		UIHelper.set_value(m_label_description, Product, KingdomManager.ActiveLineage);

		// Cleared first so that only the Midas branch turns it on here; subclasses may set it
		// again after base.refresh.
		NGUITools.SetActive(m_display_maxed, false);
		if (Product.ProductVariant == ProductShop.ProductVariantShop.MidasTap)
		{
			// Maxed once the current tier reaches the max tier. Example: tier 5 of a maximum of 5
			// disables the button and shows the maxed badge.
			bool is_maxed = TapManager.MidasTierCurrent >= TapManager.MidasTierMax;
			m_button_purchase.IsAvailable = !is_maxed;
			NGUITools.SetActive(m_display_maxed, is_maxed);
		}

		if (Product.ProductVariant == ProductShop.ProductVariantShop.CurrencyPrestige)
		{
			m_button_purchase.IsAvailable = PlayerManager.is_prestige_available(KingdomManager.ActiveLineage);
		}

		// The lock shows whenever a rule above made purchase unavailable, or when there is no
		// button at all.
		NGUITools.SetActive(m_display_lock, m_button_purchase == null || !m_button_purchase.IsAvailable);
		NGUITools.SetActive(m_display_new, Product.IsNewlyAvailable);
		// Exactly one of the video price display and the currency price display is shown.
		NGUITools.SetActive(m_display_price_video, Product.IsVideoOffer);
		NGUITools.SetActive(m_display_price_currency, !Product.IsVideoOffer);
	}

	public override void on_purchase_click()
	{
		// Set on every click, before any branch runs.
		Product.WasAvailable = true;

		// Midas products always open their popup, and video offers never check the price, so only
		// the remaining products reach the balance check.
		if (Product.ProductVariant == ProductShop.ProductVariantShop.MidasTap)
		{
			PopupManager.show<PopupMidasTap>(UIShowSource);
		}
		else if (Product.IsVideoOffer)
		{
			ScreenManager.get<ScreenShop>().on_watch_video_click(Product);
		}
		else if (!PlayerResourceManager.has_amount(Product.Price)) // Check enough premium currency.
		{
			// Every price that reaches this branch gets the premium top-up popup, whatever its
			// currency.
			PopupManager.show<PopupNotEnoughCurrencyPremium>(Product.Price, UIShowSource);
			PopupNotEnoughCurrencyPremium.Callback = purchase;
		}
		// They have enough to purchase, now check if we need to confirm.
		else
		{
			// Check for our "confirm purchases over x" threshold.
			if (Product.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium && Product.Price.Amount >= 30)
			{
				// Example: a premium price of 30 opens the confirmation, while 29 buys at once.
				confirm_purchase(Product.Price);
			}
			else
			{
				purchase();
			}
		}

		if (on_purchase_click_event != null)
		{
			on_purchase_click_event(this);
		}
	}

	//--------------------------//
	// Private/Protected methods     //
	//--------------------------//
	protected override void confirm_purchase(PlayerResourceDelta price)
	{
		// The dialog text comes from the product's confirm title and two description strings, and
		// purchase becomes the popup's static OnConfirm handler.
		PopupManager.show<PopupConfirmationPremium>(Product.ConfirmTitle, Product.ConfirmDescription00, Product.ConfirmDescription01, UIShowSource);
		PopupConfirmationPremium.OnConfirm = purchase;
	}

	protected override void set_price_text()
	{
		base.set_price_text();

		ProductShop product = Product;
		// With no product or no price, returns after the base text is set and leaves both badges
		// as they were.
		if (product == null || product.Price == null) { return; }

		PlayerResourceDelta delta = product.Price;

		// Both badges are hidden first so that exactly one is shown below.
		NGUITools.SetActive(m_display_premium, false);
		NGUITools.SetActive(m_display_tokens, false);

		// Token-priced offers show a free label and the player's current token balance instead of
		// the price amount.
		if (PlayerResourceManager.is_token(delta.PlayerResourceType))
		{
			NGUITools.SetActive(m_display_tokens, true);
			UIHelper.set_loc(m_label_price, "LABEL_FREE");

			UIHelper.set_value(m_label_token_amount, PlayerResourceManager.get_amount(delta.PlayerResourceType));
		}
		else
		{
			NGUITools.SetActive(m_display_premium, true);
			// N0 adds group separators and drops decimals; for example, 1500 becomes 1,500 under
			// an English culture.
			UIHelper.set_value(m_label_price, delta.Amount.ToString("N0"));
		}
	}
}
