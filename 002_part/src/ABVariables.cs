using System.Collections.Generic;


public partial class ABVariables
{
	/// <summary>
	/// All fields here are static readonly, so each can be assigned only by a field initializer or
	/// a static constructor of ABVariables, in any part of this partial class. Initializers run in
	/// textual order within one file, but the order across the parts of a partial class is not
	/// specified. An initializer must not read a field from another part.
	/// </summary>
	public static readonly ABVariableString ACHIEVEMENT_REWARD_000;

	public static readonly ABVariableFloat ACHIEVEMENT_REWARD_COEFFICIENT;

	/// <summary>
	/// Readonly fixes only the dictionary reference; entries can still be added, replaced or
	/// removed at runtime. The indexer throws KeyNotFoundException for an absent key, and
	/// TryGetValue does not.
	/// </summary>
	public static readonly Dictionary<string, ABVariableInt> ACHIEVEMENT_DIFFICULTY_OVERRIDE;

	public static readonly ABVariableString ADVISOR_FIRST_FEW_UNLOCKED;

	/// <summary>
	/// The gacha, coupon and shop values below mix ABVariableInt and ABVariableFloat. Changing a
	/// field's wrapper type changes the type every reader receives.
	/// </summary>
	public static readonly ABVariableInt ADVISOR_GACHA_POOL_SIZE;

	public static readonly ABVariableInt ADVISOR_GACHA_CONSECUTIVE_ONE_STAR_PERCENT;

	public static readonly ABVariableInt ADVISOR_GACHA_CONSECUTIVE_THREE_STAR_PERCENT;

	public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_BRONZE;

	public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_SILVER;

	public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_GOLD;

	public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_BRONZE;

	public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_SILVER;

	public static readonly ABVariableInt ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_GOLD;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_OWNERSHIP_SILVER;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_OWNERSHIP_GOLD;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_SPIN_COUNT_SILVER;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_SPIN_COUNT_GOLD;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_BRONZE;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_SILVER;

	public static readonly ABVariableInt ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_GOLD;

	public static readonly ABVariableFloat ADVISOR_GACHA_TIME_SPIN_COOLDOWN;

	public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_ONE_STAR;

	public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_TWO_STAR;

	public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_LIMIT_FOUR_STAR;

	public static readonly ABVariableInt ADVISOR_GACHA_WEIGHT_LIMIT_FIVE_STAR;

	public static readonly ABVariableInt ADVISOR_CITIES_PAST_ADVISOR_AVAILABLE;

	public static readonly ABVariableFloat ADVISOR_PRODUCT_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableFloat ADVISOR_PRODUCT_LUCKY_EVENT_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableString ADVISOR_PRODUCT_LUCKY_EVENT_PACKS;

	public static readonly ABVariableFloat ADVISOR_PRODUCT_KINGDOM_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableBool ADVISOR_PRODUCT_NOTICE_AVAILABLE;

	public static readonly ABVariableInt ADVISOR_PRODUCT_NOTICE_AVAILABLE_REQUIRED_LEVEL;

	public static readonly ABVariableInt ADVISOR_SHOP_PRICE_ONE_STAR;

	public static readonly ABVariableInt ADVISOR_SHOP_PRICE_TWO_STAR;

	public static readonly ABVariableInt ADVISOR_SHOP_PRICE_THREE_STAR;

	public static readonly ABVariableInt ADVISOR_SHOP_PRICE_FOUR_STAR;

	public static readonly ABVariableFloat ADVISOR_SHOP_PRICE_COEFFICIENT;

	public static readonly ABVariableFloat ADVISOR_SPIN_PRICE_BRONZE;

	public static readonly ABVariableFloat ADVISOR_SPIN_PRICE_SILVER;

	public static readonly ABVariableFloat ADVISOR_SPIN_PRICE_GOLD;

	/// <summary>
	/// Readonly does not protect the elements: any slot can be replaced with another ABVariableInt.
	/// Indexing past the end throws IndexOutOfRangeException, so readers depend on the array length
	/// set where it is assigned.
	/// </summary>
	public static readonly ABVariableInt[] ADVISOR_PREMIUM_ONE_TO_FIVE_WEIGHTS;

	/// <summary>
	/// Same array rules as ADVISOR_PREMIUM_ONE_TO_FIVE_WEIGHTS. Elements are individually
	/// replaceable and bounds-checked at access.
	/// </summary>
	public static readonly ABVariableInt[] ADVISOR_PREMIUM_THREE_TO_FIVE_WEIGHTS;

	/// <summary>
	/// Same array rules as the premium weight arrays above.
	/// </summary>
	public static readonly ABVariableInt[] ADVISOR_SOFT_ONE_TO_FIVE_WEIGHTS;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_AUTO_DELAY_SALE;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_AUTO_DELAY_SPIN;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_AUTO_DURATION;

	public static readonly ABVariableInt ADVISOR_GACHA_SALE_AUTO_SESSION_THRESHOLD;

	public static readonly ABVariableString ADVISOR_GACHA_SALE_END_DATE;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_NEW_USER_RESTRICTION_TIME;

	public static readonly ABVariableInt ADVISOR_GACHA_SALE_REQUIRED_LEVEL;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_SPIN_PRICE_SILVER;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_SPIN_PRICE_GOLD;

