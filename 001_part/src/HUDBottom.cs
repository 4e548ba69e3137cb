/*
 * Drives the bottom HUD bar: which buttons are available, a quest notice label, a rotating shop
 * banner, and an advisor row that can be lifted into a swap display. show only proceeds when
 * IsAvailable holds. on_show_start then runs refresh, which updates anchors, advisor lineage,
 * buttons, the quest label and the shop banner, and raises on_hud_bottom_show_event. Static game
 * events hooked in add_listeners call into the same refresh paths. Quest notices share m_quest,
 * m_queue_quests and m_coroutine_quest_info: while a timed notice runs, incoming quests are
 * queued, and the public show_quest_info pulls the next one. Awake caches the advisor row's
 * parent, position and slot arrays that the swap methods depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class HUDBottom
    : UIBase
{
    #region Enums
    /// <summary>
    /// Kinds of shop banner message. Invalid means no banner is showing, and it is also the value
    /// products report when they have no banner of their own.
    /// </summary>
    public enum ShopBannerInfoType
    {
        Invalid = 0,
        CouponBOGO,
        CouponDiscount,
        GemSale,
        SpecialOffer,

        MultipliersFree,
        MultipliersNew,
    }
    #endregion



    #region Nested
    /// <summary>
    /// Pairs a banner type with the localization key shown in the shop label. The banner coroutine
    /// builds a fresh list of these on every run.
    /// </summary>
    private class ShopBannerInfoController
    {
        #region Constructor
        public ShopBannerInfoController(ShopBannerInfoType info_type, string localization_key)
        {
            InfoType = info_type;
            LocalizaitonKey = localization_key;
        }
        #endregion

        #region Properties
        public ShopBannerInfoType InfoType { get; private set; }
        public string LocalizaitonKey { get; private set; }
        #endregion
    }
    #endregion



    #region Class Members
    /// <summary>
    /// Player level that unlocks the shop button. Reaching it is also one of the conditions in
    /// IsAvailable.
    /// </summary>
    private const int SHOP_REQUIRED_LEVEL = 5;
    #endregion



    #region Events
    /// <summary>
    /// Raised at the end of on_show_start, after refresh has run, so handlers see the updated
    /// buttons and labels.
    /// </summary>
    public static event Action on_hud_bottom_show_event;
    #endregion

    #region Properties
    /// <summary>
    /// Set by the banner coroutine to the message on screen. It goes back to Invalid when the
    /// banner is dismissed, when the cycle loop ends, or in OnDisable.
    /// </summary>
    public ShopBannerInfoType CurrentShopBannerInfoType { get; private set; }
    public Transform ButtonFastTravelTransform
    {
        get { return (m_button_fast_travel.transform); }
    }
    public Transform DisplayAdvisorsTransform
    {
        get { return (m_display_advisors.transform); }
    }
    /// <summary>
    /// True if any non-null advisor slot reports a notice. It is false while the slot array is null
    /// or empty, which is the case until Awake has filled it.
    /// </summary>
    public bool IsAdvisorNoticeEnabled
    {
        get
        {
            if (m_widget_advisor_slots.is_null_or_empty())
            {
                return (false);
            }
            for (int i = 0; i < m_widget_advisor_slots.Length; i++)
            {
                var slot = m_widget_advisor_slots[i];
                if (slot != null &&
                    slot.IsNoticeEnabled)
                {
                    return (true);
                }
            }
            return (false);
        }
    }
    /// <summary>
    /// Any single condition is enough. When all of them are false, show does nothing.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            return (TutorialManager.is_active<TutorialAdvisorGacha00>() ||
                    TutorialManager.is_complete<TutorialAdvisorGacha00>() ||
                    PlayerManager.Level >= SHOP_REQUIRED_LEVEL ||
                    PlayerManager.Level >= ABVariables.TAPJOY_REQUIRED_LEVEL.Value ||
                    AdvisorManager.NumAdvisorsUnlocked > 0 ||
                    QuestManager.IsAvailable ||
                    PopupFastTravel.IsAvailable);
        }
    }
    /// <summary>
    /// Unlocked at level 5, at any VIP level above zero, or while a VIP notice is active. For
    /// example, a level 3 player at VIP level 1 gets the shop.
    /// </summary>
    public bool IsShopButtonUnlocked
    {
        get { return (PlayerManager.Level >= SHOP_REQUIRED_LEVEL || VIPManager.Level > 0 || NoticeManager.is_active(NoticeType.VIP)); }
    }
    public UIPanel Panel
    {
        get { return (m_panel); }
    }
    #endregion

    #region Callback Methods
    public void on_fast_travel_click()
    {
        PopupManager.show<PopupFastTravel>(UIShowSource.HUDBottomButtonTravel);
    }

    /// <summary>
    /// When no quest is shown, or the shown quest is not a Story quest, the label and highlight are
    /// cleared before the quests screen opens. A Story quest notice stays on screen.
    /// </summary>
    public void on_quests_click()
    {
        if (m_quest == null ||
            m_quest.QuestCategory != QuestCategory.Story)
        {
            this.dismiss_quest_info(true);
        }
        ScreenManager.show<ScreenQuests>(UIShowSource.HUDBottomButtonQuests);
    }

    public void on_shop_click()
    {
        ScreenManager.show<ScreenShop>(UIShowSource.HUDBottomButtonShop);
    }

    /// <summary>
    /// m_swap_perk_type is set by show_advisor_swap. If no inactive advisor matches that perk
    /// (index -1), selection opens at index 0 with no perk filter, and the stored perk is reset.
    /// </summary>
    public void on_swap_click()
    {
        int index = AdvisorManager.get_inactive_index(KingdomManager.ActiveLineage, m_swap_perk_type);
        if (index == -1)
        {
            index = 0;
            m_swap_perk_type = PerkType.Invalid;
        }
        ScreenManager.show<ScreenAdvisorSelection>(
            KingdomManager.ActiveLineage,
            index,
            m_swap_perk_type,
            UIShowSource.HUDBottomAdvisorSwap);
    }

    /// <summary>
    /// Opens the reward vault when an incentive is available or Tapjoy points are held. Otherwise
    /// it falls back to the base handler.
    /// </summary>
    public override void on_tapjoy_click()
    {
        if (PopupRewardVault.IsIncentAvailable ||
            IncentivizeManager.has_points(IncentType.Tapjoy))
        {
            PopupManager.show<PopupRewardVault>(IncentType.Tapjoy, UIShowSource.HUDBottomButtonTapjoy);
            return;
        }
        base.on_tapjoy_click();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Called on show and whenever the map screen appears. Passing the current m_quest re-shows it;
    /// when it is null, show_quest_info searches the active quests instead.
    /// </summary>
    public void refresh()
    {
        UIHelper.refresh_anchors(m_aspect_ratios);
        this.refresh_advisors();
        this.refresh_buttons();
        this.show_quest_info(m_quest);
        this.show_shop_info();
    }
    /// <summary>
    /// When IsAvailable is false, base.show is skipped, so on_show_start, and with it refresh,
    /// never runs.
    /// </summary>
    public override void show(params object[] args)
    {
        if (this.IsAvailable)
        {
            base.show(args);
        }
    }
    [Conditional("UNITY_EDITOR")]
    public void editor_validate()
    {
        Array.ForEach(m_aspect_ratios, x =>
        {
            return;
        });
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Runs base first, then refresh, and only then notifies listeners.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();

        this.refresh();

        if (on_hud_bottom_show_event != null)
        {
            on_hud_bottom_show_event();
        }
    }

    /// <summary>
    /// Each subscription routes a game event to a refresh path: buttons, quest label, shop banner,
    /// advisor swap or anchors.
    /// </summary>
    protected override void add_listeners()
    {
        base.add_listeners();
        BuildingBase.on_building_purchase_event += this.on_building_purchase_listener;
        CurrencyPremiumSale.on_currency_premium_sale_start_event += this.on_currency_premium_sale_start_listener;
        KingdomManager.on_lineage_changed_event += this.on_lineage_changed_listener;
        NetworkStateManager.OnConnectedEvent += this.on_network_connected_listener;
        NoticeManager.on_notice_active_event += this.on_notice_active_listener;
        PlayerManager.on_player_level_changed_event += this.on_player_level_changed_listener;
        PopupBase.on_popup_show_event += this.on_popup_show_listener;
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
        ProductBase.on_product_purchased_event += this.on_product_purchased_listener;
        ProductCoupon.on_product_coupon_start_event += this.on_product_coupon_start_listener;
        QuestDefinition.on_quest_activated_event += this.on_quest_activated_listener;
        QuestDefinition.on_quest_rewards_claimed_event += this.on_quest_rewards_claimed_listener;
        QuestDefinition.on_quest_progress_complete_event += this.on_quest_progress_complete_listener;
        QuestDefinition.on_quest_progress_notice_event += this.on_quest_progress_notice_listener;
        ScreenBase.on_screen_show_event += this.on_screen_show_listener;
        UIManager.on_banner_add_toggle_event += this.on_banner_add_toggle_listener;
    }

    /// <summary>
    /// Undoes show_advisor_swap. It hides the swap display, moves the advisor row back under the
    /// parent cached in Awake, and restores unit scale and the cached local position. It returns
    /// early if the display or the cached parent is missing.
    /// </summary>
    private void dismiss_advisor_swap()
    {
        if (m_display_advisors == null ||
            m_parent_advisors == null)
        {
            return;
        }
        var advisors = m_display_advisors.transform;
        if (advisors == null)
        {
            return;
        }
        NGUITools.SetActive(m_display_advisors_swap, false);
        UIHelper.reparent(advisors, m_parent_advisors);
        advisors.localScale = Vector3.one;
        advisors.localPosition = m_position_advisors;
        m_swap_perk_type = PerkType.Invalid;
    }

    /// <summary>
    /// Stops the quest timer and hides the label. The highlight is cleared only when asked. The
    /// current quest has its progress recorded via cache_progress_seen before m_quest is dropped.
    /// </summary>
    public void dismiss_quest_info(bool clear_hightlight = false)
    {
        GameHelperTycoon.stop_coroutine(this, ref m_coroutine_quest_info);
        NGUITools.SetActive(m_label_quest, false);
        if (clear_hightlight)
        {
            NGUITools.SetActive(m_sprite_quest_highlight, false);
        }
        if (m_quest == null)
        {
            return;
        }
        m_quest.cache_progress_seen();
        m_quest = null;
    }

    /// <summary>
    /// Leaves m_shop_info_index untouched, so the next banner cycle resumes from where the rotation
    /// stopped.
    /// </summary>
    public void dismiss_shop_info()
    {
        this.CurrentShopBannerInfoType = ShopBannerInfoType.Invalid;
        GameHelperTycoon.stop_coroutine(this, ref m_coroutine_shop_info);
        NGUITools.SetActive(m_label_shop, false);
    }

    /// <summary>
    /// Returns the text and tints m_sprite_quest as a side effect. Completion (Progress &gt;= Goal)
    /// is checked before "new". "New" also requires ProgressLastSeen &lt;= 0 and a non-Story quest.
    /// Within each case the festival text comes first, then rare, then video event. The default
    /// case shows the name and progress, e.g. "Name\n3/10".
    /// </summary>
    private string get_quest_text()
    {
        if (m_quest == null)
        {
            return (String.Empty);
        }

        if (m_quest.Progress >= m_quest.Goal)
        {
            m_sprite_quest.color = m_color_quest_complete;
            if (QuestManager.is_festival(m_quest))
            {
                return (Localization.Format("PHRASE_QUEST_COMPLETE_FESTIVAL", StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]));
            }
            else if (QuestManager.is_rare(m_quest))
            {
                return (Localization.Format("PHRASE_QUEST_COMPLETE_RARE", StringDefinitions.DISPLAY_NAMES_QUEST_CATEGORY[m_quest.QuestCategory]));
            }
            else if (m_quest.QuestCategory == QuestCategory.VideoEvent)
            {
                return (Localization.Get("PHRASE_QUEST_COMPLETE_VIDEO_EVENT"));
            }
            return (Localization.Get("PHRASE_QUEST_COMPLETE"));
        }

        if (m_quest.ProgressLastSeen <= 0f &&
            m_quest.QuestCategory != QuestCategory.Story)
        {
            m_sprite_quest.color = m_color_quest_new;
            if (QuestManager.is_festival(m_quest))
            {
                return (Localization.Format("PHRASE_QUEST_NEW_FESTIVAL", StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]));
            }
            else if (QuestManager.is_rare(m_quest))
            {
                return (Localization.Format("PHRASE_QUEST_NEW_RARE", StringDefinitions.DISPLAY_NAMES_QUEST_CATEGORY[m_quest.QuestCategory]));
            }
            else if (m_quest.QuestCategory == QuestCategory.VideoEvent)
            {
                return (Localization.Get("PHRASE_QUEST_NEW_VIDEO_EVENT"));
            }
            return (Localization.Get("PHRASE_QUEST_NEW"));
        }

        m_sprite_quest.color = m_color_quest_default;
        return (String.Format("{0}\n{1}/{2}",
            m_quest.DisplayName,
            StringDefinitions.double_to_string(m_quest.Progress),
            StringDefinitions.double_to_string(m_quest.Goal)));
    }

    /// <summary>
    /// Points every advisor slot at the active lineage. It is skipped when the slot array is null
    /// or empty.
    /// </summary>
    private void refresh_advisors()
    {
        if (GameHelperTycoon.is_null_empty(m_widget_advisor_slots))
        {
            return;
        }

        for (int i = 0; i < m_widget_advisor_slots.Length; i++)
        {
            m_widget_advisor_slots[i].LineageType = KingdomManager.ActiveLineage;
        }
    }

    /// <summary>
    /// Recomputed from the managers on every call. Tapjoy becomes available at the level set by the
    /// AB variable, or while either Tapjoy notice is active.
    /// </summary>
    private void refresh_buttons()
    {
        m_button_fast_travel.IsAvailable = PopupFastTravel.IsAvailable;
        m_button_quests.IsAvailable = QuestManager.IsAvailable;
        m_button_shop.IsAvailable = this.IsShopButtonUnlocked;
        m_button_tapjoy.IsAvailable = PlayerManager.Level >= ABVariables.TAPJOY_REQUIRED_LEVEL.Value ||
                                      NoticeManager.is_active(NoticeType.TapjoyIncent) ||
                                      NoticeManager.is_active(NoticeType.TapjoyPoints);
    }

    /// <summary>
    /// Nothing is shown, and any existing swap is undone, when the perk is Invalid, any tutorial is
    /// active, or no inactive advisor has the perk. Otherwise the advisor row is lifted under the
    /// foreground anchor at unit scale.
    /// </summary>
    private void show_advisor_swap(PerkType perk_type = PerkType.Invalid)
    {
        m_swap_perk_type = perk_type;
        if (m_swap_perk_type == PerkType.Invalid ||
            TutorialManager.is_any_active())
        {
            this.dismiss_advisor_swap();
            return;
        }

        var advisors = AdvisorManager.get_inactive_advisors(KingdomManager.ActiveLineage, m_swap_perk_type, true);
        if (advisors.Count == 0)
        {
            this.dismiss_advisor_swap();
            return;
        }

        NGUITools.SetActive(m_display_advisors_swap, true);
        UIHelper.reparent(m_display_advisors.transform, m_anchor_foreground.transform);
        m_display_advisors.transform.localScale = Vector3.one;

        // Sorts by rarity, highest first. Every swap slot is populated, and value_or_default fills
        // slots past the list's end. Only the label at index Count-1 is shown: with 2 advisors,
        // label 1 is on. m_label_swap must have at least as many entries as there are swap slots.
        advisors.Sort((x, y) => (y.Rarity.CompareTo(x.Rarity)));
        for (int i = 0; i < m_widget_advisor_slots_swap.Length; i++)
        {
            NGUITools.SetActive(m_label_swap[i], i == advisors.Count - 1);
            m_widget_advisor_slots_swap[i].populate(advisors.value_or_default(i));
        }
    }

    /// <summary>
    /// Picks the next quest: a queued one first, otherwise the first active quest whose Progress
    /// &gt;= Goal. If that is the quest already shown, null is passed instead. After
    /// dismiss_quest_info clears m_quest, null makes the private overload scan the active quests.
    /// Dismissing first also stops the timer, so the new quest is not queued behind it.
    /// </summary>
    public void show_quest_info()
    {
        var quest = GameHelperTycoon.dequeue(m_queue_quests);
        if (quest == null)
        {
            quest = QuestManager.ActiveQuests.Find(x => (x.Progress >= x.Goal));
        }
        quest = (quest == m_quest ? null : quest);

        this.dismiss_quest_info();
        this.show_quest_info(quest);
    }

    /// <summary>
    /// When the same quest arrives again, its timer is stopped before the queue check below. A
    /// different quest first has the current one's progress recorded as seen.
    /// </summary>
    private void show_quest_info(QuestDefinition quest)
    {
        if (m_quest != null)
        {
            if (quest == m_quest)
            {
                GameHelperTycoon.stop_coroutine(this, ref m_coroutine_quest_info);
            }
            else
            {
                m_quest.cache_progress_seen();
            }
        }

        // While a timed notice is still running, the quest is queued without duplicates. The timer
        // later calls the public overload, which dequeues it.
        if (m_coroutine_quest_info != null)
        {
            GameHelperTycoon.enqueue_unique(m_queue_quests, quest, false);
            return;
        }

        m_quest = (quest ?? m_quest);

        string display_text = null;
        // Runs only while no quest is chosen. It takes the first Story quest, a never-seen quest
        // (ProgressLastSeen < 0), or a complete quest whose last-seen progress was below the goal.
        for (int i = 0; m_quest == null && i < QuestManager.ActiveQuests.Count; i++)
        {
            quest = QuestManager.ActiveQuests.value_or_default(i);
            if (quest.QuestCategory == QuestCategory.Story ||
                quest.ProgressLastSeen < 0 ||
                (quest.Progress >= quest.Goal && quest.ProgressLastSeen < quest.Goal))
            {
                m_quest = quest;
            }
        }

        if (m_quest != null)
        {
            // The text is read before cache_progress_seen, because get_quest_text decides "new"
            // from ProgressLastSeen. The highlight stays on once it is on, and turns on when the
            // tint is not the default.
            display_text = this.get_quest_text();
            m_quest.cache_progress_seen();
            NGUITools.SetActive(m_sprite_quest_highlight, m_sprite_quest_highlight.gameObject.activeSelf ||
                                                          m_sprite_quest.color != m_color_quest_default);
        }
        else if (QuestManager.IsRewardAvailable ||
                 QuestManager.IsRewardDailyAvailable)
        {
            display_text = Localization.Get("PHRASE_REWARD_AVAILABLE");
            m_sprite_quest.color = m_color_quest_complete;
            NGUITools.SetActive(m_sprite_quest_highlight, true);
        }

        // Nothing to say, and no reward waiting, hides the label.
        if (String.IsNullOrEmpty(display_text))
        {
            this.dismiss_quest_info();
            return;
        }

        UIHelper.set_value(m_label_quest, display_text);
        NGUITools.SetActive(m_label_quest, true);
        GameHelperTycoon.stop_coroutine(this, ref m_coroutine_quest_info);
        // Non-Story notices on the map auto-advance after m_quest_dismiss_time by calling the
        // public show_quest_info.
        if (m_quest != null &&
            m_quest.QuestCategory != QuestCategory.Story &&
            ScreenManager.is_active<ScreenMap>())
        {
            this.wait_to_call(this.show_quest_info, ref m_coroutine_quest_info, m_quest_dismiss_time);
        }
    }

    /// <summary>
    /// Rebuilds the message list on every run. It adds gem sale, then one coupon message (BOGO or
    /// discount). SpecialOffer from IAP or shop products is added at most once. A multipliers
    /// message follows if any timed multiplier exists: "free" when any of them is a video offer,
    /// otherwise "new".
    /// </summary>
    public IEnumerator show_shop_info_coroutine()
    {
        dismiss_shop_info();

        var events = new List<ShopBannerInfoController>();
        if (CurrencyPremiumSale.IsAvailable)
        {
            events.Add(new ShopBannerInfoController(ShopBannerInfoType.GemSale, "LABEL_GEM_SALE_00"));
        }
        if (ProductCoupon.IsAvailable)
        {
            if (ProductCoupon.CouponType == CouponType.BOGO)
            {
                events.Add(new ShopBannerInfoController(ShopBannerInfoType.CouponBOGO, "LABEL_BOGO_00"));
            }
            else if (ProductCoupon.CouponType == CouponType.Discount)
            {
                events.Add(new ShopBannerInfoController(ShopBannerInfoType.CouponDiscount, "LABEL_50_PERCENT_OFF_00"));
            }
        }

        var products_iap = ProductManager.get_available_products_iap_currency_premium();
        for (int i = 0; i < products_iap.Count; i++)
        {
            var info_type = products_iap[i].NoticeInfoType;
            if (info_type == ShopBannerInfoType.Invalid ||
                events.FirstOrDefault(x => (x.InfoType == info_type)) != null)
            {
                continue;
            }

            if (info_type == ShopBannerInfoType.SpecialOffer)
            {
                events.Add(new ShopBannerInfoController(info_type, "LABEL_SPECIAL_OFFER_00"));
            }
        }

        var products_shop = ProductManager.get_available_products_shop();
        for (int i = 0; i < products_shop.Count; i++)
        {
            var info_type = products_shop[i].NoticeInfoType;
            if (info_type == ShopBannerInfoType.Invalid ||
                events.FirstOrDefault(x => (x.InfoType == info_type)) != null)
            {
                continue;
            }
            if (info_type == ShopBannerInfoType.SpecialOffer)
            {
                events.Add(new ShopBannerInfoController(info_type, "LABEL_SPECIAL_OFFER_00"));
            }
        }

        var timed_multipliers = products_shop.FindAll(x => x.IsTimedMultiplier);
        if (timed_multipliers.is_null_or_empty() == false)
        {
            var video_offer = timed_multipliers.Any(x => x.IsVideoOffer);
            if (video_offer)
            {
                events.Add(new ShopBannerInfoController(ShopBannerInfoType.MultipliersFree, "LABEL_FREE_MULTIPLIERS_00"));
            }
            else
            {
                events.Add(new ShopBannerInfoController(ShopBannerInfoType.MultipliersNew, "LABEL_NEW_MULTIPLIERS_00"));
            }
        }

        // Shows one message every m_shop_info_cycle_time seconds until the shop screen sets
        // m_has_viewed_shop_info. The index wraps: with 3 messages, index 3 goes back to 0.
        // Exiting clears the type and the handle.
        while (events.Count != 0 &&
               m_has_viewed_shop_info == false)
        {
            if (m_shop_info_index >= events.Count)
            {
                m_shop_info_index = 0;
            }

            this.CurrentShopBannerInfoType = events[m_shop_info_index].InfoType;
            NGUITools.SetActive(m_label_shop, true);
            UIHelper.set_value(m_label_shop, Localization.Get(events[m_shop_info_index++].LocalizaitonKey));
            yield return m_shop_info_wait_for_seconds;
        }

        this.CurrentShopBannerInfoType = ShopBannerInfoType.Invalid;
        m_coroutine_shop_info = null;
    }

    /// <summary>
    /// Skipped while hidden. When the shop was already viewed or is still locked, the banner is
    /// dismissed instead of cycling.
    /// </summary>
    private void show_shop_info()
    {
        if (IsShowing == false)
        {
            return;
        }
        else if (m_has_viewed_shop_info ||
                 this.IsShopButtonUnlocked == false)
        {
            this.dismiss_shop_info();
            return;
        }
        GameHelperTycoon.start_coroutine(this, this.show_shop_info_coroutine(), ref m_coroutine_shop_info);
    }
    #endregion

    #region Callback Methods
    /// <summary>
    /// Re-anchors the layout when a banner ad is toggled.
    /// </summary>
    private void on_banner_add_toggle_listener()
    {
        UIHelper.refresh_anchors(m_aspect_ratios);
    }

    /// <summary>
    /// Button refresh is deferred through wait_to_call with zero delay instead of running inline.
    /// </summary>
    private void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if (IsShowing)
        {
            GameHelper.wait_to_call(this, this.refresh_buttons, 0f, false);
        }
    }

    private void on_currency_premium_sale_start_listener()
    {
        this.show_shop_info();
    }

    protected override void on_game_unpause_listener()
    {
        base.on_game_unpause_listener();
        UIHelper.refresh_anchors(m_aspect_ratios);
    }

    /// <summary>
    /// Same as refresh_advisors, but without the null check. It relies on Awake having filled the
    /// slot array.
    /// </summary>
    private void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
    {
        for (int i = 0; i < m_widget_advisor_slots.Length; i++)
        {
            m_widget_advisor_slots[i].LineageType = new_lineage_type;
        }
    }

    private void on_network_connected_listener(bool is_connected)
    {
        if (is_connected)
        {
            this.show_shop_info();
        }
    }

    private void on_notice_active_listener(NoticeType notice_type, bool active)
    {
        this.refresh_buttons();
    }

    private void on_player_level_changed_listener()
    {
        this.refresh_buttons();
    }

    /// <summary>
    /// A prestige confirmation shows swap candidates for PrestigePotency. Any other popup cancels
    /// the swap. The gacha popup then lifts the advisor row to the foreground without the swap
    /// display.
    /// </summary>
    private void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupPrestigeConfirmation)
        {
            this.show_advisor_swap(PerkType.PrestigePotency);
        }
        else
        {
            this.dismiss_advisor_swap();
            if (popup is PopupAdvisorGacha)
            {
                UIHelper.reparent(m_display_advisors.transform, m_anchor_foreground.transform);
                m_display_advisors.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Every dismissal restores the advisor row. Closing the offline income popup resets the viewed
    /// flag, so the shop banner cycles again.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        this.dismiss_advisor_swap();
        if (popup is PopupOfflineIncome)
        {
            m_has_viewed_shop_info = false;
            this.show_shop_info();
        }
    }

    private void on_product_coupon_start_listener()
    {
        this.show_shop_info();
    }

    private void on_product_purchased_listener(ProductBase product, ProductSource source)
    {
        if (product is ProductIAP)
        {
            UIHelper.refresh_anchors(m_aspect_ratios);
        }
    }

    private void on_quest_activated_listener(QuestDefinition quest)
    {
        this.show_quest_info(quest);
    }

    private void on_quest_progress_complete_listener(QuestDefinition quest)
    {
        this.show_quest_info(quest);
    }

    private void on_quest_progress_notice_listener(QuestDefinition quest)
    {
        this.show_quest_info(quest);
    }

    /// <summary>
    /// Clearing m_quest first means dismiss_quest_info does not cache progress for the claimed
    /// quest. The public overload then picks a queued or completed quest.
    /// </summary>
    private void on_quest_rewards_claimed_listener(QuestDefinition quest)
    {
        if (quest == m_quest)
        {
            m_quest = null;
        }
        this.show_quest_info();
    }

    /// <summary>
    /// The map triggers a full refresh. The shop sets the flag that ends the banner loop at its
    /// next cycle.
    /// </summary>
    private void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenMap)
        {
            this.refresh();
        }
        else if (screen is ScreenShop)
        {
            m_has_viewed_shop_info = true;
        }
    }
    #endregion

    #region Unity Methods
    /// <summary>
    /// Clears the handles so later starts, and the running-timer check in show_quest_info, treat
    /// both coroutines as stopped.
    /// </summary>
    private void OnDisable()
    {
        this.CurrentShopBannerInfoType = ShopBannerInfoType.Invalid;
        m_coroutine_quest_info = null;
        m_coroutine_shop_info = null;
    }

    /// <summary>
    /// The original parent and position are what dismiss_advisor_swap restores. WaitForSeconds is
    /// built once here, so changing m_shop_info_cycle_time afterwards has no effect.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_position_advisors = m_display_advisors.transform.localPosition;
        m_parent_advisors = m_display_advisors.transform.parent;
        m_widget_advisor_slots = GameHelperTycoon.get_sorted_components_in_direct_children<WidgetAdvisorSlot>(m_display_advisors, false);
        m_widget_advisor_slots_swap = GameHelperTycoon.get_sorted_components_in_direct_children<WidgetScrollableAdvisor>(m_display_advisors_swap, false);
        m_shop_info_wait_for_seconds = new WaitForSeconds(m_shop_info_cycle_time);
    }
    #endregion

    #region Fields (serialized)
    /// <summary>
    /// Seconds a non-Story quest notice stays on the map before the next one is shown.
    /// </summary>
    [SerializeField]
    private float m_quest_dismiss_time = 0f;
    [SerializeField]
    private GameObject m_display_advisors = null;
    [SerializeField]
    private GameObject m_display_advisors_swap = null;
    [SerializeField]
    private UIAnchor m_anchor_foreground = null;
    [SerializeField]
    private UIButton m_button_fast_travel = null;
    [SerializeField]
    private UIButton m_button_quests = null;
    [SerializeField]
    private UIButton m_button_shop = null;
    [SerializeField]
    private UIButton m_button_tapjoy = null;
    [SerializeField]
    private UILabel m_label_shop = null;
    [SerializeField]
    private UILabel m_label_quest = null;
    /// <summary>
    /// Seconds between shop banner messages. It is read only in Awake.
    /// </summary>
    [SerializeField]
    private float m_shop_info_cycle_time = 15f;
    [SerializeField]
    private UIPanel m_panel = null;
    [SerializeField]
    private UISprite m_sprite_quest = null;
    [SerializeField]
    private UISprite m_sprite_quest_highlight = null;
    /// <summary>
    /// Indexed in step with the swap slots.
    /// </summary>
    [SerializeField]
    private UILabel[] m_label_swap = null;

    [SerializeField]
    private Color m_color_quest_complete = default(Color);
    [SerializeField]
    private Color m_color_quest_default = default(Color);
    [SerializeField]
    private Color m_color_quest_new = default(Color);

    [SerializeField]
    private AspectRatioDefinition[] m_aspect_ratios = null;
    #endregion

    #region Fields
    private Coroutine m_coroutine_quest_info;
    private Coroutine m_coroutine_shop_info;

    /// <summary>
    /// Set when the shop screen opens, and cleared when the offline income popup closes. While set,
    /// the banner does not cycle.
    /// </summary>
    private bool m_has_viewed_shop_info;

    private Vector3 m_position_advisors = Vector3.zero;
    private Transform m_parent_advisors;

    private QuestDefinition m_quest;
    /// <summary>
    /// Quests waiting while a timed notice is on screen. enqueue_unique keeps out duplicates.
    /// </summary>
    private Queue<QuestDefinition> m_queue_quests = new Queue<QuestDefinition>(3);
    /// <summary>
    /// Persists across runs so the rotation continues instead of restarting at the first message.
    /// </summary>
    private int m_shop_info_index;
    private PerkType m_swap_perk_type = PerkType.Invalid;

    private YieldInstruction m_shop_info_wait_for_seconds;

    private WidgetAdvisorSlot[] m_widget_advisor_slots;
    private WidgetScrollableAdvisor[] m_widget_advisor_slots_swap;
    #endregion
}
