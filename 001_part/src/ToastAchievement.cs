/*
 * Shows a toast for an achievement that can be claimed, using the icon of the first claimable
 * achievement. The toast stays relevant only while some achievement can be claimed, and clicking
 * it opens the achievements screen only if that is still true.
 */
using UnityEngine;

/*==========================================================================================================================================

    # Instances:

        - Main: [Hud -> Center -> ToastAnchor -> ToastAchievement]

    # Prefab:

        - Main: [UI/Prefabs/Toasts/Tycoon/ToastAchievement.prefab]

    # Description:

        - Display that a new achievement tier has been unlocked.

==========================================================================================================================================*/

public class ToastAchievement : ToastBase
{
    [SerializeField] private WidgetIcon2D m_sprite_icon;

    #region ToastBase

    public override void show()
    {
        base.show();
        // Uses the first achievement in the list with CanClaim set. The icon is left unchanged
        // when there is none or the icon widget is not assigned.
        Achievement achievement = AchievementManager.Achievements.Find(x => x.CanClaim);

        if (m_sprite_icon != null && achievement != null)
        {
            m_sprite_icon.change_sprite(achievement.Sprite, null);
        }
    }

    public override void on_click()
    {
        base.on_click();
        if (is_relevant())
        {
            ScreenManager.show<ScreenAchievements>(UIShowSource.ToastAchievement);
        }
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant()) { return false; }
        return AchievementManager.Achievements.Find(x => x.CanClaim) != null;
    }

    /// <summary>
    /// After the show tweens finish, the wait is reset to the full m_wait_duration and the base
    /// waiting coroutine counts it down.
    /// </summary>
    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();
        m_remaining_wait = m_wait_duration;
        StartCoroutine(waiting_coroutine());
    }

    #endregion
}