	public static readonly ABVariableInt ADVISOR_GACHA_SALE_TARGETING_CUTOFF_BOTTOM;

	public static readonly ABVariableInt ADVISOR_GACHA_SALE_TARGETING_CUTOFF_TOP;

	public static readonly ABVariableBool ADVISOR_GACHA_SALE_TARGETING_SPIN_NONE;

	public static readonly ABVariableBool ADVISOR_GACHA_SALE_TARGETING_SPIN_MEDIUM;

	public static readonly ABVariableBool ADVISOR_GACHA_SALE_TARGETING_SPIN_HEAVY;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_TOAST_TIME_ON;

	public static readonly ABVariableFloat ADVISOR_GACHA_SALE_TOAST_TIME_OFF;

	public static readonly ABVariableBool ASSET_BUNDLE_REQUIREMENTS_ENABLED;

	public static readonly ABVariableString BANNER_ADS_POSITION;

	public static readonly ABVariableString BANNER_ADS_VARIANT;

	public static readonly ABVariableFloat CLOUD_SAVE_HEARTBEAT_DURATION;

	public static readonly ABVariableBool COUPON_ADVISORS;

	public static readonly ABVariableInt COUPON_ADVISORS_MIN;

	public static readonly ABVariableInt COUPON_ADVISORS_MAX;

	public static readonly ABVariableBool COUPON_AVAILABILITY_BOGO;

	public static readonly ABVariableBool COUPON_AVAILABILITY_DISCOUNT;

	public static readonly ABVariableFloat COUPON_COOLDOWN_NEXT;

	public static readonly ABVariableFloat COUPON_COOLDOWN_INSTALL;

	public static readonly ABVariableBool COUPON_DURING_SALE;

	public static readonly ABVariableString COUPON_FIRST_TYPE;

	public static readonly ABVariableBool COUPON_IAP;

	public static readonly ABVariableFloat COUPON_IAP_COOLDOWN;

	public static readonly ABVariableBool COUPON_IAP_FIRST_PURCHASE;

	public static readonly ABVariableInt COUPON_IAP_MIN;

	public static readonly ABVariableInt COUPON_IAP_MAX;

	public static readonly ABVariableBool COUPON_LAYOUT_BUY;

	public static readonly ABVariableInt COUPON_PRICE_TIER_OFFSET_BOGO;

	public static readonly ABVariableInt COUPON_PRICE_TIER_OFFSET_DISCOUNT;

	public static readonly ABVariableInt COUPON_REQUIRED_LEVEL;

	public static readonly ABVariableBool COUPON_REWARD_CRATES;

	public static readonly ABVariableInt COUPON_REWARD_CRATES_MIN;

	public static readonly ABVariableInt COUPON_REWARD_CRATES_MAX;

	public static readonly ABVariableInt COUPON_WEIGHT_BOGO;

	public static readonly ABVariableInt COUPON_WEIGHT_DISCOUNT;

	public static readonly ABVariableFloat COUPON_TOAST_TIME_ON;

	public static readonly ABVariableFloat COUPON_TOAST_TIME_OFF;

	public static readonly ABVariableInt CROSS_PROMO_REQUIRED_LEVEL;

	public static readonly ABVariableBool CROSS_PROMO_TOAST_ENABLED;

	public static readonly ABVariableFloat CROSS_PROMO_TOAST_TIME_OFF;

	public static readonly ABVariableFloat CROSS_PROMO_TOAST_TIME_ON;

	public static readonly ABVariableInt CURRENCY_PREMIUM_DAILY_LIMIT_LUCKY_EVENT;

	public static readonly ABVariableInt CURRENCY_PREMIUM_DAILY_LIMIT_TAP;

	public static readonly ABVariableString CURRENCY_PREMIUM_SALE_CTA;

	public static readonly ABVariableString CURRENCY_PREMIUM_SALE_END_DATE;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_NEW_USER_RESTRICTION_TIME;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_PULSE_TIME;

	public static readonly ABVariableInt CURRENCY_PREMIUM_SALE_REQUIRED_LEVEL;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SALE_WARNING_TIME;

	/// <summary>
	/// A second string-keyed dictionary. The same mutability and missing-key rules apply as for
	/// ACHIEVEMENT_DIFFICULTY_OVERRIDE.
	/// </summary>
	public static readonly Dictionary<string, ABVariableInt> CURRENCY_PREMIUM_SALE_GIFT_AMOUNTS;

	public static readonly ABVariableInt CURRENCY_PREMIUM_SUBSCRIPTION_AMOUNT;

	public static readonly ABVariableBool CURRENCY_PREMIUM_SUBSCRIPTION_ENABLED;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SUBSCRIPTION_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableString CURRENCY_PREMIUM_SUBSCRIPTION_PRICE_TIER_MAX;

	public static readonly ABVariableInt CURRENCY_PREMIUM_SUBSCRIPTION_REQUIRED_LEVEL;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SUBSCRIPTION_TOAST_TIME_ON;

	public static readonly ABVariableFloat CURRENCY_PREMIUM_SUBSCRIPTION_TOAST_TIME_OFF;

	public static readonly ABVariableBool DAILY_GIFT_AVAILABLE;

	public static readonly ABVariableBool DAILY_GIFT_FINAL_DAY_RESET;

