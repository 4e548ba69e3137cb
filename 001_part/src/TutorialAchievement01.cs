/*
 * Follow-up step that highlights the achievements button on the menu screen after
 * TutorialAchievement00 is dismissed, and ends when the achievements screen is shown. register
 * listens for tutorial dismissals only while this step is incomplete; the first dismissal of
 * TutorialAchievement00 removes that listener and shows this step. While shown, it watches screen
 * shows, subscribing in add_listeners and unsubscribing at the start of dismissal.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class TutorialAchievement01 : TutorialInteractionHighlight
{
    //--------------------------------------------------------------//
    // System methods
    //--------------------------------------------------------------//
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialAchievement01>())
            return;

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void on_dismiss_start()
    {
        // The base runs first, then the screen listener from add_listeners is removed so it cannot
        // dismiss twice.
        base.on_dismiss_start();

        // unsubscribe
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // The index is ignored; null is returned while the menu screen is not available.
        ScreenMenu screen_menu = ScreenManager.get<ScreenMenu>();

        if (screen_menu == null)
            return null;

        return screen_menu.ButtonAchievementsTransform;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    private void on_screen_show_listener(ScreenBase screen)
    {
        // Only ScreenAchievements completes the step; other screens are ignored.
        if (screen is ScreenAchievements)
        {
            dismiss();
        }
    }

    //--------------------------------------------------------------//
    // Static Event methods
    //--------------------------------------------------------------//
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Dismissals of any other tutorial leave the listener subscribed and waiting.
        if (tutorial is TutorialAchievement00)
        {
            unsubscribe_and_show();
        }
    }

    //--------------------------------------------------------------//
    // Private methods
    //--------------------------------------------------------------//
    private static void unsubscribe_and_show()
    {
        // unsubscribe
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // show
        TutorialManager.show<TutorialAchievement01>();
    }
}
