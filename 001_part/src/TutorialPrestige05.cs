/*
 * Runs after a prestige, starting when a building is cleared while the map is active. It marks
 * steps 00 to 04 skipped, trims steps 05 to 08 for lineages other than Earth or for repeat Earth
 * prestiges, and then shows this tutorial. Each click on steps 05 to 08 hides the display, clears
 * one building and dismisses after a delay, and each dismissal starts the next step.
 */
using UnityEngine;

public class TutorialPrestige05 : TutorialBase
{
    [SerializeField] private GameObject m_display;
    /// <summary>
    /// Delay passed to GameHelper.wait_to_call before dismiss runs, leaving time for the cleared
    /// building to show.
    /// </summary>
    [SerializeField] private float m_dismiss_dealy;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige05>()) { return; }

        BuildingBase.on_building_clear_event += on_building_clear_listener;
    }

    public void on_click()
    {
        NGUITools.SetActive(m_display, false);

        // One building is cleared per click, so steps 05 to 08 together clear four.
        BuildingManager.clear_next_building();

        GameHelper.wait_to_call(this, dismiss, m_dismiss_dealy);
    }

    private static void on_building_clear_listener(BuildingBase building)
    {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        // Stays subscribed until a building clear happens while ScreenMap is active.
        if (!ScreenManager.is_active<ScreenMap>()) { return; }

        BuildingBase.on_building_clear_event -= on_building_clear_listener;

        TutorialManager.skip<TutorialPrestige00>();
        TutorialManager.skip<TutorialPrestige01>();
        TutorialManager.skip<TutorialPrestige02>();
        TutorialManager.skip<TutorialPrestige03>();
        TutorialManager.skip<TutorialPrestige04>();

        // Reduced feature-set for sub-lineages.
        // Skip over some tutorials.
        if (KingdomManager.ActiveLineage != LineageType.Earth ||
            Statistics.get_num_prestiges(LineageType.Earth) > 1)
        {
            TutorialManager.skip<TutorialPrestige05>();
            TutorialManager.skip<TutorialPrestige06>();
            TutorialManager.skip<TutorialPrestige07>();
            TutorialManager.skip<TutorialPrestige08>();
        }

        // Soft-unlocking feature
        if (TutorialManager.is_complete<TutorialPrestige05>())
        {
            BuildingManager.clear_next_building();
            BuildingManager.clear_next_building();
            BuildingManager.clear_next_building();
            BuildingManager.clear_next_building();
        }

        TutorialManager.show<TutorialPrestige05>();
    }
}