	public static readonly ABVariableInt DAILY_GIFT_TOTAL_DAYS;

	public static readonly ABVariableBool DEBUG_ALLOW_TIME_CHEATING;

	public static readonly ABVariableBool DEBUG_GAMEPLAY_AUTOMATION;

	public static readonly ABVariableBool DEBUG_FUCNTIONAL_TESTS;

	public static readonly ABVariableBool DEBUG_IS_DEVELOPER_DEVICE;

	public static readonly ABVariableBool DEBUG_SKIP_ASSET_BUNDLES;

	public static readonly ABVariableFloat DEBUG_STARTING_CURRENCY_PREMIUM;

	public static readonly ABVariableFloat DEBUG_STARTING_INCOME_MULTIPLIER;

	public static readonly ABVariableBool DEBUG_TOURNAMENT_LOGGING;

	public static readonly ABVariableInt FEEDBACK_FAIL_LIMIT;

	public static readonly ABVariableString FEEDBACK_RECIPIENT_EMAIL;

	public static readonly ABVariableString FEEDBACK_SENDER_EMAIL;

	public static readonly ABVariableString FEEDBACK_SENDER_HOST;

	public static readonly ABVariableString FEEDBACK_SENDER_PASSWORD;

	public static readonly ABVariableInt FEEDBACK_SENDER_PORT;

	public static readonly ABVariableString FEEDBACK_SENDER_USER_NAME;

	public static readonly ABVariableString FESTIVAL_TYPE;

	public static readonly ABVariableString FESTIVAL_DATE_PREVIEW;

	public static readonly ABVariableString FESTIVAL_DATE_ACTIVE;

	public static readonly ABVariableString FESTIVAL_DATE_CONCLUDING;

	public static readonly ABVariableString FESTIVAL_DATE_END;

	public static readonly ABVariableFloat FESTIVAL_KINGDOM_COOLDOWN;

	public static readonly ABVariableString FESTIVAL_KINGDOM_FINAL_FESTIVAL_TYPE;

	public static readonly ABVariableInt FESTIVAL_PLAYER_LEVEL_REQUIREMENT;

	public static readonly ABVariableInt FESTIVAL_SESSION_REQUIREMENT;

	public static readonly ABVariableInt FESTIVAL_VIDEO_REWARD_MIN;

	public static readonly ABVariableInt FESTIVAL_VIDEO_REWARD_MAX;

	/// <summary>
	/// An array of separate ABVariableString instances, one per slot. This differs from the single
	/// ABVariableArrayString used for CROSS_PROMO_CAMPAIGN_WATERFALL.
	/// </summary>
	public static readonly ABVariableString[] FESTIVAL_KINGDOM_PARAMS;

	public static readonly ABVariableBool FORTUNE_WHEEL_AVAILABLE;

	public static readonly ABVariableInt FORTUNE_WHEEL_NUM_DAILY_VIDEOS;

	/// <summary>
	/// One of six franchise balance arrays of ABVariableFloat. Each is a separate array object with
	/// its own length, and nothing in the declarations ties their lengths together.
	/// </summary>
	public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_COST_BASE;

	public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_COST_COEFFICIENT;

	public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_INCOME_BASE;

	public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_INCOME_COEFFICIENT;

	public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_UPGRADE_COEFFICIENT_BASE;

	public static readonly ABVariableFloat[] GAME_BALANCE_FRANCHISE_UPGRADE_COEFFICIENT_DECAY;

	/// <summary>
	/// House costs are held as strings, not floats. Readers receive text and must convert it
	/// themselves.
	/// </summary>
	public static readonly ABVariableString[] GAME_BALANCE_HOUSE_COSTS;

	public static readonly ABVariableFloat GOLD_EMPIRE_PRODUCT_PREMIUM_PRICE_ONE;

	public static readonly ABVariableFloat GOLD_EMPIRE_PRODUCT_PREMIUM_PRICE_TWO;

	public static readonly ABVariableInt GOLD_EMPIRE_UNLOCK_FRANCHISE;

	public static readonly ABVariableFloat GOLD_EMPIRE_TOAST_TIME_ON;

	public static readonly ABVariableFloat GOLD_EMPIRE_TOAST_TIME_OFF;

	/// <summary>
	/// The gold empire product arrays mix ABVariableFloat multipliers with ABVariableString bases.
	/// A base read from here is text, not a number.
	/// </summary>
	public static readonly ABVariableFloat[] GOLD_EMPIRE_PRODUCT_PREMIUM_AMOUNT_MULTIPLIER;

	public static readonly ABVariableString[] GOLD_EMPIRE_PRODUCT_SOFT_AMOUNT_BASE;

	public static readonly ABVariableFloat[] GOLD_EMPIRE_PRODUCT_SOFT_AMOUNT_MULTIPLIER;

	public static readonly ABVariableString[] GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE;

	public static readonly ABVariableFloat[] GOLD_EMPIRE_PRODUCT_SOFT_PRICE_MULTIPLIER;

	public static readonly ABVariableBool INTERSTITIALS_CACHING_ENABLED;

	public static readonly ABVariableFloat INTERSTITIALS_COOLDOWN_EXTERNAL;

	public static readonly ABVariableFloat INTERSTITIALS_COOLDOWN_IDLE;

