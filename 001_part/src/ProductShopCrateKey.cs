/*
 * Sells crate keys for premium currency; price and key count come from A/B config arrays indexed
 * by the product variant's integer value minus 30. The product is offered only while the Facebook
 * reward manager is available and an A/B flag is on. A purchase first deducts the price and stops
 * if that fails. If it succeeds, it grants keys directly unless the purchase is a gift, then runs
 * the base step. localize_strings builds the display name that ConfirmDescription00 embeds.
 */
using UnityEngine;

/*==============================================================================
[Comments]

This class holds data for shop product - keys
==============================================================================*/

//
// ProductShopCrateKey
//
public class ProductShopCrateKey : ProductShop
{
	//
	//
	//Variables
	#region structs, get/set
	//========================================
	// properties
	//========================================
	public override bool IsAvailable
	{
		get
		{			
			return FacebookRewardManager.IsAvailable && ABVariables.SOCIAL_CRATE_KEY_PRODUCT_AVAILABLE.Value;
		}
	}

	public override LineageType LineageType{ get{return LineageType.Invalid;} }

	public override PlayerResourceDelta Price
	{
		get
		{
			int price = 0;
			
			// For example, a variant with integer value 32 reads entry 2; an index the array
			// rejects leaves the price at 0.
			int index = (int)ProductVariant - 30;
			if(ABVariables.SHOP_CRATE_KEY_PRICE.is_index_valid(index))
			{
				price = ABVariables.SHOP_CRATE_KEY_PRICE[index].Value;
			}
			
			return new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, price);
		}
	}

	public override string ConfirmDescription00
	{
		get
		{
			return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE", m_display_name_localized, StringDefinitions.build_string(Price));
		}
	}

	public override string ConfirmDescription01
	{
		get
		{
			return string.Empty;
		}
	}

	public override double Amount
	{
		get
		{
			int index = (int)ProductVariant - 30;
			// Uses the same minus-30 index as Price; an index the array rejects gives 0 keys.
			if(ABVariables.SHOP_CRATE_KEY_AMOUNT.is_index_valid(index))
			{
				return ABVariables.SHOP_CRATE_KEY_AMOUNT[index].Value;
			}
			
			return 0;
		}
	}

	public override PlayerResourceType PlayerResourceType{ get{return PlayerResourceType.CrateKey;} }
	#endregion

	//
	//
	//Functions
	#region Interface
	//===============================
	// interface
	//===============================
	public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
	{
		// deduct price - gifting takes care of price deduction in ProductBase
		if(!finalize_purchase_price(source, is_gift, is_video_purchase))
		{
			// A failed deduction ends here, so no keys are granted and the base step is skipped.
			return;
		}

		// give amount goes through a different route if its a gift
		if(!is_gift)
		{
			PlayerResourceManager.add_amount(PlayerResourceType.CrateKey, Amount, transpose_source(source));
		}

		// call base last
		base.finalize_purchase(source, is_gift, is_video_purchase);
	}

	public override void localize_strings()
	{
		// Runs first so the name and title set below remain even if the base also assigns them.
		base.localize_strings();

		// cache
		double amount = Amount;

		// display names
		m_display_name_localized = StringDefinitions.build_string(PlayerResourceType.CrateKey, amount);

		// confirm
		m_confirm_title = Localization.Format("TITLE_CONFIRM_PURCHASE", amount);
	}
	#endregion
}
