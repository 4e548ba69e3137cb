/*
 * Points the player to pending social requests. A tap routes to a no-internet popup, the inbox
 * screen or a login info popup. The toast is relevant only while the request list is non-empty,
 * and its on-time and cooldown come from ABVariables, with the cooldown measured from a saved
 * TimeDismissed.
 */
using System.Collections;
using UnityEngine;

public class ToastInbox : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastInbox::TimeDismissed";

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        // Stamped before the connection check, so a tap that ends in the no-internet popup still
        // starts the cooldown.
        TimeDismissed = Main.CurrentTime;

        if (!NetworkStateManager.isConnected) {
            PopupManager.show<PopupNoInternet>(UIShowSource.ToastInbox);
            return;
        }

        // Logged-in players go straight to the inbox; others see the info popup instead.
        if (GCFacebookManager.Instance.IsLoggedIn) {
            ScreenManager.show<ScreenFacebookInbox>(UIShowSource.ToastInbox);
        } else {
            PopupManager.show<PopupFacebookInfo>(UIShowSource.ToastInbox);
        }
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        // With no requests there is nothing to show, even if the toast is still within its
        // on-time.
        if (GCFacebookManager.Instance.Requests.Count == 0) {
            return false;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        return Main.CurrentTime - TimeDismissed >= ABVariables.SOCIAL_TOAST_INBOX_TIME_OFF.Value;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = ABVariables.SOCIAL_TOAST_INBOX_TIME_ON.Value;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }
}