	public static readonly ABVariableFloat INTERSTITIALS_COOLDOWN_POPUP;

	public static readonly ABVariableBool INTERSTITIALS_ENABLED;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_BUY_HOUSE;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_GAME_START;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_GAME_QUIT;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_IDLE;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_LUCKY_EVENT_AD_DECLINED;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_LUCKY_EVENT_LUMP_SUM;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_LUCKY_EVENT_TIMER;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_OPEN_ACHIEVEMENTS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_OPEN_STATS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_ADVISOR_GACHA_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_CONFIRMATION_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_NOT_ENOUGH_CURRENCY_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_PROFIT_BOOST_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_POPUP_REBUILD_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_ADVISOR_SELECTION_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_MENU_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_PRESTIGE_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_SETTINGS_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SCREEN_SHOP_DISMISS;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_SWAP_ADVISOR;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_TOAST_HOUSE;

	public static readonly ABVariableBool INTERSTITIALS_EXTERNAL_AVAILABLE_TOAST_LUCKY_EVENT;

	public static readonly ABVariableFloat INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_TIME;

	public static readonly ABVariableInt INTERSTITIALS_EXTERNAL_FREQUENCY_CAP_LIMIT;

	public static readonly ABVariableFloat INTERSTITIALS_GLOBAL_FREQUENCY_CAP_TIME;

	public static readonly ABVariableInt INTERSTITIALS_GLOBAL_FREQUENCY_CAP_LIMIT;

	public static readonly ABVariableBool INTERSTITIALS_REQUEST_COARSE_LOCATION;

	public static readonly ABVariableInt INTERSTITIALS_REQUIRED_LEVEL_EXTERNAL;

	public static readonly ABVariableInt INTERSTITIALS_REQUIRED_LEVEL_INTERNAL;

	public static readonly ABVariableBool INTERSTITIALS_GAME_START_OBEY_COOLDOWN;

	public static readonly ABVariableBool INTERSTITIALS_SHOW_TO_OFFERWALL_USERS;

	public static readonly ABVariableFloat INTERSTITIALS_RAMP_MULTIPLIER;

	public static readonly ABVariableInt INTERSTITIALS_MINIMUM_COOLDOWN;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_ADVISOR_SWAP;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_BUY_HOUSE;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_GAME_START;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_IDLE;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_LUCKY_EVENT_AD_DECLINED;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_LUCKY_EVENT_LUMP_SUM;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_LUCKY_EVENT_TIMER;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_ACHIEVEMENTS_SHOW;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_ADVISOR_GACHA_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_CONFIRMATION_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_NOT_ENOUGH_CURRENCY_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_PROFIT_BOOST_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_REBUILD_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_SETTINGS_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_POPUP_STATS_SHOW;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_ADVISORS_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_MENU_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_PRESTIGE_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_SCREEN_SHOP_DISMISS;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_TOAST_HOUSE;

	public static readonly ABVariableString INTERSTITIALS_WATERFALL_TOAST_LUCKY_EVENT;

	public static readonly ABVariableString LUCKY_EVENTS_COOLDOWN_TIERS;

	public static readonly ABVariableInt LUCKY_EVENTS_DECLINE_LIMIT;

	public static readonly ABVariableBool LUCKY_EVENTS_DOUBLING_AVAILABLE;

	public static readonly ABVariableInt LUCKY_EVENTS_DOUBLING_PRICE;

	public static readonly ABVariableBool LUCKY_EVENTS_ENABLED;

	public static readonly ABVariableString LUCKY_EVENTS_FIRST;

	public static readonly ABVariableBool LUCKY_EVENTS_INCENT_ENABLED;

	public static readonly ABVariableInt LUCKY_EVENTS_INCENT_REQUIRED_LEVEL;

	public static readonly ABVariableInt LUCKY_EVENTS_INTRO_BUILDING;

	public static readonly ABVariableInt LUCKY_EVENTS_INCENT_COOLDOWN_MIN;

	public static readonly ABVariableInt LUCKY_EVENTS_INCENT_COOLDOWN_MAX;

	public static readonly ABVariableString LUCKY_EVENTS_LOCALIZATION_KEY;

	public static readonly ABVariableBool LUCKY_EVENTS_NON_CONVERTER;

	public static readonly ABVariableBool LUCKY_EVENTS_POPUP_HIDE_DISMISS;

	public static readonly ABVariableInt LUCKY_EVENTS_SHOW_VIDEO_WEIGHT_REDUCTION;

	public static readonly ABVariableInt LUCKY_EVENTS_STARTING_COOLDOWN_TIER;

	public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_CUE_DELAY;

	public static readonly ABVariableInt LUCKY_EVENTS_TOAST_CUE_DIAMETER;

	public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_CUE_FREQUENCY;

	public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_CUE_TIME;

	public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_INTERACTION_DELAY_HIGH;

	public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_INTERACTION_DELAY_LOW;

	public static readonly ABVariableFloat LUCKY_EVENTS_TOAST_TIME_MAX;

	public static readonly ABVariableInt LUCKY_EVENTS_VIDEO_WATCHED_WEIGHT_INCREASE;

	public static readonly ABVariableInt LUCKY_EVENTS_VIDEO_WEIGHT_MAX;

