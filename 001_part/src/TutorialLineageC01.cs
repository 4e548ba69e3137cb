/*
 * Second step of the Jungle pair: highlights the Jungle lineage widget inside the fast-travel
 * popup. It can start from two directions, the popup opening or TutorialLineageC00 being
 * dismissed, and both lead into unsubscribe_and_show. That method waits until no tutorial is
 * active, the popup is open and Jungle is unlocked. As in C00, an already unlocked Jungle kingdom
 * skips both steps. Closing the fast-travel popup dismisses the tutorial, and dismissal also calls
 * AdvisorManager.activate_all_possible for Jungle.
 */
using UnityEngine;
using I2.Loc;

public class TutorialLineageC01 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineageC01>())
        {
            return;
        }

        PopupBase.on_popup_show_event += on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        AdvisorManager.activate_all_possible(LineageType.Jungle);

        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        PopupFastTravel popup_fast_travel = PopupManager.get<PopupFastTravel>();
        if(popup_fast_travel == null)
        {
            return null;
        }

        return popup_fast_travel.get_transform_widget_lineage(LineageType.Jungle);
    }

    private static void on_popup_show_listener(PopupBase popup)
    {
        if(popup is PopupFastTravel)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // C00 dismisses itself when the fast-travel popup opens, so at that popup-show event C00
        // may still count as active and the is_any_active check fails. Retrying on C00's dismissal
        // lets this step start while the popup is already open.
        if(tutorial is TutorialLineageC00)
        {
            unsubscribe_and_show();
        }
    }

    private void on_popup_dismiss_listener(PopupBase popup)
    {
        if(popup is PopupFastTravel)
        {
            // The handler unhooks itself before calling dismiss; on_dismiss_start removes the same
            // handler again.
            PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;

            dismiss();
        }
    }

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_any_active())
        {
            return;
        }

        if (!PopupManager.is_active<PopupFastTravel>())
        {
            return;
        }

        if (!KingdomManager.is_lineage_unlocked(LineageType.Jungle))
        {
            return;
        }

        PopupBase.on_popup_show_event -= on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // Same rule as in C00: an existing Jungle kingdom means both steps are marked skipped
        // instead of shown.
        if (KingdomManager.get_max_kingdom_unlocked(LineageType.Jungle) != KingdomType.Invalid)
        {
            TutorialManager.skip<TutorialLineageC00>();
            TutorialManager.skip<TutorialLineageC01>();
            return;
        }

        TutorialManager.show<TutorialLineageC01>();
    }
}
