/// <summary>
/// Holds one static readonly array per enum type used across the game, each set once by the static
/// constructor through GameHelperTycoon.set_values. Callers read these public fields instead of
/// building the lists themselves. The runtime runs the static constructor before any static member
/// of the class is first used, so every field has been passed through set_values before any of them
/// is read. Because the fields are readonly, only this constructor can replace the array
/// references, though other code can still write into the arrays' elements.
/// </summary>
public static class EnumList
{
	/// <summary>
	/// None of these fields has an initializer, so each gets its value only from the matching
	/// set_values call in the static constructor. Adding an enum list needs both a field here and a
	/// call there, or the field stays null.
	/// </summary>
	public static readonly AdvisorRarity[] ADVISOR_RARITY;
	public static readonly AdvisorUnlockType[] ADVISOR_UNLOCK_TYPE;
	public static readonly AspectRatio[] ASPECT_RATIO;
	public static readonly AssetBundleType[] ASSET_BUNDLE_TYPE;
	public static readonly FeatureState[] FEATURE_STATE;
	public static readonly FestivalType[] FESTIVAL_TYPE;
	public static readonly FranchiseCategory[] FRANCHISE_CATEGORY;
	public static readonly FranchiseType[] FRANCHISE_TYPE;
	public static readonly IncentType[] INCENT_TYPE;
	public static readonly InterstitialPlacement[] INTERSTITIAL_PLACEMENT;
	public static readonly KingdomType[] KINGDOM_TYPE;
	public static readonly LineageType[] LINEAGE_TYPE;
	public static readonly NoticeType[] NOTICE_TYPE;
	public static readonly Percentile[] PERCENTILE;
	public static readonly PerkType[] PERK_TYPE;
	public static readonly PlayerResourceSource[] PLAYER_RESOURCE_SOURCE;
	public static readonly PlayerResourceType[] PLAYER_RESOURCE_TYPE;
	/// <summary>
	/// Nested enum types are reached through their owning type, and the field name joins the two,
	/// so PopupOfflineIncome.Variant becomes POPUP_OFFLINE_INCOME_VARIANT.
	/// </summary>
	public static readonly PopupNotEnoughCurrencyPremium.Variant[] POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT;
	public static readonly PopupNotEnoughCurrencySoft.Variant[] POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT;
	public static readonly PopupOfflineIncome.Variant[] POPUP_OFFLINE_INCOME_VARIANT;
	public static readonly PriceTier[] PRICE_TIER;
	public static readonly ProductIAPCurrencyPremium.Variant[] PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT;
	public static readonly ProductIAPSubscription.Variant[] PRODUCT_IAP_SUBSCRIPTION_VARIANT;
	/// <summary>
	/// The nested type here is ProductVariantShop, but the field is named after the owner plus
	/// VARIANT, like the other variant lists.
	/// </summary>
	public static readonly ProductShop.ProductVariantShop[] PRODUCT_SHOP_VARIANT;
	public static readonly ProductSpendingType[] PRODUCT_SPENDING_TYPE;
	public static readonly ProductTier[] PRODUCT_TIER;
	public static readonly ProfitBoostBonus.State[] PROFIT_BOOST_BONUS_STATE;
	public static readonly QuestCategory[] QUEST_CATEGORY;
	public static readonly QuestType[] QUEST_TYPE;
	public static readonly RewardSource[] REWARD_SOURCE;
	public static readonly SubTier[] SUB_TIER;
	public static readonly TierType[] TIER_TYPE;
	public static readonly VideoEventType[] VIDEO_EVENT_TYPE;

