/*
 * Highlights the gold empire button on the menu screen right after TutorialGoldEmpire00 is
 * dismissed, and dismisses when the gold empire screen opens.
 */
using UnityEngine;

public class TutorialGoldEmpire01 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialGoldEmpire01>())
        {
            return;
        }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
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
        ScreenMenu screen_menu = ScreenManager.get<ScreenMenu>();
        if (screen_menu == null)
        {
            // Without the menu screen there is nothing to highlight, so null is returned.
            return null;
        }

        return screen_menu.ButtonGoldEmpireTransform;
    }

    void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenGoldEmpire)
        {
            dismiss();
        }
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialGoldEmpire00)
        {
            unsubscribe_and_show();
        }
    }

    static void unsubscribe_and_show()
    {
        // No conditions: the first dismissal of TutorialGoldEmpire00 both unhooks the listener and
        // shows this step.
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialGoldEmpire01>();
    }
}
