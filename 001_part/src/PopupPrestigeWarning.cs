/// <summary>
/// Warns before a prestige, filling the confirmation title and two descriptions with the plural
/// name of the active prestige currency, and opens PopupPrestigeConfirmation only when the player
/// confirmed.
/// </summary>
public class PopupPrestigeWarning : PopupConfirmation
{
    #region OVERRIDES
    public override void show(params object[] args)
    {
        var resource_string = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige];
        var description_1 = Localization.Format("DESCRIPTION_PRESTIGE_WARNING", resource_string);
        var description_2 = Localization.Format("DESCRIPTION_PRESTIGE_WARNING_INFO", resource_string);
        // The show source is read from args, falling back to UIShowSource.Untracked.
        base.show(Localization.Get("TITLE_PRESTIGE_WARNING"), description_1, description_2, GameHelperTycoon.get_enum<UIShowSource>(args, UIShowSource.Untracked));
    }

    public override void invoke_confirm_callback()
    {
        if (DescisionState == State.Confirmed)
        {
            PopupManager.show<PopupPrestigeConfirmation>(UIShowSource.PopupPrestigeWarning);
        }
    }
    #endregion
}
