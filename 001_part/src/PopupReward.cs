/*
 * Shows a single player-resource reward, optionally after a reward crate opening animation, and
 * lets the player claim it or trade it for a video-exchange reward. show stores the reward, picks
 * a manager callback by show source and sets the currency-pulling flags. on_show_start then either
 * runs the crate animation, whose completion calls show_reward, or calls show_reward directly.
 * Claiming plays flyoffs, runs the callback and dismisses once the longest flyoff wait ends. A
 * successful video exchange swaps in the exchange reward and parks it in the static Pending slot,
 * which show_if_pending consumes to reopen the popup.
 */
using System;
using UnityEngine;

public class PopupReward : PopupBase
{

    /* OBJECT REFERENCES */
    [SerializeField] private GameObject m_display_advisor_perk;
    [SerializeField] private GameObject m_display_default;
    [SerializeField] private GameObject m_display_festival;
    [SerializeField] private GameObject m_display_incent_offer;
    [SerializeField] private GameObject m_display_incent_success;
    [SerializeField] private GameObject m_display_quest_point;
    [SerializeField] private GameObject m_display_reveal;
    [SerializeField] private GameObject m_display_reward_crate;

    [SerializeField] private Transform m_anchor_festival_crate;
    [SerializeField] private Transform m_flyoff_origin;

    [SerializeField] private UILabel m_label_currency_festival;
    [SerializeField] private UILabel m_label_description;
    [SerializeField] private UILabel m_label_quest_point;

    [SerializeField] private WidgetPlayerResourceDelta m_widget_currency;
    [SerializeField] private WidgetPlayerResourceDelta m_widget_token;
    [SerializeField] private WidgetPlayerResourceDelta m_widget_vip;

    [SerializeField] private WidgetRewardCrate m_widget_reward_crate;
    /* OBJECT REFERENCES */

    private System.Action<RewardPlayerResource> m_callback;
    private RewardPlayerResource m_reward;
    private RewardPlayerResource m_reward_incent;
    private WidgetPlayerResource m_widget_flyoffs;
    private WidgetPlayerResource m_widget_flyoffs_festival;
    private WidgetRewardCrate m_widget_festival_crate;

    private bool m_incent_successful;
    private bool m_show_animation;



    public static event System.Action<RewardPlayerResource> on_watch_click_event;



    /// <summary>
    /// Reward waiting to be shown. on_incent_complete fills it with the exchanged reward, and
    /// show_if_pending clears it after handing it to PopupManager.
    /// </summary>
    public static RewardPlayerResource Pending { get; set; }

    /// <summary>
    /// Falls back to RewardSource.Invalid when no reward has been assigned, so it can be read
    /// before any show.
    /// </summary>
    public RewardSource RewardSouce { get { return m_reward != null ? m_reward.Source : RewardSource.Invalid; } }



    /// <summary>
    /// Returns false and shows nothing when no reward is parked. Otherwise it passes the reward,
    /// false as the only bool, and the source, then clears Pending so the reward is shown only
    /// once.
    /// </summary>
    public static bool show_if_pending(UIShowSource source)
    {
        if (Pending == null)
        {
            return false;
        }

        PopupManager.show<PopupReward>(new object[] { Pending, false, source });
        Pending = null;

        return true;
    }



    // Show the reward popup with an optional animation
    public override void show(params object[] args)
    {
        // With no arguments nothing happens. The reward and the animation flag are pulled from
        // args, and the full args go on so invoke_show can find the UIShowSource.
        if (args.Length > 0)
        {
            invoke_show(GameHelperTycoon.get<RewardPlayerResource>(args), GameHelperTycoon.get_bool(args, 0, false), args);
        }
    }

    public void on_claim_click()
    {
        // Input stays disabled from here until the popup dismisses, so navigate_backwards refuses
        // to act while the flyoffs play.
        disable_input(this);

        // An already claimed reward skips claim(). An unclaimed reward whose claim() fails closes
        // the popup with no flyoffs and no callback.
        if (!m_reward.IsClaimed && !m_reward.claim())
        {
            dismiss();
            return;
        }

        // Main resource flyoffs start at once from m_flyoff_origin, and festival currency flyoffs
        // start 0.1 later from the festival display. Mathf.Max keeps the longest wait; for
        // example, waits of 1.2 and 0.9 give 1.2.
        float flyoff_wait_time = FlyoffManager.show_player_resource_flyoffs(this, m_reward.PlayerResourceType, m_reward.PlayerResourceDelta.Amount, 0.0f, m_flyoff_origin, false);
        flyoff_wait_time = Mathf.Max(flyoff_wait_time, FlyoffManager.show_player_resource_flyoffs(this, m_reward.CurrencyFestival, 0.1f, m_display_festival.transform));

        if (m_reward.Source == RewardSource.QuestDaily)
        {
            // Daily quest rewards also fly QuestManager.NumQuestPointDaily quest points from the
            // quest point display.
            flyoff_wait_time = Mathf.Max(flyoff_wait_time, FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.QuestPoint, QuestManager.NumQuestPointDaily, 0.1f, m_display_quest_point.transform, false));
        }

