using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Promotes the profit boost only while the active lineage's boost has at most INTERSTITIAL_TRIGGER
/// seconds left, at most once per INTERSTITIAL_COOLDOWN for that lineage.
/// </summary>
public class InternalInterstitialProfitBoost : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const double INTERSTITIAL_COOLDOWN = 14400; // 4 Hours the delay in seconds before this interstitial becomes available after being shown once
    /// <summary>
    /// Compared against remaining boost seconds, so a boost with 1800 or fewer seconds left passes,
    /// and one with 1801 left does not.
    /// </summary>
    private const double INTERSTITIAL_TRIGGER = 1800; // 30 minutes before the profit boost ends we trigger the interstitial
    /// <summary>
    /// Each lineage keeps its own cooldown, so showing the popup in Earth does not block it in
    /// Space or Jungle. The Invalid entry keeps the lookup from throwing when no lineage is active.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_TIME_CAN_SHOW = new Dictionary<LineageType, string>
    {
        { LineageType.Invalid, string.Empty },
        { LineageType.Earth, "InternalInterstitialProfitBoost::TimeCanShowEarth" },
        { LineageType.Space, "InternalInterstitialProfitBoost::TimeCanShowSpace" },
        { LineageType.Jungle, "InternalInterstitialProfitBoost::TimeCanShowJungle" },
    };

    #endregion // Consts

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW[KingdomManager.ActiveLineage], 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW[KingdomManager.ActiveLineage], value); } }
    /// <summary>
    /// Clamped at zero, so a saved time in the past, or the default 0 on a fresh save, reads as
    /// "can show now".
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialProfitBoost.TimeCanShow - Main.CurrentTime); } }
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupProfitBoost]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Moves the saved show time for the active lineage only; the other checks in can_show
        // still apply.
        InternalInterstitialProfitBoost.TimeCanShow = Main.CurrentTime + seconds;
    }
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // are we not within 30 minutes?
        if (ProfitBoostManager.get_seconds_remaining(KingdomManager.ActiveLineage) > INTERSTITIAL_TRIGGER) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialProfitBoost.SecondsUntilCanShow > 0) { return false; }

        // yay
        return true;
    }
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        ProfitBoostManager.on_profit_boost_activated_event += this.on_profit_boost_activated_listener;
        // This is a static event shared by every popup, so the dismiss listener must filter by
        // popup type before unsubscribing.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupProfitBoost>(UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialProfitBoost.TimeCanShow = (Main.CurrentTime + INTERSTITIAL_COOLDOWN);

        // super
        base.show(placement_alias, placement_id);
    }

    // Listeners_________________________________________
    #region Listeners

    private void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        // deregister the callback
        ProfitBoostManager.on_profit_boost_activated_event -= this.on_profit_boost_activated_listener;

        // log click
        base.on_click("PurchaseButton");
    }
    /// <summary>
    /// Runs for every popup dismissed while subscribed. Only a PopupProfitBoost ends this
    /// interstitial, so other popups leave both subscriptions in place.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupProfitBoost)) { return; }

        // deregister the callback
        ProfitBoostManager.on_profit_boost_activated_event -= this.on_profit_boost_activated_listener;
        // Both handlers are removed here, so a boost activated after the popup closes is not
        // logged as a click for this interstitial.
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
