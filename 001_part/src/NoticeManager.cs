/*
 * Keeps an on/off flag for each NoticeType and raises on_notice_active_event whenever a flag
 * flips, so UI can show or hide badges. Flags are recomputed in three ways: setup runs every
 * updater once, game events routed through the listeners rerun the affected updaters, and a
 * coroutine steps through the time-dependent updaters with a two-second wait between each. Every
 * write goes through set_active, which ignores NoticeType.Invalid and unchanged values. Static
 * suppression flags hide a notice after the player dismisses its screen or popup while it shows,
 * until a related event clears them. setup must run before any updater, because it fills the
 * dictionaries that set_active indexes directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*==============================================================================
 * Purpose: Determines which NoticeTypes are currently active (should be displayed in the UI).
 *==============================================================================
*/
public class NoticeManager : MonoBehaviourSingletonTycoon<NoticeManager>
{
    /// <summary>
    /// Seconds between consecutive steps of poll_notice_coroutine, not between full passes; see the
    /// worked count on that method.
    /// </summary>
    private const float POLL_RATE = 2.0f; //seconds
	/// <summary>
	/// Key under which SaveSystem stores the time the TapjoyIncent notice was last turned on, so
	/// the spacing between these notices survives restarts.
	/// </summary>
	private const string SAVE_KEY_DATE_TAPJOY_INCENT = "NoticeManager::DateTapjoyIncent";
    

	#region Property	
	/// <summary>
	/// Time the TapjoyIncent notice was last turned on. Reads fall back to
	/// GameHelperTycoon.DEFAULT_DATE when nothing is saved, and only this class can write it.
	/// </summary>
	public static System.DateTime DateTapjoyIncentNotice
	{
		get
		{
			return SaveSystem.get_date(SAVE_KEY_DATE_TAPJOY_INCENT, GameHelperTycoon.DEFAULT_DATE);
		}
		private set
		{
			SaveSystem.set_date(SAVE_KEY_DATE_TAPJOY_INCENT, value);
		}
	}
	
    /// <summary>
    /// Seconds from the stored notice time to Main.Date. While nothing is saved this is measured
    /// from DEFAULT_DATE, so it is normally large and passes the inactive-time check in
    /// update_tapjoy_incent_notice. A stamp one hour back gives 3600.
    /// </summary>
    public static double SecondsSinceTapjoyIncentNotice
    {
        get
        {
			return (Main.Date - DateTapjoyIncentNotice).TotalSeconds;
        }
    }

    /// <summary>
    /// Lazily caches the first entry of ProductManager.ProductsAdvisorGachaSpin on first read. The
    /// test reset sets the cache back to null so the entry is looked up again.
    /// </summary>
    private static ProductAdvisorGachaSpin ProductAdvisorGachaSpin
    {
        get
        {
            if (s_product_advisor_gacha_spin == null)
            {
                s_product_advisor_gacha_spin = ProductManager.ProductsAdvisorGachaSpin[0]; //arbitrary
            }

            return s_product_advisor_gacha_spin;
        }
    }

    /// <summary>
    /// Lazily looks up the soft-currency gold empire product. The as cast yields null if the lookup
    /// returns another type, and update_gold_empire_notice treats null as unavailable. A null
    /// result is not kept as a hit, so the lookup repeats on each read until it succeeds.
    /// </summary>
    private static ProductCurrencyGoldEmpire ProductCurrencyGoldEmpire
    {
        get
        {
            if (s_product_gold_empire == null)
            {
                s_product_gold_empire = ProductManager.get_product(PlayerResourceType.CurrencyGoldEmpire, ProductStandardPlayerResource.Variant.GoldEmpireSoft) as ProductCurrencyGoldEmpire;
            }

            return s_product_gold_empire;
        }
    }
	#endregion
	

	#region Event
    /// <summary>
    /// Raised with the type and its new value only when set_active actually changes a flag, not for
    /// repeated writes of the same value.
    /// </summary>
    public static event System.Action<NoticeType, bool> on_notice_active_event = null;
	#endregion


	#region Variable
    /// <summary>
    /// Current flag per NoticeType. set_active reads it through the indexer, which throws for a
    /// missing key, so setup pads every enum value with false before anything writes.
    /// </summary>
    private static Dictionary<NoticeType, bool> s_notices = new Dictionary<NoticeType, bool>(10);
    /// <summary>
    /// Per-tier switch that makes update_reward_crate_notice skip a crate.
    /// is_reward_crate_suppressed indexes it directly, so it also needs the padding done in setup.
    /// </summary>
    private static Dictionary<TierType, bool> s_is_reward_crate_suppressed = new Dictionary<TierType, bool>(5);

    private static ProductAdvisorGachaSpin s_product_advisor_gacha_spin = null;
    private static ProductCurrencyGoldEmpire s_product_gold_empire = null;

    /// <summary>
    /// Handle of the running poll coroutine. It is passed by reference to start_coroutine and
    /// nulled when coroutines are stopped.
    /// </summary>
    private static Coroutine s_coroutine_poll = null;

    /// <summary>
    /// The four suppression flags hide their notice once the player has seen the related screen or
    /// popup. Prestige is cleared by a completed prestige and VIP by any VIP change.
    /// </summary>
    private static bool s_is_gold_empire_suppressed = false;
    private static bool s_is_prestige_suppressed = false;
    private static bool s_is_tapjoy_incent_suppressed = false;
    private static bool s_is_vip_suppressed = false;

    /// <summary>
    /// One wait object shared by every yield in the poll loop.
    /// </summary>
    private static readonly YieldInstruction WAIT_FOR_POLL = new WaitForSeconds(POLL_RATE);
	#endregion	
	
	

	#region Setup
    /// <summary>
    /// Order matters: listeners are attached, then both dictionaries are padded, then all notices
    /// are computed, so no updater indexes a missing key. The Festival flag is then forced on when
    /// the festival feature is active, on top of the unclaimed-reward count update_festival_notice
    /// just used. Later festival updates may turn it off again. Polling starts last.
    /// </summary>
    public static void setup()
    {
        add_listeners();
        GameHelperTycoon.pad_missing_enums<NoticeType>(s_notices, false, false);
        GameHelperTycoon.pad_missing_enums<TierType>(s_is_reward_crate_suppressed, false, false);
        update_notices();

        if (FestivalManager.FeatureState == FeatureState.Active)
        {
            set_active(NoticeType.Festival, true);
        }

        // Passing the field by reference lets start_coroutine store the handle; unit_test_setup
        // checks that it is non-null afterwards.
        start_coroutine(poll_notice_coroutine(), ref s_coroutine_poll);
    }
	
