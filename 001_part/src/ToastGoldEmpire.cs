/*
 * Promotes the Gold Empire currency offer while its notice is active and opens the offer popup on
 * tap. The on-time and cooldown are read from ABVariables. A saved TimeDismissed, stamped on tap
 * or when the on-time runs out, controls when the toast may reappear, and show toggles a
 * video-event badge.
 */
using System.Collections;
using UnityEngine;

public class ToastGoldEmpire : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastGoldEmpire::TimeDismissed";

    [SerializeField] private GameObject m_display_video_event;

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        TimeDismissed = Main.CurrentTime;

        PopupManager.show<PopupCurrencyGoldEmpireOffer>(UIShowSource.ToastGoldEmpire);
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (!NoticeManager.is_active(NoticeType.GoldEmpire)) {
            return false;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        // Example: with a time-off of 600 and a dismissal at 1000, the toast may return from
        // CurrentTime 1600 onward.
        return Main.CurrentTime - TimeDismissed >= ABVariables.GOLD_EMPIRE_TOAST_TIME_OFF.Value;
    }

    public override void show() {
        base.show();

        // Visible only when Gold Empire is the active video event and the video event feature is
        // active.
        NGUITools.SetActive(m_display_video_event, VideoEventManager.ActiveVideoEvent == VideoEventType.GoldEmpire && VideoEventManager.FeatureState == FeatureState.Active);
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = ABVariables.GOLD_EMPIRE_TOAST_TIME_ON.Value;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }
}
