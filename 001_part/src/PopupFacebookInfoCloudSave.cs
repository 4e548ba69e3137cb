using UnityEngine;

public class PopupFacebookInfoCloudSave : PopupBase
{

    /// <summary>
    /// Closes this popup first, then starts the connect flow.
    /// </summary>
    public void on_login_click()
    {
        dismiss();
        on_facebook_connect_click();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // this popup should never show while the player is logged in
        if (GCFacebookManager.Instance.IsLoggedIn)
        {
            dismiss();
            return;
        }
    }
}
