using UnityEngine;
using System;
using System.Linq;

// VIP Manager. Handles all VIP duration, rewards, and multipliers.
public class VIPManager : MonoBehaviourSingletonTycoon<VIPManager>
{
    #region Data Keys
    /// <summary>
    /// Renaming either key orphans existing saves, because both values are read back from
    /// SaveSystem by these exact strings.
    /// </summary>
    private const string SAVE_KEY_TIME_END = "VIPManager::TimeEnd";
    private const string SAVE_KEY_LEVEL = "VIPManager::Level";
    #endregion

    #region Member Variables
    /// <summary>
    /// Index is the tier number and index 0 is the starting tier. RequiredPoints and Progress
    /// subtract neighbouring entries, so RequiredPoints must rise with the index. The tests expect
    /// tier 0 to need 0 points and grant 0 bonuses, and every higher tier to be positive.
    /// </summary>
    [SerializeField] private VIPLevel[] m_levels = null;
    [SerializeField] private RewardPlayerResource[] m_incent_rewards = null; // Rewards that can be given via video ad.
    #endregion

    #region Properties
    /// <summary>
    /// Set only in setup, to m_levels.Length - 1. Until then it is 0, so with the default Level of
    /// 0 IsMaxLevel reads true.
    /// </summary>
    static public int MaxLevel { get; private set; }
    /// <summary>
    /// Not saved. It is set when on_vip_changed_listener raises the tier and stays true until
    /// something clears it; only debug_reset and the unit-test start listener do so here.
    /// </summary>
    static public bool IsNewLevel { get; set; }

    /// <summary> Get Availability of VIP Incentivized Ad. </summary>
    static public bool IsIncentAvailable // Cooldown is managed by IncentivizeManager/ProductManager, but we need it to wear off even if VIP is maxed.
    {
        get
        {
            // The cooldown counts from the latest of last purchase, offer wall and video. Example:
            // cooldown 3600, latest event at 1000, so this becomes available once CurrentTime
            // exceeds 4600. Max tier always reads false.
            return !IsMaxLevel &&
                   ABVariables.VIDEO_VIP_AVAILABLE.Value &&
                   Main.CurrentTime - Math.Max(ProductManager.LastPurchaseTime, Math.Max(IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo)) > ABVariables.VIDEO_VIP_COOLDOWN.Value &&
                   PlayerManager.Level >= ABVariables.VIDEO_VIP_REQUIRED_LEVEL.Value &&
                   IncentivizeManager.IsVideoAvailable;
        }
    }

    /// <summary> Modifier controlling IAP rewards.Amount for Premium Currency. </summary>
    static public double CoefficientCurrencyPremium { get { return !IsMaxLevel && SecondsRemaining <= 0 ? 0 : CurrentLevel.CoefficientCurrencyPremium; } }
    /// <summary> Modifier controlling Piggybank rewards.Amount for Prestige Currency. </summary>
    static public double CoefficientCurrencyPrestige { get { return !IsMaxLevel && SecondsRemaining <= 0 ? 0 : CurrentLevel.CoefficientCurrencyPrestige; } }
    /// <summary> Modifier controlling auto collect earnings amount. </summary>
    static public double CoefficientOfflineIncome { get { return !IsMaxLevel && SecondsRemaining <= 0 ? 0 : CurrentLevel.CoefficientOfflineIncome; } }
    /// <summary> Data of the current VIP level. </summary>
    static public VIPLevel CurrentLevel { get { return get_level(Level); } }
    /// <summary> Number of Key's given to active VIP. </summary>
    static public int NumCrateKey { get { return !IsMaxLevel && SecondsRemaining <= 0 ? 0 : CurrentLevel.NumCrateKey; } }
    /// <summary> Seconds for Lucky Event while active. </summary>
    static public double SecondsLuckyEvent { get { return !IsMaxLevel && SecondsRemaining <= 0 ? 0 : CurrentLevel.SecondsLuckyEvent; } }
    /// <summary> Amount of time that vip will be active for. </summary>
    static public double SecondsRemaining { get { return IsMaxLevel ? 365 * 24 * 60 * 60 : EndTime - Main.CurrentTime; } } // Set as a year if we are MaxLevel. We will NEVER count down so we don't have to update all live users.

