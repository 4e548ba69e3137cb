/*
 * Asks the player to confirm signing out of Google Play Games: signing out dismisses the popup and
 * calls the manager's logout, while declining dismisses it and reopens PopupGameSocial.
 */
using UnityEngine;

public class PopupGooglePlaySignOut : PopupBase {
    #region Variables
    #endregion

    #region Unity
    #endregion

    #region Adders
    #endregion

    #region Simulation
    #endregion  

    #region Quest
    #endregion

    #region Editor Friend
    #endregion

    #region GUI
    public void on_decline_click() {
        dismiss();
        PopupManager.show<PopupGameSocial>(UIShowSource.PopupGooglePlaySignOutButtonDecline);
    }

    public void on_sign_out_click() {
        dismiss();
        GCGooglePlayGamesManager.Instance.logout();
    }

    public override bool navigate_backwards() {
        // The back gesture counts as a decline only when the base class accepts it.
        if (base.navigate_backwards()) {
            on_decline_click();
            return true;
        }
        return false;
    }
    #endregion
}