    /// <summary>
    /// Counts the entries whose flag is on. A null array gives 0, and a type listed twice is
    /// counted twice. Example: with only Achievements active, { Achievements, VIP, Achievements }
    /// gives 2.
    /// </summary>
    public static int get_num_active(NoticeType[] notice_types)
    {
        if (notice_types == null)
        {
            return 0;
        }
        
        int num_active = 0;
        for (int i = 0, imax = notice_types.Length; i < imax; i++)
        {
            if (is_active(notice_types[i]))
            {
                num_active++;
            }
        }
        
        return num_active;
    }

    /// <summary>
    /// Returns false for Invalid and for any type not yet in the dictionary, so unlike set_active
    /// it can be called before setup.
    /// </summary>
    public static bool is_active(NoticeType notice_type)
    {
        if (notice_type == NoticeType.Invalid)
        {
            return false;
        }

        if (!s_notices.ContainsKey(notice_type))
        {
            return false;
        }

        return s_notices[notice_type];
    }

    /// <summary>
    /// Because of params, is_any_active(null) passes a null array rather than an array holding
    /// null, and the first check returns false for it. The loop stops at the first active type.
    /// </summary>
    public static bool is_any_active(params NoticeType[] notice_types)
    {
        if (notice_types == null)
        {
            return false;
        }
        
        for (int i = 0, imax = notice_types.Length; i < imax; i++)
        {
            if (is_active(notice_types[i]))
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a tier missing from the dictionary, so it depends on the
    /// padding done in setup.
    /// </summary>
    public static bool is_reward_crate_suppressed(TierType tier_type)
    {
        return s_is_reward_crate_suppressed[tier_type];
    }

    public static void set_reward_crate_suppressed(TierType tier_type, bool value)
    {
        s_is_reward_crate_suppressed[tier_type] = value;
    }

    #region InstanceMethod
    public override void editor_validate()
    {            
    }

    /// <summary>
    /// Runs when the singleton's coroutines are stopped. Clearing the handle keeps it from
    /// referring to a stopped coroutine.
    /// </summary>
    protected override void on_stop_all_coroutines()
    {
        s_coroutine_poll = null;
    }
    #endregion
    #endregion
    
	
	
	#region Listener    
    /// <summary>
    /// Removing first makes this repeatable. In C#, removing a handler that is not subscribed does
    /// nothing, so calling setup twice still leaves one subscription per event.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();

        Achievement.on_achievement_claimed_event += on_achievement_claimed_listener;
        Achievement.on_achievement_tier_complete_event += on_achievement_tier_complete_listener;
        AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
        FestivalManager.on_festival_reward_available_event += on_festival_reward_available_listener;
        GCFacebookManager.on_requests_loaded_event += on_requests_loaded_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_expired_event += on_profit_boost_expired_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event += on_profit_boost_upgraded_listener;
        PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
        PlayerResource.on_crate_key_changed_event += on_crate_key_changed_listener;
        PlayerResource.on_vip_changed_event += on_vip_changed_listener;
        ProductBase.on_product_purchased_event += on_product_purchase_listner;
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
        UIManager.on_incent_redirect_event += on_incent_redirect_listener;
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }

    private static void remove_listeners()
    {
        Achievement.on_achievement_claimed_event -= on_achievement_claimed_listener;
        Achievement.on_achievement_tier_complete_event -= on_achievement_tier_complete_listener;
        AdvisorBase.on_advisor_count_changed_event -= on_advisor_count_changed_listener;
        FestivalManager.on_festival_reward_available_event -= on_festival_reward_available_listener;
        GCFacebookManager.on_requests_loaded_event -= on_requests_loaded_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_expired_event -= on_profit_boost_expired_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event -= on_profit_boost_upgraded_listener;
        PlayerManager.on_player_prestige_complete_event -= on_player_prestige_complete_listener;
        PlayerResource.on_crate_key_changed_event -= on_crate_key_changed_listener;
        PlayerResource.on_vip_changed_event -= on_vip_changed_listener;
        ProductBase.on_product_purchased_event -= on_product_purchase_listner;
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        UIManager.on_incent_redirect_event -= on_incent_redirect_listener;
        VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;
    }
    
    /// <summary>
    /// Single writer for s_notices. The Invalid test comes first so the indexer never looks up
    /// Invalid. A value equal to the stored one returns early without raising the event.
    /// Subscribers run synchronously before set_active returns.
    /// </summary>
    private static void set_active(NoticeType notice_type, bool is_active)
    {
        if (notice_type == NoticeType.Invalid ||
            s_notices[notice_type] == is_active)
        {
            return;
        }

        s_notices[notice_type] = is_active;

        if (on_notice_active_event != null)
        {
            on_notice_active_event(notice_type, is_active);
        }
    }

    /// <summary>
    /// Runs every updater except update_tournament_notice, which only the poll loop refreshes.
    /// update_tapjoy_incent_notice reads the stored TapjoyPoints flag, and
    /// update_offer_wall_points_notice rewrites that flag later in this pass, so within one pass
    /// the first sees the value from before the pass.
    /// </summary>
    private static void update_notices()
    {
        update_achievement_notice();
        update_advisor_gacha_notice();
        update_festival_notice();
        update_fortune_wheel_notice();
        update_gold_empire_notice();
        update_tapjoy_incent_notice();
        update_offer_wall_points_notice();
        update_profit_boost_notice();
        update_prestige_notice();
        update_reward_crate_notice();
        update_reward_vault_incent_notice();
        update_social_notice();
        update_video_event_notice();
        update_vip_notice();
    }

    /// <summary>
    /// Recounts unclaimed achievements, so claiming the last one turns the badge off.
    /// </summary>
    private static void update_achievement_notice()
    {
        set_active(NoticeType.Achievements, AchievementManager.NumUnclaimedAchievements > 0);
    }

    /// <summary>
    /// Only time-based spins are evaluated; otherwise the stored flag keeps its value. The notice
    /// is on once SecondsRemaining reaches zero or below.
    /// </summary>
    private static void update_advisor_gacha_notice()
    {
        if (ProductAdvisorGachaSpin.IsTimeBased)
        {
            set_active(NoticeType.AdvisorGacha, ProductAdvisorGachaSpin.SecondsRemaining <= 0d);
        }
    }

    private static void update_festival_notice()
    {
        set_active(NoticeType.Festival, FestivalManager.NumUnclaimedRewards > 0);
    }

    /// <summary>
    /// When the wheel is unavailable, both wheel flags keep their previous values. Otherwise
    /// FortuneWheel needs at least one whole token, so 0.5 tokens leave it off, and
    /// FortuneWheelFree mirrors IsIncentAvailable.
    /// </summary>
    private static void update_fortune_wheel_notice()
    {
        if (!FortuneWheelManager.IsAvailable)
        {
            return;
        }

        double token = PlayerResourceManager.get_amount(PlayerResourceType.TokenFortuneWheel);
        set_active(NoticeType.FortuneWheel, token >= 1d);
        set_active(NoticeType.FortuneWheelFree, FortuneWheelManager.IsIncentAvailable);
    }
	
    /// <summary>
    /// The notice stays off until the feature is available, the product was found and the player
    /// has spent this currency at least once. After those checks, suppression from closing the
    /// offer popup keeps it off.
    /// </summary>
    private static void update_gold_empire_notice()
    {
        if (!GoldEmpireManager.IsAvailable ||
            ProductCurrencyGoldEmpire == null ||
            Statistics.get_num_spent(PlayerResourceType.CurrencyGoldEmpire) == 0d)
        {
            set_active(NoticeType.GoldEmpire, false);
            return;
        }

        if (s_is_gold_empire_suppressed)
        {
            set_active(NoticeType.GoldEmpire, false);
            return;
        }

        // The price is refreshed before it is compared with the player's holdings, so the
        // comparison uses whatever refresh sets rather than an earlier price.
        ProductCurrencyGoldEmpire.refresh();

        set_active(NoticeType.GoldEmpire, PlayerResourceManager.has_amount(ProductCurrencyGoldEmpire.Price));
    }

    /// <summary>
    /// The two offer-wall flags are independent; each reflects whether points of its IncentType are
    /// waiting.
    /// </summary>
    private static void update_offer_wall_points_notice()
    {
        set_active(NoticeType.TapjoyPoints, IncentivizeManager.has_points(IncentType.Tapjoy));
        set_active(NoticeType.IronSourcePoints, IncentivizeManager.has_points(IncentType.IronSource));
    }

    /// <summary>
    /// All three conditions must hold: at least one Earth prestige recorded, no suppression from
    /// closing the prestige screen, and PlayerManager not reporting a prestige now as premature.
    /// </summary>
    private static void update_prestige_notice()
    {
        bool is_active =
            Statistics.get_num_prestiges(LineageType.Earth) > 0 &&
            !s_is_prestige_suppressed &&
            !PlayerManager.is_prestige_premature();
            
        set_active(NoticeType.Prestige, is_active);
    }

    /// <summary>
    /// A held TokenProfitBoost always lights the notice. Without one, the notice shows only while
    /// ProfitBoostManager reports the active lineage's boost as expiring.
    /// </summary>
    private static void update_profit_boost_notice()
    {
        if (PlayerResourceManager.has_amount(PlayerResourceType.TokenProfitBoost, 1))
        {
            set_active(NoticeType.ProfitBoost, true);
        }
        else
        {
            set_active(NoticeType.ProfitBoost, ProfitBoostManager.is_expiring(KingdomManager.ActiveLineage));
        }
    }

    /// <summary>
    /// Scans crates in list order, skips suppressed tiers, and stops at the first crate whose
    /// updated price the player can pay. An empty list, or every tier suppressed, leaves the notice
    /// off.
    /// </summary>
    private static void update_reward_crate_notice()
    {
        bool is_reward_crate_available = false;

        foreach (var i in ProductManager.ProductsRewardCrate)
        {
            if (is_reward_crate_suppressed(i.TierType))
            {
                continue;
            }

            // The price is refreshed right before Price is read. The crate-key listener follows
            // the same order.
            i.update_price();
            if (PlayerResourceManager.has_amount(i.Price))
            {
                is_reward_crate_available = true;
                break;
            }
        }

        set_active(NoticeType.RewardCrate, is_reward_crate_available);
    }

    private static void update_reward_vault_incent_notice()
    {
        set_active(NoticeType.RewardVaultIncent, PopupRewardVault.IsIncentAvailable);
    }
	
    /// <summary>
    /// Requests are cleaned up before AreRequestsPending is read, so the flag reflects the cleaned
    /// list. The notice needs both FacebookRewardManager.IsAvailable and pending requests.
    /// </summary>
    private static void update_social_notice()
    {
        FacebookRewardManager.clean_up_requests();
        set_active(NoticeType.SocialRequests, FacebookRewardManager.IsAvailable && GCFacebookManager.Instance.AreRequestsPending);
    }

    /// <summary>
    /// Decides whether to prompt the player toward the offer wall. Suppression after a redirect, or
    /// points already waiting (the TapjoyPoints flag), turn it off first. Then the network
    /// connection, the OFFER_WALL_SHOW_IN_MENU switch and the TAPJOY_REQUIRED_LEVEL level gate must
    /// all pass.
    /// </summary>
    private static void update_tapjoy_incent_notice()
    {
        if (s_is_tapjoy_incent_suppressed || NoticeManager.is_active(NoticeType.TapjoyPoints))
        {
            set_active(NoticeType.TapjoyIncent, false);
            return;
        }

        if (!NetworkStateManager.isConnected ||
            !ABVariables.OFFER_WALL_SHOW_IN_MENU.Value ||
            PlayerManager.Level < ABVariables.TAPJOY_REQUIRED_LEVEL.Value)
        {
			set_active(NoticeType.TapjoyIncent, false);
			return;
        }

        bool is_active = false;
        ProductIAPCurrencyPremium product_last_purchased = ProductManager.get_last_product_purchased<ProductIAPCurrencyPremium>();
        // The purchase gate uses the absolute gap between the last premium purchase and now, so
        // the sign of the difference does not matter. Example: a purchase 100 seconds ago with
        // MENU_IAP_DELAY_TIME 300 gives 100 > 300, which is false, so is_active stays false. With
        // no recorded purchase, the code goes straight to the balance test.
        if (product_last_purchased == null ||
            product_last_purchased.LastPurchaseDate.Subtract(System.DateTime.UtcNow).Duration().TotalSeconds > ABVariables.MENU_IAP_DELAY_TIME.Value)
        {
            // Active only when the player holds less than MENU_LOW_CURRENCY_PREMIUM_AMOUNT premium
            // currency and at least MENU_OFFER_WALL_INACTIVE_TIME seconds have passed since the
            // last stamp.
            is_active = !PlayerResourceManager.has_amount(PlayerResourceType.CurrencyPremium, ABVariables.MENU_LOW_CURRENCY_PREMIUM_AMOUNT.Value);
            is_active = is_active && SecondsSinceTapjoyIncentNotice >= ABVariables.MENU_OFFER_WALL_INACTIVE_TIME.Value;
        }

        // Stamping Main.Date each time the notice turns on restarts the wait measured by
        // SecondsSinceTapjoyIncentNotice. This spaces the notices apart across evaluations and
        // sessions.
        if (is_active)
        {
            DateTapjoyIncentNotice = Main.Date;
        }

        set_active(NoticeType.TapjoyIncent, is_active);
    }
    
    /// <summary>
    /// When not enrolled, both tournament flags are cleared. When enrolled, each flag shows if its
    /// current value differs from the previous one; for example, a percentile of 40 after 55 turns
    /// TournamentPercentile on.
    /// </summary>
    private static void update_tournament_notice()
    {
        if(!TournamentManager.IsEnrolled)
        {
            set_active(NoticeType.TournamentFriendIndex, false);
            set_active(NoticeType.TournamentPercentile, false);
            return;
        }

        set_active(NoticeType.TournamentFriendIndex, TournamentManager.CurrentFriendIndex != TournamentManager.PreviousFriendIndex);
        set_active(NoticeType.TournamentPercentile, TournamentManager.CurrentPercentile != TournamentManager.PreviousPercentile);
    }

    /// <summary>
    /// Only a prestige-type active video event can show the notice, and only while that prestige is
    /// not yet active for the current lineage. Any other event turns it off.
    /// </summary>
    private static void update_video_event_notice()
    {
        if (VideoEventManager.is_prestige(VideoEventManager.ActiveVideoEvent))
        {
            set_active(NoticeType.VideoEvent, !VideoEventManager.is_prestige_active(KingdomManager.ActiveLineage));
        }
        else
        {
            set_active(NoticeType.VideoEvent, false);
        }
    }

    /// <summary>
    /// 60*60*4 = 14400 seconds. With a VIP level above zero and no suppression, the notice shows in
    /// the last four hours (for example, at 3 hours left) or whenever IsNewLevel is set.
    /// </summary>
    private static void update_vip_notice()
    {
        bool is_active = false;

        if (!s_is_vip_suppressed &&
            VIPManager.Level > 0)
        {
            is_active = VIPManager.SecondsRemaining <= 60d * 60d * 4d || VIPManager.IsNewLevel;
        }

        set_active(NoticeType.VIP, is_active);
    }

    /// <summary>
    /// Runs checks that no listener triggers, one check per step. After an initial wait, the loop
    /// waits before each check. With nothing suppressed, a pass is 11 waits, or 22 seconds, and the
    /// first check (TapjoyIncent) runs 4 seconds after start. A suppressed check is skipped along
    /// with its wait, so with all three suppressed a pass takes 18 seconds.
    /// </summary>
    private static IEnumerator poll_notice_coroutine()
    {
        yield return WAIT_FOR_POLL;
        while (true)
        {
            yield return WAIT_FOR_POLL;
            if (!s_is_tapjoy_incent_suppressed)
            {
                update_tapjoy_incent_notice();
                yield return WAIT_FOR_POLL;
            }
            if (!s_is_prestige_suppressed)
            {
                update_prestige_notice();
                yield return WAIT_FOR_POLL;
            }
            if (!s_is_vip_suppressed)
            {
                update_vip_notice();
                yield return WAIT_FOR_POLL;
            }
            // These eight checks run on every pass. update_gold_empire_notice applies its own
            // suppression flag inside.
            update_advisor_gacha_notice();
            yield return WAIT_FOR_POLL;
            update_fortune_wheel_notice();
            yield return WAIT_FOR_POLL;
            update_gold_empire_notice();
            yield return WAIT_FOR_POLL;
            update_offer_wall_points_notice();
            yield return WAIT_FOR_POLL;
            update_reward_vault_incent_notice();
            yield return WAIT_FOR_POLL;
            update_social_notice();
            yield return WAIT_FOR_POLL;
            update_tournament_notice();
            yield return WAIT_FOR_POLL;
            update_video_event_notice();
            yield return WAIT_FOR_POLL;
        }
    }

    /// <summary>
    /// Claiming may drop the unclaimed count to zero, so the count is recomputed.
    /// </summary>
    private static void on_achievement_claimed_listener(Achievement achievement, int tier)
    {
        update_achievement_notice();
    }

    /// <summary>
    /// A newly completed tier lights the notice directly, without recounting.
    /// </summary>
    private static void on_achievement_tier_complete_listener(Achievement achievement, int tier)
    {
        set_active(NoticeType.Achievements, true);
    }
    
    /// <summary>
    /// Any advisor count change lights the Advisors notice, whatever the source or level.
    /// </summary>
    private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
    {
        set_active(NoticeType.Advisors, true);
    }

    /// <summary>
    /// Lifts a tier's suppression when this key gain crosses its price. Amount is the balance after
    /// the change, so amount - delta is the balance before. Example: price 5, balance 3 before,
    /// delta 2 gives 3 &lt; 5 and 5 &gt;= 5, so the tier is unsuppressed. Balance 6 before with
    /// delta 1 fails 6 &lt; 5, so suppression stays. A loss or zero change skips the loop entirely.
    /// </summary>
    private static void on_crate_key_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (delta > 0d)
        {
            foreach (var i in ProductManager.ProductsRewardCrate)
            {
                i.update_price();

                double amount = player_resource.Amount;
                if (amount - delta < i.Price.Amount &&
                    amount >= i.Price.Amount)
                {
                    set_reward_crate_suppressed(i.TierType, false);
                }
            }
        }

        // Both refreshes run on every key change, whether keys were gained or not.
        update_social_notice();
        update_reward_crate_notice();
    }

