/*
 * Second step of the return pair: highlights the Earth lineage widget in the fast-travel popup
 * while Space is active. It starts either when the fast-travel popup opens or when
 * TutorialLineageReturn00 is dismissed. In both cases unsubscribe_and_show requires that no
 * tutorial is active and that the popup is open. Closing the popup dismisses it.
 */
using UnityEngine;
using I2.Loc;

public class TutorialLineageReturn01 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineageReturn01>())
        {
            return;
        }

        PopupBase.on_popup_show_event += on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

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
        if (popup_fast_travel == null)
        {
            return null;
        }

        return popup_fast_travel.get_transform_widget_lineage(LineageType.Earth);
    }

    private static void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupFastTravel)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Return00 dismisses itself when the fast-travel popup opens, so the popup-show check may
        // have failed while it was still active; this retry covers that case.
        if (tutorial is TutorialLineageReturn00)
        {
            unsubscribe_and_show();
        }
    }

    private void on_popup_dismiss_listener(PopupBase popup)
    {
        if (popup is PopupFastTravel)
        {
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

        if (KingdomManager.ActiveLineage != LineageType.Space)
        {
            return;
        }

        PopupBase.on_popup_show_event -= on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // Return00 is marked skipped before this step is shown, including when the player opened
        // the popup without Return00 ever appearing.
        TutorialManager.skip<TutorialLineageReturn00>();

        TutorialManager.show<TutorialLineageReturn01>();
    }
}
