/*
 * Shows a one-time tutorial that highlights the product grid of the advisor gacha popup, but only
 * while the Space lineage is active. register hooks the global popup-show event unless the
 * tutorial is already complete. When an advisor gacha popup appears, unsubscribe_and_show checks
 * the lineage and that the popup is still active, then drops the hook and asks TutorialManager to
 * show the tutorial. While the tutorial is up, any screen being shown dismisses it.
 */
using UnityEngine;
using I2.Loc;

public class TutorialLineageAdvisorGacha00 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineageAdvisorGacha00>())
        {
            return;
        }

        PopupBase.on_popup_show_event += on_popup_show_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        PopupAdvisorGacha popup_advisor_gacha = PopupManager.get<PopupAdvisorGacha>();
        if (popup_advisor_gacha == null)
        {
            return null;
        }

        return popup_advisor_gacha.WidgetProductGrid;
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        dismiss();
    }

    private static void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupAdvisorGacha)
        {
            unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        if (KingdomManager.ActiveLineage != LineageType.Space)
        {
            return;
        }

        if (!PopupManager.is_active<PopupAdvisorGacha>())
        {
            return;
        }

        // Unhooked only after both checks pass, so opening the popup in another lineage leaves the
        // tutorial waiting for a later opening.
        PopupBase.on_popup_show_event -= on_popup_show_listener;

        TutorialManager.show<TutorialLineageAdvisorGacha00>();
    }
}
