/*
 * Defines string keys for game events, the named parameters those events carry and a few query
 * calls, with the expected type of each value, plus numeric tolerances for tests. EVENT_PARAMS
 * maps each ON_ event name to the parameter keys it carries. OBJECT_TYPES maps each of those keys
 * to the type its value should have, so the two tables together give every event's parameter names
 * and types. FUNCTION_CALLS maps query names to their result types. ENUM_LIST gathers a fixed set
 * of types in one array.
 */
using System;
using System.Collections.Generic;

public static class TestConst
{
    /// <summary>
    /// Parameter keys used by EVENT_PARAMS and OBJECT_TYPES. Every key listed under an event in
    /// EVENT_PARAMS also has a type in OBJECT_TYPES, so a new parameter key needs an entry in both
    /// tables.
    /// </summary>
    public const string ADVISOR = "advisor";
    public const string BUILDING = "building";
    /// <summary>
    /// Query names are keys of FUNCTION_CALLS rather than parameter keys.
    /// </summary>
    public const string GET_FUNCTIONAL_TEST_STATE = "get_ft_state";
    public const string GET_FUNCTIONAL_TEST_TIME = "get_ft_time";
    public const string FRANCHISE = "franchise";
    public const string FUNCTIONAL_TEST = "functional_test";
    public const string DELTA = "delta";
    public const string HOUSE = "house";
    /// <summary>
    /// Used only as a query name in FUNCTION_CALLS, where its result type is bool.
    /// </summary>
    public const string IS_ACTIVE = "is_active";
    public const string IS_NEW_LEVEL = "is_new_level";
    public const string IS_NEW_UNLOCK = "is_new_unlock";
    public const string IS_RESET = "is_reset";
    public const string LUCKY_EVENT = "lucky_event";
    public const string LUCKY_EVENT_TIMED_EFFECT = "lucky_event_timed_effect";
    public const string OFFER = "offer";
    public const string OFFER_ID = "offer_id";
    public const string PLAYER_RESOURCE = "player_resource";
    public const string POPUP = "popup";
    public const string PRICE = "price";
    public const string PRICE_DEFAULT = "price_default";
    public const string PRICE_SALE = "price_sale";
    public const string PRODUCT = "product";
    public const string SCREEN = "screen";
    public const string SOURCE = "source";
    public const string TAP_INFO = "tap_info";
    public const string TUTORIAL = "tutorial";
    public const string UPGRADE_INFO = "upgrade_info";
    /// <summary>
    /// Event names. Each of these twenty keys has a parameter list in EVENT_PARAMS.
    /// </summary>
    public const string ON_ADVISOR_COUNT_CHANGED = "on_advisor_count_changed";
    public const string ON_BUILDING_PURCHASE = "on_building_purchase";
    public const string ON_FUNCTIONAL_TEST_COMPLETE = "on_functional_test_complete";
    public const string ON_HOUSE_TAP = "on_house_tap";
    public const string ON_LUCKY_EVENT_ACCEPTED = "on_lucky_event_accepted";
    public const string ON_LUCKY_EVENT_AVAILABLE = "on_lucky_event_available";
    public const string ON_LUCKY_EVENT_COMPLETE = "on_lucky_event_complete";
    public const string ON_LUCKY_EVENT_EXPIRED = "on_lucky_event_expired";
    public const string ON_PLAYER_PRESTIGE_COMPLETE = "on_player_prestige_complete";
    public const string ON_PLAYER_RESOURCE_CHANGED = "on_player_resource_changed";
    public const string ON_POPUP_DISMISS = "on_popup_dismiss";
    public const string ON_POPUP_SHOW = "on_popup_show";
    public const string ON_PRODUCT_PURCHASED = "on_product_purchased";
    public const string ON_PURCHASE_FAILED = "on_purchase_failed";
    public const string ON_PURCHASE_INITIATED = "on_purchase_initiated";
    public const string ON_PURCHASE_SUCCESSFUL = "on_purchase_successful";
    public const string ON_SCREEN_DISMISS = "on_screen_dimiss";
    public const string ON_SCREEN_SHOW = "on_screen_show";
    public const string ON_TUTORIAL_DISMISS = "on_tutorial_dismiss";
    public const string ON_TUTORIAL_SHOW = "on_tutorial_show";
    /// <summary>
    /// Tolerance for comparing double values.
    /// </summary>
    public const double TOLERANCE_DOUBLE = 0.001;
    /// <summary>
    /// Allowed timing error in seconds for UnitTestManager's timing checks. For example, a 1-second
    /// wait is compared with the measured elapsed time using 0.15 as the tolerance.
    /// </summary>
    public const double TOLERANCE_TIME = 0.15;

    /// <summary>
    /// Types gathered in one array. Nested ones, such as ProductShop.ProductVariantShop, are named
    /// through their declaring class.
    /// </summary>
    public static readonly Type[] ENUM_LIST =
    {
        typeof(AdvisorRarity),
        typeof(AdvisorSource),
        typeof(AdvisorUnlockType),
        typeof(AssetBundleType),
        typeof(BuildingType),
        typeof(CouponSource),
        typeof(CouponType),
        typeof(FeatureState),
        typeof(FestivalType),
        typeof(FranchiseCategory),
        typeof(FranchiseType),
        typeof(InterstitialPlacement),
        typeof(KingdomType),
        typeof(LineageType),
        typeof(LuckyEventType),
        typeof(NotificationType),
        typeof(Percentile),
        typeof(PerkType),
        typeof(PlayerResourceType),
        typeof(PlayerResourceSource),
        typeof(PriceTier),
        typeof(ProductIAPCurrencyPremium.Variant),
        typeof(ProductIAPSubscription.Variant),
        typeof(ProductShop.ProductVariantShop),
        typeof(ProductStandardPlayerResource.Variant),
        typeof(ProductSource),
        typeof(ProductTier),
        typeof(QuestType),
        typeof(RewardSource),
        typeof(SubTier),
        typeof(TierType)
    };

