/*
 * Highlight tutorial that points at the offer wall toast. Unless the tutorial is complete or the
 * OFFER_WALL_TUTORIAL switch is off, register hooks the heartbeat. Each beat waits for an idle map
 * screen, no tutorial cooldown and the toast on screen, then unsubscribes. It skips the tutorial
 * if offer wall rewards already exist and shows it otherwise. While shown, the tutorial forces the
 * toast to top priority and dismisses itself when that toast is clicked or finishes its dismiss
 * tweens.
 */
using UnityEngine;

/*=========================================================================================*/

public class TutorialOfferWall : TutorialInteractionHighlight
{
    /*---------------------------------------------------------------------------------------*/
    public static void register()
    {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialOfferWall>()) return;
        if (!ABVariables.OFFER_WALL_TUTORIAL.Value) return;

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    /*---------------------------------------------------------------------------------------*/
    protected override void on_show_start()
    {
        base.on_show_start();
        UIManager.Toaster.get<ToastOfferWall>().set_to_ultra_priority();
    }
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // The toast listeners added in add_listeners are removed here, so they stop reacting once
        // the tutorial is dismissed.
        ToastBase.on_dismiss_tweens_finished_event -= on_dismiss_tweens_finished_listener;
        ToastBase.on_toast_click_event -= on_toast_clicked_event;
    }

    /*---------------------------------------------------------------------------------------*/
    protected override void add_listeners()
    {
        base.add_listeners();

        ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
        ToastBase.on_toast_click_event += on_toast_clicked_event;
    }

    /*---------------------------------------------------------------------------------------*/
    protected override Transform fetch_widget_transform()
    {
        ToastOfferWall toast = UIManager.Toaster.get<ToastOfferWall>();
        UIHelper.restore_buttons(toast);

        return toast.transform;
    }

    /*---------------------------------------------------------------------------------------*/
    private void on_dismiss_tweens_finished_listener(ToastBase toast) { if (toast is ToastOfferWall) dismiss(); }

    private void on_toast_clicked_event(ToastBase toast) { if (toast is ToastOfferWall) dismiss(); }

    /*---------------------------------------------------------------------------------------*/
    private static void on_tutorial_heartbeat_listener() { unsubscribe_and_show(); }

    /*---------------------------------------------------------------------------------------*/
    private static void unsubscribe_and_show()
    {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.is_ui_busy(true)) return;
        if (!MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>()) return;
        if (MonoBehaviourSingleton<TutorialManager>.Instance.is_on_cooldown()) return;
        if (!UIManager.Toaster.is_active<ToastOfferWall>()) return;

        // Unsubscribing before the branch means that both skipping and showing stop further
        // heartbeat checks.
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // A player who already has offer wall rewards skips the tutorial instead of seeing it.
        if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.OfferWallRewards.Count > 0)
        {
            MonoBehaviourSingleton<TutorialManager>.Instance.skip_tutorial<TutorialOfferWall>();
            return;
        }

        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialOfferWall>();
    }
}
