using System;



/// <summary>
/// Offers the tap booster until the player owns every tier; it does not require a network
/// connection.
/// </summary>
public class InternalInterstitialMidasTap : InternalInterstitialPopupBase
{
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialMidasTap::TimeCanShow";

    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupMidasTap]; }
    }

    /// <summary>
    /// Getter/Setter the time "linking" interstitial can show
    /// </summary>
    public static double TimeCanShow
    {
        get { 
            return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0);
        }
        set { 
            SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value);
        }
    }

    /// <summary>
    /// Time until the "linking" interstitual can show
    /// </summary>
    /// <value>The time until can show.</value>
    public static double SecondsUntilCanShow
    {
        get
        {
            return Math.Max(0, TimeCanShow - Main.CurrentTime);
        }
    }

    #region Debug Methods
    //-------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //-------------------------------------------------
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions=false)
    {
        TimeCanShow = Main.CurrentTime + seconds;
    }
    #endregion

    /// <summary>
    /// Determines if this popup can show
    /// </summary>
    /// <returns><c>true</c> if can show; otherwise, <c>false</c>.</returns>
    public override bool can_show()
    {
        if (!base.can_show())
        {
            return false;
        }

        // When the shop's temporary multipliers are enabled, this popup is never shown.
        if(ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value)
        {
            return false;
        }

        // Fixed minimum of level 5, checked in addition to the shared level rule in the base
        // class.
        if (PlayerManager.Level < 5)
            return false;

        // Once the current tier reaches the maximum there is nothing left to sell.
        if (TapManager.MidasTierCurrent >= TapManager.MidasTierMax)
        {
            return false;   // user has all midas purchases
        }

        if (SecondsUntilCanShow > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Shows this popup
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        PopupMidasTap.on_purchase_click_event += on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupMidasTap>(UIShowSource.InternalInterstitial);

        // The cooldown comes from an A/B variable and starts when the popup opens.
        TimeCanShow = Main.CurrentTime + ABVariables.MIDAS_TAP_POPUP_COOLDOWN.Value;

        base.show(placement_alias, placement_id);
    }

    /// <summary>
    /// Handles purchase click of the popup
    /// </summary>
    private void on_purchase_click_listener()
    {
        // Removed after the first click so repeated taps are not counted.
        PopupMidasTap.on_purchase_click_event -= on_purchase_click_listener;
        on_click("PurchaseButton");
    }

    /// <summary>
    /// Handles popup closed
    /// </summary>
    /// <param name="popup">Popup.</param>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Dismissals of other popups pass through unchanged.
        if(!(popup is PopupMidasTap))
        {
            return;
        }

        PopupMidasTap.on_purchase_click_event -= on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
}
