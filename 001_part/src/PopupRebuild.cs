/*
 * Rebuild offer. Confirming calls BuildingManager.rebuild_buildings and, if the show argument asks
 * for it, opens ScreenPrestige; declining opens the same screen and raises a static event. A held
 * prestige token confirms directly, and otherwise premium currency is used after confirmation.
 * When currency is short, IsPending is set so show_if_pending can reopen the popup later.
 */
using System;
using UnityEngine;

public class PopupRebuild : PopupBase
{
	#region Fields
	[SerializeField] WidgetPlayerResource m_widget_player_resource;
	[SerializeField] UILabel              m_label_price;

	bool m_show_screen_prestige;
	#endregion

	#region Properties
	public static bool IsPending { get; set; }
	#endregion

	#region Methods
	/// <summary>
	/// Unlike showing, this leaves IsPending set; only decline or confirm clears it.
	/// </summary>
	public static bool show_if_pending(UIShowSource source)
	{
		if (!IsPending)
			return false;

		PopupManager.show<PopupRebuild>(true, source);
		return true;
	}

	public override void show(params object[] args)
	{
		// The first argument decides whether ScreenPrestige follows, and defaults to true when
		// there are no arguments.
		var show_screen_prestige = args.Length > 0 ? GameHelperTycoon.get_bool(args, 0) : true;

		invoke_show(show_screen_prestige, args);
	}

	public void on_purchase_click()
	{
		// Holding at least one prestige token skips the price check and the confirmation.
		if (PlayerResourceManager.has_amount(PlayerResourceType.TokenPrestige, 1.0))
		{
			on_confirm();
			return;
		}

		if (!PlayerResourceManager.has_amount(PlayerManager.PremiumPrestigePrice))
		{
			PopupManager.show<PopupNotEnoughCurrencyPremium>(PlayerManager.PremiumPrestigePrice, UIShowSource.PopupPrestigeConfirmationButtonReset);
			IsPending = true;
			return;
		}

		var description = Localization.Format("DESCRIPTION_CONFIRM_REBUILD", StringDefinitions.build_string(PlayerManager.PremiumPrestigePrice));

		PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_CONFIRM_REBUILD"), description, UIShowSource.PopupRebuildButtonPurchase);

		PopupConfirmationPremium.OnConfirm = on_confirm;
	}

	public void on_decline_click()
	{
		dismiss();

		IsPending = false;

		if (m_show_screen_prestige)
			ScreenManager.show<ScreenPrestige>(UIShowSource.PopupRebuildButtonDecline);

		if (on_rebuild_decline_event != null)
			on_rebuild_decline_event();
	}

	public static event Action on_rebuild_decline_event;
	#endregion

	#region Overrides
	protected override void on_show_start()
	{
		base.on_show_start();

		// The price label shows LABEL_FREE while any prestige token is held.
		var has_free_prestige = PlayerResourceManager.get_amount(PlayerResourceType.TokenPrestige) > 0.0;

		m_widget_player_resource.NGUITools_SetActive(has_free_prestige);
        UIHelper.set_value(m_label_price, has_free_prestige ? Localization.Get("LABEL_FREE") : StringDefinitions.double_to_string(PlayerManager.PremiumPrestigePrice.Amount, 2, true));
	}
	#endregion

	#region Utilities
	void invoke_show(bool show_screen_prestige, params object[] args)
	{
		m_show_screen_prestige = show_screen_prestige;

		base.show(args);
	}

	void on_confirm()
	{
		dismiss();

		IsPending = false;

		BuildingManager.rebuild_buildings();

		if (m_show_screen_prestige)
			ScreenManager.show<ScreenPrestige>(UIShowSource.PopupRebuildButtonPurchase);
	}
	#endregion
}