	/// <summary>
	/// A static constructor is needed because a static readonly field can be passed by ref only
	/// from inside one, and the compiler rejects the ref argument anywhere else. It runs once per
	/// application domain. If any set_values call throws, type initialization fails and every later
	/// use of EnumList raises TypeInitializationException.
	/// </summary>
	static EnumList()
	{
		// Each call passes the field by reference, with the enum type as the generic argument, so
		// the helper can assign the field itself. The calls follow the same order as the field
		// declarations, which keeps the two lists easy to check against each other.
		GameHelperTycoon.set_values<AdvisorRarity>(ref EnumList.ADVISOR_RARITY);
		GameHelperTycoon.set_values<AdvisorUnlockType>(ref EnumList.ADVISOR_UNLOCK_TYPE);
		GameHelperTycoon.set_values<AspectRatio>(ref EnumList.ASPECT_RATIO);
		GameHelperTycoon.set_values<AssetBundleType>(ref EnumList.ASSET_BUNDLE_TYPE);
		GameHelperTycoon.set_values<FeatureState>(ref EnumList.FEATURE_STATE);
		GameHelperTycoon.set_values<FestivalType>(ref EnumList.FESTIVAL_TYPE);
		GameHelperTycoon.set_values<FranchiseCategory>(ref EnumList.FRANCHISE_CATEGORY);
		GameHelperTycoon.set_values<FranchiseType>(ref EnumList.FRANCHISE_TYPE);
		GameHelperTycoon.set_values<IncentType>(ref EnumList.INCENT_TYPE);
		GameHelperTycoon.set_values<InterstitialPlacement>(ref EnumList.INTERSTITIAL_PLACEMENT);
		GameHelperTycoon.set_values<KingdomType>(ref EnumList.KINGDOM_TYPE);
		GameHelperTycoon.set_values<LineageType>(ref EnumList.LINEAGE_TYPE);
		GameHelperTycoon.set_values<NoticeType>(ref EnumList.NOTICE_TYPE);
		GameHelperTycoon.set_values<Percentile>(ref EnumList.PERCENTILE);
		GameHelperTycoon.set_values<PerkType>(ref EnumList.PERK_TYPE);
		GameHelperTycoon.set_values<PlayerResourceSource>(ref EnumList.PLAYER_RESOURCE_SOURCE);
		GameHelperTycoon.set_values<PlayerResourceType>(ref EnumList.PLAYER_RESOURCE_TYPE);
		GameHelperTycoon.set_values<PopupNotEnoughCurrencyPremium.Variant>(ref EnumList.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT);
		GameHelperTycoon.set_values<PopupNotEnoughCurrencySoft.Variant>(ref EnumList.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT);
		GameHelperTycoon.set_values<PopupOfflineIncome.Variant>(ref EnumList.POPUP_OFFLINE_INCOME_VARIANT);
		GameHelperTycoon.set_values<PriceTier>(ref EnumList.PRICE_TIER);
		GameHelperTycoon.set_values<ProductIAPCurrencyPremium.Variant>(ref EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT);
		GameHelperTycoon.set_values<ProductIAPSubscription.Variant>(ref EnumList.PRODUCT_IAP_SUBSCRIPTION_VARIANT);
		GameHelperTycoon.set_values<ProductShop.ProductVariantShop>(ref EnumList.PRODUCT_SHOP_VARIANT);
		GameHelperTycoon.set_values<ProductSpendingType>(ref EnumList.PRODUCT_SPENDING_TYPE);
		GameHelperTycoon.set_values<ProductTier>(ref EnumList.PRODUCT_TIER);
		GameHelperTycoon.set_values<ProfitBoostBonus.State>(ref EnumList.PROFIT_BOOST_BONUS_STATE);
		GameHelperTycoon.set_values<QuestCategory>(ref EnumList.QUEST_CATEGORY);
		GameHelperTycoon.set_values<QuestType>(ref EnumList.QUEST_TYPE);
		GameHelperTycoon.set_values<RewardSource>(ref EnumList.REWARD_SOURCE);
		GameHelperTycoon.set_values<SubTier>(ref EnumList.SUB_TIER);
		GameHelperTycoon.set_values<TierType>(ref EnumList.TIER_TYPE);
		// This is the last call, so once it returns all 33 fields have been passed through
		// set_values.
		GameHelperTycoon.set_values<VideoEventType>(ref EnumList.VIDEO_EVENT_TYPE);
	}
}
