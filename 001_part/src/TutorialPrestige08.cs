/*
 * Last of the building-clearing steps. It is shown when a TutorialPrestige07 is dismissed, and its
 * click hides the display, clears one more building and dismisses after m_dismiss_dealy. Together
 * with steps 05 to 07, that makes four clears.
 */
using UnityEngine;

public class TutorialPrestige08 : TutorialBase
{
    [SerializeField] private GameObject m_display;
    [SerializeField] private float m_dismiss_dealy;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige08>()) { return; }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    public void on_click()
    {
        NGUITools.SetActive(m_display, false);

        BuildingManager.clear_next_building();

        // dismiss is delayed, not called at once, so the cleared building can be seen before the
        // tutorial closes.
        GameHelper.wait_to_call(this, dismiss, m_dismiss_dealy);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial as TutorialPrestige07 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialPrestige08>();
    }
}
