/*
 * Drives the main menu screen: each button handler dismisses the menu and opens the matching
 * screen or popup, passing a show-source tag. on_show_start refreshes every time the menu appears:
 * it sets button availability from the feature managers, turns lock, store, event and sale badges
 * on or off, re-lays out the button grid, and starts both the advisor countdown coroutine and the
 * base timer. fetch_seconds feeds the inherited timer with the seconds left until the Tapjoy daily
 * bonus refreshes. Some buttons exist as several alternative objects, and the lookups below pick
 * whichever one is active in the hierarchy.
 */
#pragma warning disable 114
#pragma warning disable 108 // hides inherited member

using System.Collections;
using UnityEngine;

public class ScreenMenu : ScreenBase {
    /// <summary>
    /// Scans the alternative achievements buttons and returns the first one active in the
    /// hierarchy, or null when none is active or the array is empty.
    /// </summary>
    public Transform ButtonAchievementsTransform {
        get {
            for (int i = 0; i < m_button_achievements.Length; ++i) {
                if (m_button_achievements[i].gameObject.activeInHierarchy) {
                    return m_button_achievements[i].transform;
                }
            }

            return null;
        }
    }

    public Transform ButtonAdvisorTransform {
        get { return m_button_advisor.transform; }
    }

    public Transform ButtonGoldEmpireTransform {
        get { return m_button_gold_empire.transform; }
    }

    public Transform ButtonPrestigeTransform {
        get { return m_button_prestige.transform; }
    }

    /// <summary>
    /// Works like ButtonAchievementsTransform for the reward crate buttons: it returns the first
    /// active button, or null if no button is active.
    /// </summary>
    public Transform ButtonRewardCratesTransform {
        get {
            for (int i = 0; i < m_button_reward_crates.Length; ++i) {
                if (m_button_reward_crates[i].gameObject.activeInHierarchy) {
                    return m_button_reward_crates[i].transform;
                }
            }

            return null;
        }
    }

    public void on_debug_click() {
        UIManager.debug_toggle_widget_debug();
    }

    public void on_advisors_click() {
        dismiss();

        PopupManager.show<PopupAdvisorGacha>(UIShowSource.ScreenMenuButtonAdvisorGacha);
    }

    public void on_fortune_wheel_click() {
        dismiss();

        ScreenManager.show<ScreenFortuneWheel>(UIShowSource.ScreenMenuButtonFortuneWheel);
    }

    /// <summary>
    /// The unavailable handlers do not dismiss the menu; they show an info widget beside the locked
    /// button, explaining why the feature cannot be used yet.
    /// </summary>
    public void on_fortune_wheel_unavailable_click() {
        show_widget_unavailable_info(m_widget_anchor_fortune_wheel, FortuneWheelManager.DescriptionUnavailable);
    }

    public void on_gold_empire_click() {
        dismiss();

        ScreenManager.show<ScreenGoldEmpire>(UIShowSource.ScreenMenuButtonGoldEmpire);
    }

    public void on_gold_empire_unavailable_click() {
        show_widget_unavailable_info(m_widget_anchor_gold_empire, GoldEmpireManager.DescriptionUnavailable);
    }

    public void on_prestige_click() {
        dismiss();

        ScreenManager.show<ScreenPrestige>(UIShowSource.ScreenMenuButtonPrestige);
    }

    public void on_achievements_click() {
        dismiss();

        ScreenManager.show<ScreenAchievements>(UIShowSource.ScreenMenuButtonAchievements);
    }

    public void on_shop_click() {
        dismiss();

        ScreenManager.show<ScreenShop>(UIShowSource.ScreenMenuButtonShop);
    }

    public void on_settings_click() {
        dismiss();

        ScreenManager.show<ScreenSettings>(UIShowSource.ScreenMenuButtonSettings);
    }

    public void on_quests_click() {
        dismiss();

        ScreenManager.show<ScreenQuests>(UIShowSource.ScreenMenuButtonQuests);
    }

    public void on_quit_click() {
        dismiss();

        PopupManager.show<PopupQuitGame>(UIShowSource.ScreenMenuButtonQuit);
    }

    public void on_reward_crates_click() {
        dismiss();

        ScreenManager.show<ScreenRewardCrates>(UIShowSource.ScreenMenuButtonRewardCrates);
    }