    private static void on_festival_reward_available_listener(bool is_main_objective)
    {
        update_festival_notice();
    }

    /// <summary>
    /// Suppression is set only for an IncentType.Tapjoy redirect made while the notice is showing.
    /// From then on, update_tapjoy_incent_notice keeps the notice off.
    /// </summary>
    private static void on_incent_redirect_listener(IncentType incent_type)
    {
        if (incent_type == IncentType.Tapjoy &&
            is_active(NoticeType.TapjoyIncent))
        {
            s_is_tapjoy_incent_suppressed = true;
        }
    }

    /// <summary>
    /// A finished prestige clears the suppression, so a later eligible state can show the notice
    /// again, and hides the notice right away.
    /// </summary>
    private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
    {
        s_is_prestige_suppressed = false;
        set_active(NoticeType.Prestige, false);
    }

    /// <summary>
    /// The is test is false for null, so a null popup does nothing. Suppressing first and then
    /// re-evaluating turns the notice off at once.
    /// </summary>
    private static void on_popup_dismiss_listener(PopupBase popup)
    {
        if (popup is PopupCurrencyGoldEmpireOffer && is_active(NoticeType.GoldEmpire))
        {
            s_is_gold_empire_suppressed = true;
            update_gold_empire_notice();
        }
    }

