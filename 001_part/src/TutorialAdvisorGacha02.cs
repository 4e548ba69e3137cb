/*
 * Step that highlights an advisor product widget in the advisor gacha popup after
 * TutorialAdvisorGacha01 is dismissed, and ends when the gacha spin screen is shown. register
 * subscribes to tutorial dismissals only while this step is incomplete, and unsubscribe_and_show
 * removes that subscription before showing, so the step is shown once per registration. While
 * shown, a screen listener is added in add_listeners and removed at the start of dismissal.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class TutorialAdvisorGacha02 : TutorialInteractionHighlight
{
    //--------------------------------------------------------------//
    // System methods
    //--------------------------------------------------------------//
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialAdvisorGacha02>())
            return;

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void on_dismiss_start()
    {
        // The base runs first, then the spin-screen listener is removed so a later spin cannot
        // dismiss again.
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

        // Paired with the removal in on_dismiss_start; subscribing twice would make one screen
        // show call dismiss twice.
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // The index is ignored; null is returned while the popup is not open, otherwise the
        // WidgetProductAdvisor00 transform.
        PopupAdvisorGacha popup_advisor_gacha = PopupManager.get<PopupAdvisorGacha>();

        if (popup_advisor_gacha == null)
            return null;

        return popup_advisor_gacha.WidgetProductAdvisor00;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    private void on_screen_show_listener(ScreenBase screen)
    {
        // Only ScreenAdvisorGachaSpin completes the step; other screens are ignored.
        if (screen is ScreenAdvisorGachaSpin)
        {
            dismiss();
        }
    }

    //--------------------------------------------------------------//
    // Static Event methods
    //--------------------------------------------------------------//
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Dismissals of any other tutorial leave the listener subscribed.
        if (tutorial is TutorialAdvisorGacha01)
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
        TutorialManager.show<TutorialAdvisorGacha02>();
    }
}
