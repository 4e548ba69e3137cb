/// <summary>
/// Each tournament login button closes this popup and opens either the Facebook info popup or the
/// guest user name popup.
/// </summary>
public class PopupTournamentLogin : PopupBase
{
    public void on_facebook_click()
    {
        dismiss();
        PopupManager.show<PopupFacebookInfo>(new object[] { UIShowSource.PopupTournamentLoginButtonFacebook });
    }

    public void on_guest_click()
    {
        dismiss();
        PopupManager.show<PopupTournamentUserName>(new object[] { UIShowSource.PopupTournamentLoginButtonGuest });
    }
}
