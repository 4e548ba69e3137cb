/// <summary>
/// Offers the advisor gacha sale popup as an internal interstitial, gated by connection, sale
/// availability, the player's gacha tokens and a saved cooldown time. show subscribes to the
/// popup's click and dismiss events, opens the popup and moves the next allowed time forward by the
/// configured cooldown. The click listener reports one click and unsubscribes itself. The dismiss
/// listener drops both subscriptions and dismisses the interstitial.
/// </summary>
public class InternalInterstitialAdvisorGachaSale : InternalInterstitialPopupBase
{
	public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupAdvisorGachaSale]; } }

	public static double TimeCanShow
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); }
	}

	/// <summary>
	/// Negative once the cooldown has passed; with nothing saved, TimeCanShow reads as 0.
	/// </summary>
	public static float SecondsUntilCanShow { get { return (float)(TimeCanShow - Main.CurrentTime); } }

	const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialAdvisorGachaSale::TimeCanShow";

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_show_early(double seconds, bool ignore_conditions = false)
	{
		TimeCanShow = Main.CurrentTime + seconds;
	}

	public override bool can_show()
	{
		if (!base.can_show())
		{
			return false;
		}

		if (!NetworkStateManager.isConnected)
		{
			return false;
		}

		if (!AdvisorGachaSale.IsAvailable)
		{
			return false;
		}

		// Blocked only when the player holds both silver and gold tokens; with either one at zero,
		// it can still show.
		if (PlayerResourceManager.get_amount(PlayerResourceType.TokenGachaSilver) > 0 && PlayerResourceManager.get_amount(PlayerResourceType.TokenGachaGold) > 0)
		{
			return false;
		}

		if (Main.CurrentTime < TimeCanShow)
		{
			return false;
		}

		return true;
	}

	public override void show(string placement_alias, string placement_id)
	{
		PopupAdvisorGachaSale.on_gacha_click_event += on_gacha_click_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupManager.show<PopupAdvisorGachaSale>(UIShowSource.InternalInterstitial);
		TimeCanShow = Main.CurrentTime + ABVariables.ADVISOR_GACHA_SALE_INTERSTITIAL_COOLDOWN.Value;

		base.show(placement_alias, placement_id);
	}

	void on_gacha_click_listener()
	{
		PopupAdvisorGachaSale.on_gacha_click_event -= on_gacha_click_listener;

		on_click("GetCurrencyButton");
	}

	/// <summary>
	/// Dismissals of other popups are ignored. Unsubscribing the click handler here also covers a
	/// popup closed without a click.
	/// </summary>
	void on_popup_dismiss_listener(PopupBase popup)
	{
		if (!(popup is PopupAdvisorGachaSale))
		{
			return;
		}

		PopupAdvisorGachaSale.on_gacha_click_event -= on_gacha_click_listener;

		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

		dismiss();
	}
}
