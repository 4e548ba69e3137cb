using System.Collections;
using UnityEngine;

/**
 * @class TutorialFranchise00
 */
public class TutorialFranchise00 : TutorialBase {
    // Events

    /**
     * @name register
     * @info Method that registers all the tutorial's events.
     */
    public static void register() {
        // Registration is skipped only when both this step and TutorialFranchise01 are complete.
        if (TutorialManager.is_complete<TutorialFranchise00, TutorialFranchise01>()) {
            return;
        }
        // The first screen shown after registration decides whether this chain is shown or
        // skipped.
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    // Overrides

    /**
     * @name on_show_start
     * @desc Method executed when the step is about to be shown.
     */
    protected override void on_show_start() {
        base.on_show_start();
        StartCoroutine(input_coroutine());
    }

    /**
     * @name input_coroutine
     * @return (IEnumerator)
     * @desc Method that disables input while the game is loading.
     */
    private IEnumerator input_coroutine() {
        disable_input(this);
        // Input stays blocked until the game becomes playable, for at most 30 one-second waits,
        // which is about 30 seconds. After that, input is enabled again either way.
        for (int i = 0; i < 30; ++i) {
            yield return GameHelper.WAIT_FOR_SECOND;
            if (Main.IsGamePlayable) {
                break;
            }
        }
        enable_input(this);
    }

    // Events

    /**
     * @name on_screen_show_listener
     * @param screen (ScreenBase)
     * @desc Method that listens for when a screen gets shown into view.
     */
    private static void on_screen_show_listener(ScreenBase screen) {
        unsubscribe_and_show();
    }

    /**
     * @name unsubscribe_and_show
     * @desc Method that conditionally unsubscribes the event, and shows the tutorial.
     */
    private static void unsubscribe_and_show() {
        // This unsubscribes on the first call, so the check runs only once per registration.
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        // A player with more than one franchise purchase already knows the flow, so all three
        // franchise steps are marked skipped together.
        if (Statistics.get_num_purchases(BuildingType.Franchise) > 1) {
            TutorialManager.skip<TutorialFranchise00>();
            TutorialManager.skip<TutorialFranchise01>();
            TutorialManager.skip<TutorialFranchise02>();
            return;
        }
        TutorialManager.show<TutorialFranchise00>();
    }
}
