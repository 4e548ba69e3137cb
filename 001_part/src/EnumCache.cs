/*
 * Holds one shared lookup table per key type, each mapping values of that type to strings, plus
 * two reverse tables that map strings back to InternalInterstitialType and RevenueChannel values.
 * Every table is created empty when the class is initialised and gets its contents only when setup
 * runs. setup hands each forward table to GameHelperTycoon.set_values, then builds each reverse
 * table with DictHelper.transpose_from from its forward table, which has just been filled. Callers
 * need setup to have run before any lookup, because until then every table is empty.
 */
using System.Collections.Generic;

/// <summary>
/// Static class, so there are no instances: every caller reads the same tables, and no shown code
/// clears them. Before setup runs, reading a table with the indexer throws KeyNotFoundException and
/// TryGetValue returns false, because no entries exist yet.
/// </summary>
public static class EnumCache {
    /// <summary>
    /// The readonly modifier fixes only which Dictionary each field refers to. The entries can
    /// still be changed, which is what lets setup fill these fields after they are built, and any
    /// other code can add or remove entries too.
    /// </summary>
    public static readonly Dictionary<AdvisorRarity, string> ADVISOR_RARITY = new Dictionary<AdvisorRarity, string>();
    public static readonly Dictionary<AdvisorSource, string> ADVISOR_SOURCE = new Dictionary<AdvisorSource, string>();
    public static readonly Dictionary<AdvisorUnlockType, string> ADVISOR_UNLOCK_TYPE = new Dictionary<AdvisorUnlockType, string>();
    public static readonly Dictionary<AspectRatio, string> ASPECT_RATIO = new Dictionary<AspectRatio, string>();
    public static readonly Dictionary<AssetBundleType, string> ASSET_BUNDLE_TYPE = new Dictionary<AssetBundleType, string>();
    public static readonly Dictionary<BannerAdVariant, string> BANNER_AD_VARIANT = new Dictionary<BannerAdVariant, string>();
    public static readonly Dictionary<BuildingType, string> BUILDING_TYPE = new Dictionary<BuildingType, string>();
    public static readonly Dictionary<CouponSource, string> COUPON_SOURCE = new Dictionary<CouponSource, string>();
    public static readonly Dictionary<CouponType, string> COUPON_TYPE = new Dictionary<CouponType, string>();
    public static readonly Dictionary<DecorationType, string> DECORATION_TYPE = new Dictionary<DecorationType, string>();
    public static readonly Dictionary<FeatureInfoType, string> FEATURE_INFO_TYPE = new Dictionary<FeatureInfoType, string>();
    public static readonly Dictionary<FeatureState, string> FEATURE_STATE = new Dictionary<FeatureState, string>();
    public static readonly Dictionary<FestivalType, string> FESTIVAL_TYPE = new Dictionary<FestivalType, string>();
    public static readonly Dictionary<FranchiseCategory, string> FRANCHISE_CATEGORY = new Dictionary<FranchiseCategory, string>();
    public static readonly Dictionary<FranchiseType, string> FRANCHISE_TYPE = new Dictionary<FranchiseType, string>();
    /// <summary>
    /// Forward table that setup uses as the source for INTERNAL_INTERSTITIAL_TYPE_TRANSPOSED. It is
    /// one of just two tables here with a reverse counterpart.
    /// </summary>
    public static readonly Dictionary<InternalInterstitialType, string> INTERNAL_INTERSTITIAL_TYPE = new Dictionary<InternalInterstitialType, string>();
    /// <summary>
    /// Reverse table from string to InternalInterstitialType, for turning a string back into its
    /// value. Dictionary keys are unique, so if two values in the forward table shared the same
    /// string, only one of them could appear here.
    /// </summary>
    public static readonly Dictionary<string, InternalInterstitialType> INTERNAL_INTERSTITIAL_TYPE_TRANSPOSED = new Dictionary<string, InternalInterstitialType>();
    public static readonly Dictionary<InterstitialPlacement, string> INTERSTITIAL_PLACEMENT = new Dictionary<InterstitialPlacement, string>();
    public static readonly Dictionary<InterstitialTransactionItemType, string> INTERSTITIAL_TRANSACTION_ITEM_TYPE = new Dictionary<InterstitialTransactionItemType, string>();
    public static readonly Dictionary<KingdomType, string> KINGDOM_TYPE = new Dictionary<KingdomType, string>();
    public static readonly Dictionary<LineageType, string> LINEAGE_TYPE = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LuckyEventDoubling, string> LUCKY_EVENT_DOUBLING = new Dictionary<LuckyEventDoubling, string>();
    public static readonly Dictionary<LuckyEventType, string> LUCKY_EVENT_TYPE = new Dictionary<LuckyEventType, string>();
    public static readonly Dictionary<MenuBannerInfoType, string> MENU_BANNER_INFO_TYPE = new Dictionary<MenuBannerInfoType, string>();
    public static readonly Dictionary<NotificationType, string> NOTIFICATION_TYPE = new Dictionary<NotificationType, string>();
    public static readonly Dictionary<NumberFormat, string> NUMBER_FORMAT = new Dictionary<NumberFormat, string>();
    public static readonly Dictionary<PaletteType, string> PALETTE_TYPE = new Dictionary<PaletteType, string>();
    public static readonly Dictionary<Percentile, string> PERCENTILE = new Dictionary<Percentile, string>();
    public static readonly Dictionary<PerkType, string> PERK_TYPE = new Dictionary<PerkType, string>();
    public static readonly Dictionary<PlayerResourceType, string> PLAYER_RESOURCE_TYPE = new Dictionary<PlayerResourceType, string>();
    public static readonly Dictionary<PlayerResourceSource, string> PLAYER_RESOURCE_SOURCE = new Dictionary<PlayerResourceSource, string>();
    /// <summary>
    /// Several key types are nested inside other classes, such as
    /// PopupNotEnoughCurrencyPremium.Variant. Their tables are declared and filled the same way as
    /// tables for top-level types.
    /// </summary>
    public static readonly Dictionary<PopupNotEnoughCurrencyPremium.Variant, string> POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT = new Dictionary<PopupNotEnoughCurrencyPremium.Variant, string>();
    public static readonly Dictionary<PopupNotEnoughCurrencySoft.Variant, string> POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT = new Dictionary<PopupNotEnoughCurrencySoft.Variant, string>();
    public static readonly Dictionary<PopupOfflineIncome.Variant, string> POPUP_OFFLINE_INCOME_VARIANT = new Dictionary<PopupOfflineIncome.Variant, string>();
    public static readonly Dictionary<PopupStarterPack.Variant, string> POPUP_STARTER_PACK_VARIANT = new Dictionary<PopupStarterPack.Variant, string>();
    public static readonly Dictionary<PriceStatus, string> PRICE_STATUS = new Dictionary<PriceStatus, string>();
    public static readonly Dictionary<PriceTier, string> PRICE_TIER = new Dictionary<PriceTier, string>();
    public static readonly Dictionary<ProductFestivalVideo.Variant, string> PRODUCT_FESTIVAL_VIDEO_VARIANT = new Dictionary<ProductFestivalVideo.Variant, string>();
    public static readonly Dictionary<ProductIAPCurrencyPremium.Variant, string> PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT = new Dictionary<ProductIAPCurrencyPremium.Variant, string>();
    public static readonly Dictionary<ProductIAPSubscription.Variant, string> PRODUCT_IAP_SUBSCRIPTION_VARIANT = new Dictionary<ProductIAPSubscription.Variant, string>();
    /// <summary>
    /// The key type ProductShop.ProductVariantShop breaks the Variant naming used by the other
    /// product tables, though its field is still named PRODUCT_SHOP_VARIANT.
    /// </summary>
    public static readonly Dictionary<ProductShop.ProductVariantShop, string> PRODUCT_SHOP_VARIANT = new Dictionary<ProductShop.ProductVariantShop, string>();
    public static readonly Dictionary<ProductStandardPlayerResource.Variant, string> PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT = new Dictionary<ProductStandardPlayerResource.Variant, string>();
    public static readonly Dictionary<ProductSource, string> PRODUCT_SOURCE = new Dictionary<ProductSource, string>();
    public static readonly Dictionary<ProductSpendingType, string> PRODUCT_SPENDING_TYPE = new Dictionary<ProductSpendingType, string>();
    public static readonly Dictionary<ProductTier, string> PRODUCT_TIER = new Dictionary<ProductTier, string>();
    public static readonly Dictionary<ProductVideo.Variant, string> PRODUCT_VIDEO_VARIANT = new Dictionary<ProductVideo.Variant, string>();
    public static readonly Dictionary<ProfitBoostSource, string> PROFIT_BOOST_SOURCE = new Dictionary<ProfitBoostSource, string>();
    public static readonly Dictionary<PushNotificationType, string> PUSH_NOTIFICATION_TYPE = new Dictionary<PushNotificationType, string>();
    public static readonly Dictionary<QuestCategory, string> QUEST_CATEGORY = new Dictionary<QuestCategory, string>();
    public static readonly Dictionary<QuestCompletionType, string> QUEST_COMPLETION_TYPE = new Dictionary<QuestCompletionType, string>();
    public static readonly Dictionary<QuestType, string> QUEST_TYPE = new Dictionary<QuestType, string>();
    public static readonly Dictionary<RevenueChannel, string> REVENUE_CHANNEL = new Dictionary<RevenueChannel, string>();
    /// <summary>
    /// Reverse table for RevenueChannel, filled in setup straight after REVENUE_CHANNEL. It has the
    /// same limit on repeated strings as INTERNAL_INTERSTITIAL_TYPE_TRANSPOSED.
    /// </summary>
    public static readonly Dictionary<string, RevenueChannel> REVENUE_CHANNEL_TRANSPOSED = new Dictionary<string, RevenueChannel>();
    public static readonly Dictionary<RewardSource, string> REWARD_SOURCE = new Dictionary<RewardSource, string>();
    public static readonly Dictionary<HUDBottom.ShopBannerInfoType, string> SHOP_BANNER_INFO_TYPE = new Dictionary<HUDBottom.ShopBannerInfoType, string>();
    /// <summary>
    /// Field names mostly follow their key type's name in upper case with underscores, but not
    /// always exactly. This field holds StatisticType keys under the name STATISTICS_TYPE, so find
    /// a table by its key type rather than by guessing its name.
    /// </summary>
    public static readonly Dictionary<StatisticType, string> STATISTICS_TYPE = new Dictionary<StatisticType, string>();
    public static readonly Dictionary<SubTier, string> SUB_TIER = new Dictionary<SubTier, string>();
    public static readonly Dictionary<TestState, string> TEST_STATE = new Dictionary<TestState, string>();
    public static readonly Dictionary<TierType, string> TIER_TYPE = new Dictionary<TierType, string>();
    /// <summary>
    /// Another name that differs from its key type: Toaster.Side is stored as TOAST_SIDE.
    /// </summary>
    public static readonly Dictionary<Toaster.Side, string> TOAST_SIDE = new Dictionary<Toaster.Side, string>();
    public static readonly Dictionary<UIShowSource, string> UI_SHOW_SOURCE = new Dictionary<UIShowSource, string>();
    public static readonly Dictionary<VideoEventType, string> VIDEO_EVENT_TYPE = new Dictionary<VideoEventType, string>();

