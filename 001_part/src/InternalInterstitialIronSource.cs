using System;



/// <summary>
/// Shows the partner video popup, limited only by the connection, the shared rules and a random
/// cooldown.
/// </summary>
public class InternalInterstitialIronSource : InternalInterstitialPopupBase
{
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialIronSource::TimeCanShow";

    /// @override
    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupIronSource]; }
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
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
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

        if (!NetworkStateManager.isConnected)
        {
            return false;
        }

        if (SecondsUntilCanShow > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Shows this instance
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // Clicks come through UIBase rather than the popup, so this static event is subscribed for
        // the popup's lifetime.
        UIBase.on_iron_source_clicked_event += on_iron_source_clicked_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupInterstitialIronSource>(UIShowSource.InternalInterstitial);

        // The cooldown is randomized by AdManager.
        TimeCanShow = Main.CurrentTime + AdManager.get_random_interstitial_cooldown();

        base.show(placement_alias, placement_id);
    }

    /// <summary>
    /// Handles clicking the iron source button from inside the video
    /// </summary>
    private void on_iron_source_clicked_listener(UIBase ui_base)
    {
        UIBase.on_iron_source_clicked_event -= on_iron_source_clicked_listener;
        // Recorded under the same button name the purchase offers use.
        on_click("PurchaseButton");
    }

    /// <summary>
    /// Handles popup closed
    /// </summary>
    /// <param name="popup">Popup.</param>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Only this popup's dismissal ends the interstitial.
        if(!(popup is PopupInterstitialIronSource))
        {
            return;
        }

        UIBase.on_iron_source_clicked_event -= on_iron_source_clicked_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
}
