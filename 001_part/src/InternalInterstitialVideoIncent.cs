/*
 * Offers premium currency for watching a video, shown as an internal interstitial. can_show needs
 * the base rules, an elapsed saved cooldown, an available video, the A/B switch on, a minimum
 * player level, and enough time since the last purchase, offer wall or video. show opens
 * PopupVideoIncent with the A/B-set currency amount, records the placement alias and restarts the
 * cooldown.
 */
using static SaveSystem;
using System.Diagnostics;
using System;

public class InternalInterstitialVideoIncent : InternalInterstitialPopupBase
{
	const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialVideoIncent::TimeCanShow";

	public static string LastPlacementAlias { get; private set; }
	public override string Identifier => EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupVideoIncent];

	public static double TimeCanShow { get { return get_double(SAVE_KEY_TIME_CAN_SHOW); } set { set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
	public static double SecondsUntilCanShow => Math.Max(0f, TimeCanShow - Main.CurrentTime);

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void debug_show_early(double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
	}

	public override bool can_show()
	{
		if (!base.can_show())
			return false;
		if (SecondsUntilCanShow > 0f)
			return false;
		if (!IncentivizeManager.IsVideoAvailable)
			return false;
		if (!ABVariables.VIDEO_INCENT_CURRENCY_PREMIUM_AVAILABLE.Value)
			return false;
		if (PlayerManager.Level < ABVariables.VIDEO_INCENT_CURRENCY_PREMIUM_REQUIRED_LEVEL.Value)
			return false;
		// The time elapsed since the latest of the three events must exceed the A/B cooldown. At
		// CurrentTime 5000, with purchase 4000, offer wall 4500 and video 3000, 500 has elapsed,
		// so a cooldown of 600 blocks showing.
		if ((Main.CurrentTime - Math.Max(ProductManager.LastPurchaseTime, Math.Max(IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo))) <= ABVariables.VIDEO_INCENT_CURRENCY_PREMIUM_COOLDOWN.Value)
			return false;

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupVideoIncent.on_decline_click_event += on_decline_click_listener;
		PopupVideoIncent.on_watch_click_event += on_watch_click_listener;

		PlayerResourceDelta player_resource_delta = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, ABVariables.VIDEO_INCENT_CURRENCY_PREMIUM_AMOUNT.Value);

		PopupManager.show<PopupVideoIncent>(player_resource_delta, UIShowSource.InternalInterstitial);

		LastPlacementAlias = placement_alias;

		// This cooldown comes from the A/B variable, not the random interstitial cooldown the
		// other popups use.
		TimeCanShow = Main.CurrentTime + ABVariables.VIDEO_INCENT_CURRENCY_PREMIUM_COOLDOWN.Value;

		base.show(placement_alias, placement_id);
	}

	void on_decline_click_listener()
	{
		// Each button listener removes only itself, so decline and watch are each reported at most
		// once per showing.
		PopupVideoIncent.on_decline_click_event -= on_decline_click_listener;

		on_click("DeclineButton");
	}

	void on_watch_click_listener()
	{
		PopupVideoIncent.on_watch_click_event -= on_watch_click_listener;

		on_click("WatchButton");
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		if (!(popup is PopupVideoIncent))
			return;

		// All three listeners are detached only when a PopupVideoIncent closes.
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		PopupVideoIncent.on_decline_click_event -= on_decline_click_listener;
		PopupVideoIncent.on_watch_click_event -= on_watch_click_listener;

		dismiss();
	}
}
