/*
 * Second lucky-event step: once the lucky-event popup is open, highlights its accept button and
 * dismisses when an event is accepted. It starts from the popup opening or from
 * TutorialLuckyEvent00 being dismissed. unsubscribe_and_show also waits while
 * LuckyEventManager.IsIncentAvailable is true. If any Earth lucky event has been collected, both
 * steps are skipped instead.
 */
using UnityEngine;
using I2.Loc;

public class TutorialLuckyEvent01 : TutorialInteractionHighlight
{
    [SerializeField]
    private UILabel m_label;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLuckyEvent01>())
        {
            return;
        }

        PopupBase.on_popup_show_event += on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // The label text uses the localized string whose key comes from
        // ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY, the same key the first step uses.
        UIHelper.set_loc(m_label, "TUTORIAL_LUCKY_EVENT_01", Localization.Get((ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value)));
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        PopupLuckyEvent popup_lucky_event = PopupManager.get<PopupLuckyEvent>();
        if(popup_lucky_event == null)
        {
            return null;
        }

        Transform button_accept = popup_lucky_event.ButtonAcceptTransform;
        UIHelper.restore_buttons(button_accept);

        return button_accept;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        // The accept hook exists only while the tutorial is up and is removed in on_dismiss_start.
        LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
    }

    private void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        dismiss();
    }

    private static void on_popup_show_listener(PopupBase popup)
    {
        if(popup is PopupLuckyEvent)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Retry for when the popup opened while TutorialLuckyEvent00 was still active and the
        // is_any_active check failed.
        if(tutorial is TutorialLuckyEvent00)
        {
            unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_any_active())
        {
            return;
        }

        if (!PopupManager.is_active<PopupLuckyEvent>())
        {
            return;
        }

        // Returns without unhooking, so the next popup opening or step-one dismissal tries again.
        if(LuckyEventManager.IsIncentAvailable)
        {
            return;
        }

        PopupBase.on_popup_show_event -= on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // Skip if a lucky event has already been accepted
        if (Statistics.get_num_lucky_events_collected(LineageType.Earth) > 0)
        {
            TutorialManager.skip<TutorialLuckyEvent00>();
            TutorialManager.skip<TutorialLuckyEvent01>();
            return;
        }
        
        TutorialManager.show<TutorialLuckyEvent01>();
    }
}
