/*
 * Offers a toast that opens the fortune wheel screen while both the wheel and its incentive are
 * available. A player who holds a token but has never spent one always qualifies. Otherwise a
 * shown toast stays up for 15 seconds, and once that on-time runs out a saved TimeDismissed holds
 * it back for 180 seconds. show also toggles a video-event badge.
 */
using System.Collections;
using UnityEngine;

public class ToastFortuneWheel : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastFortuneWheel::TimeDismissed";

    private const float SECONDS_TOAST_TIME_OFF = 3f * 60f;
    private const float SECONDS_TOAST_TIME_ON = 15f;

    [SerializeField] private GameObject m_display_video_event;

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        ScreenManager.show<ScreenFortuneWheel>(UIShowSource.ToastFortuneWheel);
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (!FortuneWheelManager.IsAvailable || !FortuneWheelManager.IsIncentAvailable) {
            return false;
        }

        // A first-time token holder bypasses both the on-time and the cooldown checks, so the
        // toast keeps coming back until a token is spent.
        if (Statistics.get_num_spent(PlayerResourceType.TokenFortuneWheel) == 0.0 && PlayerResourceManager.has_amount(PlayerResourceType.TokenFortuneWheel, 1.0)) {
            return true;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        // A tap does not stamp TimeDismissed here; only the on-time running out in on_wait starts
        // the cooldown.
        return Main.CurrentTime - TimeDismissed >= SECONDS_TOAST_TIME_OFF;
    }

    public override void show() {
        base.show();

        // The badge is visible only when the fortune wheel is the active video event and that
        // feature is active.
        NGUITools.SetActive(m_display_video_event, VideoEventManager.ActiveVideoEvent == VideoEventType.FortuneWheel && VideoEventManager.FeatureState == FeatureState.Active);
    }

    protected override int fetch_priority() {
        return ABVariables.TOAST_PRIORITY_DAILY_GIFT.Value;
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
}
