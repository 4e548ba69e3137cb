/*
 * Shows the festival objective popup once when Pending is set. show_if_pending clears the flag and
 * shows the popup if no tutorial is running and the festival is available. On show, only the
 * display matching the number of completed objectives is switched on, and the countdown reads the
 * festival's remaining seconds. Claiming closes the popup and opens the objectives screen.
 */
using UnityEngine;

/*=========================================================================================*/
public class PopupFestivalObjective : PopupBase
{
    /*---------------------------------------------------------------------------------------*/
    public static bool Pending { get; set; }

    /*---------------------------------------------------------------------------------------*/
    public static bool show_if_pending()
    {
        if (!Pending || TutorialManager.is_any_active()) return false;

        // Cleared before the availability check, so an unavailable festival drops the request
        // rather than retrying it; while a tutorial runs, the flag stays set for a later call.
        Pending = false;

        if (!FestivalManager.IsAvailable) return false;

        PopupManager.get<PopupFestivalObjective>().show(UIShowSource.Untracked);

        return true;
    }

    [SerializeField] private GameObject[] m_displays;

    /*---------------------------------------------------------------------------------------*/
    public void on_claim_click()
    {
        dismiss();
        ScreenManager.get<ScreenFestivalObjectives>().show(UIShowSource.Untracked);
    }

    /*---------------------------------------------------------------------------------------*/
    protected override void on_show_start()
    {
        base.on_show_start();
        // With three displays and one objective complete, only index 1 is shown; a count of three
        // or more leaves every display hidden.
        for (int i = 0; i < m_displays.Length; i++)
            NGUITools.SetActive(m_displays[i], i == FestivalManager.NumObjectivesComplete);
        start_timer();
    }
    protected override void fetch_seconds() { m_seconds = FestivalManager.SecondsRemaining; }
}