    /// <summary> Time at which this feature expires. </summary>
    static public double EndTime
    {
        // An absolute time in Main.CurrentTime units. With no save it is 0, which makes
        // SecondsRemaining negative, so below max tier every bonus reads 0.
        get { return SaveSystem.get_double(SAVE_KEY_TIME_END, 0); }
        private set { SaveSystem.set_double(SAVE_KEY_TIME_END, value); }
    }

    /// <summary> Highest tier you have acheived. </summary>
    static public int Level
    {
        // With no save the tier is 0.
        get { return SaveSystem.get_int(SAVE_KEY_LEVEL, 0); }
        // Out-of-range values, such as -1 or m_levels.Length, are dropped silently and the stored
        // tier stays as it was.
        private set { if (MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels.is_index_valid(value)) SaveSystem.set_int(SAVE_KEY_LEVEL, value); }
    }

    /// <summary> Determines whether your VIP is max tier. </summary>
    static public bool IsMaxLevel { get { return Level == MaxLevel; } }

    /// <summary> Required points to reach current Tier. </summary>
    static public int RequiredPoints
    {
        get
        {
            // A sentinel because there is no next tier to subtract.
            if (IsMaxLevel)
                return int.MaxValue;

            VIPLevel[] levels = MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels;
            // The span between this tier and the next, not the points still needed. Example: tiers
            // at 100 and 250 give 150 whatever is held.
            return levels[Level + 1].RequiredPoints - levels[Level].RequiredPoints;
        }
    }

    /// <summary> Progress towards next level. </summary>
    static public double Progress
    {
        get
        {
            if (IsMaxLevel)
                return 1;

            VIPLevel[] levels = MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels;
            // Not clamped to 0..1. Example: holding 175 between tiers at 100 and 250 gives 75 /
            // 150 = 0.5; holding fewer than the current tier's requirement gives a negative value.
            return (PlayerResourceManager.get_amount(PlayerResourceType.VIP) - levels[Level].RequiredPoints) / (levels[Level + 1].RequiredPoints - levels[Level].RequiredPoints);
        }
    }
    #endregion

    // Validates Enumerable Example Content when Editor inspector updates.
    public override void editor_validate()
    {
        Array.ForEach(m_levels, (VIPLevel x) => { });
        Array.ForEach(m_incent_rewards, (RewardPlayerResource x) => { });
    }

    static public void setup()
    {
        // Listeners go on before the one-time grant below, so events raised during it reach the
        // handlers.
        add_listeners();

        VIPLevel[] levels = MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels;
        // Must be set before anything reads IsMaxLevel, RequiredPoints or Progress, or they index
        // past the array.
        MaxLevel = levels.Length - 1;

        //update for upgrader
        if (SaveSystem.has_key(SAVE_KEY_LEVEL, SaveKeyType.Other)) return;

        //gift VIP points for having purchased premium currency
        PlayerResourceManager.add_amount(PlayerResourceType.VIP, ProductManager.get_lifetime_currency_premium_purchased(), PlayerResourceSource.VIP);

        // Reached only while no tier key is saved. The key is written by the Level setter. Points
        // now include lifetime premium purchases.
        double vip_points = PlayerResourceManager.get_amount(PlayerResourceType.VIP);
        for (int i = Level; i < levels.Length; ++i)
        {
            // Strictly greater here, unlike the >= in on_vip_changed_listener, so a total exactly
            // on a threshold is not promoted by this pass.
            if (vip_points > levels[i].RequiredPoints)
            {
                // Max keeps the tier from dropping; the loop ends on the highest tier passed.
                Level = Mathf.Max(Level, i);
            }
        }
    }

