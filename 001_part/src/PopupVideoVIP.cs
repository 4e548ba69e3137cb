/*
 * Offers VIP points or VIP time for watching a video, taken from a RewardPlayerResource in the
 * show arguments. show_if_pending passes Pending itself as an argument, so the reward travels with
 * the request; a show without a reward reuses the one held from before. After a video completes
 * with positive points, the popup is marked successful and Pending is set again, so a later
 * show_if_pending reopens it ready to claim. Claiming calls the reward's claim, blocks input
 * during the flyoffs, then re-enables input, dismisses and opens the VIP screen. Dismissal resets
 * the success flag.
 */
using System;
using UnityEngine;

public class PopupVideoVIP : PopupBase
{
    [SerializeField] private UnityEngine.GameObject m_display_incent_offer;
    [SerializeField] private UnityEngine.GameObject m_display_incent_success;
    [SerializeField] private UnityEngine.GameObject m_display_vip_points;
    [SerializeField] private UnityEngine.GameObject m_display_vip_time;
    [SerializeField] private UILabel m_label_vip_points;
    [SerializeField] private UILabel[] m_label_description;

    private RewardPlayerResource m_incent_reward;
    private bool m_incent_successful;

    public static event Action on_decline_click_event;
    public static event Action on_watch_click_event;

    public static RewardPlayerResource Pending { get; set; }

    public static bool show_if_pending(UIShowSource source)
    {
        if (Pending == null)
            return false;

        PopupManager.show<PopupVideoVIP>(Pending, source);
        Pending = null;
        return true;
    }

    public override void show(params object[] args)
    {
        // If args hold no RewardPlayerResource, m_incent_reward keeps its previous value.
        RewardPlayerResource incent_reward = GameHelperTycoon.get<RewardPlayerResource>(args);

        if (incent_reward != null)
            invoke_show(incent_reward, args);
        else
            base.show(args);
    }

    public override bool navigate_backwards()
    {
        validate_disable_input_requests();

        // Input disabled by the claim blocks back navigation until the flyoffs finish.
        if (m_disable_input_requests.Count > 0)
            return false;

        if (m_incent_successful)
            on_claim_click();
        else
            on_decline_click();

        return true;
    }

    public override bool on_incent_complete(int points = 0)
    {
        // Zero or negative points mean the video did not pay out, and the popup keeps showing the
        // offer.
        if (points <= 0)
            return false;

        m_incent_successful = true;
        Pending = m_incent_reward;
        return true;
    }

    public void on_claim_click()
    {
        m_incent_reward.claim();
        disable_input(this);

        // The flyoffs use the delta amount cut to an integer. Waiting for their returned duration
        // keeps input blocked until they land.
        float flyoff_time = FlyoffManager.show_player_resource_flyoffs(this, m_incent_reward.PlayerResourceType, (double)(int)m_incent_reward.PlayerResourceDelta.Amount, 0f, null, false);
        GameHelper.wait_to_call(this, on_flyoffs_complete, flyoff_time, false);
    }

    public void on_decline_click()
    {
        dismiss();
        if (PopupVideoVIP.on_decline_click_event != null) PopupVideoVIP.on_decline_click_event();
    }

    public override void on_watch_video_click()
    {
        if (PopupVideoVIP.on_watch_click_event != null) PopupVideoVIP.on_watch_click_event();
        base.on_watch_video_click();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (m_incent_reward == null)
        {
            dismiss();
            return;
        }

        UIHelper.set_value(m_label_vip_points, m_incent_reward.PlayerResourceDelta.Amount);
        // The points panel shows for the VIP type; otherwise the time panel shows, because it
        // appears whenever the points panel is hidden.
        NGUITools.SetActive(m_display_vip_points, m_incent_reward.PlayerResourceType == PlayerResourceType.VIP);
        NGUITools.SetActive(m_display_vip_time, !GameHelperTycoon.is_active(m_display_vip_points));
        NGUITools.SetActive(m_display_incent_success, m_incent_successful);
        NGUITools.SetActive(m_display_incent_offer, !GameHelperTycoon.is_active(m_display_incent_success));

        // On success the labels show the delta itself; otherwise they show one of two localized
        // offer texts, chosen by the resource type.
        if (m_incent_successful)
            UIHelper.set_value(m_label_description, m_incent_reward.PlayerResourceDelta);
        else
            UIHelper.set_value(m_label_description, Localization.Get(m_incent_reward.PlayerResourceType == PlayerResourceType.VIP ? "DESCRIPTION_VIP_WATCH_VIDEO_POINTS" : "DESCRIPTION_VIP_WATCH_VIDEO_TIME"));
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Resetting here makes the next showing start with the offer, while the held reward is
        // kept.
        m_incent_successful = false;
    }

    private void invoke_show(RewardPlayerResource incent_reward, params object[] args)
    {
        m_incent_reward = incent_reward;
        base.show(args);
    }

    private void on_flyoffs_complete()
    {
        // Input is enabled again before dismissing, undoing the disable_input call in
        // on_claim_click.
        enable_input(this);
        dismiss();
        ScreenManager.show<ScreenVIP>(UIShowSource.PopupVideoVIPButtonClaim);
    }
}
