/*
 * Prompts the player to update and opens the market address. It shows at most once per pending
 * request, and only when the update flag is set and the player meets the session, level and Earth
 * advisor requirements.
 */
using UnityEngine;

/*==============================================================================================
 * This popup appears to direct users to the app store to get the latest version of the game.
 *=============================================================================================*/

public class PopupVersionUpdate : PopupBase
{
    public const int PLAYER_LEVEL_REQUIREMENT = 9;
    public const int SESSION_REQUIREMENT = 2;

    public static bool IsPending { get; set; }

    public static bool show_if_pending(UIShowSource source)
    {
        if (!IsPending)
            return false;

        // The flag is cleared before the checks, so a request that fails them is used up, not
        // retried. Example: at level 8 with every other check passing, the method returns false
        // and nothing stays pending.
        IsPending = false;
        if (!ABVariables.IS_UPDATE_AVAILABLE.Value || Main.Session < SESSION_REQUIREMENT || PlayerManager.Level < PLAYER_LEVEL_REQUIREMENT || Statistics.get_num_advisors_unlocked(LineageType.Earth) == 0)
            return false;

        PopupManager.show<PopupVersionUpdate>(source);
        return true;
    }

    public void on_confirm_click()
    {
        dismiss();
        UIManager.open_url(Main.WebAddressMarket);
    }
}