    /// <summary>
    /// Unlike ButtonRewardCratesTransform, this loop has no early return, so with several active
    /// anchors it keeps the last one. With none active, null is passed on.
    /// </summary>
    public void on_reward_crates_unavailable_click() {
        Transform widget_anchor_reward_crates = null;

        for (int i = 0; i < m_widget_anchor_reward_crates.Length; ++i) {
            if (m_widget_anchor_reward_crates[i].gameObject.activeInHierarchy) {
                widget_anchor_reward_crates = m_widget_anchor_reward_crates[i];
            }
        }

        show_widget_unavailable_info(widget_anchor_reward_crates, FacebookRewardManager.DescriptionUnavailable);
    }

    /// <summary>
    /// Dismisses first in both branches. If Tapjoy points are waiting, the reward vault popup
    /// opens; otherwise the base class handles the click.
    /// </summary>
    public override void on_tapjoy_click() {
        dismiss();

        if (IncentivizeManager.has_points(IncentType.Tapjoy)) {
            PopupManager.show<PopupRewardVault>(IncentType.Tapjoy, UIShowSource.ScreenMenuButtonTapjoy);
        } else {
            base.on_tapjoy_click();
        }
    }

    /// <summary>
    /// Overrides the base timer hook. Both badges require the bonus to be unlocked, and at most one
    /// shows at a time: "available" or "cooldown". When the bonus is locked, neither shows.
    /// </summary>
    protected override void fetch_seconds() {
        NGUITools.SetActive(m_display_tapjoy_daily_bonus_available, !IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable);
        NGUITools.SetActive(m_display_tapjoy_daily_bonus_cooldown, !IncentivizeManager.IsTapjoyDailyBonusLocked && !IncentivizeManager.IsTapjoyDailyBonusAvailable);

        if (!IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable) {
            // The icon is only re-pointed while the bonus is claimable, using the sprite of the
            // bonus's resource type.
            m_icon_tapjoy_daily_bonus.change_sprite(WidgetPlayerResource.PLAYER_RESOURCE_SPRITE[IncentivizeManager.TapjoyDailyBonus.PlayerResourceType]);
        }

        // Clamped at zero so an expired refresh time never gives a negative countdown. Example:
        // refresh time 100 and current time 40 give 60; current time 120 gives 0.
        m_seconds = MathHelperTycoon.max(IncentivizeManager.TapjoyDailyBonusRefreshTime - Main.CurrentTime, 0d);
    }

    protected override void on_show_start() {
        base.on_show_start();

        // Crates count as available if any one source allows them. Example: Facebook reward
        // unavailable and zero crate keys acquired, but IronSource points present, still makes
        // them available.
        var is_reward_crates_available = FacebookRewardManager.IsAvailable || Statistics.get_num_acquired(PlayerResourceType.CrateKey) > 0 || IncentivizeManager.has_points(IncentType.IronSource);

        // Only the active crate buttons are updated; inactive alternatives keep their old state.
        for (int i = 0; i < m_button_reward_crates.Length; ++i) {
            if (GameHelperTycoon.is_active(m_button_reward_crates[i])) {
                m_button_reward_crates[i].IsAvailable = is_reward_crates_available;
            }
        }

        UIHelper.set_value(m_label_prestige, StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige]);

        // These assignments must come before the lock badges below, which read IsAvailable back
        // from the buttons.
        m_button_fortune_wheel.IsAvailable = FortuneWheelManager.IsAvailable;
        m_button_gold_empire.IsAvailable = GoldEmpireManager.IsAvailable;

        NGUITools.SetActive(m_button_debug, DebugManager.IsDebugBuild);
        NGUITools.SetActive(m_display_amazon, Platforms.IsAmazon);
        NGUITools.SetActive(m_display_fortune_wheel_lock, !m_button_fortune_wheel.IsAvailable);
        NGUITools.SetActive(m_display_gold_empire_lock, !m_button_gold_empire.IsAvailable);
        // The Google Play badge shows only when the platform is neither Amazon nor iOS.
        NGUITools.SetActive(m_display_google_play, !Platforms.IsAmazon && !Platforms.IsiOS);
        NGUITools.SetActive(m_display_ios, Platforms.IsiOS);
        NGUITools.SetActive(m_display_reward_crates_lock, !is_reward_crates_available);
        NGUITools.SetActive(m_display_tapjoy, ABVariables.OFFER_WALL_SHOW_IN_MENU.Value);

        var is_video_event_active = VideoEventManager.FeatureState == FeatureState.Active;
        NGUITools.SetActive(m_display_video_event_fortune_wheel, is_video_event_active && VideoEventManager.ActiveVideoEvent == VideoEventType.FortuneWheel);
        NGUITools.SetActive(m_display_video_event_gold_empire, is_video_event_active && VideoEventManager.ActiveVideoEvent == VideoEventType.GoldEmpire);
        // The prestige badge uses a per-lineage check instead of the FeatureState test used for
        // the other two video events.
        NGUITools.SetActive(m_display_video_event_prestige, VideoEventManager.is_prestige_active(KingdomManager.ActiveLineage));