	public static readonly ABVariableInt MENU_IAP_DELAY_TIME;

	public static readonly ABVariableInt MENU_LOW_CURRENCY_PREMIUM_AMOUNT;

	public static readonly ABVariableInt MENU_OFFER_WALL_INACTIVE_TIME;

	public static readonly ABVariableBool MENU_SALE_ENABLED;

	public static readonly ABVariableInt MENU_SALE_COOLDOWN;

	public static readonly ABVariableInt MIDAS_TAP_POPUP_COOLDOWN;

	public static readonly ABVariableBool IS_UPDATE_AVAILABLE;

	public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_DYNAMIC_ENABLED;

	public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_CONFIRM_EXCHANGE;

	public static readonly ABVariableFloat NOT_ENOUGH_CURRENCY_PRICE_EXPONENT;

	public static readonly ABVariableFloat NOT_ENOUGH_CURRENCY_PRICE_TIME_INTERVAL;

	public static readonly ABVariableString NOT_ENOUGH_CURRENCY_PRICE_TIER_CAP;

	public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_PREMIUM_AVAILABLE;

	public static readonly ABVariableBool NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AVAILABLE;

	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AMOUNT;

	public static readonly ABVariableFloat NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_COOLDOWN;

	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_REQUIRED_LEVEL;

	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_SHORTFALL;

	public static readonly ABVariableInt NOTIFICATIONS_CHURN_RETURN_CURRENCY_PREMIUM_REWARD;

	public static readonly ABVariableBool NOTIFICATIONS_COUPON_EXPIRING_A;

	public static readonly ABVariableBool NOTIFICATIONS_COUPON_EXPIRING_B;

	public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE;

	public static readonly ABVariableInt NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_DAYS;

	public static readonly ABVariableInt NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_GEM_COUNT;

	public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SALE_EXPIRING;

	public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_EXPIRED;

	public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_EXPIRING;

	public static readonly ABVariableBool NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_READY;

	public static readonly ABVariableInt NOTIFICATIONS_ENABLED_CURRENCY_PREMIUM_REWARD;

	public static readonly ABVariableBool NOTIFICATIONS_FRANCHISE_AVAILABLE;

	public static readonly ABVariableBool NOTIFICATIONS_HOUSE_AVAILABLE;

	public static readonly ABVariableBool NOTIFICATIONS_INEFFICIENT_ADVISORS;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_ACHIEVEMENT;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_ADVISOR_PURCHASE;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_FRANCHISE;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_HOUSE;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_LUCKY_EVENT;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_MILESTONE;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_OFFERWALL_REWARDS;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_PERKS;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_PRESTIGE;

	public static readonly ABVariableBool NOTIFICATIONS_LEFT_WITHOUT_PROFIT_BOOST;

	public static readonly ABVariableInt NOTIFICATIONS_MAX_PER_DAY;

	public static readonly ABVariableBool NOTIFICATIONS_MILESTONE_AVAILABLE;

	public static readonly ABVariableFloat NOTIFICATIONS_MIN_DELAY;

	public static readonly ABVariableInt NOTIFICATIONS_MIN_HOURS_BETWEEN;

	public static readonly ABVariableBool NOTIFICATIONS_NEXT_ADVISOR_AVAILABLE;

	public static readonly ABVariableBool NOTIFICATIONS_OFFLINE_LUCKY_EVENT;

	public static readonly ABVariableBool NOTIFICATIONS_PRESTIGE_AVAILABLE;

	public static readonly ABVariableFloat NOTIFICATIONS_PROFIT_BOOST_EXPIRE_WARN_TIME;

	public static readonly ABVariableInt NOTIFICATIONS_SPENDING_HABITS_WINDOW;

	public static readonly ABVariableBool NOTIFICATIONS_VIP_EXPIRING;

	public static readonly ABVariableFloat NOTIFICATIONS_VIP_EXPIRING_WARN_TIME;

	public static readonly ABVariableBool NOTIFICATIONS_VIP_EXPIRED;

	public static readonly ABVariableFloat NOTIFICATIONS_VIP_EXPIRED_WARN_TIME;

	public static readonly ABVariableInt OFFER_WALL_INTTERSTITIAL_REQUIRED_LEVEL;

	public static readonly ABVariableInt OFFER_WALL_METHOD;

	public static readonly ABVariableBool OFFER_WALL_SHOW_IN_MENU;

	public static readonly ABVariableString OFFER_WALL_SUPPORT_URL;

	public static readonly ABVariableInt OFFER_WALL_TOAST_LOW_GEMS_TRIGGER;

	public static readonly ABVariableFloat OFFER_WALL_TOAST_COOLDOWN;

	public static readonly ABVariableFloat OFFER_WALL_TOAST_COOLDOWN_IAP;

	public static readonly ABVariableInt OFFER_WALL_TOAST_MIN_LEVEL;

	public static readonly ABVariableFloat OFFER_WALL_TOAST_TIME_ON;

	public static readonly ABVariableBool OFFER_WALL_TUTORIAL_00;

	public static readonly ABVariableBool OFFER_WALL_TUTORIAL_01;

	public static readonly ABVariableBool IRON_SOURCE_OFFER_WALL_ENABLED;

	public static readonly ABVariableBool IRON_SOURCE_OFFER_WALL_TUTORIAL_00;

