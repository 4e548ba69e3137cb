/*
 * Sells a crate of one tier (bronze, silver or gold) for crate keys, at a price that grows with
 * each purchase. setup builds save keys for the tier, prices the crate, then clamps the tier.
 * update_price reads the persisted purchase counter and timer through those keys, so it relies on
 * setup having set them. finalize_purchase raises the counter once payment succeeds, and
 * get_random_reward draws the crate's content for the tier from RewardManager.
 */
using UnityEngine;

public class ProductRewardCrate : ProductStandard
{

    /// <summary>
    /// The {0} in each format takes the tier name, so every tier keeps its own counter and timer in
    /// the save.
    /// </summary>
    private const string SAVE_KEY_COUNTER = "ProductRewardCrate::Counter{0}";
    private const string SAVE_KEY_TIMER = "ProductRewardCrate::Timer{0}";
    private const string SAVE_KEY_NUM_BRONZE = "ProductRewardCrate::NumSoftOneFive";

    private string m_save_key_purchase_counter;
    private string m_save_key_purchase_timer;

    /// <summary>
    /// Any value other than bronze, silver or gold is replaced with bronze by clamp_tier_type
    /// during setup.
    /// </summary>
    [SerializeField] private TierType m_tier_type = TierType.Invalid;

    public ProductRewardCrate() { }

    public int PurchaseCounter
    {
        // Read from the save on every access; update_price uses it as the exponent of the price
        // growth.
        get { return SaveSystem.get_int(m_save_key_purchase_counter); }
        private set { SaveSystem.set_int(m_save_key_purchase_counter, value); }
    }

    public double PurchaseTimer
    {
        get { return SaveSystem.get_double(m_save_key_purchase_timer); }
        private set { SaveSystem.set_double(m_save_key_purchase_timer, value); }
    }

    public TierType TierType
    {
        get { return m_tier_type; }
    }

    public override void setup()
    {
        // The keys must exist before update_price runs, because it reads and writes the counter
        // and timer through them.
        m_save_key_purchase_counter = string.Format(SAVE_KEY_COUNTER, EnumCache.TIER_TYPE[TierType]);
        m_save_key_purchase_timer = string.Format(SAVE_KEY_TIMER, EnumCache.TIER_TYPE[TierType]);

        update_price();
        clamp_tier_type();
        
        base.setup();
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase))
            return;

        // Raised only after finalize_purchase_price succeeds; update_price builds the higher price
        // from it.
        PurchaseCounter++;

        base.finalize_purchase(source, is_gift, false);
    }

    public override string get_probability_info(bool hide_zero_weights = true)
    {
        return RewardManager.get_probability_info(m_tier_type, hide_zero_weights);
    }
    
    public RewardBase get_random_reward()
    {
        //Tutorial Only Offer
        if (ABVariables.SOCIAL_TUTORIAL_CRATE_KEYS_STEP.Value && PurchaseCounter == 1 && m_tier_type == TierType.Bronze)
            return new RewardPlayerResource(PlayerResourceType.TokenGachaBronze, 1, RewardSource.CrateKey, TierType.Bronze);

        // Random draw for the tier; TokenQuest is passed to RewardManager in a one-item list, and
        // RewardManager decides how it is used.
        return RewardManager.get_reward(m_tier_type, RewardSource.CrateKey, new System.Collections.Generic.List<PlayerResourceType> { PlayerResourceType.TokenQuest });
    }

    public override string get_variant()
    {
        return EnumCache.TIER_TYPE[TierType];
    }

    public void update_price()
    {
        // Cleared here; apply_perk sets it again when a perk discount is applied.
        IsAffectedByAdvisorPerk = false;
        // Holds the time left until the stored timer and is positive while the timer lies ahead.
        // More than a day ahead, unless the player is flagged as a time cheater, pulls the timer
        // back to Main.Midnight. A timer that has already passed also goes to Main.Midnight and
        // zeroes the counter, which resets the price growth.
        var time_since_purchase = PurchaseTimer - Main.CurrentTime;
        if (time_since_purchase > 86400d && !Main.IsTimeCheater)
            PurchaseTimer = Main.Midnight;
        if (time_since_purchase < 0d)
        {
            PurchaseTimer = Main.Midnight;
            PurchaseCounter = 0;
        }


        // A tier not matched below keeps the current price amount and a coefficient of 1, so the
        // counter has no effect on it.
        var amount = m_price.Amount;
        var coefficient = 1d;
        switch (TierType)
        {
            case TierType.Bronze:
                amount = ABVariables.SOCIAL_REWARD_CRATE_PRICE_BRONZE.Value;
                coefficient = ABVariables.SOCIAL_REWARD_CRATE_COEFFICIENT_BRONZE.Value;
                break;
            case TierType.Silver:
                amount = ABVariables.SOCIAL_REWARD_CRATE_PRICE_SILVER.Value;
                coefficient = ABVariables.SOCIAL_REWARD_CRATE_COEFFICIENT_SILVER.Value;
                break;
            case TierType.Gold:
                amount = ABVariables.SOCIAL_REWARD_CRATE_PRICE_GOLD.Value;
                coefficient = ABVariables.SOCIAL_REWARD_CRATE_COEFFICIENT_GOLD.Value;
                break;
        }

        // Example: base 10, coefficient 1.5, counter 2 gives 10 × 1.5² = 22.5; with no perks,
        // Ceiling makes the price 23 keys.
        amount *= System.Math.Pow(coefficient, PurchaseCounter);
        amount = apply_perk(TierType.Global, amount);
        amount = apply_perk(m_tier_type, amount);

        m_price = new PlayerResourceDelta(PlayerResourceType.CrateKey, System.Math.Ceiling(amount));
    }

    /// <summary>
    /// Multiplies only when the total perk value is strictly between 0 and 1, so 0 or anything from
    /// 1 up leaves the price unchanged; a value of 0.8 turns 25 into 20.
    /// </summary>
    private double apply_perk(TierType tier_type, double price)
    {
        var perk_value = AdvisorManager.get_total_value(PerkType.RewardCrateProductPrice, KingdomManager.ActiveLineage, KingdomType.Invalid, null, tier_type);
        if (perk_value > 0d && perk_value < 1d)
        {
            price *= perk_value;
            IsAffectedByAdvisorPerk = true;
        }

        return price;
    }

    private void clamp_tier_type()
    {
        if (m_tier_type == TierType.Bronze) return;
        if (m_tier_type == TierType.Silver) return;
        if (m_tier_type == TierType.Gold) return;

        m_tier_type = TierType.Bronze;
    }

}
