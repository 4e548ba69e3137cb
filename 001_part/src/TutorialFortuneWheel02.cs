using UnityEngine;

/**
 * @class TutorialFortuneWheel02
 */
public class TutorialFortuneWheel02 : TutorialInteractionHighlight {
    // Events

    /**
     * @name register
     * @info Method that registers all the tutorial's events.
     */
    public static void register() {
        // A finished step never subscribes, so a completed tutorial cannot be shown again on a
        // later session.
        if (TutorialManager.is_complete<TutorialFortuneWheel02>()) {
            return;
        }
        // Waits for the previous wheel step to close, because this one follows it directly.
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    // Overrides

    /**
     * @name on_dismiss_start
     * @info Method executed when the step is about to be dismissed.
     */
    protected override void on_dismiss_start() {
        base.on_dismiss_start();
        // Each subscription added in add_listeners is removed here, so a dismissed instance no
        // longer reacts to popups, screens or spins.
        PopupBase.on_popup_show_event -= on_popup_show_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
        ScreenFortuneWheel.on_spin_start_event -= on_spin_start_listener;
        UIBase.on_watch_video_clicked_event -= on_watch_video_click_listener;
    }

    /**
     * @name add_listeners
     * @desc Method that adds all the event listeners.
     */
    protected override void add_listeners() {
        base.add_listeners();
        // Any popup or screen change, a spin or a press on the video button ends this step,
        // because the highlighted button may no longer be on screen or has already been used.
        PopupBase.on_popup_show_event += on_popup_show_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
        ScreenFortuneWheel.on_spin_start_event += on_spin_start_listener;
        UIBase.on_watch_video_clicked_event += on_watch_video_click_listener;
    }

    /**
     * @name on_popup_show_listener
     * @param popup (PopupBase)
     * @desc Method triggered when the popup has fully shown.
     */
    private void on_popup_show_listener(PopupBase popup) {
        dismiss();
    }

    /**
     * @name on_popup_dismiss_listener
     * @param popup (PopupBase)
     * @desc Method triggered when the popup has fully dismissed.
     */
    private void on_popup_dismiss_listener(PopupBase popup) {
        dismiss();
    }

    /**
     * @name on_screen_show_listener
     * @param screen (ScreenBase)
     * @desc Method that listens for when a screen gets shown into view.
     */
    private void on_screen_show_listener(ScreenBase screen) {
        dismiss();
    }

    /**
     * @name on_screen_dismiss_listener
     * @param screen (ScreenBase)
     * @desc Method that listens for when a screen gets dismissed.
     */
    private void on_screen_dismiss_listener(ScreenBase screen) {
        dismiss();
    }

    /**
     * @name on_spin_start_listener
     * @desc Method executed when the spin button is pressed.
     */
    private void on_spin_start_listener() {
        dismiss();
    }

    /**
     * @name on_watch_video_click_listener
     * @param ui (UIBase)
     * @desc Method only listens for the "Watch Videos" button. This is not for ads.
     */
    private void on_watch_video_click_listener(UIBase ui) {
        dismiss();
    }

    /**
     * @name fetch_widget_transform
     * @return (Transform)
     * @desc Method that returns the correct transform to align the tutorial instance. Return 'null' to have the tutorial use the Main camera.
     */
    protected override Transform fetch_widget_transform(int index) {
        // With no wheel screen open, this returns null and the tutorial falls back to the main
        // camera.
        ScreenFortuneWheel screen = ScreenManager.get<ScreenFortuneWheel>();
        if (screen == null) {
            return null;
        }
        // The button is restored before it is returned, so the highlight points at a button the
        // player can press.
        UIHelper.restore_buttons(screen.DisplayVideoTransform);
        return screen.DisplayVideoTransform;
    }

    // Events

    /**
     * @name on_tutorial_dismiss_listener
     * @param tutorial
     * @desc Method that listens for when any tutorial gets dismissed. Once TutorialFortuneWheel01 is dismissed, and the incentivized spin is available, this tutorial gets shown.
     */
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        if (tutorial is TutorialFortuneWheel01) {
            unsubscribe_and_show();
        }
    }

    /**
     * @name unsubscribe_and_show
     * @desc Method that conditionally unsubscribes this event, and shows the tutorial dialog.
     */
    private static void unsubscribe_and_show() {
        // All three checks must pass before the listener is removed; if any fails, the
        // subscription stays and the next dismissed tutorial tries again.
        if (TutorialManager.is_any_active()) {
            return;
        }
        if (!ScreenManager.is_active<ScreenFortuneWheel>()) {
            return;
        }
        if (!FortuneWheelManager.IsIncentAvailable) {
            return;
        }
        // The listener is removed just before showing, so a later dismissal cannot open this step
        // a second time.
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialFortuneWheel02>();
    }
}
