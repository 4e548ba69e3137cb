/*
 * Decides whether the token gacha offer may appear as an internal interstitial, and shows it.
 * can_show checks the base rules, the network connection, at least one unlocked advisor and a
 * saved cooldown. show attaches static event listeners, opens PopupInterstitialTokenGacha with the
 * current Product, restarts the cooldown and hands on to the base. The first purchase or
 * watch-video click is reported as a "PurchaseButton" click, and dismissing that popup detaches
 * every listener and calls dismiss().
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class InternalInterstitialTokenGacha : InternalInterstitialPopupBase
{
	#region Consts

	private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialTokenGacha::TimeCanShow";

	#endregion

	#region Internal Interstitial Info

	public override string Identifier => EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupTokenGacha];
	/// <summary>
	/// After a set, the as-casts leave null in each field whose type doesn't match, so assigning a
	/// ProductShop clears the IAP and video fields. The getter prefers IAP, then shop, then video.
	/// </summary>
	public static ProductBase Product { get { return s_product_iap != null ? s_product_iap : s_product_shop != null ? s_product_shop : (ProductBase)s_product_video; } set { s_product_iap = value as ProductIAPCurrencyPremium; s_product_shop = value as ProductShop; s_product_video = value as ProductVideo; } }

	static ProductIAPCurrencyPremium s_product_iap = null;
	static ProductShop s_product_shop;
	static ProductVideo s_product_video;

	#endregion

	#region Saved Items

	public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }

	#endregion

	#region Runtime Items

	/// <summary>
	/// Remaining cooldown, clamped at zero: with TimeCanShow 1000 and Main.CurrentTime 940 it gives
	/// 60, and once current time passes 1000 it stays 0.
	/// </summary>
	public static double SecondsUntilCanShow => System.Math.Max(0, TimeCanShow - Main.CurrentTime);

	#endregion

	#region Debug

	/// <summary>
	/// The Conditional attributes drop calls to this method unless DEBUG or UNITY_EDITOR is
	/// defined. It sets the cooldown end to now plus seconds and picks the product shown next.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void debug_show_early_iap(ProductIAPCurrencyPremium.Variant variant, double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		Product = ProductManager.get_product(variant);
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_show_early_shop(ProductShop.ProductVariantShop variant, double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		Product = ProductManager.get_product(variant);
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_show_early_video(double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		Product = ProductManager.get_product(ProductVideo.Variant.InternalInterstitialGachaOne);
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
		// Listeners are attached before the popup opens, so none of its events are missed.
		WidgetProductIAP.on_purchase_click_event += on_purchase_click_listener;
		UIBase.on_watch_video_clicked_event += on_watch_video_clicked_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;

		PopupManager.show<PopupInterstitialTokenGacha>(Product, UIShowSource.InternalInterstitial);

		// Restarting the cooldown here makes can_show fail until AdManager's random interstitial
		// cooldown has elapsed.
		TimeCanShow = Main.CurrentTime + AdManager.get_random_interstitial_cooldown();

		base.show(placement_alias, placement_id);
	}

	void on_purchase_click_listener(WidgetProductIAP widget)
	{
		// Both click listeners are removed whichever button fires first, so only one click is
		// reported per showing, while the dismiss listener stays attached.
		WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
		UIBase.on_watch_video_clicked_event -= on_watch_video_clicked_listener;

		on_click("PurchaseButton");
	}

	void on_watch_video_clicked_listener(UIBase ui_base)
	{
		WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
		UIBase.on_watch_video_clicked_event -= on_watch_video_clicked_listener;

		on_click("PurchaseButton");
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		// The dismiss event is static and fires for every popup, so dismissals of other popups are
		// ignored.
		if (popup is PopupInterstitialTokenGacha == false)
		{
			return;
		}

		WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
		UIBase.on_watch_video_clicked_event -= on_watch_video_clicked_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}

	#endregion
}
