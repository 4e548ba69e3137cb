/*
 * Shows a plain tutorial the first time the prestige screen appears while the Space lineage is
 * active. Appearing in another lineage keeps the screen-show hook for a later attempt, and
 * register adds no hook once the tutorial is complete.
 */
using I2.Loc;
using UnityEngine;

public class TutorialLineagePrestige00 : TutorialBase
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineagePrestige00>())
        {
            return;
        }

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenPrestige)
        {
            unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        if (KingdomManager.ActiveLineage != LineageType.Space)
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenPrestige>())
        {
            return;
        }

        ScreenBase.on_screen_show_event -= on_screen_show_listener;

        TutorialManager.show<TutorialLineagePrestige00>();
    }
}
