/*
 * Lists every achievement as scrollable widget data sorted by weight. It also shows the
 * achievement button for the current platform and scrolls to the first claimable entry.
 */
using System;
using UnityEngine;

/*==========================================================================================
 * This screen lists all Achievements in the game.
 * Data is displayed using a ScrollableBase class.
 *=========================================================================================*/

public class ScreenAchievements : ScreenScrollable
{
    [SerializeField] private UnityEngine.GameObject m_display_google_play;
    [SerializeField] private UnityEngine.GameObject m_display_ios;
    [SerializeField] private UIGrid m_grid_buttons;

    public void on_stats_click()
    {
        dismiss();
        ScreenManager.show<ScreenStats>(UIShowSource.ScreenAchievementsButtonStats);
    }

    protected override ISortable[] fetch_data()
    {
        WidgetScrollableAchievement.WidgetData[] data = new WidgetScrollableAchievement.WidgetData[AchievementManager.Achievements.Count];

        for (int i = 0; i < AchievementManager.Achievements.Count; ++i)
            data[i] = new WidgetScrollableAchievement.WidgetData(AchievementManager.Achievements[i]);

        // This sort sets the order that the claimable search in on_show_start follows.
        SortingHelper.sort(data, SortType.Weight);
        return data;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        refresh_scrollable_base(false);

        // The Google Play button shows on platforms that are neither Amazon nor iOS, and the iOS
        // button only on iOS, so Amazon shows neither.
        NGUITools.SetActive(m_display_google_play, !Platforms.IsAmazon && !Platforms.IsiOS);
        NGUITools.SetActive(m_display_ios, Platforms.IsiOS);
        // Repositioning after the toggles lays out only the buttons that are now active.
        m_grid_buttons.Reposition();

        // Finds the first entry in the sorted data whose achievement can be claimed; if there is
        // none, no snap happens.
        ISortable first_claimable = Array.Find(m_scrollable_base.Data, x => (x as WidgetScrollableAchievement.WidgetData).Achievement.CanClaim);
        if (first_claimable != null)
            m_scrollable_base.snap_to_data(first_claimable);
    }
}
