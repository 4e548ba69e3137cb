/*
 * Collection-screen advisor tile that adds a lock marker and a tint for locked advisors to the
 * base scrollable advisor. Clicking opens the advisor info popup for available advisors, or asks
 * ScreenAdvisorCollection to explain why one is unavailable.
 */
using UnityEngine;

/*
If advisor is not available, shows the advisor portrait + a lock. Clicking asks the collection screen to show the unavailable info, else opens PopupAdvisorInfo.
*/
public class WidgetScrollableAdvisorCollection : WidgetScrollableAdvisor
{
    [SerializeField] private GameObject m_display_lock;
    [SerializeField] private Color m_color_locked = Color.white;

    // ========================================================================= //
    // Unity methods
    // ========================================================================= //
    public void OnClick()
    {
        // IsAvailable decides the click action and the lock icon, while IsUnlocked separately
        // decides the tint and effects.
        if (Advisor.IsAvailable)
        {
            PopupManager.show<PopupAdvisorInfo>(Advisor, UIShowSource.WidgetScrollableAdvisorCollection);
        }
        else
        {
            var screen = ScreenManager.get<ScreenAdvisorCollection>();
            // Does nothing if no collection screen is found.
            if (screen != null)
                screen.show_advisor_unavailable_info(this);
        }
    }

    public override void refresh()
    {
        base.refresh();
        // Stops after the base refresh when the tile has no advisor.
        if (Advisor == null)
            return;
        
        NGUITools.SetActive(m_display_lock, !Advisor.IsAvailable);
        if (AdvisorPortrait != null)
        {
            AdvisorPortrait.set_tint(Advisor.IsUnlocked ? Color.white : m_color_locked);
            AdvisorPortrait.enable_effects(Advisor.IsUnlocked);
        }
    }

    public override void refresh_portrait()
    {
        base.refresh_portrait();
        // The tint is applied here and in refresh, so it takes effect whichever of the two runs
        // after a portrait is attached.
        if (AdvisorPortrait != null)
        {
            AdvisorPortrait.set_tint(Advisor.IsUnlocked ? Color.white : m_color_locked);
            AdvisorPortrait.enable_effects(Advisor.IsUnlocked);
        }
    }
}