	public static readonly ABVariableBool IRON_SOURCE_OFFER_WALL_TUTORIAL_01;

	public static readonly ABVariableFloat OFFLINE_INCOME_WEIGHT_FACTOR;

	public static readonly ABVariableFloat PRESTIGE_BONUS_CURRENCY_SOFT;

	public static readonly ABVariableBool PRESTIGE_TOAST_AVAILABLE;

	public static readonly ABVariableFloat PRESTIGE_TOAST_TIME_ON;

	public static readonly ABVariableFloat PRESTIGE_TOAST_TIME_OFF;

	public static readonly ABVariableFloat PRESTIGE_SUGGESTED_AMOUNT;

	/// <summary>
	/// Same element mutability and bounds rules as the other ABVariableFloat arrays. The name is
	/// kept exactly as declared, because every reader refers to it by this identifier.
	/// </summary>
	public static readonly ABVariableFloat[] RESTIGE_MINIMUM_AMOUNT;

	/// <summary>
	/// The prestige coefficient arrays below are independent arrays. An index valid in one is not
	/// guaranteed valid in another by anything in these declarations.
	/// </summary>
	public static readonly ABVariableFloat[] PRESTIGE_CURRENCY_SOFT_COEFFICIENT;

	public static readonly ABVariableFloat[] PRESTIGE_EARNED_COEFFICIENT;

	public static readonly ABVariableFloat[] PRESTIGE_EARNED_EXPONENT;

	public static readonly ABVariableFloat[] PRESTIGE_EARNED_REDUCTION_COEFFICIENT;

	public static readonly ABVariableFloat[] PRESTIGE_EARNED_ROOT;

	public static readonly ABVariableFloat[] PRESTIGE_INCOME_COEFFICIENT;

	public static readonly ABVariableFloat PROFIT_BOOST_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableFloat PROFIT_BOOST_INTERSTITIAL_TRIGGER;

	public static readonly ABVariableFloat PROFIT_BOOST_INTERSTITIAL_PRODUCT_COOLDOWN;

	public static readonly ABVariableInt PROFIT_BOOST_MAX_ADDITIONS;

	public static readonly ABVariableInt PROFIT_BOOST_MAX_PURCHASES;

	public static readonly ABVariableInt PROFIT_BOOST_MAX_TOKENS;

	public static readonly ABVariableInt PROFIT_BOOST_MAX_VIDEOS;

	public static readonly ABVariableBool PROFIT_BOOST_IS_VIDEO_ENABLED;

	/// <summary>
	/// An array of string variables; each element is its own ABVariableString instance.
	/// </summary>
	public static readonly ABVariableString[] PROFIT_BOOST_INTERSTITIAL_PRODUCT_PACKS;

	public static readonly ABVariableInt RATE_US_SESSION_REQUIREMENT;

	public static readonly ABVariableInt RATE_US_MAX_VIEWS;

	public static readonly ABVariableString RATE_US_RATE_LOCALIZATION_KEY;

	public static readonly ABVariableString RATE_US_FEEDBACK_LOCALIZATION_KEY;

	public static readonly ABVariableInt RATE_US_POPUP_COOLDOWN;

	public static readonly ABVariableFloat REMOVE_ADS_INTERSTITIAL_COOLDOWN;

	public static readonly ABVariableInt REMOVE_ADS_REQUIRED_LEVEL;

	/// <summary>
	/// Same element rules as PROFIT_BOOST_INTERSTITIAL_PRODUCT_PACKS.
	/// </summary>
	public static readonly ABVariableString[] REMOVE_ADS_PACK;

	public static readonly ABVariableBool RETENTION_DECISION_TREE_BONUS_UX;

	public static readonly ABVariableBool RETENTION_DECISION_TREE_FORCE_NAVIGATION;

	/// <summary>
	/// Keyed by int rather than string. Looking up an absent int key with the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<int, ABVariableString> RETENTION_DECISION_TREE;

	/// <summary>
	/// Int-keyed like RETENTION_DECISION_TREE. The two dictionaries are separate objects, so a key
	/// present in one may be absent from the other.
	/// </summary>
	public static readonly Dictionary<int, ABVariableInt> RETENTION_DECISION_TREE_VERSIONS;

	/// <summary>
	/// A third int-keyed dictionary, with the same missing-key behaviour as the two above.
	/// </summary>
	public static readonly Dictionary<int, ABVariableString> RETENTION_DECISION_TREE_INVALIDATED_VERSIONS;

	public static readonly ABVariableInt SHOP_BONUS_STRING_INDEX;

	public static readonly ABVariableBool SHOP_FESTIVAL_PROGRESSION_AUTO_POPUP;

	public static readonly ABVariableBool SHOP_FESTIVAL_PROGRESSION_AVAILABLE;

	public static readonly ABVariableFloat SHOP_FESTIVAL_PROGRESSION_COOLDOWN_NON_PAY;

	public static readonly ABVariableFloat SHOP_FESTIVAL_PROGRESSION_COOLDOWN_PAYER;

	public static readonly ABVariableFloat SHOP_FESTIVAL_PROGRESSION_DURATION;

	public static readonly ABVariableString SHOP_FESTIVAL_PROGRESSION_PRICE_TIER;

