/*
 * Offers a popup advertising one advisor as an internal interstitial. can_show checks the player's
 * level and a saved cooldown, then picks a random advisor from the shop variants AdvisorOne
 * through AdvisorSix. A candidate must be below max level and either active or stocked in the
 * shop. The pick is kept in a static field that show hands to the popup. show also moves the next
 * allowed time forward by the cooldown and wires click and dismiss listeners that remove
 * themselves.
 */
using System.Collections.Generic;
using System;

public class InternalInterstitialAdvisorProductAvailable : InternalInterstitialPopupBase
{
	public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupAdvisorProductAvailable]; } }

	public static double TimeCanShow
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); }
	}

	/// <summary>
	/// Clamped at 0, so any past time reads as 0 and can_show only needs to test for a value above
	/// 0.
	/// </summary>
	public static double SecondsUntilCanShow { get { return Math.Max(0, TimeCanShow - Main.CurrentTime); } }

	static AdvisorBase
		s_advisor = null;

	const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialAdvisorProductAvailable::TimeCanShow";

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_show_early(double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		assign_advisor();
	}

	/// <summary>
	/// The pick is cleared first, so s_advisor stays null when no advisor qualifies.
	/// </summary>
	static void assign_advisor()
	{
		s_advisor = null;

		List<AdvisorBase> available_advisors = new List<AdvisorBase>(3);

		// Walks the enum from AdvisorOne to AdvisorSix inclusive by integer value, so those values
		// must be contiguous.
		for (int i = (int)ProductShop.ProductVariantShop.AdvisorOne; i <= (int)ProductShop.ProductVariantShop.AdvisorSix; ++i)
		{
			AdvisorBase advisor = ProductManager.get_advisor((ProductShop.ProductVariantShop)i);

			if (advisor == null || advisor.IsMaxLevel)
			{
				continue;
			}

			if (AdvisorManager.is_active(advisor) || advisor.CurrentCountShop > 0)
			{
				available_advisors.Add(advisor);
			}
		}

		s_advisor = available_advisors.get_random_entry();
	}

	/// <summary>
	/// The advisor is picked again on every call, and only after the level and cooldown checks
	/// pass. show therefore uses the pick from the latest can_show.
	/// </summary>
	public override bool can_show()
	{
		if (!base.can_show()) { return false; }

		if (PlayerManager.Level < ABVariables.ADVISOR_PRODUCT_NOTICE_AVAILABLE_REQUIRED_LEVEL.Value)
		{
			return false;
		}

		if (SecondsUntilCanShow > 0)
		{
			return false;
		}

		assign_advisor();

		if (s_advisor == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The popup receives the advisor chosen by can_show, so can_show has to run first.
	/// </summary>
	public override void show(string placement_alias, string placement_id)
	{
		PopupAdvisorProductAvailable.on_shop_click_event += on_shop_click_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupManager.show<PopupAdvisorProductAvailable>(s_advisor, UIShowSource.InternalInterstitial);
		TimeCanShow = Main.CurrentTime + ABVariables.ADVISOR_PRODUCT_INTERSTITIAL_COOLDOWN.Value;

		base.show(placement_alias, placement_id);
	}

	void on_shop_click_listener()
	{
		PopupAdvisorProductAvailable.on_shop_click_event -= on_shop_click_listener;

		on_click("ShopButton");
	}

	/// <summary>
	/// Other popups are ignored. Both subscriptions are dropped before dismiss, which also covers
	/// closing without a shop click.
	/// </summary>
	void on_popup_dismiss_listener(PopupBase popup)
	{
		if (!(popup is PopupAdvisorProductAvailable))
		{
			return;
		}

		PopupAdvisorProductAvailable.on_shop_click_event -= on_shop_click_listener;

		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}
}
