/*
 * Step shown after TutorialHouseTap00 that forwards taps to the first focused map socket and
 * dismisses itself after twenty taps. register subscribes to tutorial dismissals while the step is
 * incomplete; unsubscribe_and_show removes that listener and then shows the step, or skips it when
 * no focus socket is set.
 */
using UnityEngine;

public class TutorialHouseTap01 : TutorialInteractionHighlight
{
    //--------------------------------------------------------------//
    // Variables
    //--------------------------------------------------------------//
    private int m_tap_counter;

    //--------------------------------------------------------------//
    // System methods
    //--------------------------------------------------------------//
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialHouseTap01>())
            return;

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    public void on_socket_click()
    {
        // The socket's own click runs before counting, so the twentieth tap still reaches it.
        TutorialManager.FocusMapSocket[0].on_click();

        if (++m_tap_counter >= 20)
        {
            dismiss();
        }
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // Indexes FocusMapSocket directly, so index must lie within its range.
        return TutorialManager.FocusMapSocket[index].transform;
    }

    //--------------------------------------------------------------//
    // Static Event methods
    //--------------------------------------------------------------//
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialHouseTap00)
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

        // The listener is already removed, so a missing focus socket skips the step instead of
        // waiting for another dismissal.
        if (TutorialManager.FocusMapSocket == null)
        {
            TutorialManager.skip<TutorialHouseTap01>();
        }
        else
        {
            // show
            TutorialManager.show<TutorialHouseTap01>();
        }
    }
}