    /// <summary>
    /// After the gold empire product is bought, the notice is recomputed against the new price and
    /// balance.
    /// </summary>
    private static void on_product_purchase_listner(ProductBase product, ProductSource source)
    {
        if (product is ProductCurrencyGoldEmpire)
        {
            update_gold_empire_notice();
        }
    }
    
    private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        update_profit_boost_notice();
    }

    private static void on_profit_boost_expired_listener(LineageType lineage_type)
    {
        update_profit_boost_notice();
    }

    private static void on_profit_boost_upgraded_listener(LineageType lineage_type)
    {
        update_profit_boost_notice();
    }

    private static void on_requests_loaded_listener(List<GCFacebookRequest> unprocessed_requests)
    {
        update_social_notice();
    }

    /// <summary>
    /// The suppression flags are set before update_notices so the full refresh already hides the
    /// prestige or VIP notice. A null screen fails both is tests and only triggers the refresh.
    /// </summary>
    private static void on_screen_dismiss_listener(ScreenBase screen)
    {
        if (screen is ScreenPrestige &&
            is_active(NoticeType.Prestige))
        {
            s_is_prestige_suppressed = true;
        }

        if (screen is ScreenVIP && 
            is_active(NoticeType.VIP)) 
        {
            s_is_vip_suppressed = true;
        }

        update_notices();
    }

	/// <summary>
	/// Any screen opening refreshes every notice except the tournament ones.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen)
	{
		update_notices();
	}
    
	private static void on_video_event_state_changed_listener()
    {
        update_video_event_notice();
    }

    /// <summary>
    /// Any VIP change, gain or loss, clears VIP suppression before the notice is recomputed.
    /// </summary>
    private static void on_vip_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        s_is_vip_suppressed = false;
        update_vip_notice();
    }
	#endregion
	
	
	
	#region Test
	/// <summary>
	/// Round-trips values through the saved property. The first check expects that nothing is saved
	/// yet, so the default date comes back.
	/// </summary>
	private static bool unit_test_DateTapjoyIncentNotice()
	{
		Unit.test(DateTapjoyIncentNotice == GameHelperTycoon.DEFAULT_DATE);
	
		DateTapjoyIncentNotice = Main.Date;			
		Unit.test(DateTapjoyIncentNotice == Main.Date);
			
		DateTapjoyIncentNotice = Main.Date.AddDays(1d);			
		Unit.test(DateTapjoyIncentNotice == Main.Date.AddDays(1d));

		return true;
	}

	/// <summary>
	/// A stamp one hour back must give exactly 3600 seconds, and a stamp at Main.Date must give
	/// zero.
	/// </summary>
	private static bool unit_test_SecondsSinceTapjoyIncentNotice()
	{
		Unit.test(SecondsSinceTapjoyIncentNotice == (Main.Date - GameHelperTycoon.DEFAULT_DATE).TotalSeconds);

		DateTapjoyIncentNotice = Main.Date.Subtract(new System.TimeSpan(1, 0, 0));
		Unit.test(SecondsSinceTapjoyIncentNotice == 3600d);

        DateTapjoyIncentNotice = Main.Date;
        Unit.test(SecondsSinceTapjoyIncentNotice == 0d);

		return true;
	}
	
    /// <summary>
    /// Checks that the cache starts empty and that the first read fills it with the first spin
    /// product.
    /// </summary>
    private static bool unit_test_ProductAdvisorGachaSpin()
    {
        Unit.test(s_product_advisor_gacha_spin == null);
        Unit.test(ProductAdvisorGachaSpin != null);
        Unit.test(ProductAdvisorGachaSpin == ProductManager.ProductsAdvisorGachaSpin[0]);
        return true;
    }

    private static bool unit_test_ProductCurrencyGoldEmpire()
    {
        Unit.test(s_product_gold_empire == null);
        Unit.test(ProductCurrencyGoldEmpire != null);
        Unit.test(ProductCurrencyGoldEmpire == ProductManager.get_product(PlayerResourceType.CurrencyGoldEmpire, ProductStandardPlayerResource.Variant.GoldEmpireSoft));
        return true;
    }

	
    /// <summary>
    /// Checks that setup padded both dictionaries and stored a coroutine handle.
    /// </summary>
    private static bool unit_test_setup()
    {
        setup();

        Unit.test(s_notices.Count > 0);
        Unit.test(s_is_reward_crate_suppressed.Count > 0);
        Unit.test(s_coroutine_poll != null);
        return true;
    }

    /// <summary>
    /// Starting from index 1, each step turns one more type on, so the count rises from i - 1 to i.
    /// </summary>
    private static bool unit_test_get_num_active()
    {
        for (int i = 1, imax = EnumList.NOTICE_TYPE.Length; i < imax; i++)
        {
            NoticeType notice_type = EnumList.NOTICE_TYPE[i];
            Unit.test(get_num_active(EnumList.NOTICE_TYPE) == i - 1);

            set_active(notice_type, true);

            Unit.test(get_num_active(EnumList.NOTICE_TYPE) == i);
        }
        return true;
    }

    /// <summary>
    /// Writing Invalid has no effect because set_active ignores it. Every other type must start
    /// off, so the test relies on the padded all-false state.
    /// </summary>
    private static bool unit_test_is_active()
    {
        Unit.test(!is_active(NoticeType.Invalid));
        set_active(NoticeType.Invalid, true);
        Unit.test(!is_active(NoticeType.Invalid));

        for (int i = 1, imax = EnumList.NOTICE_TYPE.Length; i < imax; i++)
        {
            NoticeType notice_type = EnumList.NOTICE_TYPE[i];
            Unit.test(!is_active(notice_type));

            set_active(notice_type, true);
            Unit.test(is_active(notice_type));

            set_active(notice_type, false);
            Unit.test(!is_active(notice_type));
        }
        return true;
    }

    private static bool unit_test_is_any_active()
    {
        Unit.test(!is_any_active(null));
        Unit.test(!is_any_active(EnumList.NOTICE_TYPE));

        set_active(NoticeType.Achievements, true);

        Unit.test(!is_any_active(null));
        Unit.test(is_any_active(EnumList.NOTICE_TYPE));
        return true;
    }

    /// <summary>
    /// Each tier must start unsuppressed, then follow a set to true and back to false.
    /// </summary>
    private static bool unit_test_is_reward_crate_suppressed()
    {
        for (int i = 0, imax = EnumList.TIER_TYPE.Length; i < imax; i++)
        {
            TierType tier_type = EnumList.TIER_TYPE[i];
            Unit.test(!is_reward_crate_suppressed(tier_type));

            set_reward_crate_suppressed(tier_type, true);
            Unit.test(is_reward_crate_suppressed(tier_type));

            set_reward_crate_suppressed(tier_type, false);
            Unit.test(!is_reward_crate_suppressed(tier_type));
        }
        return true;
    }
    
    private static bool unit_test_set_reward_crate_suppressed()
    {
        for (int i = 0, imax = EnumList.TIER_TYPE.Length; i < imax; i++)
        {
            TierType tier_type = EnumList.TIER_TYPE[i];
            Unit.test(!is_reward_crate_suppressed(tier_type));

            set_reward_crate_suppressed(tier_type, true);
            Unit.test(is_reward_crate_suppressed(tier_type));

            set_reward_crate_suppressed(tier_type, false);
            Unit.test(!is_reward_crate_suppressed(tier_type));
        }
        return true;
    }
    
    private static bool unit_test_on_stop_all_coroutines()
    {
        Unit.test(s_coroutine_poll == null);
        return true;
    }

    private static bool unit_test_set_active()
    {
        Unit.test(!is_active(NoticeType.Invalid));
        set_active(NoticeType.Invalid, true);
        Unit.test(!is_active(NoticeType.Invalid));

        for (int i = 1, imax = EnumList.NOTICE_TYPE.Length; i < imax; i++)
        {
            NoticeType notice_type = EnumList.NOTICE_TYPE[i];
            Unit.test(!is_active(notice_type));

            set_active(notice_type, true);
            Unit.test(is_active(notice_type));

            set_active(notice_type, false);
            Unit.test(!is_active(notice_type));
        }
        return true;
    }

    private static bool unit_test_update_notices()
    {
        Unit.test(update_notices);
        return true;
    }

    private static bool unit_test_update_achievement_notice()
    {
        update_achievement_notice();
        Unit.test(is_active(NoticeType.Achievements) == (AchievementManager.NumUnclaimedAchievements > 0));
        return true;
    }

    private static bool unit_test_update_advisor_gacha_notice()
    {
        update_advisor_gacha_notice();
        Unit.test(!is_active(NoticeType.AdvisorGacha));

        PlayerResourceManager.add_amount(PlayerResourceType.CurrencySoftA, 1e10, PlayerResourceSource.UnitTest);
        update_advisor_gacha_notice();
        Unit.test(is_active(NoticeType.AdvisorGacha));

        return true;
    }

    private static bool unit_test_update_festival_notice()
    {
        update_festival_notice();
        Unit.test(is_active(NoticeType.Festival) == (FestivalManager.NumUnclaimedRewards > 0));
        return true;
    }

    private static bool unit_test_update_fortune_wheel_notice()
    {
        update_fortune_wheel_notice();
        Unit.test(!is_active(NoticeType.FortuneWheel));

        update_fortune_wheel_notice();
        Unit.test(is_active(NoticeType.FortuneWheel) == FortuneWheelManager.IsIncentAvailable);

        PlayerResourceManager.add_amount(PlayerResourceType.TokenFortuneWheel, 1d, PlayerResourceSource.UnitTest);
        update_fortune_wheel_notice();
        Unit.test(is_active(NoticeType.FortuneWheel));
        return true;
    }

    private static bool unit_test_update_gold_empire_notice()
    {
        update_gold_empire_notice();
        Unit.test(!is_active(NoticeType.GoldEmpire));

        PlayerResourceManager.add_amount(PlayerResourceType.CurrencyGoldEmpire, 1d, PlayerResourceSource.UnitTest);
        update_gold_empire_notice();
        Unit.test(!is_active(NoticeType.GoldEmpire));

        ProductCurrencyGoldEmpire.refresh();
        PlayerResourceManager.add_amount(ProductCurrencyGoldEmpire.Price, PlayerResourceSource.UnitTest);
        update_gold_empire_notice();
        Unit.test(!is_active(NoticeType.GoldEmpire));
        
        update_gold_empire_notice();
        Unit.test(is_active(NoticeType.GoldEmpire));

        // Setting the suppression flag directly must turn the notice off.
        s_is_gold_empire_suppressed = true;
        update_gold_empire_notice();
        Unit.test(!is_active(NoticeType.GoldEmpire));
        return true;
    }

    private static bool unit_test_update_offer_wall_points_notice()
    {
        update_offer_wall_points_notice();
        Unit.test(!is_active(NoticeType.IronSourcePoints));
        Unit.test(!is_active(NoticeType.TapjoyPoints));
        
        IncentivizeManager.add_offer_wall_points(new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 1d), PlayerResourceSource.UnitTest);
        update_offer_wall_points_notice();
        Unit.test(!is_active(NoticeType.IronSourcePoints));
        Unit.test(is_active(NoticeType.TapjoyPoints));

        IncentivizeManager.add_offer_wall_points(new PlayerResourceDelta(PlayerResourceType.CrateKey, 1d), PlayerResourceSource.UnitTest);
        update_offer_wall_points_notice();
        Unit.test(is_active(NoticeType.IronSourcePoints));
        Unit.test(!is_active(NoticeType.TapjoyPoints));

        IncentivizeManager.add_offer_wall_points(new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 1d), PlayerResourceSource.UnitTest);
        update_offer_wall_points_notice();
        Unit.test(is_active(NoticeType.IronSourcePoints));
        Unit.test(is_active(NoticeType.TapjoyPoints));
        return true;
    }

    private static bool unit_test_update_prestige_notice()
    {
        update_prestige_notice();
        Unit.test(!is_active(NoticeType.Prestige));
        
        PlayerResourceManager.add_amount(PlayerResourceType.CurrencySoftA, 1e100, PlayerResourceSource.UnitTest);
        update_prestige_notice();
        Unit.test(!is_active(NoticeType.Prestige));

        update_prestige_notice();
        Unit.test(is_active(NoticeType.Prestige));
        
        s_is_prestige_suppressed = true;
        update_prestige_notice();
        Unit.test(!is_active(NoticeType.Prestige));
        return true;
    }

    private static bool unit_test_update_profit_boost_notice()
    {
        update_profit_boost_notice();
        Unit.test(!is_active(NoticeType.ProfitBoost));

        PlayerResourceManager.add_amount(PlayerResourceType.TokenProfitBoost, 1d, PlayerResourceSource.UnitTest);
        update_profit_boost_notice();
        Unit.test(is_active(NoticeType.ProfitBoost));

        ProfitBoostManager.activate_boost(KingdomManager.ActiveLineage, ProfitBoostSource.TokenProfitBoost);
        PlayerResourceManager.remove_all(PlayerResourceType.TokenProfitBoost, PlayerResourceSource.UnitTest);
        update_profit_boost_notice();
        Unit.test(!is_active(NoticeType.ProfitBoost));

        update_profit_boost_notice();
        Unit.test(is_active(NoticeType.ProfitBoost));
        return true;
    }

    /// <summary>
    /// For each crate, paying its price lights the notice, and suppressing that tier turns it off
    /// again.
    /// </summary>
    private static bool unit_test_update_reward_crate_notice()
    {
        update_reward_crate_notice();
        Unit.test(!is_active(NoticeType.RewardCrate));

        foreach (var i in ProductManager.ProductsRewardCrate)
        {
            PlayerResourceManager.add_amount(i.Price, PlayerResourceSource.UnitTest);
            update_reward_crate_notice();

            Unit.test(is_active(NoticeType.RewardCrate));

            set_reward_crate_suppressed(i.TierType, true);
            update_reward_crate_notice();
            Unit.test(!is_active(NoticeType.RewardCrate));
        }
        return true;
    }

    private static bool unit_test_update_reward_vault_incent_notice()
    {
        update_reward_vault_incent_notice();
        Unit.test(is_active(NoticeType.RewardVaultIncent) == PopupRewardVault.IsIncentAvailable);
        return true;
    }

    private static bool unit_test_update_social_notice()
    {
        update_social_notice();
        Unit.test(!is_active(NoticeType.SocialRequests));

        set_active(NoticeType.SocialRequests, true);
        update_social_notice();
        Unit.test(!is_active(NoticeType.SocialRequests));
        return true;
    }
	
    private static bool unit_test_update_tapjoy_incent_notice()
    {
        update_tapjoy_incent_notice();
        Unit.test(!is_active(NoticeType.TapjoyIncent));

        update_tapjoy_incent_notice();
        Unit.test(!is_active(NoticeType.TapjoyIncent));

        PlayerResourceManager.remove_all(PlayerResourceType.CurrencyPremium, PlayerResourceSource.UnitTest);
        update_tapjoy_incent_notice();
        Unit.test(is_active(NoticeType.TapjoyIncent) == ABVariables.OFFER_WALL_SHOW_IN_MENU.Value);

        // A waiting TapjoyPoints flag, or the suppression flag, must each force TapjoyIncent off.
        set_active(NoticeType.TapjoyPoints, true);
        update_tapjoy_incent_notice();
        Unit.test(!is_active(NoticeType.TapjoyIncent));

        set_active(NoticeType.TapjoyPoints, false);
        s_is_tapjoy_incent_suppressed = true;
        update_tapjoy_incent_notice();
        Unit.test(!is_active(NoticeType.TapjoyIncent));
        return true;
    }
    
    private static bool unit_test_update_tournament_notice()
    {
        set_active(NoticeType.TournamentFriendIndex, true);
        set_active(NoticeType.TournamentPercentile, true);
        update_tournament_notice();
        Unit.test(!is_active(NoticeType.TournamentFriendIndex));
        Unit.test(!is_active(NoticeType.TournamentPercentile));
        return true;
    }

    private static bool unit_test_update_video_event_notice()
    {
        update_video_event_notice();
        Unit.test(!is_active(NoticeType.VideoEvent));
        
        update_video_event_notice();
        Unit.test(is_active(NoticeType.VideoEvent) == (VideoEventManager.FeatureState == FeatureState.Active));
        return true;
    }

    private static bool unit_test_update_vip_notice()
    {
        update_vip_notice();
        Unit.test(!is_active(NoticeType.VIP));

        update_vip_notice();
        Unit.test(!is_active(NoticeType.VIP));

        PlayerResourceManager.add_amount(PlayerResourceType.VIPTime, 1d, PlayerResourceSource.UnitTest);
        update_vip_notice();
        Unit.test(is_active(NoticeType.VIP));
        return true;
    }

    private static bool unit_test_poll_notice_coroutine()
    {
        return true;
    }

    private static bool unit_test_on_achievement_claimed_listener()
    {
        set_active(NoticeType.Achievements, true);
        on_achievement_claimed_listener(null, 0);
        Unit.test(!is_active(NoticeType.Achievements));
        return true;
    }

    private static bool unit_test_on_achievement_tier_complete_listener()
    {
        on_achievement_tier_complete_listener(null, 0);
        Unit.test(is_active(NoticeType.Achievements));
        return true;
    }
    
    private static bool unit_test_on_advisor_count_changed_listener()
    {
        on_advisor_count_changed_listener(null, false, false, AdvisorSource.UnitTest);
        Unit.test(is_active(NoticeType.Advisors));
        return true;
    }

    /// <summary>
    /// Delta 0 skips the crate loop, so the null resource is never read.
    /// </summary>
    private static bool unit_test_on_crate_key_changed_listener()
    {
        set_active(NoticeType.RewardCrate, true);
        set_active(NoticeType.SocialRequests, true);
        on_crate_key_changed_listener(null, 0d, PlayerResourceSource.UnitTest);
        Unit.test(!is_active(NoticeType.RewardCrate));
        Unit.test(!is_active(NoticeType.SocialRequests));
        return true;
    }

    private static bool unit_test_on_festival_reward_available_listener()
    {
        set_active(NoticeType.Festival, true);
        on_festival_reward_available_listener(false);
        Unit.test(!is_active(NoticeType.Festival));
        return true;
    }

    /// <summary>
    /// A redirect of another type leaves suppression off. Only the Tapjoy type sets it while the
    /// notice shows.
    /// </summary>
    private static bool unit_test_on_incent_redirect_listener()
    {
        set_active(NoticeType.TapjoyIncent, true);
        on_incent_redirect_listener(IncentType.Invalid);
        Unit.test(!s_is_tapjoy_incent_suppressed);
        
        on_incent_redirect_listener(IncentType.Tapjoy);
        Unit.test(s_is_tapjoy_incent_suppressed);
        return true;
    }

    private static bool unit_test_on_requests_loaded_listener()
    {
        set_active(NoticeType.SocialRequests, true);
        on_requests_loaded_listener(null);
        Unit.test(!is_active(NoticeType.SocialRequests));
        return true;
    }

    /// <summary>
    /// A completed prestige must clear suppression and hide the notice, even when both were on.
    /// </summary>
    private static bool unit_test_on_player_prestige_complete_listener()
    {
        s_is_prestige_suppressed = true;
        set_active(NoticeType.Prestige, true);
        on_player_prestige_complete_listener(false, null);

        Unit.test(!s_is_prestige_suppressed);
        Unit.test(!is_active(NoticeType.Prestige));
        return true;
    }

    private static bool unit_test_on_popup_dismiss_listener()
    {
        Unit.test(() => { on_popup_dismiss_listener(null); }); // hard to test, so just don't crash
        return true;
    }

    private static bool unit_test_on_product_purchase_listner()
    {
        Unit.test(() => { on_product_purchase_listner(null, ProductSource.UnitTest); }); // hard to test, so just don't crash
        return true;
    }

    private static bool unit_test_on_profit_boost_activated_listener()
    {
        set_active(NoticeType.ProfitBoost, true);
        on_profit_boost_activated_listener(LineageType.Invalid, ProfitBoostSource.Invalid);
        Unit.test(!is_active(NoticeType.ProfitBoost));
        return true;
    }

    private static bool unit_test_on_profit_boost_expired_listener()
    {
        set_active(NoticeType.ProfitBoost, true);
        on_profit_boost_expired_listener(LineageType.Invalid);
        Unit.test(!is_active(NoticeType.ProfitBoost));
        return true;
    }

    private static bool unit_test_on_profit_boost_upgraded_listener()
    {
        set_active(NoticeType.ProfitBoost, true);
        on_profit_boost_upgraded_listener(LineageType.Invalid);
        Unit.test(!is_active(NoticeType.ProfitBoost));
        return true;
    }

    private static bool unit_test_on_screen_dismiss_listener()
    {
        Unit.test(() => { on_screen_dismiss_listener(null); }); // hard to test, so just don't crash
        return true;
    }

	private static bool unit_test_on_screen_show_listener()
	{
		Unit.test(() => { on_screen_show_listener(null); }); // hard to test, so just don't crash
		return true;
	}
	
    private static bool unit_test_on_video_event_state_changed_listener()
    {
        Unit.test(on_video_event_state_changed_listener);
        return true;
    }

    /// <summary>
    /// A VIP change must clear suppression; the recomputed notice is then expected off.
    /// </summary>
    private static bool unit_test_on_vip_changed_listener()
    {
        s_is_vip_suppressed = true;
        set_active(NoticeType.VIP, true);
        on_vip_changed_listener(null, 0d, PlayerResourceSource.UnitTest);

        Unit.test(!s_is_vip_suppressed);
        Unit.test(!is_active(NoticeType.VIP));
        return true;
    }
	#endregion
	
	
	
	#region MonoBehaviourSingleton
    /// <summary>
    /// Removing before adding keeps a single subscription no matter how often this runs.
    /// </summary>
    private static void unit_test_add_listener()
    {
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    /// <summary>
    /// Restores the start state the tests expect. It stops the poll, refills both dictionaries with
    /// false, drops the cached products so the lazy getters look them up again, and clears all four
    /// suppression flags. The saved TapjoyIncent date is not reset here.
    /// </summary>
    private static void on_unit_test_start_listener()
    {
        stop_all_coroutines();
        s_notices.Clear();
        GameHelperTycoon.pad_missing_enums<NoticeType>(s_notices, false, false);
        s_is_reward_crate_suppressed.Clear();
        GameHelperTycoon.pad_missing_enums<TierType>(s_is_reward_crate_suppressed, false, false);
        s_product_advisor_gacha_spin = null;
        s_product_gold_empire = null;
        s_is_gold_empire_suppressed = false;
        s_is_prestige_suppressed = false;
        s_is_tapjoy_incent_suppressed = false;
        s_is_vip_suppressed = false;
    }
    #endregion    
}
