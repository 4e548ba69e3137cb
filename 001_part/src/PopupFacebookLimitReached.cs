/*
 * Tells the player a Facebook limit was reached. The first show argument picks the invite message
 * (true) or the request message (false). A timer counts down the seconds the reward manager
 * reports for crate keys.
 */
using UnityEngine;

public class PopupFacebookLimitReached : PopupBase
{
    [SerializeField] GameObject m_display_max_invite;
    [SerializeField] GameObject m_display_max_request;

    bool m_is_app_invite;

    public override void show(params object[] args)
    {
        if (args.Length > 0)
        {
            invoke_show(args.get_bool(0), args);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        NGUITools.SetActive(m_display_max_invite, m_is_app_invite);
        NGUITools.SetActive(m_display_max_request, !m_is_app_invite);

        start_timer();
    }

    protected override void fetch_seconds()
    {
        m_seconds = FacebookRewardManager.get_seconds_remaining(EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CrateKey]);
    }

    void invoke_show(bool is_app_invite, params object[] args)
    {
        m_is_app_invite = is_app_invite;

        // The arguments are not passed on; only the stored flag is used.
        base.show();
    }
}
