/*
 * Shows the points a player has earned from an offer wall, lets them collect those points, and
 * offers a video on a cooldown that pays a small premium currency reward. show records which
 * incent type to display, taken from args or from IncentivizeManager.LastIncentType. on_show_start
 * then either starts the video directly, closes the popup for non-Tapjoy types, or calls refresh.
 * Collecting plays flyoffs, applies the points and refreshes after the flyoffs. A static pending
 * incent type lets show_if_pending open the popup later.
 */
using System;
using UnityEngine;

public class PopupRewardVault : PopupBase
{
    private const string SAVE_KEY_TIME_INCENT_AVAILABLE = "PopupRewardVault::TimeIncentAvailable";

    [SerializeField] private Transform m_flyoff_origin;
    [SerializeField] private GameObject m_display_tapjoy;
    [SerializeField] private GameObject m_display_tapjoy_daily_bonus;
    [SerializeField] private GameObject m_display_ironsource;

    [SerializeField] private WidgetIcon2D m_icon_tapjoy_bonus;

    [SerializeField] private UILabel m_label_tapjoy_bonus_amount;

    [SerializeField] private GameObject[] m_display_rewards_earned;
    [SerializeField] private GameObject[] m_display_no_rewards;

    [SerializeField] private UIButton[] m_button_collect;
    [SerializeField] private UIButton[] m_button_video;

    [SerializeField] private UILabel[] m_label_reward;

    private double m_points;
    private IncentType m_incent_type = IncentType.Invalid;



    /// <summary>
    /// The video is offered only when all of these hold: the video A/B flag is on, the player level
    /// meets the Tapjoy threshold, the saved cooldown has passed, there are no unclaimed Tapjoy
    /// points, neither Tapjoy notice is active, and a video can play.
    /// </summary>
    public static bool IsIncentAvailable { get { return ABVariables.VIDEO_REWARD_VAULT_AVAILABLE.Value && PlayerManager.Level >= ABVariables.TAPJOY_REQUIRED_LEVEL.Value && Main.CurrentTime >= TimeIncentAvailable && !IncentivizeManager.has_points(IncentType.Tapjoy) && !NoticeManager.is_active(NoticeType.TapjoyIncent) && !NoticeManager.is_active(NoticeType.TapjoyPoints) && IncentivizeManager.IsVideoAvailable; } }

    public static IncentType Pending { get { return s_pending; } set { s_pending = value; } }

    /// <summary>
    /// Stored in SaveSystem under SAVE_KEY_TIME_INCENT_AVAILABLE; only on_watch_video_click sets
    /// it.
    /// </summary>
    public static double TimeIncentAvailable { get { return SaveSystem.get_double(SAVE_KEY_TIME_INCENT_AVAILABLE); } private set { SaveSystem.set_double(SAVE_KEY_TIME_INCENT_AVAILABLE, value); } }



    public static bool show_if_pending(UIShowSource source)
    {
        if (Pending == IncentType.Invalid)
        {
            return false;
        }

        PopupManager.show<PopupRewardVault>(new object[] { Pending, source });
        Pending = IncentType.Invalid;

        return true;
    }



    public void on_collect_click()
    {
        // Tapjoy points fly as crate keys; other types fly as premium currency.
        PlayerResourceType cr = m_incent_type == IncentType.Tapjoy ? PlayerResourceType.CrateKey : PlayerResourceType.CurrencyPremium;
        float flyoff_wait_time = FlyoffManager.show_player_resource_flyoffs(this, cr, m_points, 0.0f, m_flyoff_origin, false);

        if (m_incent_type == IncentType.Tapjoy && !IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable)
        {
            PlayerResourceDelta tapjoy_daily_bonus = IncentivizeManager.TapjoyDailyBonus;
            // The daily bonus flyoffs use the first set's wait as their delay and add their own
            // wait, so refresh waits for both sets in turn.
            flyoff_wait_time += FlyoffManager.show_player_resource_flyoffs(this, tapjoy_daily_bonus.PlayerResourceType, tapjoy_daily_bonus.Amount, flyoff_wait_time, m_flyoff_origin, false);
        }

        if (m_incent_type == IncentType.Tapjoy)
        {
            IncentivizeManager.apply_offer_wall_points(PlayerResourceSource.Tapjoy);
        }
        else
        {
            IncentivizeManager.apply_offer_wall_points(PlayerResourceSource.IronSource);
        }

        // Collect stays disabled until refresh re-enables it based on the new point total.
        UIHelper.set_available(m_button_collect, false);

        GameHelper.wait_to_call(this, refresh, flyoff_wait_time);
    }

