/*
 * Suggests the Midas tap upgrade once the player has tapped houses often enough. A house-tap
 * listener counts the taps, and the count resets when the toast is tapped or a resume starts a new
 * session. The toast also needs level 5, an unmaxed Midas tier and the temporary-multiplier shop
 * flag turned off. It then uses a 120-second on-time and a 300-second cooldown measured from a
 * saved TimeDismissed.
 */
using System.Collections;
using UnityEngine;

public class ToastMidasTap : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastMidasTap::TimeDismissed";

    private const float SECONDS_TOAST_TIME_ON = 120f;
    private const float SECONDS_TOAST_TIME_OFF = 5f * 60f;
    private const int NUM_HOUSE_TAPS = 25;

    /// <summary>
    /// Held in memory only, so the count also starts from zero when the app starts.
    /// </summary>
    private int m_num_house_taps;

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        // Clearing the count means another 25 house taps are needed before the toast can reappear;
        // TimeDismissed is not stamped here.
        m_num_house_taps = 0;

        PopupManager.show<PopupMidasTap>(UIShowSource.ToastMidasTap);
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value) {
            return false;
        }

        if (PlayerManager.Level < 5) {
            return false;
        }

        if (TapManager.MidasTierCurrent >= TapManager.MidasTierMax) {
            return false;
        }

        // Checked before the on-time test, so a reset count hides the toast even while its on-time
        // is running.
        if (m_num_house_taps < NUM_HOUSE_TAPS) {
            return false;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        // Example: dismissed at 1000, the toast may return from CurrentTime 1300 once the tap
        // count is met.
        return Main.CurrentTime - TimeDismissed >= SECONDS_TOAST_TIME_OFF;
    }

    public override void add_listeners() {
        base.add_listeners();

        BuildingHouse.on_house_tap_event += on_house_tap_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
    }

    protected override int fetch_priority() {
        return ABVariables.TOAST_PRIORITY_MIDAS_TAP.Value;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = SECONDS_TOAST_TIME_ON;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }

    private void on_house_tap_listener(BuildingHouse.TapInfo tap_info) {
        m_num_house_taps++;
    }

    private void on_application_resume_listener(bool is_new_session_on_return) {
        if (is_new_session_on_return) {
            m_num_house_taps = 0;
        }
    }
}
