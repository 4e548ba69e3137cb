/*
 * Highlights the lucky-event toast on the map as the first step of a pair with
 * TutorialLuckyEvent01, and can reset both steps for players who keep letting lucky events expire.
 * register does nothing once ACCEPTED_LIMIT events (20) have been collected. Otherwise it hooks
 * lineage changes and lucky-event accepted and expired events, and hooks the heartbeat only if the
 * steps are not yet complete. After EXPIRE_LIMIT expiries with no acceptance or lineage change
 * between them, both tutorials are reset. While shown, the tutorial dismisses when the toast stops
 * being relevant or finishes its dismiss tweens.
 */
using UnityEngine;

public class TutorialLuckyEvent00 : TutorialInteractionHighlight
{
    private const int ACCEPTED_LIMIT = 20;
    private const int EXPIRE_LIMIT = 5;

    /// <summary>
    /// Counts expiries since the last acceptance or lineage change; both of those set it back to 0.
    /// </summary>
    private static int s_expired_counter = 0;

    [SerializeField]
    private UILabel m_label;

    public static void register()
    {
        if (Statistics.get_num_lucky_events_collected() >= ACCEPTED_LIMIT)
        {
            return;
        }

        KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
        LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
        LuckyEventManager.on_lucky_event_expired_event += on_lucky_event_expired_listener;

        // The counter hooks are added before this check, so expiries can still reset a pair that
        // is already complete.
        if (TutorialManager.is_complete<TutorialLuckyEvent00, TutorialLuckyEvent01>())
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        UIHelper.set_loc(m_label, "TUTORIAL_LUCKY_EVENT_00", Localization.Get((ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value)));
        // The lucky-event toast is raised to ultra priority while the tutorial points at it.
        UIManager.Toaster.get<ToastLuckyEvent>().set_to_ultra_priority();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        ToastBase.on_dismiss_tweens_finished_event -= on_dismiss_tweens_finished_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        ToastLuckyEvent toast_lucky_event = UIManager.Toaster.get<ToastLuckyEvent>();

        return toast_lucky_event.transform;
    }

    private void on_lucky_event_available_listener(bool available)
    {
        if (!available)
        {
            dismiss();
        }
    }

    private void on_dismiss_tweens_finished_listener(ToastBase toast)
    {
        if (toast is ToastLuckyEvent)
        {
            dismiss();
        }
    }

    /// <summary>
    /// Checked every frame: once the toast is no longer relevant, the highlight has nothing to
    /// point at, so the tutorial dismisses.
    /// </summary>
    private void Update()
    {
        ToastLuckyEvent toast_lucky_event = UIManager.Toaster.get<ToastLuckyEvent>();
        if (toast_lucky_event.is_relevant())
        {
            return;
        }

        dismiss();
    }

    private static void on_lineage_changed_listener(LineageType previous_lineage, LineageType new_lineage)
    {
        s_expired_counter = 0;
    }

    private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        s_expired_counter = 0;
    }

    private static void on_lucky_event_expired_listener(LuckyEvent lucky_event)
    {
        // Pre-increment with EXPIRE_LIMIT 5: expiries one to four return early, and the fifth sets
        // the counter back to 0 and resets both tutorials.
        if (++s_expired_counter < EXPIRE_LIMIT)
        {
            return;
        }

        s_expired_counter = 0;
        
        TutorialManager.reset<TutorialLuckyEvent00>();
        TutorialManager.reset<TutorialLuckyEvent01>();
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy(true, true))
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenMap>())
        {
            return;
        }

        if(!UIManager.Toaster.is_active<ToastLuckyEvent>())
        {
            return;
        }

        // The heartbeat hook is dropped before the collected-count check, so that check runs only
        // once, at the first moment the toast is active on an idle map.
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // Skip if already too many lucky events have been collected
        if (Statistics.get_num_lucky_events_collected() >= ACCEPTED_LIMIT)
        {
            TutorialManager.skip<TutorialLuckyEvent00>();
            TutorialManager.skip<TutorialLuckyEvent01>();
            return;
        }
        
        TutorialManager.show<TutorialLuckyEvent00>();
    }
}
