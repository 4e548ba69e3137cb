/// <summary>
/// Tournament prestige warning built on the confirmation popup. Its texts name the active prestige
/// currency, confirming opens the prestige confirmation popup, and a timer shows the tournament's
/// remaining seconds.
/// </summary>
public class PopupTournamentPrestige : PopupConfirmation
{
    // Show the confirmation popup for tournament prestige.
    public override void show(params object[] args)
    {
        // The plural display name of the active prestige currency fills both localized
        // descriptions.
        string currency_name = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige];

        string description_00 = Localization.Format("DESCRIPTION_TOURNAMENT_PRESTIGE_WARNING", new object[] { currency_name });
        string description_01 = Localization.Format("DESCRIPTION_TOURNAMENT_PRESTIGE_WARNING_INFO", new object[] { currency_name });

        base.show(Localization.Get("TITLE_PRESTIGE_WARNING"), description_00, description_01, GameHelperTycoon.get_enum(args, UIShowSource.Untracked));
    }

    // When the confirm button is clicked, bring up the confirmation popup for prestiging.
    public override void invoke_confirm_callback()
    {
        // Only a confirmed decision continues to the prestige confirmation popup; any other state
        // does nothing.
        if (DescisionState == State.Confirmed)
        {
            PopupManager.show<PopupPrestigeConfirmation>(new object[] { UIShowSource.PopupTournamentPrestigeConfirm });
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        start_timer();
    }

    protected override void fetch_seconds()
    {
        m_seconds = TournamentManager.SecondsRemaining;
    }
}