    /// <summary>
    /// Fills every table in one pass. Each set_values call is given only its own table, so their
    /// order carries no dependency in this method. The one order that matters is that each
    /// transpose_from call comes after the set_values call for its source table. A second call to
    /// setup passes tables that are already filled back to set_values, so its effect depends on how
    /// set_values treats keys that already exist.
    /// </summary>
    public static void setup() {
		// The type argument names the key type whose values go into the table. A new table
		// therefore needs both a field above and a matching line here, or it stays empty.
		GameHelperTycoon.set_values<AdvisorRarity>(EnumCache.ADVISOR_RARITY);
		GameHelperTycoon.set_values<AdvisorSource>(EnumCache.ADVISOR_SOURCE);
		GameHelperTycoon.set_values<AdvisorUnlockType>(EnumCache.ADVISOR_UNLOCK_TYPE);
		GameHelperTycoon.set_values<AspectRatio>(EnumCache.ASPECT_RATIO);
		GameHelperTycoon.set_values<AssetBundleType>(EnumCache.ASSET_BUNDLE_TYPE);
		GameHelperTycoon.set_values<BannerAdVariant>(EnumCache.BANNER_AD_VARIANT);
		GameHelperTycoon.set_values<BuildingType>(EnumCache.BUILDING_TYPE);
		GameHelperTycoon.set_values<CouponSource>(EnumCache.COUPON_SOURCE);
		GameHelperTycoon.set_values<CouponType>(EnumCache.COUPON_TYPE);
		GameHelperTycoon.set_values<DecorationType>(EnumCache.DECORATION_TYPE);
		GameHelperTycoon.set_values<FeatureInfoType>(EnumCache.FEATURE_INFO_TYPE);
		GameHelperTycoon.set_values<FeatureState>(EnumCache.FEATURE_STATE);
		GameHelperTycoon.set_values<FestivalType>(EnumCache.FESTIVAL_TYPE);
		GameHelperTycoon.set_values<FranchiseCategory>(EnumCache.FRANCHISE_CATEGORY);
		GameHelperTycoon.set_values<FranchiseType>(EnumCache.FRANCHISE_TYPE);
		GameHelperTycoon.set_values<InternalInterstitialType>(EnumCache.INTERNAL_INTERSTITIAL_TYPE);
        // Must come after the set_values call above. The key and value type arguments describe the
        // forward table (the second argument), and the first argument is its reverse, built from
        // the forward table's entries. Run any earlier, there would be no entries to build from.
        DictHelper.transpose_from<InternalInterstitialType, string>(EnumCache.INTERNAL_INTERSTITIAL_TYPE_TRANSPOSED, EnumCache.INTERNAL_INTERSTITIAL_TYPE);
		GameHelperTycoon.set_values<InterstitialPlacement>(EnumCache.INTERSTITIAL_PLACEMENT);
		GameHelperTycoon.set_values<InterstitialTransactionItemType>(EnumCache.INTERSTITIAL_TRANSACTION_ITEM_TYPE);
		GameHelperTycoon.set_values<KingdomType>(EnumCache.KINGDOM_TYPE);
		GameHelperTycoon.set_values<LineageType>(EnumCache.LINEAGE_TYPE);
		GameHelperTycoon.set_values<LuckyEventDoubling>(EnumCache.LUCKY_EVENT_DOUBLING);
		GameHelperTycoon.set_values<LuckyEventType>(EnumCache.LUCKY_EVENT_TYPE);
		GameHelperTycoon.set_values<MenuBannerInfoType>(EnumCache.MENU_BANNER_INFO_TYPE);
		GameHelperTycoon.set_values<NotificationType>(EnumCache.NOTIFICATION_TYPE);
		GameHelperTycoon.set_values<NumberFormat>(EnumCache.NUMBER_FORMAT);
		GameHelperTycoon.set_values<PaletteType>(EnumCache.PALETTE_TYPE);
		GameHelperTycoon.set_values<Percentile>(EnumCache.PERCENTILE);
		GameHelperTycoon.set_values<PerkType>(EnumCache.PERK_TYPE);
		GameHelperTycoon.set_values<PlayerResourceType>(EnumCache.PLAYER_RESOURCE_TYPE);
		GameHelperTycoon.set_values<PlayerResourceSource>(EnumCache.PLAYER_RESOURCE_SOURCE);
		GameHelperTycoon.set_values<PopupNotEnoughCurrencyPremium.Variant>(EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT);
		GameHelperTycoon.set_values<PopupNotEnoughCurrencySoft.Variant>(EnumCache.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT);
		GameHelperTycoon.set_values<PopupOfflineIncome.Variant>(EnumCache.POPUP_OFFLINE_INCOME_VARIANT);
		GameHelperTycoon.set_values<PopupStarterPack.Variant>(EnumCache.POPUP_STARTER_PACK_VARIANT);
		GameHelperTycoon.set_values<PriceStatus>(EnumCache.PRICE_STATUS);
		GameHelperTycoon.set_values<PriceTier>(EnumCache.PRICE_TIER);
		GameHelperTycoon.set_values<ProductFestivalVideo.Variant>(EnumCache.PRODUCT_FESTIVAL_VIDEO_VARIANT);
		GameHelperTycoon.set_values<ProductIAPCurrencyPremium.Variant>(EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT);
		GameHelperTycoon.set_values<ProductIAPSubscription.Variant>(EnumCache.PRODUCT_IAP_SUBSCRIPTION_VARIANT);
		GameHelperTycoon.set_values<ProductShop.ProductVariantShop>(EnumCache.PRODUCT_SHOP_VARIANT);
		GameHelperTycoon.set_values<ProductStandardPlayerResource.Variant>(EnumCache.PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT);
		GameHelperTycoon.set_values<ProductSource>(EnumCache.PRODUCT_SOURCE);
		GameHelperTycoon.set_values<ProductSpendingType>(EnumCache.PRODUCT_SPENDING_TYPE);
		GameHelperTycoon.set_values<ProductTier>(EnumCache.PRODUCT_TIER);
		GameHelperTycoon.set_values<ProductVideo.Variant>(EnumCache.PRODUCT_VIDEO_VARIANT);
		GameHelperTycoon.set_values<ProfitBoostSource>(EnumCache.PROFIT_BOOST_SOURCE);
		GameHelperTycoon.set_values<PushNotificationType>(EnumCache.PUSH_NOTIFICATION_TYPE);
		GameHelperTycoon.set_values<QuestCategory>(EnumCache.QUEST_CATEGORY);
		GameHelperTycoon.set_values<QuestCompletionType>(EnumCache.QUEST_COMPLETION_TYPE);
		GameHelperTycoon.set_values<QuestType>(EnumCache.QUEST_TYPE);
		GameHelperTycoon.set_values<RevenueChannel>(EnumCache.REVENUE_CHANNEL);
        // Same rule as the interstitial reverse table: this line depends on REVENUE_CHANNEL having
        // been filled on the line above.
        DictHelper.transpose_from<RevenueChannel, string>(EnumCache.REVENUE_CHANNEL_TRANSPOSED, EnumCache.REVENUE_CHANNEL);
		GameHelperTycoon.set_values<RewardSource>(EnumCache.REWARD_SOURCE);
		// HUDBottom.ShopBannerInfoType is stored as SHOP_BANNER_INFO_TYPE, without the HUDBottom
		// prefix. Compare MENU_BANNER_INFO_TYPE, whose key type is not nested.
		GameHelperTycoon.set_values<HUDBottom.ShopBannerInfoType>(EnumCache.SHOP_BANNER_INFO_TYPE);
		GameHelperTycoon.set_values<StatisticType>(EnumCache.STATISTICS_TYPE);
		GameHelperTycoon.set_values<SubTier>(EnumCache.SUB_TIER);
		GameHelperTycoon.set_values<TestState>(EnumCache.TEST_STATE);
		GameHelperTycoon.set_values<TierType>(EnumCache.TIER_TYPE);
		GameHelperTycoon.set_values<Toaster.Side>(EnumCache.TOAST_SIDE);
		GameHelperTycoon.set_values<UIShowSource>(EnumCache.UI_SHOW_SOURCE);
		// Last table filled. When this returns, this call of setup has passed every forward field
		// declared above to set_values exactly once.
		GameHelperTycoon.set_values<VideoEventType>(EnumCache.VIDEO_EVENT_TYPE);
    }
}
