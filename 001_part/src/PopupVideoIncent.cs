/*
 * Offers premium currency for watching a video, then lets the player claim it. show accepts only a
 * PlayerResourceDelta of CurrencyPremium type, and on_show_start dismisses at once if none is
 * held. When the video finishes with positive points, the popup marks success and puts the reward
 * back in Pending, so show_if_pending can show it again ready to claim. Claiming adds the
 * currency, blocks input and waits for the flyoff animation before clearing and dismissing;
 * declining clears at once. Watch and decline clicks are also raised as static events.
 */
using System;
using UnityEngine;

public class PopupVideoIncent : PopupBase
{
    [SerializeField] private UnityEngine.GameObject m_display_incent_offer;
    [SerializeField] private UnityEngine.GameObject m_display_incent_success;
    [SerializeField] private UILabel m_label_description;

    private PlayerResourceDelta m_incent;
    private bool m_incent_successful;

    public static event Action on_decline_click_event;
    public static event Action on_watch_click_event;

    public static PlayerResourceDelta Pending { get; private set; }

    public static bool show_if_pending(UIShowSource source)
    {
        if (Pending == null)
            return false;

        PopupManager.show<PopupVideoIncent>(source);
        Pending = null;
        return true;
    }

    /// <summary>
    /// With no arguments nothing is shown at all.
    /// </summary>
    public override void show(params object[] args)
    {
        if (args.Length > 0)
            invoke_show(GameHelperTycoon.get<PlayerResourceDelta>(args), args);
        else { /* No IncentReward */ }
    }

    public override bool navigate_backwards()
    {
        // While input-disable requests remain, such as during the claim flyoffs, back navigation
        // is refused and returns false.
        validate_disable_input_requests();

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
        if (points <= 0)
            return false;

        m_incent_successful = true;
        // Pending lets show_if_pending bring this reward back ready to claim.
        Pending = m_incent;
        return true;
    }

    public void on_claim_click()
    {
        PlayerResourceManager.add_amount(m_incent, PlayerResourceSource.VideoIncent);
        disable_input(this);

        // The flyoff count uses the amount cut to an integer. The returned duration decides when
        // on_flyoffs_complete runs.
        float flyoff_time = FlyoffManager.show_player_resource_flyoffs(this, m_incent.PlayerResourceType, (double)(int)m_incent.Amount, 0f, null, false);
        GameHelper.wait_to_call(this, on_flyoffs_complete, flyoff_time, false);
    }

    public void on_decline_click()
    {
        clear();
        dismiss();
        if (PopupVideoIncent.on_decline_click_event != null) PopupVideoIncent.on_decline_click_event();
    }

    public override void on_watch_video_click()
    {
        if (PopupVideoIncent.on_watch_click_event != null) PopupVideoIncent.on_watch_click_event();
        base.on_watch_video_click();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (m_incent == null)
        {
            dismiss();
            return;
        }

        NGUITools.SetActive(m_display_incent_success, m_incent_successful);
        // The offer and success panels never show at the same time.
        NGUITools.SetActive(m_display_incent_offer, !GameHelperTycoon.is_active(m_display_incent_success));

        if (m_incent_successful)
            UIHelper.set_loc(m_label_description, "DESCRIPTION_YOU_GOT", StringDefinitions.build_string(m_incent));
        else
            UIHelper.set_loc(m_label_description, "DESCRIPTION_CURRENCY_PREMIUM_VIDEO_OFFER", m_incent.Amount.ToString());
    }

    private void clear()
    {
        m_incent = null;
        m_incent_successful = false;
    }

    private void invoke_show(PlayerResourceDelta player_resource_change_data, params object[] args)
    {
        // A missing or non-premium delta leaves m_incent as it was, so an earlier reward, or null,
        // carries into on_show_start.
        if (player_resource_change_data != null)
            if (player_resource_change_data.PlayerResourceType == PlayerResourceType.CurrencyPremium)
                m_incent = player_resource_change_data;

        base.show(args);
    }

    private void on_flyoffs_complete()
    {
        clear();
        dismiss();
    }
}