	public static readonly ABVariableFloat SHOP_IAP_PACK_CYCLE_COOLDOWN;

	public static readonly ABVariableFloat SHOP_IAP_PACK_DISABLE_COOLDOWN;

	public static readonly ABVariableInt SHOP_IAP_PACK_REQUIRED_LEVEL;

	public static readonly ABVariableInt SHOP_IAP_PACK_TIER_FALLBACK_LIMIT;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_ZERO_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_ONE_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_TWO_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_THREE_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_FOUR_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_FIVE_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_PACK_TIER_SIX_LINEAGE_A;

	public static readonly ABVariableString SHOP_IAP_VANILLA_A;

	public static readonly ABVariableString SHOP_IAP_VANILLA_B;

	public static readonly ABVariableFloat SHOP_LATENCY_SECONDS_NON_PAYER;

	public static readonly ABVariableFloat SHOP_LATENCY_SECONDS_PAYER;

	public static readonly ABVariableFloat SHOP_LATENCY_DELTA;

	public static readonly ABVariableFloat SHOP_LATENCY_START;

	public static readonly ABVariableString SHOP_MOST_POPULAR_BANNER_PLACEMENT;

	public static readonly ABVariableBool SHOP_TOAST_OFFER_AVAILABLE;

	public static readonly ABVariableInt SHOP_TOAST_OFFER_REQUIRED_LEVEL;

	/// <summary>
	/// SHOP_TOAST_OFFER_TIME_ON and TIME_OFF are ABVariableInt, while most other TIME_ON/TIME_OFF
	/// settings here are ABVariableFloat. Code comparing them against float timers must convert.
	/// </summary>
	public static readonly ABVariableInt SHOP_TOAST_OFFER_TIME_ON;

	public static readonly ABVariableInt SHOP_TOAST_OFFER_TIME_OFF;

	public static readonly ABVariableBool SHOP_TOAST_PACK_STATUS_AVAILABLE;

	public static readonly ABVariableInt SHOP_TOAST_PACK_STATUS_REQUIRED_LEVEL;

	/// <summary>
	/// The pack status toast timings are also ABVariableInt, unlike the float toast timings
	/// elsewhere.
	/// </summary>
	public static readonly ABVariableInt SHOP_TOAST_PACK_STATUS_DELAY_TIME;

	public static readonly ABVariableInt SHOP_TOAST_PACK_STATUS_TIME_ON;

	/// <summary>
	/// The shop arrays below are each readonly only at the reference level; their elements stay
	/// replaceable.
	/// </summary>
	public static readonly ABVariableInt[] SHOP_CURRENCY_SOFT_PRICE;

	public static readonly ABVariableString[] SHOP_IAP_PACK_PRICE_TIER_START;

	public static readonly ABVariableInt[] SHOP_GLOBAL_PROFIT_PRICE;

	public static readonly ABVariableInt[] SHOP_CRATE_KEY_AMOUNT;

	public static readonly ABVariableInt[] SHOP_CRATE_KEY_PRICE;

	/// <summary>
	/// String-keyed like the other dictionaries, with mutable entries and an indexer that throws on
	/// a missing key.
	/// </summary>
	public static readonly Dictionary<string, ABVariableInt> SHOP_EXTRA_CURRENCY_PREMIUM;

	public static readonly ABVariableFloat SOCIAL_REWARD_CRATE_COEFFICIENT_BRONZE;

	public static readonly ABVariableFloat SOCIAL_REWARD_CRATE_COEFFICIENT_SILVER;

	public static readonly ABVariableFloat SOCIAL_REWARD_CRATE_COEFFICIENT_GOLD;

	public static readonly ABVariableInt SOCIAL_REWARD_CRATE_PRICE_BRONZE;

	public static readonly ABVariableInt SOCIAL_REWARD_CRATE_PRICE_SILVER;

	public static readonly ABVariableInt SOCIAL_REWARD_CRATE_PRICE_GOLD;

	public static readonly ABVariableFloat SOCIAL_SCORE_PRESELECTION;

	public static readonly ABVariableFloat SOCIAL_TOAST_INBOX_TIME_ON;

	public static readonly ABVariableFloat SOCIAL_TOAST_INBOX_TIME_OFF;

	public static readonly ABVariableBool SOCIAL_TUTORIAL_CRATE_KEYS_STEP;

	public static readonly ABVariableInt SOCIAL_TUTORIAL_CRATE_KEYS_LOGIN;

	public static readonly ABVariableFloat STARTER_PACK_CONVERSION_TIME_ONE;

	public static readonly ABVariableFloat STARTER_PACK_CONVERSION_TIME_TWO;

	public static readonly ABVariableFloat STARTER_PACK_CONVERSION_TIME_THREE;

	public static readonly ABVariableFloat STARTER_PACK_CYCLE_COOLDOWN;

	public static readonly ABVariableFloat STARTER_PACK_TOAST_TIME_ON;

	public static readonly ABVariableFloat STARTER_PACK_TOAST_TIME_OFF;

	public static readonly ABVariableInt STARTER_PACK_MAX_PRICE_REDUCTIONS;

	public static readonly ABVariableInt STARTER_PACK_REQUIRED_LEVEL;

	public static readonly ABVariableString STARTER_PACK_POPUP_LAYOUT;