        // Dismissal is scheduled for when the longest flyoff wait has passed.
        GameHelper.wait_to_call(this, on_flyoffs_complete, flyoff_wait_time);

        // The callback runs right away, before the flyoffs end and before the popup dismisses.
        if (m_callback != null)
        {
            m_callback(m_reward);
        }
    }

    /// <summary>
    /// The callback and the static event both receive the reward as it was before any exchange. The
    /// base class then starts the video flow.
    /// </summary>
    public override void on_watch_video_click()
    {
        if (m_callback != null)
        {
            m_callback(m_reward);
        }

        if (on_watch_click_event != null)
        {
            on_watch_click_event(m_reward);
        }

        base.on_watch_video_click();
    }

    public override bool on_incent_complete(int points = 0)
    {
        // A result of zero or fewer points returns false and leaves the original reward in place.
        if (points <= 0)
        {
            return false;
        }

        RewardManager.NumRewardsExchanged++;

        // The exchange reward fetched by show_reward replaces the current one. The success flag
        // makes the next show_reward show the success display instead of the offer.
        m_reward = m_reward_incent;
        m_reward_incent = null;
        m_incent_successful = true;

        // Parking the exchanged reward in Pending lets show_if_pending reopen the popup with it.
        Pending = m_reward;
        return true;
    }

    public override bool navigate_backwards()
    {
        // While any input-disable request remains, such as the one from on_claim_click, going back
        // is refused. Otherwise going back claims the reward the same way the claim button does.
        validate_disable_input_requests();

        if (m_disable_input_requests.Count > 0)
        {
            return false;
        }

        on_claim_click();

        return true;
    }



    protected override void on_show_start()
    {
        base.on_show_start();

        // Without a reward there is nothing to show, so the popup closes at once.
        if (m_reward == null)
        {
            dismiss();
            return;
        }

        // Flyoff widgets are prepared for the reward's resource and its festival currency.
        // on_dismiss_start unpauses them and drops the references.
        m_widget_flyoffs = FlyoffManager.prep_popup_resource_flyoffs(m_reward.PlayerResourceType);
        m_widget_flyoffs_festival = FlyoffManager.prep_popup_resource_flyoffs(m_reward.CurrencyFestival);

        // These displays start hidden. show_reward turns the advisor perk and festival displays
        // back on as needed, and the reveal display only appears after the crate animation.
        NGUITools.SetActive(m_display_advisor_perk, false);
        NGUITools.SetActive(m_display_reveal, false);
        NGUITools.SetActive(m_display_festival, false);

        if (m_show_animation)
        {
            show_reward_crate_animation();
        }
        else
        {
            show_reward();
        }
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Clearing the success flag keeps the next reward shown by this instance from opening in
        // the success state.
        m_incent_successful = false;

        if (m_widget_festival_crate != null)
        {
            // The pooled festival crate goes back to its pool and all references are cleared, so
            // the next festival reward creates a fresh crate.
            m_widget_festival_crate.return_to_pool();
        }

        if (m_widget_flyoffs != null)
        {
            m_widget_flyoffs.unpause();
        }

        if (m_widget_flyoffs_festival != null)
        {
            m_widget_flyoffs_festival.unpause();
        }

        m_widget_festival_crate = null;
        m_widget_flyoffs = null;
        m_widget_flyoffs_festival = null;
    }



    private void invoke_show(RewardPlayerResource reward, bool show_animation, params object[] args)
    {
        // A null reward leaves the popup unshown.
        if (reward == null)
        {
            return;
        }

        // m_reward must be set before update_currency_pulling, which reads its resource type.
        m_reward = reward;
        m_show_animation = show_animation;

        UIShowSource source = GameHelperTycoon.get_enum(args, UIShowSource.Untracked);

        update_currency_pulling();

        // Only these three collect buttons get a manager callback. Any other source clears it, so
        // a callback from an earlier show of this instance is not reused.
        switch (source)
        {
            case UIShowSource.PopupDailyGiftButtonCollect: { m_callback = DailyGiftManager.update_reward_data; break; }
            case UIShowSource.ScreenQuestsButtonCollect: { m_callback = QuestManager.update_reward_data; break; }
            case UIShowSource.WidgetQuestRewardDailyButtonCollect: { m_callback = QuestManager.update_reward_daily_data; break; }
            default: { m_callback = null; break; }
        }

        base.show(args);
    }

    /// <summary>
    /// Hides all three resource widgets, then populates exactly one, chosen by resource type. Soft
    /// currency, income multipliers, festival currency, premium currency, crate keys and gold
    /// empire currency use the currency widget. VIP and VIP time use the VIP widget, and every
    /// other type uses the token widget.
    /// </summary>
    private void populate_widget()
    {
        NGUITools.SetActive(m_widget_currency, false);
        NGUITools.SetActive(m_widget_token, false);
        NGUITools.SetActive(m_widget_vip, false);

        // If this is a soft currency reward, use the currency widget to display the reward.
        if (PlayerResourceManager.is_currency_soft(m_reward.PlayerResourceType) ||
            PlayerResourceManager.is_income_multiplier(m_reward.PlayerResourceType) ||
            PlayerResourceManager.is_currency_festival(m_reward.PlayerResourceType))
        {
            m_widget_currency.populate(m_reward.PlayerResourceDelta);
        }
        else
        {
            switch (m_reward.PlayerResourceType)
            {
                // Use the currency widget to display premium currency rewards.
                case PlayerResourceType.CurrencyPremium:
                case PlayerResourceType.CrateKey:
                case PlayerResourceType.CurrencyGoldEmpire:
                    {
                        m_widget_currency.populate(m_reward.PlayerResourceDelta);
                        break;
                    }

                // Use the VIP widget to display VIP rewards.
                case PlayerResourceType.VIP:
                case PlayerResourceType.VIPTime:
                    {
                        m_widget_vip.populate(m_reward.PlayerResourceDelta);
                        break;
                    }

                // Use the token widget to display resource reward rewards.
                default:
                    {
                        m_widget_token.populate(m_reward.PlayerResourceDelta);
                        break;
                    }
            }
        }
    }

    private void populate_widget_crate()
    {
        // Non-festival rewards use the crate already in the popup, populated with the reward's
        // tier, and hide any festival crate.
        if (m_reward.Source != RewardSource.Festival)
        {
            NGUITools.SetActive(m_widget_festival_crate, false);
            m_widget_reward_crate.populate(m_reward.TierType);
            return;
        }

        // The festival crate is created once and kept until on_dismiss_start. Bronze, Silver and
        // Gold map to their crate decorations; any other tier keeps DecorationType.Invalid.
        if (m_widget_festival_crate == null)
        {
            DecorationType decoration_type = DecorationType.Invalid;

            switch (m_reward.TierType)
            {
                case TierType.Bronze: { decoration_type = DecorationType.CrateBronze; break; }
                case TierType.Silver: { decoration_type = DecorationType.CrateSilver; break; }
                case TierType.Gold: { decoration_type = DecorationType.CrateGold; break; }
            }

            // If creation returns null, the popup's own reward crate is used instead.
            m_widget_festival_crate = ResourceManager.create<WidgetRewardCrate>(FestivalManager.get_resource_id(decoration_type), m_anchor_festival_crate, true) ?? m_widget_reward_crate;
        }

        NGUITools.SetActive(m_widget_reward_crate, false);
        m_widget_festival_crate.populate(m_reward.TierType);
    }

    private void set_text()
    {
        // Soft currency passes through multiplier calculations.  Therefore, use a more informative description.
        if (PlayerResourceManager.is_currency_soft(m_reward.PlayerResourceType) ||
            PlayerResourceManager.is_currency_festival(m_reward.PlayerResourceType))
        {
            UIHelper.set_loc(m_label_description, "DESCRIPTION_YOU_GOT", new object[] { StringDefinitions.build_string(m_reward.PlayerResourceDelta) });
        }
        else if (PlayerResourceManager.is_income_multiplier(m_reward.PlayerResourceType) ||
                 m_reward.PlayerResourceType == PlayerResourceType.VIPTime)
        {
            // Income multipliers and VIP time put the raw amount into their description template;
            // for example, an amount of 2 fills the template's first slot with 2.
            UIHelper.set_value(m_label_description, string.Format(StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[m_reward.PlayerResourceType], m_reward.PlayerResourceDelta.Amount));
        }
        else
        {
            // Tokens, VIP, premium currency, crate keys and gold empire currency get the localized
            // you-got line. A profit boost token gets its own fixed text.
            switch (m_reward.PlayerResourceType)
            {
                case PlayerResourceType.TokenQuest:
                case PlayerResourceType.TokenQuestRefresh:
                case PlayerResourceType.TokenProductCurrencySoft:
                case PlayerResourceType.VIP:
                case PlayerResourceType.CurrencyPremium:
                case PlayerResourceType.CrateKey:
                case PlayerResourceType.CurrencyGoldEmpire:
                    {
                        UIHelper.set_loc(m_label_description, "DESCRIPTION_YOU_GOT", new object[] { StringDefinitions.build_string(m_reward.PlayerResourceDelta) });
                        break;
                    }

                case PlayerResourceType.TokenProfitBoost:
                    {
                        UIHelper.set_loc(m_label_description, "DESCRIPTION_FREE_PROFIT_BOOST");
                        break;
                    }

                default:
                    {
                        // An amount above one is shown with its count; an amount of one or less
                        // shows the resource's description with its amount.
                        if (m_reward.PlayerResourceDelta.Amount > 1.0d)
                        {
                            // For example, an amount of 3 gives the built resource string, while
                            // an amount of 1 uses the description template below.
                            UIHelper.set_value(m_label_description, StringDefinitions.build_string(m_reward.PlayerResourceDelta));
                        }
                        else
                        {
                            UIHelper.set_value(m_label_description, string.Format(StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[m_reward.PlayerResourceType], m_reward.PlayerResourceDelta.Amount));
                        }

                        break;
                    }
            }
        }
    }

    private void show_reward()
    {
        populate_widget();
        set_text();

        // Fetched on every show_reward call. A null result means no video exchange is offered for
        // this reward.
        m_reward_incent = RewardManager.fetch_incent_exchange_reward(m_reward, RewardSource.VideoExchange) as RewardPlayerResource;

        // Both labels are filled even when their displays stay hidden below.
        UIHelper.set_value(m_label_currency_festival, m_reward.CurrencyFestival);
        UIHelper.set_value(m_label_quest_point, "+" + QuestManager.NumQuestPointDaily);

        NGUITools.SetActive(m_display_advisor_perk, m_reward.IsAffectedByAdvisorPerk);
        NGUITools.SetActive(m_display_festival, m_reward.CurrencyFestival != null);
        // The order matters: the offer reads the success display set here, and the default display
        // reads both. With m_incent_successful true, success shows while offer and default hide.
        // With it false and an exchange reward present, only the offer shows. With neither, only
        // default shows.
        NGUITools.SetActive(m_display_incent_success, m_incent_successful);
        NGUITools.SetActive(m_display_incent_offer, !GameHelperTycoon.is_active(m_display_incent_success) && m_reward_incent != null);
        NGUITools.SetActive(m_display_default, (!GameHelperTycoon.is_active(m_display_incent_success) && !GameHelperTycoon.is_active(m_display_incent_offer)));
        NGUITools.SetActive(m_display_quest_point, m_reward.Source == RewardSource.QuestDaily);
        // The crate display is hidden once the reward itself is shown.
        NGUITools.SetActive(m_display_reward_crate, false);
    }

    private void show_reward_crate_animation()
    {
        // Every reward display and resource widget is hidden while the crate opens; show_reward
        // restores them afterwards.
        UIHelper.set_loc(m_label_description, "PHRASE_OPENING_REWARD_CRATE");
        NGUITools.SetActive(m_display_incent_success, false);
        NGUITools.SetActive(m_display_incent_offer, false);
        NGUITools.SetActive(m_display_default, false);
        NGUITools.SetActive(m_display_reward_crate, true);
        NGUITools.SetActive(m_display_quest_point, false);
        NGUITools.SetActive(m_widget_currency, false);
        NGUITools.SetActive(m_widget_token, false);
        NGUITools.SetActive(m_widget_vip, false);

        populate_widget_crate();

        float wc;

        // Festival rewards animate the pooled festival crate and others animate the popup's crate.
        // The returned duration wc decides when the reveal and show_reward run.
        if (m_reward.Source == RewardSource.Festival)
        {
            wc = m_widget_festival_crate.play_open_animation();
        }
        else
        {
            wc = m_widget_reward_crate.play_open_animation();
        }

        GameHelper.wait_to_call(this, on_reward_crate_open_complete, wc);
    }

    /// <summary>
    /// Resets both pull flags, then sets soft pulling for soft currency and income multipliers.
    /// Premium currency, VIP and VIP time set premium pulling, and any other type, festival
    /// currency included, pulls neither.
    /// </summary>
    private void update_currency_pulling()
    {
        m_pull_currency_premium = m_pull_currency_soft = false;

        if (PlayerResourceManager.is_currency_soft(m_reward.PlayerResourceType) ||
            PlayerResourceManager.is_income_multiplier(m_reward.PlayerResourceType))
        {
            m_pull_currency_soft = true;
            return;
        }

        switch (m_reward.PlayerResourceType)
        {
            case PlayerResourceType.CurrencyPremium:
            case PlayerResourceType.VIP:
            case PlayerResourceType.VIPTime:
                {
                    m_pull_currency_premium = true;
                    break;
                }
        }
    }



    private void on_reward_crate_open_complete()
    {
        // This is the only place the reveal display is turned on, after the crate animation
        // finishes.
        NGUITools.SetActive(m_display_reveal, true);
        show_reward();
    }

    private void on_flyoffs_complete()
    {
        dismiss();
    }
}