    /// <summary> Returns a random incent reward based on weighted possibility. </summary>
    static public RewardPlayerResource get_incent_reward()
    {
        // Null when unavailable or when the weighted pick yields nothing; callers must handle
        // null.
        if (!IsIncentAvailable)
            return null;

        RewardPlayerResource incent = WeightedObjectHelper.get_random_weighted_entry(MonoBehaviourSingletonTycoon<VIPManager>.Data.m_incent_rewards);
        if (incent == null)
            return null;
        // The `as` cast gives null if build returns another reward type.
        return incent.build(RewardSource.VideoVIP, true) as RewardPlayerResource; // Build to make globals modular for commonise timing use.
    }

    /// <summary> Gets min amount of CurrencyPremium required to reach given uat.VIP. </summary>
    static public double get_required_points(int level)
    {
        // Out-of-range levels give a null entry and so 0. The other per-level getters below follow
        // the same rule.
        VIPLevel level_data = get_level(level);
        return level_data == null ? 0 : level_data.RequiredPoints;
    }

    /// <summary> Gets a modifier controlling IAP rewards.Amount for Premium Currency at a given uat.VIP. </summary>
    static public double get_coefficient_currency_premium(int level)
    {
        VIPLevel level_data = get_level(level);
        return level_data == null ? 0 : level_data.CoefficientCurrencyPremium;
    }
    /// <summary> Gets a modifier controlling Piggybank rewards.Amount for Prestige Currency at a given uat.VIP. </summary>
    static public double get_coefficient_currency_prestige(int level)
    {
        VIPLevel level_data = get_level(level);
        return level_data == null ? 0 : level_data.CoefficientCurrencyPrestige;
    }
    /// <summary> Get's a modifier controlling auto collect earnings amount at a given uat.VIP. </summary>
    static public double get_coefficient_offline_income(int level)
    {
        VIPLevel level_data = get_level(level);
        return level_data == null ? 0 : level_data.CoefficientOfflineIncome;
    }

    static public VIPLevel get_level(int level)
    {
        // Out-of-range indexes give null; the tests check -1 and MaxLevel + 1.
        return MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels.value_or_default(level);
    }

    /// <summary> Gets the amount of Key's given to VIP at a given uat.VIP. </summary>
    static public int get_num_crate_keys(int level)
    {
        VIPLevel level_data = get_level(level);
        return level_data == null ? 0 : level_data.NumCrateKey;
    }

    /// <summary> Gets the amount of time in seconds for VIP related Lucky event at a given uat.VIP. </summary>
    static public double get_seconds_lucky_event(int level)
    {
        VIPLevel level_data = get_level(level);
        return level_data == null ? 0 : level_data.SecondsLuckyEvent;
    }

    /// <summary> Increase VIP Duration by the given amount in seconds. (HOT DISPLAY TIME) </summary>
    /// <param name="seconds"> Amount of Time to add. </param>
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static public void debug_add_time(double seconds)
    {
        // Conditional attributes strip calls unless DEBUG or UNITY_EDITOR is defined. A lapsed end
        // restarts from now so the added time is not lost to the past. Example: ended 100 s ago,
        // add 60, and it ends 60 s from now.
        if (EndTime < Main.CurrentTime)
            EndTime = Main.CurrentTime;
        EndTime += seconds;
    }

    /// <summary> End the current VIP Duration earlier by the given amount in seconds. (ETERNAL DISPLAY TIME) </summary>
    /// <param name="seconds"> Amount of Time to subtract. </param>
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    static public void debug_end_early(double seconds)
    {
        // Relative to now, not to the old end; zero or negative seconds expire it at once.
        EndTime = Main.CurrentTime + seconds;
    }