        var is_gacha_event_active = false;

        // A running festival takes priority: it shows the festival and event badges and hides the
        // sale badge, even if a sale is available.
        NGUITools.SetActive(m_display_advisor_festival, FestivalManager.FeatureState == FeatureState.Active);
        NGUITools.SetActive(m_display_advisor_sale, AdvisorGachaSale.IsAvailable && FestivalManager.FeatureState != FeatureState.Active);
        NGUITools.SetActive(m_display_advisor_event, FestivalManager.FeatureState == FeatureState.Active || (!AdvisorGachaSale.IsAvailable && is_gacha_event_active));

        // Started on every show; the coroutine itself decides whether it has any label to update.
        StartCoroutine(timer_coroutine());

        // Repositioned after the SetActive calls so the grid layout reflects which buttons and
        // badges are currently shown.
        m_grid_buttons.Reposition();

        start_timer();
    }

    /// <summary>
    /// Ends at once when no festival is active and no advisor sale is available. Otherwise it
    /// loops, rewriting a countdown label once per UIManager.WAIT_FOR_TIMER.
    /// </summary>
    private IEnumerator timer_coroutine() {
        var is_gacha_event_active = false;

        if (!AdvisorGachaSale.IsAvailable && !is_gacha_event_active && FestivalManager.FeatureState != FeatureState.Active) {
            yield break;
        }

        while (true) {
            // Same priority as the badges in on_show_start: the festival label wins over the sale
            // label, so only the label whose badge is visible gets updated.
            if (FestivalManager.FeatureState == FeatureState.Active) {
                UIHelper.set_loc(m_label_advisor_event, "LABEL_EVENT_ENDS_IN_00", StringDefinitions.build_timer(FestivalManager.SecondsRemaining));
            } else if (AdvisorGachaSale.IsAvailable) {
                UIHelper.set_loc(m_label_advisor_sale, "LABEL_SALE_ENDS_IN_00", StringDefinitions.build_timer(AdvisorGachaSale.SecondsRemaining));
            } else if (is_gacha_event_active) {
            }
            yield return UIManager.WAIT_FOR_TIMER;
        }
    }

    /// <summary>
    /// Re-laid out on each show, after children are toggled.
    /// </summary>
    [SerializeField]UIGrid m_grid_buttons;
    [SerializeField]UIButton m_button_advisor;
    [SerializeField]UIButton m_button_debug;
    [SerializeField]UIButton m_button_fortune_wheel;
    [SerializeField]UIButton m_button_gold_empire;
    [SerializeField]UIButton m_button_prestige;
    [SerializeField]GameObject m_display_advisor_event;
    [SerializeField]GameObject m_display_advisor_festival;
    [SerializeField]GameObject m_display_advisor_sale;
    [SerializeField]GameObject m_display_amazon;
    [SerializeField]GameObject m_display_fortune_wheel_lock;
    [SerializeField]GameObject m_display_gold_empire_lock;
    [SerializeField]GameObject m_display_google_play;
    [SerializeField]GameObject m_display_ios;
    [SerializeField]GameObject m_display_tapjoy;
    [SerializeField]GameObject m_display_tapjoy_daily_bonus_available;
    [SerializeField]GameObject m_display_tapjoy_daily_bonus_cooldown;
    [SerializeField]GameObject m_display_video_event_fortune_wheel;
    [SerializeField]GameObject m_display_video_event_gold_empire;
    [SerializeField]GameObject m_display_video_event_prestige;
    [SerializeField]WidgetIcon2D m_icon_tapjoy_daily_bonus;
    [SerializeField]UILabel m_label_advisor_event;
    [SerializeField]UILabel m_label_advisor_sale;
    [SerializeField]UILabel m_label_prestige;
    /// <summary>
    /// Anchors where the unavailable-info widget is placed for the locked fortune wheel and gold
    /// empire buttons.
    /// </summary>
    [SerializeField]Transform m_widget_anchor_fortune_wheel;
    [SerializeField]Transform m_widget_anchor_gold_empire;
    /// <summary>
    /// Alternative versions of the same button; the getters and handlers pick the one active in the
    /// hierarchy.
    /// </summary>
    [SerializeField]UIButton[] m_button_achievements;
    [SerializeField]UIButton[] m_button_reward_crates;
    [SerializeField]GameObject[] m_display_reward_crates_lock;
    [SerializeField]Transform[] m_widget_anchor_reward_crates;
}
