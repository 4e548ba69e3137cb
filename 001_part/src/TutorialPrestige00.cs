/*
 * Decides when to first point the player at prestige, by highlighting the top HUD menu button
 * while the map is showing. A saved timestamp, TimeAvailable, is pushed later by premium currency
 * IAP grants or spending, lucky events, profit boosts, soft currency shop purchases and soft
 * currency rewards. Only the heartbeat listener tries to show the tutorial. It waits for a free
 * UI, the map screen, no cooldown and met requirements, then unsubscribes and either shows the
 * tutorial or, if Earth has already been prestiged, skips the whole chain. Once shown, the next
 * screen shown dismisses it, and TutorialPrestige01 waits for that dismissal.
 */
using System;
using UnityEngine;

public class TutorialPrestige00 : TutorialInteractionHighlight
{
    private const string SAVE_KEY_TIME_AVAILABLE = "TutorialPrestige00::TimeAvailable";

    /// <summary>
    /// Compared against Main.CurrentTime, so it is in the same units. Every writer goes through
    /// Math.Max, so a new delay can push the time later but never pull it earlier.
    /// </summary>
    public static double TimeAvailable
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE); }
        private set { SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value); }
    }

    public static bool AreRequirementsMet
    {
        get
        {
            if (!PlayerManager.is_prestige_available(LineageType.Earth))
            { return false; }

            // Blocks the tutorial while the player still holds more than half of the largest
            // CurrencySoftA amount the statistics report. For example, with a maximum of 1000,
            // holding 600 blocks it and holding 400 passes.
            if (PlayerResourceManager.get_amount(PlayerResourceType.CurrencySoftA) >
                0.5d * Statistics.get_max_amount(PlayerResourceType.CurrencySoftA))
            { return false; }

            return (Main.CurrentTime >= TimeAvailable);
        }
    }

    public static void register()
    {
        // Registration is skipped when is_complete reports completion for this tutorial and
        // TutorialPrestige04, so finished players subscribe to nothing.
        if (TutorialManager.is_complete<TutorialPrestige00, TutorialPrestige04>()) { return; }

        LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
        PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;
        ProductBase.on_product_purchased_event += on_purchase_listener;
        ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
        // The other subscriptions only move TimeAvailable. The heartbeat is what actually checks
        // and shows.
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Mirrors add_listeners, so the instance handler stops dismissing once the tutorial is on
        // its way out.
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // The index is ignored, because there is a single target. The buttons are restored before
        // the transform is handed back for highlighting.
        UIHelper.restore_buttons(UIManager.HUDTop.ButtonMenuTransform);

        return UIManager.HUDTop.ButtonMenuTransform;
    }

    private void on_screen_show_listener(ScreenBase screen)
    {
        // Any screen at all dismisses this, including the menu opened from the highlighted button.
        dismiss();
    }

    private static void on_currency_premium_changed_listener(
        PlayerResource player_resource,
        double delta,
        PlayerResourceSource source)
    {
        // Only IAP-type grants and any spending (a negative delta) delay the tutorial. For
        // example, at CurrentTime 1000 the earliest time becomes at least 1000 + 3600 = 4600.
        if (source == PlayerResourceSource.IAP ||
            source == PlayerResourceSource.IAPEntitlement ||
            source == PlayerResourceSource.IAPSubscription ||
            delta < 0.0d)
        {
            TimeAvailable = Math.Max(TimeAvailable, Main.CurrentTime + 60.0d * 60.0d);
        }
    }

    private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        // Waits for whichever is longer, 30 seconds or the lucky event's remaining seconds. For
        // example, with 10 seconds remaining, the delay is 30.
        TimeAvailable = Math.Max(TimeAvailable, Main.CurrentTime + Math.Max(
            30.0d,
            LuckyEventManager.SecondsRemaining));
    }

    private static void on_profit_boost_activated_listener(
        LineageType lineage_type,
        ProfitBoostSource source)
    {
        TimeAvailable = Math.Max(TimeAvailable, Main.CurrentTime + 60.0d * 60.0d);
    }

    private static void on_purchase_listener(
        ProductBase product,
        ProductSource source)
    {
        ProductShop product_shop = product as ProductShop;

        if (product_shop != null)
        {
            if (product_shop.ProductVariant == ProductShop.ProductVariantShop.CurrencySoftOne ||
                product_shop.ProductVariant == ProductShop.ProductVariantShop.CurrencySoftTwo)
            {
                // Buying either soft currency shop variant delays by four hours, that is 14400
                // seconds added to Main.CurrentTime.
                TimeAvailable = Math.Max(TimeAvailable, Main.CurrentTime + 4.0d * 60.0d * 60.0d);
            }
        }
    }

    private static void on_reward_claim_listener(RewardBase reward)
    {
        RewardPlayerResource reward_player_resource = reward as RewardPlayerResource;
        if (reward_player_resource == null) { return; }

        PlayerResourceDelta player_resource_delta = reward_player_resource.PlayerResourceDelta;
        if (player_resource_delta == null) { return; }
        // Only rewards of CurrencySoftA delay the tutorial. Rewards of other resources, or rewards
        // with no delta, are ignored.
        if (player_resource_delta.PlayerResourceType != PlayerResourceType.CurrencySoftA) { return; }

        TimeAvailable = Math.Max(TimeAvailable, Main.CurrentTime + 60.0d * 60.0d);
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        // Each failed guard returns while the heartbeat subscription stays in place, so the check
        // repeats on the next heartbeat.
        if (TutorialManager.is_ui_busy()) { return; }
        if (!ScreenManager.is_active<ScreenMap>()) { return; }
        if (TutorialManager.is_on_cooldown()) { return; }

        if (!AreRequirementsMet) { return; }

        // Unsubscribes only after all the guards pass, so this branch runs at most once per
        // registration.
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // A player who has already prestiged on Earth gets every step from 00 to 12 skipped
        // instead of shown.
        if (Statistics.get_num_prestiges(LineageType.Earth) > 0)
        {
            // Soft-unlocking feature
            TutorialManager.skip<TutorialPrestige00>();
            TutorialManager.skip<TutorialPrestige01>();
            TutorialManager.skip<TutorialPrestige02>();
            TutorialManager.skip<TutorialPrestige03>();
            TutorialManager.skip<TutorialPrestige04>();
            TutorialManager.skip<TutorialPrestige05>();
            TutorialManager.skip<TutorialPrestige06>();
            TutorialManager.skip<TutorialPrestige07>();
            TutorialManager.skip<TutorialPrestige08>();
            TutorialManager.skip<TutorialPrestige09>();
            TutorialManager.skip<TutorialPrestige10>();
            TutorialManager.skip<TutorialPrestige11>();
            TutorialManager.skip<TutorialPrestige12>();
        }
        else
        {
            TutorialManager.show<TutorialPrestige00>();
        }
    }
}
