/*
 * Shows either a login or a logout option depending on the current Facebook login state. Each
 * button dismisses the popup before acting.
 */
using UnityEngine;

public class PopupFacebookInfo : PopupBase
{
    [SerializeField] GameObject m_display_login;
    [SerializeField] GameObject m_display_logout;

    public void on_login_click()
    {
        dismiss();
        on_facebook_connect_click();
    }

    public void on_logout_click()
    {
        dismiss();
        GCFacebookManager.Instance.logout();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // The login state is read once per show, so the options do not change while the popup is
        // open.
        var is_logged_in = GCFacebookManager.Instance.IsLoggedIn;

        NGUITools.SetActive(m_display_login, !is_logged_in);
        NGUITools.SetActive(m_display_logout, is_logged_in);
    }
}
