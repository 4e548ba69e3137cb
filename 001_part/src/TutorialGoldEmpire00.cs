/*
 * Introduces the gold empire feature once it is available. A heartbeat listener waits until the
 * map is active, the UI is free and no cooldown runs, then shows this step. The continue button
 * opens the menu screen, and the showing of that screen dismisses the step, which lets
 * TutorialGoldEmpire01 start.
 */
using UnityEngine;

public class TutorialGoldEmpire00 : TutorialBase
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialGoldEmpire00, TutorialGoldEmpire01>())
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    public void on_continue_click()
    {
        // Doesn't dismiss here; dismissal comes from on_screen_show_listener once ScreenMenu
        // appears.
        ScreenManager.show<ScreenMenu>(UIShowSource.Tutorial);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        // Attached in add_listeners and removed in on_dismiss_start, so it lives only while the
        // step is shown.
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenMenu)
        {
            dismiss();
        }
    }

    static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy(true, true))
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenMap>())
        {
            return;
        }

        if (TutorialManager.is_on_cooldown())
        {
            return;
        }

        if (!GoldEmpireManager.IsAvailable)
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        TutorialManager.show<TutorialGoldEmpire00>();
    }
}
