/*
 * Runs the gold token gacha offer as an internal interstitial under its own saved cooldown.
 * can_show requires the base rules, a network connection, an unlocked advisor and an elapsed
 * cooldown. show listens for IAP purchase clicks and popup dismissal, opens
 * PopupInterstitialTokenGachaGold with Product, then restarts the cooldown. Unlike the plain token
 * gacha, no watch-video listener is attached and Product has no video case.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class InternalInterstitialTokenGachaGold : InternalInterstitialPopupBase
{
	#region Consts

	private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialTokenGachaGold::TimeCanShow";

	#endregion

	#region Internal Interstitial Info

	public override string Identifier => EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupTokenGachaGold];
	/// <summary>
	/// Setting clears whichever of the two fields doesn't match the value's type. Reading prefers
	/// the IAP product and falls back to the shop one, which may be null.
	/// </summary>
	public static ProductBase Product { get { return s_product_iap != null ? s_product_iap : s_product_shop; } set { s_product_iap = value as ProductIAPCurrencyPremium; s_product_shop = value as ProductShop; } }

	static ProductIAPCurrencyPremium s_product_iap = null;
	static ProductShop s_product_shop;

	#endregion

	#region Saved Items

	public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }

	#endregion

	#region Runtime Items

	/// <summary>
	/// Clamped at zero, so a TimeCanShow already in the past reads as no wait.
	/// </summary>
	public static double SecondsUntilCanShow => System.Math.Max(0, TimeCanShow - Main.CurrentTime);

	#endregion

	#region Debug

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_show_early_iap(ProductIAPCurrencyPremium.Variant variant, double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		Product = ProductManager.get_product(variant);
	}

	/// <summary>
	/// Unlike the IAP variant, this always selects the InterstitialTokenGachaGold shop product.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_show_early_shop(double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		Product = ProductManager.get_product(ProductShop.ProductVariantShop.InterstitialTokenGachaGold);
	}

	#endregion

	#region Overrides

	public override bool can_show()
	{
		if (base.can_show() == false)
		{
			return false;
		}

		if (NetworkStateManager.isConnected == false)
		{
			return false;
		}

		if (AdvisorManager.NumAdvisorsUnlocked == 0)
		{
			return false;
		}

		if (SecondsUntilCanShow > 0f)
		{
			return false;
		}

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		WidgetProductIAP.on_purchase_click_event += on_purchase_click_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;

		PopupManager.show<PopupInterstitialTokenGachaGold>(Product, UIShowSource.InternalInterstitial);

		// Until this time passes, can_show returns false.
		TimeCanShow = Main.CurrentTime + AdManager.get_random_interstitial_cooldown();

		base.show(placement_alias, placement_id);
	}

	void on_purchase_click_listener(WidgetProductIAP widget)
	{
		// Removing itself means a second purchase click during the same showing is not reported
		// again.
		WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;

		on_click("PurchaseButton");
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		// Any popup's dismissal raises this static event, and only this popup type ends the
		// interstitial.
		if (popup is PopupInterstitialTokenGachaGold == false)
		{
			return;
		}

		WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}

	#endregion
}
