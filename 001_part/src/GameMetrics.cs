/*
 * Turns game events into analytics events and builds a plain-text diagnostic report of the
 * player's state. setup subscribes a static listener to many game-side events, builds the
 * per-resource field-name tables, publishes global fields and then flushes any events that arrived
 * before initialization. Each listener fills a string dictionary, often through shared append
 * helpers for progression, UI, festival and tournament state, and passes it to track_event.
 * track_event stamps current soft currency and session length, then forwards the event to Metrics
 * at every backend level. Popup and screen show times, pending purchased premium currency, a
 * persisted heartbeat countdown and token-use flags are static state shared across listeners.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Collect data from other game classes and send it to the Metrics class
/// to forward on to Flurry, Firebase, AppsFlyer etc. This keeps Metrics
/// generic(ish), but deals with the game's data specifically.
/// </summary>
public class GameMetrics : MonoBehaviourSingletonTycoon<GameMetrics>
{
	/// <summary>
	/// Seconds of unpaused play between heartbeat events. The coroutine counts this down in
	/// HEARTBEAT_POLL_RATE steps, so 600 / 30 gives 20 unpaused polls per heartbeat.
	/// </summary>
	private const float HEARTBEAT_RATE = 600f;			// 10 minutes
	/// <summary>
	/// Interval between heartbeat checks. Each unpaused check also subtracts this amount from the
	/// saved countdown, so a heartbeat fires on the first check at which the countdown reaches zero
	/// or below.
	/// </summary>
	private const float HEARTBEAT_POLL_RATE = 30f;
	/// <summary>
	/// Delay before a level-up event captures its progression snapshot, so the data reflects state
	/// a few seconds after the level change rather than at the instant of it.
	/// </summary>
	private const float MAX_FRANCHISE_TIER_DELAY = 5f;

	/// <summary>
	/// SaveSystem keys for the two values that survive restarts: the heartbeat countdown and the
	/// premium currency that was bought through purchases but not yet spent.
	/// </summary>
	private const string SAVE_KEY_HEARTBEAT_SECONDS_REMAINING = "GameMetrics::HeartbeatSecondsRemaining";
	private const string SAVE_KEY_AMOUNT_PENDING_IAP = "GameMetrics::AmountPendingIAP";

	/// <summary>
	/// Category names used as the primary, secondary and tertiary types of MetricEventData. Reports
	/// group by these values, so changing one renames the category everywhere. Some values differ
	/// from their constant names; SUBTYPE_LUCKY_EVENT sends BusinessBonus and
	/// SUBTYPE_CURRENCY_PREMIUM_REWARDS sends GemRewards.
	/// </summary>
	private const string SUBTYPE_ADVISORS = "Advisors";
	private const string SUBTYPE_ACHIEVEMENTS = "Achievements";
	private const string SUBTYPE_ADVISOR_COLLECTION = "AdvisorCollection";
	private const string SUBTYPE_BUSINESS = "Business";
	private const string SUBTYPE_CITY = "City";
	private const string SUBTYPE_CONFIRMATION = "Confirmation";
	private const string SUBTYPE_CRATE_KEY_REWARDS = "CrateKeyRewards";
	private const string SUBTYPE_CROSS_PROMO = "CrossPromo";
	private const string SUBTYPE_COUPON = "Coupon";
	private const string SUBTYPE_CURRENCY_PREMIUM_REWARDS = "GemRewards";
	private const string SUBTYPE_DAILY_GIFT = "DailyGift";
	private const string SUBTYPE_DECISION_TREE = "DecisionTree";
	private const string SUBTYPE_DIALOGS = "Dialogs";
	private const string SUBTYPE_FACEBOOK = "Facebook";
	private const string SUBTYPE_FEATURE_INFO = "FeatureInfo";
	private const string SUBTYPE_FEEDBACK = "Feedback";
	private const string SUBTYPE_FESTIVAL = "Festival";
	private const string SUBTYPE_FREE_OFFERS = "FreeOffers";
	private const string SUBTYPE_FORTUNE_WHEEL = "FortuneWheel";
	private const string SUBTYPE_FUNNELS = "Funnels";
	private const string SUBTYPE_GAME_CENTER = "GameCenter";
	private const string SUBTYPE_GAMEPLAY = "Gameplay";
	private const string SUBTYPE_GOLD_EMPIRE = "GoldEmpire";
	private const string SUBTYPE_GOOGLE_PLAY_GAMES = "GooglePlayGames";
	private const string SUBTYPE_HOUSE = "House";
	private const string SUBTYPE_HUD = "HUD";
	private const string SUBTYPE_IRON_SOURCE = "IronSource";
	private const string SUBTYPE_LEADERBOARDS = "Leaderboards";
	private const string SUBTYPE_LUCKY_EVENT = "BusinessBonus";
	private const string SUBTYPE_OFFERS = "Offers";
	private const string SUBTYPE_MENU = "Menu";
	private const string SUBTYPE_MONETIZATION = "Monetization";
	private const string SUBTYPE_NOTIFICATION = "Notifications";
	private const string SUBTYPE_PROGRESSION = "Progression";
	private const string SUBTYPE_PROFIT_BOOST = "ProfitBoost";
	private const string SUBTYPE_PROMO = "Promo";
	private const string SUBTYPE_QUEST = "Quest";
	private const string SUBTYPE_RATE_US = "RateUs";
	private const string SUBTYPE_RESOURCES = "Resources";
	private const string SUBTYPE_REWARD = "Reward";
	private const string SUBTYPE_REWARD_VAULT = "RewardVault";
	private const string SUBTYPE_SHOP = "Shop";
	private const string SUBTYPE_STARTER_PACK = "StarterPack";
	private const string SUBTYPE_TAPJOY = "Tapjoy";
	private const string SUBTYPE_TOASTS = "Toasts";
	private const string SUBTYPE_TOURNAMENT = "Tournament";
	private const string SUBTYPE_TUTORIAL = "Tutorial";
	private const string SUBTYPE_UI = "UI";
	private const string SUBTYPE_VIDEO = "Video";
	private const string SUBTYPE_WIDGET = "Widget";

	/// <summary>
	/// Field names written into each event's AdditionalData, some also used as event names. Reports
	/// see only the string values, and several differ from the constant name: DATA_KEY_GACHA_TYPE
	/// sends GachaWheel and DATA_KEY_SALE sends GemSaleActive. Changing a value changes the field
	/// that reports receive.
	/// </summary>
	private const string DATA_KEY_ACTIVATED = "Activated";
	private const string DATA_KEY_ADVISOR_ADJECENT = "AdjacentAdvisors";
	private const string DATA_KEY_ADVISOR_COUNT = "TotalCount";
	private const string DATA_KEY_ADVISOR_COUNT_GACHA = "GachaCount";
	private const string DATA_KEY_ADVISOR_COUNT_SHOP = "ShopCount";
	private const string DATA_KEY_ADVISOR_COUNT_SHOP_DAY = "ShopCountDaily";
	private const string DATA_KEY_ADVISOR_ID = "AdvisorID";
	private const string DATA_KEY_ADVISOR_SWAPPED_IN = "AdvisorSwappedIn";
	private const string DATA_KEY_ADVISOR_SWAPPED_OUT = "AdvisorSwappedOut";
	private const string DATA_KEY_AMOUNT = "Amount";
	private const string DATA_KEY_AMOUNT_PENDING_IAP = "AmountPendingIAP";
	private const string DATA_KEY_AVAILABLE = "Available";
	private const string DATA_KEY_BIZ_BONUS_TYPE = "BizBonusType";
	private const string DATA_KEY_CATEGORY = "Category";
	private const string DATA_KEY_CHURN = "Churn";
	private const string DATA_KEY_CITY_ID = "CityID";
	private const string DATA_KEY_CLAIMED = "Claimed";
	private const string DATA_KEY_COMPLETED = "Completed";
	private const string DATA_KEY_COMPLETION_ORDER = "CompletionOrder";
	private const string DATA_KEY_COMPLETION_TYPE = "CompletionType";
	private const string DATA_KEY_CONTACT_US = "ContactUs";
	private const string DATA_KEY_CONSECUTIVE_DAYS = "ConsecutiveDays";
	private const string DATA_KEY_COST = "Cost";
	private const string DATA_KEY_COUNTRY_CODE = "CountryCode";
	private const string DATA_KEY_COUNTRY_NAME = "CountryName";
    private const string DATA_KEY_CURRENCY_PREMIUM_CHEATER = "CurrencyPremiumCheater";
    private const string DATA_KEY_CURRENCY_PREMIUM_REFUND = "GemRefund";
    private const string DATA_KEY_CURRENT_DATE = "Date";
    private const string DATA_KEY_CURRENT_TIME = "CurrentTime";
    private const string DATA_KEY_DAY_NUMBER = "DayNumber";
	private const string DATA_KEY_DECLINED = "Declined";
	private const string DATA_KEY_DISMISSED = "Dismissed";
	private const string DATA_KEY_DISPLAYED = "Displayed";
	private const string DATA_KEY_EARNED = "Earned";
	private const string DATA_KEY_ENABLED = "Enabled";
	private const string DATA_KEY_ENROLLED = "Enrolled";
	private const string DATA_KEY_EXPIRED = "Expired";
	private const string DATA_KEY_FEATURE_STATE = "FeatureState";
	private const string DATA_KEY_FESTIVAL_TYPE = "FestivalType";
	private const string DATA_KEY_FIRST_SCROLL_VIEW = "FirstScrollView";
	private const string DATA_KEY_FREE_RESOURCE_TYPE = "FreeResourceType";
	private const string DATA_KEY_FREE_RESOURCE_USED = "FreeResourceUsed";
	private const string DATA_KEY_GACHA_TYPE = "GachaWheel";
	private const string DATA_KEY_GACHA_SPINS = "SpinCount";
	private const string DATA_KEY_HEARTBEAT = "Heartbeat";
	private const string DATA_KEY_HIGHEST_IAP_USD = "HighestIAPUSD";
	private const string DATA_KEY_INSTALL_TIME = "InstallTime";
	private const string DATA_KEY_INVITE_SENT = "InvitesSent";
	private const string DATA_KEY_LANGUAGE = "Language";
	private const string DATA_KEY_LEAGUE = "League";
	private const string DATA_KEY_LEVEL = "Level";
	private const string DATA_KEY_LEVEL_GACHA = "LevelFromGacha";
	private const string DATA_KEY_LEVEL_SHOP = "LevelFromShop";
	private const string DATA_KEY_LEVEL_UP = "LevelUp";
	private const string DATA_KEY_LINEAGE = "Lineage";
	private const string DATA_KEY_LOCAL = "Local";
	private const string DATA_KEY_LOGIN_COMPLETE = "LoginComplete";
	private const string DATA_KEY_LOGOUT_COMPLETE = "LogoutComplete";
	private const string DATA_KEY_MAX_REWARD_UNLOCKED = "MaxRewardUnlocked";
	private const string DATA_KEY_MIDAS_TAP_LEVEL = "MidasTapLevel";
	private const string DATA_KEY_NAME = "Name";
	private const string DATA_KEY_NEW_ADVISOR = "NewAdvisor";
	private const string DATA_KEY_NUMBER_FORMAT_CURRENT = "NumberFormatCurrent";
	private const string DATA_KEY_NUMBER_FORMAT_LPV = "NumberFormatLPV";
	private const string DATA_KEY_NUM_QUESTS = "NumQuests";
	private const string DATA_KEY_NUM_QUEST_REWARDS = "NumQuestRewards";
	private const string DATA_KEY_NUM_TOURNAMENT_ENROLLED = "EnrolledInTournament";
	private const string DATA_KEY_NUM_TOURNAMENT_GUEST = "IsGuest";
	private const string DATA_KEY_NUM_TOURNAMENT_REWARDS = "NumTournamentRewards";
	private const string DATA_KEY_OFFER_DISPLAYED = "OfferDisplayed";
	private const string DATA_KEY_OFFER_WALL_COMPLETED = "OfferWallOfferCompleted"; // Old name, kept around for compatibility on reporting.
	private const string DATA_KEY_OBJECTIVE = "Objective";
	private const string DATA_KEY_PACKAGE = "Package";
	private const string DATA_KEY_PALETTE_ID = "PaletteID";
	private const string DATA_KEY_PALETTE_SWAPPED = "PaletteSwapped";
	private const string DATA_KEY_PALETTE_SWAPPED_IN = "PaletteSwappedIn";
	private const string DATA_KEY_PALETTE_SWAPPED_OUT = "PaletteSwappedOut";
	private const string DATA_KEY_PALETTE_UNLOCKED = "PaletteUnlocked";
	private const string DATA_KEY_PERCENTILE = "Percentile";
	private const string DATA_KEY_PLACEMENT = "Placement";
	private const string DATA_KEY_POPUP_NAME = "PopupName";
	private const string DATA_KEY_PRESSED = "Pressed";
	private const string DATA_KEY_PRICE = "Price";
	private const string DATA_KEY_PRICE_STATUS = "PriceStatus";
	private const string DATA_KEY_PRIORITY = "Priority";
	/// <summary>
	/// Format strings filled with a lineage name from EnumCache.LINEAGE_TYPE. They give one
	/// duration field and one multiplier field per lineage; a lineage cached as X yields
	/// ProfitBoostDurationX and ProfitBoostMultiplierX.
	/// </summary>
	private const string DATA_KEY_PROFIT_BOOST_DURATION = "ProfitBoostDuration{0}";
	private const string DATA_KEY_PROFIT_BOOST_MULTIPLIER = "ProfitBoostMultiplier{0}";
	private const string DATA_KEY_PUSH = "Push";
	private const string DATA_KEY_QUEST_COMPLETED = "QuestCompleted";
	private const string DATA_KEY_QUEST_TIER_RARE = "QuestTierRare";
	private const string DATA_KEY_RATE_US_DECLINE = "RateUsDecline";
	private const string DATA_KEY_RATE_US_FEEDBACK = "RateUsFeedback";
	private const string DATA_KEY_RATE_US_RATE = "RateUsRate";
	private const string DATA_KEY_REFRESHED = "Refreshed";
	private const string DATA_KEY_REQUEST_SENT = "RequestSent";
	private const string DATA_KEY_REQUEST_ACCEPTED = "RequestAccepted";
	private const string DATA_KEY_REQUIREMENT = "Requirement";
	private const string DATA_KEY_REMAINING = "Remaining";
	private const string DATA_KEY_REWARD_CLAIMED = "RewardClaimed";
	private const string DATA_KEY_REWARD_TIER = "RewardTier";
	private const string DATA_KEY_REWARD_TYPE = "RewardType";
	private const string DATA_KEY_SALE = "GemSaleActive";
	private const string DATA_KEY_SCIENTIFIC_NOTATION = "ScientificNotation";
	private const string DATA_KEY_SCREEN_NAME = "ScreenName";
	private const string DATA_KEY_SECONDS_SINCE_UPGRADE = "SecondsSinceUpgrade";
	private const string DATA_KEY_SECONDS_THIS_LEVEL = "SecondsThisLevel";
	private const string DATA_KEY_SECTION = "Section";
	private const string DATA_KEY_SIGNED_IN = "SignedIn";
	private const string DATA_KEY_SIGNED_OUT = "SignedOut";
	private const string DATA_KEY_SHOW_SOURCE = "ShowSource";
	private const string DATA_KEY_SOURCE = "Source";
	private const string DATA_KEY_SPENT = "Spent";
	private const string DATA_KEY_SPIN_AGAIN = "SpinAgain";
	private const string DATA_KEY_SPIN = "Spin";
	private const string DATA_KEY_STATUS = "Status";
	private const string DATA_KEY_TIME = "Time";
	private const string DATA_KEY_TIME_CHEATER = "TimeCheater";
	private const string DATA_KEY_TIME_CHEAT_COUNTER = "TimeCheatCounter";
    private const string DATA_KEY_TIME_SINCE_INSTALL = "TimeSinceInstall";
    private const string DATA_KEY_TOGGLED = "Toggled";
	private const string DATA_KEY_TOTAL_IAP_USD = "TotalIAPUSD";
	private const string DATA_KEY_TYPE = "Type";
	private const string DATA_KEY_UNIQUE_ID = "UniqueID";
	private const string DATA_KEY_USED_IAP = "UsedIAP";
	private const string DATA_KEY_VIDEO = "Video";
	private const string DATA_KEY_VIDEO_COMPLETED = "VideoCompleted";

    /// <summary>
    /// Keys for global event data and for lifetime and per-level counters. CurrentPlayerLevel and
    /// CurrentCity are kept in Metrics global data, and most of the rest are written by
    /// append_progression_data. fetch_game_info writes matching labels as literals, so renaming one
    /// of these constants does not change that report.
    /// </summary>
    private const string DATA_KEY_AD_TRACKING = "IsAdTrackingEnabled";
    private const string DATA_KEY_CURRENT_CITY = "CurrentCity";
    private const string DATA_KEY_CURRENT_PLAYER_LEVEL = "CurrentPlayerLevel";
    private const string DATA_KEY_CURRENT_SESSION_LENGTH = "CurrentSessionLength";
    private const string DATA_KEY_USER_NAME = "UserName";
    private const string DATA_KEY_USER_ID = "UserID";
	private const string DATA_KEY_BUSINESS_UPGRADES_THIS_LEVEL = "BusinessUpgradesThisLevel";
	private const string DATA_KEY_CURRENCY_PREMIUM_SPENT_THIS_LEVEL = "PremiumCurrencySpentThisLevel";
	private const string DATA_KEY_LIFETIME_ADVISORS_COLLECTED = "LifetimeAdvisorsCollected";
	private const string DATA_KEY_LIFETIME_BUSINESSES = "LifetimeBusinesses";
	private const string DATA_KEY_LIFETIME_BUSINESS_UPGRADES = "LifetimeBusinessUpgrades";
	private const string DATA_KEY_LIFETIME_HOUSES = "LifetimeHouses";
	private const string DATA_KEY_LIFETIME_IN_APP = "LifetimeTimeInApp";
	private const string DATA_KEY_LIFETIME_MIDAS_TAP_LEVEL = "LifetimeMidasTapLevel";
	private const string DATA_KEY_LIFETIME_OFFERWALLS_COMPLETED = "LifetimeOfferwallsCompleted";
	private const string DATA_KEY_LIFETIME_OFFERWALL_PRIMARY_CURRENCY_GAINED = "LifetimeOfferwallPrimaryCurrencyGained";
	private const string DATA_KEY_LIFETIME_PRESTIGES = "LifetimePrestiges";
	private const string DATA_KEY_LIFETIME_PURCHASES_COMPLETED = "LifetimePurchasesCompleted";
	private const string DATA_KEY_LIFETIME_SESSION_NUMBER = "LifetimeSessionNumber";
	private const string DATA_KEY_LIFETIME_TAPS = "LifetimeTaps";
	private const string DATA_KEY_LIFETIME_VIDEOS_COMPLETED = "LifetimeVideosCompleted";
	private const string DATA_KEY_OFFERWALL_PREMIUM_CURRENCY_GAINED_THIS_LEVEL = "OfferwallPrimaryCurrencyGainedThisLevel";
	private const string DATA_KEY_VIDEOS_COMPLETED_THIS_LEVEL = "VideosCompletedThisLevel";

	/// <summary>
	/// Shared yield instructions, reused by every heartbeat wait and every level-up delay instead
	/// of allocating a new WaitForSeconds each time.
	/// </summary>
	private static readonly YieldInstruction WAIT_FOR_HEARTBEAT = new WaitForSeconds(HEARTBEAT_POLL_RATE);
	private static readonly YieldInstruction WAIT_FOR_MAX_FRANCHISE_TIER = new WaitForSeconds(MAX_FRANCHISE_TIER_DELAY);

	/// <summary>
	/// Per-resource field names, filled once by setup and then padded with Statistics.NULL. For a
	/// resource whose cached name is Foo, the names are FooAcquired, FooAcquiredLevel, FooCurrent,
	/// FooSpent and FooSpentLevel. The tables are empty until setup runs.
	/// </summary>
	private static readonly Dictionary<PlayerResourceType, string> DATA_KEY_PLAYER_RESOURCE_ACQUIRED = new Dictionary<PlayerResourceType, string>();
	private static readonly Dictionary<PlayerResourceType, string> DATA_KEY_PLAYER_RESOURCE_ACQUIRED_LEVEL = new Dictionary<PlayerResourceType, string>();
	private static readonly Dictionary<PlayerResourceType, string> DATA_KEY_PLAYER_RESOURCE_CURRENT = new Dictionary<PlayerResourceType, string>();
	private static readonly Dictionary<PlayerResourceType, string> DATA_KEY_PLAYER_RESOURCE_SPENT = new Dictionary<PlayerResourceType, string>();
	private static readonly Dictionary<PlayerResourceType, string> DATA_KEY_PLAYER_RESOURCE_SPENT_LEVEL = new Dictionary<PlayerResourceType, string>();
	/// <summary>
	/// Profit-per-second field names for the three soft currencies. setup pads every other resource
	/// type with Statistics.NULL, and append_profit_per_second skips those entries.
	/// </summary>
	private static readonly Dictionary<PlayerResourceType, string> DATA_KEY_CURRENCY_SOFT_PPS = new Dictionary<PlayerResourceType, string>()
	{
		{ PlayerResourceType.CurrencySoftA, "PPS_A" },
		{ PlayerResourceType.CurrencySoftB, "PPS_B" },
		{ PlayerResourceType.CurrencySoftC, "PPS_C" },
	};

	/// <summary>
	/// Maps a boolean to the True or False text written into event fields and into the game-info
	/// report.
	/// </summary>
	private static readonly Dictionary<bool, string> BOOL_NAME = new Dictionary<bool, string>()
	{
		{ true, "True" },
		{ false, "False" },
	};

	/// <summary>
	/// Premium currency granted by purchases and not yet spent, persisted through SaveSystem so it
	/// survives restarts. on_product_iap_purchased adds each purchase's premium amount, and
	/// on_currency_premium_changed_listener subtracts spending, clamped at zero.
	/// </summary>
	private static double AmountPendingIAP
	{
		get { return SaveSystem.get_double(SAVE_KEY_AMOUNT_PENDING_IAP, 0d); }
		set { SaveSystem.set_double(SAVE_KEY_AMOUNT_PENDING_IAP, value); }
	}
	/// <summary>
	/// Seconds left until the next heartbeat, persisted so that play time keeps counting toward it
	/// across sessions. When nothing has been saved, it reads as the full HEARTBEAT_RATE.
	/// </summary>
	private static float HeartbeatSecondsRemaining
	{
		get { return SaveSystem.get_float(SAVE_KEY_HEARTBEAT_SECONDS_REMAINING, HEARTBEAT_RATE); }
		set { SaveSystem.set_float(SAVE_KEY_HEARTBEAT_SECONDS_REMAINING, value); }
	}

	/// <summary>
	/// Holds events that reach track_event before setup sets s_metrics_initialized.
	/// send_queued_events later drains them in arrival order.
	/// </summary>
	private static Queue<MetricEventData> s_event_queue = new Queue<MetricEventData>();
	/// <summary>
	/// Local notifications collected during one frame. notifications_coroutine sorts them and
	/// reports them as a single event.
	/// </summary>
	private static List<GameNotificationBase> s_notifications = new List<GameNotificationBase>(10);
	/// <summary>
	/// Time.time at which each popup or screen was shown, keyed by ClassName. The show listeners
	/// ignore a name that is already present, and the dismiss listeners ignore a missing one, so
	/// each reported dismissal pairs with exactly one reported show.
	/// </summary>
	private static Dictionary<string, float> s_ui_show_time = new Dictionary<string, float>();

	/// <summary>
	/// Handles of running coroutines; a non-null handle means one is in flight. Each coroutine
	/// clears its own handle when it finishes, and on_stop_all_coroutines clears both when
	/// coroutines are stopped.
	/// </summary>
	private static Coroutine s_coroutine_player_level = null;
	private static Coroutine s_coroutine_notifications = null;

	/// <summary>
	/// Token-use flags set by on_token_changed_listener and consumed by the next advisor-earned or
	/// prestige event, which then reports that a free resource was used. The gacha flag stores the
	/// token type, with Invalid meaning none.
	/// </summary>
	private static PlayerResourceType s_token_gacha_used = PlayerResourceType.Invalid;
	/// <summary>
	/// Set only after setup has built the key tables and the global data. Until then track_event
	/// queues events instead of sending them.
	/// </summary>
	private static bool s_metrics_initialized = false;
	private static bool s_token_prestige_used = false;

	// Setup ====================================================
	public static void setup()
	{
		// Subscribing to the advertiser ID callback comes first. If it throws, setup returns
		// before anything else, metrics stay uninitialized, and every later event stays in the
		// queue.
		try
		{
			DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
		}
		catch (Exception)
		{
			return;
		}

		// Listeners are attached before the key tables are built. Events raised through them are
		// queued by track_event until initialization completes below.
		add_listeners();

		// Generate the master dictionary based on the player resources. Logic is shared with Statistics.
		foreach (KeyValuePair<PlayerResourceType, string> kvp in Statistics.SAVE_KEY_PLAYER_RESOURCE_ACQUIRED)
		{
			// Resources with no save key, or whose save key is Statistics.NULL, get no field names
			// here.
			if (string.IsNullOrEmpty(kvp.Value) || kvp.Value == Statistics.NULL) { continue; }

			PlayerResourceType player_resource_type = kvp.Key;
			string player_resource_name = EnumCache.PLAYER_RESOURCE_TYPE[player_resource_type];

			// Five names are derived from the cached resource name. For a name Foo the keys become
			// FooAcquired, FooAcquiredLevel, FooCurrent, FooSpent and FooSpentLevel.
			DATA_KEY_PLAYER_RESOURCE_ACQUIRED[player_resource_type] = string.Format("{0}Acquired", player_resource_name);
			DATA_KEY_PLAYER_RESOURCE_ACQUIRED_LEVEL[player_resource_type] = string.Format("{0}AcquiredLevel", player_resource_name);
			DATA_KEY_PLAYER_RESOURCE_CURRENT[player_resource_type] = string.Format("{0}Current", player_resource_name);
			DATA_KEY_PLAYER_RESOURCE_SPENT[player_resource_type] = string.Format("{0}Spent", player_resource_name);
			DATA_KEY_PLAYER_RESOURCE_SPENT_LEVEL[player_resource_type] = string.Format("{0}SpentLevel", player_resource_name);
		}

		// Padding uses Statistics.NULL as the filler value. The append helpers compare each
		// looked-up key against Statistics.NULL and skip it, so padded resources add no fields.
		GameHelperTycoon.pad_missing_enums(DATA_KEY_PLAYER_RESOURCE_ACQUIRED, Statistics.NULL, false);
		GameHelperTycoon.pad_missing_enums(DATA_KEY_PLAYER_RESOURCE_ACQUIRED_LEVEL, Statistics.NULL, false);
		GameHelperTycoon.pad_missing_enums(DATA_KEY_PLAYER_RESOURCE_CURRENT, Statistics.NULL, false);
		GameHelperTycoon.pad_missing_enums(DATA_KEY_PLAYER_RESOURCE_SPENT, Statistics.NULL, false);
		GameHelperTycoon.pad_missing_enums(DATA_KEY_PLAYER_RESOURCE_SPENT_LEVEL, Statistics.NULL, false);
		GameHelperTycoon.pad_missing_enums(DATA_KEY_CURRENCY_SOFT_PPS, Statistics.NULL, false);
		// The UI show-source name table is padded as well, because popup, screen and widget
		// listeners index it directly with their ShowSource value.
		GameHelperTycoon.pad_missing_enums(EnumCache.UI_SHOW_SOURCE, Statistics.NULL, false);

        // Global data is seeded before the flag is set, so queued events flushed next carry the
        // current level, city and currency amounts.
        setup_global_data();

        // The flag must be set before flushing, because send_queued_events returns at once while
        // it is false. This order is what lets the queue drain.
        s_metrics_initialized = true;

		send_queued_events();

		// Started last, so the first heartbeat uses the finished key tables and global data.
		start_coroutine(heartbeat_coroutine());
	}

    // Misc =====================================================
    public static string fetch_game_info()
    {
        // Each line of the report is a label, a colon and a value. Values come from the same
        // sources that append_progression_data reads, but the labels here are literal strings.
        // 1024 is only the starting capacity.
        StringBuilder sb = new StringBuilder(1024);

		// Global callouts we put once in a smaller string.
        sb.AppendLine("UserName: " + PlayerManager.UserName);
        sb.AppendLine("UserID: " + PlayerManager.UserID);
        sb.AppendLine("CurrentPlayerLevel: " + PlayerManager.Level);
        sb.AppendLine("LifetimeTimeInApp: " + Main.SecondsInGame);
        sb.AppendLine("LifetimeSessionNumber: " + Main.Session);
        sb.AppendLine("IsAdTrackingEnabled: " + BOOL_NAME[DeviceUtilities.IsAdTrackingEnabled]);

		// Code for asset bundle information.
		for (int i = 1; i < EnumList.ASSET_BUNDLE_TYPE.Length; ++i)
		{
			// These loops start at index 1, so the first entry of each enum list is never
			// reported. Each bundle line shows whether AssetBundleManager reports that bundle as
			// available on disk.
			AssetBundleType bundle_type = EnumList.ASSET_BUNDLE_TYPE[i];
			sb.AppendLine(string.Format("AssetBundle [{0}] : {1}", EnumCache.ASSET_BUNDLE_TYPE[bundle_type], AssetBundleManager.is_available_on_disk(bundle_type)));
		}

		// Code for player resource information.
		for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
		{
			PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
			// Writes up to five statistic lines per resource, plus a profit-per-second line for
			// soft currencies, and skips names padded with Statistics.NULL.
			append_player_resource_data(sb, player_resource_type);
		}

		// Code for advisor collection.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			// Each lineage is checked in three advisor slots, 0 to 2. Empty slots write nothing,
			// so a lineage with one active advisor produces one line.
			for (int slot = 0, cnt = 3; slot < cnt; ++slot)
			{
				AdvisorBase advisor = AdvisorManager.get_active_advisor(lineage_type, slot);

				if (advisor != null)
				{
					sb.AppendLine(string.Format("[{0}] {1}", EnumCache.LINEAGE_TYPE[lineage_type], advisor.DisplayName));
				}
			}
		}

		// Code for profit boosts.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			
			// The format constants double as labels here, giving lines such as
			// ProfitBoostDurationX: value for a lineage cached as X.
			sb.AppendLine(string.Format(DATA_KEY_PROFIT_BOOST_DURATION, EnumCache.LINEAGE_TYPE[lineage_type]) + ": " + ProfitBoostManager.get_duration(lineage_type));
			sb.AppendLine(string.Format(DATA_KEY_PROFIT_BOOST_MULTIPLIER, EnumCache.LINEAGE_TYPE[lineage_type]) + ": " + ProfitBoostManager.get_multiplier(lineage_type));
		}

		// Code for masters tournament.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			// A lineage is reported only when it has a positive maximum tournament income and a
			// current league. Otherwise the loop moves to the next lineage without writing a line.
			double max_tournament_ips = TournamentManager.get_income_per_second_max(lineage_type);

			if (max_tournament_ips <= 0d)
			{
				continue;
			}

			TournamentLeauge league = TournamentManager.get_current_league(lineage_type);

			if (league == null)
			{
				continue;
			}

			System.DateTime date_tournament_started = TournamentManager.get_date_cached(lineage_type);

			// If they did not participate, this will remain true.
			if (TournamentManager.CurrentPercentile == Percentile.Invalid)
			{
				sb.AppendLine(string.Format("Tournament [{0} {1}] : Did Not Participate", EnumCache.LINEAGE_TYPE[lineage_type], date_tournament_started.ToShortDateString()));
			}
			else
			{
				// Income per second is written with two decimals through
				// StringDefinitions.double_to_string. League name and percentile follow on the
				// next line.
				sb.AppendLine(string.Format("Tournament [{0} {1}] : {2}/sec", EnumCache.LINEAGE_TYPE[lineage_type], date_tournament_started.ToShortDateString(), StringDefinitions.double_to_string(max_tournament_ips, 2)));
				sb.AppendLine(string.Format("Tournament League: {0} {1}", league != null ? league.EditorDisplayName : "NULL", EnumCache.PERCENTILE[TournamentManager.CurrentPercentile]));

				// With no reward for this league and percentile, the reward line is skipped, but
				// the two lines above stay in the report.
				TournamentReward reward = TournamentManager.get_reward(lineage_type, league, TournamentManager.CurrentPercentile);

				if (reward == null)
				{
					continue;
				}

				// Each reward display name is followed by a space, so rewards A and B give "A B "
				// with a trailing space.
				string rewards = string.Empty;

				for (int itr = 0; itr < reward.Rewards.Count; ++itr)
				{
					rewards += reward.Rewards[itr].EditorDisplayName + " ";
				}

				// The claimed label reuses DATA_KEY_CLAIMED, whose value is Claimed, against the
				// literal Unclaimed.
				sb.AppendLine(string.Format("Tournament Reward [{0}] {1}", TournamentManager.IsRewardClaimed ? DATA_KEY_CLAIMED : "Unclaimed", rewards));
			}
		}

		// Code to determine how long it takes the player to progress to the next level.
		sb.AppendLine("SecondsThisLevel:" + Statistics.SecondsThisLevel);
		sb.AppendLine("SecondsSinceUpgrade:" + Statistics.SecondsSinceUpgrade);

		// Current status of purchases.
		sb.AppendLine("LifetimePurchasesCompleted: " + ProductManager.num_purchases<ProductIAPCurrencyPremium>());
		sb.AppendLine("LifetimeOfferwallsCompleted: " + Statistics.NumOfferWallsCompleted);
		sb.AppendLine("LifetimeOfferwallPrimaryCurrencyGained: " + Statistics.OfferWallCurrencyPremium);
		sb.AppendLine("OfferwallPrimaryCurrencyGainedThisLevel: " + Statistics.NumAcquiredOfferWallThisLevel);
		sb.AppendLine("LifetimeVideosCompleted: " + Statistics.NumVideosCompleted);
		sb.AppendLine("VideosCompletedThisLevel: " + Statistics.NumVideosCompletedThisLevel);

		// Core progression status.
        sb.AppendLine("LifetimeAdvisorsCollected: " + AdvisorManager.NumAdvisorsUnlocked);
        sb.AppendLine("LifetimePrestiges: " + Statistics.get_num_prestiges());
		sb.AppendLine("LifetimeMidasTapLevel: " + TapManager.MidasTierCurrent);
		sb.AppendLine("LifetimeTaps: " + Statistics.get_num_taps_house());
		sb.AppendLine("LifetimeHouses: " + Statistics.get_num_purchases(BuildingType.House));
		sb.AppendLine("LifetimeBusinesses: " + Statistics.get_num_purchases(BuildingType.Franchise));
		sb.AppendLine("LifetimeBusinessUpgrades: " + Statistics.get_num_upgrades(BuildingType.Franchise));
		sb.AppendLine("BusinessUpgradesThisLevel: " + Statistics.NumFranchiseUpgradesThisLevel);
		sb.AppendLine("NumQuests: " + Statistics.NumQuestsComplete);
		sb.AppendLine("NumQuestRewards: " + Statistics.NumRewardQuest);

        sb.AppendLine("HighestIAPUSD: " + ProductManager.HighestIAPUSD);
        sb.AppendLine("TotalIAPUSD: " + ProductManager.TotalIAPUSD);
        sb.AppendLine("GemRefund: " + Statistics.NumCurrencyPremiumRefund);

        sb.AppendLine("Language: " + UIManager.Language);
        sb.AppendLine("NumberFormatCurrent: " + EnumCache.NUMBER_FORMAT[UIManager.NumberFormat]);

        // Dates are shown in several bases: the game date, the device date, the game date in local
        // time, both login dates and the current UTC time. Placed side by side, they show any gap
        // between the game clock and the device clock.
        sb.AppendLine("Date: " + GameHelperTycoon.to_short_long_string(Main.Date));
        sb.AppendLine("Date [Device]: " + GameHelperTycoon.to_short_long_string(Main.DateDevice));
        sb.AppendLine("Date [Local]: " + GameHelperTycoon.to_short_long_string(Main.Date.ToLocalTime()));
        sb.AppendLine("Login: " + GameHelperTycoon.to_short_long_string(Main.DateLogin));
        sb.AppendLine("Login [Device]: " + GameHelperTycoon.to_short_long_string(Main.DateLoginDevice));
        sb.AppendLine("UTC Now: " + GameHelperTycoon.to_short_long_string(DateTime.UtcNow));
        sb.AppendLine("Installed on: " + Main.InstallDate);
        sb.AppendLine("Seconds OOS: " + Main.SecondsOutOfSync);
		sb.AppendLine("CurrentTime: " + Main.CurrentTime);
        sb.AppendLine("TimeSinceInstall: " + Main.SecondsSinceInstall);
        sb.AppendLine("InstallTime: " + Main.InstallTime);
        sb.AppendLine("CurrencyPremiumCheater: " + BOOL_NAME[PlayerResourceManager.IsCurrencyPremiumCheater]);
        sb.AppendLine("TimeCheater: " + BOOL_NAME[Main.IsTimeCheater]);
        sb.AppendLine("TimeCheatCounter: " + Main.TimeCheatCounter);

        // Trim removes the newline left by the final AppendLine.
        return sb.ToString().Trim();
    }

	public static Dictionary<string, string> fetch_product_data(ProductSource source)
	{
		// Builds the extra fields for a product event: progression data and current UI state, then
		// the product source. 30 is only a starting capacity, because append_progression_data
		// alone writes more than thirty fixed keys.
		Dictionary<string, string> data = new Dictionary<string, string>(30);

		append_progression_data(data);
		append_ui_data(data);

		// Source is written after the progression and UI fields.
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];

		return data;
	}

	public static void track_event(MetricEventData data)
	{
		// Before setup finishes, events wait in s_event_queue and later come back here through
		// send_queued_events. The currency amounts and session length added below therefore
		// reflect the time of the flush, not the time the event happened.
		if (!s_metrics_initialized)
		{
			s_event_queue.Enqueue(data);
			return;
		}

		// Sync up currency amounts on Flurry so they are more accessible.
		foreach (KeyValuePair<LineageType, PlayerResourceType> kvp in KingdomManager.CURRENCY_SOFT)
		{
			// Each event refreshes every lineage's soft currency amount as global data, formatted
			// with 0.##, so 1234.567 becomes 1234.57 and 5 becomes 5. Lineages mapped to Invalid
			// are skipped.
			if (kvp.Value != PlayerResourceType.Invalid)
			{
				Metrics.add_global_event_data(DATA_KEY_PLAYER_RESOURCE_CURRENT[kvp.Value], PlayerResourceManager.get_amount(kvp.Value).ToString("0.##"));
			}
		}

		// Session length goes into this event's own fields rather than global data, replacing any
		// value already stored under that key.
		data.AdditionalData[DATA_KEY_CURRENT_SESSION_LENGTH] = Main.SecondsCurrentSession.ToString("0.##");


		// Every event is sent at all four levels combined as flags: local, plus the three backend
		// levels.
		Metrics.track_event(data, MetricsLevel.LOCAL | MetricsLevel.FLURRY | MetricsLevel.FIREBASE | MetricsLevel.APPSFLYER);
	}

	public override void editor_validate()
	{
	}

	protected override void on_stop_all_coroutines()
	{
		// Clearing the handles when coroutines are stopped means the handle checks made on the
		// next notification or level change do not treat a stopped coroutine as still running.
		s_coroutine_notifications = null;
		s_coroutine_player_level = null;
	}

	private static void add_listeners()
	{
		// Attaches one static handler to each game event. on_building_upgraded_listener is the
		// only handler that later removes itself.
		Achievement.on_achievement_claimed_event += on_achievement_claimed_listener;
		Achievement.on_achievement_tier_complete_event += on_achievement_tier_complete_listener;
		AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener;
		AdSystem.OnRewardGrantedEvent += on_incentivized_award_points_listener;
		AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
		AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
		BuildingBase.on_building_purchase_event += on_building_purchased_listener;
		BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
		BuildingFranchise.on_franchise_gilded_level_event += on_franchise_gilded_level_listener;
		BuildingFranchise.on_franchise_gilded_tier_event += on_franchise_gilded_tier_listener;
		BuildingFranchise.on_franchise_palette_changed_event += on_franchise_palette_changed_listener;
		DailyGiftManager.on_daily_gift_collected_event += on_daily_gift_collected_listener;
		GameNotificationManager.on_game_notification_processed_event += on_game_notification_processed_listener;
		GameNotificationManager.on_push_notification_processed_event += on_push_notification_processed_listener;
		GCFacebookManager.on_app_invite_completed_event += on_app_invite_completed_listener;
		GCFacebookManager.on_app_request_completed_event += on_app_request_completed_listener;
		GCFacebookManager.on_login_complete_event += on_facebook_login_complete_listener;
		GCFacebookManager.on_logout_complete_event += on_facebook_logout_complete_listener;
		GCGooglePlayGamesManager.on_login_complete_event += on_game_social_login_complete_listener;
		GCGooglePlayGamesManager.on_logout_complete_event += on_game_social_logout_complete_listener;
		GoldEmpireManager.on_gold_empire_advisor_claimed_event += on_gold_empire_advisor_claimed_listener;
		InternalInterstitial.on_show_event += on_internal_interstitial_show_listener;
		KingdomManager.on_kingdom_progression_event += on_kingdom_progression_listener;
		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		Main.on_notifications_toggled_event += on_notifications_toggled_listener;
		PerkPrestige.on_perk_activated_event += on_perk_activated_listener;
		PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
		PlayerResource.on_crate_key_changed_event += on_crate_key_changed_listener;
		PlayerResource.on_currency_festival_changed_event += on_currency_festival_changed_listener;
		PlayerResource.on_currency_gold_empire_changed_event += on_currency_gold_empire_changed_listener;
		PlayerResource.on_currency_premium_changed_event += on_currency_premium_changed_listener;
		PlayerResource.on_currency_prestige_changed_event += on_currency_prestige_changed_listener;
		PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener;
		PlayerResource.on_token_changed_event += on_token_changed_listener;
		PlayerResource.on_vip_changed_event += on_vip_changed_listener;
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupGameSocial.on_achievements_click_event += on_game_social_achievements_click_listener;
		PopupGameSocial.on_leaderboards_click_event += on_game_social_leaderboards_click_listener;
		PopupLuckyEvent.on_watch_click_event += on_lucky_event_watch_click_listener;
		PopupRateUs.on_decline_click_event += on_rate_us_decline_click_listener;
		PopupRateUs.on_feedback_click_event += on_rate_us_feedback_click_listener;
		PopupRateUs.on_rate_click_event += on_rate_us_rate_click_listener;
		PopupReward.on_watch_click_event += on_reward_watch_click_listener;
		PopupVideoIncent.on_watch_click_event += on_video_incent_watch_click_listener;
		ProductBase.on_product_purchased_event += on_product_purchased_listener;
		ProductCoupon.on_product_coupon_claimed_event += on_product_coupon_claimed_listener;
		ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
		QuestDefinition.on_quest_progress_complete_event += on_quest_progress_complete_listener;
		RetentionTreeLever.on_decision_lever_pulled_event += on_lever_pulled_listener;
		RewardBase.on_reward_claim_event += on_reward_claim_listener;
		ScreenAdvisorGachaSpin.on_gacha_user_choice_event += on_gacha_user_choice_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		ScreenFacebookInbox.on_facebook_requests_accepted_event += on_facebook_requests_accepted_listener;
		ScreenFestivalObjectives.on_watch_click_event += on_festival_watch_click_listener;
		ScreenFortuneWheel.on_spin_click_event += on_fortune_wheel_spin_click_listener;
		ScreenSettings.on_feedback_click_event += on_settings_feedback_click_listener;
		ScreenSettings.on_number_format_click_event += on_number_format_click_listener;
		ScreenShop.on_hyperlink_click_event += on_shop_hyperlink_click_listener;
		Statistics.on_kingdom_selected_first_time_event += on_kingdom_selected_first_time_listener;
		ToastBase.on_show_tweens_finished_event += on_toast_show_tweens_finished_listener;
		ToastBase.on_toast_click_event += on_toast_click_listener;
		TournamentManager.on_tournament_enroll_event += on_tournament_enroll_listener;
		TournamentReward.on_tournament_reward_claim_event += on_tournament_reward_claim_listener;
		TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
		TutorialManager.on_tutorial_skip_event += on_tutorial_skip_listener;
		UIBase.on_iron_source_clicked_event += on_iron_source_clicked_listener;
		UIBase.on_tapjoy_clicked_event += on_tapjoy_clicked_listener;
		UIBase.on_watch_video_clicked_event += on_watch_video_clicked_listener;
		WidgetFeatureInfo.on_feature_info_dismiss_event += on_feature_info_dismiss_listener;
		WidgetProductIAP.on_purchase_click_event += on_purchase_click_listener;
	}

	private static void send_queued_events()
	{
		// Ensure a clean send situation when never initialized.
		if (!s_metrics_initialized) { return; }

		// Drains the queue through track_event in first-in, first-out order. The flag check above
		// stops this loop from running before initialization, when track_event would put each
		// event straight back into the queue.
		while (s_event_queue.Count > 0)
		{
			track_event(s_event_queue.Dequeue());
		}
	}

	private static void send_cpe_event(string event_id)
	{
		// Sends a named conversion event through AppsFlyer.track_event. When TapjoyAdapter is
		// initialized and Platforms.IsAmazon is false, the same name is also sent as a completed
		// action. Nothing is sent while offline or in the editor, and nothing here retries it
		// later.
		if (!NetworkStateManager.isConnected || Application.isEditor) { return; }
		AppsFlyer.track_event(event_id);

		if (TapjoyAdapter.IsInitialized && !Platforms.IsAmazon)
		{
			TapjoyAdapter.action_complete(event_id);
		}
	}

    private static void setup_global_data()
    {
		// Seeds the global fields sent with every event: player level, highest kingdom unlocked,
		// premium amount, and each lineage's prestige and soft currency amounts. Later changes are
		// kept current by listeners for level, kingdom, premium and prestige, and by track_event
		// for soft currency.
		Metrics.add_global_event_data(DATA_KEY_CURRENT_PLAYER_LEVEL, PlayerManager.Level.ToString()); // Some reports use the global data as an argument for triggers. Hence, it must be appended to all events.
		Metrics.add_global_event_data(DATA_KEY_CURRENT_CITY, EnumCache.KINGDOM_TYPE[KingdomManager.get_max_kingdom_unlocked()]); // Unlike cities, city ID only go up, they DO NOT change with the cities you are traveling around in.
		Metrics.add_global_event_data(DATA_KEY_PLAYER_RESOURCE_CURRENT[PlayerResourceType.CurrencyPremium], PlayerResourceManager.get_amount(PlayerResourceType.CurrencyPremium).ToString("0.##"));

		foreach (KeyValuePair<LineageType, PlayerResourceType> kvp in KingdomManager.CURRENCY_PRESTIGE)
		{
			// Lineages mapped to Invalid have no currency and are skipped. Amounts are formatted
			// with 0.##.
			if (kvp.Value != PlayerResourceType.Invalid)
			{
				Metrics.add_global_event_data(DATA_KEY_PLAYER_RESOURCE_CURRENT[kvp.Value], PlayerResourceManager.get_amount(kvp.Value).ToString("0.##"));
			}
		}

		foreach (KeyValuePair<LineageType, PlayerResourceType> kvp in KingdomManager.CURRENCY_SOFT)
		{
			if (kvp.Value != PlayerResourceType.Invalid)
			{
				Metrics.add_global_event_data(DATA_KEY_PLAYER_RESOURCE_CURRENT[kvp.Value], PlayerResourceManager.get_amount(kvp.Value).ToString("0.##"));
			}
		}
    }

	private static void track_offerwall_points_awarded(int points)
	{
		// Reports offerwall points as an event in the FreeOffers category, with the point amount
		// plus festival and tournament state.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = points.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_OFFER_WALL_COMPLETED, SUBTYPE_FREE_OFFERS, data));
	}

	private static void track_video_points_awarded(int points)
	{
		// Same shape as the offerwall report, plus the ClassName of the UI that requested the
		// video, or an empty string when UIManager.IncentRequestor is null.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = points.ToString();
		data[DATA_KEY_SOURCE] = UIManager.IncentRequestor != null ? UIManager.IncentRequestor.ClassName : string.Empty;
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_VIDEO_COMPLETED, SUBTYPE_FREE_OFFERS, data));
	}

	// Coroutines ===============================================
	private static System.Collections.IEnumerator heartbeat_coroutine()
	{
		// One dictionary is reused and cleared for every heartbeat. Only unpaused polls advance
		// the countdown: a saved 45 seconds becomes 15, then -15, which fires the heartbeat and
		// resets the countdown to 600.
		Dictionary<string, string> data = new Dictionary<string, string>();

		while (true)
		{
			yield return WAIT_FOR_HEARTBEAT;

			// A paused poll leaves the saved countdown untouched, so paused time is not counted.
			if (Main.IsPaused) { continue; }

			HeartbeatSecondsRemaining -= HEARTBEAT_POLL_RATE;

			if (HeartbeatSecondsRemaining > 0f) { continue; }

			// The countdown is reset to the full rate rather than carrying the negative remainder,
			// so any overshoot of up to one poll interval is dropped.
			HeartbeatSecondsRemaining = HEARTBEAT_RATE;

			data.Clear();
			append_progression_data(data);

			track_event(new MetricEventData(DATA_KEY_HEARTBEAT, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, data));
			// Runs a full garbage collection after each heartbeat, once per heartbeat interval of
			// unpaused play.
			System.GC.Collect();
		}
	}

	private static System.Collections.IEnumerator notifications_coroutine()
	{
		// Waiting one frame lets every notification processed in the same frame join this batch
		// before it is reported.
		yield return null;

		if (s_notifications.Count == 0)
		{
			yield break;
		}

		// Sorting by FireTime makes the comma-separated names appear in firing order, for example
		// A,B,C for three notifications with increasing fire times.
		s_notifications.Sort(delegate (GameNotificationBase x, GameNotificationBase y)
		{
			return x.FireTime.CompareTo(y.FireTime);
		});

		StringBuilder sb = new StringBuilder();

		for (int itr = 0, cnt = s_notifications.Count; itr < cnt; ++itr)
		{
			if (itr > 0) { sb.Append(','); }
			sb.Append(EnumCache.NOTIFICATION_TYPE[s_notifications[itr].NotificationType]);
		}

		// The list is cleared before tracking, so notifications that arrive after this point start
		// a new batch.
		s_notifications.Clear();

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_NAME] = sb.ToString();

		track_event(new MetricEventData(DATA_KEY_LOCAL, SUBTYPE_NOTIFICATION, data));
		// Clearing the handle lets the next processed notification start a new batch coroutine.
		s_coroutine_notifications = null;
	}

	private static System.Collections.IEnumerator player_level_coroutine()
	{
		// Waits MAX_FRANCHISE_TIER_DELAY seconds before taking the progression snapshot for the
		// LevelUp event.
		yield return WAIT_FOR_MAX_FRANCHISE_TIER;

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_LEVEL_UP, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, data));
		// Clears the handle once the LevelUp event has been sent.
		s_coroutine_player_level = null;
	}

	// Event Listeners ==========================================
	private static void append_advisor_data(Dictionary<string, string> data, AdvisorBase advisor)
	{
		// Writes the advisor's ID, levels and counts. NewAdvisor is True only when the current
		// count is exactly 1, and LevelUp is True only when LevelProgress is exactly 0.
		data[DATA_KEY_ADVISOR_ID] = advisor.UniqueID;
		data[DATA_KEY_NEW_ADVISOR] = BOOL_NAME[advisor.CurrentCount == 1];
		data[DATA_KEY_LEVEL_UP] = BOOL_NAME[advisor.LevelProgress == 0f];
		data[DATA_KEY_LEVEL] = advisor.Level.ToString();
		data[DATA_KEY_LEVEL_GACHA] = advisor.LevelGacha.ToString();
		data[DATA_KEY_LEVEL_SHOP] = advisor.LevelShop.ToString();
		data[DATA_KEY_ADVISOR_COUNT] = advisor.CurrentCount.ToString();
		data[DATA_KEY_ADVISOR_COUNT_GACHA] = advisor.CurrentCountGacha.ToString();
		data[DATA_KEY_ADVISOR_COUNT_SHOP] = advisor.CurrentCountShop.ToString();
	}

	private static void append_festival_data(Dictionary<string, string> data)
	{
		// Adds festival type and state only while FestivalManager.IsAvailable. Otherwise the
		// dictionary is left unchanged, so reports see the fields absent rather than empty.
		if (!FestivalManager.IsAvailable) { return; }
		data[DATA_KEY_FESTIVAL_TYPE] = EnumCache.FESTIVAL_TYPE[FestivalManager.ActiveFestival];
		data[DATA_KEY_FEATURE_STATE] = EnumCache.FEATURE_STATE[FestivalManager.FeatureState];
	}

	private static void append_player_resource_data(StringBuilder sb, PlayerResourceType player_resource_type)
	{
		// Generate the entire string at once and only do one write.
		string key = string.Empty;

		// Text version of the per-resource fields for fetch_game_info. Each statistic becomes a
		// key: value line with two decimals, written only when the table holds a key that is not
		// Statistics.NULL.
		if (DATA_KEY_PLAYER_RESOURCE_ACQUIRED.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			sb.AppendLine(key + ": " + StringDefinitions.double_to_string(Statistics.get_num_acquired(player_resource_type), 2));
		}
		if (DATA_KEY_PLAYER_RESOURCE_ACQUIRED_LEVEL.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			sb.AppendLine(key + ": " + StringDefinitions.double_to_string(Statistics.get_num_acquired_this_level(player_resource_type), 2));
		}
		if (DATA_KEY_PLAYER_RESOURCE_CURRENT.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			sb.AppendLine(key + ": " + StringDefinitions.double_to_string(PlayerResourceManager.get_amount(player_resource_type), 2));
		}
		if (DATA_KEY_PLAYER_RESOURCE_SPENT.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			sb.AppendLine(key + ": " + StringDefinitions.double_to_string(Statistics.get_num_spent(player_resource_type), 2));
		}
		if (DATA_KEY_PLAYER_RESOURCE_SPENT_LEVEL.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			sb.AppendLine(key + ": " + StringDefinitions.double_to_string(Statistics.get_num_spent_this_level(player_resource_type), 2));
		}
		// Soft currencies also get a profit-per-second line.
		if (PlayerResourceManager.is_currency_soft(player_resource_type))
		{
			append_profit_per_second(sb, player_resource_type);
		}
	}

	private static void append_player_resource_data(Dictionary<string, string> data, PlayerResourceType player_resource_type)
	{
		// Generate the entire string at once and only do one write.
		string key = string.Empty;

		// Dictionary version of the same fields, used for events. It formats values with 0.##
		// instead of two fixed decimals and uses the same key names as the text version.
		if (DATA_KEY_PLAYER_RESOURCE_ACQUIRED.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			data[key] = Statistics.get_num_acquired(player_resource_type).ToString("0.##");
		}
		if (DATA_KEY_PLAYER_RESOURCE_ACQUIRED_LEVEL.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			data[key] = Statistics.get_num_acquired_this_level(player_resource_type).ToString("0.##");
		}
		if (DATA_KEY_PLAYER_RESOURCE_CURRENT.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			data[key] = PlayerResourceManager.get_amount(player_resource_type).ToString("0.##");
		}
		if (DATA_KEY_PLAYER_RESOURCE_SPENT.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			data[key] = Statistics.get_num_spent(player_resource_type).ToString("0.##");
		}
		if (DATA_KEY_PLAYER_RESOURCE_SPENT_LEVEL.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			data[key] = Statistics.get_num_spent_this_level(player_resource_type).ToString("0.##");
		}
		if (PlayerResourceManager.is_currency_soft(player_resource_type))
		{
			append_profit_per_second(data, player_resource_type);
		}
	}

	private static void append_profit_per_second(StringBuilder sb, PlayerResourceType player_resource_type)
	{
		string key = string.Empty;

		// Profit per second is read for the lineage that owns the soft currency and excludes timed
		// bonuses. Resources with no PPS name, or a name padded with Statistics.NULL, write
		// nothing.
		if (DATA_KEY_CURRENCY_SOFT_PPS.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			LineageType lineage_type = KingdomManager.get_lineage_type(player_resource_type);
			sb.AppendLine(key + ": " + StringDefinitions.double_to_string(BuildingManager.get_income_per_second_no_timed_bonus(lineage_type), 2));
		}
	}

	private static void append_profit_per_second(Dictionary<string, string> data, PlayerResourceType player_resource_type)
	{
		string key = string.Empty;

		// Same lookup as the text overload, but writes the value as a 0.## field.
		if (DATA_KEY_CURRENCY_SOFT_PPS.TryGetValue(player_resource_type, out key) && key != Statistics.NULL)
		{
			LineageType lineage_type = KingdomManager.get_lineage_type(player_resource_type);
			data[key] = BuildingManager.get_income_per_second_no_timed_bonus(lineage_type).ToString("0.##");
		}
	}

	private static void append_popup_dismiss_data(PopupBase popup, Dictionary<string, string> data)
	{
		// Adds popup-specific fields on dismissal, taking the first popup type that matches; other
		// popups add nothing. Most values come from static state on the popup class, except the
		// advisor on PopupAdvisorProductAvailable and IsDeclined on PopupStarterPack, which are
		// read from the instance.
		if (popup is PopupAdvisorProductAvailable)
		{
			PopupAdvisorProductAvailable cast = popup as PopupAdvisorProductAvailable;

			if (cast.Advisor != null)
			{
				data[DATA_KEY_ADVISOR_ID] = cast.Advisor.UniqueID;
			}
		}
		else if (popup is PopupLuckyEvent)
		{
			data[DATA_KEY_CHURN] = LuckyEventManager.IsTriggeredFromCache ? "1" : "0"; // Old convention, keep here so we don't break Flurry reporting.
			data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		}
		else if (popup is PopupMidasTap)
		{
			data[DATA_KEY_MIDAS_TAP_LEVEL] = TapManager.MidasTierCurrent.ToString();
		}
		else if (popup is PopupNotEnoughCurrencyPremium)
		{
			// Declined is always written for the not-enough-currency popups, and the price status
			// only when it is not Invalid.
			data[DATA_KEY_DECLINED] = BOOL_NAME[PopupNotEnoughCurrencyPremium.IsDeclined];

			if (PopupNotEnoughCurrencyPremium.PriceStatus != PriceStatus.Invalid)
			{
				data[DATA_KEY_PRICE_STATUS] = EnumCache.PRICE_STATUS[PopupNotEnoughCurrencyPremium.PriceStatus];
			}
		}
		else if (popup is PopupNotEnoughCurrencySoft)
		{
			data[DATA_KEY_DECLINED] = BOOL_NAME[PopupNotEnoughCurrencySoft.IsDeclined];

			if (PopupNotEnoughCurrencySoft.PriceStatus != PriceStatus.Invalid)
			{
				data[DATA_KEY_PRICE_STATUS] = EnumCache.PRICE_STATUS[PopupNotEnoughCurrencySoft.PriceStatus];
			}
		}
		else if (popup is PopupOfflineIncome)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.POPUP_OFFLINE_INCOME_VARIANT[PopupOfflineIncome.ActiveVariant];
		}
		else if (popup is PopupStarterPack)
		{
			PopupStarterPack cast = popup as PopupStarterPack;

			data[DATA_KEY_DECLINED] = BOOL_NAME[cast.IsDeclined];
			data[DATA_KEY_PACKAGE] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[StarterPack.ProductVariant];
		}
	}

	private static void append_internal_interstitial_show_data(InternalInterstitial interstitial, Dictionary<string, string> data)
	{
		// Fills OfferDisplayed for interstitials that advertise a product. The token gacha
		// interstitial accepts an IAP, shop or video product; the gold version accepts IAP or shop
		// products. An IAP reports its variant name, the others report their display name, and any
		// other product leaves the field unset.
		if (interstitial is InternalInterstitialFlashDeal)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[InternalInterstitialFlashDeal.Product.ProductVariant];
		}
		else if (interstitial is InternalInterstitialSale)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[InternalInterstitialSale.Product.ProductVariant];
		}
		else if (interstitial is InternalInterstitialGacha)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[InternalInterstitialGacha.Product.ProductVariant];
		}
		else if (interstitial is InternalInterstitialTokenGacha)
		{
			ProductBase product = InternalInterstitialTokenGacha.Product;

			ProductIAPCurrencyPremium product_iap = product as ProductIAPCurrencyPremium;
			ProductShop product_shop = product as ProductShop;
			ProductVideo product_video = product as ProductVideo;

			if (product_iap != null)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product_iap.ProductVariant];
			}
			else if (product_shop != null)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = product_shop.DisplayName;
			}
			else if (product_video != null)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = product_video.DisplayName;
			}

		}
		else if (interstitial is InternalInterstitialTokenGachaGold)
		{
			ProductBase product = InternalInterstitialTokenGachaGold.Product;

			ProductIAPCurrencyPremium product_iap = product as ProductIAPCurrencyPremium;
			ProductShop product_shop = product as ProductShop;

			if (product_iap != null)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product_iap.ProductVariant];
			}
			else if (product_shop != null)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = product_shop.DisplayName;
			}
		}
	}

	private static void append_popup_show_data(PopupBase popup, Dictionary<string, string> data)
	{
		// Adds popup-specific fields when a popup appears, taking the first popup type in this
		// chain that matches. Popups of other types add nothing.
		if (popup is PopupAdvisorInfo)
		{
			AdvisorBase advisor = (popup as PopupAdvisorInfo).Advisor;

			data[DATA_KEY_ADVISOR_ID] = advisor.UniqueID;
			data[DATA_KEY_LEVEL] = advisor.Level.ToString();
		}
		else if (popup is PopupAdvisorProductAvailable)
		{
			data[DATA_KEY_ADVISOR_ID] = (popup as PopupAdvisorProductAvailable).Advisor.UniqueID;
		}
		else if (popup is PopupCurrencyGoldEmpireOffer)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[PopupCurrencyGoldEmpireOffer.ProductVariant];
		}
		else if (popup is PopupCurrencyPremiumSubscriptionCollect)
		{
			// Subscription fields: days collected, whether time has run out (SecondsRemaining of
			// zero or less counts as expired), and days remaining.
			data[DATA_KEY_DAY_NUMBER] = CurrencyPremiumSubscription.CollectedDays.ToString("0.##");
			data[DATA_KEY_EXPIRED] = BOOL_NAME[CurrencyPremiumSubscription.SecondsRemaining <= 0d];
			data[DATA_KEY_REMAINING] = CurrencyPremiumSubscription.DaysRemaining.ToString();
		}
		else if (popup is PopupFestivalCrates)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[PopupFestivalCrates.ProductVariant];
		}
		else if (popup is PopupLuckyEvent)
		{
			// With no pending lucky event, this popup adds nothing. The name table depends on
			// event size: small events read LUCKY_EVENT_NAMES_SMALL, all others
			// LUCKY_EVENT_NAMES_BIG.
			LuckyEvent lucky_event = LuckyEventManager.PendingLuckyEvent;
			if (lucky_event == null) { return; }

			Dictionary<LuckyEventType, string> LUCKY_EVENT_NAMES = lucky_event.LuckyEventSize == LuckyEventSize.Small ? LuckyEventDefinition.LUCKY_EVENT_NAMES_SMALL : LuckyEventDefinition.LUCKY_EVENT_NAMES_BIG;
			data[DATA_KEY_BIZ_BONUS_TYPE] = LUCKY_EVENT_NAMES[lucky_event.LuckyEventType];
			data[DATA_KEY_TYPE] = LuckyEventManager.IsIncentAvailable ? "Video" : "NotVideo";
			data[DATA_KEY_CHURN] = LuckyEventManager.IsTriggeredFromCache ? "1" : "0"; // Old convention, keep here so we don't break Flurry reporting.
			data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		}
		else if (popup is PopupMidasTap)
		{
			data[DATA_KEY_MIDAS_TAP_LEVEL] = TapManager.MidasTierCurrent.ToString();
		}
		else if (popup is PopupNotEnoughCurrencyPremium)
		{
			// Reports the IAP variant on offer when there is one; otherwise reports the popup's
			// own variant name.
			if (PopupNotEnoughCurrencyPremium.ProductVariant != ProductIAPCurrencyPremium.Variant.Invalid)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[PopupNotEnoughCurrencyPremium.ProductVariant];
			}
			else
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[PopupNotEnoughCurrencyPremium.CurrentVariant];
			}
		}
		else if (popup is PopupNotEnoughCurrencySoft)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT[PopupNotEnoughCurrencySoft.CurrentVariant];
		}
		else if (popup is PopupProductCoupon)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[PopupProductCoupon.ProductVariant];
		}
		else if (popup is PopupProfitBoost)
		{
			// Type reports how the boost would be paid: a held profit boost token takes
			// precedence, then the A/B flag selects video, and otherwise premium currency.
			// OfferDisplayed is the active lineage's multiplier with one decimal, so 2 becomes
			// 2.0.
			bool b = PlayerResourceManager.get_amount(PlayerResourceType.TokenProfitBoost) > 0d;

			data[DATA_KEY_ACTIVATED] = BOOL_NAME[ProfitBoostManager.get_seconds_remaining(KingdomManager.ActiveLineage) > 0d];
			data[DATA_KEY_OFFER_DISPLAYED] = ProfitBoostManager.get_multiplier(KingdomManager.ActiveLineage, true).ToString("0.0");
			data[DATA_KEY_TYPE] = b ? EnumCache.PROFIT_BOOST_SOURCE[ProfitBoostSource.TokenProfitBoost] : ABVariables.PROFIT_BOOST_IS_VIDEO_ENABLED.Value ? EnumCache.PROFIT_BOOST_SOURCE[ProfitBoostSource.Video] : EnumCache.PROFIT_BOOST_SOURCE[ProfitBoostSource.CurrencyPremium];
		}
		else if (popup is PopupProfitBoostProduct)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[PopupProfitBoostProduct.ProductVariant];
		}
		else if (popup is PopupRemoveAds)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[PopupRemoveAds.ProductVariant];
		}
		else if (popup is PopupRewardVault)
		{
			// The reward vault names the daily bonus resource only when that bonus is unlocked and
			// available.
			if (!IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PLAYER_RESOURCE_TYPE[IncentivizeManager.TapjoyDailyBonus.PlayerResourceType];
			}
		}
		else if (popup is PopupStarterPack)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[StarterPack.ProductVariant];
		}
	}

	private static void append_screen_dismiss_data(ScreenBase screen, Dictionary<string, string> data)
	{
		// Only the shop adds fields on dismissal: whether a premium sale is running at that
		// moment, and the shop's current product variant.
		if (screen is ScreenShop)
		{
			// Note: This follows the old data path of if the sale is available when the shop closes, this may not be the shop that the player purchased.
			data[DATA_KEY_SALE] = BOOL_NAME[CurrencyPremiumSale.IsAvailable];
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[ScreenShop.ProductVariant];
		}
	}

	private static void append_screen_show_data(ScreenBase screen, Dictionary<string, string> data)
	{
		if (screen is ScreenMenu)
		{
			// Adds screen-specific fields for the menu, shop and VIP screens. The menu names the
			// daily bonus only when the A/B flag shows the offer wall in the menu and the bonus is
			// unlocked and available. It adds the banner type only when that type is not Invalid.
			if (ABVariables.OFFER_WALL_SHOW_IN_MENU.Value && !IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PLAYER_RESOURCE_TYPE[IncentivizeManager.TapjoyDailyBonus.PlayerResourceType];
			}

			MenuBannerInfoType banner_draw = UIManager.HUDTop.CurrentMenuBannerInfoType;

			if (banner_draw != MenuBannerInfoType.Invalid)
			{
				data[DATA_KEY_TYPE] = EnumCache.MENU_BANNER_INFO_TYPE[banner_draw];
			}
		}
		else if (screen is ScreenShop)
		{
			// Note: This may be wrong if the player somehow backs completely out of a sale and keeps the same shop open.
			HUDBottom.ShopBannerInfoType banner_type = UIManager.HUDBottom.CurrentShopBannerInfoType;

			if (banner_type != HUDBottom.ShopBannerInfoType.Invalid)
			{
				data[DATA_KEY_TYPE] = EnumCache.SHOP_BANNER_INFO_TYPE[banner_type];
			}

			// For now, only reports the first pack that is available since there can only be one pack at a time.
			List<ProductIAPCurrencyPremium> available_products = ProductManager.get_available_products_iap_currency_premium();
			// FirstOrDefault returns null when no available product is a pack, and then
			// OfferDisplayed is left out.
			ProductIAPCurrencyPremium product = available_products.FirstOrDefault(x => x.IsPack);

			if (product != null)
			{
				data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product.ProductVariant];
			}
		}
		else if (screen is ScreenVIP)
		{
			// VIP fields: expired when SecondsRemaining is zero or less, the VIP level, and the
			// remaining seconds with 0.##.
			data[DATA_KEY_EXPIRED] = BOOL_NAME[VIPManager.SecondsRemaining <= 0d];
			data[DATA_KEY_LEVEL] = VIPManager.Level.ToString();
			data[DATA_KEY_TIME] = VIPManager.SecondsRemaining.ToString("0.##");
		}
	}

	private static void append_progression_data(Dictionary<string, string> data)
	{
		// Writes the large snapshot of lifetime and per-level progress shared by heartbeat,
		// level-up, purchase and other events, then appends festival and tournament state. Keys
		// already present in data are overwritten, so a caller that writes one of these keys
		// beforehand loses its value.
		data[DATA_KEY_LIFETIME_IN_APP] = Main.SecondsInGame.ToString("0.##");
		data[DATA_KEY_LIFETIME_SESSION_NUMBER] = Main.Session.ToString();
		data[DATA_KEY_AD_TRACKING] = BOOL_NAME[DeviceUtilities.IsAdTrackingEnabled];

		// Skips index 0 of the resource list. Each remaining resource adds up to five statistic
		// fields, plus profit per second for soft currencies.
		for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
		{
			PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
			append_player_resource_data(data, player_resource_type);
		}

		data[DATA_KEY_SECONDS_THIS_LEVEL] = Statistics.SecondsThisLevel.ToString("0.##");
		data[DATA_KEY_SECONDS_SINCE_UPGRADE] = Statistics.SecondsSinceUpgrade.ToString("0.##");

		// Premium spent this level is written under its own name here, separately from the
		// per-resource fields produced by the loop above.
		data[DATA_KEY_CURRENCY_PREMIUM_SPENT_THIS_LEVEL] = Statistics.get_num_spent_this_level(PlayerResourceType.CurrencyPremium).ToString("0.##");
		data[DATA_KEY_LIFETIME_PURCHASES_COMPLETED] = ProductManager.num_purchases<ProductIAPCurrencyPremium>().ToString("0.##");
		data[DATA_KEY_LIFETIME_OFFERWALLS_COMPLETED] = Statistics.NumOfferWallsCompleted.ToString();
		data[DATA_KEY_LIFETIME_OFFERWALL_PRIMARY_CURRENCY_GAINED] = Statistics.OfferWallCurrencyPremium.ToString("0.##");
		data[DATA_KEY_OFFERWALL_PREMIUM_CURRENCY_GAINED_THIS_LEVEL] = Statistics.NumAcquiredOfferWallThisLevel.ToString("0.##");
		data[DATA_KEY_LIFETIME_VIDEOS_COMPLETED] = Statistics.NumVideosCompleted.ToString();
		data[DATA_KEY_VIDEOS_COMPLETED_THIS_LEVEL] = Statistics.NumVideosCompletedThisLevel.ToString();
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		data[DATA_KEY_LIFETIME_ADVISORS_COLLECTED] = AdvisorManager.NumAdvisorsUnlocked.ToString();
		data[DATA_KEY_LIFETIME_PRESTIGES] = Statistics.get_num_prestiges().ToString();
		data[DATA_KEY_LIFETIME_MIDAS_TAP_LEVEL] = TapManager.MidasTierCurrent.ToString();
		data[DATA_KEY_LIFETIME_TAPS] = Statistics.get_num_taps_house().ToString();
		data[DATA_KEY_LIFETIME_HOUSES] = Statistics.get_num_purchases(BuildingType.House).ToString();
		data[DATA_KEY_LIFETIME_BUSINESSES] = Statistics.get_num_purchases(BuildingType.Franchise).ToString();
        data[DATA_KEY_LIFETIME_BUSINESS_UPGRADES] = Statistics.get_num_upgrades(BuildingType.Franchise).ToString();
		data[DATA_KEY_BUSINESS_UPGRADES_THIS_LEVEL] = Statistics.NumFranchiseUpgradesThisLevel.ToString();
        data[DATA_KEY_NUM_QUESTS] = Statistics.NumQuestsComplete.ToString();
        data[DATA_KEY_NUM_QUEST_REWARDS] = Statistics.NumRewardQuest.ToString();

		// Two fields per lineage, starting from index 1, named through the profit boost format
		// strings.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			data[string.Format(DATA_KEY_PROFIT_BOOST_DURATION, EnumCache.LINEAGE_TYPE[lineage_type])] = ProfitBoostManager.get_duration(lineage_type).ToString("0.##");
			data[string.Format(DATA_KEY_PROFIT_BOOST_MULTIPLIER, EnumCache.LINEAGE_TYPE[lineage_type])] = ProfitBoostManager.get_multiplier(lineage_type).ToString("0.##");
		}

		data[DATA_KEY_HIGHEST_IAP_USD] = ProductManager.HighestIAPUSD.ToString("0.##");
        data[DATA_KEY_TOTAL_IAP_USD] = ProductManager.TotalIAPUSD.ToString("0.##");
        data[DATA_KEY_CURRENCY_PREMIUM_REFUND] = Statistics.NumCurrencyPremiumRefund.ToString();
        data[DATA_KEY_LANGUAGE] = UIManager.Language;
        data[DATA_KEY_NUMBER_FORMAT_CURRENT] = EnumCache.NUMBER_FORMAT[UIManager.NumberFormat];
        data[DATA_KEY_CURRENT_DATE] = GameHelperTycoon.to_short_long_string(Main.Date);
        data[DATA_KEY_CURRENT_TIME] = Main.CurrentTime.ToString("0.##");
        data[DATA_KEY_INSTALL_TIME] = Main.InstallTime.ToString("0.##");
        data[DATA_KEY_TIME_SINCE_INSTALL] = Main.SecondsSinceInstall.ToString("0.##");
        data[DATA_KEY_CURRENCY_PREMIUM_CHEATER] = BOOL_NAME[PlayerResourceManager.IsCurrencyPremiumCheater];
        data[DATA_KEY_TIME_CHEATER] = BOOL_NAME[Main.IsTimeCheater];
        data[DATA_KEY_TIME_CHEAT_COUNTER] = Main.TimeCheatCounter.ToString();

		// Use hardcoded constants here since this is meant for Flurry only, we don't need to send this with crossed promo or retention logic.
		if (PlayerManager.Level == 4)
		{
			// Only at player level exactly 4: the franchises at indices 1 to 4 of the franchise
			// list report their building level. Each key is Level plus the franchise name, such as
			// LevelX for a franchise cached as X.
			for (int itr = 1; itr <= 4; ++itr)
			{
				FranchiseType type = EnumList.FRANCHISE_TYPE[itr];
				data[DATA_KEY_LEVEL + EnumCache.FRANCHISE_TYPE[type]] = BuildingManager.get_franchise(type).Level.ToString();
			}
		}

		// Festival and tournament fields are written last and overwrite their keys if those are
		// already present.
		append_festival_data(data);
		append_tournament_data(data);
	}

	private static void append_tournament_data(Dictionary<string, string> data)
	{
		// Writes fields only while the tournament is available: feature state and enrollment, plus
		// the guest flag and reward count for enrolled players.
		if (!TournamentManager.IsAvailable) { return; }

		data[DATA_KEY_FEATURE_STATE] = EnumCache.FEATURE_STATE[TournamentManager.FeatureState];

		if (TournamentManager.IsEnrolled)
		{
            data[DATA_KEY_NUM_TOURNAMENT_ENROLLED] = BOOL_NAME[true];
            // Guest is True when the social login reports not logged in, or reports no current
            // user.
            data[DATA_KEY_NUM_TOURNAMENT_GUEST] = BOOL_NAME[!GCFacebookManager.Instance.IsLoggedIn || GCFacebookManager.Instance.CurrentUser == null];
			data[DATA_KEY_NUM_TOURNAMENT_REWARDS] = Statistics.NumTournamentRewards.ToString();
		}
		else
		{
			data[DATA_KEY_NUM_TOURNAMENT_ENROLLED] = BOOL_NAME[false];
		}
	}

	private static void append_ui_data(Dictionary<string, string> data)
	{
		// Names the active popup, or the active screen when no popup is open, together with its
		// show source. QuestTierRare is added in every case.
		PopupBase popup = PopupManager.get_active();
		ScreenBase screen = ScreenManager.get_active();

		if (popup != null)
		{
			data[DATA_KEY_POPUP_NAME] = popup.ClassName;
			data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[popup.ShowSource];
		}
		else if (screen != null)
		{
			data[DATA_KEY_SCREEN_NAME] = screen.ClassName;
			data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[screen.ShowSource];
		}

		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
	}

	private static string get_reward_type(RewardBase reward)
	{
		// Returns the advisor's UniqueID for advisor rewards, or an empty string when that reward
		// has no advisor. Resource rewards return the resource name, and every other reward type
		// returns an empty string.
		if (reward is RewardAdvisor)
		{
			AdvisorBase advisor = (reward as RewardAdvisor).Advisor;
			return advisor != null ? advisor.UniqueID : string.Empty;
		}
		else if (reward is RewardPlayerResource)
		{
			return EnumCache.PLAYER_RESOURCE_TYPE[(reward as RewardPlayerResource).PlayerResourceType];
		}
		else
		{
			return string.Empty;
		}
	}

	private static string get_ui_category(UIBase ui_base)
	{
		// Maps a few UI classes to a tertiary category and returns null for everything else, in
		// which case callers send the event with two types only. Offer wall rewards are split by
		// the last incent type: IronSource gives CrateKeyRewards, any other type GemRewards.
		if (ui_base is ScreenMenu)
		{
			return SUBTYPE_MENU;
		}
		else if (ui_base is PopupLuckyEvent)
		{
			return SUBTYPE_LUCKY_EVENT;
		}
		else if (ui_base is PopupProfitBoost)
		{
			return SUBTYPE_PROFIT_BOOST;
		}
		else if (ui_base is ScreenShop)
		{
			return SUBTYPE_SHOP;
		}
		else if (ui_base is PopupConfirmation)
		{
			return SUBTYPE_CONFIRMATION;
		}
		else if (ui_base is PopupOfferWallRewards)
		{
			return (IncentivizeManager.LastIncentType == IncentType.IronSource) ? SUBTYPE_CRATE_KEY_REWARDS : SUBTYPE_CURRENCY_PREMIUM_REWARDS;
		}
		else if (ui_base is PopupRewardVault)
		{
			return SUBTYPE_REWARD_VAULT;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// The Conditional attributes remove every call to this method unless DEBUG or UNITY_EDITOR is
	/// defined. The text is built from the inside out: event name and value first, then the
	/// tertiary, secondary and primary types are each prefixed with a slash, giving
	/// Primary/Secondary/Tertiary/Event: value, followed by the extra fields in brackets.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private static void log(MetricEventData data)
	{
		string log = data.EventName;

		if (data.HasEventValue)
		{
			log += ": " + data.ValueToString;
		}

		if (!string.IsNullOrEmpty(data.TertiaryType))
		{
			log = data.TertiaryType + "/" + log;
		}

		if (!string.IsNullOrEmpty(data.SecondaryType))
		{
			log = data.SecondaryType + "/" + log;
		}

		if (!string.IsNullOrEmpty(data.PrimaryType))
		{
			log = data.PrimaryType + "/" + log;
		}

		log = "GameMetrics: New Event - " + log;

		if (data.AdditionalData != null && data.AdditionalData.Count > 0)
		{
			log += " [ ";

			foreach (KeyValuePair<string, string> kvp in data.AdditionalData)
			{
				log += " {" + kvp.Key + ": " + kvp.Value + "} ";
			}

			log += " ]";
		}

		if (Application.isEditor)
		{
			// In the editor the text is wrapped in an olive rich-text color tag.
			log = "<color=olive>" + log + "</color>";
		}
	}

	/// <summary>
	/// Achievement|claimed
	/// --------------------
	/// Triggered when a player claims an achievement tier.
	/// </summary>
	private static void on_achievement_claimed_listener(Achievement achievement, int tier)
	{
		// The tier is passed as the event value. Only the achievement ID goes into the fields,
		// without the progression snapshot that the completed event carries.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = achievement.UniqueID;

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, SUBTYPE_ACHIEVEMENTS, data, tier));
	}

	/// <summary>
	/// Achievement|completed
	/// ----------------------
	/// Triggered when a player completes an achievement tier.
	/// </summary>
	private static void on_achievement_tier_complete_listener(Achievement achievement, int tier)
	{
		// Progression data is added before Type, so the achievement ID is the value left under the
		// Type key.
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);
		data[DATA_KEY_TYPE] = achievement.UniqueID;

		track_event(new MetricEventData(DATA_KEY_COMPLETED, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, SUBTYPE_ACHIEVEMENTS, data, tier));
	}

	/// <summary>
	/// Advertising ID was obtained. Initialize the metrics backends.
	/// </summary>
	private static void on_advertiser_id_obtained_listener(string id)
	{
		// Backend initialization runs from this callback and receives the ID, whether this is the
		// first session, and whether this is a debug build.
		Metrics.initialize(id, Main.IsFirstSession, DebugManager.IsDebugBuild);
	}

	/// <summary>
	/// Advisor|earned
	/// --------------
	/// Triggered when a player earns a new advisor.
	/// </summary>
	private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
	{
		// Sends the first-advisor conversion event whenever the unlocked total is exactly 1 at the
		// time of a count change.
		if (AdvisorManager.NumAdvisorsUnlocked == 1)
		{
			send_cpe_event("FirstAdvisorCollected");
		}

		Dictionary<string, string> data = new Dictionary<string, string>();

		append_advisor_data(data, advisor);
		data[DATA_KEY_SOURCE] = EnumCache.ADVISOR_SOURCE[source];

		// Consumes the gacha token flag. If a token was spent before this advisor arrived, the
		// event reports a free resource used and names the token type; the flag is then reset for
		// the next spin.
		if (s_token_gacha_used != PlayerResourceType.Invalid)
		{
			data[DATA_KEY_FREE_RESOURCE_USED] = BOOL_NAME[true];
			data[DATA_KEY_TYPE] = EnumCache.PLAYER_RESOURCE_TYPE[s_token_gacha_used];
		}
		else
		{
			data[DATA_KEY_FREE_RESOURCE_USED] = BOOL_NAME[false];
		}

		s_token_gacha_used = PlayerResourceType.Invalid;

		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_GAMEPLAY, SUBTYPE_ADVISORS, data));
	}

	/// <summary>
	/// Advisor|activated
	/// ------------------
	/// Triggered when a player changes an advisor.
	/// </summary>
	private static void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		// Clearing a slot sends nothing. The outgoing advisor's ID and active seconds are added
		// only when an advisor was replaced.
		if (new_advisor == null) { return; }

		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_ADVISOR_SWAPPED_IN] = new_advisor.UniqueID;

		if (old_advisor != null)
		{
			data[DATA_KEY_ADVISOR_SWAPPED_OUT] = old_advisor.UniqueID;
			data[DATA_KEY_TIME] = old_advisor.SecondsActivated.ToString("0.##");
		}

		track_event(new MetricEventData(DATA_KEY_ACTIVATED, SUBTYPE_GAMEPLAY, SUBTYPE_ADVISORS, data));
	}

	/// <summary>
	/// Facebook|inviteSent
	/// -------------------
	/// Triggered when a player sends facebook app invite(s).
	/// </summary>
	private static void on_app_invite_completed_listener(List<string> friends, string id)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// Amount is the number of friends in the invite.
		data[DATA_KEY_AMOUNT] = friends.Count.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_INVITE_SENT, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// Facebook|requestSent
	/// --------------------
	/// Triggered when a player sends facebook app request(s).
	/// </summary>
	private static void on_app_request_completed_listener(List<string> friends, string id)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = friends.Count.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_REQUEST_SENT, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// City|earned
	/// ------------
	/// Triggered when a player buys a house.
	///
	/// Business|earned
	/// ---------------
	/// Triggered when a player purchases a business.
	/// </summary>
	private static void on_building_purchased_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		// Ignores buildings of Invalid type and purchases that arrive without upgrade info.
		if (building.BuildingType == BuildingType.Invalid || upgrade_info == null) { return; }

		int num_purchases = 0;
		Dictionary<string, string> data = new Dictionary<string, string>();

		if (building.BuildingType == BuildingType.Franchise)
		{
			BuildingFranchise franchise = building as BuildingFranchise;

			data[DATA_KEY_TYPE] = EnumCache.FRANCHISE_TYPE[franchise.FranchiseType];
			// Franchise purchases are counted per franchise type, and the first purchase of one of
			// six specific franchises sends a milestone conversion event. Other buildings count
			// house purchases per kingdom instead.
			num_purchases = Statistics.get_num_purchases(franchise.FranchiseType);

			if (num_purchases == 1)
			{
				if (franchise.FranchiseType == FranchiseType.SlurpeeMart)
				{
					send_cpe_event("ThirdFranchisePurchased");
				}
				else if (franchise.FranchiseType == FranchiseType.MotoCityStadium)
				{
					send_cpe_event("SixthFranchisePurchased");
				}
				else if (franchise.FranchiseType == FranchiseType.SodaworksShop)
				{
					send_cpe_event("EighthFranchisePurchased");
				}
				else if (franchise.FranchiseType == FranchiseType.KickbackBank)
				{
					send_cpe_event("TwelfthFranchisePurchased");
				}
				else if (franchise.FranchiseType == FranchiseType.PlanetMoneywood)
				{
					send_cpe_event("SixteenthFranchisePurchased");
				}
				else if (franchise.FranchiseType == FranchiseType.NASTAPExchange)
				{
					send_cpe_event("TwentiethFranchisePurchased");
				}
			}
		}
		else
		{
			data[DATA_KEY_TYPE] = EnumCache.KINGDOM_TYPE[building.KingdomType];
			num_purchases = Statistics.get_num_house_purchases(building.KingdomType);
		}

		// Cost is 0 when the upgrade has no cost. The purchase count becomes the event value, so a
		// second house in a kingdom sends 2.
		data[DATA_KEY_COST] = upgrade_info.Cost != null ? upgrade_info.Cost.Amount.ToString("0.##") : "0";

		string event_type = building.BuildingType == BuildingType.Franchise ? SUBTYPE_BUSINESS : SUBTYPE_HOUSE;
		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, event_type, data, num_purchases));
	}

	/// <summary>
	/// Keep track of the first businesses the player upgrades to milestone. Blindly send out the CPE events until told otherwise to keep user code cleaner.
	/// Business franchises that are not in this list will not try to fire the CPE event.
	/// </summary>
	private static void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		// Only franchise upgrades are considered. The listener removes itself once the milestone
		// conversion has been sent, or once ArchBurger has been bought more than once, so later
		// upgrades no longer reach it.
		if (building.BuildingType != BuildingType.Franchise) { return; }

		// Unsubscribe if we hit all our first upgrades.
		if (Statistics.get_num_purchases(FranchiseType.ArchBurger) > 1)
		{
			BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
			return;
		}

		BuildingFranchise franchise = building as BuildingFranchise;

		// Hitting level 25 implies we hit the first milestone we have, occurs on the 26th level faster.
		if (franchise.FranchiseType == FranchiseType.ArchBurger && upgrade_info.IsMilestone && building.Level >= 25)
		{
			BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
			send_cpe_event("FourthFranchiseFirstMilestone");
		}
	}

	/// <summary>
	/// Resource|earned
	/// ----------------
	/// Triggered when a player earns crate key.
	/// </summary>
	private static void on_crate_key_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// Don't track anything less than 0 since it's not part of the Survey.
		if (delta < 0) { return; }

		// The source goes into the fields, and the non-negative delta is the event value under the
		// CrateKey resource name.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CrateKey], data, delta));
	}

	/// <summary>
	/// Resource|earned
	/// ----------------
	/// Triggered when a player earns festival coin.
	/// </summary>
	private static void on_currency_festival_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// Don't track anything less than 0 since it's not part of the Survey.
		if (delta < 0 || source == PlayerResourceSource.Tap) { return; }

		// Taps are excluded as well as losses. Other gains carry the source and the current
		// festival state.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];
		append_festival_data(data);

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[player_resource.PlayerResourceType], data, delta));
	}

	/// <summary>
	/// Resource|earned
	/// ----------------
	/// Triggered when a player earns gold empire currency.
	/// </summary>
	private static void on_currency_gold_empire_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// Don't track anything less than 0 since it's not part of the Survey.
		if (delta < 0) { return; }

		// Gains from the three listed sources return without an event, and every other source
		// sends an earned event with its source name.
		switch (source)
		{
		case PlayerResourceSource.Debug:					// Debug rewards should not be tracked.
		case PlayerResourceSource.Pack:						// Should never happen, packs don't grant gilded coin.
		case PlayerResourceSource.ProductGoldEmpire: return;// This product was removed 1.0.
		default:
			Dictionary<string, string> data = new Dictionary<string, string>();
			data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];
			track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CurrencyGoldEmpire], data, delta));
			break;
		}
	}

	/// <summary>
	/// Resource|earned
	/// ----------------
	/// Triggered when a player earns IAC.
	/// </summary>
	private static void on_currency_premium_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// The global premium amount is updated before the debug check, so debug grants still
		// refresh it even though they send no event.
		Metrics.add_global_event_data(DATA_KEY_PLAYER_RESOURCE_CURRENT[PlayerResourceType.CurrencyPremium], player_resource.Amount.ToString("0.##"));

		if (source == PlayerResourceSource.Debug) { return; } // Debug currency gifts should not report.

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];
		data[DATA_KEY_AMOUNT_PENDING_IAP] = AmountPendingIAP.ToString("0.##");

		// For spending, UsedIAP says whether purchased premium was still pending, and the pending
		// amount is reduced by the spend but never below zero. With 100 pending, spending 30 gives
		// True and leaves 70; a later spend of 90 gives True and leaves 0. The AmountPendingIAP
		// field keeps the value read before the reduction.
		if (delta < 0)
		{
			data[DATA_KEY_USED_IAP] = BOOL_NAME[AmountPendingIAP > 0d];
			AmountPendingIAP = System.Math.Max(0d, AmountPendingIAP + delta);
		}

        // While the player is flagged as a premium cheater, every premium change pushes that flag
        // as an A/B test user attribute.
        if (PlayerResourceManager.IsCurrencyPremiumCheater)
        {
            Dictionary<string, object> my_attributes = new Dictionary<string, object>()
            {
                { DATA_KEY_CURRENCY_PREMIUM_CHEATER, BOOL_NAME[PlayerResourceManager.IsCurrencyPremiumCheater] },
            };

            Singleton<ABTestManager>.Instance.set_user_attributes(my_attributes);
        }

		append_progression_data(data);
		append_ui_data(data);

		// Spending and earning share this path: the event name follows the sign of delta, and the
		// value is its absolute size, so -30 is sent as Spent with 30.
		track_event(new MetricEventData(delta < 0d ? DATA_KEY_SPENT : DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CurrencyPremium], data, System.Math.Abs(delta)));
	}

	/// <summary>
	/// Keeps the global prestige currency amount up to date.
	/// </summary>
	private static void on_currency_prestige_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		Metrics.add_global_event_data(DATA_KEY_PLAYER_RESOURCE_CURRENT[player_resource.PlayerResourceType], player_resource.Amount.ToString("0.##"));
	}

	/// <summary>
	/// Resource|earned
	/// ----------------
	/// Triggered when a player earns soft currency.
	/// </summary>
	private static void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// Don't track anything less than 0 since it's not part of the Survey.
		if (delta < 0) { return; }

		// Soft currency gains are reported only for the seven listed sources, each as an earned
		// event with the source name. Delta is already non-negative here, so Math.Abs leaves it
		// unchanged.
		switch (source)
		{
		// Main improvement and event loop sources have their own undocumented keys.
		case PlayerResourceSource.ProductGacha:
		case PlayerResourceSource.ProductInterstitial:
		case PlayerResourceSource.ProductShop:
		case PlayerResourceSource.LuckyEvent:
		case PlayerResourceSource.NotEnoughCurrency:
		case PlayerResourceSource.AdvisorDuplicate:
		case PlayerResourceSource.Pack:
			Dictionary<string, string> data = new Dictionary<string, string>();
			data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];
			track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[player_resource.PlayerResourceType], data, System.Math.Abs(delta)));
			break;
		}
	}

	private static void on_daily_gift_collected_listener(RewardBase reward)
	{
		// The day index is the number of daily gift crates claimed minus one. With 3 claimed, day
		// and tier are read for index 2, while the consecutive-days field shows 3.
		int day_index = Statistics.NumRewardCratesDailyGift - 1;
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_CONSECUTIVE_DAYS] = Statistics.NumRewardCratesDailyGift.ToString();
		data[DATA_KEY_DAY_NUMBER] = DailyGiftManager.get_day(day_index).ToString();
		data[DATA_KEY_REWARD_TIER] = EnumCache.TIER_TYPE[DailyGiftManager.get_tier_type(day_index)];
		data[DATA_KEY_REWARD_TYPE] = get_reward_type(reward);

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_DAILY_GIFT, data));
	}

	private static void on_feature_info_dismiss_listener(WidgetFeatureInfo widget)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// Name is the ClassName of the widget's nearest UIBase parent. Advisor info widgets also
		// add the advisor ID when one is set.
		data[DATA_KEY_NAME] = NGUITools.FindInParents<UIBase>(widget.gameObject).ClassName;
		data[DATA_KEY_TYPE] = EnumCache.FEATURE_INFO_TYPE[widget.FeatureInfoType];
		data[DATA_KEY_TIME] = widget.SecondsShown.ToString("0.##");

		if (widget is WidgetAdvisorInfo)
		{
			AdvisorBase advisor = (widget as WidgetAdvisorInfo).Advisor;

			if (advisor != null)
			{
				data[DATA_KEY_ADVISOR_ID] = advisor.UniqueID;
			}
		}

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_FEATURE_INFO, data));
	}

	private static void on_festival_watch_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = EnumCache.FESTIVAL_TYPE[FestivalManager.ActiveFestival];

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_FESTIVAL, data));
	}

	private static void on_fortune_wheel_spin_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = DATA_KEY_SPIN;

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_FORTUNE_WHEEL, data));
	}

	private static void on_franchise_gilded_level_listener(BuildingFranchise franchise, double cost, int gilded_level)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = EnumCache.FRANCHISE_TYPE[franchise.FranchiseType];
		data[DATA_KEY_LEVEL] = gilded_level.ToString();
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// Sends the gilding cost as a Spent event for gold empire currency, with the value given
		// as a 0.## string rather than a number.
		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CurrencyGoldEmpire], data, cost.ToString("0.##")));
	}

	private static void on_franchise_gilded_tier_listener(BuildingFranchise franchise, TierType tier_type)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = EnumCache.FRANCHISE_TYPE[franchise.FranchiseType];
		data[DATA_KEY_PALETTE_ID] = EnumCache.TIER_TYPE[tier_type];

		track_event(new MetricEventData(DATA_KEY_PALETTE_UNLOCKED, SUBTYPE_GAMEPLAY, SUBTYPE_GOLD_EMPIRE, data));
	}

	private static void on_franchise_palette_changed_listener(BuildingFranchise franchise, PaletteType palette_previous, PaletteType palette_current)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = EnumCache.FRANCHISE_TYPE[franchise.FranchiseType];
		data[DATA_KEY_PALETTE_SWAPPED_IN] = EnumCache.PALETTE_TYPE[palette_current];
		data[DATA_KEY_PALETTE_SWAPPED_OUT] = EnumCache.PALETTE_TYPE[palette_previous];

		track_event(new MetricEventData(DATA_KEY_PALETTE_SWAPPED, SUBTYPE_GAMEPLAY, SUBTYPE_GOLD_EMPIRE, data));

	}

	/// <summary>
	/// Facebook|loginComplete
	/// ----------------------
	/// Triggered when facebook login process is complete
	/// </summary>
	private static void on_facebook_login_complete_listener()
	{
		Dictionary<string, string> facebook_data = new Dictionary<string, string>();
		// Login and logout pass an empty field dictionary rather than null.
		track_event(new MetricEventData(DATA_KEY_LOGIN_COMPLETE, SUBTYPE_FACEBOOK, facebook_data));
	}

	/// <summary>
	/// Facebook|logoutComplete
	/// -----------------------
	/// Triggered when facebook logout process is complete
	/// </summary>
	private static void on_facebook_logout_complete_listener()
	{
		Dictionary<string, string> facebook_data = new Dictionary<string, string>();
		track_event(new MetricEventData(DATA_KEY_LOGOUT_COMPLETE, SUBTYPE_FACEBOOK, facebook_data));
	}

	/// <summary>
	/// Facebook|requestAccepted
	/// ------------------------
	/// Triggered when a player accepts facebook request(s).
	/// </summary>
	private static void on_facebook_requests_accepted_listener(int count)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = count.ToString();

		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_REQUEST_ACCEPTED, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// Gacha|choice
	/// ------------
	/// Triggered when a player exits the screen by either selecting main menu, or watching a video.
	/// </summary>
	private static void on_gacha_user_choice_listener(ScreenAdvisorGachaSpin.GachaState state)
	{
		// Reads the gacha token flag without resetting it. on_advisor_count_changed_listener is
		// what resets the flag, so the value seen here depends on whether that listener has
		// already run for this spin.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_GACHA_TYPE] = EnumCache.TIER_TYPE[state.TierType];
		data[DATA_KEY_ADVISOR_ID] = state.Winner.UniqueID;
		data[DATA_KEY_ADVISOR_ADJECENT] = string.Format("{0}, {1}", state.NeigborA.UniqueID, state.NeigborB.UniqueID);
		data[DATA_KEY_FREE_RESOURCE_USED] = BOOL_NAME[s_token_gacha_used != PlayerResourceType.Invalid];
		data[DATA_KEY_GACHA_SPINS] = state.SpinCount.ToString();
		data[DATA_KEY_TYPE] = state.SpinAgain ? DATA_KEY_SPIN_AGAIN : "NotNow"; // Has to be kept this way because of legacy code in reporting.
		data[DATA_KEY_PRICE_STATUS] = EnumCache.PRICE_STATUS[state.PriceStatus];

		track_event(new MetricEventData(DATA_KEY_SPIN_AGAIN, SUBTYPE_GAMEPLAY, SUBTYPE_ADVISORS, data));
	}

	/// <summary>
	/// GameCenter|pressed      AND      GooglePlayGames|pressed
	/// -----------                       -----------------------
	/// Triggered when a player clicks the achievements button on iOS.       Triggered when a player clicks the achievements button on Android.
	/// </summary>
	private static void on_game_social_achievements_click_listener()
	{
		// The platform decides the secondary type: GameCenter on iOS, GooglePlayGames everywhere
		// else. The same rule is used by the other three social listeners.
		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES, SUBTYPE_ACHIEVEMENTS, null));
	}

	/// <summary>
	/// GameCenter|pressed      AND      GooglePlayGames|pressed
	/// -----------                       -----------------------
	/// Triggered when a player clicks the leaderboards button on iOS.       Triggered when a player clicks the leaderboards button on Android.
	/// </summary>
	private static void on_game_social_leaderboards_click_listener()
	{
		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES, SUBTYPE_LEADERBOARDS, null));
	}

	/// <summary>
	/// GameCenter|signedIn     AND      GooglePlayGames|signedIn
	/// -----------                       -----------------------
	/// Triggered when a player logs in to GameCenter on iOS.         Triggered when a player logs in to Google Play Games on Android.
	/// </summary>
	private static void on_game_social_login_complete_listener()
	{
		track_event(new MetricEventData(DATA_KEY_SIGNED_IN, SUBTYPE_GAMEPLAY, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES, null));
	}

	/// <summary>
	/// GameCenter|signedOut    AND      GooglePlayGames|signedOut
	/// -----------                       -----------------------
	/// Triggered when a player logs out of GameCenter on iOS.        Triggered when a player logs out of Google Play Games on Android.
	/// </summary>
	private static void on_game_social_logout_complete_listener()
	{
		track_event(new MetricEventData(DATA_KEY_SIGNED_OUT, SUBTYPE_GAMEPLAY, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES, null));
	}

	private static void on_game_notification_processed_listener(GameNotificationBase notif)
	{
		// Collects the notification and starts the batch coroutine only when none is running, so
		// several notifications in one frame become one event.
		s_notifications.Add(notif);
		if (s_coroutine_notifications == null) { s_coroutine_notifications = start_coroutine(notifications_coroutine()); }
	}

	private static void on_gold_empire_advisor_claimed_listener(KingdomType kingdom_type, AdvisorBase advisor)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_ADVISOR_ID] = advisor.UniqueID;
		data[DATA_KEY_CITY_ID] = EnumCache.KINGDOM_TYPE[kingdom_type];

		track_event(new MetricEventData(DATA_KEY_MAX_REWARD_UNLOCKED, SUBTYPE_GAMEPLAY, SUBTYPE_GOLD_EMPIRE, data));
	}

	private static void on_kingdom_progression_listener(KingdomType kingdom_type)
	{
		// This piece of data does not live in the active lineage, so it must be handled separately here.
		Metrics.add_global_event_data(DATA_KEY_CURRENT_CITY, EnumCache.KINGDOM_TYPE[kingdom_type]);
	}

	/// <summary>
	/// Ad|incentCompleted
	/// ------------------
	/// Triggered when a player receives currency from an incent.
	/// Values separated due to Flurry's events max parameter limitation
	/// </summary>
	private static void on_incentivized_award_points_listener(ref RewardInfo info)
	{
		// Zero or negative amounts send nothing. Other amounts are reported as offerwall points or
		// video points, depending on m_is_offerwall.
		if (info.m_reward_amount <= 0) { return; }

		if (info.m_is_offerwall)
		{
			track_offerwall_points_awarded(info.m_reward_amount);
		}
		else
		{
			track_video_points_awarded(info.m_reward_amount);
		}
	}

	/// <summary>
	/// Ad|dissmissed
	/// -------------
	/// Triggered when a player exits out of an incent after loading.
	/// </summary>
	private static void on_incentivized_dismissed_listener(string placement_alias, string placement_id)
	{
		// Incent types other than the three handled leave the tertiary type empty.
		string sub_type = string.Empty;

		switch (IncentivizeManager.LastIncentType)
		{
		case IncentType.IronSource: sub_type = SUBTYPE_IRON_SOURCE; break;
		case IncentType.Tapjoy: sub_type = SUBTYPE_TAPJOY; break;
		case IncentType.VideoProvider: sub_type = SUBTYPE_VIDEO; break;
		}

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_DIALOGS, sub_type, null));
	}

	/// <summary>
	/// Interstitial|showed
	/// --------------------
	/// Triggered when the interstitial has showed.
	/// </summary>
	private static void on_internal_interstitial_show_listener(InternalInterstitial interstitial)
	{
		// Type is the interstitial's identifier. The same identifier is passed to the A/B test
		// manager after the event is tracked.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = interstitial.Identifier;
		data[DATA_KEY_PLACEMENT] = interstitial.PlacementID;
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// Midas tap and starter pack interstitials add their own fields before the product fields
		// from append_internal_interstitial_show_data.
		if (interstitial is InternalInterstitialMidasTap)
		{
			data[DATA_KEY_MIDAS_TAP_LEVEL] = TapManager.MidasTierCurrent.ToString();
		}
		else if (interstitial is InternalInterstitialStarterPack)
		{
			data[DATA_KEY_PACKAGE] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[StarterPack.ProductVariant];
		}

		append_internal_interstitial_show_data(interstitial, data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, data));
		Singleton<ABTestManager>.Instance.advance_to_state(interstitial.Identifier);
	}

	/// <summary>
	/// IronSource|incentShowed
	/// -----------------------
	/// Triggered when a player clicks on the iron source offerwall button.
	/// Flurry: fetch_product_data
	/// </summary>
	private static void on_iron_source_clicked_listener(UIBase ui)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = ui.ClassName;
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_IRON_SOURCE, data));
	}

	/// <summary>
	/// Kingdom|firstScrollView
	/// -----------------------
	/// Triggered when a player views a kingdom for the first time (by scrolling).
	/// </summary>
	private static void on_kingdom_selected_first_time_listener(KingdomType kingdom_type)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_CITY_ID] = EnumCache.KINGDOM_TYPE[kingdom_type];

		track_event(new MetricEventData(DATA_KEY_FIRST_SCROLL_VIEW, SUBTYPE_GAMEPLAY, SUBTYPE_CITY, data));
	}

	/// <summary>
	/// DecisionTree|activated
	/// ----------------------
	/// Triggered when a player pulls any of the decision tree levers.
	/// </summary>
	private static void on_lever_pulled_listener(string lever_type, string reward_type, string reward_amount, string node_identifier)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// All four values arrive as strings and are written unchanged. Status records the decision
		// tree version currently in use.
		data[DATA_KEY_TYPE] = lever_type;
		data[DATA_KEY_REWARD_TYPE] = reward_type;
		data[DATA_KEY_AMOUNT] = reward_amount;
		data[DATA_KEY_PLACEMENT] = node_identifier;
		data[DATA_KEY_STATUS] = RetentionDecisionTreeManager.VersionBeingUsedNow.ToString();
		track_event(new MetricEventData(DATA_KEY_ACTIVATED, SUBTYPE_GAMEPLAY, SUBTYPE_DECISION_TREE, data));
	}

	/// <summary>
	/// BusinessBonus|activated
	/// ------------------------
	/// Triggered when a player choses to accept the window dressing event.
	/// </summary>
	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		Dictionary<LuckyEventType, string> LUCKY_EVENT_NAMES = lucky_event.LuckyEventSize == LuckyEventSize.Small ? LuckyEventDefinition.LUCKY_EVENT_NAMES_SMALL : LuckyEventDefinition.LUCKY_EVENT_NAMES_BIG;

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_BIZ_BONUS_TYPE] = LUCKY_EVENT_NAMES[LuckyEventManager.PendingLuckyEventType];
		// Type holds the accepted event's doubling type name.
		data[DATA_KEY_TYPE] = EnumCache.LUCKY_EVENT_DOUBLING[lucky_event.DoublingType];
		data[DATA_KEY_CHURN] = LuckyEventManager.IsTriggeredFromCache ? "1" : "0"; // Old convention, keep here so we don't break Flurry reporting.
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		track_event(new MetricEventData(DATA_KEY_ACTIVATED, SUBTYPE_UI, SUBTYPE_LUCKY_EVENT, data));
	}

	/// <summary>
	/// BusinessBonus|pressed
	/// ----------------------
	/// Triggered when a player clicks the watch button on the window dressing event.
	/// </summary>
	private static void on_lucky_event_watch_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		Dictionary<LuckyEventType, string> LUCKY_EVENT_NAMES = LuckyEventManager.PendingLuckyEvent.LuckyEventSize == LuckyEventSize.Small ? LuckyEventDefinition.LUCKY_EVENT_NAMES_SMALL : LuckyEventDefinition.LUCKY_EVENT_NAMES_BIG;
		data[DATA_KEY_BIZ_BONUS_TYPE] = LUCKY_EVENT_NAMES[LuckyEventManager.PendingLuckyEventType];
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_LUCKY_EVENT, data));
	}

	/// <summary>
	/// Notifications|toggled
	/// ----------------------
	/// Triggered when the player opts-in or out of the notifications button on the iOS version.
	/// </summary>
	private static void on_notifications_toggled_listener(bool is_enabled)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_ENABLED] = BOOL_NAME[is_enabled];

		track_event(new MetricEventData(DATA_KEY_TOGGLED, SUBTYPE_NOTIFICATION, data));
	}

	/// <summary>
	/// Settings|pressed
	/// ----------------
	/// Triggered when the player toggles the scientific notation feature using the UI toggle.
	/// </summary>
	private static void on_number_format_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// Reports the number format after the click, with Enabled True only when that format is
		// Scientific.
		data[DATA_KEY_NUMBER_FORMAT_CURRENT] = EnumCache.NUMBER_FORMAT[UIManager.NumberFormat];
		data[DATA_KEY_ENABLED] = BOOL_NAME[UIManager.NumberFormat == NumberFormat.Scientific];

		track_event(new MetricEventData(DATA_KEY_SCIENTIFIC_NOTATION, SUBTYPE_UI, data));
	}

	/// <summary>
	/// Perk|activated
	/// --------------
	/// Triggered when a player purchases a prestige perk.
	/// </summary>
	private static void on_perk_activated_listener(PerkPrestige perk)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = perk.UniqueID;
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// The event value is the perk's cost from get_cost(true), reported under the resource the
		// perk is paid with.
		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[perk.PlayerResourceType], data, perk.get_cost(true).Amount));
	}

	/// <summary>
	/// Level|upLevelUpCheck
	/// ----------------------
	/// Triggered on level up with an aggressive delay.
	/// </summary>
	private static void on_player_level_changed_listener()
	{
		// The level in global data is updated immediately, while the LevelUp event follows after
		// the delay in player_level_coroutine.
		Metrics.add_global_event_data(DATA_KEY_CURRENT_PLAYER_LEVEL, PlayerManager.Level.ToString());
		start_coroutine(player_level_coroutine(), ref s_coroutine_player_level);
	}

	/// <summary>
	/// Resource|earned
	/// --------------
	/// Triggered when a player is rewarded crystalcoin for a reset.
	/// </summary>
	private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
	{
		// Only prestiges with is_reset true are reported. The prestige token flag is read and then
		// cleared, so a token spent earlier marks only the next reset.
		if (!is_reset) { return; }

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = "Reset";
		data[DATA_KEY_FREE_RESOURCE_USED] = BOOL_NAME[s_token_prestige_used];
		data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[PlayerResourceSource.Prestige];
		s_token_prestige_used = false;

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[currency_prestige_delta.PlayerResourceType], data, currency_prestige_delta.Amount));
	}

	/// <summary>
	/// UI|dissmissed
	/// -------------
	/// Triggered when a popup is dismissed.
	/// </summary>
	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		string popup_name = popup.ClassName;

		// A dismissal with no recorded show sends nothing, and neither does a second dismissal of
		// the same class. Duration is the Time.time difference: shown at 12.5 and dismissed at
		// 20.0 gives 7.5.
		if (!s_ui_show_time.ContainsKey(popup_name)) { return; }

		float dt = Time.time - s_ui_show_time[popup_name];
		s_ui_show_time.Remove(popup_name);

		Dictionary<string, string> popup_data = new Dictionary<string, string>();
		popup_data[DATA_KEY_POPUP_NAME] = popup_name;
		popup_data[DATA_KEY_TIME] = dt.ToString("0.##");
		popup_data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[popup.ShowSource];

		append_popup_dismiss_data(popup, popup_data);

		// Without a category, the event is sent with two types only.
		string sub_type = get_ui_category(popup);

		if (sub_type != null)
		{
			track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_DIALOGS, sub_type, popup_data));
		}
		else
		{
			track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_DIALOGS, popup_data));
		}

		// The A/B test manager is advanced with no state name after every tracked dismissal.
		Singleton<ABTestManager>.Instance.advance_to_state();
	}

	/// <summary>
	/// UI|showed
	/// ---------
	/// Triggered when a popup is shown.
	/// </summary>
	private static void on_popup_show_listener(PopupBase popup)
	{
		string popup_name = popup.ClassName;
		// A class that is already recorded as shown is not reported again, and its original show
		// time is kept.
		if (s_ui_show_time.ContainsKey(popup_name)) { return; }

		string sub_type = get_ui_category(popup);
		s_ui_show_time[popup_name] = Time.time;

		Dictionary<string, string> popup_data = new Dictionary<string, string>();
		popup_data[DATA_KEY_POPUP_NAME] = popup_name;
		popup_data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[popup.ShowSource];

		append_popup_show_data(popup, popup_data);

		if (sub_type != null)
		{
			track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, sub_type, popup_data));
		}
		else
		{
			track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, popup_data));
		}

		// The popup's class name is passed to the A/B test manager as the state to advance to.
		Singleton<ABTestManager>.Instance.advance_to_state(popup_name);
	}

	private static void on_product_advisor_gacha_spin_purchased(ProductAdvisorGachaSpin product, ProductSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		data[DATA_KEY_TYPE] = EnumCache.TIER_TYPE[product.TierType];
		append_progression_data(data);
		append_ui_data(data);

		// The price resource and amount form the event. Tier and source go into the fields along
		// with progression and UI state.
		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Price.PlayerResourceType], data, product.Price.Amount));
	}

	private static void on_product_coupon_claimed_listener(ProductIAPCurrencyPremium product)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.COUPON_SOURCE[ProductCoupon.CouponSource];
		data[DATA_KEY_TYPE] = EnumCache.COUPON_TYPE[ProductCoupon.CouponType];
		data[DATA_KEY_PACKAGE] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product.ProductVariant];
		append_progression_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_COUPON, data));
	}

	private static void on_product_currency_gold_empire_purchased(ProductCurrencyGoldEmpire product, ProductSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		data[DATA_KEY_TYPE] = EnumCache.PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT[product.ProductVariant];
		data[DATA_KEY_LINEAGE] = EnumCache.LINEAGE_TYPE[KingdomManager.ActiveLineage];

		append_progression_data(data);
		append_ui_data(data);

		// One purchase produces two events that receive the same dictionary: the price spent and
		// the resource delta earned.
		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Price.PlayerResourceType], data, product.Price.Amount));
		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Delta.PlayerResourceType], data, product.Delta.Amount));
	}

	private static void on_product_festival_crate_purchased(ProductFestivalCrate product, ProductSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		data[DATA_KEY_TYPE] = EnumCache.TIER_TYPE[product.TierType];
		data[DATA_KEY_LINEAGE] = EnumCache.LINEAGE_TYPE[KingdomManager.ActiveLineage];

		append_progression_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Price.PlayerResourceType], data, product.Price.Amount));
	}

	private static void on_product_iap_purchased(ProductIAPCurrencyPremium product, ProductSource source)
	{
		// The premium amount is added to AmountPendingIAP before the fields are built, so the
		// reported pending value includes this purchase. With 50 pending and a 100 purchase, the
		// field shows 150.
		double amount_iap = product.get_amount(PlayerResourceType.CurrencyPremium);

		AmountPendingIAP += amount_iap;

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		data[DATA_KEY_PACKAGE] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product.ProductVariant];
		data[DATA_KEY_SALE] = BOOL_NAME[CurrencyPremiumSale.IsAvailable];
		data[DATA_KEY_AMOUNT_PENDING_IAP] = AmountPendingIAP.ToString("0.##");

		append_festival_data(data);
		append_progression_data(data);
		append_tournament_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CurrencyPremium], data, amount_iap));

		// A second earned event is sent only when the product also grants gold empire currency,
		// and it reuses the same fields.
		double amount_gold = product.get_amount(PlayerResourceType.CurrencyGoldEmpire);

		if (amount_gold > 0d)
		{
			track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CurrencyGoldEmpire], data, amount_gold));
		}
	}

	private static void on_product_player_resource_purchased(ProductStandardPlayerResource product, ProductSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		data[DATA_KEY_TYPE] = EnumCache.PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT[product.ProductVariant];
		data[DATA_KEY_LINEAGE] = EnumCache.LINEAGE_TYPE[KingdomManager.ActiveLineage];

		append_progression_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Price.PlayerResourceType], data, product.Price.Amount));
		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Delta.PlayerResourceType], data, product.Delta.Amount));
	}

	/// <summary>
	/// Product|purchased (additional data shared for ProductAdvisorGachaSpin, ProductStandardPlayerResource, ProductIAPCurrencyPremium)
	/// ---------------------------------------------------------------------------------------------------------------------------------
	/// Triggered when a player purchases an advisor gacha spin.
	/// Triggered when a player purchases a standard player resource.
	/// Triggered when a player purchases a in app purchase with currency premium.
	/// </summary>
	private static void on_product_purchased_listener(ProductBase product, ProductSource source)
	{
		// Dispatches to the first matching product class in this order. If one of these types
		// derives from another, the earlier check takes it, and a product matching none of them
		// sends no event.
		ProductShop shop = product as ProductShop;
		if (shop != null) { on_product_shop_purchased(shop, source); return; }

		ProductAdvisorGachaSpin ag = product as ProductAdvisorGachaSpin;
		if (ag != null) { on_product_advisor_gacha_spin_purchased(ag, source); return; }

		ProductCurrencyGoldEmpire goldp = product as ProductCurrencyGoldEmpire;
		if (goldp != null) { on_product_currency_gold_empire_purchased(goldp, source); return; }

		ProductFestivalCrate festivalc = product as ProductFestivalCrate;
		if (festivalc != null) { on_product_festival_crate_purchased(festivalc, source); return; }

		ProductIAPCurrencyPremium iapp = product as ProductIAPCurrencyPremium;
		if (iapp != null) { on_product_iap_purchased(iapp, source); return; }

		ProductRewardCrate rewardc = product as ProductRewardCrate;
		if (rewardc != null) { on_product_reward_crate_purchased(rewardc, source); return; }

		ProductStandardPlayerResource usual = product as ProductStandardPlayerResource;
		if (usual != null) { on_product_player_resource_purchased(usual, source); return; }
	}

	private static void on_product_shop_purchased(ProductShop product, ProductSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		// The price goes into the fields as text and is also used as the event value.
		data[DATA_KEY_TYPE] = EnumCache.PRODUCT_SHOP_VARIANT[product.ProductVariant];
		data[DATA_KEY_PRICE] = product.Price.Amount.ToString("0.##");

		if (product is ProductShopAdvisor)
		{
			ProductShopAdvisor ad = product as ProductShopAdvisor;
			append_advisor_data(data, ad.Advisor);
			data[DATA_KEY_ADVISOR_COUNT_SHOP_DAY] = ad.DailyCounter.ToString();

			// Note: This is a bit flawed, and depends on if the adjacent advisors were turned over at the time.
			List<ProductShop> products = ProductManager.get_available_products_shop();
			// Up to two other advisor products are collected as neighbours, in list order. With
			// one neighbour only its ID is written; with none the field is left out.
			List<ProductShopAdvisor> neighbors = new List<ProductShopAdvisor>(2);

			for (int itr = 0, cnt = products.Count; itr < cnt && neighbors.Count < 2; ++itr)
			{
				ProductShopAdvisor neighbor = products[itr] as ProductShopAdvisor;

				if (neighbor != null && neighbor != ad)
				{
					neighbors.Add(neighbor);
				}
			}

			if (neighbors != null && neighbors.Count == 2)
			{
				data[DATA_KEY_ADVISOR_ADJECENT] = string.Format("{0}, {1}", neighbors[0].Advisor.UniqueID, neighbors[1].Advisor.UniqueID);
			}
			else if (neighbors != null && neighbors.Count == 1)
			{
				data[DATA_KEY_ADVISOR_ADJECENT] = neighbors[0].Advisor.UniqueID;
			}
		}

		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[product.Price.PlayerResourceType], data, product.Price.Amount));

		// Prestige currency shop products also send an earned event for PreviousPurchaseAmount,
		// reusing the spent event's fields.
		if (product is ProductShopCurrencyPrestige)
		{
			ProductShopCurrencyPrestige cast = product as ProductShopCurrencyPrestige;
			double earned = cast.PreviousPurchaseAmount;

			track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[cast.PlayerResourceType], data, earned));
		}
	}

	private static void on_product_reward_crate_purchased(ProductRewardCrate product, ProductSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PRODUCT_SOURCE[source];
		data[DATA_KEY_PACKAGE] = EnumCache.TIER_TYPE[product.TierType];

		append_progression_data(data);

		// Reward crates are always reported as spending CrateKey, using the product's price
		// amount.
		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CrateKey], data, product.Price.Amount));
	}

	/// <summary>
	/// ProfitBoost|activated
	/// ---------------------
	/// Triggered when a player turns on a profitboost.
	/// </summary>
	private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
	{
		// Nothing is sent when the profit boost count is exactly 1. Any other count, including 0,
		// sends the event.
		if (Statistics.get_num_profit_boost() == 1) { return; }

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PROFIT_BOOST_SOURCE[source];

		track_event(new MetricEventData(DATA_KEY_ACTIVATED, SUBTYPE_GAMEPLAY, SUBTYPE_PROFIT_BOOST, data));
	}

	/// <summary>
	/// Shop|pressed
	/// ------------
	/// Triggered when the player clicks an OfferwallShopOffer widget.
	/// </summary>
	private static void on_purchase_click_listener(WidgetProductIAP widget)
	{
		ProductIAP product = widget.Product;

		// Widgets without a product send nothing. The event value is the product's premium amount,
		// and Package is added only for premium currency IAP products.
		if (product == null) { return; }

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[widget.UIShowSource];
		data[DATA_KEY_SALE] = BOOL_NAME[CurrencyPremiumSale.IsAvailable];

		if (product is ProductIAPCurrencyPremium)
		{
			data[DATA_KEY_PACKAGE] = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[(product as ProductIAPCurrencyPremium).ProductVariant];
		}

		append_festival_data(data);
		append_tournament_data(data);

		double amount_iap = product.get_amount(PlayerResourceType.CurrencyPremium);

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_WIDGET, SUBTYPE_SHOP, data, amount_iap));
	}

	/// <summary>
	/// Notifications|processed
	/// ------------------------
	/// Triggered when a push notification has been sent.
	/// </summary>
	private static void on_push_notification_processed_listener(PushNotificationType push_notification_type)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_NAME] = EnumCache.PUSH_NOTIFICATION_TYPE[push_notification_type];

		// Only ChurnIncentivized adds a reward type, the premium currency.
		if (push_notification_type == PushNotificationType.ChurnIncentivized)
		{
			data[DATA_KEY_REWARD_TYPE] = EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CurrencyPremium];
		}

		track_event(new MetricEventData(DATA_KEY_PUSH, SUBTYPE_NOTIFICATION, data));
	}

	/// <summary>
	/// Quest|completed
	/// ---------------
	/// Triggered when a player completes quest progress.
	/// </summary>
	private static void on_quest_progress_complete_listener(QuestDefinition quest)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_CATEGORY] = EnumCache.QUEST_CATEGORY[quest.QuestCategory];
		data[DATA_KEY_TYPE] = EnumCache.QUEST_TYPE[quest.QuestType];
		data[DATA_KEY_UNIQUE_ID] = quest.UniqueID;
		data[DATA_KEY_COMPLETION_TYPE] = EnumCache.QUEST_COMPLETION_TYPE[quest.QuestCompletionType];
		data[DATA_KEY_REWARD_TIER] = EnumCache.TIER_TYPE[QuestManager.TierTypeReward];
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// Status is progress toward the quest point threshold, which is held at 1 or more so the
		// division cannot be by zero. 45 points against 60 required gives 0.75, passed to
		// build_percent with no decimals.
		double num_qp_earned = PlayerResourceManager.get_amount(PlayerResourceType.QuestPoint);
		double qp_threshold = System.Math.Max(1d, QuestManager.get_quest_points_required());
		double completion_percent = num_qp_earned / qp_threshold;

		data[DATA_KEY_STATUS] = StringDefinitions.build_percent(completion_percent, 0);

		track_event(new MetricEventData(DATA_KEY_QUEST_COMPLETED, SUBTYPE_GAMEPLAY, SUBTYPE_QUEST, data));
	}

	/// <summary>
	/// Popup|pressed
	/// -------------
	/// Triggered when a player declines to rate us.
	/// </summary>
	private static void on_rate_us_decline_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		// Each rate-us event takes the last interstitial placement alias as its tertiary type and
		// carries progression data.
		track_event(new MetricEventData(DATA_KEY_RATE_US_DECLINE, SUBTYPE_UI, SUBTYPE_RATE_US, InternalInterstitialRateUs.LastPlacementAlias, data));
	}

	/// <summary>
	/// Popup|pressed
	/// -------------
	/// Triggered when a player clicks the left button - takes the player to the store screen and opens feedback email.
	/// </summary>
	private static void on_rate_us_feedback_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_RATE_US_FEEDBACK, SUBTYPE_UI, SUBTYPE_RATE_US, InternalInterstitialRateUs.LastPlacementAlias, data));
	}

	/// <summary>
	/// Popup|pressed
	/// -------------
	/// Triggered when a player clicks the right button on the rate us pop up screen - takes the player to the store screen.
	/// </summary>
	private static void on_rate_us_rate_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_RATE_US_RATE, SUBTYPE_UI, SUBTYPE_RATE_US, InternalInterstitialRateUs.LastPlacementAlias, data));
	}

	/// <summary>
	/// RewardBase|claim
	/// ----------------
	/// Triggered when a reward is claimed.
	/// </summary>
	private static void on_reward_claim_listener(RewardBase reward)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_REWARD_TIER] = EnumCache.TIER_TYPE[reward.TierType];
		data[DATA_KEY_REWARD_TYPE] = get_reward_type(reward);

		// Festival rewards add requirement and objective fields only when
		// get_currency_festival_required changes the out value from the -1 sentinel. Objective
		// uses #.0, so 0.5 becomes .5 and 12.34 becomes 12.3.
		if (reward.Source == RewardSource.Festival)
		{
			float objective_percent = -1f;
			double threshold = FestivalManager.get_currency_festival_required(reward, out objective_percent);

			if (objective_percent != -1f)
			{
				data[DATA_KEY_REQUIREMENT] = threshold.ToString("0.##");
				data[DATA_KEY_OBJECTIVE] = objective_percent.ToString("#.0");
			}
		}

		if (reward.Source == RewardSource.FortuneWheel)
		{
			data[DATA_KEY_SECTION] = FortuneWheelManager.IndexOfReward.ToString();
		}

		// Advisor and resource rewards overwrite Type and Amount: advisor rewards with the advisor
		// ID and count, resource rewards with the resource name and delta amount.
		RewardAdvisor advisor_reward = reward as RewardAdvisor;

		if (advisor_reward != null)
		{
			data[DATA_KEY_TYPE] = advisor_reward.Advisor.UniqueID;
			data[DATA_KEY_AMOUNT] = advisor_reward.get_advisor_count().ToString();
		}

		RewardPlayerResource pr_reward = reward as RewardPlayerResource;

		if (pr_reward != null)
		{
			data[DATA_KEY_TYPE] = EnumCache.PLAYER_RESOURCE_TYPE[pr_reward.PlayerResourceType];
			data[DATA_KEY_AMOUNT] = pr_reward.PlayerResourceDelta.Amount.ToString("0.##");
		}

		// The name of the reward's source becomes the secondary type.
		track_event(new MetricEventData(DATA_KEY_REWARD_CLAIMED, SUBTYPE_GAMEPLAY, EnumCache.REWARD_SOURCE[reward.Source], data));
	}

	/// <summary>
	/// Popup|pressed
	/// -------------
	/// Triggered when a player clicks the watch video button in the reward popup.
	/// </summary>
	private static void on_reward_watch_click_listener(RewardBase reward)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_REWARD_TYPE] = get_reward_type(reward);

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_REWARD, data));
	}

	/// <summary>
	/// UI|dissmissed
	/// -------------
	/// Triggered when a screen is dismissed.
	/// </summary>
	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		string screen_name = screen.ClassName;

		// Same pairing rule as on_popup_dismiss_listener, with ScreenName in place of PopupName
		// and the screen-specific dismiss fields.
		if (!s_ui_show_time.ContainsKey(screen_name)) { return; }

		float dt = Time.time - s_ui_show_time[screen_name];
		s_ui_show_time.Remove(screen_name);

		Dictionary<string, string> screen_data = new Dictionary<string, string>();
		screen_data[DATA_KEY_SCREEN_NAME] = screen_name;
		screen_data[DATA_KEY_TIME] = dt.ToString("0.##");
		screen_data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[screen.ShowSource];

		append_screen_dismiss_data(screen, screen_data);

		string sub_type = get_ui_category(screen);

		if (sub_type != null)
		{
			track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_DIALOGS, sub_type, screen_data));
		}
		else
		{
			track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_DIALOGS, screen_data));
		}

		Singleton<ABTestManager>.Instance.advance_to_state();
	}

	/// <summary>
	/// UI|showed
	/// ---------
	/// Triggered when a screen is shown.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen)
	{
		string screen_name = screen.ClassName;
		// Same rule as on_popup_show_listener; screens and popups record their show times in the
		// same s_ui_show_time table.
		if (s_ui_show_time.ContainsKey(screen_name)) { return; }

		string sub_type = get_ui_category(screen);
		s_ui_show_time[screen_name] = Time.time;

		Dictionary<string, string> screen_data = new Dictionary<string, string>();
		screen_data[DATA_KEY_SCREEN_NAME] = screen_name;
		screen_data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SHOW_SOURCE[screen.ShowSource];

		append_screen_show_data(screen, screen_data);

		if (sub_type != null)
		{
			track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, sub_type, screen_data));
		}
		else
		{
			track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, screen_data));
		}

		Singleton<ABTestManager>.Instance.advance_to_state(screen_name);
	}

	/// <summary>
	/// Settings|pressed
	/// ----------------
	/// Keep internal team up to date with how many people are getting and opening support emails.
	/// </summary>
	private static void on_settings_feedback_click_listener()
	{
		// Sent with null fields and a single category.
		track_event(new MetricEventData(DATA_KEY_CONTACT_US, SUBTYPE_FEEDBACK, null));
	}

	/// <summary>
	/// Shop|pressed
	/// ------------
	/// Triggered when a player clicks on the hyperlink inside a shop item to view the existing prestige perks.
	/// </summary>
	private static void on_shop_hyperlink_click_listener(string variant_name)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = variant_name;

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_SHOP, data));
	}

	/// <summary>
	/// Tapjoy|pressed
	/// ----------------
	/// Triggered when a player clicks on the tapjoy button from the home screen
	/// Flurry: tap_share tap_tapjoy
	/// </summary>
	private static void on_tapjoy_clicked_listener(UIBase ui)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = ui.ClassName;
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// The daily bonus resource is named only when that bonus is unlocked and available.
		if (!IncentivizeManager.IsTapjoyDailyBonusLocked && IncentivizeManager.IsTapjoyDailyBonusAvailable)
		{
			data[DATA_KEY_OFFER_DISPLAYED] = EnumCache.PLAYER_RESOURCE_TYPE[IncentivizeManager.TapjoyDailyBonus.PlayerResourceType];
		}

		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_TAPJOY, data));
	}

	/// <summary>
	/// Toast|displayed
	/// ----------------
	/// Triggered when a toast shows for the first time. Used to be a counter.
	/// </summary>
	private static void on_toast_show_tweens_finished_listener(ToastBase toast)
	{
		on_toast_listener(toast, DATA_KEY_DISPLAYED);
	}

	/// <summary>
	/// Toast|pressed
	/// -------------
	/// Triggered when a toast is clicked with the mouse.
	/// </summary>
	private static void on_toast_click_listener(ToastBase toast)
	{
		on_toast_listener(toast, DATA_KEY_PRESSED);
	}

	/// <summary>
	/// Toast|pressed/displayed
	/// -----------------------
	/// Triggered for event_name when a toast shows or is clicked.
	/// </summary>
	private static void on_toast_listener(ToastBase toast, string event_name)
	{
		string class_name = toast.ClassName;
		// Midas tap, shop offer, shop pack status and cross promo toasts are categorised as Promo;
		// every other toast is Gameplay.
		string sub_type = toast is ToastMidasTap || toast is ToastShopOffer || toast is ToastShopPackStatus || toast is ToastCrossPromo ? SUBTYPE_PROMO : SUBTYPE_GAMEPLAY;

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TYPE] = class_name;
		data[DATA_KEY_PRIORITY] = toast.Priority.ToString();

		// Only a few toast types add extra state: the Midas tier, festival fields or tournament
		// fields.
		if (toast is ToastMidasTap)
		{
			data[DATA_KEY_MIDAS_TAP_LEVEL] = TapManager.MidasTierCurrent.ToString();
		}
		else if (toast is ToastFestivalReward || toast is ToastFestivalTimer)
		{
			append_festival_data(data);
		}
		else if (toast is ToastTournamentTimer)
		{
			append_tournament_data(data);
		}

		track_event(new MetricEventData(event_name, SUBTYPE_UI, SUBTYPE_TOASTS, sub_type, data));
	}

	/// <summary>
	/// Resource|earned/spent
	/// ---------------------
	/// Triggered when a player gains or spends gacha, stopwatch, or profit boost tokens.
	/// </summary>
	private static void on_token_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		PlayerResourceType resource_type = player_resource.PlayerResourceType;

		// Gacha and prestige token changes set the flags read by the next advisor-earned and
		// prestige events. The flags are set on any change, gains as well as spends.
		if (PlayerResourceManager.is_token_gacha(resource_type))
		{
			s_token_gacha_used = resource_type;
		}
		else if (resource_type == PlayerResourceType.TokenPrestige)
		{
			s_token_prestige_used = true;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// The direction comes from the sign of delta, and the absolute value is used as the event
		// value.
		track_event(new MetricEventData(delta < 0 ? DATA_KEY_SPENT : DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[player_resource.PlayerResourceType], data, System.Math.Abs(delta)));
	}

	/// <summary>
	/// Tournament|enrolled
	/// --------------------
	/// Triggered when a player enrolls in the tournament, called once per week.
	/// </summary>
	private static void on_tournament_enroll_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// The league ID is read from TournamentManager.CurrentLeague at the moment of enrollment.
		data[DATA_KEY_LEAGUE] = TournamentManager.CurrentLeague.UniqueID;
		data[DATA_KEY_NUM_TOURNAMENT_REWARDS] = Statistics.NumTournamentRewards.ToString();

		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_ENROLLED, SUBTYPE_GAMEPLAY, SUBTYPE_TOURNAMENT, data));
	}

	/// <summary>
	/// Tournament|claimed
	/// ------------------
	/// Triggered when a player claims tournament rewards.
	/// </summary>
	private static void on_tournament_reward_claim_listener(TournamentReward tournament_reward)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_LEAGUE] = TournamentManager.CurrentLeague.UniqueID;
		data[DATA_KEY_PERCENTILE] = EnumCache.PERCENTILE[TournamentManager.CurrentPercentile];

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_TOURNAMENT, data));
	}

	/// <summary>
	/// Tutorial|started
	/// ----------------------
	/// Triggered when a tutorial begins.
	/// </summary>
	private static void on_tutorial_show_listener(TutorialBase tutorial)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);
		// Seconds in game are rounded up, so 12.3 is reported as 13.
		data[DATA_KEY_TIME] = System.Math.Ceiling(Main.SecondsInGame).ToString("0.##");

		string event_name = tutorial.ClassName;

		track_event(new MetricEventData(event_name, SUBTYPE_GAMEPLAY, SUBTYPE_FUNNELS, SUBTYPE_TUTORIAL, data));
	}

	/// <summary>
	/// Tutorial|skipped
	/// ----------------------
	/// Triggered when a tutorial is successfully skipped.
	/// </summary>
	private static void on_tutorial_skip_listener(System.Type tutorial_type)
	{
		// Type.ToString gives the namespace-qualified name, so a type TutorialIntro outside any
		// namespace produces SkippingTutorialIntro.
		string event_name = string.Format("Skipping{0}", tutorial_type.ToString());
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_TIME] = System.Math.Ceiling(Main.SecondsInGame).ToString("0.##");

		track_event(new MetricEventData(event_name, SUBTYPE_GAMEPLAY, SUBTYPE_FUNNELS, SUBTYPE_TUTORIAL, data));
	}

	private static void on_video_incent_watch_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		track_event(new MetricEventData(DATA_KEY_PRESSED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_VIDEO, data));
	}

	/// <summary>
	/// Resource|earned
	/// ---------------------
	/// Triggered when a player gains VIP.
	/// </summary>
	private static void on_vip_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_LEVEL] = VIPManager.Level.ToString();
		data[DATA_KEY_TIME] = VIPManager.SecondsRemaining.ToString("0.##");
		data[DATA_KEY_SOURCE] = EnumCache.PLAYER_RESOURCE_SOURCE[source];

		// VIP is always reported as earned, using the absolute delta, together with the VIP level
		// and remaining seconds after the change.
		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_RESOURCES, EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.VIP], data, System.Math.Abs(delta)));
	}

	/// <summary>
	/// UI|pressed
	/// ----------
	/// Triggered when a player clicks the incent button.
	/// </summary>
	private static void on_watch_video_clicked_listener(UIBase ui)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// Reported as Displayed in the Video category, with the clicked UI's class name as the
		// source.
		data[DATA_KEY_SOURCE] = ui.ClassName;
		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_DIALOGS, SUBTYPE_VIDEO, data));
	}
}
