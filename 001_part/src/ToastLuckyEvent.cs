/*
 * Announces a pending lucky event and opens its popup on tap, playing sounds on appear and on
 * open. On show it picks a bonus or default display, sets a localized title and may flash a
 * subliminal cue for a tuned time. setup_cue delays the show tween so that the cue can finish
 * first. After the show tweens, an on-time from ABVariables counts down, an arrow appears once
 * m_delay_arrow seconds have passed, and the event expires when the time runs out.
 */
using System.Collections;
using UnityEngine;

public class ToastLuckyEvent : ToastBase {
    [SerializeField] private GameObject m_display_arrow;
    [SerializeField] private GameObject m_display_bonus_ux;
    [SerializeField] private GameObject m_display_default;
    [SerializeField] private UIWidget m_subliminal_cue;
    [SerializeField] private float m_delay_arrow;
    [SerializeField] private UILabel[] m_label;

    /// <summary>
    /// The remaining-wait threshold at which the arrow appears, computed again on each showing.
    /// </summary>
    private float m_time_arrow;

    public override void on_click() {
        base.on_click();

        // Checked again on tap because the event may have expired or been cleared since the toast
        // appeared.
        if (is_relevant()) {
            PopupManager.show<PopupLuckyEvent>(UIShowSource.ToastLuckyEvent);
            SoundManager.play_sound(SoundType.EventLuckyOpen);
        }
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (LuckyEventManager.PendingLuckyEventType == LuckyEventType.Invalid) {
            return false;
        }

        // Premium currency events show regardless of the on-time or the soft-currency cap.
        if (LuckyEventManager.PendingLuckyEventType == LuckyEventType.CurrencyPremium) {
            return true;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        // Other events are skipped when the active lineage's soft currency is already at its
        // maximum.
        PlayerResourceType currency_soft = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
        return !PlayerResourceManager.is_amount_maxed(currency_soft);
    }

    public override void setup() {
        base.setup();

        setup_cue();
    }

    public override void show() {
        base.show();

        SoundManager.play_sound(SoundType.EventLuckyAppear);

        NGUITools.SetActive(m_display_bonus_ux, false);
        NGUITools.SetActive(m_display_default, false);

        // The bonus display needs the A/B flag, a cache-triggered event and a token reward; in
        // every other case the default display shows.
        if (ABVariables.RETENTION_DECISION_TREE_BONUS_UX.Value && LuckyEventManager.IsTriggeredFromCache && LuckyEventManager.PendingLuckyEvent.IsToken) {
            NGUITools.SetActive(m_display_bonus_ux, true);
        } else {
            NGUITools.SetActive(m_display_default, true);
        }

        UIHelper.set_loc(m_label, "TITLE_LUCKY_EVENT", Localization.Get(ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value));
        // Example: a frequency of 0.25 shows the cue on roughly a quarter of showings, and the cue
        // is hidden again after LUCKY_EVENTS_TOAST_CUE_TIME seconds.
        NGUITools.SetActive(m_subliminal_cue, UnityEngine.Random.value < ABVariables.LUCKY_EVENTS_TOAST_CUE_FREQUENCY.Value);
        GameHelper.wait_to_call(this, () => NGUITools.SetActive(m_subliminal_cue, false), ABVariables.LUCKY_EVENTS_TOAST_CUE_TIME.Value);
    }

    public override void dismiss(bool reset_remaining_wait = true) {
        base.dismiss(reset_remaining_wait);

        // Hides the arrow again and resets the show delay for the next appearance.
        setup_cue();
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = ABVariables.LUCKY_EVENTS_TOAST_TIME_MAX.Value;
        // Example: a time max of 20 with m_delay_arrow 5 gives m_time_arrow 15, so the arrow shows
        // once 15 or fewer seconds remain.
        m_time_arrow = m_remaining_wait - m_delay_arrow;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            // The event expires together with the toast instead of waiting for a tap.
            LuckyEventManager.expire_lucky_event();
        } else if (m_remaining_wait <= m_time_arrow) {
            // Kept hidden while any tutorial is active; this is checked again on each call.
            NGUITools.SetActive(m_display_arrow, !TutorialManager.is_any_active());
        }

        yield break;
    }

    private void setup_cue() {
        NGUITools.SetActive(m_display_arrow, false);

        // With a frequency of zero or below the cue never shows, so the show delay and cue size
        // are left untouched.
        if (ABVariables.LUCKY_EVENTS_TOAST_CUE_FREQUENCY.Value <= 0f) {
            return;
        }

        // The toast's own show tween starts only after the cue delay plus the cue's visible time.
        set_show_tween_delay(ABVariables.LUCKY_EVENTS_TOAST_CUE_DELAY.Value + ABVariables.LUCKY_EVENTS_TOAST_CUE_TIME.Value);
        m_subliminal_cue.width = m_subliminal_cue.height = ABVariables.LUCKY_EVENTS_TOAST_CUE_DIAMETER.Value;
    }
}
