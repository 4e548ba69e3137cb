/*
 * Offers a video product as an internal interstitial when the base rules pass, the network is
 * connected and the saved cooldown has run out. show opens PopupInterstitialVideo with
 * ProductVariant, which keeps whatever was last assigned to it, and restarts the cooldown from
 * AdManager's random interstitial cooldown.
 */
using static SaveSystem;
using System.Diagnostics;
using System;

public class InternalInterstitialVideo : InternalInterstitialPopupBase
{
	const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialVideo::TimeCanShow";

	public static ProductVideo ProductVariant { get; set; }
	public override string Identifier => EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupVideo];

	public static double TimeCanShow { get { return get_double(SAVE_KEY_TIME_CAN_SHOW); } set { set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
	/// <summary>
	/// Clamped at zero, so a TimeCanShow already in the past reads as no wait.
	/// </summary>
	public static double SecondsUntilCanShow => Math.Max(0f, TimeCanShow - Main.CurrentTime);

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_show_early(double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
		ProductVariant = ProductManager.get_product(ProductVideo.Variant.InternalInterstitialVideo);
	}

	public override bool can_show()
	{
		if (!base.can_show())
			return false;
		if (!NetworkStateManager.isConnected)
			return false;
		if (SecondsUntilCanShow > 0f)
			return false;

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		// Both listeners are attached before the popup opens, so its events reach them.
		UIBase.on_watch_video_clicked_event += on_watch_video_clicked_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;

		PopupManager.show<PopupInterstitialVideo>(ProductVariant, UIShowSource.InternalInterstitial);

		TimeCanShow = Main.CurrentTime + AdManager.get_random_interstitial_cooldown();

		base.show(placement_alias, placement_id);
	}

	void on_watch_video_clicked_listener(UIBase ui_base)
	{
		// Only the first watch click per showing is reported, as "PurchaseButton".
		UIBase.on_watch_video_clicked_event -= on_watch_video_clicked_listener;

		on_click("PurchaseButton");
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		// Other popups' dismissals also raise this static event and are skipped.
		if (!(popup is PopupInterstitialVideo))
			return;

		UIBase.on_watch_video_clicked_event -= on_watch_video_clicked_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}
}
