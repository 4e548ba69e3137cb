/*
 * Nudges a player who stays in the Space lineage to tap the fast-travel button, as the first step
 * of a pair with TutorialLineageReturn01. The shared deadline s_time_show is set DELAY ahead of
 * Main.CurrentTime at registration and is pushed forward again whenever the lineage changes to
 * anything but Earth. Switching to Earth drops the hooks and skips both steps. The heartbeat shows
 * the tutorial once the map is idle, no cooldown applies, Space is active and the deadline has
 * passed. Opening the fast-travel popup dismisses it.
 */
using UnityEngine;
using I2.Loc;

public class TutorialLineageReturn00 : TutorialInteractionHighlight
{
    private const double DELAY = 120.0;

    /// <summary>
    /// Static, so the deadline is shared by the register call, the lineage listener and the
    /// heartbeat checks.
    /// </summary>
    private static double s_time_show = 0;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineageReturn00, TutorialLineageReturn01>())
        {
            return;
        }

        KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;

        s_time_show = Main.CurrentTime + DELAY;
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
        UIHelper.restore_buttons(UIManager.HUDBottom.ButtonFastTravelTransform);
        return UIManager.HUDBottom.ButtonFastTravelTransform;
    }

    private static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
    {
        if (new_lineage_type == LineageType.Earth)
        {
            KingdomManager.on_lineage_changed_event -= on_lineage_changed_listener;
            TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

            TutorialManager.skip<TutorialLineageReturn00>();
            TutorialManager.skip<TutorialLineageReturn01>();

            return;
        }

        s_time_show = Main.CurrentTime + DELAY;
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupFastTravel)
        {
            dismiss();
        }
    }

    private static void unsubscribe_and_show()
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

        if (KingdomManager.ActiveLineage != LineageType.Space)
        {
            return;
        }

        // Shows strictly after the deadline: if registration happens at time 1000, s_time_show is
        // 1120, so a heartbeat at 1120 still waits and one at 1121 shows.
        if(Main.CurrentTime <= s_time_show)
        {
            return;
        }
        
        // Only the heartbeat hook is removed here; the lineage hook stays, so a later move to
        // Earth still skips both steps.
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        TutorialManager.show<TutorialLineageReturn00>();
    }
}