    public override void on_watch_video_click()
    {
        base.on_watch_video_click();
        // Starts the cooldown at 4 × 60 × 60 = 14400 past Main.CurrentTime. IsIncentAvailable
        // stays false until that time is reached.
        TimeIncentAvailable = Main.CurrentTime + 4.0 * 60.0 * 60.0;
    }

    public override bool on_incent_complete(int points = 0)
    {
        // Zero or fewer points return true without granting anything.
        if (points <= 0)
        {
            return true;
        }

        // Unity's integer Random.Range excludes its maximum, so the reward is 3 or 4 premium
        // currency.
        int cr_bonus = UnityEngine.Random.Range(3, 5);
        RewardPlayerResource reward = new RewardPlayerResource(PlayerResourceType.CurrencyPremium, cr_bonus, RewardSource.VideoRewardVault, TierType.Bronze);

        PopupManager.handle_reward(reward, true, UIShowSource.PopupRewardVault);

        return true;
    }



    // Show the incent reward popup.
    public override void show(params object[] args)
    {
        if (args.Length > 0)
        {
            invoke_show(GameHelperTycoon.get_enum(args, IncentType.Invalid), args);
        }
        else if (IncentivizeManager.LastIncentType != IncentType.Invalid)
        {
            invoke_show(IncentivizeManager.LastIncentType, args);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // When opened from the HUD Tapjoy button while a video is available, the popup closes and
        // starts the video at once instead of showing.
        if (IsIncentAvailable && ShowSource == UIShowSource.HUDBottomButtonTapjoy)
        {
            dismiss();
            on_watch_video_click();
            return;
        }

        // Any type other than Invalid and Tapjoy closes the popup immediately.
        if (m_incent_type != IncentType.Invalid && m_incent_type != IncentType.Tapjoy)
        {
            dismiss();
            return;
        }

        refresh();
        GameHelper.wait_to_call(this, () => { m_icon_tapjoy_bonus.clamp_size(); });
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Dismissal clears any pending type, so show_if_pending will not reopen the popup
        // afterwards.
        Pending = IncentType.Invalid;
    }



    private void invoke_show(IncentType incent_type, params object[] args)
    {
        m_incent_type = incent_type;
        base.show(args);
    }

    private void refresh()
    {
        m_points = IncentivizeManager.get_points(m_incent_type);

        NGUITools.SetActive(m_display_tapjoy, m_incent_type == IncentType.Tapjoy);
        NGUITools.SetActive(m_display_tapjoy_daily_bonus, m_incent_type == IncentType.Tapjoy && !IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable);
        NGUITools.SetActive(m_display_ironsource, m_incent_type == IncentType.IronSource);

        NGUITools.SetActive(m_display_rewards_earned, m_points > 0.0d);
        NGUITools.SetActive(m_display_no_rewards, m_points == 0.0d);
        NGUITools.SetActive(m_button_video, IsIncentAvailable);

        UIHelper.set_value(m_label_reward, m_points);
        UIHelper.set_available(m_button_collect, m_points > 0.0d);

        UIHelper.set_value(m_label_tapjoy_bonus_amount, IncentivizeManager.TapjoyDailyBonus.Amount);
        m_icon_tapjoy_bonus.change_sprite(WidgetPlayerResource.PLAYER_RESOURCE_SPRITE[IncentivizeManager.TapjoyDailyBonus.PlayerResourceType]);
    }



    private static IncentType s_pending = IncentType.Invalid;
}
