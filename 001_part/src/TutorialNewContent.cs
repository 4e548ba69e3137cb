/*
 * Tutorial that announces new content, shown again for each newer app version from 1.9 on.
 * register resets its completion when the running version is newer than the version saved at the
 * last dismissal. If the tutorial is still incomplete, it listens to the tutorial heartbeat. Each
 * beat requires an idle map screen, a later session, the Jungle lineage and the MotoCity kingdom,
 * then unsubscribes and shows the tutorial.
 */
using UnityEngine;

/*=========================================================================================*/

public class TutorialNewContent : TutorialBase
{
    #region Unsave/Save
    /*---------------------------------------------------------------------------------------*/
    private static float VERSION = 1.9f;
    private const string SAVE_KEY_VERSION = "TutorialNewContent::Version";
    public static float VersionShown
    {
        get { return SaveSystem.get_float(SAVE_KEY_VERSION, 0f); }
        private set { SaveSystem.set_float(SAVE_KEY_VERSION, value); }
    }
    #endregion

    /*---------------------------------------------------------------------------------------*/
    public static void register()
    {
        // With 1.9 saved and app version 2.0 the reset runs; on app version 1.8 it never runs,
        // whatever was saved.
        if (AppInfo.Instance.Version > VersionShown && AppInfo.Instance.Version >= VERSION)
            TutorialManager.reset<TutorialNewContent>();

        if (TutorialManager.is_complete<TutorialNewContent>()) return;

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    /*---------------------------------------------------------------------------------------*/
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Saving the version here blocks the reset in register until the app version rises again.
        VersionShown = AppInfo.Instance.Version;
    }

    /*---------------------------------------------------------------------------------------*/
    private static void on_tutorial_heartbeat_listener() { unsubscribe_and_show(); }

    /*---------------------------------------------------------------------------------------*/
    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy(true)) return;
        if (!ScreenManager.is_active<ScreenMap>()) return;
        // Skips the player's first session.
        if (Main.Session < 2) return;
        if (!KingdomManager.is_lineage_available(LineageType.Jungle)) return;
        if (!KingdomManager.is_kingdom_unlocked(KingdomType.MotoCity)) return;

        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        TutorialManager.show<TutorialNewContent>();
    }
}
