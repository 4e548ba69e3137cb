/*
 * Abstract base for purchasable items. setup builds four save keys from m_save_key_base and
 * localizes the bonus text; purchase counts and last purchase dates go through SaveSystem under
 * those keys, split by whether the product was on sale. finalize_purchase activates every
 * GiftWithPurchase component on the same GameObject, then, unless the purchase is itself a gift,
 * updates the counters and raises on_product_purchased_event. Subclasses override setup and
 * finalize_purchase and call the base versions.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Diagnostics;

//=================================================================================================
public abstract class ProductBase : MonoBehaviour, ISortable {

	//-------------------------------------------------------------------------------------------------
	public static Action<ProductBase, ProductSource> on_product_purchased_event = null;

	//-------------------------------------------------------------------------------------------------
	public static PlayerResourceSource transpose_source(ProductSource product_source) {
		// Maps a shop source to the resource source used when granting amounts; any unlisted
		// source maps to Invalid.
		switch(product_source) {
			case ProductSource.CrateKey:	return PlayerResourceSource.CrateKey;
			case ProductSource.Festival:	return PlayerResourceSource.Festival;
			case ProductSource.Gacha:		return PlayerResourceSource.ProductGacha;
			case ProductSource.GoldEmpire:	return PlayerResourceSource.ProductGoldEmpire;
			case ProductSource.IAP:			return PlayerResourceSource.IAP;
			case ProductSource.Interstitial:return PlayerResourceSource.ProductInterstitial;
			case ProductSource.Pack:		return PlayerResourceSource.Pack;
			case ProductSource.Shop:		return PlayerResourceSource.ProductShop;
			default:						return PlayerResourceSource.Invalid;
		}
	}

	//=================================================================================================
	// Serialized
	[SerializeField] HUDBottom.ShopBannerInfoType m_notice_info_type;
	[SerializeField] ResourceID m_widget_id;
	[SerializeField] ProductSpendingType m_spending_type = ProductSpendingType.Misc;
	[SerializeField] string m_display_name;
	[SerializeField] string m_percent_off_override;
	/// <summary>
	/// Prefix for every save key, and also serves as UniqueID.
	/// </summary>
	[SerializeField] protected string m_save_key_base;
	[SerializeField] int m_sort_weight;
	[SerializeField] bool m_best_deal;
	[SerializeField] bool m_most_popular;
	/// <summary>
	/// Paired with m_display_bonus_value by index; localize_strings uses them only when both arrays
	/// are non-empty and the same length.
	/// </summary>
	[SerializeField] protected string[] m_display_bonus_key;
	[SerializeField] protected string[] m_display_bonus_value;

	// Pseudo-Serialized
	protected string m_display_bonus_localized;
	protected string m_display_name_localized;
	/// <summary>
	/// Filled lazily by Gifts.
	/// </summary>
	private List<GiftWithPurchase> m_gifts;
	private string m_save_key_num_purchases_no_sale;
	private string m_save_key_num_purchases_sale;
	private string m_save_key_last_purchase_date_no_sale;
	private string m_save_key_last_purchase_date_sale;

	// HACK-ish
	public abstract string get_variant();

	//=================================================================================================
	// Properties
	public virtual bool IsAvailable { get; set; }
	/// <summary>
	/// Never returns null; empty when no bonus was localized.
	/// </summary>
	public virtual string DisplayBonus { get { return string.IsNullOrEmpty(m_display_bonus_localized) ? string.Empty : m_display_bonus_localized; } }
	/// <summary>
	/// Falls back to the raw serialized name until a localized name is set.
	/// </summary>
	public virtual string DisplayName { get { return string.IsNullOrEmpty(m_display_name_localized) ? m_display_name : m_display_name_localized; } }
	public virtual string PercentOff { get { return m_percent_off_override; } }
	public HUDBottom.ShopBannerInfoType NoticeInfoType { get { return m_notice_info_type; } }
	public List<GiftWithPurchase> Gifts {
		get {
			if(m_gifts == null) {
				// Collected once from this GameObject, so GiftWithPurchase components added later
				// are not seen.
				m_gifts = new List<GiftWithPurchase>(GetComponents<GiftWithPurchase>());
			}
			return m_gifts;
		}
	}
	public bool IsBestDeal { get { return m_best_deal; } set { m_best_deal = value; } }
	public virtual bool IsOnSale { get { return false; } }
	public bool IsPopular { get { return m_most_popular; } set { m_most_popular = value; } }
	public DateTime LastPurchaseDate { get {
		// Whichever of the two stored dates is later.
		return (LastPurchaseDateNoSale > LastPurchaseDateSale) ? LastPurchaseDateNoSale : LastPurchaseDateSale;
	} }
	public DateTime LastPurchaseDateNoSale {
		get { return SaveSystem.get_date(m_save_key_last_purchase_date_no_sale); }
		private set { SaveSystem.set_date(m_save_key_last_purchase_date_no_sale, value); }
	}
	public DateTime LastPurchaseDateSale {
		get { return SaveSystem.get_date(m_save_key_last_purchase_date_sale); }
		private set { SaveSystem.set_date(m_save_key_last_purchase_date_sale, value); }
	}
	public virtual LineageType LineageType { get { return LineageType.Invalid; } }
	/// <summary>
	/// Total of sale and non-sale purchases.
	/// </summary>
	public int NumPurchases { get { return NumPurchasesNoSale + NumPurchasesSale; } }
	public int NumPurchasesNoSale {
		get { return SaveSystem.get_int(m_save_key_num_purchases_no_sale); }
		private set { SaveSystem.set_int(m_save_key_num_purchases_no_sale, value); }
	}
	public int NumPurchasesSale {
		get { return SaveSystem.get_int(m_save_key_num_purchases_sale); }
		private set { SaveSystem.set_int(m_save_key_num_purchases_sale, value); }
	}
	public ProductSpendingType ProductSpendingType { get { return m_spending_type; } }
	public string SaveKeyBase { get { return m_save_key_base; } }
	public int SortWeight { get { return m_sort_weight; } set { m_sort_weight = value; } }
	public string UniqueID { get { return SaveKeyBase; } }
	public string Variant { get { return get_variant(); } }
	public ResourceID WidgetID { get { return m_widget_id; } }

	//-------------------------------------------------------------------------------------------------
	public virtual void setup() {
		// Until setup runs the save keys are null, so the purchase counters and dates cannot be
		// used before it.
		IsAvailable = true;

		// E.g. a base of "Pack1" gives "Pack1NumPurchases".
		m_save_key_num_purchases_no_sale = SaveKeyBase + "NumPurchases";
		m_save_key_num_purchases_sale = SaveKeyBase + "NumPurchasesSale";
		m_save_key_last_purchase_date_no_sale = SaveKeyBase + "LastPurchaseDateNoSale";
		m_save_key_last_purchase_date_sale = SaveKeyBase + "LastPurchaseDateSale";

		localize_strings();
	}

	//-------------------------------------------------------------------------------------------------
	public virtual void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false) {
		// Gifts are activated even when this purchase is itself a gift, so nested gifts also pay
		// out.
		for(int i = 0; i < Gifts.Count; i++) {
			if(Gifts[i] != null) {
				Gifts[i].activate(source);
			}
		}

		// Gift purchases stop here, so counters, dates and the event reflect only real purchases.
		if(is_gift) {
			return;
		}

		// The purchase is counted in the sale or non-sale counter depending on IsOnSale at this
		// moment.
		if(IsOnSale) {
			NumPurchasesSale += 1;
			LastPurchaseDateSale = Main.Date;
		} else {
			NumPurchasesNoSale += 1;
			LastPurchaseDateNoSale = Main.Date;
		}

		if(on_product_purchased_event != null) {
			on_product_purchased_event(this, source);
		}
	}

	//-------------------------------------------------------------------------------------------------
	public virtual string get_probability_info(bool hide_zero_weights = true) {
		return string.Empty;
	}

	//-------------------------------------------------------------------------------------------------
	public virtual void localize_strings() {
		// Leaves m_display_bonus_localized unchanged when the arrays are missing, empty or of
		// unequal length.
		if(m_display_bonus_key.is_null_or_empty() ||
			m_display_bonus_value.is_null_or_empty() ||
			(m_display_bonus_key.Length != m_display_bonus_value.Length)) {
			return;
		}

		// The AB index is clamped into range, e.g. 5 with three keys gives 2, and a negative value
		// gives 0.
		int display_bonus_index = Mathf.Clamp(ABVariables.SHOP_BONUS_STRING_INDEX.Value, 0, (m_display_bonus_key.Length - 1));
		m_display_bonus_localized = Localization.Format(m_display_bonus_key[display_bonus_index], m_display_bonus_value[display_bonus_index]);
	}

	//-------------------------------------------------------------------------------------------------
	public virtual void refresh() {}

	//-------------------------------------------------------------------------------------------------
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_reset_purchase_history() {
		// Conditional attributes remove the calls from builds without DEBUG or UNITY_EDITOR.
		NumPurchasesNoSale = 0;
		NumPurchasesSale = 0;
		LastPurchaseDateNoSale = GameHelperTycoon.DEFAULT_DATE;
		LastPurchaseDateSale = GameHelperTycoon.DEFAULT_DATE;
	}

	/// <summary>
	/// Calls are compiled only in editor builds.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public virtual void editor_validate() {}
}
