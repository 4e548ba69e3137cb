

/// <summary>
/// Offers the premium-currency subscription popup as an internal interstitial to players who have
/// no time left on a subscription. can_show runs the base popup checks, then the network check,
/// availability, remaining subscription time and this type's saved cooldown. show opens the offer
/// popup, restarts the cooldown and lets the base record the shared last-shown time. It reports no
/// click and only waits for the offer popup's dismissal before calling dismiss.
/// </summary>
public class InternalInterstitialCurrencyPremiumSubscription : InternalInterstitialPopupBase
{
    #region Constants
    /// <summary>
    /// Persisted next allowed show time.
    /// </summary>
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialCurrencyPremiumSubscription::TimeCanShow";
    #endregion // Constants

    #region Identity
    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupCurrencyPremiumSubscriptionOffer]; }
    }
    #endregion // Identity

    #region Properties
    //-------------------------------------------------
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

    //-------------------------------------------------
    public static float SecondsUntilCanShow
    {
        // Not clamped, so the value is negative once the cooldown is over; for example,
        // TimeCanShow 100 at time 160 gives -60.
        get { return (float)(TimeCanShow - Main.CurrentTime); }
    }
    #endregion // Properties

    #region Debug
    //------------------------------------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //------------------------------------------------------------------------------
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_show_early(double seconds, bool ignore_conditions=false)
    {
        // Calls are only compiled under DEBUG or UNITY_EDITOR; the setter is private, so this
        // method and show are the only writers.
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

        if (!CurrencyPremiumSubscription.IsAvailable)
        {
            return false;
        }

        // Any seconds left on the subscription block the offer.
        if (CurrencyPremiumSubscription.SecondsRemaining > 0)
        {
            return false;
        }

        if (Main.CurrentTime < TimeCanShow)
        {
            return false;
        }

        return true;
    }

    //-------------------------------------------------
    public override void show(string placement_alias, string placement_id)
    {
        // The dismiss handler is attached before the popup opens so its closing is seen here.
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupCurrencyPremiumSubscriptionOffer>(UIShowSource.InternalInterstitial);

        TimeCanShow = Main.CurrentTime + ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_INTERSTITIAL_COOLDOWN.Value;

        base.show(placement_alias, placement_id);
    }

    //-------------------------------------------------
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Other popups share the static dismiss event and are skipped.
        if(!(popup is PopupCurrencyPremiumSubscriptionOffer))
        {
            return;
        }

        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
    #endregion // Methods
}
