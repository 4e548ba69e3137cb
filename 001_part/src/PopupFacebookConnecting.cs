/*
 * Shows a waiting popup while a Facebook login runs, then routes to the connected or disconnected
 * popup. Login failures, cloud save header failures and save-state failures all funnel into
 * dismiss_on_failure. A timer also fires the login-failure path after m_time_out seconds. Each
 * outcome path checks IsShowing first, so only the first result to arrive acts.
 */
using UnityEngine;

public class PopupFacebookConnecting : PopupBase
{
    [SerializeField] float m_time_out;

    protected override void on_show_start()
    {
        base.on_show_start();

        // Removing the listener before adding it keeps it registered only once across repeated
        // shows.
        CloudSaveHandler.on_cloud_data_available_event -= on_cloud_data_available_listener;
        CloudSaveHandler.on_cloud_data_available_event += on_cloud_data_available_listener;
        
        GCFacebookManager.Instance.login();
        // The timeout passes an empty message, so its error text has no second paragraph.
        GameHelper.wait_to_call(this, () => { on_login_failed_listener(string.Empty); }, m_time_out, false);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        
        GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_cloud_save_header_failed_listener;
        GCCloudSaveManager.OnSaveStateLoadFailedEvent  += on_cloud_save_save_state_failed_listener;

        GCFacebookManager.on_login_failed_event   += on_login_failed_listener;
        GCFacebookManager.on_login_complete_event += on_login_complete_listener;
    }

    // exceptions

    void dismiss_on_failure(string message_00, string message_01)
    {
        if (!IsShowing)
        {
            return;
        }

        dismiss();

        // Joins the two parts with a blank line only when the second is present: "A" and "B" give
        // "A\n\nB", while "A" and an empty second part give "A".
        var message = string.Format("{0}{1}{2}", message_00, string.IsNullOrEmpty(message_01) ? string.Empty : "\n\n", message_01);
        PopupManager.show<PopupFacebookDisconnected>(message, UIShowSource.PopupFacebookConnecting);
        return;
    }

    // listeners

    void on_cloud_data_available_listener()
    {
        // Unsubscribes itself, so the restore prompt is queued at most once per subscription.
        CloudSaveHandler.on_cloud_data_available_event -= on_cloud_data_available_listener;
        PopupCloudSaveRestore.IsPending = true;
        PopupManager.queue_pending_popups();
    }

    void on_login_complete_listener()
    {
        if (!IsShowing)
        {
            return;
        }

        dismiss();
        PopupManager.show<PopupFacebookConnected>(UIShowSource.PopupFacebookConnecting);
    }

    void on_cloud_save_header_failed_listener(string message)
    {
        dismiss_on_failure(Localization.Get("ERROR_CLOUD_SAVE_HEADER"), message);
    }

    void on_cloud_save_save_state_failed_listener(string message)
    {
        dismiss_on_failure(Localization.Get("ERROR_CLOUD_SAVE_STATE"), message);
    }

    void on_login_failed_listener(string message)
    {
        dismiss_on_failure(Localization.Get("ERROR_FACEBOOK_CANNOT_LOGIN"), message);
    }
}
