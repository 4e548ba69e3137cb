/*
 * Shows the countdown and effect of the current timed lucky event, and a tap expands or collapses
 * extra detail. show fills in the labels and starts an expansion lasting m_expand_duration, while
 * the wait hook keeps the timer label current. expand_coroutine counts m_expand_time down. A tap
 * while expanded shortens that time so the panel collapses soon, and dismiss zeroes it and plays
 * the collapse directly.
 */
using System.Collections;
using UnityEngine;

public class ToastLuckyEventTimer : ToastBase {
    [SerializeField] private UILabel m_label_timer;
    [SerializeField] private UILabel m_label_effect;
    [SerializeField] private UITweener[] m_tweens_expand;
    [SerializeField] private float m_expand_duration = 1f;

    private float m_expand_time;

    public override void on_click() {
        // base.on_click is not called, so a tap only toggles the expansion.
        if (m_expand_time > float.Epsilon) {
            // A small positive value rather than zero lets the running coroutine leave its loop
            // and play the collapse itself shortly after.
            m_expand_time = 0.01f;
        } else {
            m_expand_time = m_expand_duration;
            StartCoroutine(expand_coroutine());
        }
    }

    public override void show() {
        base.show();

        LuckyEventTimedEffect current_timed_event = LuckyEventManager.CurrentTimedEvent;
        // With no timed event or no time left, the labels keep their old text and no expansion
        // starts.
        if (current_timed_event == null || current_timed_event.SecondsRemaining <= 0.0) {
            return;
        }

        // The effect label is localized per event type, with the formatted multiplier as its
        // argument.
        UIHelper.set_loc(m_label_effect, StringDefinitions.KEYS_DESCRIPTION_LUCKY_EVENT_SHORT[current_timed_event.LuckyEventType], StringDefinitions.double_to_string(current_timed_event.Multiplier, 2, true));
        UIHelper.set_timer(m_label_timer, current_timed_event.SecondsRemaining);

        m_expand_time = m_expand_duration;
        StartCoroutine(expand_coroutine());
    }

    public override void dismiss(bool reset_remaining_wait = true) {
        base.dismiss(reset_remaining_wait);

        // Only an expanded panel is collapsed, so the reverse tweens are not replayed on an
        // already collapsed one.
        if (m_expand_time > float.Epsilon) {
            m_expand_time = 0f;
            UIHelper.play(m_tweens_expand, false);
        }
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        double seconds_remaining = LuckyEventManager.SecondsRemaining;
        if (seconds_remaining <= 0.0) {
            return false;
        }

        // Hidden when less time remains than the show tween takes. For example, 0.4 seconds left
        // against a 0.5-second tween keeps the toast away.
        return seconds_remaining > UIHelper.get_duration(m_tweens_show);
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        // One extra second makes the wait outlast the event's remaining time.
        m_remaining_wait = (float)LuckyEventManager.CurrentTimedEvent.SecondsRemaining + 1f;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        UIHelper.set_timer(m_label_timer, LuckyEventManager.SecondsRemaining);

        yield break;
    }

    private IEnumerator expand_coroutine() {
        UITweener final_tween = UIHelper.play(m_tweens_expand, true);
        // The hold countdown starts only after the expand tween has finished playing.
        yield return new WaitForSeconds(UIHelper.get_duration(final_tween));

        while (m_expand_time > float.Epsilon) {
            yield return null;
            m_expand_time -= Time.deltaTime;
        }

        UIHelper.play(m_tweens_expand, false);
    }
}
