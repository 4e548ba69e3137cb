/*
 * Third step of the chain. After a TutorialPrestige01 is dismissed, it highlights the claim button
 * on ScreenPrestige, and it dismisses itself when a PopupPrestigeConfirmation is shown, which
 * hands control to TutorialPrestige03.
 */
using UnityEngine;

public class TutorialPrestige02 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige02, TutorialPrestige04>()) { return; }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        PopupBase.on_popup_show_event -= on_popup_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        PopupBase.on_popup_show_event += on_popup_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        ScreenPrestige screen_prestige = ScreenManager.get<ScreenPrestige>();
        if (screen_prestige == null) { return null; }

        // Returns null when ScreenPrestige is not available through ScreenManager.
        return screen_prestige.ButtonClaimTransform;
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        // Other popups are ignored. Only the prestige confirmation popup ends this step.
        if (popup as PopupPrestigeConfirmation != null) { dismiss(); }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial as TutorialPrestige01 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        // The listener is removed first, so only one show happens per registration.
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialPrestige02>();
    }
}
