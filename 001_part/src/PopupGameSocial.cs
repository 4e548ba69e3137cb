/*
 * Platform game-services menu: Game Center on iOS, Google Play elsewhere. The achievement and
 * leaderboard buttons open the platform UI and raise static events for listeners. They also
 * schedule a check that dismisses the popup if the player is no longer signed in. Sign-out is
 * hidden and ignored on iOS, and ignored on Amazon.
 */
using System;
using UnityEngine;

public class PopupGameSocial : PopupBase
{
    const string TITLE_GAME_CENTER = "Game Center";
    const string TITLE_GOOGLE_PLAY = "Google Play";

    [SerializeField] GameObject m_display_sign_out;
    [SerializeField] UIGrid m_grid;
    [SerializeField] UILabel m_label_title;
    [SerializeField] UISprite m_frame;

    int m_frame_height_max;

    public static event Action on_achievements_click_event;
    public static event Action on_leaderboards_click_event;

    public void on_achievements_click()
    {
        Social.ShowAchievementsUI();
        GameHelper.wait_to_call(this, check_for_logout);

        if (on_achievements_click_event != null)
        {
            on_achievements_click_event.Invoke();
        }
    }

    public void on_leaderboards_click()
    {
        var leaderboards_adapter = Platforms.IsiOS ? "GameCenterLeaderboardsAdapter" : "GooglePlayGamesLeaderboardsAdapter";
        LeaderboardsManager.show_leaderboards(leaderboards_adapter);

        GameHelper.wait_to_call(this, check_for_logout);

        if (on_leaderboards_click_event != null)
        {
            on_leaderboards_click_event.Invoke();
        }
    }

    public void on_sign_out_click()
    {
        if (Platforms.IsiOS || Platforms.IsAmazon)
        {
            return;
        }

        dismiss();
        PopupManager.show<PopupGooglePlaySignOut>(UIShowSource.PopupGameSocialButtonSignOut);
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        UIHelper.set_value(m_label_title, Platforms.IsiOS ? TITLE_GAME_CENTER : TITLE_GOOGLE_PLAY);

        NGUITools.SetActive(m_display_sign_out, !Platforms.IsiOS);
        m_grid.Reposition();

        if (Platforms.IsiOS)
        {
            // On iOS the hidden sign-out row is removed from the frame: a 400 frame with an 80.5
            // cell height becomes 400 - 80 = 320. m_frame_height_max, captured in Awake, keeps
            // repeated shows from shrinking the frame again.
            m_frame.height = m_frame_height_max - Mathf.FloorToInt(m_grid.cellHeight);
        }
    }

    void check_for_logout()
    {
        var is_still_logged_in = Platforms.IsiOS ? GCGameCenterManager.IsLoggedIn : GCGooglePlayGamesManager.Instance.IsLoggedIn;
        if (!is_still_logged_in)
        {
            dismiss();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // frame height
        m_frame_height_max = m_frame.height;
    }
}
