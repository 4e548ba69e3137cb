using System;
using System.Collections.Generic;

/// <summary>
/// An in-house interstitial (one of the game's own pop-ups) served through the ad mediation by
/// InternalInterstitialAdapter. Showing and dismissing it are reported back as any network's ad
/// would be.
/// </summary>
public abstract class InternalInterstitial
{
    public static event Action<InternalInterstitial> on_show_event;

    /// <summary>
    /// The name it is registered and placed under.
    /// </summary>
    public abstract string Identifier { get; }

    public string PlacementAlias { get; private set; }
    public string PlacementID { get; private set; }

    public abstract bool can_show();

    public virtual void show(string placement_alias, string placement_id)
    {
        PlacementAlias = placement_alias;
        PlacementID = placement_id;

        if (on_show_event != null)
            on_show_event(this);

        InternalInterstitialAdapter.report(InternalInterstitialAdapter.CALLBACK_DISPLAYED, placement_alias, placement_id);
    }

    /// <summary>
    /// Records which button of the pop-up the player pressed.
    /// </summary>
    protected void on_click(string button_name)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["Button"] = button_name;
        data["Placement"] = PlacementID;
        Metrics.track_event(new MetricEventData("Clicked", "Interstitial", Identifier, data));
    }

    /// <summary>
    /// Ends the interstitial once its pop-up is closed.
    /// </summary>
    protected void dismiss()
    {
        InternalInterstitialAdapter.report(InternalInterstitialAdapter.CALLBACK_DISMISSED, PlacementAlias, PlacementID);
    }
}
