/*
 * Declares the game's tunable settings as public static readonly fields of the partial class
 * ABVariables. Each field is an ABVariableBool, ABVariableInt, ABVariableFloat, ABVariableString
 * or ABVariableArrayString built from a key name and a default value. Single settings stand alone.
 * Arrays group related values by index, such as per world, per star level or per tier, and
 * dictionaries group them by a tier name, achievement id or player level. Every initializer runs
 * during type initialization of ABVariables, so an exception in any one of them leaves the class
 * unusable. Much of the data is '|', ',' or space-separated text that readers must split and parse
 * themselves.
 */
using System.Collections.Generic;

public partial class ABVariables
{
    /// <summary>
    /// A boolean switch constructed with true. Its key has no dotted group prefix, unlike most keys
    /// in this file, so code that groups keys by the text before the first '.' finds no group for
    /// it. Being static readonly, the field always refers to this same ABVariableBool object. Any
    /// change in what it reports has to come through that object, because the field itself cannot
    /// be reassigned after initialization.
    /// </summary>
    public static readonly ABVariableBool LEANPLUM_METRICS_ENABLED = new ABVariableBool("SendLeanplumMetrics", true);
    /// <summary>
    /// Defaults to string.Empty, so with no override the set of disabled events is empty. This
    /// declaration does not fix the separator or format of a non-empty value; the code that splits
    /// it decides that. Treat the empty default as the normal case rather than an error.
    /// </summary>
    public static readonly ABVariableString LEANPLUM_DISABLED_EVENTS = new ABVariableString("DisabledMetricEvents", string.Empty);
    /// <summary>
    /// This and the next field are separate integer thresholds, both constructed with 100 and told
    /// apart only by the last segment of their keys. Each is its own ABVariableInt with its own
    /// key. Overriding one leaves the other at 100, so if both must agree, both keys have to be
    /// set.
    /// </summary>
    public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_LEANPLUM = new ABVariableInt("CoreTech.Metrics.RandomSamplingThreshold.Leanplum", 100);
    public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_GCMETRICS = new ABVariableInt("CoreTech.Metrics.RandomSamplingThreshold.GCMetrics", 100);
    /// <summary>
    /// The only field in this file that is neither public nor readonly, so it is the one value here
    /// that the class can change after type initialization. It starts false. These declarations
    /// never set it to true or reset it; whatever code flips it decides what a call to initialize
    /// means.
    /// </summary>
    private static bool s_initialize_called = false;
    /// <summary>
    /// "uninitialized" acts as a marker, so callers can tell a real remote value from this default.
    /// Declared after s_initialize_called but still static readonly, so it is subject to the same
    /// assignment rules as the fields above.
    /// </summary>
    public static readonly ABVariableString CROSS_PROMO_VERSION = new ABVariableString("CrossPromo.CrossPromoVersion", "uninitialized");
    /// <summary>
    /// A single "uninitialized" entry acts as a marker, like CROSS_PROMO_VERSION.
    /// A single ABVariableArrayString rather than an array of ABVariableString, so the whole list
    /// is one variable instead of one variable per slot.
    /// </summary>
    public static readonly ABVariableArrayString CROSS_PROMO_CAMPAIGN_WATERFALL = new ABVariableArrayString("CrossPromo.CrossPromoCampaignWaterfall", new string[1] { "uninitialized" });
    /// <summary>
    /// This holds five reward values separated by '|'. The order of the values matters.
    /// All fields here are static readonly, so each can be assigned only by a field initializer or
    /// a static constructor of ABVariables, in any part of this partial class. Initializers run in
    /// textual order within one file, but the order across the parts of a partial class is not
    /// specified. An initializer must not read a field from another part.
    /// </summary>
    public static readonly ABVariableString ACHIEVEMENT_REWARD_000 = new ABVariableString("Achievements.Business101", "15|16|17|18|19");
    /// <summary>
    /// A float kept apart from the reward text of ACHIEVEMENT_REWARD_000, whose five values are
    /// whole numbers written as text. Its default of 1f is the multiplicative identity, so a reader
    /// that scales a reward by it leaves the reward unchanged: 15 * 1 = 15. Because the rewards are
    /// text, they must be parsed to numbers before any such arithmetic.
    /// </summary>
    public static readonly ABVariableFloat ACHIEVEMENT_REWARD_COEFFICIENT = new ABVariableFloat("Achievements.Coefficient", 1f);
    /// <summary>
    /// Adding an entry with a key that is already present throws while the type initializes, and
    /// every field of this class becomes unusable. Keys here are achievement ids, and each value is
    /// that achievement's difficulty override.
    /// Readonly fixes only the dictionary reference; entries can still be added, replaced or
    /// removed at runtime. The indexer throws KeyNotFoundException for an absent key, and
    /// TryGetValue does not.
    /// </summary>
    public static readonly Dictionary<string, ABVariableInt> ACHIEVEMENT_DIFFICULTY_OVERRIDE = new Dictionary<string, ABVariableInt>
    {
        {
            "Achievement002",
            new ABVariableInt("Achievements.Bizbot101Difficulty", 0)
        },
        {
            "Achievement003",
            new ABVariableInt("Achievements.TapaholicsAnonymousDifficulty", 1)
        },
        {
            "Achievement008",
            new ABVariableInt("Achievements.HomeImprovementDifficulty", 1)
        }
    };
    /// <summary>
    /// Four advisor ids separated by a comma and a space, not by '|' as most lists in this class
    /// are. Splitting on ',' alone keeps the leading space: the second entry comes out as "
    /// proto_advisor_031", which will not equal "proto_advisor_031" unless it is trimmed. An
    /// override must use whatever separator the reader splits on.
    /// </summary>
    public static readonly ABVariableString ADVISOR_FIRST_FEW_UNLOCKED = new ABVariableString("Advisors.FirstFewUnlocked", "proto_advisor_062, proto_advisor_031, proto_advisor_098, proto_advisor_010");
    /// <summary>
    /// This and the next field are integers with defaults of 10 and 5. Their keys call them
    /// percents, so a reader that treats them as percents gets 0.10 and 0.05 after dividing by 100.
    /// Being ints, they cannot hold fractions such as 2.5.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_CONSECUTIVE_ONE_STAR_PERCENT = new ABVariableInt("Advisors.GachaConsecutiveOneStarPercent", 10);
    public static readonly ABVariableInt ADVISOR_GACHA_CONSECUTIVE_THREE_STAR_PERCENT = new ABVariableInt("Advisors.GachaConsecutiveThreeStarPercent", 5);
    /// <summary>
    /// These six cooldowns use field names and keys that differ: BRONZE reads the SoftOneFive key,
    /// SILVER the PremiumOneFive key and GOLD the PremiumThreeFive key. The same mapping holds for
    /// the RARITY_FIVE trio. When you trace a remote key to its field, match on these pairs, not on
    /// the words bronze, silver and gold.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_BRONZE = new ABVariableInt("Advisors.GachaCooldownSoftOneFive", 3);
    public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_SILVER = new ABVariableInt("Advisors.GachaCooldownPremiumOneFive", 5);
    public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_GOLD = new ABVariableInt("Advisors.GachaCooldownPremiumThreeFive", 5);
    /// <summary>
    /// The rarity-five cooldowns run 10, 5, 3 from bronze to gold. That is the reverse slope of the
    /// plain cooldowns above, which run 3, 5, 5. Each is its own ABVariableInt, so nothing here
    /// keeps the two trios in any relation to each other.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_BRONZE = new ABVariableInt("Advisors.GachaCooldownRarityFiveSoftOneFive", 10);
    public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_SILVER = new ABVariableInt("Advisors.GachaCooldownRarityFivePremiumOneFive", 5);
    public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_GOLD = new ABVariableInt("Advisors.GachaCooldownRarityFivePremiumThreeFive", 3);
    /// <summary>
    /// Ownership thresholds of 80 for silver and 66 for gold, as integers. Neither has a bronze
    /// partner, while the spin-count and rarity-five thresholds that follow each cover their own
    /// tier sets. Code that indexes thresholds by tier has to treat the missing bronze ownership
    /// threshold as absent, not as zero.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_OWNERSHIP_SILVER = new ABVariableInt("Advisors.GachaThresholdPremiumOneFiveOwnership", 80);
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_OWNERSHIP_GOLD = new ABVariableInt("Advisors.GachaThresholdPremiumThreeFiveOwnership", 66);
    /// <summary>
    /// Spin-count thresholds for silver and gold, both defaulting to 3. As with the ownership pair,
    /// there is no bronze entry, so the two threshold kinds cover the same two tiers.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_SPIN_COUNT_SILVER = new ABVariableInt("Advisors.GachaThresholdPremiumOneFiveSpinCount", 3);
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_SPIN_COUNT_GOLD = new ABVariableInt("Advisors.GachaThresholdPremiumThreeFiveSpinCount", 3);
    /// <summary>
    /// Rarity-five thresholds of 20, 15 and 10 for bronze, silver and gold. Unlike the ownership
    /// and spin-count pairs, this group has all three tiers. The values fall by 5 per tier in the
    /// declared order.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_BRONZE = new ABVariableInt("Advisors.GachaThresholdRarityFiveSoftOneFive", 20);
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_SILVER = new ABVariableInt("Advisors.GachaThresholdRarityFivePremiumOneFive", 15);
    public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_GOLD = new ABVariableInt("Advisors.GachaThresholdRarityFivePremiumThreeFive", 10);
    /// <summary>
    /// 8.64E+04f is 86400. If read as seconds, as many keys in this class that end in Seconds are,
    /// that is one day. A float represents 86400 exactly, so no rounding creeps in at this size.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_GACHA_TIME_SPIN_COOLDOWN = new ABVariableFloat("Advisors.GachaTimedSpinCooldown", 8.64E+04f);
    /// <summary>
    /// Only the one-star and two-star entries here are plain weights (50 and 25). Four and five
    /// stars have "Limit" weights (25 and 5), and three stars has none in this group. So these four
    /// do not form a five-slot distribution like the weight arrays further down. Do not sum them as
    /// one.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_ONE_STAR = new ABVariableInt("Advisors.GachaWeightOneStar", 50);
    public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_TWO_STAR = new ABVariableInt("Advisors.GachaWeightTwoStar", 25);
    public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_LIMIT_FOUR_STAR = new ABVariableInt("Advisors.GachaWeightLimitFourStar", 25);
    public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_LIMIT_FIVE_STAR = new ABVariableInt("Advisors.GachaWeightLimitFiveStar", 5);
    /// <summary>
    /// An integer constructed with 0, so by default its count of cities is zero. Being an int, it
    /// cannot be fractional, and the declaration places no lower bound on it.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_CITIES_PAST_ADVISOR_AVAILABLE = new ABVariableInt("Advisors.GachaCitiesPastAdvisorAvailable", 0);
    /// <summary>
    /// Three product interstitial cooldowns share 1.44E+04f, which is 14400. If read as seconds,
    /// that is four hours. Each has its own key, so they can drift apart once any one is
    /// overridden.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_PRODUCT_INTERSTITIAL_COOLDOWN = new ABVariableFloat("Advisors.ProductInterstitialCooldown", 1.44E+04f);
    public static readonly ABVariableFloat ADVISOR_PRODUCT_LUCKY_EVENT_INTERSTITIAL_COOLDOWN = new ABVariableFloat("Advisors.ProductLuckyEventInterstitialCooldown", 1.44E+04f);
    /// <summary>
    /// Four pack ids separated by '|'. The suffixes A to D give the variants in order. Splitting on
    /// '|' yields four strings by default, and an override may give any count, including one entry
    /// with no '|' at all.
    /// </summary>
    public static readonly ABVariableString ADVISOR_PRODUCT_LUCKY_EVENT_PACKS = new ABVariableString("Advisors.ProductLuckyEventPacks", "StarterPackTwoPriceA|StarterPackTwoPriceB|StarterPackTwoPriceC|StarterPackTwoPriceD");
    public static readonly ABVariableFloat ADVISOR_PRODUCT_KINGDOM_INTERSTITIAL_COOLDOWN = new ABVariableFloat("Advisors.ProductKingdomInterstitialCooldown", 1.44E+04f);
    /// <summary>
    /// Availability flag paired with the next field's unlock level of 5. A reader needs both: the
    /// flag being true does not by itself say the player has reached the level.
    /// </summary>
    public static readonly ABVariableBool ADVISOR_PRODUCT_NOTICE_AVAILABLE = new ABVariableBool("Advisors.ProductNoticeAvailable", true);
    public static readonly ABVariableInt ADVISOR_PRODUCT_NOTICE_AVAILABLE_REQUIRED_LEVEL = new ABVariableInt("Advisors.ProductNoticeAvailableUnlockLevel", 5);
    /// <summary>
    /// Shop prices for one to four stars as integers: 30, 125, 400 and 750. There is no five-star
    /// price in this group, so code that looks up a price by star level has no entry for five. The
    /// float coefficient that follows is held separately. Multiplying an int price by it gives a
    /// float, for example 125 * 1.2 = 150, which has to be rounded back if an integer price is
    /// wanted.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_SHOP_PRICE_ONE_STAR = new ABVariableInt("Advisors.ShopCostOneStar", 30);
    public static readonly ABVariableInt ADVISOR_SHOP_PRICE_TWO_STAR = new ABVariableInt("Advisors.ShopCostTwoStar", 125);
    public static readonly ABVariableInt ADVISOR_SHOP_PRICE_THREE_STAR = new ABVariableInt("Advisors.ShopCostThreeStar", 400);
    public static readonly ABVariableInt ADVISOR_SHOP_PRICE_FOUR_STAR = new ABVariableInt("Advisors.ShopCostFourStar", 750);
    public static readonly ABVariableFloat ADVISOR_SHOP_PRICE_COEFFICIENT = new ABVariableFloat("Advisors.ShopCostCoefficient", 1.2f);
    /// <summary>
    /// Spin prices are floats, unlike the integer shop prices above. 1E+05f is 100000 for bronze,
    /// against 50 and 500 for silver and gold. Float represents these whole values exactly, so
    /// converting them to int loses nothing at the defaults.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_SPIN_PRICE_BRONZE = new ABVariableFloat("Advisors.SpinSoftCost", 1E+05f);
    public static readonly ABVariableFloat ADVISOR_SPIN_PRICE_SILVER = new ABVariableFloat("Advisors.SpinPremiumCost", 50f);
    public static readonly ABVariableFloat ADVISOR_SPIN_PRICE_GOLD = new ABVariableFloat("Advisors.SpinPremiumThreeToFiveCost", 500f);
    /// <summary>
    /// Entries are read by position: index 0 is one star and index 4 is five stars, so the order
    /// must not change. The defaults add up to 100, so each weight reads as a percent. For example,
    /// a five-star result has a 1 in 100 chance.
    /// Readonly does not protect the elements: any slot can be replaced with another ABVariableInt.
    /// Indexing past the end throws IndexOutOfRangeException, so readers depend on the array length
    /// set where it is assigned.
    /// </summary>
    public static readonly ABVariableInt[] ADVISOR_PREMIUM_ONE_TO_FIVE_WEIGHTS = new ABVariableInt[5]
    {
        new ABVariableInt("Advisors.WinningWeightPremiumOneToFive.OneStar", 35),
        new ABVariableInt("Advisors.WinningWeightPremiumOneToFive.TwoStar", 35),
        new ABVariableInt("Advisors.WinningWeightPremiumOneToFive.ThreeStar", 20),
        new ABVariableInt("Advisors.WinningWeightPremiumOneToFive.FourStar", 9),
        new ABVariableInt("Advisors.WinningWeightPremiumOneToFive.FiveStar", 1)
    };
    /// <summary>
    /// Index 0 is three stars, not one star, so star level = index + 3. The defaults 40/40/20 add
    /// up to 100.
    /// Same array rules as ADVISOR_PREMIUM_ONE_TO_FIVE_WEIGHTS. Elements are individually
    /// replaceable and bounds-checked at access.
    /// </summary>
    public static readonly ABVariableInt[] ADVISOR_PREMIUM_THREE_TO_FIVE_WEIGHTS = new ABVariableInt[3]
    {
        new ABVariableInt("Advisors.WinningWeightThreeToFive.ThreeStar", 40),
        new ABVariableInt("Advisors.WinningWeightThreeToFive.FourStar", 40),
        new ABVariableInt("Advisors.WinningWeightThreeToFive.FiveStar", 20)
    };
    /// <summary>
    /// The defaults add up to 200, not 100. The chances are 100/200 = 50% for one star, 30% for
    /// two, 15% for three, 4.5% for four and 0.5% for five. Any remote override changes the total,
    /// so each chance is a weight divided by the current sum.
    /// Same array rules as the premium weight arrays above.
    /// </summary>
    public static readonly ABVariableInt[] ADVISOR_SOFT_ONE_TO_FIVE_WEIGHTS = new ABVariableInt[5]
    {
        new ABVariableInt("Advisors.WinningWeight.OneStar", 100),
        new ABVariableInt("Advisors.WinningWeight.TwoStar", 60),
        new ABVariableInt("Advisors.WinningWeight.ThreeStar", 30),
        new ABVariableInt("Advisors.WinningWeight.FourStar", 9),
        new ABVariableInt("Advisors.WinningWeight.FiveStar", 1)
    };
    /// <summary>
    /// The first two latencies are 6.048E+05f, which is 604800, or seven days if read as seconds.
    /// The sale duration below is 86400, or one day. All three are floats, while the session
    /// threshold that follows them is an int count.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_AUTO_DELAY_SALE = new ABVariableFloat("GachaSales.AutoSales.VisibleSaleLatencyTime", 6.048E+05f);
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_AUTO_DELAY_SPIN = new ABVariableFloat("GachaSales.AutoSales.SpinLatencyTime", 6.048E+05f);
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_AUTO_DURATION = new ABVariableFloat("GachaSales.AutoSales.SaleDuration", 8.64E+04f);
    public static readonly ABVariableInt ADVISOR_GACHA_SALE_AUTO_SESSION_THRESHOLD = new ABVariableInt("GachaSales.AutoSales.SpinLatencySessions", 3);
    /// <summary>
    /// An empty end date by default. A reader that parses it as a date must handle string.Empty,
    /// because with no override there is no date to parse.
    /// </summary>
    public static readonly ABVariableString ADVISOR_GACHA_SALE_END_DATE = new ABVariableString("GachaSales.EndDate", string.Empty);
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_INTERSTITIAL_COOLDOWN = new ABVariableFloat("GachaSales.InterstitialCooldown", 1.44E+04f);
    /// <summary>
    /// 6.048E+05f is 604800. The key ends in Seconds, so this is seven days of seconds. It is the
    /// same value as GemSale.NewUserRestrictionSeconds further down, but the two are separate
    /// variables.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_NEW_USER_RESTRICTION_TIME = new ABVariableFloat("GachaSales.NewUserRestrictionSeconds", 6.048E+05f);
    public static readonly ABVariableInt ADVISOR_GACHA_SALE_REQUIRED_LEVEL = new ABVariableInt("GachaSales.UnlockLevel", 9);
    /// <summary>
    /// The sale spin prices of 25 and 250 are exactly half the normal prices of 50 and 500
    /// (ADVISOR_SPIN_PRICE_SILVER and _GOLD). That halving holds only at the defaults, because each
    /// price is overridden by its own key.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_SPIN_PRICE_SILVER = new ABVariableFloat("GachaSales.SpinPremiumOneToFiveCost", 25f);
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_SPIN_PRICE_GOLD = new ABVariableFloat("GachaSales.SpinPremiumThreeToFiveCost", 250f);
    /// <summary>
    /// Targeting cutoffs with bottom 1 and top 149. Nothing here enforces bottom &lt;= top; an
    /// override that sets bottom above top leaves the two contradicting each other for whoever
    /// compares against them.
    /// </summary>
    public static readonly ABVariableInt ADVISOR_GACHA_SALE_TARGETING_CUTOFF_BOTTOM = new ABVariableInt("GachaSales.TargetingGroups.BottomCutoff", 1);
    public static readonly ABVariableInt ADVISOR_GACHA_SALE_TARGETING_CUTOFF_TOP = new ABVariableInt("GachaSales.TargetingGroups.TopCutoff", 149);
    /// <summary>
    /// Three independent targeting flags, all true by default, so no spinner group is excluded
    /// unless a key turns it off.
    /// </summary>
    public static readonly ABVariableBool ADVISOR_GACHA_SALE_TARGETING_SPIN_NONE = new ABVariableBool("GachaSales.TargetingGroups.NonSpinners", true);
    public static readonly ABVariableBool ADVISOR_GACHA_SALE_TARGETING_SPIN_MEDIUM = new ABVariableBool("GachaSales.TargetingGroups.MediumSpinners", true);
    public static readonly ABVariableBool ADVISOR_GACHA_SALE_TARGETING_SPIN_HEAVY = new ABVariableBool("GachaSales.TargetingGroups.HeavySpinners", true);
    /// <summary>
    /// Toast on and off times of 120 and 180 as floats, declared as a pair. The cross-promo toast
    /// times further down reuse the same two values under different keys.
    /// </summary>
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_TOAST_TIME_ON = new ABVariableFloat("GachaSales.ToastOnTime", 120f);
    public static readonly ABVariableFloat ADVISOR_GACHA_SALE_TOAST_TIME_OFF = new ABVariableFloat("GachaSales.ToastOffTime", 180f);
    public static readonly ABVariableBool ASSET_BUNDLE_REQUIREMENTS_ENABLED = new ABVariableBool("AssetBundles.RequirementsEnabled", false);
    /// <summary>
    /// Position is free text, not an enum, so any string is accepted here. Only the reader decides
    /// whether a value such as "Top" is recognized and what happens to an unrecognized one.
    /// </summary>
    public static readonly ABVariableString BANNER_ADS_POSITION = new ABVariableString("Banners.Position", "Top");
    public static readonly ABVariableString BANNER_ADS_VARIANT = new ABVariableString("Banners.Variant", string.Empty);
    /// <summary>
    /// Heartbeat duration of 300 as a float. If read as seconds, that is five minutes between
    /// heartbeats.
    /// </summary>
    public static readonly ABVariableFloat CLOUD_SAVE_HEARTBEAT_DURATION = new ABVariableFloat("CloudSave.HeartbeatDuration", 300f);
    /// <summary>
    /// Min and max are both 3, so the range has one value: any pick from 3 to 3 inclusive is 3. The
    /// enabling flag above defaults to false, so the range matters only once that flag is
    /// overridden to true.
    /// </summary>
    public static readonly ABVariableBool COUPON_ADVISORS = new ABVariableBool("Coupons.Advisors.Enabled", false);
    public static readonly ABVariableInt COUPON_ADVISORS_MIN = new ABVariableInt("Coupons.Advisors.CollectRangeMin", 3);
    public static readonly ABVariableInt COUPON_ADVISORS_MAX = new ABVariableInt("Coupons.Advisors.CollectRangeMax", 3);
    /// <summary>
    /// Both coupon kinds are disabled by default. The first-coupon type further down defaults to
    /// "BOGO" even though BOGO coupons start out disabled, so the type setting has no effect until
    /// this flag is overridden.
    /// </summary>
    public static readonly ABVariableBool COUPON_AVAILABILITY_BOGO = new ABVariableBool("Coupons.CouponsEnabled.BOGO", false);
    public static readonly ABVariableBool COUPON_AVAILABILITY_DISCOUNT = new ABVariableBool("Coupons.CouponsEnabled.Discount", false);
    /// <summary>
    /// Both waits are 1.2096E+06f, which is 1209600. The keys end in WaitSeconds, so that is
    /// fourteen days. The IAP coupon wait below uses the same value under its own key.
    /// </summary>
    public static readonly ABVariableFloat COUPON_COOLDOWN_NEXT = new ABVariableFloat("Coupons.NextCouponWaitSeconds", 1.2096E+06f);
    public static readonly ABVariableFloat COUPON_COOLDOWN_INSTALL = new ABVariableFloat("Coupons.InstallWaitSeconds", 1.2096E+06f);
    public static readonly ABVariableBool COUPON_DURING_SALE = new ABVariableBool("Coupons.GrantDuringGemSale", false);
    /// <summary>
    /// Default "BOGO" is the same text as the last segment of the key Coupons.CouponsEnabled.BOGO,
    /// so a reader comparing coupon types by name will match that pair. Changing this string to
    /// anything other than a recognized type name leaves that match to the reader.
    /// </summary>
    public static readonly ABVariableString COUPON_FIRST_TYPE = new ABVariableString("Coupons.FirstCouponType", "BOGO");
    public static readonly ABVariableBool COUPON_IAP = new ABVariableBool("Coupons.IAP.Enabled", false);
    public static readonly ABVariableFloat COUPON_IAP_COOLDOWN = new ABVariableFloat("Coupons.IAP.WaitSeconds", 1.2096E+06f);
    public static readonly ABVariableBool COUPON_IAP_FIRST_PURCHASE = new ABVariableBool("Coupons.IAP.DisplayOnFirstPurchase", false);
    /// <summary>
    /// IAP coupon range of 1 to 1, a one-value range like the advisor and crate ranges, so the
    /// collected count is fixed at 1 by default.
    /// </summary>
    public static readonly ABVariableInt COUPON_IAP_MIN = new ABVariableInt("Coupons.IAP.CouponRangeMin", 1);
    public static readonly ABVariableInt COUPON_IAP_MAX = new ABVariableInt("Coupons.IAP.CouponRangeMax", 1);
    public static readonly ABVariableBool COUPON_LAYOUT_BUY = new ABVariableBool("Coupons.ShowBuyButton", false);
    /// <summary>
    /// Price-tier offsets of 0 for BOGO and 1 for discount, as integers. A negative override is
    /// accepted here, and whether it moves a tier down is left to the reader.
    /// </summary>
    public static readonly ABVariableInt COUPON_PRICE_TIER_OFFSET_BOGO = new ABVariableInt("Coupons.PricePointModifiers.BOGO", 0);
    public static readonly ABVariableInt COUPON_PRICE_TIER_OFFSET_DISCOUNT = new ABVariableInt("Coupons.PricePointModifiers.Discount", 1);
    public static readonly ABVariableInt COUPON_REQUIRED_LEVEL = new ABVariableInt("Coupons.UnlockLevel", 5);
    public static readonly ABVariableBool COUPON_REWARD_CRATES = new ABVariableBool("Coupons.Crates.Enabled", false);
    /// <summary>
    /// Crate collection range of 3 to 3, the same one-value range as the advisor coupons.
    /// </summary>
    public static readonly ABVariableInt COUPON_REWARD_CRATES_MIN = new ABVariableInt("Coupons.Crates.CollectRangeMin", 3);
    public static readonly ABVariableInt COUPON_REWARD_CRATES_MAX = new ABVariableInt("Coupons.Crates.CollectRangeMax", 3);
    /// <summary>
    /// Equal weights of 75 and 75. If a coupon type is picked in proportion to weight, each has 75
    /// / 150 = 50%. Overriding one weight to 150 would make that type 150 / 225, about 67%.
    /// </summary>
    public static readonly ABVariableInt COUPON_WEIGHT_BOGO = new ABVariableInt("Coupons.Weight.BOGO", 75);
    public static readonly ABVariableInt COUPON_WEIGHT_DISCOUNT = new ABVariableInt("Coupons.Weight.Discount", 75);
    /// <summary>
    /// Toast on 15 and off 300. These differ from most other on/off pairs in this class (120/180,
    /// 30/300), so each feature's toast timing is set on its own.
    /// </summary>
    public static readonly ABVariableFloat COUPON_TOAST_TIME_ON = new ABVariableFloat("Coupons.ToastTimeOn", 15f);
    public static readonly ABVariableFloat COUPON_TOAST_TIME_OFF = new ABVariableFloat("Coupons.ToastTimeOff", 300f);
    /// <summary>
    /// Cross-promo unlock level and toast settings. The off time is declared before the on time
    /// here, the reverse of other pairs, which has no effect on reads because each is accessed by
    /// field name.
    /// </summary>
    public static readonly ABVariableInt CROSS_PROMO_REQUIRED_LEVEL = new ABVariableInt("CrossPromo.UnlockLevel", 5);
    public static readonly ABVariableBool CROSS_PROMO_TOAST_ENABLED = new ABVariableBool("CrossPromo.ToastOn", true);
    public static readonly ABVariableFloat CROSS_PROMO_TOAST_TIME_OFF = new ABVariableFloat("CrossPromo.ToastOffTime", 180f);
    public static readonly ABVariableFloat CROSS_PROMO_TOAST_TIME_ON = new ABVariableFloat("CrossPromo.ToastOnTime", 120f);
    /// <summary>
    /// Two daily limits, both 10, as integers under separate keys.
    /// </summary>
    public static readonly ABVariableInt CURRENCY_PREMIUM_DAILY_LIMIT_LUCKY_EVENT = new ABVariableInt("CurrencyPremium.DailyLimitLukcyEvent", 10);
    public static readonly ABVariableInt CURRENCY_PREMIUM_DAILY_LIMIT_TAP = new ABVariableInt("CurrencyPremium.DailyLimitTap", 10);
    /// <summary>
    /// The call-to-action string carries formatting tags in square brackets, written as paired
    /// opening and closing markers. An override must keep every opening marker matched, or the text
    /// shown will include stray tags or carry formatting past its end.
    /// </summary>
    public static readonly ABVariableString CURRENCY_PREMIUM_SALE_CTA = new ABVariableString("GemSale.GemSaleCTA", "[067ce0][b]FREE Gems[/b][-] [051928]with any purchase![-]");
    /// <summary>
    /// Empty sale end date by default, the same empty-date case as the gacha sale end date.
    /// </summary>
    public static readonly ABVariableString CURRENCY_PREMIUM_SALE_END_DATE = new ABVariableString("GemSale.EndDate", string.Empty);
    /// <summary>
    /// New-user restriction of 604800, seven days of seconds, matching the gacha sale restriction
    /// but held under a different key.
    /// </summary>
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_NEW_USER_RESTRICTION_TIME = new ABVariableFloat("GemSale.NewUserRestrictionSeconds", 6.048E+05f);
    /// <summary>
    /// Interstitial cooldown 14400, pulse time 30, level lock 5 and warning time 900, each its own
    /// variable. 900 read as seconds is fifteen minutes.
    /// </summary>
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_INTERSTITIAL_COOLDOWN = new ABVariableFloat("GemSale.InterstitialCooldown", 1.44E+04f);
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_PULSE_TIME = new ABVariableFloat("GemSale.PulseTime", 30f);
    public static readonly ABVariableInt CURRENCY_PREMIUM_SALE_REQUIRED_LEVEL = new ABVariableInt("GemSale.LevelLock", 5);
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_WARNING_TIME = new ABVariableFloat("GemSale.WarningTime", 900f);
    /// <summary>
    /// The keys match the price-tier names used elsewhere in this class ("One" through "Six", as in
    /// SHOP_IAP_VANILLA_A), plus "Seven" and "Eight". A lookup with any other name finds no entry.
    /// A duplicate key throws during type initialization and takes down the whole class.
    /// A second string-keyed dictionary. The same mutability and missing-key rules apply as for
    /// ACHIEVEMENT_DIFFICULTY_OVERRIDE.
    /// </summary>
    public static readonly Dictionary<string, ABVariableInt> CURRENCY_PREMIUM_SALE_GIFT_AMOUNTS = new Dictionary<string, ABVariableInt>
    {
        {
            "One",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantOne", 15)
        },
        {
            "Two",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantTwo", 50)
        },
        {
            "Three",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantThree", 105)
        },
        {
            "Four",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantFour", 180)
        },
        {
            "Five",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantFive", 375)
        },
        {
            "Six",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantSix", 975)
        },
        {
            "Seven",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantSeven", 30)
        },
        {
            "Eight",
            new ABVariableInt("Shop.Extra.GiftCurrencyPremiumVariantEight", 30)
        }
    };
    /// <summary>
    /// A daily amount of 75, and an Enabled flag that defaults to false, so no subscription is
    /// offered until that key is set.
    /// </summary>
    public static readonly ABVariableInt CURRENCY_PREMIUM_SUBSCRIPTION_AMOUNT = new ABVariableInt("GemSubscription.DailyAmount", 75);
    public static readonly ABVariableBool CURRENCY_PREMIUM_SUBSCRIPTION_ENABLED = new ABVariableBool("GemSubscription.Enabled", false);
    /// <summary>
    /// 8.64E+04f is 86400. The key ends in DelaySeconds, so one day.
    /// </summary>
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SUBSCRIPTION_INTERSTITIAL_COOLDOWN = new ABVariableFloat("GemSubscription.InterstitialDelaySeconds", 8.64E+04f);
    /// <summary>
    /// "Twenty" is a price-tier name that is not a key of the One-to-Eight gift and extra
    /// dictionaries, but it does appear in SHOP_IAP_PACK_PRICE_TIER_START. So price-tier names form
    /// a wider set than those dictionaries cover, and a lookup of "Twenty" there would find
    /// nothing.
    /// </summary>
    public static readonly ABVariableString CURRENCY_PREMIUM_SUBSCRIPTION_PRICE_TIER_MAX = new ABVariableString("GemSubscription.MaxPriceTier", "Twenty");
    public static readonly ABVariableInt CURRENCY_PREMIUM_SUBSCRIPTION_REQUIRED_LEVEL = new ABVariableInt("GemSubscription.UnlockLevel", 5);
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SUBSCRIPTION_TOAST_TIME_ON = new ABVariableFloat("GemSubscription.ToastOnTime", 30f);
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SUBSCRIPTION_TOAST_TIME_OFF = new ABVariableFloat("GemSubscription.ToastOffTime", 300f);
    /// <summary>
    /// Daily gift with seven total days by default. The final-day reset flag is true, so by default
    /// the cycle starts over after day seven rather than stopping.
    /// </summary>
    public static readonly ABVariableBool DAILY_GIFT_AVAILABLE = new ABVariableBool("DailyGift.IsAvailable", true);
    public static readonly ABVariableBool DAILY_GIFT_FINAL_DAY_RESET = new ABVariableBool("DailyGift.FinalDayReset", true);
    public static readonly ABVariableInt DAILY_GIFT_TOTAL_DAYS = new ABVariableInt("DailyGift.TotalDays", 7);
    /// <summary>
    /// All debug flags default to false and both starting amounts to 0f. So by default none of
    /// these debug behaviours is on and no starting bonus is given.
    /// </summary>
    public static readonly ABVariableBool DEBUG_ALLOW_TIME_CHEATING = new ABVariableBool("Debug.AllowTimeCheating", false);
    public static readonly ABVariableBool DEBUG_GAMEPLAY_AUTOMATION = new ABVariableBool("Debug.GameplayAutomation", false);
    public static readonly ABVariableBool DEBUG_FUCNTIONAL_TESTS = new ABVariableBool("Debug.FunctionalTests", false);
    public static readonly ABVariableBool DEBUG_IS_DEVELOPER_DEVICE = new ABVariableBool("Debug.IsDeveloperDevice", false);
    public static readonly ABVariableBool DEBUG_SKIP_ASSET_BUNDLES = new ABVariableBool("Debug.SkipAssetBundles", false);
    /// <summary>
    /// Two starting values of 0f as floats. A reader that multiplies by the income multiplier gets
    /// 0 unless it treats 0 as "not set".
    /// </summary>
    public static readonly ABVariableFloat DEBUG_STARTING_CURRENCY_PREMIUM = new ABVariableFloat("Debug.StartingCurrencyPremium", 0f);
    public static readonly ABVariableFloat DEBUG_STARTING_INCOME_MULTIPLIER = new ABVariableFloat("Debug.StartingIncomeMultiplier", 0f);
    public static readonly ABVariableBool DEBUG_TOURNAMENT_LOGGING = new ABVariableBool("Debug.TournamentLogging", false);
    /// <summary>
    /// Feedback sending is allowed three failures by default. As an int, a negative override is
    /// accepted here.
    /// </summary>
    public static readonly ABVariableInt FEEDBACK_FAIL_LIMIT = new ABVariableInt("Feedback.FailLimit", 3);
    public static readonly ABVariableString FEEDBACK_RECIPIENT_EMAIL = new ABVariableString("Feedback.RecipientEmail", "support@studio.example");
    public static readonly ABVariableString FEEDBACK_SENDER_EMAIL = new ABVariableString("Feedback.SenderEmail", "feedback@studio.example");
    /// <summary>
    /// Unlike every other initializer in this file, this one reads another class: GameServer.Host.
    /// That read runs GameServer's static initialization first, if it has not already run. If it
    /// throws, ABVariables fails to initialize. GameServer.Host has to be ready before any
    /// ABVariables field is touched.
    /// </summary>
    public static readonly ABVariableString FEEDBACK_SENDER_HOST = new ABVariableString("Feedback.SenderHost", GameServer.Host);
    public static readonly ABVariableString FEEDBACK_SENDER_PASSWORD = new ABVariableString("Feedback.SenderPassword", string.Empty);
    public static readonly ABVariableInt FEEDBACK_SENDER_PORT = new ABVariableInt("Feedback.SenderPort", 587);
    public static readonly ABVariableString FEEDBACK_SENDER_USER_NAME = new ABVariableString("Feedback.SenderUserName", string.Empty);
    /// <summary>
    /// Festival type and four dates (preview, active, concluding, end) are all empty by default.
    /// Their order matches the names, but nothing here checks that the dates, once set, are in that
    /// order.
    /// </summary>
    public static readonly ABVariableString FESTIVAL_TYPE = new ABVariableString("Festivals.FestivalType", string.Empty);
    public static readonly ABVariableString FESTIVAL_DATE_PREVIEW = new ABVariableString("Festivals.DatePreview", string.Empty);
    public static readonly ABVariableString FESTIVAL_DATE_ACTIVE = new ABVariableString("Festivals.DateActive", string.Empty);
    public static readonly ABVariableString FESTIVAL_DATE_CONCLUDING = new ABVariableString("Festivals.DateConcluding", string.Empty);
    public static readonly ABVariableString FESTIVAL_DATE_END = new ABVariableString("Festivals.DateEnd", string.Empty);
    /// <summary>
    /// 1.728E+05f is 172800, two days if read as seconds. It equals the two duration fields in each
    /// FESTIVAL_KINGDOM_PARAMS entry, but each is set by its own key.
    /// </summary>
    public static readonly ABVariableFloat FESTIVAL_KINGDOM_COOLDOWN = new ABVariableFloat("Festivals.Kingdom.Cooldown", 1.728E+05f);
    public static readonly ABVariableString FESTIVAL_KINGDOM_FINAL_FESTIVAL_TYPE = new ABVariableString("Festivals.Kingdom.FinalFestival", string.Empty);
    /// <summary>
    /// Festivals need player level 9 and 2 sessions by default, as separate integers.
    /// </summary>
    public static readonly ABVariableInt FESTIVAL_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("Festivals.LevelRequirement", 9);
    public static readonly ABVariableInt FESTIVAL_SESSION_REQUIREMENT = new ABVariableInt("Festivals.SessionRequirement", 2);
    /// <summary>
    /// Video reward range of 100 to 150. Nothing here enforces min &lt;= max.
    /// </summary>
    public static readonly ABVariableInt FESTIVAL_VIDEO_REWARD_MIN = new ABVariableInt("Festivals.VideoRewardMin", 100);
    public static readonly ABVariableInt FESTIVAL_VIDEO_REWARD_MAX = new ABVariableInt("Festivals.VideoRewardMax", 150);
    /// <summary>
    /// Each string has four '|'-separated fields. The last two, 172800, equal 2 days if read as
    /// seconds, which matches FESTIVAL_KINGDOM_COOLDOWN. The array order decides which festival
    /// comes first.
    /// An array of separate ABVariableString instances, one per slot. This differs from the single
    /// ABVariableArrayString used for CROSS_PROMO_CAMPAIGN_WATERFALL.
    /// </summary>
    public static readonly ABVariableString[] FESTIVAL_KINGDOM_PARAMS = new ABVariableString[2]
    {
        new ABVariableString("Festivals.Kingdom.Festival00", "MotoCity|MotoCity_00|172800|172800"),
        new ABVariableString("Festivals.Kingdom.Festival01", "CapitalistHill|CapitalistHill_00|172800|172800")
    };
    /// <summary>
    /// The fortune wheel is off by default, with one daily video allowed when it is turned on.
    /// </summary>
    public static readonly ABVariableBool FORTUNE_WHEEL_AVAILABLE = new ABVariableBool("FortuneWheel.IsAvailable", false);
    public static readonly ABVariableInt FORTUNE_WHEEL_NUM_DAILY_VIDEOS = new ABVariableInt("FortuneWheel.MaxVideosWatches", 1);
    /// <summary>
    /// These arrays hold one element, for Earth only. Indexing them with any other world index
    /// throws IndexOutOfRangeException.
    /// One of six franchise balance arrays of ABVariableFloat. Each is a separate array object with
    /// its own length, and nothing in the declarations ties their lengths together.
    /// </summary>
    public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_COST_BASE = new ABVariableFloat[1]
    {
        new ABVariableFloat("GameBalance.EarthBusiness1InitialCost", 5f)
    };
    /// <summary>
    /// Like the other franchise balance arrays, this one has a single Earth element, so index 0 is
    /// the only valid index. The float values 23 (cost multiplier) and 5.35 (profit multiplier)
    /// pair with the base values of 5 in their neighbouring arrays.
    /// </summary>
    public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_COST_COEFFICIENT = new ABVariableFloat[1]
    {
        new ABVariableFloat("GameBalance.EarthBusinessBaseInitialCostMultiplier", 23f)
    };
    public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_INCOME_BASE = new ABVariableFloat[1]
    {
        new ABVariableFloat("GameBalance.EarthBusiness1BaseProfit", 5f)
    };
    public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_INCOME_COEFFICIENT = new ABVariableFloat[1]
    {
        new ABVariableFloat("GameBalance.EarthBusinessBaseProfitMultiplier", 5.35f)
    };
    /// <summary>
    /// Upgrade coefficient 1.13 with a decay of 0.0015. If a reader subtracts one decay step from
    /// the coefficient, 1.13 - 0.0015 = 1.1285. Both values are single-element arrays indexed by
    /// the same world slot.
    /// </summary>
    public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_UPGRADE_COEFFICIENT_BASE = new ABVariableFloat[1]
    {
        new ABVariableFloat("GameBalance.EarthBusiness1UpgradeCoefficient", 1.13f)
    };
    public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_UPGRADE_COEFFICIENT_DECAY = new ABVariableFloat[1]
    {
        new ABVariableFloat("GameBalance.EarthBusinessUpgradeCoefficientDecay", 0.0015f)
    };
    /// <summary>
    /// Index 0 is Earth, 1 is Space and 2 is Jungle, the same order as the other three-element
    /// world arrays in this class. Each string lists house costs separated by '|', starting at 0.0
    /// for the first house. Jungle has six entries while the others have seven, so code reading
    /// these must not assume a fixed count.
    /// House costs are held as strings, not floats. Readers receive text and must convert it
    /// themselves.
    /// </summary>
    public static readonly ABVariableString[] GAME_BALANCE_HOUSE_COSTS = new ABVariableString[3]
    {
        new ABVariableString("GameBalance.HouseCosts", "0.0|1.50e+6|3.75e+11|2.5e+17|1.5e+23|2.5e+28|1.0e+35"),
        new ABVariableString("GameBalance.SpaceHouseCosts", "0.0|5.00e+7|2.50e+13|1.5e+19|2.5e+25|5.0e+31|2.0e+42"),
        new ABVariableString("GameBalance.JungleHouseCosts", "0.0|2.5e+11|8.125e+22|1.05e+34|1.0e+47|2.5e+61")
    };
    /// <summary>
    /// Gold empire premium prices of 50 and 150, for the small and big ticket as the keys show. The
    /// franchise unlock is 26. Toast times are on 10 and off 180.
    /// </summary>
    public static readonly ABVariableFloat GOLD_EMPIRE_PRODUCT_PREMIUM_PRICE_ONE = new ABVariableFloat("GoldEmpire.PremiumCurrencyTicketCostSmall", 50f);
    public static readonly ABVariableFloat GOLD_EMPIRE_PRODUCT_PREMIUM_PRICE_TWO = new ABVariableFloat("GoldEmpire.PremiumCurrencyTicketCostBig", 150f);
    public static readonly ABVariableInt GOLD_EMPIRE_UNLOCK_FRANCHISE = new ABVariableInt("GoldEmpire.UnlockBusiness", 26);
    public static readonly ABVariableFloat GOLD_EMPIRE_TOAST_TIME_ON = new ABVariableFloat("GoldEmpire.ToastOnTime", 10f);
    public static readonly ABVariableFloat GOLD_EMPIRE_TOAST_TIME_OFF = new ABVariableFloat("GoldEmpire.ToastOffTime", 180f);
    /// <summary>
    /// Index 0 is the small product and index 1 is the large one, matching the
    /// PremiumCurrencyTicketCostSmall and Big prices.
    /// The gold empire product arrays mix ABVariableFloat multipliers with ABVariableString bases.
    /// A base read from here is text, not a number.
    /// </summary>
    public static readonly ABVariableFloat[] GOLD_EMPIRE_PRODUCT_PREMIUM_AMOUNT_MULTIPLIER = new ABVariableFloat[2]
    {
        new ABVariableFloat("GoldEmpire.PremiumAmountMultiplierSmall", 1.5f),
        new ABVariableFloat("GoldEmpire.PremiumAmountMultiplierLarge", 5f)
    };
    /// <summary>
    /// The base amounts are text ("100") while the multipliers in the next array are floats.
    /// Parsing "100" and multiplying by 5 gives 500. If parsing fails on an overridden value, the
    /// arithmetic cannot happen, so readers must handle bad text.
    /// </summary>
    public static readonly ABVariableString[] GOLD_EMPIRE_PRODUCT_SOFT_AMOUNT_BASE = new ABVariableString[3]
    {
        new ABVariableString("GoldEmpire.EarthSoftCurrencyTicketAmount", "100"),
        new ABVariableString("GoldEmpire.SpaceSoftCurrencyTicketAmount", "100"),
        new ABVariableString("GoldEmpire.JungleSoftCurrencyTicketAmount", "100")
    };
    public static readonly ABVariableFloat[] GOLD_EMPIRE_PRODUCT_SOFT_AMOUNT_MULTIPLIER = new ABVariableFloat[3]
    {
        new ABVariableFloat("GoldEmpire.EarthSoftCurrencyTicketMultiplier", 5f),
        new ABVariableFloat("GoldEmpire.SpaceSoftCurrencyTicketMultiplier", 5f),
        new ABVariableFloat("GoldEmpire.JungleSoftCurrencyTicketMultiplier", 5f)
    };
    /// <summary>
    /// Bases are text because they reach sizes float cannot hold. Float tops out near 3.4e+38, so
    /// "1e+38" fits only barely, and 1e+38 * 1000 would overflow to infinity in float. Double
    /// reaches about 1.8e+308 and can hold these values, as well as the house costs up to 2.5e+61
    /// above.
    /// </summary>
    public static readonly ABVariableString[] GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE = new ABVariableString[3]
    {
        new ABVariableString("GoldEmpire.EarthSoftCurrencyBaseCost", "1e+38"),
        new ABVariableString("GoldEmpire.SpaceSoftCurrencyBaseCost", "1e+08"),
        new ABVariableString("GoldEmpire.JungleSoftCurrencyBaseCost", "1e+05")
    };
    /// <summary>
    /// All three soft price multipliers are 1000. Applied to the Space base: 1e+08 * 1000 = 1e+11.
    /// </summary>
    public static readonly ABVariableFloat[] GOLD_EMPIRE_PRODUCT_SOFT_PRICE_MULTIPLIER = new ABVariableFloat[3]
    {
        new ABVariableFloat("GoldEmpire.EarthSoftCurrencyCostMultiplier", 1000f),
        new ABVariableFloat("GoldEmpire.SpaceSoftCurrencyCostMultiplier", 1000f),
        new ABVariableFloat("GoldEmpire.JungleSoftCurrencyCostMultiplier", 1000f)
    };
    /// <summary>
    /// Global interstitial settings: caching and the master enable flag default to true, and three
    /// cooldowns are 60 each. The cooldowns are independent variables that happen to share a value.
    /// </summary>
    public static readonly ABVariableBool INTERSTITIALS_CACHING_ENABLED = new ABVariableBool("Interstitials.CachingEnabled", true);
    public static readonly ABVariableFloat INTERSTITIALS_COOLDOWN_EXTERNAL = new ABVariableFloat("Interstitials.External.InterstitialCooldown", 60f);
    public static readonly ABVariableFloat INTERSTITIALS_COOLDOWN_IDLE = new ABVariableFloat("Interstitials.IdleCooldown", 60f);
    public static readonly ABVariableFloat INTERSTITIALS_COOLDOWN_POPUP = new ABVariableFloat("Interstitials.GlobalPopupCooldown", 60f);
    public static readonly ABVariableBool INTERSTITIALS_ENABLED = new ABVariableBool("Interstitials.EnableInterstitials", true);
    /// <summary>
    /// Per-placement availability flags. Every one here is true except LuckyEventTimer, whose
    /// waterfall and whitelist entries are also empty. At the defaults, that placement is the one
    /// left without content.
    /// </summary>
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_BUY_HOUSE = new ABVariableBool("Interstitials.ExternalAvailable.BuyHouse", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_GAME_START = new ABVariableBool("Interstitials.ExternalAvailable.GameStart", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_GAME_QUIT = new ABVariableBool("Interstitials.ExternalAvailable.GameQuit", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_IDLE = new ABVariableBool("Interstitials.ExternalAvailable.Idle", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_LUCKY_EVENT_AD_DECLINED = new ABVariableBool("Interstitials.ExternalAvailable.LuckyEventAdDeclined", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_LUCKY_EVENT_LUMP_SUM = new ABVariableBool("Interstitials.ExternalAvailable.LuckyEventLumpSum", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_LUCKY_EVENT_TIMER = new ABVariableBool("Interstitials.ExternalAvailable.LuckyEventTimer", false);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_OPEN_ACHIEVEMENTS = new ABVariableBool("Interstitials.ExternalAvailable.OpenAchievements", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_OPEN_STATS = new ABVariableBool("Interstitials.ExternalAvailable.OpenStats", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_ADVISOR_GACHA_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.DeclineGacha", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_CONFIRMATION_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitConfirmation", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_NOT_ENOUGH_CURRENCY_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitNotEnoughCurrency", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_PROFIT_BOOST_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitProfitBoost", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_REBUILD_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitInstantRebuild", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_ADVISOR_SELECTION_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitAdvisorSelection", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_MENU_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitMenu", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_PRESTIGE_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitBizbots", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_SETTINGS_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitSettings", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_SHOP_DISMISS = new ABVariableBool("Interstitials.ExternalAvailable.ExitShop", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SWAP_ADVISOR = new ABVariableBool("Interstitials.ExternalAvailable.SwapAdvisor", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_TOAST_HOUSE = new ABVariableBool("Interstitials.ExternalAvailable.TapHouseToast", true);
    public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_TOAST_LUCKY_EVENT = new ABVariableBool("Interstitials.ExternalAvailable.TapLuckyEventToast", true);
    /// <summary>
    /// Frequency caps of 5 within 86400, for external and global alike. If read as a count per
    /// window of seconds, that is at most five in one day. Each pair is set by two separate keys.
    /// </summary>
    public static readonly ABVariableFloat INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_TIME = new ABVariableFloat("Interstitials.External.TimedCapDuration", 8.64E+04f);
    public static readonly ABVariableInt INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_LIMIT = new ABVariableInt("Interstitials.External.TimedCap", 5);
    public static readonly ABVariableFloat INTERSTITIALS_GLOBAL_FREQUENCY_CAP_TIME = new ABVariableFloat("Interstitials.GlobalTimedCapDuration", 8.64E+04f);
    public static readonly ABVariableInt INTERSTITIALS_GLOBAL_FREQUENCY_CAP_LIMIT = new ABVariableInt("Interstitials.GlobalTimedCap", 5);
    public static readonly ABVariableBool INTERSTITIALS_REQUEST_COARSE_LOCATION = new ABVariableBool("Interstitials.RequestCoarseLocation", true);
    /// <summary>
    /// External interstitials unlock at level 12 and internal ones at 7, so by default internal
    /// ones become available five levels sooner.
    /// </summary>
    public static readonly ABVariableInt INTERSTITIALS_REQUIRED_LEVEL_EXTERNAL = new ABVariableInt("Interstitials.UnlockLevel", 12);
    public static readonly ABVariableInt INTERSTITIALS_REQUIRED_LEVEL_INTERNAL = new ABVariableInt("Interstitials.InternalUnlockLevel", 7);
    public static readonly ABVariableBool INTERSTITIALS_GAME_START_OBEY_COOLDOWN = new ABVariableBool("Interstitials.GameStartObeyCooldown", true);
    public static readonly ABVariableBool INTERSTITIALS_SHOW_TO_OFFERWALL_USERS = new ABVariableBool("Interstitials.ShowToOfferwallUser", true);
    /// <summary>
    /// A ramp multiplier of 0. A reader that multiplies by it gets zero ramp unless it treats zero
    /// as a special case.
    /// </summary>
    public static readonly ABVariableFloat INTERSTITIALS_RAMP_MULTIPLIER = new ABVariableFloat("Interstitials.External.RampMultiplier", 0f);
    /// <summary>
    /// An int, unlike the float cooldowns above, though the value 60 matches. Comparing it with a
    /// float promotes the int to float without loss at this size.
    /// </summary>
    public static readonly ABVariableInt INTERSTITIALS_MINIMUM_COOLDOWN = new ABVariableInt("Interstitials.External.MinCooldown", 60);
    /// <summary>
    /// Waterfall strings default to empty except for three placements. Those three hold popup
    /// names, either singly or as a comma-separated list. An empty waterfall means no names to walk
    /// through.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_ADVISOR_SWAP = new ABVariableString("Interstitials.Waterfall.SwapAdvisor", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_BUY_HOUSE = new ABVariableString("Interstitials.Waterfall.BuyHouse", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_GAME_START = new ABVariableString("Interstitials.Waterfall.GameStart", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_IDLE = new ABVariableString("Interstitials.Waterfall.Idle", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_LUCKY_EVENT_AD_DECLINED = new ABVariableString("Interstitials.Waterfall.LuckyEventAdDeclined", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_LUCKY_EVENT_LUMP_SUM = new ABVariableString("Interstitials.Waterfall.LuckyEventLumpSum", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_LUCKY_EVENT_TIMER = new ABVariableString("Interstitials.Waterfall.LuckyEventTimer", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_ACHIEVEMENTS_SHOW = new ABVariableString("Interstitials.Waterfall.OpenAchievements", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_ADVISOR_GACHA_DISMISS = new ABVariableString("Interstitials.Waterfall.DeclineGacha", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_CONFIRMATION_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitConfirmation", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_NOT_ENOUGH_CURRENCY_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitNotEnoughCurrency", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_PROFIT_BOOST_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitProfitBoost", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_REBUILD_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitRebuild", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_SETTINGS_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitSettings", "PopupFacebookInfo");
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_STATS_SHOW = new ABVariableString("Interstitials.Waterfall.OpenStats", string.Empty);
    /// <summary>
    /// Three popup names separated by commas with no spaces, unlike the comma-and-space list in
    /// ADVISOR_FIRST_FEW_UNLOCKED. The whitelist for the same placement,
    /// INTERSTITIALS_WHITE_LIST_SCREEN_ADVISOR_SELECTION_DISMISS, is "External," followed by these
    /// same three names.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_ADVISORS_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitAdvisorSelection", "PopupCurrencyPremiumSale,PopupStarterPack,PopupMidasTap");
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_MENU_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitMenu", "PopupFacebookInfo");
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_PRESTIGE_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitBizbots", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_SHOP_DISMISS = new ABVariableString("Interstitials.Waterfall.ExitShop", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_TOAST_HOUSE = new ABVariableString("Interstitials.Waterfall.TapHouseToast", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WATERFALL_TOAST_LUCKY_EVENT = new ABVariableString("Interstitials.Waterfall.TapLuckyEventToast", string.Empty);
    /// <summary>
    /// Seven tiers separated by '|', each a pair of numbers separated by a space, with the second
    /// larger than the first: "45 90" up to "450 600". This declaration does not say whether tier
    /// numbering starts at 0 or 1. The starting tier of 1 further down points at "75 120" if
    /// counting from 0, or at "45 90" if counting from 1.
    /// </summary>
    public static readonly ABVariableString LUCKY_EVENTS_COOLDOWN_TIERS = new ABVariableString("LuckyEvents.CooldownTiers", "45 90|75 120|120 180|180 240|240 300|300 450|450 600");
    public static readonly ABVariableInt LUCKY_EVENTS_DECLINE_LIMIT = new ABVariableInt("LuckyEvents.AdCooldown", 3);
    public static readonly ABVariableBool LUCKY_EVENTS_DOUBLING_AVAILABLE = new ABVariableBool("LuckyEvents.GemDoublingActive", false);
    public static readonly ABVariableInt LUCKY_EVENTS_DOUBLING_PRICE = new ABVariableInt("LuckyEvents.GemDoublingCost", 1);
    public static readonly ABVariableBool LUCKY_EVENTS_ENABLED = new ABVariableBool("LuckyEvents.LuckyEventsEnabled", true);
    /// <summary>
    /// Three records separated by '|', each with five comma-separated fields. The first record
    /// splits into "CurrencySoft", "Big", "120.0", "0.0" and "None". An override must keep five
    /// fields per record, in the same field order, for a positional reader to line them up.
    /// </summary>
    public static readonly ABVariableString LUCKY_EVENTS_FIRST = new ABVariableString("LuckyEvents.FirstRewards", "CurrencySoft,Big,120.0,0.0,None|MaturationIncome,Big,5.0,30.0,None|TapCrit,Big,10.0,30.0,IncentVideo");
    public static readonly ABVariableBool LUCKY_EVENTS_INCENT_ENABLED = new ABVariableBool("LuckyEvents.IncentEnabled", true);
    public static readonly ABVariableInt LUCKY_EVENTS_INCENT_REQUIRED_LEVEL = new ABVariableInt("LuckyEvents.VideoDoubleUnlockLevel", 5);
    public static readonly ABVariableInt LUCKY_EVENTS_INTRO_BUILDING = new ABVariableInt("LuckyEvents.IntroBuilding", 5);
    /// <summary>
    /// Ad cooldown range of 0 to 2. A minimum of 0 means a draw from this range can give no
    /// cooldown at all.
    /// </summary>
    public static readonly ABVariableInt LUCKY_EVENTS_INCENT_COOLDOWN_MIN = new ABVariableInt("LuckyEvents.AdCooldownMin", 0);
    public static readonly ABVariableInt LUCKY_EVENTS_INCENT_COOLDOWN_MAX = new ABVariableInt("LuckyEvents.AdCooldownMax", 2);
    public static readonly ABVariableString LUCKY_EVENTS_LOCALIZATION_KEY = new ABVariableString("LuckyEvents.LocalizationKey", "DISPLAY_NAME_LUCKY_EVENT_A");
    public static readonly ABVariableBool LUCKY_EVENTS_NON_CONVERTER = new ABVariableBool("LuckyEvents.NonConverter", false);
    public static readonly ABVariableBool LUCKY_EVENTS_POPUP_HIDE_DISMISS = new ABVariableBool("LuckyEvents.OnlyConfirmationButtonsVisible", false);
    /// <summary>
    /// The video weight falls by 5, rises by 5 per watched video, and is capped at 200. Starting
    /// from any weight, 40 rises of 5 add 200, so the cap bounds how far watching can push it.
    /// </summary>
    public static readonly ABVariableInt LUCKY_EVENTS_SHOW_VIDEO_WEIGHT_REDUCTION = new ABVariableInt("LuckyEvents.ShowVideoWeightReduction", 5);
    public static readonly ABVariableInt LUCKY_EVENTS_STARTING_COOLDOWN_TIER = new ABVariableInt("LuckyEvents.StartingCooldownLevel", 1);
    /// <summary>
    /// Toast cue timings as floats: a delay of 0.075, a visible time of 0.15 and a frequency of 1,
    /// plus an integer diameter of 16.
    /// </summary>
    public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_CUE_DELAY = new ABVariableFloat("LuckyEvents.ToastCueDelay", 0.075f);
    public static readonly ABVariableInt LUCKY_EVENTS_TOAST_CUE_DIAMETER = new ABVariableInt("LuckyEvents.ToastCueDiameter", 16);
    public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_CUE_FREQUENCY = new ABVariableFloat("LuckyEvents.ToastCueFrequency", 1f);
    public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_CUE_TIME = new ABVariableFloat("LuckyEvents.ToastCueVisibleTime", 0.15f);
    /// <summary>
    /// Interaction delay bounds of 0 (low) and 1E+09 (high). At that size a float has gaps of 64
    /// between representable values, so small adjustments to the high value are lost.
    /// </summary>
    public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_INTERACTION_DELAY_HIGH = new ABVariableFloat("LuckyEvents.ToasterInteractionDelayHigh", 1E+09f);
    public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_INTERACTION_DELAY_LOW = new ABVariableFloat("LuckyEvents.ToasterInteractionDelayLow", 0f);
    public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_TIME_MAX = new ABVariableFloat("LuckyEvents.MaxToasterTime", 120f);
    public static readonly ABVariableInt LUCKY_EVENTS_VIDEO_WATCHED_WEIGHT_INCREASE = new ABVariableInt("LuckyEvents.VideoWatchedWeightIncrease", 5);
    public static readonly ABVariableInt LUCKY_EVENTS_VIDEO_WEIGHT_MAX = new ABVariableInt("LuckyEvents.VideoWeightMax", 200);
    /// <summary>
    /// These menu and popup timings are ints, not floats like most cooldowns here: 604800, 172800,
    /// 259200 and 14400, or seven, two, three days and four hours if read as seconds. 14400 equals
    /// the 1.44E+04f float cooldowns used elsewhere.
    /// </summary>
    public static readonly ABVariableInt MENU_IAP_DELAY_TIME = new ABVariableInt("MenuContentNotifications.IAPDelayTime", 604800);
    public static readonly ABVariableInt MENU_LOW_CURRENCY_PREMIUM_AMOUNT = new ABVariableInt("MenuContentNotifications.LowGemsAmount", 10);
    public static readonly ABVariableInt MENU_OFFER_WALL_INACTIVE_TIME = new ABVariableInt("MenuContentNotifications.OfferWallInactiveTime", 172800);
    public static readonly ABVariableBool MENU_SALE_ENABLED = new ABVariableBool("MenuContentNotifications.SaleEnabled", false);
    public static readonly ABVariableInt MENU_SALE_COOLDOWN = new ABVariableInt("MenuContentNotifications.SaleCooldown", 259200);
    public static readonly ABVariableInt MIDAS_TAP_POPUP_COOLDOWN = new ABVariableInt("MidasTap.PopupCooldown", 14400);
    public static readonly ABVariableBool IS_UPDATE_AVAILABLE = new ABVariableBool("IsUpdateAvailable", false);
    public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_DYNAMIC_ENABLED = new ABVariableBool("NotEnoughCurrency.DynamicContent.Enabled", false);
    public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_CONFIRM_EXCHANGE = new ABVariableBool("NotEnoughCurrency.ConfirmExchange", true);
    /// <summary>
    /// Cost exponent 1.15 and interval 300. If the exponent is applied per interval, two intervals
    /// give 1.15 * 1.15 = 1.3225.
    /// </summary>
    public static readonly ABVariableFloat NOT_ENOUGH_CURRENCY_PRICE_EXPONENT = new ABVariableFloat("NotEnoughCurrency.CostExponent", 1.15f);
    public static readonly ABVariableFloat NOT_ENOUGH_CURRENCY_PRICE_TIME_INTERVAL = new ABVariableFloat("NotEnoughCurrency.CostTimeInterval", 300f);
    /// <summary>
    /// "Ten" is a price-tier name, the same word used in SHOP_IAP_PACK_PRICE_TIER_START. It is not
    /// a key of the One-to-Eight dictionaries.
    /// </summary>
    public static readonly ABVariableString NOT_ENOUGH_CURRENCY_PRICE_TIER_CAP = new ABVariableString("NotEnoughCurrency.PriceTierCap", "Ten");
    public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_PREMIUM_AVAILABLE = new ABVariableBool("NotEnoughCurrency.ShowNotEnoughGems", true);
    public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AVAILABLE = new ABVariableBool("NotEnoughCurrency.Video.IsAvailable", false);
    /// <summary>
    /// A video reward of 3 gems, and a shortfall of 10 as a separate integer.
    /// </summary>
    public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AMOUNT = new ABVariableInt("NotEnoughCurrency.Video.GemAmount", 3);
    public static readonly ABVariableFloat NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_COOLDOWN = new ABVariableFloat("NotEnoughCurrency.Video.IncentVideoWaitSeconds", 8.64E+04f);
    public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_REQUIRED_LEVEL = new ABVariableInt("NotEnoughCurrency.Video.UnlockLevel", 5);
    public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_SHORTFALL = new ABVariableInt("NotEnoughCurrency.Video.ShortfallAmount", 10);
    public static readonly ABVariableInt NOTIFICATIONS_CHURN_RETURN_CURRENCY_PREMIUM_REWARD = new ABVariableInt("Notifications.Push.ChurnReturnReward", 10);
    public static readonly ABVariableBool NOTIFICATIONS_COUPON_EXPIRING_A = new ABVariableBool("Notifications.CouponExpiringA", true);
    public static readonly ABVariableBool NOTIFICATIONS_COUPON_EXPIRING_B = new ABVariableBool("Notifications.CouponExpiringB", true);
    public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE = new ABVariableBool("Notifications.FreeGemReengage", false);
    public static readonly ABVariableInt NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_DAYS = new ABVariableInt("Notifications.FreeGemReengageDays", 7);
    public static readonly ABVariableInt NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_GEM_COUNT = new ABVariableInt("Notifications.FreeGemReengageGemCount", 5);
    public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SALE_EXPIRING = new ABVariableBool("Notifications.GemSaleExpiring", false);
    public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_EXPIRED = new ABVariableBool("Notifications.SubscriptionGemsExpired", true);
    public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_EXPIRING = new ABVariableBool("Notifications.SubscriptionGemsExpiring", true);
    public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_READY = new ABVariableBool("Notifications.SubscriptionGemsReady", true);
    public static readonly ABVariableInt NOTIFICATIONS_ENABLED_CURRENCY_PREMIUM_REWARD = new ABVariableInt("Notifications.Push.EnabledGemRewardAmount", 10);
    public static readonly ABVariableBool NOTIFICATIONS_FRANCHISE_AVAILABLE = new ABVariableBool("Notifications.NextBizAvailable", false);
    public static readonly ABVariableBool NOTIFICATIONS_HOUSE_AVAILABLE = new ABVariableBool("Notifications.HouseAvailable", false);
    public static readonly ABVariableBool NOTIFICATIONS_INEFFICIENT_ADVISORS = new ABVariableBool("Notifications.InefficientAdvisors", false);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_ACHIEVEMENT = new ABVariableBool("Notifications.AchievementsAvailable", true);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_ADVISOR_PURCHASE = new ABVariableBool("Notifications.LeftWithoutAdvisorPurchase", false);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_FRANCHISE = new ABVariableBool("Notifications.LeftWithoutBiz", true);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_HOUSE = new ABVariableBool("Notifications.LeftWithoutHouse", true);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_LUCKY_EVENT = new ABVariableBool("Notifications.LeftWithoutLuckyEvent", false);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_MILESTONE = new ABVariableBool("Notifications.LeftWithoutMilestone", true);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_OFFERWALL_REWARDS = new ABVariableBool("Notifications.OfferRewards", false);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_PERKS = new ABVariableBool("Notifications.LeftWithoutPerks", false);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_PRESTIGE = new ABVariableBool("Notifications.LeftWithoutPrestige", true);
    public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_PROFIT_BOOST = new ABVariableBool("Notifications.LeftWithoutProfitBoost", false);
    /// <summary>
    /// At most 10 notifications a day, at least 4 hours apart. Note that 10 notifications spaced 4
    /// hours apart need 36 hours, so with these defaults the spacing limit is reached before the
    /// daily count.
    /// </summary>
    public static readonly ABVariableInt NOTIFICATIONS_MAX_PER_DAY = new ABVariableInt("Notifications.MaxPerDay", 10);
    public static readonly ABVariableBool NOTIFICATIONS_MILESTONE_AVAILABLE = new ABVariableBool("Notifications.NextMilestoneAvailable", false);
    /// <summary>
    /// The minimum delay is a float of 35, while MinHoursBetween is an int in hours. The two are
    /// measured in different units.
    /// </summary>
    public static readonly ABVariableFloat NOTIFICATIONS_MIN_DELAY = new ABVariableFloat("Notifications.MinDelay", 35f);
    public static readonly ABVariableInt NOTIFICATIONS_MIN_HOURS_BETWEEN = new ABVariableInt("Notifications.MinHoursBetween", 4);
    public static readonly ABVariableBool NOTIFICATIONS_NEXT_ADVISOR_AVAILABLE = new ABVariableBool("Notifications.NextAdvisorAvailable", true);
    public static readonly ABVariableBool NOTIFICATIONS_OFFLINE_LUCKY_EVENT = new ABVariableBool("Notifications.OfflineLuckyEvent", false);
    public static readonly ABVariableBool NOTIFICATIONS_PRESTIGE_AVAILABLE = new ABVariableBool("Notifications.PrestigeAvailable", false);
    /// <summary>
    /// Warn times of 900 for profit boost and 1800 for each VIP notice. Read as seconds, that is
    /// fifteen and thirty minutes.
    /// </summary>
    public static readonly ABVariableFloat NOTIFICATIONS_PROFIT_BOOST_EXPIRE_WARN_TIME = new ABVariableFloat("Notifications.ProfitBoostExpireWarnTime", 900f);
    public static readonly ABVariableInt NOTIFICATIONS_SPENDING_HABITS_WINDOW = new ABVariableInt("Notifications.Push.SpendingHabitsWindow", 50);
    public static readonly ABVariableBool NOTIFICATIONS_VIP_EXPIRING = new ABVariableBool("Notifications.VIPExpiring", true);
    public static readonly ABVariableFloat NOTIFICATIONS_VIP_EXPIRING_WARN_TIME = new ABVariableFloat("Notifications.VIPExpiringWarnTime", 1800f);
    public static readonly ABVariableBool NOTIFICATIONS_VIP_EXPIRED = new ABVariableBool("Notifications.VIPExpired", true);
    public static readonly ABVariableFloat NOTIFICATIONS_VIP_EXPIRED_WARN_TIME = new ABVariableFloat("Notifications.VIPExpiredWarnTime", 1800f);
    public static readonly ABVariableInt OFFER_WALL_INTTERSTITIAL_REQUIRED_LEVEL = new ABVariableInt("OfferWall.GemsVaultInterstitalUnlockLevel", 5);
    /// <summary>
    /// The offer wall method is an integer defaulting to 1. This declaration gives no meaning to
    /// other values.
    /// </summary>
    public static readonly ABVariableInt OFFER_WALL_METHOD = new ABVariableInt("OfferWall.Method", 1);
    public static readonly ABVariableBool OFFER_WALL_SHOW_IN_MENU = new ABVariableBool("OfferWall.ShowInMenu", false);
    public static readonly ABVariableString OFFER_WALL_SUPPORT_URL = new ABVariableString("OfferWall.SupportURL", "http://tapjoy.force.com/articles/Support_Website_FAQ_Article/How-do-I-Submit-a-Tapjoy-Support-Request");
    /// <summary>
    /// The low-gems trigger is 25, the toast cooldown 600 and the IAP toast cooldown 604800. The
    /// IAP cooldown is one thousand and eight times longer.
    /// </summary>
    public static readonly ABVariableInt OFFER_WALL_TOAST_LOW_GEMS_TRIGGER = new ABVariableInt("OfferWall.LowGemsToastTrigger", 25);
    public static readonly ABVariableFloat OFFER_WALL_TOAST_COOLDOWN = new ABVariableFloat("OfferWall.ToastCooldown", 600f);
    public static readonly ABVariableFloat OFFER_WALL_TOAST_COOLDOWN_IAP = new ABVariableFloat("OfferWall.ToastCooldownIAP", 604800f);
    public static readonly ABVariableInt OFFER_WALL_TOAST_MIN_LEVEL = new ABVariableInt("OfferWall.ToastMinLevel", 5);
    public static readonly ABVariableFloat OFFER_WALL_TOAST_TIME_ON = new ABVariableFloat("OfferWall.ToastOnTime", 60f);
    public static readonly ABVariableBool OFFER_WALL_TUTORIAL_00 = new ABVariableBool("OfferWall.Tutorial", false);
    public static readonly ABVariableBool OFFER_WALL_TUTORIAL_01 = new ABVariableBool("OfferWall.TutorialFakeOfferwall", false);
    public static readonly ABVariableBool IRON_SOURCE_OFFER_WALL_ENABLED = new ABVariableBool("OfferWall.IronSource.Enabled", false);
    public static readonly ABVariableBool IRON_SOURCE_OFFER_WALL_TUTORIAL_00 = new ABVariableBool("OfferWall.IronSource.Tutorial", false);
    public static readonly ABVariableBool IRON_SOURCE_OFFER_WALL_TUTORIAL_01 = new ABVariableBool("OfferWall.IronSource.TutorialFakeOfferwall", false);
    /// <summary>
    /// A weight modification factor of 1.2 as a float. If applied twice, 1.2 * 1.2 = 1.44.
    /// </summary>
    public static readonly ABVariableFloat OFFLINE_INCOME_WEIGHT_FACTOR = new ABVariableFloat("WelcomeBack.DynamicContent.WeightModificationFactor", 1.2f);
    /// <summary>
    /// The prestige starting currency bonus is 2500, and the suggested amount is 1, as floats.
    /// </summary>
    public static readonly ABVariableFloat PRESTIGE_BONUS_CURRENCY_SOFT = new ABVariableFloat("Prestige.StartingCurrencyBonus", 2500f);
    public static readonly ABVariableBool PRESTIGE_TOAST_AVAILABLE = new ABVariableBool("Prestige.ReminderToastEnabled", false);
    public static readonly ABVariableFloat PRESTIGE_TOAST_TIME_ON = new ABVariableFloat("Prestige.ToastTimeOn", 15f);
    public static readonly ABVariableFloat PRESTIGE_TOAST_TIME_OFF = new ABVariableFloat("Prestige.ToastTimeOff", 180f);
    public static readonly ABVariableFloat PRESTIGE_SUGGESTED_AMOUNT = new ABVariableFloat("Prestige.SuggestedAmount", 1f);
    /// <summary>
    /// Index order is Earth, Space, Jungle. It must stay in step with the other per-world arrays,
    /// because the same index selects the same world in each.
    /// Same element mutability and bounds rules as the other ABVariableFloat arrays. The name is
    /// kept exactly as declared, because every reader refers to it by this identifier.
    /// </summary>
    public static readonly ABVariableFloat[] RESTIGE_MINIMUM_AMOUNT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthMinimumAmount", 15f),
        new ABVariableFloat("Prestige.SpaceMinimumAmount", 65f),
        new ABVariableFloat("Prestige.JungleMinimumAmount", 45f)
    };
    /// <summary>
    /// Index order is Earth, Space, Jungle. With the default 0.02, a bonus is 2% of the base it
    /// scales.
    /// The prestige coefficient arrays below are independent arrays. An index valid in one is not
    /// guaranteed valid in another by anything in these declarations.
    /// </summary>
    public static readonly ABVariableFloat[] PRESTIGE_CURRENCY_SOFT_COEFFICIENT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthStartingCurrencyReceivedModifier", 0.02f),
        new ABVariableFloat("Prestige.SpaceStartingCurrencyReceivedModifier", 0.02f),
        new ABVariableFloat("Prestige.JungleStartingCurrencyReceivedModifier", 0.02f)
    };
    /// <summary>
    /// Per-world multipliers of 15, 25 and 25, with exponent 12 and root 4 in the arrays that
    /// follow. If a reader takes the fourth root of a value raised to the 12th power, the net power
    /// is 12 / 4 = 3.
    /// </summary>
    public static readonly ABVariableFloat[] PRESTIGE_EARNED_COEFFICIENT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthPCMultiplier", 15f),
        new ABVariableFloat("Prestige.SpacePCMultiplier", 25f),
        new ABVariableFloat("Prestige.JunglePCMultiplier", 25f)
    };
    public static readonly ABVariableFloat[] PRESTIGE_EARNED_EXPONENT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthPCExponent", 12f),
        new ABVariableFloat("Prestige.SpacePCExponent", 12f),
        new ABVariableFloat("Prestige.JunglePCExponent", 12f)
    };
    /// <summary>
    /// All three reduction coefficients are 1, the multiplicative identity, so they leave values
    /// unchanged by default.
    /// </summary>
    public static readonly ABVariableFloat[] PRESTIGE_EARNED_REDUCTION_COEFFICIENT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthsEarnedReductionCoefficient", 1f),
        new ABVariableFloat("Prestige.SpaceEarnedReductionCoefficient", 1f),
        new ABVariableFloat("Prestige.JungleEarnedReductionCoefficient", 1f)
    };
    public static readonly ABVariableFloat[] PRESTIGE_EARNED_ROOT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthPCRoot", 4f),
        new ABVariableFloat("Prestige.SpacePCRoot", 4f),
        new ABVariableFloat("Prestige.JunglePCRoot", 4f)
    };
    /// <summary>
    /// Profit bonus per prestige point: 0.02 for Earth and 0.01 for Space and Jungle. Earth's
    /// default is twice the others, so the same count of points gives Earth double the bonus.
    /// </summary>
    public static readonly ABVariableFloat[] PRESTIGE_INCOME_COEFFICIENT = new ABVariableFloat[3]
    {
        new ABVariableFloat("Prestige.EarthProfitBonus", 0.02f),
        new ABVariableFloat("Prestige.SpaceProfitBonus", 0.01f),
        new ABVariableFloat("Prestige.JungleProfitBonus", 0.01f)
    };
    /// <summary>
    /// Interstitial cooldowns of 14400, with a trigger of 1800 seconds as the key says.
    /// </summary>
    public static readonly ABVariableFloat PROFIT_BOOST_INTERSTITIAL_COOLDOWN = new ABVariableFloat("GemBoosting.Interstitial.Cooldown", 1.44E+04f);
    public static readonly ABVariableFloat PROFIT_BOOST_INTERSTITIAL_TRIGGER = new ABVariableFloat("GemBoosting.Interstitial.TriggerSeconds", 1800f);
    public static readonly ABVariableFloat PROFIT_BOOST_INTERSTITIAL_PRODUCT_COOLDOWN = new ABVariableFloat("GemBoosting.ProductInterstitial.Cooldown", 1.44E+04f);
    /// <summary>
    /// The maximum add-time uses is 0 by default, while gem, token and video uses each allow 6. A
    /// zero cap means none are allowed until overridden.
    /// </summary>
    public static readonly ABVariableInt PROFIT_BOOST_MAX_ADDITIONS = new ABVariableInt("GemBoosting.MaxAddTimeUses", 0);
    public static readonly ABVariableInt PROFIT_BOOST_MAX_PURCHASES = new ABVariableInt("GemBoosting.MaxGemUses", 6);
    public static readonly ABVariableInt PROFIT_BOOST_MAX_TOKENS = new ABVariableInt("GemBoosting.MaxTokenUses", 6);
    public static readonly ABVariableInt PROFIT_BOOST_MAX_VIDEOS = new ABVariableInt("GemBoosting.MaxVideoUses", 6);
    public static readonly ABVariableBool PROFIT_BOOST_IS_VIDEO_ENABLED = new ABVariableBool("GemBoosting.VideoSystemEnabled", false);
    /// <summary>
    /// Index order is Earth, Space, then a third world. Each entry is a '|'-separated list of pack
    /// ids. The third entry is empty by default, so that world has no pack unless one is set
    /// remotely.
    /// An array of string variables; each element is its own ABVariableString instance.
    /// </summary>
    public static readonly ABVariableString[] PROFIT_BOOST_INTERSTITIAL_PRODUCT_PACKS = new ABVariableString[3]
    {
        new ABVariableString("GemBoosting.ProductInterstitial.PacksEarth", "CurrencyPremiumPackTierOneC|CurrencyPremiumPackTierTwoC|CurrencyPremiumPackTierThreeC|CurrencyPremiumPackTierFourC|CurrencyPremiumPackTierFiveC|CurrencyPremiumPackTierSixC"),
        new ABVariableString("GemBoosting.ProductInterstitial.PacksSpace", "CurrencyPremiumPackTierOneH|CurrencyPremiumPackTierTwoH|CurrencyPremiumPackTierThreeH|CurrencyPremiumPackTierFourH|CurrencyPremiumPackTierFiveH|CurrencyPremiumPackTierSixH"),
        new ABVariableString("GemBoosting.ProductInterstitial.Packs_C", string.Empty)
    };
    /// <summary>
    /// Rate-us needs 12 sessions, allows 10 views and has a 14400 cooldown as an int.
    /// </summary>
    public static readonly ABVariableInt RATE_US_SESSION_REQUIREMENT = new ABVariableInt("RateUs.SessionRequirement", 12);
    public static readonly ABVariableInt RATE_US_MAX_VIEWS = new ABVariableInt("RateUs.MaxRateUsViews", 10);
    public static readonly ABVariableString RATE_US_RATE_LOCALIZATION_KEY = new ABVariableString("RateUs.RateLocalizationKey", "LABEL_RATE_US");
    public static readonly ABVariableString RATE_US_FEEDBACK_LOCALIZATION_KEY = new ABVariableString("RateUs.FeedbackLocalizationKey", "LABEL_SEND_FEEDBACK");
    public static readonly ABVariableInt RATE_US_POPUP_COOLDOWN = new ABVariableInt("RateUs.PopupCooldown", 14400);
    /// <summary>
    /// Remove-ads has an interstitial cooldown of 14400 and unlocks at level 12, the same level as
    /// external interstitials.
    /// </summary>
    public static readonly ABVariableFloat REMOVE_ADS_INTERSTITIAL_COOLDOWN = new ABVariableFloat("RemoveAds.InterstitialCooldown", 1.44E+04f);
    public static readonly ABVariableInt REMOVE_ADS_REQUIRED_LEVEL = new ABVariableInt("RemoveAds.UnlockLevel", 12);
    /// <summary>
    /// Index order is Earth, Space, then a third world. Each entry names a single pack id.
    /// Same element rules as PROFIT_BOOST_INTERSTITIAL_PRODUCT_PACKS.
    /// </summary>
    public static readonly ABVariableString[] REMOVE_ADS_PACK = new ABVariableString[3]
    {
        new ABVariableString("RemoveAds.PackEarth", "CurrencyPremiumPackTierZeroPriceZeroD"),
        new ABVariableString("RemoveAds.PackSpace", "CurrencyPremiumPackTierOneD"),
        new ABVariableString("RemoveAds.Pack_C", "CurrencyPremiumPackTierOneD")
    };
    /// <summary>
    /// Both decision-tree flags default to false.
    /// </summary>
    public static readonly ABVariableBool RETENTION_DECISION_TREE_BONUS_UX = new ABVariableBool("DecisionTrees.BonusUX", false);
    public static readonly ABVariableBool RETENTION_DECISION_TREE_FORCE_NAVIGATION = new ABVariableBool("DecisionTrees.ForceNavigation", false);
    /// <summary>
    /// The key is a player level. Only level 10 has a tree by default, and its empty string means
    /// no tree is set.
    /// Keyed by int rather than string. Looking up an absent int key with the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<int, ABVariableString> RETENTION_DECISION_TREE = new Dictionary<int, ABVariableString>
    {
        {
            10,
            new ABVariableString("DecisionTrees.Level10.Tree", string.Empty)
        }
    };
    /// <summary>
    /// The key set should match RETENTION_DECISION_TREE so each tree has a version.
    /// Int-keyed like RETENTION_DECISION_TREE. The two dictionaries are separate objects, so a key
    /// present in one may be absent from the other.
    /// </summary>
    public static readonly Dictionary<int, ABVariableInt> RETENTION_DECISION_TREE_VERSIONS = new Dictionary<int, ABVariableInt>
    {
        {
            10,
            new ABVariableInt("DecisionTrees.Level10.Version", 1)
        }
    };
    /// <summary>
    /// The key set should match RETENTION_DECISION_TREE. An empty string means no versions are
    /// listed.
    /// A third int-keyed dictionary, with the same missing-key behaviour as the two above.
    /// </summary>
    public static readonly Dictionary<int, ABVariableString> RETENTION_DECISION_TREE_INVALIDATED_VERSIONS = new Dictionary<int, ABVariableString>
    {
        {
            10,
            new ABVariableString("DecisionTrees.Level10.InvalidatedVersions", string.Empty)
        }
    };
    /// <summary>
    /// The bonus string index starts at 0, an integer with no upper bound in this declaration.
    /// </summary>
    public static readonly ABVariableInt SHOP_BONUS_STRING_INDEX = new ABVariableInt("Shop.BonusStringIndex", 0);
    public static readonly ABVariableBool SHOP_FESTIVAL_PROGRESSION_AUTO_POPUP = new ABVariableBool("Shop.FestivalProgression.AutoOpenFestivalCrates", false);
    public static readonly ABVariableBool SHOP_FESTIVAL_PROGRESSION_AVAILABLE = new ABVariableBool("Shop.FestivalProgression.Enabled", false);
    /// <summary>
    /// Non-payers wait 86400 and payers 259200, one and three days if read as seconds. The pack
    /// duration is 86400.
    /// </summary>
    public static readonly ABVariableFloat SHOP_FESTIVAL_PROGRESSION_COOLDOWN_NON_PAY = new ABVariableFloat("Shop.FestivalProgression.NonPayingCooldown", 8.64E+04f);
    public static readonly ABVariableFloat SHOP_FESTIVAL_PROGRESSION_COOLDOWN_PAYER = new ABVariableFloat("Shop.FestivalProgression.PayingCooldown", 2.592E+05f);
    public static readonly ABVariableFloat SHOP_FESTIVAL_PROGRESSION_DURATION = new ABVariableFloat("Shop.FestivalProgression.PacksDuration", 8.64E+04f);
    /// <summary>
    /// The starting price point is "Twenty", the same tier name used for the subscription maximum
    /// and for tier four in SHOP_IAP_PACK_PRICE_TIER_START.
    /// </summary>
    public static readonly ABVariableString SHOP_FESTIVAL_PROGRESSION_PRICE_TIER = new ABVariableString("Shop.FestivalProgression.StartingPricePoint", "Twenty");
    /// <summary>
    /// Cycle cooldown 14400 and disable cooldown 86400. The fallback limit of 2 is an int.
    /// </summary>
    public static readonly ABVariableFloat SHOP_IAP_PACK_CYCLE_COOLDOWN = new ABVariableFloat("Shop.Packs.CycleCooldown", 1.44E+04f);
    public static readonly ABVariableFloat SHOP_IAP_PACK_DISABLE_COOLDOWN = new ABVariableFloat("Shop.Packs.DisableCooldown", 8.64E+04f);
    public static readonly ABVariableInt SHOP_IAP_PACK_REQUIRED_LEVEL = new ABVariableInt("Shop.Packs.UnlockLevel", 5);
    public static readonly ABVariableInt SHOP_IAP_PACK_TIER_FALLBACK_LIMIT = new ABVariableInt("Shop.Packs.DesiredPriceFallBackLimit", 2);
    /// <summary>
    /// Tier zero lists five variants (A to E), while tiers one to six list four (A to D). A reader
    /// must not assume four entries per tier.
    /// </summary>
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_ZERO_LINEAGE_A = new ABVariableString("Shop.Packs.TierZero", "PackTierZeroPriceZeroA|PackTierZeroPriceZeroB|PackTierZeroPriceZeroC|PackTierZeroPriceZeroD|PackTierZeroPriceZeroE");
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_ONE_LINEAGE_A = new ABVariableString("Shop.Packs.TierOne", "PackTierOneA|PackTierOneB|PackTierOneC|PackTierOneD");
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_TWO_LINEAGE_A = new ABVariableString("Shop.Packs.TierTwo", "PackTierTwoA|PackTierTwoB|PackTierTwoC|PackTierTwoD");
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_THREE_LINEAGE_A = new ABVariableString("Shop.Packs.TierThree", "PackTierThreeA|PackTierThreeB|PackTierThreeC|PackTierThreeD");
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_FOUR_LINEAGE_A = new ABVariableString("Shop.Packs.TierFour", "PackTierFourA|PackTierFourB|PackTierFourC|PackTierFourD");
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_FIVE_LINEAGE_A = new ABVariableString("Shop.Packs.TierFive", "PackTierFiveA|PackTierFiveB|PackTierFiveC|PackTierFiveD");
    public static readonly ABVariableString SHOP_IAP_PACK_TIER_SIX_LINEAGE_A = new ABVariableString("Shop.Packs.TierSix", "PackTierSixA|PackTierSixB|PackTierSixC|PackTierSixD");
    /// <summary>
    /// VanillaA and VanillaB share the same six tier names. They are two separate keys, so an
    /// override of one leaves the other at "One|Two|Three|Four|Five|Six".
    /// </summary>
    public static readonly ABVariableString SHOP_IAP_VANILLA_A = new ABVariableString("Shop.VanillaA", "One|Two|Three|Four|Five|Six");
    public static readonly ABVariableString SHOP_IAP_VANILLA_B = new ABVariableString("Shop.VanillaB", "One|Two|Three|Four|Five|Six");
    /// <summary>
    /// Latency of 86400 for non-payers and 604800 for payers, with a start of 0.3 and a delta of
    /// 0.1. If the delta is added per step, 0.3 reaches 1.0 after seven steps.
    /// </summary>
    public static readonly ABVariableFloat SHOP_LATENCY_SECONDS_NON_PAYER = new ABVariableFloat("Shop.Latency.SecondsNonPayer", 8.64E+04f);
    public static readonly ABVariableFloat SHOP_LATENCY_SECONDS_PAYER = new ABVariableFloat("Shop.Latency.SecondsPayer", 6.048E+05f);
    public static readonly ABVariableFloat SHOP_LATENCY_DELTA = new ABVariableFloat("Shop.Latency.Delta", 0.1f);
    public static readonly ABVariableFloat SHOP_LATENCY_START = new ABVariableFloat("Shop.Latency.Start", 0.3f);
    public static readonly ABVariableString SHOP_MOST_POPULAR_BANNER_PLACEMENT = new ABVariableString("Shop.MostPopularVariants", string.Empty);
    /// <summary>
    /// These toast times are ints (300 and 30), while most toast times in this class are floats.
    /// </summary>
    public static readonly ABVariableBool SHOP_TOAST_OFFER_AVAILABLE = new ABVariableBool("Shop.ToastOffer.IsAvailable", true);
    public static readonly ABVariableInt SHOP_TOAST_OFFER_REQUIRED_LEVEL = new ABVariableInt("Shop.ToastOffer.UnlockLevel", 5);
    public static readonly ABVariableInt SHOP_TOAST_OFFER_TIME_OFF = new ABVariableInt("Shop.ToastOffer.ToastOffTime", 300);
    public static readonly ABVariableBool SHOP_TOAST_PACK_STATUS_AVAILABLE = new ABVariableBool("Shop.ToastPackStatus.IsAvailable", true);
    public static readonly ABVariableInt SHOP_TOAST_PACK_STATUS_REQUIRED_LEVEL = new ABVariableInt("Shop.ToastPackStatus.UnlockLevel", 5);
    public static readonly ABVariableInt SHOP_TOAST_PACK_STATUS_TIME_ON = new ABVariableInt("Shop.ToastPackStatus.ToastOnTime", 30);
    /// <summary>
    /// Index 0 is the day jump and index 1 is the week jump, as the key names show.
    /// The shop arrays below are each readonly only at the reference level; their elements stay
    /// replaceable.
    /// </summary>
    public static readonly ABVariableInt[] SHOP_CURRENCY_SOFT_PRICE = new ABVariableInt[2]
    {
        new ABVariableInt("Shop.DayJumpGemCost", 30),
        new ABVariableInt("Shop.WeekJumpGemCost", 150)
    };
    /// <summary>
    /// Seven starting price points, indexed 0 to 6 for TierZero to TierSix. That is the same order
    /// as the seven SHOP_IAP_PACK_TIER_*_LINEAGE_A strings, so index i here belongs to tier i
    /// there.
    /// </summary>
    public static readonly ABVariableString[] SHOP_IAP_PACK_PRICE_TIER_START = new ABVariableString[7]
    {
        new ABVariableString("Shop.Packs.StartingPricePoint.TierZero", "One"),
        new ABVariableString("Shop.Packs.StartingPricePoint.TierOne", "One"),
        new ABVariableString("Shop.Packs.StartingPricePoint.TierTwo", "Five"),
        new ABVariableString("Shop.Packs.StartingPricePoint.TierThree", "Ten"),
        new ABVariableString("Shop.Packs.StartingPricePoint.TierFour", "Twenty"),
        new ABVariableString("Shop.Packs.StartingPricePoint.TierFive", "Fifty"),
        new ABVariableString("Shop.Packs.StartingPricePoint.TierSix", "Hundred")
    };
    /// <summary>
    /// Eight gem costs rising from 300 to 30000. The key numbers start at 1 and indexes at 0, so
    /// GemCost1 is index 0 and GemCost8 is index 7.
    /// </summary>
    public static readonly ABVariableInt[] SHOP_GLOBAL_PROFIT_PRICE = new ABVariableInt[8]
    {
        new ABVariableInt("Shop.GlobalProfit.GemCost1", 300),
        new ABVariableInt("Shop.GlobalProfit.GemCost2", 1000),
        new ABVariableInt("Shop.GlobalProfit.GemCost3", 2000),
        new ABVariableInt("Shop.GlobalProfit.GemCost4", 3500),
        new ABVariableInt("Shop.GlobalProfit.GemCost5", 6000),
        new ABVariableInt("Shop.GlobalProfit.GemCost6", 10000),
        new ABVariableInt("Shop.GlobalProfit.GemCost7", 20000),
        new ABVariableInt("Shop.GlobalProfit.GemCost8", 30000)
    };
    /// <summary>
    /// This and SHOP_CRATE_KEY_PRICE are parallel arrays of three, read together by index. Index 2
    /// pairs 475 keys with a price of 150. Changing the length of one without the other breaks that
    /// pairing.
    /// </summary>
    public static readonly ABVariableInt[] SHOP_CRATE_KEY_AMOUNT = new ABVariableInt[3]
    {
        new ABVariableInt("Shop.CrateKey.AmountOne", 50),
        new ABVariableInt("Shop.CrateKey.AmountTwo", 150),
        new ABVariableInt("Shop.CrateKey.AmountThree", 475)
    };
    public static readonly ABVariableInt[] SHOP_CRATE_KEY_PRICE = new ABVariableInt[3]
    {
        new ABVariableInt("Shop.CrateKey.PriceOne", 20),
        new ABVariableInt("Shop.CrateKey.PriceTwo", 50),
        new ABVariableInt("Shop.CrateKey.PriceThree", 150)
    };
    /// <summary>
    /// These are the extra premium-currency amounts for each variant, keyed like
    /// CURRENCY_PREMIUM_SALE_GIFT_AMOUNTS. Both dictionaries should list the same variant names so
    /// a lookup by name succeeds in each. "Seven" defaults to 0, so that variant grants no extra
    /// unless it is set remotely.
    /// String-keyed like the other dictionaries, with mutable entries and an indexer that throws on
    /// a missing key.
    /// </summary>
    public static readonly Dictionary<string, ABVariableInt> SHOP_EXTRA_CURRENCY_PREMIUM = new Dictionary<string, ABVariableInt>
    {
        {
            "One",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantOne", 20)
        },
        {
            "Two",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantTwo", 240)
        },
        {
            "Three",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantThree", 620)
        },
        {
            "Four",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantFour", 1290)
        },
        {
            "Five",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantFive", 3640)
        },
        {
            "Six",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantSix", 9250)
        },
        {
            "Seven",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantSeven", 0)
        },
        {
            "Eight",
            new ABVariableInt("Shop.Extra.CurrencyPremiumVariantEight", 40)
        }
    };
    /// <summary>
    /// Crate coefficients of 2.23, 1.511 and 1.506, and key requirements of 9, 99 and 199, for
    /// bronze, silver and gold.
    /// </summary>
    public static readonly ABVariableFloat SOCIAL_REWARD_CRATE_COEFFICIENT_BRONZE = new ABVariableFloat("Social.RewardCrate.BronzeCoefficient", 2.23f);
    public static readonly ABVariableFloat SOCIAL_REWARD_CRATE_COEFFICIENT_SILVER = new ABVariableFloat("Social.RewardCrate.SilverCoefficient", 1.511f);
    public static readonly ABVariableFloat SOCIAL_REWARD_CRATE_COEFFICIENT_GOLD = new ABVariableFloat("Social.RewardCrate.GoldCoefficient", 1.506f);
    public static readonly ABVariableInt SOCIAL_REWARD_CRATE_PRICE_BRONZE = new ABVariableInt("Social.RewardCrate.BronzeKeyRequirement", 9);
    public static readonly ABVariableInt SOCIAL_REWARD_CRATE_PRICE_SILVER = new ABVariableInt("Social.RewardCrate.SilverKeyRequirement", 99);
    public static readonly ABVariableInt SOCIAL_REWARD_CRATE_PRICE_GOLD = new ABVariableInt("Social.RewardCrate.GoldKeyRequirement", 199);
    /// <summary>
    /// A score preselection of 4 as a float.
    /// </summary>
    public static readonly ABVariableFloat SOCIAL_SCORE_PRESELECTION = new ABVariableFloat("Social.ScorePreselection", 4f);
    public static readonly ABVariableFloat SOCIAL_TOAST_INBOX_TIME_ON = new ABVariableFloat("Social.ToastTimeOn", 15f);
    public static readonly ABVariableFloat SOCIAL_TOAST_INBOX_TIME_OFF = new ABVariableFloat("Social.ToastTimeOff", 120f);
    public static readonly ABVariableBool SOCIAL_TUTORIAL_CRATE_KEYS_STEP = new ABVariableBool("Social.Tutorial.FreeKeysRewardStep", false);
    /// <summary>
    /// A login reward of 100 free keys. The reward-step flag above it defaults to false.
    /// </summary>
    public static readonly ABVariableInt SOCIAL_TUTORIAL_CRATE_KEYS_LOGIN = new ABVariableInt("Social.Tutorial.FreeKeysLogin", 100);
    /// <summary>
    /// Conversion times of 604800, 1209600 and 1814400, which are one, two and three times 604800.
    /// Each is set by its own key, so that ratio holds only at the defaults.
    /// </summary>
    public static readonly ABVariableFloat STARTER_PACK_CONVERSION_TIME_ONE = new ABVariableFloat("StarterPack.ConversionTimeOne", 604800f);
    public static readonly ABVariableFloat STARTER_PACK_CONVERSION_TIME_TWO = new ABVariableFloat("StarterPack.ConversionTimeTwo", 1.2096E+06f);
    public static readonly ABVariableFloat STARTER_PACK_CONVERSION_TIME_THREE = new ABVariableFloat("StarterPack.ConversionTimeThree", 1.8144E+06f);
    public static readonly ABVariableFloat STARTER_PACK_CYCLE_COOLDOWN = new ABVariableFloat("StarterPack.CycleCooldown", 604800f);
    public static readonly ABVariableFloat STARTER_PACK_TOAST_TIME_ON = new ABVariableFloat("StarterPack.ToastTimeOn", 180f);
    public static readonly ABVariableFloat STARTER_PACK_TOAST_TIME_OFF = new ABVariableFloat("StarterPack.ToastTimeOff", 120f);
    /// <summary>
    /// Up to three price reductions, and the starter pack requires level 4, one below the level 5
    /// used by many features here.
    /// </summary>
    public static readonly ABVariableInt STARTER_PACK_MAX_PRICE_REDUCTIONS = new ABVariableInt("StarterPack.MaxPriceReductions", 3);
    public static readonly ABVariableInt STARTER_PACK_REQUIRED_LEVEL = new ABVariableInt("StarterPack.RequiredLevel", 4);
    public static readonly ABVariableString STARTER_PACK_POPUP_LAYOUT = new ABVariableString("StarterPack.Popup.Layout", "Default");
    public static readonly ABVariableBool STARTER_PACK_POPUP_SHOW_BONUS_BOX = new ABVariableBool("StarterPack.Popup.ShowBonusBox", false);
    public static readonly ABVariableBool STARTER_PACK_POPUP_SHOW_TIMER = new ABVariableBool("StarterPack.Popup.ShowTimer", false);
    public static readonly ABVariableBool STARTER_PACK_POPUP_SHOW_VIP = new ABVariableBool("StarterPack.Popup.ShowVIP", false);
    public static readonly ABVariableBool STARTER_PACK_SHOW_IN_SHOP = new ABVariableBool("StarterPack.ShowInShop", false);
    /// <summary>
    /// Eight variant ids separated by '|': PriceA to PriceD for two starter pack families.
    /// </summary>
    public static readonly ABVariableString STARTER_PACK_VARIANTS = new ABVariableString("StarterPack.Variants", "StarterPackOnePriceA|StarterPackOnePriceB|StarterPackOnePriceC|StarterPackOnePriceD|StarterPackThreePriceA|StarterPackThreePriceB|StarterPackThreePriceC|StarterPackThreePriceD");
    /// <summary>
    /// A cheat count of 3 and a day threshold of 0.9 as a float.
    /// </summary>
    public static readonly ABVariableInt TIME_CHEAT_COUNT = new ABVariableInt("Time.CheatCount", 3);
    public static readonly ABVariableFloat TIME_CHEAT_DAYS = new ABVariableFloat("Time.CheatDays", 0.9f);
    /// <summary>
    /// A global toast cooldown of 10, and 1 upgrade for the house toast.
    /// </summary>
    public static readonly ABVariableFloat TOAST_GLOBAL_COOLDOWN = new ABVariableFloat("Toast.GlobalCooldownSeconds", 10f);
    public static readonly ABVariableInt TOAST_HOUSE_NUM_BUILDING_UPGRADES = new ABVariableInt("Toast.House.NumBuildingUpgrades", 1);
    /// <summary>
    /// Twelve priorities using each value from 2 to 13 once. A priority declared further down
    /// reuses 5, the same as TOAST_PRIORITY_OFFER_WALL, so at the defaults those two are tied.
    /// </summary>
    public static readonly ABVariableInt TOAST_PRIORITY_ADVISOR_GACHA_SALE = new ABVariableInt("Toast.Priority.GachaSale", 11);
    public static readonly ABVariableInt TOAST_PRIORITY_CROSS_PROMO = new ABVariableInt("Toast.Priority.CrossPromo", 7);
    public static readonly ABVariableInt TOAST_PRIORITY_CURRENCY_PREMIUM_SUBSCRIPTION = new ABVariableInt("Toast.Priority.GemSubscription", 8);
    public static readonly ABVariableInt TOAST_PRIORITY_DAILY_GIFT = new ABVariableInt("Toast.Priority.DailyGift", 13);
    public static readonly ABVariableInt TOAST_PRIORITY_MIDAS_TAP = new ABVariableInt("Toast.Priority.MidasTap", 4);
    public static readonly ABVariableInt TOAST_PRIORITY_OFFER_WALL = new ABVariableInt("Toast.Priority.OfferWall", 5);
    public static readonly ABVariableInt TOAST_PRIORITY_PRODUCT_COUPON = new ABVariableInt("Toast.Priority.IAPCoupon", 10);
    public static readonly ABVariableInt TOAST_PRIORITY_SHOP_OFFER = new ABVariableInt("Toast.Priority.ShopOffer", 2);
    public static readonly ABVariableInt TOAST_PRIORITY_SHOP_PACK_STATUS = new ABVariableInt("Toast.Priority.ShopPackStatus", 3);
    public static readonly ABVariableInt TOAST_PRIORITY_STARTER_PACK = new ABVariableInt("Toast.Priority.StarterPack", 9);
    public static readonly ABVariableInt TOAST_PRIORITY_VIP_STATUS = new ABVariableInt("Toast.Priority.VIPStatus", 12);
    public static readonly ABVariableInt TOAST_PRIORITY_VIP_VIDEO = new ABVariableInt("Toast.Priority.VIPVideo", 6);
    /// <summary>
    /// Tournaments are off by default.
    /// </summary>
    public static readonly ABVariableBool TOURNAMENTS_AVAILABLE = new ABVariableBool("Tournaments.Enabled", false);
    public static readonly ABVariableInt TUTORIAL_GREAT_JOB_COUNT = new ABVariableInt("Tutorials.GreatJobBusiness ", 2);
    /// <summary>
    /// Both tutorial strings are empty by default.
    /// </summary>
    public static readonly ABVariableString TUTORIAL_PRESTIGE_REBUILD = new ABVariableString("Tutorials.Prestige.InstantRebuild", string.Empty);
    public static readonly ABVariableString TUTORIAL_LEVEL_04 = new ABVariableString("Tutorials.Level04.ID", string.Empty);
    /// <summary>
    /// The video cache flag defaults to false. The global limit of 999 is an int.
    /// </summary>
    public static readonly ABVariableBool VIDEO_CACHING_ENABLED = new ABVariableBool("Video.CacheRequired", false);
    public static readonly ABVariableInt VIDEO_GLOBAL_LIMIT = new ABVariableInt("Video.GlobalVideoLimit", 999);
    /// <summary>
    /// Each video feature here follows the same pattern: an EnableVideo flag defaulting to false,
    /// an unlock level of 5 and a wait of 86400 seconds. Every one of them is off until its flag is
    /// set.
    /// </summary>
    public static readonly ABVariableBool VIDEO_INCENT_CURRENCY_PREMIUM_AVAILABLE = new ABVariableBool("Video.GemInterstitial.EnableVideo", false);
    public static readonly ABVariableInt VIDEO_INCENT_CURRENCY_PREMIUM_REQUIRED_LEVEL = new ABVariableInt("Video.GemInterstitial.UnlockLevel", 5);
    public static readonly ABVariableInt VIDEO_INCENT_CURRENCY_PREMIUM_AMOUNT = new ABVariableInt("Video.GemInterstitial.GemAmount", 3);
    public static readonly ABVariableFloat VIDEO_INCENT_CURRENCY_PREMIUM_COOLDOWN = new ABVariableFloat("Video.GemInterstitial.IncentVideoWaitSeconds", 8.64E+04f);
    public static readonly ABVariableBool VIDEO_OFFLINE_INCOME_AVAILABLE = new ABVariableBool("Video.WelcomeBack.EnableVideo", false);
    public static readonly ABVariableInt VIDEO_OFFLINE_INCOME_REQUIRED_LEVEL = new ABVariableInt("Video.WelcomeBack.UnlockLevel", 5);
    public static readonly ABVariableFloat VIDEO_OFFLINE_INCOME_COOLDOWN = new ABVariableFloat("Video.WelcomeBack.IncentVideoWaitSeconds", 8.64E+04f);
    public static readonly ABVariableBool VIDEO_REWARD_CRATE_AVAILABLE = new ABVariableBool("Video.RerollRewards.EnableVideo", false);
    public static readonly ABVariableInt VIDEO_REWARD_CRATE_REQUIRED_LEVEL = new ABVariableInt("Video.RerollRewards.UnlockLevel", 5);
    public static readonly ABVariableFloat VIDEO_REWARD_CRATE_COOLDOWN = new ABVariableFloat("Video.RerollRewards.IncentVideoWaitSeconds", 8.64E+04f);
    /// <summary>
    /// Three token names separated by '|'.
    /// </summary>
    public static readonly ABVariableString VIDEO_REWARD_CRATE_FORCED_EXCHANGES = new ABVariableString("Video.RerollRewards.FirstRerollRewardsEarned", "TokenGachaBronze|TokenProfitBoost|TokenPrestige");
    public static readonly ABVariableBool VIDEO_VIP_AVAILABLE = new ABVariableBool("Video.VIP.EnableVideo", false);
    public static readonly ABVariableInt VIDEO_VIP_REQUIRED_LEVEL = new ABVariableInt("Video.VIP.UnlockLevel", 5);
    public static readonly ABVariableFloat VIDEO_VIP_COOLDOWN = new ABVariableFloat("Video.VIP.IncentVideoWaitSeconds", 8.64E+04f);
    public static readonly ABVariableFloat VIDEO_VIP_TOAST_TIME_ON = new ABVariableFloat("Video.VIP.ToastTimeOn", 30f);
    public static readonly ABVariableFloat VIDEO_VIP_TOAST_TIME_OFF = new ABVariableFloat("Video.VIP.ToastTimeOff", 300f);
    // Read by game files but missing from the lists above; defaults follow their readers.
    public static readonly ABVariableFloat CURRENCY_PREMIUM_SPAWN_RATE_MULTIPLIER = new ABVariableFloat("CurrencyPremium.SpawnRateMultiplier", 1f);
    /// <summary>
    /// This flag defaults to true. The video limit is 5, video products are off, and the reward
    /// table index starts at 0.
    /// </summary>
    public static readonly ABVariableBool FEATURE_INFO_PROBABILITY = new ABVariableBool("FeatureInfo.Probability", true);
    public static readonly ABVariableInt FESTIVAL_VIDEO_LIMIT = new ABVariableInt("Festivals.VideoLimit", 5);
    public static readonly ABVariableBool FESTIVAL_VIDEO_PRODUCTS_AVAILABLE = new ABVariableBool("Festivals.VideoProductsAvailable", false);
    public static readonly ABVariableInt FORTUNE_WHEEL_REWARD_TABLE_INDEX = new ABVariableInt("FortuneWheel.RewardTableIndex", 0);
    /// <summary>
    /// Keys are RevenueChannel names; AdManager rolls a channel by these weights.
    /// </summary>
    public static readonly Dictionary<string, ABVariableInt> INTERSTITIALS_INTERNAL_CHANNEL_WEIGHTS = new Dictionary<string, ABVariableInt>
    {
        { "External", new ABVariableInt("Interstitials.Internal.ChannelWeight.External", 1) },
        { "IAP", new ABVariableInt("Interstitials.Internal.ChannelWeight.IAP", 1) },
        { "Offerwall", new ABVariableInt("Interstitials.Internal.ChannelWeight.Offerwall", 1) },
        { "Video", new ABVariableInt("Interstitials.Internal.ChannelWeight.Video", 1) },
        { "Premium", new ABVariableInt("Interstitials.Internal.ChannelWeight.Premium", 1) },
        { "Feature", new ABVariableInt("Interstitials.Internal.ChannelWeight.Feature", 1) },
        { "CrateKeys", new ABVariableInt("Interstitials.Internal.ChannelWeight.CrateKeys", 1) }
    };
    /// <summary>
    /// The internal cap is 5 per 86400, the same defaults as the external and global caps but under
    /// separate keys.
    /// </summary>
    public static readonly ABVariableInt INTERSTITIALS_INTERNAL_FREQUENCY_CAP_LIMIT = new ABVariableInt("Interstitials.Internal.TimedCap", 5);
    public static readonly ABVariableFloat INTERSTITIALS_INTERNAL_FREQUENCY_CAP_TIME = new ABVariableFloat("Interstitials.Internal.TimedCapDuration", 8.64E+04f);
    /// <summary>
    /// Keys are the price-tier names that ProductIAPCurrencyPremium.get_lpv_key returns.
    /// </summary>
    public static readonly Dictionary<string, ABVariableInt> INTERSTITIALS_INTERNAL_PRICE_POINT_WEIGHT = new Dictionary<string, ABVariableInt>
    {
        { "One", new ABVariableInt("Interstitials.Internal.PricePointWeight.One", 1) },
        { "Two", new ABVariableInt("Interstitials.Internal.PricePointWeight.Two", 1) },
        { "Three", new ABVariableInt("Interstitials.Internal.PricePointWeight.Three", 1) },
        { "Four", new ABVariableInt("Interstitials.Internal.PricePointWeight.Four", 1) },
        { "Five", new ABVariableInt("Interstitials.Internal.PricePointWeight.Five", 1) },
        { "Six", new ABVariableInt("Interstitials.Internal.PricePointWeight.Six", 1) },
        { "Eight", new ABVariableInt("Interstitials.Internal.PricePointWeight.Eight", 1) }
    };
    /// <summary>
    /// Two numbers separated by a comma, "60,120", unlike the space-separated pairs in
    /// LUCKY_EVENTS_COOLDOWN_TIERS. A reader must split on ',' and parse both parts.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_INTERNAL_RANDOM_COOLDOWN_RANGE = new ABVariableString("Interstitials.Internal.RandomCooldownRange", "60,120");
    /// <summary>
    /// White lists join the External flag and the waterfall of each placement above.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_ADVISOR_SWAP = new ABVariableString("Interstitials.WhiteList.SwapAdvisor", "External");
    /// <summary>
    /// Most whitelists hold the single name "External". Those for placements whose external flag is
    /// false, or that have no flag, are empty.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_BUY_HOUSE = new ABVariableString("Interstitials.WhiteList.BuyHouse", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_GAME_START = new ABVariableString("Interstitials.WhiteList.GameStart", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_GAME_QUIT = new ABVariableString("Interstitials.WhiteList.GameQuit", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_IDLE = new ABVariableString("Interstitials.WhiteList.Idle", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_LUCKY_EVENT_AD_DECLINED = new ABVariableString("Interstitials.WhiteList.LuckyEventAdDeclined", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_LUCKY_EVENT_LUMP_SUM = new ABVariableString("Interstitials.WhiteList.LuckyEventLumpSum", "External");
    /// <summary>
    /// Empty, matching the false external flag and the empty waterfall for the lucky event timer
    /// placement.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_LUCKY_EVENT_TIMER = new ABVariableString("Interstitials.WhiteList.LuckyEventTimer", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_OFFERWALL_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitOfferwall", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_POPUP_ADVISOR_GACHA_DISMISS = new ABVariableString("Interstitials.WhiteList.DeclineGacha", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_POPUP_CONFIRMATION_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitConfirmation", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_POPUP_NOT_ENOUGH_CURRENCY_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitNotEnoughCurrency", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_POPUP_PROFIT_BOOST_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitProfitBoost", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_POPUP_REBUILD_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitRebuild", "External");
    /// <summary>
    /// Comma-separated with no spaces: "External" followed by the three popups of
    /// INTERSTITIALS_WATERFALL_SCREEN_ADVISORS_DISMISS.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_ADVISOR_SELECTION_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitAdvisorSelection", "External,PopupCurrencyPremiumSale,PopupStarterPack,PopupMidasTap");
    /// <summary>
    /// Four more empty whitelists, for exits and a map show that have no external flag or waterfall
    /// in this class.
    /// </summary>
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_FORTUNE_WHEEL_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitFortuneWheel", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_GOLD_EMPIRE_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitGoldEmpire", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_MAP_SHOW = new ABVariableString("Interstitials.WhiteList.ShowMap", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_PRESTIGE_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitBizbots", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_REWARD_CRATES_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitRewardCrates", string.Empty);
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_SCREEN_SHOP_DISMISS = new ABVariableString("Interstitials.WhiteList.ExitShop", "External");
    public static readonly ABVariableString INTERSTITIALS_WHITE_LIST_TOAST_HOUSE = new ABVariableString("Interstitials.WhiteList.TapHouseToast", "External");
    /// <summary>
    /// A flag that defaults to false, a soft-currency unlock level of 5 and a perk preservation
    /// flag that defaults to false.
    /// </summary>
    public static readonly ABVariableBool NOTIFICATIONS_FORTUNE_WHEEL_AVAILABLE = new ABVariableBool("Notifications.FortuneWheelAvailable", false);
    public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_CURRENCY_SOFT_REQUIRED_LEVEL = new ABVariableInt("NotEnoughCurrency.CurrencySoft.UnlockLevel", 5);
    public static readonly ABVariableBool PRESTIGE_PRESERVE_PERKS = new ABVariableBool("Prestige.PreservePerks", false);
    /// <summary>
    /// Four weights, Bronze first; any other count leaves profit boosts without bonuses.
    /// </summary>
    public static readonly ABVariableString PROFIT_BOOST_BONUS_WEIGHTS = new ABVariableString("GemBoosting.BonusWeights", "50|30|15|5");
    /// <summary>
    /// The toast layout flag defaults to false.
    /// </summary>
    public static readonly ABVariableBool PROFIT_BOOST_TOAST_VIDEO_LAYOUT = new ABVariableBool("GemBoosting.ToastVideoLayout", false);
    /// <summary>
    /// Duration base 3600, increment 1800, max level 5. If each level adds one increment, level 5
    /// gives 3600 + 5 * 1800 = 12600.
    /// </summary>
    public static readonly ABVariableFloat PROFIT_BOOST_UPGRADE_DURATION_BASE = new ABVariableFloat("GemBoosting.Upgrade.DurationBase", 3600f);
    public static readonly ABVariableBool PROFIT_BOOST_UPGRADE_DURATION_ENABLED = new ABVariableBool("GemBoosting.Upgrade.DurationEnabled", true);
    public static readonly ABVariableFloat PROFIT_BOOST_UPGRADE_DURATION_INCREMENT = new ABVariableFloat("GemBoosting.Upgrade.DurationIncrement", 1800f);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_DURATION_MAX_LEVEL = new ABVariableInt("GemBoosting.Upgrade.DurationMaxLevel", 5);
    /// <summary>
    /// A price of 10 rising by 5 reaches the 30 cap after four rises (10, 15, 20, 25, 30). The
    /// multiplier upgrade prices below use the same numbers.
    /// </summary>
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_DURATION_MAX_PRICE = new ABVariableInt("GemBoosting.Upgrade.DurationMaxPrice", 30);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_DURATION_PRICE = new ABVariableInt("GemBoosting.Upgrade.DurationPrice", 10);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_DURATION_PRICE_INCREMENT = new ABVariableInt("GemBoosting.Upgrade.DurationPriceIncrement", 5);
    /// <summary>
    /// A multiplier increment of 0.5 with a max level of 5. If each level adds one increment, five
    /// levels add 2.5.
    /// </summary>
    public static readonly ABVariableFloat PROFIT_BOOST_UPGRADE_MULTIPLIER_INCREMENT = new ABVariableFloat("GemBoosting.Upgrade.MultiplierIncrement", 0.5f);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_MULTIPLIER_MAX_LEVEL = new ABVariableInt("GemBoosting.Upgrade.MultiplierMaxLevel", 5);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_MULTIPLIER_MAX_PRICE = new ABVariableInt("GemBoosting.Upgrade.MultiplierMaxPrice", 30);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_MULTIPLIER_PRICE = new ABVariableInt("GemBoosting.Upgrade.MultiplierPrice", 10);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_MULTIPLIER_PRICE_INCREMENT = new ABVariableInt("GemBoosting.Upgrade.MultiplierPriceIncrement", 5);
    /// <summary>
    /// Redirect defaults to false. The upgrade unlocks at level 5.
    /// </summary>
    public static readonly ABVariableBool PROFIT_BOOST_UPGRADE_REDIRECT = new ABVariableBool("GemBoosting.Upgrade.Redirect", false);
    public static readonly ABVariableInt PROFIT_BOOST_UPGRADE_REQUIRED_LEVEL = new ABVariableInt("GemBoosting.Upgrade.UnlockLevel", 5);
    /// <summary>
    /// Both quest weights are 1, so at the defaults a choice between these two by weight is even.
    /// </summary>
    public static readonly ABVariableInt QUEST_WEIGHT_INVITE_FRIENDS = new ABVariableInt("Quests.Weight.InviteFriends", 1);
    public static readonly ABVariableInt QUEST_WEIGHT_SPEND_CURRENCY_PREMIUM = new ABVariableInt("Quests.Weight.SpendCurrencyPremium", 1);
    /// <summary>
    /// Two day names separated by '|'. They are spelled like the System.DayOfWeek member names, so
    /// Enum.Parse of each part succeeds. A misspelled override would not.
    /// </summary>
    public static readonly ABVariableString SHOP_DOUBLE_ADVISOR_DAYS = new ABVariableString("Shop.DoubleAdvisorDays", "Saturday|Sunday");
    public static readonly ABVariableBool SHOP_ENABLE_ALL_IAP = new ABVariableBool("Shop.EnableAllIAP", false);
    /// <summary>
    /// A prestige cost of 100 as an int.
    /// </summary>
    public static readonly ABVariableInt SHOP_PRESTIGE_COST = new ABVariableInt("Shop.PrestigeCost", 100);
    /// <summary>
    /// The cooldown range is empty by default, unlike the "60,120" internal range. A reader must
    /// handle string.Empty before splitting.
    /// </summary>
    public static readonly ABVariableString SHOP_TEMPORARY_MULTIPLIERS_COOLDOWN_RANGE = new ABVariableString("Shop.TemporaryMultipliers.VideoCooldownRange", string.Empty);
    public static readonly ABVariableBool SHOP_TEMPORARY_MULTIPLIERS_ENABLED = new ABVariableBool("Shop.TemporaryMultipliers.Enabled", false);
    public static readonly ABVariableInt SHOP_TEMPORARY_MULTIPLIERS_VIDEO_LIMIT = new ABVariableInt("Shop.TemporaryMultipliers.VideoLimit", 3);
    public static readonly ABVariableBool SOCIAL_CRATE_KEY_PRODUCT_AVAILABLE = new ABVariableBool("Social.CrateKeyProductAvailable", false);
    public static readonly ABVariableBool SOCIAL_REWARD_CRATE_SHOW_RESET_TIMER = new ABVariableBool("Social.RewardCrate.ShowResetTimer", false);
    /// <summary>
    /// Daily bonus and offer wall unlock levels, both 5.
    /// </summary>
    public static readonly ABVariableInt TAPJOY_DAILY_BONUS_UNLOCK_LEVEL = new ABVariableInt("OfferWall.DailyBonusUnlockLevel", 5);
    public static readonly ABVariableInt TAPJOY_REQUIRED_LEVEL = new ABVariableInt("OfferWall.UnlockLevel", 5);
    public static readonly ABVariableInt TOAST_PRIORITY_IRON_SOURCE = new ABVariableInt("Toast.Priority.IronSource", 5);
    public static readonly ABVariableBool TOURNAMENTS_ALTERNATE_UX = new ABVariableBool("Tournaments.AlternateUX", false);
    /// <summary>
    /// Tournament days are empty by default. The alternate layout and the prompt flag are both
    /// false.
    /// </summary>
    public static readonly ABVariableString TOURNAMENTS_DAYS = new ABVariableString("Tournaments.Days", string.Empty);
    public static readonly ABVariableBool TOURNAMENTS_FACEBOOK_PROMPT = new ABVariableBool("Tournaments.FacebookPrompt", false);
    public static readonly ABVariableString TUTORIAL_LEVEL_04_REWARDS = new ABVariableString("Tutorials.Level04.Rewards", string.Empty);
    /// <summary>
    /// The video event date and type are empty by default, with a limit of 3.
    /// </summary>
    public static readonly ABVariableString VIDEO_EVENT_DATE_ACTIVE = new ABVariableString("VideoEvents.DateActive", string.Empty);
    public static readonly ABVariableInt VIDEO_EVENT_LIMIT = new ABVariableInt("VideoEvents.VideoLimit", 3);
    public static readonly ABVariableString VIDEO_EVENT_TYPE = new ABVariableString("VideoEvents.Type", string.Empty);
    /// <summary>
    /// The reward vault video defaults to false, like the other EnableVideo flags.
    /// </summary>
    public static readonly ABVariableBool VIDEO_REWARD_VAULT_AVAILABLE = new ABVariableBool("Video.RewardVault.EnableVideo", false);
}