	public static readonly ABVariableBool STARTER_PACK_POPUP_SHOW_BONUS_BOX;

	public static readonly ABVariableBool STARTER_PACK_POPUP_SHOW_TIMER;

	public static readonly ABVariableBool STARTER_PACK_POPUP_SHOW_VIP;

	public static readonly ABVariableBool STARTER_PACK_SHOW_IN_SHOP;

	public static readonly ABVariableString STARTER_PACK_VARIANTS;

	public static readonly ABVariableInt TIME_CHEAT_COUNT;

	public static readonly ABVariableFloat TIME_CHEAT_DAYS;

	public static readonly ABVariableFloat TOAST_GLOBAL_COOLDOWN;

	public static readonly ABVariableInt TOAST_HOUSE_NUM_BUILDING_UPGRADES;

	public static readonly ABVariableInt TOAST_PRIORITY_ADVISOR_GACHA_SALE;

	public static readonly ABVariableInt TOAST_PRIORITY_CROSS_PROMO;

	public static readonly ABVariableInt TOAST_PRIORITY_CURRENCY_PREMIUM_SUBSCRIPTION;

	public static readonly ABVariableInt TOAST_PRIORITY_DAILY_GIFT;

	public static readonly ABVariableInt TOAST_PRIORITY_MIDAS_TAP;

	public static readonly ABVariableInt TOAST_PRIORITY_OFFER_WALL;

	public static readonly ABVariableInt TOAST_PRIORITY_PRODUCT_COUPON;

	public static readonly ABVariableInt TOAST_PRIORITY_SHOP_OFFER;

	public static readonly ABVariableInt TOAST_PRIORITY_SHOP_PACK_STATUS;

	public static readonly ABVariableInt TOAST_PRIORITY_STARTER_PACK;

	public static readonly ABVariableInt TOAST_PRIORITY_VIP_STATUS;

	public static readonly ABVariableInt TOAST_PRIORITY_VIP_VIDEO;

	public static readonly ABVariableBool TOURNAMENTS_AVAILABLE;

	/// <summary>
	/// TUTORIAL_COOLDOWN is an ABVariableInt, while most cooldowns in this class are
	/// ABVariableFloat.
	/// </summary>
	public static readonly ABVariableInt TUTORIAL_COOLDOWN;

	public static readonly ABVariableInt TUTORIAL_GREAT_JOB_COUNT;

	public static readonly ABVariableString TUTORIAL_PRESTIGE_REBUILD;

	public static readonly ABVariableString TUTORIAL_LEVEL_04;

	public static readonly ABVariableBool VIDEO_CACHING_ENABLED;

	public static readonly ABVariableInt VIDEO_GLOBAL_LIMIT;

	public static readonly ABVariableBool VIDEO_INCENT_CURRENCY_PREMIUM_AVAILABLE;

	public static readonly ABVariableInt VIDEO_INCENT_CURRENCY_PREMIUM_REQUIRED_LEVEL;

	public static readonly ABVariableInt VIDEO_INCENT_CURRENCY_PREMIUM_AMOUNT;

	public static readonly ABVariableFloat VIDEO_INCENT_CURRENCY_PREMIUM_COOLDOWN;

	public static readonly ABVariableBool VIDEO_OFFLINE_INCOME_AVAILABLE;

	public static readonly ABVariableInt VIDEO_OFFLINE_INCOME_REQUIRED_LEVEL;

	public static readonly ABVariableFloat VIDEO_OFFLINE_INCOME_COOLDOWN;

	public static readonly ABVariableBool VIDEO_REWARD_CRATE_AVAILABLE;

	public static readonly ABVariableInt VIDEO_REWARD_CRATE_REQUIRED_LEVEL;

	public static readonly ABVariableFloat VIDEO_REWARD_CRATE_COOLDOWN;

	public static readonly ABVariableString VIDEO_REWARD_CRATE_FORCED_EXCHANGES;

	public static readonly ABVariableBool VIDEO_VIP_AVAILABLE;

	public static readonly ABVariableInt VIDEO_VIP_REQUIRED_LEVEL;

	public static readonly ABVariableFloat VIDEO_VIP_COOLDOWN;

	public static readonly ABVariableFloat VIDEO_VIP_TOAST_TIME_ON;

	public static readonly ABVariableFloat VIDEO_VIP_TOAST_TIME_OFF;

	public static readonly ABVariableBool LEANPLUM_METRICS_ENABLED;

	public static readonly ABVariableString LEANPLUM_DISABLED_EVENTS;

	public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_LEANPLUM;

	public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_GCMETRICS;


	/// <summary>
	/// Unlike every other field here this one is not readonly, so code can set it after type
	/// initialization. As a static bool it starts false until assigned, and there is one copy
	/// shared by the whole process.
	/// </summary>
	private static bool s_initialize_called;

	/// <summary>
	/// Declared after s_initialize_called but still static readonly, so it is subject to the same
	/// assignment rules as the fields above.
	/// </summary>
	public static readonly ABVariableString CROSS_PROMO_VERSION;

	/// <summary>
	/// A single ABVariableArrayString rather than an array of ABVariableString, so the whole list
	/// is one variable instead of one variable per slot.
	/// </summary>
	public static readonly ABVariableArrayString CROSS_PROMO_CAMPAIGN_WATERFALL;
}
