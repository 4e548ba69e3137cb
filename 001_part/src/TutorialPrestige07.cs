/*
 * Step after TutorialPrestige06. It is shown when a TutorialPrestige06 is dismissed. Its click
 * hides the display, clears the next building and dismisses after m_dismiss_dealy, and that
 * dismissal starts TutorialPrestige08.
 */
using UnityEngine;

public class TutorialPrestige07 : TutorialBase
{
    [SerializeField] private GameObject m_display;
    [SerializeField] private float m_dismiss_dealy;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige07>()) { return; }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    public void on_click()
    {
        NGUITools.SetActive(m_display, false);

        BuildingManager.clear_next_building();

        // dismiss is delayed, not called at once, and the dismissal is what triggers the next
        // step's listener.
        GameHelper.wait_to_call(this, dismiss, m_dismiss_dealy);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial as TutorialPrestige06 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialPrestige07>();
    }
}