    /// <summary>
    /// Maps each event name to its list of parameter keys. For example, on_player_resource_changed
    /// carries player_resource, delta and source, and OBJECT_TYPES gives their types as
    /// PlayerResource, double and string. Several events share a key, such as delta for both
    /// prestige completion and resource change.
    /// </summary>
    public static readonly Dictionary<string, List<string>> EVENT_PARAMS = new Dictionary<string, List<string>>
    {
        { ON_ADVISOR_COUNT_CHANGED, new List<string> { TestConst.ADVISOR, TestConst.IS_NEW_LEVEL, TestConst.IS_NEW_UNLOCK, TestConst.SOURCE } },
        { ON_BUILDING_PURCHASE, new List<string> { TestConst.BUILDING, TestConst.FRANCHISE, TestConst.HOUSE } },
        { ON_FUNCTIONAL_TEST_COMPLETE, new List<string> { TestConst.FUNCTIONAL_TEST } },
        { ON_HOUSE_TAP, new List<string> { TestConst.TAP_INFO } },
        { ON_LUCKY_EVENT_ACCEPTED, new List<string> { TestConst.LUCKY_EVENT } },
        { ON_LUCKY_EVENT_AVAILABLE, new List<string> { TestConst.LUCKY_EVENT } },
        { ON_LUCKY_EVENT_COMPLETE, new List<string> { TestConst.LUCKY_EVENT_TIMED_EFFECT } },
        { ON_LUCKY_EVENT_EXPIRED, new List<string> { TestConst.LUCKY_EVENT } },
        { ON_PLAYER_PRESTIGE_COMPLETE, new List<string> { TestConst.IS_RESET, TestConst.DELTA } },
        { ON_PLAYER_RESOURCE_CHANGED, new List<string> { TestConst.PLAYER_RESOURCE, TestConst.DELTA, TestConst.SOURCE } },
        { ON_POPUP_DISMISS, new List<string> { TestConst.POPUP } },
        { ON_POPUP_SHOW, new List<string> { TestConst.POPUP } },
        { ON_PRODUCT_PURCHASED, new List<string> { TestConst.PRODUCT, TestConst.SOURCE, TestConst.PRICE, TestConst.PRICE_DEFAULT, TestConst.PRICE_SALE } },
        { ON_PURCHASE_FAILED, new List<string> { TestConst.OFFER_ID } },
        { ON_PURCHASE_INITIATED, new List<string> { TestConst.OFFER_ID } },
        { ON_PURCHASE_SUCCESSFUL, new List<string> { TestConst.OFFER } },
        { ON_SCREEN_DISMISS, new List<string> { TestConst.SCREEN } },
        { ON_SCREEN_SHOW, new List<string> { TestConst.SCREEN } },
        { ON_TUTORIAL_DISMISS, new List<string> { TestConst.TUTORIAL } },
        { ON_TUTORIAL_SHOW, new List<string> { TestConst.TUTORIAL } }
    };

    /// <summary>
    /// Maps each query name to its result type. For example, get_ft_time returns a double and
    /// is_active a bool.
    /// </summary>
    public static readonly Dictionary<string, Type> FUNCTION_CALLS = new Dictionary<string, Type>
    {
        { GET_FUNCTIONAL_TEST_STATE, typeof(TestState) },
        { GET_FUNCTIONAL_TEST_TIME, typeof(double) },
        { IS_ACTIVE, typeof(bool) }
    };

    /// <summary>
    /// Maps each parameter key to its value type. The three price keys all map to
    /// PlayerResourceDelta, and source and offer_id both map to string.
    /// </summary>
    public static readonly Dictionary<string, Type> OBJECT_TYPES = new Dictionary<string, Type>
    {
        { ADVISOR, typeof(AdvisorBase) },
        { BUILDING, typeof(BuildingBase) },
        { DELTA, typeof(double) },
        { FRANCHISE, typeof(BuildingFranchise) },
        { FUNCTIONAL_TEST, typeof(FunctionalTest) },
        { HOUSE, typeof(BuildingHouse) },
        { IS_NEW_LEVEL, typeof(bool) },
        { IS_NEW_UNLOCK, typeof(bool) },
        { IS_RESET, typeof(bool) },
        { LUCKY_EVENT, typeof(LuckyEvent) },
        { LUCKY_EVENT_TIMED_EFFECT, typeof(LuckyEventTimedEffect) },
        { OFFER, typeof(IAPOffer) },
        { OFFER_ID, typeof(string) },
        { PLAYER_RESOURCE, typeof(PlayerResource) },
        { PRICE, typeof(PlayerResourceDelta) },
        { PRICE_DEFAULT, typeof(PlayerResourceDelta) },
        { PRICE_SALE, typeof(PlayerResourceDelta) },
        { POPUP, typeof(PopupBase) },
        { PRODUCT, typeof(ProductBase) },
        { SCREEN, typeof(ScreenBase) },
        { SOURCE, typeof(string) },
        { TAP_INFO, typeof(BuildingHouse.TapInfo) },
        { TUTORIAL, typeof(TutorialBase) }
    };
}
