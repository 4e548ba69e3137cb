/*
 * Second step of the chain. When a TutorialPrestige00 is dismissed, it shows a highlight on the
 * prestige button of ScreenMenu, and it dismisses itself once a ScreenPrestige is shown, which is
 * what TutorialPrestige02 waits for.
 */
using UnityEngine;

public class TutorialPrestige01 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige01, TutorialPrestige04>()) { return; }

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
        // Returns null when no ScreenMenu can be fetched, so there is nothing to highlight.
        if (screen_menu == null) { return null; }

        return screen_menu.ButtonPrestigeTransform;
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        if (screen as ScreenPrestige != null) { dismiss(); }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Other tutorials' dismissals are ignored. Only a TutorialPrestige00 moves the chain on.
        if (tutorial as TutorialPrestige00 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        // The listener is removed before showing, so a second dismissal of step 00 cannot show
        // this step again.
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialPrestige01>();
    }
}