    /// <summary> Clears out all AB/Save Data for Dev Testing. </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    static public void debug_reset()
    {
        // MaxLevel is kept; with both keys gone, Level and EndTime read 0 again.
        IsNewLevel = false;

        SaveSystem.delete_key(SAVE_KEY_TIME_END, SaveKeyType.Other);
        SaveSystem.delete_key(SAVE_KEY_LEVEL, SaveKeyType.Other);
        PlayerResourceManager.remove_all(PlayerResourceType.VIP, PlayerResourceSource.Debug);
        PlayerResourceManager.remove_all(PlayerResourceType.VIPTime, PlayerResourceSource.Debug);
    }

#region Custom static Functions

    static private void add_listeners()
    {
        // Removing first keeps a repeated setup from subscribing twice; removing a handler that is
        // not subscribed does nothing.
        remove_listeners();

        ProductBase.on_product_purchased_event += on_product_purchased_listener;
        PlayerResource.on_vip_changed_event += on_vip_changed_listener;
        PlayerResource.on_vip_time_changed_event += on_vip_time_changed_listener;
        ProductCoupon.on_product_coupon_claimed_event += on_product_coupon_claimed_listener;
    }
    static private void remove_listeners()
    {
        ProductBase.on_product_purchased_event -= on_product_purchased_listener;
        PlayerResource.on_vip_changed_event -= on_vip_changed_listener;
        PlayerResource.on_vip_time_changed_event -= on_vip_time_changed_listener;
        ProductCoupon.on_product_coupon_claimed_event -= on_product_coupon_claimed_listener;
    }

    static private void on_product_coupon_claimed_listener(ProductIAPCurrencyPremium product)
    {
        // Only gem-collect coupons count. They add VIP points but, unlike purchases, never extend
        // the timed membership.
        if(ProductCoupon.CouponType == CouponType.BOGO)
            PlayerResourceManager.add_amount(PlayerResourceType.VIP, product.get_amount(PlayerResourceType.CurrencyPremium, true, true), PlayerResourceSource.IAP);
    }

    static private void on_product_purchased_listener(ProductBase product, ProductSource source)
    {
        // Only premium-currency IAPs grant VIP; null and other products are ignored.
        ProductIAPCurrencyPremium product_iap_currency_premium = product as ProductIAPCurrencyPremium;

        if(product_iap_currency_premium == null)
            return;

        PlayerResourceManager.add_amount(PlayerResourceType.VIP, product_iap_currency_premium.get_amount(PlayerResourceType.CurrencyPremium, true, true), PlayerResourceSource.IAP);

        // Each purchase adds 7 days (604800 s). Time still left stacks: 2 days left becomes 9. At
        // max tier SecondsRemaining is always positive, so this always adds to the stored end.
        if (SecondsRemaining > 0)
            EndTime += 7 * 24 * 60 * 60;
        else
            EndTime = Main.CurrentTime + 7 * 24 * 60 * 60;
    }

    static private void on_vip_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        // Null resources are ignored and the tier is unchanged.
        if (player_resource == null)
            return;

        VIPLevel[] levels = MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels;
        // Scanning starts at the current tier, so the tier never drops and ends on the highest one
        // met. Example: thresholds 0, 100, 250 and 260 held at tier 0 give tier 2.
        for (int i = Level; i < levels.Length; ++i)
        {
            if (player_resource.Amount >= levels[i].RequiredPoints)
            {
                if (i > Level)
                {
                    Level = i;
                    IsNewLevel = true;
                }
            }
        }
    }

    static private void on_vip_time_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        // Unsubscribed so that changing VIPTime below cannot re-enter this handler. If anything
        // throws before the end, it stays unsubscribed.
        PlayerResource.on_vip_time_changed_event -= on_vip_time_changed_listener;

        // VIPTime is drained after each change; only the event's delta extends the membership.
        PlayerResourceManager.remove_all(PlayerResourceType.VIPTime, PlayerResourceSource.VIP);

        // Gift VIP points if none are held yet.
        if (PlayerResourceManager.has_amount(PlayerResourceType.VIP, 1) == false)
            PlayerResourceManager.add_amount(PlayerResourceType.VIP, 10, source);

        // Delta is in hours. Example: delta 24 adds 86400 s, stacked on any time still left.
        if (SecondsRemaining > 0)
            EndTime += delta * 60 * 60;
        else
            EndTime = Main.CurrentTime + delta * 60 * 60;

        // Resubscribed only after EndTime is updated.
        PlayerResource.on_vip_time_changed_event += on_vip_time_changed_listener;
    }

