/*
 * Follows TutorialFranchiseInfo00: when that step is dismissed, this one highlights the socket it
 * focused, reading TutorialManager's focus lists for both the highlight position and the click
 * action.
 */
using UnityEngine;

public class TutorialFranchiseInfo01 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialFranchiseInfo01>())
        {
            return;
        }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    public void on_socket_click()
    {
        if (TutorialManager.FocusBuildingInfo.is_index_valid(0))
        {
            // Opens the focused building's info before dismissing, so the click acts like tapping
            // the socket itself.
            TutorialManager.FocusBuildingInfo[0].toggle_info();
        }

        dismiss();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            TutorialManager.FocusMapSocket[0].toggle_widgets(true);
        }
    }

    protected override Transform fetch_widget_transform(int index)
    {
        return TutorialManager.fetch_socket_transform(index);
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialFranchiseInfo00)
        {
            unsubscribe_and_show();
        }
    }

    static void unsubscribe_and_show()
    {
        // Relies on the socket focused by TutorialFranchiseInfo00; with none, the listener stays
        // and waits for another dismissal of that tutorial.
        if (!TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            return;
        }

        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialFranchiseInfo01>();
    }
}
