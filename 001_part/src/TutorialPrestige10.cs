/*
 * Shown when ScreenPrestige reports that its purchase effects are complete, provided
 * ScreenPrestige is available and TutorialPrestige09 is complete. It highlights the prestige
 * screen's dismiss button, and it dismisses itself on the next screen show, which is one of the
 * triggers TutorialPrestige11 listens for.
 */
using UnityEngine;

public class TutorialPrestige10 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige10>()) { return; }

        ScreenPrestige.on_purchase_effects_complete_event += on_purchase_effects_complete_listener;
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
        ScreenPrestige screen_prestige = ScreenManager.get<ScreenPrestige>();
        if (screen_prestige == null) { return null; }

        // Buttons are restored before the dismiss button is returned for highlighting.
        UIHelper.restore_buttons(screen_prestige.ButtonDismissTransform);

        return screen_prestige.ButtonDismissTransform;
    }

    /// <summary>
    /// Any screen shown, such as the map after leaving ScreenPrestige, ends this step.
    /// </summary>
    private void on_screen_show_listener(ScreenBase screen) { dismiss(); }

    private static void on_purchase_effects_complete_listener()
    {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        ScreenPrestige screen_prestige = ScreenManager.get<ScreenPrestige>();
        // Either guard failing leaves the subscription in place, so the next purchase-effects
        // event tries again.
        if (screen_prestige == null) { return; }

        if (!TutorialManager.is_complete<TutorialPrestige09>()) { return; }

        ScreenPrestige.on_purchase_effects_complete_event -= on_purchase_effects_complete_listener;

        TutorialManager.show<TutorialPrestige10>();
    }
}