#endregion

#region Custom static Unit Test

    static private bool unit_test_IsIncentAvailable()
    {
        Unit.test(IsIncentAvailable == false);
        Unit.test(IsIncentAvailable == IncentivizeManager.IsVideoAvailable);

        Level = MaxLevel; // limiter
        Unit.test(IsIncentAvailable == false);

        return true;
    }

    static private bool unit_test_CoefficientCurrencyPremium()
    {
        Unit.test(CoefficientCurrencyPremium == 0); // For our unit test value is not available

        Level = 1;
        Unit.test(CoefficientCurrencyPremium == 0);

        EndTime = Main.CurrentTime + (7 * 24 * 60 * 60);
        Unit.test(CoefficientCurrencyPremium > 0);

        Level = MaxLevel;
        Unit.test(CoefficientCurrencyPremium > 0);

        return true;
    }

    static private bool unit_test_CoefficientCurrencyPrestige()
    {
        Unit.test(CoefficientCurrencyPrestige == 0); // For our unit test value is not available

        Level = 1;
        Unit.test(CoefficientCurrencyPrestige == 0);

        EndTime = Main.CurrentTime + (7 * 24 * 60 * 60);
        Unit.test(CoefficientCurrencyPrestige > 0);

        Level = MaxLevel;
        Unit.test(CoefficientCurrencyPrestige > 0);

        return true;
    }

    static private bool unit_test_CoefficientOfflineIncome()
    {
        Unit.test(CoefficientOfflineIncome == 0); // For our unit test value is not available

        Level = 1;
        Unit.test(CoefficientOfflineIncome == 0);

        EndTime = Main.CurrentTime + (7 * 24 * 60 * 60);
        Unit.test(CoefficientOfflineIncome > 0);

        Level = MaxLevel;
        Unit.test(CoefficientOfflineIncome > 0);

        return true;
    }

    static private bool unit_test_CurrentLevel()
    {
        Unit.test(CurrentLevel == get_level(Level));
        return true;
    }

    static private bool unit_test_NumCrateKey()
    {
        Unit.test(NumCrateKey == 0); // For our unit test value is not available

        Level = MaxLevel;
        Unit.test(NumCrateKey > 0);

        Level--;
        EndTime = Main.CurrentTime + (7 * 24 * 60 * 60);
        Unit.test(NumCrateKey > 0);

        Level = MaxLevel;
        Unit.test(NumCrateKey > 0);
        return true;
    }

    static private bool unit_test_SecondsLuckyEvent()
    {
        Unit.test(SecondsLuckyEvent == 0); // For our unit test value is not available

        Level = MaxLevel;
        Unit.test(SecondsLuckyEvent > 0);

        Level--;
        EndTime = Main.CurrentTime + (7 * 24 * 60 * 60);
        Unit.test(SecondsLuckyEvent > 0);

        Level = MaxLevel;
        Unit.test(SecondsLuckyEvent > 0);
        return true;
    }

    static private bool unit_test_SecondsRemaining()
    {
        Unit.test(SecondsRemaining <= 0);

        Level = MaxLevel; // This is how we fake the "Never Ending Story" ...
        Unit.test(SecondsRemaining > 0);

        EndTime = Main.CurrentTime + (7 * 24 * 60 * 60);
        Unit.test(SecondsRemaining > 0);

        Level = MaxLevel;
        Unit.test(SecondsRemaining > 0);

        return true;
    }

    static private bool unit_test_EndTime()
    {
        Unit.test(EndTime == 0);

        EndTime = Main.CurrentTime;
        Unit.test(EndTime == Main.CurrentTime);

        return true;
    }

    static private bool unit_test_Level()
    {
        Unit.test(Level == 0);

        // Can't set outside of max
        Level = MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels.Length;
        Unit.test(Level == 0);

        // Can't set outside of min
        Level = -1;
        Unit.test(Level == 0);

        Level = 1;
        Unit.test(Level == 1);

        return true;
    }

    static private bool unit_test_IsMaxLevel()
    {
        Unit.test(IsMaxLevel == false);

        Level = 1; // The Second one.
        Unit.test(IsMaxLevel == false);

        Level = MaxLevel;
        Unit.test(IsMaxLevel == true);

        return true;
    }

    static private bool unit_test_RequiredPoints()
    {
        Level = MaxLevel;
        Unit.test(RequiredPoints == int.MaxValue); // A little bit dangerous but there shouldn't be any need to access reward after max.

        // Requried points should equal...
        VIPLevel[] levels = MonoBehaviourSingletonTycoon<VIPManager>.Data.m_levels;
        for (int i = 0; i < levels.Length - 1; i++)
        {
            Level = i;
            int required_points = levels[i + 1].RequiredPoints - levels[i].RequiredPoints;
            Unit.test(RequiredPoints == required_points);
        }

        return true;
    }

    static private bool unit_test_Progress()
    {
        Level = MaxLevel;
        Unit.test(Progress == 1);

        Level = 0;
        Unit.test(Progress == 0);

        PlayerResourceManager.add_amount(PlayerResourceType.VIP, 1, PlayerResourceSource.UnitTest);
        Unit.test(Progress == 0); // Can't calc sig vals yet.

        return true;
    }

    static private bool unit_test_setup()
    {
        MaxLevel = 0;
        setup();
        Unit.test(MaxLevel != 0);

        return true;
    }

    static private bool unit_test_get_incent_reward()
    {
        RewardPlayerResource reward = get_incent_reward();
        Unit.test(reward == null); // Not availible.
        reward = get_incent_reward();

        Unit.test(reward != null); // Now is available.
        Unit.test(reward.Source == RewardSource.VideoVIP); // Now is available.

        return true;
    }

    static private bool unit_test_get_required_points()
    {
        Unit.test(VIPManager.get_required_points(-1) == 0);
        Unit.test(VIPManager.get_required_points(MaxLevel + 1) == 0);
        Unit.test(VIPManager.get_required_points(0) == 0);

        for (int i = 1; i <= MaxLevel; ++i)
            Unit.test(VIPManager.get_required_points(i) > 0);
        return true;
    }

    static private bool unit_test_get_coefficient_currency_premium()
    {
        Unit.test(VIPManager.get_coefficient_currency_premium(-1) == 0);
        Unit.test(VIPManager.get_coefficient_currency_premium(0) == 0);
        Unit.test(VIPManager.get_coefficient_currency_premium(MaxLevel + 1) == 0);

        for (int i = 1; i <= MaxLevel; ++i) // Start at 1 for illegal starting case.
            Unit.test(VIPManager.get_coefficient_currency_premium(i) > 0);
        return true;
    }

    static private bool unit_test_get_coefficient_currency_prestige()
    {
        Unit.test(VIPManager.get_coefficient_currency_prestige(-1) == 0);
        Unit.test(VIPManager.get_coefficient_currency_prestige(0) == 0);
        Unit.test(VIPManager.get_coefficient_currency_prestige(MaxLevel + 1) == 0);

        for (int i = 1; i <= MaxLevel; ++i) // Start at 1 for illegal starting case.
            Unit.test(VIPManager.get_coefficient_currency_prestige(i) > 0);
        return true;
    }

    static private bool unit_test_get_coefficient_offline_income()
    {
        Unit.test(VIPManager.get_coefficient_offline_income(-1) == 0);
        Unit.test(VIPManager.get_coefficient_offline_income(0) == 0);
        Unit.test(VIPManager.get_coefficient_offline_income(MaxLevel + 1) == 0);

        for (int i = 1; i <= MaxLevel; ++i) // Start at 1 for illegal starting case.
            Unit.test(VIPManager.get_coefficient_offline_income(i) > 0);
        return true;
    }

    static private bool unit_test_get_level()
    {
        Unit.test(VIPManager.get_level(-1) == null);
        Unit.test(VIPManager.get_level(MaxLevel + 1) == null);

        for (int i = 0; i <= MaxLevel; i++)
            Unit.test(VIPManager.get_level(i) != null);
        return true;
    }

    static private bool unit_test_get_num_crate_keys()
    {
        Unit.test(VIPManager.get_num_crate_keys(-1) == 0);
        Unit.test(VIPManager.get_num_crate_keys(0) == 0);
        Unit.test(VIPManager.get_num_crate_keys(MaxLevel + 1) == 0);

        for (int i = 1; i <= MaxLevel; ++i)
            Unit.test(VIPManager.get_num_crate_keys(i) > 0);
        return true;
    }

    static private bool unit_test_get_seconds_lucky_event()
    {
        Unit.test(VIPManager.get_seconds_lucky_event(-1) == 0);
        Unit.test(VIPManager.get_seconds_lucky_event(0) == 0);
        Unit.test(VIPManager.get_seconds_lucky_event(MaxLevel + 1) == 0);

        for (int i = 1; i <= MaxLevel; ++i)
            Unit.test(VIPManager.get_seconds_lucky_event(i) >= 0);
        return true;
    }

    static private bool unit_test_on_product_purchased_listener()
    {
        // Safe fail check
        on_product_purchased_listener(null as ProductBase, ProductSource.UnitTest);
        Unit.test(PlayerResourceManager.get_amount(PlayerResourceType.VIP) == 0);
        Unit.test(EndTime == 0);

        // IAP Currency Premium
        ProductIAPCurrencyPremium product_iap_currency_premium = ProductManager.get_product(ProductIAPCurrencyPremium.Variant.Three);
        Unit.test(product_iap_currency_premium != null);

        on_product_purchased_listener(product_iap_currency_premium, ProductSource.UnitTest);
        Unit.test(!MathHelper.approximately(PlayerResourceManager.get_amount(PlayerResourceType.VIP), product_iap_currency_premium.get_amount(PlayerResourceType.CurrencyPremium, true, true), 0.1));
        Unit.test(EndTime > 0);

        return true;
    }

    static private bool unit_test_on_vip_changed_listener()
    {
        on_vip_changed_listener(null as PlayerResource, 0, PlayerResourceSource.UnitTest);
        Unit.test(Level == 0); // Can't be set by random object values.
        Unit.test(IsNewLevel == false);
        return true;
    }

    static private bool unit_test_on_vip_time_changed_listener()
    {
        on_vip_time_changed_listener(null as PlayerResource, 0, PlayerResourceSource.UnitTest);
        Unit.test(PlayerResourceManager.has_amount(PlayerResourceType.VIP, 10) == true);
        // With delta 0 and nothing left, EndTime becomes exactly Main.CurrentTime, so
        // SecondsRemaining is 0 below max tier.
        Unit.test(SecondsRemaining == 0);
        Unit.test(EndTime >= Main.CurrentTime);
        return true;
    }

    static private void unit_test_clear_ab_variables()
    {
        // Do not clear AB-Vars as static constructors of other managers read values
        // Removing these here can lead to indeterministic unit test outcomes
    }
    static private void unit_test_set_ab_variables()
    {
        // Leaving or removing this empty function results in failed unit testing.
    }
    static private void unit_test_add_listener()
    {
        // Remove-then-add keeps a single subscription however often this runs.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    static private void on_unit_test_start_listener()
    {
        MonoBehaviourSingletonTycoon<VIPManager>.stop_all_coroutines();
        IsNewLevel = false;
    }
#endregion
}
