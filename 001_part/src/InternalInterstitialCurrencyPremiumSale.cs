

/// <summary>
/// Offers the premium-currency sale popup as an internal interstitial when the sale is available
/// and this type's saved cooldown has passed. can_show runs the base popup checks, the network
/// check, sale availability and the cooldown, in that order. show subscribes to the popup's
/// get-currency click and the global dismiss event, opens the popup, starts the cooldown and then
/// lets the base record the shared last-shown time. The setter of TimeCanShow is private, so only
/// show and the debug method move the cooldown.
/// </summary>
public class InternalInterstitialCurrencyPremiumSale : InternalInterstitialPopupBase
{
    #region Constants
    /// <summary>
    /// Save-system key holding the next allowed show time across sessions.
    /// </summary>
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialCurrencyPremiumSale::TimeCanShow";
    #endregion // Constants

    #region Identity
    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupCurrencyPremiumSale]; }
    }
    #endregion // Identity

    #region Properties
    public static double TimeCanShow
    {
        get 
        { 
            return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); 
        }
        private set
        { 
            SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); 
        }
    }

    public static float SecondsUntilCanShow
    {
        // Not clamped, so this goes negative once the cooldown is over: TimeCanShow 500 at current
        // time 800 gives -300. can_show compares the times directly instead.
        get { return (float)(TimeCanShow - Main.CurrentTime); }
    }
    #endregion // Properties

    #region Debug
    //-------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //-------------------------------------------------
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions=false)
    {
        // Calls compile away unless DEBUG or UNITY_EDITOR is defined; passing 0 seconds makes the
        // popup eligible immediately.
        TimeCanShow = Main.CurrentTime + seconds;
    }
    #endregion // Debug

    #region Methods
    //-------------------------------------------------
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

        if (!CurrencyPremiumSale.IsAvailable)
        {
            return false;
        }

        // Strict comparison, so the popup becomes eligible at the exact moment TimeCanShow is
        // reached.
        if (Main.CurrentTime < TimeCanShow)
        {
            return false;
        }

        return true;
    }

    //-------------------------------------------------
    public override void show(string placement_alias, string placement_id)
    {
        PopupCurrencyPremiumSale.on_get_currency_click_event += on_get_currency_click_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupCurrencyPremiumSale>(UIShowSource.InternalInterstitial);

        // The cooldown length comes from ABVariables; with current time 2000 and a value of 600,
        // TimeCanShow becomes 2600.
        TimeCanShow = Main.CurrentTime + ABVariables.CURRENCY_PREMIUM_SALE_INTERSTITIAL_COOLDOWN.Value;

        base.show(placement_alias, placement_id);
    }

    //-------------------------------------------------
    private void on_get_currency_click_listener()
    {
        // Self-removal reports the get-currency click only once per showing.
        PopupCurrencyPremiumSale.on_get_currency_click_event -= on_get_currency_click_listener;
        on_click("GetCurrencyButton");
    }

    //-------------------------------------------------
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Dismissals of unrelated popups are ignored, since the dismiss event is shared.
        if(!(popup is PopupCurrencyPremiumSale))
        {
            return;
        }

        PopupCurrencyPremiumSale.on_get_currency_click_event -= on_get_currency_click_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
    #endregion // Methods
}
