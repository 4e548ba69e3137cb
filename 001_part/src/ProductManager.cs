/*
 * Keeps the game's catalogue of purchasable products and the saved shop state around them. setup()
 * gathers the serialized product arrays into one type-keyed dictionary, reads A/B variables,
 * builds per-tier premium pack lists, reloads the purchase history and subscribes to coupon and
 * purchase events, so it must run before the other static members are used. Each purchase goes
 * through on_product_purchased_listener, which records a rolling history with text receipts,
 * derives a spending type and, for premium IAP, raises the saved price tiers. A latency score
 * creeps up on a timer and lowers every tier by one price step when it reaches 1.
 * refresh_products_iap then shows one pack per tier, chosen by price tier and a rotating index.
 * Most state lives in SaveSystem keys, with static caches that hold lookups between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Exposes everything statically; instance data is only the serialized product arrays, reached
/// through MonoBehaviourSingletonTycoon&lt;ProductManager&gt;.Data.
/// </summary>
public class ProductManager : MonoBehaviourSingletonTycoon<ProductManager> 
{
	public const double CONFIRM_THRESHOLD = 30d;

	/// <summary>
	/// Labels written as the first field of non-IAP receipts by build_receipt; they are kept
	/// unlocalized so receipts read the same in every language.
	/// </summary>
	private const string RECEIPT_TYPE_GACHA = "Gacha";
	private const string RECEIPT_TYPE_FESTIVAL = "Festival";
	private const string RECEIPT_TYPE_PLAYER_RESOURCE = "PlayerResource";
	private const string RECEIPT_TYPE_REWARD_CRATE = "Crate";
	private const string RECEIPT_TYPE_SHOP = "Shop";

	/// <summary>
	/// SaveSystem key names; renaming any of them makes existing saves read the getter's default
	/// instead of the stored value.
	/// </summary>
	private const string SAVE_KEY_HAS_PURCHASED_IAP = "ProductManager::HasPurchasedIAP";
	private const string SAVE_KEY_HIGHEST_IAP_USD = "ProductManager::HighestIAPUSD";
	private const string SAVE_KEY_LATENCY_SCORE = "ProductManager::LatencyScore";
	private const string SAVE_KEY_LATENCY_TIMER = "ProductManager::LatencySeconds";
	private const string SAVE_KEY_NUM_SALES_IGNORED = "ProductManager::NumSalesIgnored";
	private const string SAVE_KEY_IAP_LAST_PURCHASE_SESSION = "ProductManager::IAPLastPurchaseSession";
	private const string SAVE_KEY_IAP_LAST_PURCHASE_TIME = "ProductManager::IAPLastPurchaseTime";
	private const string SAVE_KEY_IAP_TIMER = "ProductManager::IAPTimer";
	private const string SAVE_KEY_PURCHASE_HISTORY = "ProductManager::PurchaseHistory";
	private const string SAVE_KEY_PURCHASE_HISTORY_RECEIPTS = "ProductManager::PurchaseHistoryReceipts";
	private const string SAVE_KEY_SPENDING_TYPE = "ProductManager::SpendingType";
	private const string SAVE_KEY_TIMED_MULTIPLIER_VIDEO_OVERRIDE_ENABLED = "ProductManager::TimedMultiplierVideoOverrideEnabled";
	private const string SAVE_KEY_TIMED_MULTIPLIER_TIME = "ProductManager::TimedMultiplierTime";
	private const string SAVE_KEY_TIMED_MULTIPLIER_LAST_ACTIVATION = "ProductManager::TimedMultiplierLastActivation";
	private const string SAVE_KEY_TIMED_MULTIPLIER_VIDEOS = "ProductManager::TimedMultiplierVideos";
	private const string SAVE_KEY_TOTAL_IAP_USD = "ProductManager::TotalIAPUSD";
	private const string SAVE_KEY_UTILIZED_LAST_SALE = "ProductManager::UtilizedLastSale";

	/// <summary>
	/// Worked case: with 100 raw premium spent in the window, 70 on one spending type gives 0.7 and
	/// selects it, while a 50/50 split selects nothing and leaves the saved type as it was.
	/// </summary>
	private const double SPENDING_THRESHOLD = 0.6d; // If a least 60% of currency premium was spent during a type, then that is their spending type.

	/// <summary>
	/// Serialized product arrays filled by editor_validate from components on this object; setup
	/// sorts them in place and registers them in s_products.
	/// </summary>
	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductStandardPlayerResource[] m_products_standard_player_resource = null;

	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductIAPCurrencyPremium[] m_products_iap_currency_premium = null;
	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductIAPSubscription[] m_products_iap_subscription = null;

	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductAdvisorGachaSpin[] m_products_advisor_gacha_spin = null;

	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductFestivalCrate[] m_products_festival_crate = null;
	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductFestivalVideo[] m_products_festival_video = null;
	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductRewardCrate[] m_products_reward_crate = null;
	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductShop[] m_products_shop = null;
	[UnityEngine.HideInInspector, UnityEngine.SerializeField] private ProductVideo[] m_products_video = null;

	/// <summary>
	/// Weekdays parsed from SHOP_DOUBLE_ADVISOR_DAYS in setup; null until then, so
	/// IsDoubleAdvisorDay needs setup to have run.
	/// </summary>
	private static List<DayOfWeek> s_double_advisor_days = null;
	/// <summary>
	/// 1e308 is a "not computed yet" marker; the first get_currency_premium_conversion call
	/// replaces it with the cap and keeps that value for the rest of the run.
	/// </summary>
	private static double s_max_currency_premium_conversion = 1e308;
	/// <summary>
	/// Keyed by the exact array element type, so the generic helpers only work when T is one of the
	/// nine types registered in setup.
	/// </summary>
	private static Dictionary<Type, ProductBase[]> s_products = null;
	/// <summary>
	/// Fixed-size window of recent purchases sized by NOTIFICATIONS_SPENDING_HABITS_WINDOW; the
	/// matching index fields are the next slot to write.
	/// </summary>
	private static ProductBase[] s_purchase_history = null;
	private static string[] s_purchase_history_receipts = null;
	/// <summary>
	/// Pack lists per ProductTier, built by build_product_dictionary; VanillaC starts empty and is
	/// filled only while a discount coupon is active.
	/// </summary>
	private static Dictionary<ProductTier, List<ProductIAPCurrencyPremium>> s_products_iap_per_tier = null;
	private static int s_purchase_history_index = 0;
	private static int s_purchase_history_receipts_index = 0;
	/// <summary>
	/// One list per row of TIMED_MULTIPLIER_POOL, each holding that row's four shop products; one
	/// product per list is activated each day.
	/// </summary>
	private static List<List<ProductBase>> s_timed_multiplier_pools = null;
	/// <summary>
	/// Bounds in seconds read from a "min|max" A/B string; both stay 0 when the string does not
	/// have exactly two parts.
	/// </summary>
	private static int s_timed_multiplier_video_override_max = 0;
	private static int s_timed_multiplier_video_override_min = 0;

	/// <summary>
	/// Candidate variants for the fortune wheel; the first one found in the catalogue becomes
	/// ProductFortuneWheel.
	/// </summary>
	private static readonly List<ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_FORTUNE_WHEEL = new List<ProductIAPCurrencyPremium.Variant>
		(new ProductIAPCurrencyPremium.Variant[] { ProductIAPCurrencyPremium.Variant.PackTierTwoL });

	/// <summary>
	/// Maps a price tier to its festival pack; several tiers share a pack, e.g. One, Two and Three
	/// all resolve to PackTierOneI.
	/// </summary>
	private static readonly Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_FESTIVAL = new Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant>
	{
		{ PriceTier.One, ProductIAPCurrencyPremium.Variant.PackTierOneI },
		{ PriceTier.Two, ProductIAPCurrencyPremium.Variant.PackTierOneI },
		{ PriceTier.Three, ProductIAPCurrencyPremium.Variant.PackTierOneI },
		{ PriceTier.Five, ProductIAPCurrencyPremium.Variant.PackTierTwoI },
		{ PriceTier.Ten, ProductIAPCurrencyPremium.Variant.PackTierThreeI },
		{ PriceTier.Fifteen, ProductIAPCurrencyPremium.Variant.PackTierThreeI },
		{ PriceTier.Twenty, ProductIAPCurrencyPremium.Variant.PackTierFourI },
		{ PriceTier.TwentyFive, ProductIAPCurrencyPremium.Variant.PackTierFourI },
		{ PriceTier.Fifty, ProductIAPCurrencyPremium.Variant.PackTierFiveI },
		{ PriceTier.Hundred, ProductIAPCurrencyPremium.Variant.PackTierSixI },
	};

	/// <summary>
	/// Gold empire equivalent of the festival map; is_product_gold_empire treats any value here as
	/// a gold empire pack.
	/// </summary>
	private static readonly Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_GOLD_EMPIRE = new Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant>
	{
		{ PriceTier.One, ProductIAPCurrencyPremium.Variant.PackTierOneE },
		{ PriceTier.Two, ProductIAPCurrencyPremium.Variant.PackTierOneE },
		{ PriceTier.Three, ProductIAPCurrencyPremium.Variant.PackTierOneE },
		{ PriceTier.Five, ProductIAPCurrencyPremium.Variant.PackTierTwoE },
		{ PriceTier.Ten, ProductIAPCurrencyPremium.Variant.PackTierThreeE },
		{ PriceTier.Fifteen, ProductIAPCurrencyPremium.Variant.PackTierThreeE },
		{ PriceTier.Twenty, ProductIAPCurrencyPremium.Variant.PackTierFourE },
		{ PriceTier.TwentyFive, ProductIAPCurrencyPremium.Variant.PackTierFourE },
		{ PriceTier.Fifty, ProductIAPCurrencyPremium.Variant.PackTierFiveE },
		{ PriceTier.Hundred, ProductIAPCurrencyPremium.Variant.PackTierSixE },
	};

	/// <summary>
	/// Per shop advisor slot, the save key of the advisor currently offered; paired with
	/// SAVE_KEY_ADVISOR_TIME for its expiry.
	/// </summary>
	private static readonly Dictionary<ProductShop.ProductVariantShop, string> SAVE_KEY_ADVISOR_ID = new Dictionary<ProductShop.ProductVariantShop, string>
	{
		{ ProductShop.ProductVariantShop.AdvisorOne, "ProductManager::AdvisorOneID" },
		{ ProductShop.ProductVariantShop.AdvisorTwo, "ProductManager::AdvisorTwoID" },
		{ ProductShop.ProductVariantShop.AdvisorThree, "ProductManager::AdvisorThreeID" },
		{ ProductShop.ProductVariantShop.AdvisorFour, "ProductManager::AdvisorFourID" },
		{ ProductShop.ProductVariantShop.AdvisorFive, "ProductManager::AdvisorFiveID" },
		{ ProductShop.ProductVariantShop.AdvisorSix, "ProductManager::AdvisorSixID" },
	};

	/// <summary>
	/// Per slot expiry time of the offered advisor; get_advisor rerolls the slot once this time has
	/// passed.
	/// </summary>
	private static readonly Dictionary<ProductShop.ProductVariantShop, string> SAVE_KEY_ADVISOR_TIME = new Dictionary<ProductShop.ProductVariantShop, string>
	{
		{ ProductShop.ProductVariantShop.AdvisorOne, "ProductManager::AdvisorOneTime" },
		{ ProductShop.ProductVariantShop.AdvisorTwo, "ProductManager::AdvisorTwoTime" },
		{ ProductShop.ProductVariantShop.AdvisorThree, "ProductManager::AdvisorThreeTime" },
		{ ProductShop.ProductVariantShop.AdvisorFour, "ProductManager::AdvisorFourTime" },
		{ ProductShop.ProductVariantShop.AdvisorFive, "ProductManager::AdvisorFiveTime" },
		{ ProductShop.ProductVariantShop.AdvisorSix, "ProductManager::AdvisorSixTime" },
	};

	/// <summary>
	/// Rotating index per tier into its candidate list; refresh_products_iap adds one each pack
	/// cycle and set_product_as_available wraps it back to 0.
	/// </summary>
	private static readonly Dictionary<ProductTier, string> SAVE_KEY_IAP_INDEX = new Dictionary<ProductTier, string>
	{
		{ ProductTier.Zero, "ProductManager::IndexZero" },
		{ ProductTier.One, "ProductManager::IndexOne" },
		{ ProductTier.Two, "ProductManager::IndexTwo" },
		{ ProductTier.Three, "ProductManager::IndexThree" },
		{ ProductTier.Four, "ProductManager::IndexFour" },
		{ ProductTier.Five, "ProductManager::IndexFive" },
		{ ProductTier.Six, "ProductManager::IndexSix" },
	};

	/// <summary>
	/// Current price tier per pack tier; only tiers Zero to Six have keys, so vanilla tiers always
	/// read as PriceTier.One.
	/// </summary>
	private static readonly Dictionary<ProductTier, string> SAVE_KEY_IAP_PRICE_TIER = new Dictionary<ProductTier, string>
	{
		{ ProductTier.Zero, "ProductManager::PriceZero" },
		{ ProductTier.One, "ProductManager::PriceOne" },
		{ ProductTier.Two, "ProductManager::PriceTwo" },
		{ ProductTier.Three, "ProductManager::PriceThree" },
		{ ProductTier.Four, "ProductManager::PriceFour" },
		{ ProductTier.Five, "ProductManager::PriceFive" },
		{ ProductTier.Six, "ProductManager::PriceSix" },
	};

	/// <summary>
	/// Highest price tier each pack tier has reached; set_price_tier never lets the current tier
	/// fall more than SHOP_IAP_PACK_TIER_FALLBACK_LIMIT steps below it.
	/// </summary>
	private static readonly Dictionary<ProductTier, string> SAVE_KEY_IAP_PRICE_TIER_MAX = new Dictionary<ProductTier, string>
	{
		{ ProductTier.Zero, "ProductManager::PriceZeroMax" },
		{ ProductTier.One, "ProductManager::PriceOneMax" },
		{ ProductTier.Two, "ProductManager::PriceTwoMax" },
		{ ProductTier.Three, "ProductManager::PriceThreeMax" },
		{ ProductTier.Four, "ProductManager::PriceFourMax" },
		{ ProductTier.Five, "ProductManager::PriceFiveMax" },
		{ ProductTier.Six, "ProductManager::PriceSixMax" },
	};

	/// <summary>
	/// One key per timed-multiplier pool storing the SaveKeyBase of that day's pick, so the same
	/// picks reload until the daily period ends.
	/// </summary>
	private static readonly string[] SAVE_KEY_TIMED_MULTIPLIERS = new string[]
	{
		"ProductManager::TimedMultiplier00",
		"ProductManager::TimedMultiplier01",
		"ProductManager::TimedMultiplier02",
	};

	/// <summary>
	/// Sort weight stamped on the pack chosen for a tier, placing higher tiers after lower ones in
	/// the sorted shop.
	/// </summary>
	private static readonly Dictionary<ProductTier, int> SORT_WEIGHT = new Dictionary<ProductTier, int>
	{
		{ ProductTier.Zero, 0 },
		{ ProductTier.One, 110 },
		{ ProductTier.Two, 120 },
		{ ProductTier.Three, 130 },
		{ ProductTier.Four, 140 },
		{ ProductTier.Five, 150 },
		{ ProductTier.Six, 160 },
		{ ProductTier.VanillaA, 200 },
		{ ProductTier.VanillaB, 200 },
		{ ProductTier.VanillaC, 200 },
	};

	/// <summary>
	/// Each row is a pool; refresh_active_timed_multipliers picks one entry per row, so three
	/// multipliers are active at once.
	/// </summary>
	private static readonly ProductShop.ProductVariantShop[,] TIMED_MULTIPLIER_POOL = new ProductShop.ProductVariantShop[,]
	{
		{
			ProductShop.ProductVariantShop.TimedIncomeMultiplierOne,
			ProductShop.ProductVariantShop.TimedIncomeMultiplierTwo,
			ProductShop.ProductVariantShop.TimedTapMultiplierOne,
			ProductShop.ProductVariantShop.TimedTapMultiplierTwo,
		},
		{
			ProductShop.ProductVariantShop.TimedIncomeMultiplierThree,
			ProductShop.ProductVariantShop.TimedIncomeMultiplierFour,
			ProductShop.ProductVariantShop.TimedTapMultiplierThree,
			ProductShop.ProductVariantShop.TimedTapMultiplierFour,
		},
		{
			ProductShop.ProductVariantShop.TimedIncomeMultiplierFive,
			ProductShop.ProductVariantShop.TimedIncomeMultiplierSix,
			ProductShop.ProductVariantShop.TimedTapMultiplierFive,
			ProductShop.ProductVariantShop.TimedTapMultiplierSix,
		}
	};

	/// <summary>
	/// Dollar price for each PriceTier; get_price_tier(float) walks EnumList.PRICE_TIER in order
	/// and stops at the first price above the input, so that list must be in ascending price order.
	/// </summary>
	public static readonly Dictionary<PriceTier, float> USD_PRICE = new Dictionary<PriceTier, float>
	{
		{ PriceTier.One, 0.99f },
		{ PriceTier.Two, 1.99f },
		{ PriceTier.Three, 2.99f },
		{ PriceTier.Five, 4.99f },
		{ PriceTier.Ten, 9.99f },
		{ PriceTier.Fifteen, 14.99f },
		{ PriceTier.Twenty, 19.99f },
		{ PriceTier.TwentyFive, 24.99f },
		{ PriceTier.Fifty, 49.99f },
		{ PriceTier.Hundred, 99.99f },
	};

	/// <summary>
	/// Starts from SHOP_ENABLE_ALL_IAP; when true refresh_products_iap marks every premium product
	/// available and skips tier selection.
	/// </summary>
	public static bool EnableAllIAP { get; private set; }
	/// <summary>
	/// Set once by refresh_product_fortune_wheel; later calls leave it alone while it is non-null.
	/// </summary>
	public static ProductIAPCurrencyPremium ProductFortuneWheel { get; private set; }

	/// <summary>
	/// Persisted; setup also sets it when any premium or subscription purchase count is above zero.
	/// </summary>
	public static bool HasPurchasedProductIAP
	{
		get { return SaveSystem.get_bool(SAVE_KEY_HAS_PURCHASED_IAP, false); }
		private set { SaveSystem.set_bool(SAVE_KEY_HAS_PURCHASED_IAP, value); }
	}

	public static float HighestIAPUSD
	{
		get { return SaveSystem.get_float(SAVE_KEY_HIGHEST_IAP_USD, 0f); }
		private set { SaveSystem.set_float(SAVE_KEY_HIGHEST_IAP_USD, value); }
	}

	/// <summary>
	/// True only when the player has reached the A/B level gate and the disable cooldown since the
	/// last IAP purchase has passed; with no purchase LastPurchaseTime is 0, so only CurrentTime is
	/// compared with the cooldown.
	/// </summary>
	public static bool IsCurrencyPremiumPackAvailable
	{
		get { return
			(PlayerManager.Level >= ((ABVariable<int>)ABVariables.SHOP_IAP_PACK_REQUIRED_LEVEL).Value) &&
			(Main.CurrentTime - LastPurchaseTime > ((ABVariable<float>)ABVariables.SHOP_IAP_PACK_DISABLE_COOLDOWN).Value); }
	}

	public static bool IsDoubleAdvisorDay { get { return s_double_advisor_days.Contains(Main.Date.DayOfWeek); } }

	/// <summary>
	/// Reads default to SHOP_LATENCY_START until a value is stored.
	/// </summary>
	public static double LatencyScore
	{
		get { return SaveSystem.get_double(SAVE_KEY_LATENCY_SCORE, ABVariables.SHOP_LATENCY_START.Value); }
		// Every assignment also restarts the latency timer, so both the periodic increment and the
		// reset to 0 after a purchase push the next increase out by a full interval.
		private set
		{
			// HasPurchasedProductIAP is read at assignment time; the purchase listener sets it
			// before zeroing the score, so a buyer gets the payer interval.
			SaveSystem.set_double(SAVE_KEY_LATENCY_TIMER, Main.CurrentTime + (HasPurchasedProductIAP ?
				ABVariables.SHOP_LATENCY_SECONDS_PAYER.Value :
				ABVariables.SHOP_LATENCY_SECONDS_NON_PAYER.Value));
			SaveSystem.set_double(SAVE_KEY_LATENCY_SCORE, value);
		}
	}

	public static int LastPurchaseSession
	{
		get { return SaveSystem.get_int(SAVE_KEY_IAP_LAST_PURCHASE_SESSION, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_IAP_LAST_PURCHASE_SESSION, value); }
	}

	public static double LastPurchaseTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_IAP_LAST_PURCHASE_TIME, 0d); }
		private set { SaveSystem.set_double(SAVE_KEY_IAP_LAST_PURCHASE_TIME, value); }
	}

	public static ProductAdvisorGachaSpin[] ProductsAdvisorGachaSpin { get { return MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_advisor_gacha_spin; } }
	public static ProductFestivalCrate[] ProductsFestivalCrate { get { return MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_festival_crate; } }
	public static ProductFestivalVideo[] ProductsFestivalVideo { get { return MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_festival_video; } }
	public static ProductRewardCrate[] ProductsRewardCrate { get { return MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_reward_crate; } }

	/// <summary>
	/// Defaults to Invalid until update_purchase_history finds an IAP or a dominant premium
	/// spending type.
	/// </summary>
	public static ProductSpendingType ProductSpendingType
	{
		get { return SaveSystem.get_enum(SAVE_KEY_SPENDING_TYPE, global::ProductSpendingType.Invalid); }
		private set { SaveSystem.set_enum(SAVE_KEY_SPENDING_TYPE, value); }
	}

	/// <summary>
	/// Looks only in the third pool and returns the first available TimedTapMultiplierFive or Six
	/// product there, or null when none is active.
	/// </summary>
	public static ProductShopTimedTapMultiplier ProductTimedTapMultiplierOffer
	{
		get
		{
			// Guards against setup not having built the pools or building fewer than three.
			if (!ListExtensions.is_index_valid(s_timed_multiplier_pools, 2))
				return null;

			List<ProductBase> products = s_timed_multiplier_pools[2];
			for (int iii = 0; iii < products.Count; ++iii)
			{
				ProductShopTimedTapMultiplier product = products[iii] as ProductShopTimedTapMultiplier;
				if (product != null && product.IsAvailable && (product.ProductVariant == ProductShop.ProductVariantShop.TimedTapMultiplierFive || product.ProductVariant == ProductShop.ProductVariantShop.TimedTapMultiplierSix))
					return product;
			}

			return null;
		}
	}

	public static string[] PurchaseHistoryReceipts { get { return s_purchase_history_receipts; } }
	/// <summary>
	/// Goes negative once the latency interval has passed; refresh_latency_timer treats zero or
	/// less as due.
	/// </summary>
	public static double SecondsRemainingLatnecy { get { return SaveSystem.get_double(SAVE_KEY_LATENCY_TIMER, 0d) - Main.CurrentTime; } }

	/// <summary>
	/// While packs are gated the value is 604800, seven days in seconds, rather than a real
	/// countdown.
	/// </summary>
	public static double SecondsRemainingPacks
	{
		get
		{
			if (!IsCurrencyPremiumPackAvailable)
				return 604800d;

			// An expired cycle triggers refresh_products_iap, which restarts the cycle timer, so
			// the re-read below returns the new countdown instead of a negative number.
			if (SaveSystem.get_double(SAVE_KEY_IAP_TIMER, 0d) - Main.CurrentTime < 0d)
				refresh_products_iap();

			return SaveSystem.get_double(SAVE_KEY_IAP_TIMER, 0d) - Main.CurrentTime;
		}
	}

	/// <summary>
	/// Time the multipliers were last activated; it is set to the current time the first time
	/// multipliers are refreshed, and refresh_active_timed_multipliers measures the video override
	/// gap from it.
	/// </summary>
	public static double TimedMultiplierLastActivation
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIMED_MULTIPLIER_LAST_ACTIVATION, 0d); }
		set { SaveSystem.set_double(SAVE_KEY_TIMED_MULTIPLIER_LAST_ACTIVATION, value); }
	}

	/// <summary>
	/// Expiry of the current daily multiplier picks, set to Main.Midnight when new picks are
	/// rolled.
	/// </summary>
	public static double TimedMultiplierTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIMED_MULTIPLIER_TIME, 0d); }
		private set { SaveSystem.set_double(SAVE_KEY_TIMED_MULTIPLIER_TIME, value); }
	}

	/// <summary>
	/// Recomputed each daily roll from how long it has been since the last activation.
	/// </summary>
	public static bool TimedMultiplierVideoOverrideEnabled
	{
		get { return SaveSystem.get_bool(SAVE_KEY_TIMED_MULTIPLIER_VIDEO_OVERRIDE_ENABLED, false); }
		private set { SaveSystem.set_bool(SAVE_KEY_TIMED_MULTIPLIER_VIDEO_OVERRIDE_ENABLED, value); }
	}

	public static int TimedMultiplierVideos
	{
		get { return SaveSystem.get_int(SAVE_KEY_TIMED_MULTIPLIER_VIDEOS, 0); }
		set { SaveSystem.set_int(SAVE_KEY_TIMED_MULTIPLIER_VIDEOS, value); }
	}

	public static float TotalIAPUSD
	{
		get { return SaveSystem.get_float(SAVE_KEY_TOTAL_IAP_USD, 0f); }
		private set { SaveSystem.set_float(SAVE_KEY_TOTAL_IAP_USD, value); }
	}

	/// <summary>
	/// Order matters: products must be set up before build_product_dictionary reads their purchase
	/// counts, and s_products must exist before load_purchase_history resolves saved keys.
	/// </summary>
	public static void setup()
	{
		s_double_advisor_days = new List<DayOfWeek>(7);
		// Names outside the seven English weekday names are ignored; a repeated name is added
		// twice, which does not change Contains.
		string[] weekdays = ABVariables.SHOP_DOUBLE_ADVISOR_DAYS.Value.Split('|');
		for (int iii = 0; iii < weekdays.Length; ++iii)
		{
			switch (weekdays[iii])
			{
				case "Sunday": s_double_advisor_days.Add(DayOfWeek.Sunday); break;
				case "Monday": s_double_advisor_days.Add(DayOfWeek.Monday); break;
				case "Tuesday": s_double_advisor_days.Add(DayOfWeek.Tuesday); break;
				case "Wednesday": s_double_advisor_days.Add(DayOfWeek.Wednesday); break;
				case "Thursday": s_double_advisor_days.Add(DayOfWeek.Thursday); break;
				case "Friday": s_double_advisor_days.Add(DayOfWeek.Friday); break;
				case "Saturday": s_double_advisor_days.Add(DayOfWeek.Saturday); break;
			}
		}

		// Subclasses such as ProductShopAdvisor live inside the ProductShop array, so lookups by
		// typeof(T) must use these base element types.
		s_products = new Dictionary<Type, ProductBase[]>
		{
			{ typeof(ProductStandardPlayerResource),	MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_standard_player_resource },
			{ typeof(ProductIAPCurrencyPremium),		MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium },
			{ typeof(ProductIAPSubscription),			MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_subscription },
			{ typeof(ProductAdvisorGachaSpin),			MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_advisor_gacha_spin },
			{ typeof(ProductFestivalCrate),				MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_festival_crate },
			{ typeof(ProductFestivalVideo),				MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_festival_video },
			{ typeof(ProductRewardCrate),				MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_reward_crate },
			{ typeof(ProductShop),						MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_shop },
			{ typeof(ProductVideo),						MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_video },
		};

		// Each pool entry is resolved with get_product(ProductVariantShop), the first matching
		// shop product.
		s_timed_multiplier_pools = new List<List<ProductBase>>();
		for (int iii = 0; iii < TIMED_MULTIPLIER_POOL.GetLength(0); ++iii)
		{
			List<ProductBase> products = new List<ProductBase>();
			for (int jjj = 0; jjj < TIMED_MULTIPLIER_POOL.GetLength(1); ++jjj)
				products.Add(get_product(TIMED_MULTIPLIER_POOL[iii, jjj]));
			s_timed_multiplier_pools.Add(products);
		}

		// Example: "3600|7200" gives 3600 and 7200; any other part count keeps both at 0, and
		// Convert.ToInt32 throws on a non-numeric part.
		string[] timed_multipler_cooldown_times = ABVariables.SHOP_TEMPORARY_MULTIPLIERS_COOLDOWN_RANGE.Value.Split('|');
		if (timed_multipler_cooldown_times.Length == 2)
		{
			s_timed_multiplier_video_override_min = Convert.ToInt32(timed_multipler_cooldown_times[0]);
			s_timed_multiplier_video_override_max = Convert.ToInt32(timed_multipler_cooldown_times[1]);
		}

		EnableAllIAP = ABVariables.SHOP_ENABLE_ALL_IAP.Value;

		// add_listeners unsubscribes first, so calling setup again does not double the handlers.
		add_listeners();
		// Runs before product setup so the stored price tiers are seeded or resynced before
		// anything reads them.
		validate_price_tiers();

		AdvisorGachaSale.setup();
		CurrencyPremiumSale.setup();

		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			for (int iii = 0; iii < products.Length; ++iii)
				products[iii].setup();
		}

		// Recovers the payer flag from purchase counts; this only ever sets it to true.
		if (num_purchases<ProductIAPCurrencyPremium>() > 0 || num_purchases<ProductIAPSubscription>() > 0)
			HasPurchasedProductIAP = true;

		// Needs the products set up first because starter packs with a purchase count above zero
		// are left out of the tier lists.
		build_product_dictionary();
		load_purchase_history();
		refresh_active_timed_multipliers();

		// Sorts each registered array in place, which also changes which element Array.Find
		// returns first in the get_product overloads.
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			SortingHelper.sort(products, SortType.Weight, true);
		}

		// Coupons and the starter pack come last; build_vanilla_c relies on the coupon state being
		// loaded.
		ProductCoupon.setup();
		StarterPack.setup();
	}

	/// <summary>
	/// Parses a '|' separated list of variant names; names that do not parse or have no product are
	/// skipped, and null or empty input gives an empty list. Example: "A|Bad|B" yields the products
	/// for A and B.
	/// </summary>
	public static List<ProductIAPCurrencyPremium> build_list_product_iap_currency_premium(string abv_string)
	{
		List<ProductIAPCurrencyPremium> product_list = new List<ProductIAPCurrencyPremium>(6);

		if (string.IsNullOrEmpty(abv_string))
			return product_list;

		string[] split = abv_string.Split('|');
		for (int iii = 0; iii < split.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant product_variant = ProductIAPCurrencyPremium.get_product_vairant(split[iii]);
			if (product_variant == ProductIAPCurrencyPremium.Variant.Invalid)
				continue;

			ProductIAPCurrencyPremium product = get_product(product_variant);
			if (product == null)
				continue;

			product_list.Add(product);
		}

		return product_list;
	}

	/// <summary>
	/// Price per premium unit, based on the Variant.One product.
	/// </summary>
	public static double calculate_price_per_currency_premium()
	{
		ProductIAPCurrencyPremium product = get_product(ProductIAPCurrencyPremium.Variant.One);
		return calculate_price_per_product_iap(product);
	}

	/// <summary>
	/// Returns the advisor offered in a shop slot, rolling and saving a new one when the stored one
	/// is missing or expired; the stored choice lasts until its saved time.
	/// </summary>
	public static AdvisorBase get_advisor(ProductShop.ProductVariantShop variant)
	{
		// With no Earth advisors unlocked every slot returns null, whatever the lineage.
		if (Statistics.get_num_advisors_unlocked(LineageType.Earth) == 0)
			return null;

		if (variant < ProductShop.ProductVariantShop.AdvisorOne || variant > ProductShop.ProductVariantShop.AdvisorSix)
			return null; // Provides an early out from non-advisor products.
		if (variant > ProductShop.ProductVariantShop.AdvisorThree && !IsDoubleAdvisorDay)
			return null; // Double Advisor is only available on double advisor days.

		string save_key_advisor_id = SAVE_KEY_ADVISOR_ID[variant];
		string save_key_advisor_time = SAVE_KEY_ADVISOR_TIME[variant];
		if (SaveSystem.get_double(save_key_advisor_time, 0d) > Main.Midnight) // Protects against backwards clock skew.
			SaveSystem.set_double(save_key_advisor_time, Main.Midnight);

		AdvisorBase advisor = AdvisorManager.get_advisor(SaveSystem.get_string(save_key_advisor_id, string.Empty));
		// Seconds until the slot expires; zero or less means it must be rerolled.
		double seconds = SaveSystem.get_double(save_key_advisor_time, 0d) - Main.CurrentTime;

		// An empty stored ID, an ID that no longer resolves, or an expired time all lead to a
		// reroll.
		if (advisor == null || seconds <= 0d)
		{
			// Clear out any old data we had stored.
			SaveSystem.set_string(save_key_advisor_id, string.Empty);
			SaveSystem.set_double(save_key_advisor_time, 0d);

			// Slots One and Four give one star, Two and Five two stars, and Three and Six a 50/50
			// roll between two and three stars.
			AdvisorRarity advisor_type = AdvisorRarity.OneStar;
			switch (variant)
			{
				case ProductShop.ProductVariantShop.AdvisorOne:
				case ProductShop.ProductVariantShop.AdvisorFour:
					advisor_type = AdvisorRarity.OneStar;
					break;
				case ProductShop.ProductVariantShop.AdvisorTwo:
				case ProductShop.ProductVariantShop.AdvisorFive:
					advisor_type = AdvisorRarity.TwoStar;
					break;
				case ProductShop.ProductVariantShop.AdvisorThree:
				case ProductShop.ProductVariantShop.AdvisorSix:
					advisor_type = UnityEngine.Random.value < 0.5f ? AdvisorRarity.TwoStar : AdvisorRarity.ThreeStar;
					break;
			}

			List<AdvisorBase> shop_advisor_ignore = new List<AdvisorBase>(3);

			// Re-roll Advisors (mark the old ones as ignore).
			if (variant > ProductShop.ProductVariantShop.AdvisorThree)
			{
				shop_advisor_ignore.Add(get_advisor(ProductShop.ProductVariantShop.AdvisorOne));
				shop_advisor_ignore.Add(get_advisor(ProductShop.ProductVariantShop.AdvisorTwo));
				shop_advisor_ignore.Add(get_advisor(ProductShop.ProductVariantShop.AdvisorThree));
			}

			// Retrieve new advisor.
			advisor = global::AdvisorGacha.get_shop_advisor(KingdomManager.ActiveLineage, advisor_type, shop_advisor_ignore);

			// The old keys are already cleared at this point, so a failed roll leaves the slot
			// empty and the next call tries again.
			if (advisor == null)
				return null;

			// Store new advisor and reset the expiration timer.
			SaveSystem.set_string(save_key_advisor_id, advisor.UniqueID);
			SaveSystem.set_double(save_key_advisor_time, Main.Midnight);
		}

		// Re-reads through the saved ID so that both the reroll and the cached path return the
		// instance AdvisorManager resolves.
		return AdvisorManager.get_advisor(SaveSystem.get_string(save_key_advisor_id, string.Empty));
	}

	public static List<ProductIAPCurrencyPremium> get_available_products_iap_currency_premium()
	{
		// Premium packs the shop can show right now.
		ProductIAPCurrencyPremium[] products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium;
		int products_length = products.Length;
		List<ProductIAPCurrencyPremium> available_products = new List<ProductIAPCurrencyPremium>(products_length);

		// Resets and reselects the IsAvailable flags before each product refreshes itself.
		refresh_products_iap();

		for (int iii = 0; iii < products_length; ++iii)
		{
			ProductIAPCurrencyPremium product = products[iii];
			product.refresh();

			// Gold empire packs are never listed here, even when available.
			if (!product.IsAvailable || product.IsGoldEmpire)
				continue;

			// Festival packs appear only when EnableAllIAP is on and a festival is active.
			if (product.IsFestival && (!EnableAllIAP || FestivalManager.ActiveFestival == FestivalType.Invalid))
				continue;

			available_products.Add(product);
		}
		return available_products;
	}

	/// <summary>
	/// Timed multipliers are refreshed first so their IsAvailable flags match today's picks before
	/// each product refreshes.
	/// </summary>
	public static List<ProductShop> get_available_products_shop()
	{
		refresh_active_timed_multipliers();

		ProductShop[] shop_products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_shop;
		int shop_products_length = shop_products.Length;
		List<ProductShop> available_products = new List<ProductShop>(shop_products_length);

		for (int iii = 0; iii < shop_products_length; ++iii)
		{
			ProductShop shop_product = shop_products[iii];
			shop_product.refresh();

			if (shop_product.IsAvailable)
				available_products.Add(shop_product);
		}
		return available_products;
	}

	/// <summary>
	/// Converts a soft currency shortfall into a premium cost, premium = ceil((soft / income per
	/// second / interval) ^ (1 / exponent)), clamped between 1 and the cap. Example: 1,000,000 soft
	/// at 100 per second with interval 60 and exponent 2 gives 166.7, whose square root rounds up
	/// to 13.
	/// </summary>
	public static double get_currency_premium_conversion(double currency_soft)
	{
		// Zero or negative shortfalls cost the minimum of 1.
		if (currency_soft <= 0)
			return 1;

		if (s_max_currency_premium_conversion == 1e308)
		{
			// The cap is the premium amount of the vanilla pack at the A/B capped price tier; it
			// is taken from whichever vanilla list is active on the first call.
			PriceTier max_price_tier = get_price_tier(ABVariables.NOT_ENOUGH_CURRENCY_PRICE_TIER_CAP.Value);
			ProductIAPCurrencyPremium max_iap_currency_premium = get_vanilla_iap_currency_premium().Find(x => x.PriceTier == max_price_tier);
			s_max_currency_premium_conversion = max_iap_currency_premium.get_amount(PlayerResourceType.CurrencyPremium, true, false);
		}

		// A non-positive interval turns the formula off, and every shortfall costs the cap.
		if (ABVariables.NOT_ENOUGH_CURRENCY_PRICE_TIME_INTERVAL.Value <= 0)
			return s_max_currency_premium_conversion;

		// Income is floored at 1 so a player with no income does not divide by zero.
		double soft_per_second = Math.Max(1d, BuildingManager.IncomePerSecondNoTimedBonus);
		double intermediate_exponent = 1d / ABVariables.NOT_ENOUGH_CURRENCY_PRICE_EXPONENT.Value;
		double intermediate_value = currency_soft / soft_per_second / ABVariables.NOT_ENOUGH_CURRENCY_PRICE_TIME_INTERVAL.Value;
		double premium_cost = Math.Pow(intermediate_value, intermediate_exponent);

		return Math.Max(1d, Math.Min(s_max_currency_premium_conversion, Math.Ceiling(premium_cost))); // The 1.0x multiplier ALWAYS needs to be returned because this is how you buy currency soft as currency premium.
	}

	/// <summary>
	/// Finds the vanilla discount product that grants exactly as much premium as the given variant;
	/// an unknown variant leaves the amount at 0, and no match returns null.
	/// </summary>
	public static ProductIAPCurrencyPremium get_discounted_product(ProductIAPCurrencyPremium.Variant product_variant)
	{
		ProductIAPCurrencyPremium[] products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium;
		double raw_premium = 0;

		for (int iii = 0; iii < products.Length; ++iii)
		{
			ProductIAPCurrencyPremium product = products[iii];
			if (product.ProductVariant == product_variant)
			{
				raw_premium = product.get_amount(PlayerResourceType.CurrencyPremium, true, true);
				break;
			}
		}

		for (int iii = 0; iii < products.Length; ++iii)
		{
			ProductIAPCurrencyPremium product = products[iii];
			// Compares the amounts with exact double equality, so a discount pack must match the
			// full amount precisely.
			if (product.IsVanillaDiscount && product.get_amount(PlayerResourceType.CurrencyPremium, true, true) == raw_premium)
				return product;
		}

		return null;
	}

	/// <summary>
	/// Returns the product of type T with the latest LastPurchaseDate, or null when even that one
	/// still has the default date, meaning none were bought.
	/// </summary>
	public static T get_last_product_purchased<T>() where T : ProductBase
	{
		// The stored array's runtime type must be T[] for this cast to succeed, which holds for
		// the registered types because the serialized fields are declared with them.
		T[] products = s_products[typeof(T)] as T[];
		T product_last_purchased = null;

		for (int iii = products.Length, jjj = 0; jjj < iii; ++jjj)
		{
			// Strictly greater, so on equal dates the earlier array entry wins.
			if (product_last_purchased == null || products[jjj].LastPurchaseDate > product_last_purchased.LastPurchaseDate)
				product_last_purchased = products[jjj];
		}

		if (product_last_purchased.LastPurchaseDate.Equals(GameHelperTycoon.DEFAULT_DATE))
			return null;

		return product_last_purchased;
	}

	/// <summary>
	/// Premium from subscriptions plus purchase count times pack amount; e.g. two buys of a 500
	/// pack plus 100 from subscriptions gives 1100.
	/// </summary>
	public static double get_lifetime_currency_premium_purchased()
	{
		ProductIAPCurrencyPremium[] products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium;
		double amount = CurrencyPremiumSubscription.AmountCollected;

		for (int iii = 0; iii < products.Length; ++iii)
		{
			ProductIAPCurrencyPremium product = products[iii];
			amount += product.NumPurchases * product.get_amount(PlayerResourceType.CurrencyPremium, true, true);
		}

		return amount;
	}

	/// <summary>
	/// Product tiers without a price key, the vanilla tiers, and tiers never stored both read as
	/// PriceTier.One.
	/// </summary>
	public static PriceTier get_price_tier(ProductTier product_tier)
	{
		string key_price_tier = string.Empty;
		if (!SAVE_KEY_IAP_PRICE_TIER.TryGetValue(product_tier, out key_price_tier))
			return PriceTier.One;

		return SaveSystem.get_enum(key_price_tier, PriceTier.One);
	}

	public static PriceTier get_price_tier(string price_tier_string)
	{
		if (string.IsNullOrEmpty(price_tier_string))
			return PriceTier.One;

		// Case-insensitive; Enum.Parse also accepts numeric strings, including values that no
		// named tier has, and anything unparseable falls back to One.
		try { return (PriceTier)Enum.Parse(typeof(PriceTier), price_tier_string, true); }
		catch (Exception) { }

		return PriceTier.One;
	}

	/// <summary>
	/// Returns the highest tier whose price does not exceed the amount: 5.50 passes 0.99 through
	/// 4.99 and stops at 9.99, giving Five; anything under 0.99 stays One.
	/// </summary>
	public static PriceTier get_price_tier(float usd_price)
	{
		PriceTier price_tier = PriceTier.One;
		for (int iii = 0; iii < EnumList.PRICE_TIER.Length; ++iii)
		{
			PriceTier tier = EnumList.PRICE_TIER[iii];
			if (USD_PRICE[tier] > usd_price)
				break;

			price_tier = tier;
		}

		return price_tier;
	}

	public static float get_price_tier_usd(ProductTier product_tier)
	{
		float usd = 0f;
		PriceTier price_tier = get_price_tier(product_tier);
		USD_PRICE.TryGetValue(price_tier, out usd);
		return usd;
	}

	/// <summary>
	/// Each get_product overload returns the first match in its array, or null when there is none.
	/// </summary>
	public static ProductStandardPlayerResource get_product(PlayerResourceType player_resource_type, ProductStandardPlayerResource.Variant variant)
	{
		return Array.Find(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_standard_player_resource, x => x.Delta.PlayerResourceType == player_resource_type && x.ProductVariant == variant);
	}

	public static ProductIAPCurrencyPremium get_product(ProductIAPCurrencyPremium.Variant variant)
	{
		return Array.Find(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium, x => x.ProductVariant == variant);
	}

	public static ProductIAPCurrencyPremium get_product(IAPOffer offer)
	{
		if (offer == null)
			return null;

		// Matches on OfferID; products without an offer never match.
		return Array.Find(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium, x => x.Offer != null && x.Offer.OfferID == offer.OfferID);
	}

	public static ProductIAPSubscription get_product(ProductIAPSubscription.Variant variant)
	{
		return Array.Find(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_subscription, x => x.ProductVariant == variant);
	}

	public static ProductShop get_product(ProductShop.ProductVariantShop variant)
	{
		return Array.Find(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_shop, x => x.ProductVariant == variant);
	}

	public static ProductVideo get_product(ProductVideo.Variant variant)
	{
		return Array.Find(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_video, x => x.ProductVariant == variant);
	}

	public static ProductStandardPlayerResource[] get_products(PlayerResourceType player_resource_type)
	{
		return Array.FindAll(MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_standard_player_resource, x => x.Delta.PlayerResourceType == player_resource_type);
	}

	/// <summary>
	/// Both map lookups throw KeyNotFoundException for a PriceTier missing from their table.
	/// </summary>
	public static ProductIAPCurrencyPremium get_product_festival(PriceTier price_tier) { return get_product(PRODUCT_VARIANTS_FESTIVAL[price_tier]); }
	public static ProductIAPCurrencyPremium get_product_gold_empire(PriceTier price_tier) { return get_product(PRODUCT_VARIANTS_GOLD_EMPIRE[price_tier]); }

	/// <summary>
	/// Picks one of the given variants at random, weighted by the A/B weight for its price point;
	/// an empty array returns null.
	/// </summary>
	public static ProductIAPCurrencyPremium get_random_interstitial_product(ProductIAPCurrencyPremium.Variant[] variants)
	{
		List<ProductIAPCurrencyPremiumVariantWeight> variants_weighted_list = new List<ProductIAPCurrencyPremiumVariantWeight>();
		for (int iii = 0; iii < variants.Length; ++iii)
		{
			ProductIAPCurrencyPremium product = get_product(variants[iii]);
			string price_key = ProductIAPCurrencyPremium.get_lpv_key(product.PriceTier);
			int weight = ((ABVariable<int>)ABVariables.INTERSTITIALS_INTERNAL_PRICE_POINT_WEIGHT[price_key]).Value;

			variants_weighted_list.Add(new ProductIAPCurrencyPremiumVariantWeight(product, weight));
		}

		// The condition checks are needed because quite often we do NOT flag an interstitial as being ad flush, hence an empty array.
		if (variants_weighted_list.is_null_or_empty<ProductIAPCurrencyPremiumVariantWeight>())
			return null;

		// The weights have to be cached before get_random_weighted_entry reads them.
		WeightedObjectHelper.cache_weights<ProductIAPCurrencyPremiumVariantWeight>(variants_weighted_list);

		ProductIAPCurrencyPremiumVariantWeight selected_variant = WeightedObjectHelper.get_random_weighted_entry(variants_weighted_list);
		return selected_variant.Product;
	}

	/// <summary>
	/// Sums the same per-price-point weights that get_random_interstitial_product uses, without
	/// building the weighted list.
	/// </summary>
	public static int get_total_weight(ProductIAPCurrencyPremium.Variant[] variants) // Quick calculation so we do not need to construct an entire weighted list for checks that we only need the weights from.
	{
		int total_weight = 0;
		for (int iii = 0; iii < variants.Length; ++iii)
		{
			ProductIAPCurrencyPremium product = get_product(variants[iii]);
			string price_key = ProductIAPCurrencyPremium.get_lpv_key(product.PriceTier);
			total_weight += ((ABVariable<int>)ABVariables.INTERSTITIALS_INTERNAL_PRICE_POINT_WEIGHT[price_key]).Value;
		}

		return total_weight;
	}

	public static List<ProductIAPCurrencyPremium> get_vanilla_iap_currency_premium()
	{
		// While a discount coupon runs the shop shows VanillaC, which is the active vanilla list
		// with the coupon target swapped for its discounted product.
		if (ProductCoupon.IsAvailable && ProductCoupon.CouponType == CouponType.Discount)
		{
			// This array is modified ONLY if we have a discount applied to a product.
			if (s_products_iap_per_tier[ProductTier.VanillaC].Count == 0)
				build_vanilla_c();

			return s_products_iap_per_tier[ProductTier.VanillaC];
		}
		// Payers and installs younger than SHOP_LATENCY_SECONDS_PAYER get VanillaA; everyone else
		// gets VanillaB.
		return s_products_iap_per_tier[HasPurchasedProductIAP || Main.SecondsSinceInstall < ((ABVariable<float>)ABVariables.SHOP_LATENCY_SECONDS_PAYER).Value ? ProductTier.VanillaA : ProductTier.VanillaB];
	}

	/// <summary>
	/// Refreshes each product so its price is current, then returns true at the first one the
	/// player can afford.
	/// </summary>
	public static bool is_any_affordable<T>() where T : ProductStandard
	{
		T[] products = s_products[typeof(T)] as T[];

		for (int iii = products.Length, jjj = 0; jjj < iii; ++jjj)
		{
			T product = products[jjj];
			product.refresh();

			if (PlayerResourceManager.has_amount(product.Price))
				return true;
		}

		return false;
	}

	/// <summary>
	/// True when any advisor shop slot currently offers this advisor; null or max-level advisors
	/// are never available.
	/// </summary>
	public static bool is_product_available(AdvisorBase advisor)
	{
		if (advisor == null || advisor.IsMaxLevel)
			return false;

		ProductShop[] products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_shop;
		for (int iii = 0; iii < products.Length; ++iii)
		{
			if (products[iii].ProductVariant >= ProductShop.ProductVariantShop.AdvisorOne && products[iii].ProductVariant <= ProductShop.ProductVariantShop.AdvisorSix)
			{
				ProductShopAdvisor product = products[iii] as ProductShopAdvisor;
				if (product != null && product.Advisor == advisor)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Festival packs are the five listed variants plus every value in PRODUCT_VARIANTS_FESTIVAL.
	/// </summary>
	public static bool is_product_festival(ProductIAPCurrencyPremium.Variant product_variant)
	{
		switch (product_variant)
		{
			case ProductIAPCurrencyPremium.Variant.PackTierOneX: // Intentional fall-through.
			case ProductIAPCurrencyPremium.Variant.PackTierTwoX: // Intentional fall-through.
			case ProductIAPCurrencyPremium.Variant.PackTierThreeX: // Intentional fall-through.
			case ProductIAPCurrencyPremium.Variant.PackTierFourX: // Intentional fall-through.
			case ProductIAPCurrencyPremium.Variant.PackTierSixL: return true;
		}

		foreach (KeyValuePair<PriceTier, ProductIAPCurrencyPremium.Variant> kvp in PRODUCT_VARIANTS_FESTIVAL)
			if (kvp.Value == product_variant)
				return true;

		return false;
	}

	public static bool is_product_fortune_wheel(ProductIAPCurrencyPremium.Variant product_variant)
	{
		for (int iii = 0; iii < PRODUCT_VARIANTS_FORTUNE_WHEEL.Count; ++iii)
		{
			if (product_variant == PRODUCT_VARIANTS_FORTUNE_WHEEL[iii])
				return true;
		}

		return false;
	}

	public static bool is_product_gold_empire(ProductIAPCurrencyPremium.Variant product_variant)
	{
		foreach (KeyValuePair<PriceTier, ProductIAPCurrencyPremium.Variant> kvp in PRODUCT_VARIANTS_GOLD_EMPIRE)
			if (kvp.Value == product_variant)
				return true;

		return false;
	}

	/// <summary>
	/// These three checks compare against enum declaration order, so adding or reordering Variant
	/// members changes which variants count as starter, vanilla or discount packs.
	/// </summary>
	public static bool is_starter_pack(ProductIAPCurrencyPremium.Variant product_variant) { return product_variant >= ProductIAPCurrencyPremium.Variant.StarterPackOnePriceA && product_variant <= ProductIAPCurrencyPremium.Variant.StarterPackNinePriceD; }
	public static bool is_vanilla(ProductIAPCurrencyPremium.Variant product_variant) { return product_variant < ProductIAPCurrencyPremium.Variant.PackTierOneA; }
	public static bool is_vanilla_discount(ProductIAPCurrencyPremium.Variant product_variant) { return product_variant >= ProductIAPCurrencyPremium.Variant.DiscountThree && product_variant < ProductIAPCurrencyPremium.Variant.StarterPackOnePriceA; }

	/// <summary>
	/// Each product is refreshed before localizing so its text is built from current values.
	/// </summary>
	public static void localize_strings()
	{
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			foreach (ProductBase product in kvp.Value)
			{
				product.refresh();
				product.localize_strings();
			}
		}
	}

	/// <summary>
	/// Total purchases across all products registered for T; a T that is not a key in s_products
	/// throws KeyNotFoundException.
	/// </summary>
	public static int num_purchases<T>() where T : ProductBase
	{
		int num_purchases = 0;
		ProductBase[] products = s_products[typeof(T)];
		foreach (ProductBase product in products)
			num_purchases += product.NumPurchases;

		return num_purchases;
	}

	/// <summary>
	/// Refreshes every registered product, then makes sure the fortune wheel product is resolved.
	/// </summary>
	public static void refresh()
	{
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			for (int iii = 0; iii < products.Length; ++iii)
				products[iii].refresh();
		}

		refresh_product_fortune_wheel();
	}

	/// <summary>
	/// The Conditional attributes remove calls to these methods from builds that define neither
	/// DEBUG nor UNITY_EDITOR.
	/// </summary>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")] public static void debug_toggle_all_iap(bool value) { EnableAllIAP = value; }

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_increase_latency()
	{
		// The += goes through the setter, so this also restarts the latency timer;
		// refresh_latency_timer then lowers prices if the score reached 1.
		LatencyScore += ABVariables.SHOP_LATENCY_DELTA.Value;
		refresh_latency_timer();
	}

	/// <summary>
	/// Returns true only when the tier's list has a first product; nothing else is changed.
	/// </summary>
	public static bool debug_purchase(ProductTier product_tier)
	{
		ProductIAPCurrencyPremium product = ListExtensions.first(s_products_iap_per_tier[product_tier]);
		if (product == null)
			return false;

		return true;
	}

	public static bool debug_purchase_vanilla()
	{
		ProductIAPCurrencyPremium product = ListExtensions.first(get_vanilla_iap_currency_premium());
		if (product == null)
			return false;

		return true;
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_reroll_shop_advisors_early(double seconds)
	{
		SaveSystem.set_double(SAVE_KEY_ADVISOR_TIME[ProductShop.ProductVariantShop.AdvisorOne], Main.CurrentTime + seconds);
		SaveSystem.set_double(SAVE_KEY_ADVISOR_TIME[ProductShop.ProductVariantShop.AdvisorTwo], Main.CurrentTime + seconds);
		SaveSystem.set_double(SAVE_KEY_ADVISOR_TIME[ProductShop.ProductVariantShop.AdvisorThree], Main.CurrentTime + seconds);
		SaveSystem.set_double(SAVE_KEY_ADVISOR_TIME[ProductShop.ProductVariantShop.AdvisorFour], Main.CurrentTime + seconds);
		SaveSystem.set_double(SAVE_KEY_ADVISOR_TIME[ProductShop.ProductVariantShop.AdvisorFive], Main.CurrentTime + seconds);
		SaveSystem.set_double(SAVE_KEY_ADVISOR_TIME[ProductShop.ProductVariantShop.AdvisorSix], Main.CurrentTime + seconds);
	}

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void debug_reset_purchase_history()
	{
		HasPurchasedProductIAP = false;

		s_purchase_history = null;
		SaveSystem.delete_key(SAVE_KEY_PURCHASE_HISTORY, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_LATENCY_SCORE, SaveKeyType.Other);
	}

	/// <summary>
	/// Rebuilds each serialized array from the matching components on this object, sorted by the
	/// helper.
	/// </summary>
	public override void editor_validate()
	{
		m_products_standard_player_resource = GameHelper.get_sorted_component_list<ProductStandardPlayerResource>(this, false);

		m_products_iap_currency_premium = GameHelper.get_sorted_component_list<ProductIAPCurrencyPremium>(this, false);
		m_products_iap_subscription = GameHelper.get_sorted_component_list<ProductIAPSubscription>(this, false);

		m_products_advisor_gacha_spin = GameHelper.get_sorted_component_list<ProductAdvisorGachaSpin>(this, false);

		m_products_festival_crate = GameHelper.get_sorted_component_list<ProductFestivalCrate>(this, false);
		m_products_festival_video = GameHelper.get_sorted_component_list<ProductFestivalVideo>(this, false);
		m_products_reward_crate = GameHelper.get_sorted_component_list<ProductRewardCrate>(this, false);
		m_products_shop = GameHelper.get_sorted_component_list<ProductShop>(this, false);
		m_products_video = GameHelper.get_sorted_component_list<ProductVideo>(this, false);
	}

	/// <summary>
	/// Removing before adding keeps each handler subscribed exactly once, however many times setup
	/// runs.
	/// </summary>
	private static void add_listeners() { remove_listeners(); ProductCoupon.on_product_coupon_start_event += on_product_coupon_start_listener; ProductBase.on_product_purchased_event += on_product_purchased_listener; }
	private static void remove_listeners() { ProductCoupon.on_product_coupon_start_event -= on_product_coupon_start_listener; ProductBase.on_product_purchased_event -= on_product_purchased_listener; }

	/// <summary>
	/// Builds the pack list for each tier from Zero to VanillaB out of its A/B order string, marks
	/// "most popular" packs, and leaves VanillaC empty. The loop relies on those tiers being
	/// consecutive in the enum.
	/// </summary>
	private static void build_product_dictionary()
	{
		List<ProductIAPCurrencyPremium.Variant> banner_placements = new List<ProductIAPCurrencyPremium.Variant>(6);
		// Banner placements are variant names separated by '|'; invalid names are dropped and
		// duplicates are kept once.
		if (!string.IsNullOrEmpty(ABVariables.SHOP_MOST_POPULAR_BANNER_PLACEMENT.Value))
		{
			string[] variant_names = ABVariables.SHOP_MOST_POPULAR_BANNER_PLACEMENT.Value.Split('|');
			for (int iii = 0; iii < variant_names.Length; ++iii)
			{
				ProductIAPCurrencyPremium.Variant product_variant = ProductIAPCurrencyPremium.get_product_vairant(variant_names[iii]);
				if (product_variant != ProductIAPCurrencyPremium.Variant.Invalid)
					banner_placements.add_unique(product_variant);
			}
		}

		s_products_iap_per_tier = new Dictionary<ProductTier, List<ProductIAPCurrencyPremium>>(8);

		for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.VanillaB; ++iii)
		{
			ProductTier product_tier = (ProductTier)iii;

			s_products_iap_per_tier[product_tier] = new List<ProductIAPCurrencyPremium>(10);

			// Determine what order star-up packages will show up in, first let's find out what the order string is.
			string package_order_string = null;
			switch (product_tier)
			{
				case ProductTier.Zero: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_ZERO_LINEAGE_A.Value; break;
				case ProductTier.One: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_ONE_LINEAGE_A.Value; break;
				case ProductTier.Two: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_TWO_LINEAGE_A.Value; break;
				case ProductTier.Three: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_THREE_LINEAGE_A.Value; break;
				case ProductTier.Four: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_FOUR_LINEAGE_A.Value; break;
				case ProductTier.Five: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_FIVE_LINEAGE_A.Value; break;
				case ProductTier.Six: package_order_string = ABVariables.SHOP_IAP_PACK_TIER_SIX_LINEAGE_A.Value; break;
				case ProductTier.VanillaA: package_order_string = ABVariables.SHOP_IAP_VANILLA_A.Value; break;
				case ProductTier.VanillaB: package_order_string = ABVariables.SHOP_IAP_VANILLA_B.Value; break;
			}

			// If no string was provided, we go to the next star-up package.
			if (string.IsNullOrEmpty(package_order_string))
				continue;

			// Now let's convert all the variant strings to names.
			string[] variant_names = package_order_string.Split('|');
			for (int jjj = 0; jjj < variant_names.Length; ++jjj)
			{
				ProductIAPCurrencyPremium.Variant product_variant = ProductIAPCurrencyPremium.get_product_vairant(variant_names[jjj]);
				if (product_variant == ProductIAPCurrencyPremium.Variant.Invalid)
					continue;

				ProductIAPCurrencyPremium product = get_product(product_variant);
				if (product == null)
					continue;

				// In theory this product should never be in this collection given we removed it cross AB tests.
				if (is_starter_pack(product_variant) && product.NumPurchases > 0)
					continue;

				// Overwritten whenever the product appears, so a pack listed in several tiers ends
				// up with one flag set from the banner list.
				product.IsPopular = banner_placements.Contains(product_variant);
				s_products_iap_per_tier[product_tier].Add(product);
			}
		}

		// Created empty; get_vanilla_iap_currency_premium fills it when a discount coupon is
		// active.
		s_products_iap_per_tier[ProductTier.VanillaC] = new List<ProductIAPCurrencyPremium>(6);
	}

	/// <summary>
	/// Builds a fixed-format, unlocalized receipt line; the first matching branch decides the
	/// format, so a class deriving from more than one checked type gets the earlier branch.
	/// </summary>
	private static string build_receipt(ProductBase product)
	{
		if (product == null)
			return null;

		string receipt_type = null;
		string receipt_product_name = null;
		string receipt_product_price = null;
		string receipt_product_price_currency_type = null;
		string receipt_product_variant = null;

		if (product is ProductIAPCurrencyPremium)
		{
			ProductIAPCurrencyPremium product_iap = product as ProductIAPCurrencyPremium;
			// Without a store offer the USD field reads "??".
			string usd_price = product_iap.Offer != null ? product_iap.Offer.USDPrice : "??";
			receipt_product_variant = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product_iap.ProductVariant];
			return string.Format("IAP: {0} [{1}] Amount: {2} Price: {3} USD: {4}", new object[]{ product_iap.DisplayName, receipt_product_variant, product_iap.get_amount(PlayerResourceType.CurrencyPremium, true, true), product_iap.DisplayPrice, usd_price }); // No localization here because it needs to show up the same in every region / language.
		}

		if (product is ProductAdvisorGachaSpin)
		{
			ProductAdvisorGachaSpin shop_product = product as ProductAdvisorGachaSpin;
			receipt_type = RECEIPT_TYPE_GACHA;
			receipt_product_name = shop_product.DisplayName;
			receipt_product_price = shop_product.Price.Amount.ToString();
			receipt_product_price_currency_type = EnumCache.PLAYER_RESOURCE_TYPE[shop_product.Price.PlayerResourceType];
			receipt_product_variant = EnumCache.TIER_TYPE[shop_product.TierType];
		}
		else if (product is ProductStandardPlayerResource)
		{
			ProductStandardPlayerResource shop_product = product as ProductStandardPlayerResource;
			receipt_type = RECEIPT_TYPE_PLAYER_RESOURCE;
			receipt_product_name = shop_product.DisplayName;
			receipt_product_price = shop_product.Price.Amount.ToString();
			receipt_product_price_currency_type = EnumCache.PLAYER_RESOURCE_TYPE[shop_product.Price.PlayerResourceType];
			receipt_product_variant = EnumCache.PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT[shop_product.ProductVariant];
		}
		else if (product is ProductFestivalCrate)
		{
			ProductFestivalCrate shop_product = product as ProductFestivalCrate;
			receipt_type = RECEIPT_TYPE_FESTIVAL;
			receipt_product_name = shop_product.DisplayName;
			receipt_product_price = shop_product.Price.Amount.ToString();
			receipt_product_price_currency_type = EnumCache.PLAYER_RESOURCE_TYPE[shop_product.Price.PlayerResourceType];
			receipt_product_variant = EnumCache.TIER_TYPE[shop_product.TierType];
		}
		else if (product is ProductRewardCrate)
		{
			ProductRewardCrate shop_product = product as ProductRewardCrate;
			receipt_type = RECEIPT_TYPE_REWARD_CRATE;
			receipt_product_name = shop_product.DisplayName;
			receipt_product_price = shop_product.Price.Amount.ToString();
			receipt_product_price_currency_type = EnumCache.PLAYER_RESOURCE_TYPE[shop_product.Price.PlayerResourceType];
			receipt_product_variant = EnumCache.TIER_TYPE[shop_product.TierType];
		}
		else if (product is ProductShop)
		{
			ProductShop shop_product = product as ProductShop;
			receipt_type = RECEIPT_TYPE_SHOP;
			receipt_product_name = shop_product.DisplayName;
			receipt_product_price = shop_product.Price.Amount.ToString();
			receipt_product_price_currency_type = EnumCache.PLAYER_RESOURCE_TYPE[shop_product.Price.PlayerResourceType];
			receipt_product_variant = EnumCache.PRODUCT_SHOP_VARIANT[shop_product.ProductVariant];
		}

		// Types with no branch fall back to "TypeName: DisplayName".
		if (string.IsNullOrEmpty(receipt_type)) // No localization here because it needs to show up the same in every region / language.
			return string.Format("{0}: {1}", (object)product.GetType(), product.DisplayName);

		// When the variant label equals the display name the bracketed label is left out, e.g.
		// "Shop: Name Price: 50 Label" instead of "Shop: Name [Label] Price: 50 Label".
		if (receipt_product_variant == receipt_product_name)
			return string.Format("{0}: {1} Price: {2} {3}", new object[]{ receipt_type, receipt_product_name, receipt_product_price, receipt_product_price_currency_type }); // No localization here because it needs to show up the same in every region / language.

		return string.Format("{0}: {1} [{2}] Price: {3} {4}", new object[]{ receipt_type, receipt_product_name, receipt_product_variant, receipt_product_price, receipt_product_price_currency_type }); // No localization here because it needs to show up the same in every region / language.
	}

	private static void build_vanilla_c() // Must be called after coupon load since it replaces the item that produces our list.
	{
		// Uses the same payer rule as get_vanilla_iap_currency_premium so the discounted list
		// mirrors what the player would otherwise see.
		List<ProductIAPCurrencyPremium> product_list = s_products_iap_per_tier[(HasPurchasedProductIAP || Main.SecondsSinceInstall < ((ABVariable<float>)ABVariables.SHOP_LATENCY_SECONDS_PAYER).Value) ? global::ProductTier.VanillaA : global::ProductTier.VanillaB];
		List<ProductIAPCurrencyPremium> vanilla_list = s_products_iap_per_tier[ProductTier.VanillaC];

		// Cleared first so a rebuild never appends to old entries; without a discount product it
		// stays empty.
		vanilla_list.Clear();
		if (ProductCoupon.DiscountProduct == null)
			return;

		for (int iii = 0; iii < product_list.Count; ++iii)
		{
			// Keeps positions: only the entry whose variant equals the coupon target is replaced
			// by the discount product.
			if (product_list[iii].ProductVariant == ProductCoupon.Target)
				vanilla_list.Add(ProductCoupon.DiscountProduct);
			else
				vanilla_list.Add(product_list[iii]);
		}
	}

	/// <summary>
	/// Dollar price per premium unit; e.g. a store price of 4.99 for 500 premium gives about
	/// 0.00998. Missing display price or zero premium returns 0.
	/// </summary>
	private static double calculate_price_per_product_iap(ProductIAP product)
	{
		if (product == null || string.IsNullOrEmpty(product.DisplayPrice))
			return 0d;

		// In the Editor we do not have an offer price so we need to get the best approximation.
		double soft = product.get_amount(PlayerResourceType.CurrencyPremium, true, true);
		if (soft == 0d)
			return 0d;

		// The Editor has no store price, so it divides the $0.99 tier price by the amount instead.
		if (UnityEngine.Application.isEditor)
			return USD_PRICE[PriceTier.One] / soft;

		double price = 0d;
		// double.TryParse uses the current culture; an amount it cannot parse gives 0.
		if (!double.TryParse(product.DisplayPriceAmount, out price))
			return 0d;

		return price / soft;
	}

	/// <summary>
	/// Linear search of every registered array for the product with this SaveKeyBase; null or empty
	/// keys return null without searching.
	/// </summary>
	private static ProductBase get_product(string save_key)
	{
		if (string.IsNullOrEmpty(save_key))
			return null;

		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			for (int iii = 0; iii < products.Length; ++iii)
			{
				ProductBase product = products[iii];
				if (product.SaveKeyBase == save_key)
					return product;
			}
		}

		return null;
	}

	/// <summary>
	/// Rebuilds the in-memory history window from the two saved '|' separated strings, dropping
	/// empty receipts and keys that no longer match a product.
	/// </summary>
	private static void load_purchase_history()
	{
		s_purchase_history_receipts_index = s_purchase_history_index = 0;
		// The window size comes from the A/B variable at load time, so both arrays are recreated
		// at that length.
		s_purchase_history = new ProductBase[ABVariables.NOTIFICATIONS_SPENDING_HABITS_WINDOW.Value];
		s_purchase_history_receipts = new string[s_purchase_history.Length];

		string save_value = SaveSystem.get_string(SAVE_KEY_PURCHASE_HISTORY_RECEIPTS, string.Empty);
		string[] save_value_receipts = save_value.Split('|');
		for (int iii = 0; iii < save_value_receipts.Length; ++iii)
		{
			if (!string.IsNullOrEmpty(save_value_receipts[iii]))
				s_purchase_history_receipts[s_purchase_history_receipts_index++] = save_value_receipts[iii];
		}

		save_value = SaveSystem.get_string(SAVE_KEY_PURCHASE_HISTORY, string.Empty);
		// Saved history ends with '|', so the final empty piece resolves to no product and is
		// skipped.
		string[] save_keys = save_value.Split('|');
		for (int iii = 0; iii < save_keys.Length; ++iii)
		{
			ProductBase product = get_product(save_keys[iii]);
			if (product != null)
				s_purchase_history[s_purchase_history_index++] = product;
		}
	}

	/// <summary>
	/// Activates one random product from each pool per daily period and keeps the picks in save
	/// keys; then sets IsAvailable on every timed income and tap multiplier product to match.
	/// </summary>
	private static void refresh_active_timed_multipliers()
	{
		List<ProductBase> active_products = new List<ProductBase>();

		bool multipliers_enabled = ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value;
		if (multipliers_enabled)
		{
			// Backwards clock skew can keep this generator from ever resetting, this resolution is heavy handed but ensures we get proper 24-hour periods.
			if (TimedMultiplierTime > Main.Midnight)
				TimedMultiplierTime = Main.Midnight;

			// Seeds the activation time on first use so the video override gap is measured from
			// then.
			if (TimedMultiplierLastActivation == 0)
				TimedMultiplierLastActivation = Main.CurrentTime;

			double seconds = TimedMultiplierTime - Main.CurrentTime;
			if (seconds <= 0)
			{
				for (int iii = 0; iii < s_timed_multiplier_pools.Count; ++iii)
				{
					List<ProductBase> products = s_timed_multiplier_pools[iii];
					// Each pool gets a random entry, and its key is saved at the same index as its
					// pool.
					active_products.Add(products.get_random_entry<ProductBase>());
					SaveSystem.set_string(SAVE_KEY_TIMED_MULTIPLIERS[iii], active_products[iii].SaveKeyBase);
				}

				// Unity's int Range excludes the upper bound; e.g. with a 3600|7200 range and 5000
				// seconds since activation, a draw of 4000 enables the override and a draw of 6000
				// does not.
				double time_since_deactivation = UnityEngine.Random.Range(s_timed_multiplier_video_override_min, s_timed_multiplier_video_override_max);
				TimedMultiplierVideoOverrideEnabled = Main.CurrentTime - TimedMultiplierLastActivation >= time_since_deactivation;
				TimedMultiplierTime = Main.Midnight;
				// The daily video count restarts with each new set of picks.
				TimedMultiplierVideos = 0; // Reset number of videos to 0
			}
			else
			{
				for (int iii = 0; iii < SAVE_KEY_TIMED_MULTIPLIERS.Length; ++iii)
					active_products.Add(get_product(SaveSystem.get_string(SAVE_KEY_TIMED_MULTIPLIERS[iii], string.Empty)));
			}
		}

		ProductShop[] shop_products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_shop;
		for (int iii = shop_products.Length, jjj = 0; jjj < iii; ++jjj)
		{
			ProductShop shop_product = shop_products[jjj];
			if (shop_product is ProductShopTimedIncomeMultiplier || shop_product is ProductShopTimedTapMultiplier)
				shop_product.IsAvailable = multipliers_enabled && active_products.Contains(shop_products[jjj]);
		}
	}

	/// <summary>
	/// Adds SHOP_LATENCY_DELTA once per expired interval, and at 1 or more resets the score and
	/// moves every tier from Zero to Six down one price step. Example: start 0.5 and delta 0.25
	/// reach 1.0 after two intervals, which triggers the drop.
	/// </summary>
	private static void refresh_latency_timer()
	{
		if (SecondsRemainingLatnecy <= 0)
			LatencyScore += ABVariables.SHOP_LATENCY_DELTA.Value;

		if (LatencyScore >= 1)
		{
			LatencyScore = 0;
			for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.Six; ++iii)
				set_price_tier((ProductTier)iii, get_price_tier((ProductTier)iii) - 1);
		}
	}

	/// <summary>
	/// Stops at the first variant that resolves, and marks it available only at that moment.
	/// </summary>
	private static void refresh_product_fortune_wheel()
	{
		for (int iii = 0; iii < PRODUCT_VARIANTS_FORTUNE_WHEEL.Count && ProductFortuneWheel == null; ++iii)
		{
			ProductFortuneWheel = get_product(PRODUCT_VARIANTS_FORTUNE_WHEEL[iii]);
			if (ProductFortuneWheel != null)
				ProductFortuneWheel.IsAvailable = true;
		}
	}

	/// <summary>
	/// Recomputes which premium products are available. Order: latency and sale checks, reset every
	/// flag to EnableAllIAP, then (unless all are enabled) vanilla packs, fortune wheel, starter
	/// pack and one pack per tier.
	/// </summary>
	private static void refresh_products_iap()
	{
		refresh_latency_timer();
		CurrencyPremiumSale.check_requirements();

		ProductIAPCurrencyPremium[] products = MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_iap_currency_premium;
		for (int iii = products.Length, jjj = 0; jjj < iii; ++jjj)
			products[jjj].IsAvailable = EnableAllIAP;

		if (EnableAllIAP)
			return;

		List<ProductIAPCurrencyPremium> vanilla_list = get_vanilla_iap_currency_premium();
		for (int iii = 0; iii < vanilla_list.Count; ++iii)
			vanilla_list[iii].IsAvailable = true;

		refresh_product_fortune_wheel();
		StarterPack.refresh_product();

		// Level or cooldown gating leaves only the vanilla, fortune wheel and starter pack offers.
		if (!IsCurrencyPremiumPackAvailable)
			return;

		// When the cycle timer has run out it is restarted and every tier's rotating index moves
		// forward by one, so the next call shows the next candidate.
		if (SaveSystem.get_double(SAVE_KEY_IAP_TIMER, 0d) - Main.CurrentTime < 0d)
		{
			SaveSystem.set_double(SAVE_KEY_IAP_TIMER, Main.CurrentTime + ABVariables.SHOP_IAP_PACK_CYCLE_COOLDOWN.Value);
			for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.Six; ++iii)
			{
				ProductTier product_tier = (ProductTier)iii;
				SaveSystem.set_int(SAVE_KEY_IAP_INDEX[product_tier], SaveSystem.get_int(SAVE_KEY_IAP_INDEX[product_tier], 0) + 1);
			}
		}

		for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.Six; ++iii)
			set_product_as_available((ProductTier)iii);
	}

	/// <summary>
	/// Stores a tier's price, floored at SHOP_IAP_PACK_TIER_FALLBACK_LIMIT steps below its recorded
	/// maximum and clamped to One through Hundred; the maximum rises when the new value passes it.
	/// Example: a maximum of Twenty with limit 2 turns a request for One into the tier two
	/// underlying steps below Twenty.
	/// </summary>
	private static void set_price_tier(ProductTier product_tier, PriceTier price_tier)
	{
		if (!SAVE_KEY_IAP_PRICE_TIER_MAX.ContainsKey(product_tier)) // Occurs if we are trying to set a vanilla slot to something.
			return;

		PriceTier price_tier_max = SaveSystem.get_enum(SAVE_KEY_IAP_PRICE_TIER_MAX[product_tier], PriceTier.One);
		PriceTier price_tier_limit = GameHelperTycoon.max(price_tier, price_tier_max - ABVariables.SHOP_IAP_PACK_TIER_FALLBACK_LIMIT.Value);
		price_tier = GameHelperTycoon.max(PriceTier.One, price_tier_limit);
		price_tier = GameHelperTycoon.min(price_tier, PriceTier.Hundred);
		SaveSystem.set_enum(SAVE_KEY_IAP_PRICE_TIER[product_tier], price_tier);

		if (price_tier > SaveSystem.get_enum(SAVE_KEY_IAP_PRICE_TIER_MAX[product_tier], PriceTier.One))
			SaveSystem.set_enum(SAVE_KEY_IAP_PRICE_TIER_MAX[product_tier], price_tier);
	}

	/// <summary>
	/// Marks one pack of the tier available and returns it, or returns null when tier Zero yields
	/// to the starter pack or no candidate exists.
	/// </summary>
	private static ProductIAPCurrencyPremium set_product_as_available(ProductTier product_tier)
	{
		if (product_tier == global::ProductTier.Zero && StarterPack.IsAvailable && ABVariables.STARTER_PACK_SHOW_IN_SHOP.Value)
			return null; // Starter pack overwrites this location when available.

		LineageType lineage_type = KingdomManager.ActiveLineage;

		List<ProductIAPCurrencyPremium> product_list = s_products_iap_per_tier[product_tier];
		List<ProductIAPCurrencyPremium> product_list_temp = new List<ProductIAPCurrencyPremium>(10);
		PriceTier current_price_tier = get_price_tier(product_tier);
		int list_length = product_list.Count;

		// Collects candidates at the current price tier; with none it steps up one tier, wrapping
		// from Hundred to One, until it finds some or comes back to the starting tier.
		while (true)
		{
			for (int iii = 0; iii < list_length; ++iii)
			{
				ProductIAPCurrencyPremium product = product_list[iii];
				// Products already available, such as vanilla packs or another tier's pick, are
				// skipped so the same pack is not chosen twice.
				if (product.PriceTier != current_price_tier || product.IsAvailable)
					continue;

				if (product.Advisor != null && Statistics.get_num_advisors_unlocked(LineageType.Earth) == 0)
					continue;

				LineageType product_lineage_type = product.LineageType;
				if (product_lineage_type != LineageType.Invalid && product_lineage_type != lineage_type)
					continue;

				// Packs qualify only with exactly two gifts.
				if (product.IsPack && product.NumGifts != 2)
					continue;

				product_list_temp.Add(product);
			}

			if (product_list_temp.Count > 0)
				break;

			current_price_tier = (current_price_tier == PriceTier.Hundred) ? PriceTier.One : (current_price_tier + 1);
			if (current_price_tier == get_price_tier(product_tier))
				break;
		}

		int index = SaveSystem.get_int(SAVE_KEY_IAP_INDEX[product_tier], 0);
		// Wraps an index past the candidate count to 0, e.g. index 4 with three candidates starts
		// again at the first.
		if (index >= product_list_temp.Count)
			index = 0;

		SaveSystem.set_int(SAVE_KEY_IAP_INDEX[product_tier], index);
		if (!ListExtensions.is_index_valid(product_list_temp, index))
			return null;

		product_list_temp[index].IsAvailable = true;
		// The chosen pack takes its tier's sort weight so the shop orders it by tier.
		product_list_temp[index].SortWeight = SORT_WEIGHT[product_tier];
		return product_list_temp[index];
	}

	/// <summary>
	/// Appends a purchase and its receipt to the rolling window, saves both, then recomputes the
	/// spending type from the window.
	/// </summary>
	private static void update_purchase_history(ProductBase new_product)
	{
		int window = ABVariables.NOTIFICATIONS_SPENDING_HABITS_WINDOW.Value;
		// Clamping keeps the write indices inside the current window even if the window size
		// changed since loading.
		s_purchase_history_receipts_index = UnityEngine.Mathf.Clamp(s_purchase_history_receipts_index, 0, (window - 1));
		s_purchase_history_index = UnityEngine.Mathf.Clamp(s_purchase_history_index, 0, (window - 1));

		string receipt = ProductManager.build_receipt(new_product);
		// In the last slot the oldest receipt is dropped by copying everything one place left into
		// a new array, and the new receipt overwrites the last slot; the index stays there.
		if (s_purchase_history_receipts_index == (window - 1))
		{
			string[] temp = new string[window];
			Array.Copy(s_purchase_history_receipts, 1, temp, 0, window - 1);
			s_purchase_history_receipts = temp;
			s_purchase_history_receipts[s_purchase_history_receipts_index] = receipt;
		}
		else
			s_purchase_history_receipts[s_purchase_history_receipts_index++] = receipt;
		// Saved joined by '|', the separator load_purchase_history splits on.
		SaveSystem.set_string(SAVE_KEY_PURCHASE_HISTORY_RECEIPTS, string.Join("|", s_purchase_history_receipts));

		if (s_purchase_history_index == (window - 1))
		{
			ProductBase[] temp = new ProductBase[window];
			Array.Copy(s_purchase_history, 1, temp, 0, window - 1);
			s_purchase_history = temp;
			s_purchase_history[s_purchase_history_index] = new_product;
		}
		else
			s_purchase_history[s_purchase_history_index++] = new_product;

		// The capacity is an estimate that assumes keys are about as long as this product's.
		StringBuilder sb = new StringBuilder(window * new_product.SaveKeyBase.Length);

		Dictionary<ProductSpendingType, double> raw_premium_spent_by_type = new Dictionary<ProductSpendingType, double>(3);
		ProductIAPCurrencyPremium last_product_spent = null;
		double total_raw_premium_spent = 0d;
		for (int iii = 0; iii < EnumList.PRODUCT_SPENDING_TYPE.Length; ++iii)
		{
			ProductSpendingType product_spending_type = EnumList.PRODUCT_SPENDING_TYPE[iii];
			raw_premium_spent_by_type[product_spending_type] = 0d;
		}

		// Walks the slots below s_purchase_history_index, rewriting the saved key list and
		// totalling premium spent by spending type.
		for (int iii = 0; iii < s_purchase_history_index; ++iii)
		{
			if (s_purchase_history[iii] == null)
				continue;

			sb.Append(s_purchase_history[iii].SaveKeyBase);
			sb.Append('|');

			ProductBase product = s_purchase_history[iii];
			if (product is ProductIAPCurrencyPremium)
				last_product_spent = product as ProductIAPCurrencyPremium;
			else
			{
				ProductStandard standard_product = product as ProductStandard;
				if (standard_product == null || standard_product.Price.PlayerResourceType != PlayerResourceType.CurrencyPremium)
					continue;

				double raw_premium = standard_product.Price.Amount;
				total_raw_premium_spent += raw_premium;
				raw_premium_spent_by_type[product.ProductSpendingType] += raw_premium;
			}
		}

		SaveSystem.set_string(SAVE_KEY_PURCHASE_HISTORY, sb.ToString());
		// A premium IAP in the window takes priority: the last one found decides the spending
		// type.
		if (last_product_spent != null)
		{
			ProductSpendingType = last_product_spent.ProductSpendingType;
			return;
		}

		// Nothing bought with premium in the window clears the spending type to Invalid.
		if (total_raw_premium_spent == 0d)
		{
			ProductSpendingType = global::ProductSpendingType.Invalid;
			return;
		}

		// The first type at or above SPENDING_THRESHOLD wins; when none reaches it the saved type
		// is left unchanged.
		for (int iii = 0; iii < EnumList.PRODUCT_SPENDING_TYPE.Length; ++iii)
		{
			ProductSpendingType product_spending_type = EnumList.PRODUCT_SPENDING_TYPE[iii];
			if (raw_premium_spent_by_type[product_spending_type] / total_raw_premium_spent >= SPENDING_THRESHOLD)
			{
				ProductSpendingType = product_spending_type;
				break;
			}
		}
	}

	/// <summary>
	/// On a fresh save, seeds every tier's current and maximum price from the A/B start strings.
	/// Later, for payers only, it lowers the ladder when tier Zero sits above one step past the
	/// highest price actually paid.
	/// </summary>
	private static void validate_price_tiers()
	{
		if (!SaveSystem.has_key(SAVE_KEY_IAP_PRICE_TIER[ProductTier.Zero], SaveKeyType.Other))
		{
			for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.Six; ++iii) // We are defaulting all pricing tiers to ABVariable starting points, else everything would start off as a $0.99 package.
			{
				ProductTier product_tier = (ProductTier)iii;
				// The A/B start list is indexed by the tier's integer value, so its entries must
				// follow ProductTier order from Zero.
				PriceTier price_tier = get_price_tier(((ABVariable<string>)ABVariables.SHOP_IAP_PACK_PRICE_TIER_START[iii]).Value);
				SaveSystem.set_enum(SAVE_KEY_IAP_PRICE_TIER[product_tier], price_tier);
				SaveSystem.set_enum(SAVE_KEY_IAP_PRICE_TIER_MAX[product_tier], price_tier);
			}
		}
		else
		{
			if (!HasPurchasedProductIAP)
				return;

			// So technically speaking we do NOT want to sync to the ProductIAP because in the Editor
			// we are using a fake USD price, we need to get it from storefronts instead.
			PriceTier highest_price_tier_purchased = get_price_tier(HighestIAPUSD);
			PriceTier current_price_tier = get_price_tier(ProductTier.Zero);
			// Not clamped here; set_price_tier caps it at Hundred.
			PriceTier synced_price_tier = highest_price_tier_purchased + 1;

			if (current_price_tier > synced_price_tier)
			{
				// Removing the current and maximum keys lets every other tier read PriceTier.One
				// and lets set_price_tier store the synced value without an old maximum holding it
				// up. Example: a highest purchase of 4.99 maps to Five, and tier Zero is reset to
				// the step after Five.
				foreach (KeyValuePair<ProductTier, string> kvp in SAVE_KEY_IAP_PRICE_TIER)
					SaveSystem.delete_key(kvp.Value, SaveKeyType.Other);

				foreach (KeyValuePair<ProductTier, string> kvp in SAVE_KEY_IAP_PRICE_TIER_MAX)
					SaveSystem.delete_key(kvp.Value, SaveKeyType.Other);

				set_price_tier(ProductTier.Zero, synced_price_tier);
			}
		}
	}

	/// <summary>
	/// VanillaC is emptied so the next get_vanilla_iap_currency_premium rebuilds it for the new
	/// coupon.
	/// </summary>
	private static void on_product_coupon_start_listener()
	{
		// We clear VanillaC because we need to buld it to reflect the new coupons.
		s_products_iap_per_tier[ProductTier.VanillaC].Clear();
	}

	/// <summary>
	/// Every purchase updates the history; premium IAP purchases also update payer state, timers
	/// and the price ladder.
	/// </summary>
	private static void on_product_purchased_listener(ProductBase product, ProductSource source)
	{
		update_purchase_history(product);

		ProductIAPCurrencyPremium product_iap = product as ProductIAPCurrencyPremium;
		if (product_iap == null)
			return;

		// Set before LatencyScore below so the restarted latency timer uses the payer interval.
		HasPurchasedProductIAP = true;
		LastPurchaseSession = Main.Session;
		LastPurchaseTime = Main.CurrentTime;
		LatencyScore = 0;
		// Reusing the pack cycle timer as a post-purchase cooldown delays the next pack rotation.
		SaveSystem.set_double(SAVE_KEY_IAP_TIMER, Main.CurrentTime + ABVariables.SHOP_IAP_PACK_DISABLE_COOLDOWN.Value);

		float usd_price = 0f;
		// Only a parseable store USD price updates the highest and total spend; float.TryParse
		// uses the current culture.
		if (product_iap.Offer != null && float.TryParse(product_iap.Offer.USDPrice, out usd_price))
		{
			HighestIAPUSD = UnityEngine.Mathf.Max(HighestIAPUSD, usd_price);
			TotalIAPUSD += usd_price;
		}

		PriceTier highest_price_tier_purchased = get_price_tier(HighestIAPUSD);
		// Tier Zero moves to one step above the highest price paid, capped at Hundred. Example: a
		// 9.99 purchase maps to Ten, so tier Zero targets the step after Ten.
		PriceTier synced_price_tier = GameHelperTycoon.min(highest_price_tier_purchased + 1, PriceTier.Hundred);
		// The change is taken before tier Zero is written, so it measures how far Zero moves up.
		int price_tier_delta = (int)synced_price_tier - (int)get_price_tier(ProductTier.Zero);
		set_price_tier(ProductTier.Zero, synced_price_tier); // This is the most expensive option, all other options must be increased to provide content.

		if (price_tier_delta <= 0)
			return;

		// When tier Zero rose, tiers One to Six rise by the same number of steps, each clamped by
		// set_price_tier.
		for (int iii = (int)ProductTier.One; iii <= (int)ProductTier.Six; ++iii)
		{
			ProductTier product_tier = (ProductTier)iii;
			PriceTier current_price_tier = get_price_tier(product_tier);
			set_price_tier(product_tier, current_price_tier + price_tier_delta);
		}
	}

	private static bool unit_test_HasPurchasedProductIAP()
	{
		Unit.test(!HasPurchasedProductIAP);
		Unit.test(debug_purchase_vanilla());
		Unit.test(HasPurchasedProductIAP);

		return true;
	}

	private static bool unit_test_HighestIAPUSD()
	{
		Unit.test(HighestIAPUSD == 0f);
		ProductIAPCurrencyPremium product = ListExtensions.first(get_vanilla_iap_currency_premium());
		Unit.test(product != null);
		Unit.test(HighestIAPUSD == USD_PRICE[product.PriceTier]);

		return true;
	}

	private static bool unit_test_IsCurrencyPremiumPackAvailable()
	{
		Unit.test(!IsCurrencyPremiumPackAvailable);
		debug_purchase_vanilla();
		Unit.test(!IsCurrencyPremiumPackAvailable);
		Unit.test(!IsCurrencyPremiumPackAvailable);
		Unit.test(IsCurrencyPremiumPackAvailable);

		return true;
	}

	private static bool unit_test_IsDoubleAdvisorDay()
	{
		Unit.test(IsDoubleAdvisorDay == (Main.Date.DayOfWeek == DayOfWeek.Sunday));
		Unit.test(IsDoubleAdvisorDay);

		return true;
	}

	private static bool unit_test_LastPurchaseSession()
	{
		Unit.test(LastPurchaseSession == 0);
		debug_purchase_vanilla();
		Unit.test(LastPurchaseSession == 1);
		debug_purchase_vanilla();
		Unit.test(LastPurchaseSession == 3);

		return true;
	}

	private static bool unit_test_LastPurchaseTime()
	{
		Unit.test(LastPurchaseTime == 0d);
		debug_purchase_vanilla();
		Unit.test(Main.CurrentTime == LastPurchaseTime);

		return true;
	}

	private static bool unit_test_LatencyScore()
	{
		Unit.test(LatencyScore == ABVariables.SHOP_LATENCY_START.Value);
		refresh_latency_timer();
		Unit.test(LatencyScore == ABVariables.SHOP_LATENCY_START.Value + ABVariables.SHOP_LATENCY_DELTA.Value);

		debug_purchase_vanilla();
		refresh_latency_timer();
		Unit.test(LatencyScore == 0d);

		return true;
	}

	private static bool unit_test_ProductsAdvisorGachaSpin() { Unit.test(ProductsAdvisorGachaSpin == MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_advisor_gacha_spin); return true; }
	private static bool unit_test_ProductsFestivalCrate() { Unit.test(ProductsFestivalCrate == MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_festival_crate); return true; }
	private static bool unit_test_ProductsFestivalVideo() { Unit.test(ProductsFestivalVideo == MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_festival_video); return true; }
	private static bool unit_test_ProductsRewardCrate() { Unit.test(ProductsRewardCrate == MonoBehaviourSingletonTycoon<ProductManager>.Data.m_products_reward_crate); return true; }

	private static bool unit_test_ProductSpendingType()
	{
		Unit.test(ProductSpendingType == global::ProductSpendingType.Invalid);
		debug_purchase_vanilla();
		Unit.test(ProductSpendingType == global::ProductSpendingType.Shop);

		return true;
	}

	private static bool unit_test_PurchaseHistoryReceipts() { return PurchaseHistoryReceipts == s_purchase_history_receipts; }

	private static bool unit_test_SecondsRemainingLatnecy()
	{
		Unit.test((SecondsRemainingLatnecy <= 0));
		refresh_latency_timer();
		Unit.test((SecondsRemainingLatnecy >= 0));
		debug_purchase_vanilla();
		refresh_latency_timer();
		Unit.test((SecondsRemainingLatnecy > 0));

		return true;
	}

	private static bool unit_test_SecondsRemainingPacks()
	{
		Unit.test((SecondsRemainingPacks > 0));
		Unit.test(SecondsRemainingPacks == 604800d);
		Unit.test(MathHelper.approximately(SecondsRemainingPacks, ABVariables.SHOP_IAP_PACK_CYCLE_COOLDOWN.Value, 0.15d));
		Unit.test(MathHelper.approximately(SecondsRemainingPacks, ABVariables.SHOP_IAP_PACK_CYCLE_COOLDOWN.Value - 3600, 0.15d));

		return true;
	}

	private static bool unit_test_TotalIAPUSD()
	{
		Unit.test(TotalIAPUSD == 0f);
		float total_iap_usd = 0f;
		List<ProductIAPCurrencyPremium> product_list = get_vanilla_iap_currency_premium();
		for (int iii = 0; iii < product_list.Count; ++iii)
		{
			ProductIAPCurrencyPremium product = product_list[iii];
			Unit.test(product != null);
			total_iap_usd += USD_PRICE[product.PriceTier];
		}

		Unit.test(TotalIAPUSD == total_iap_usd);

		return true;
	}

	/// <summary>
	/// Running setup again is allowed because add_listeners does not add duplicate handlers; the
	/// checks then require non-empty tables and arrays ordered by SortWeight.
	/// </summary>
	private static bool unit_test_setup()
	{
		ProductManager.setup();
		Unit.test(!s_products.is_null_or_empty<KeyValuePair<Type, ProductBase[]>>());
		Unit.test(!s_products_iap_per_tier.is_null_or_empty<KeyValuePair<ProductTier, List<ProductIAPCurrencyPremium>>>());
		Unit.test(!s_purchase_history.is_null_or_empty<ProductBase>());
		Unit.test(!s_purchase_history_receipts.is_null_or_empty<string>());
		Unit.test(!HasPurchasedProductIAP);

		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			Unit.test(!products.is_null_or_empty<ProductBase>());
			for (int iii = 0; iii < products.Length - 1; ++iii)
				Unit.test((products[iii].SortWeight <= products[iii + 1].SortWeight));
		}

		return true;
	}

	private static bool unit_test_build_list_product_iap_currency_premium()
	{
		string abv_string = "StarterPackTwoPriceA|StarterPackTwoPriceB";
		List<ProductIAPCurrencyPremium> product_list = build_list_product_iap_currency_premium(abv_string);
		Unit.test(product_list.Count == 2);
		Unit.test(product_list[0].ProductVariant == ProductIAPCurrencyPremium.Variant.StarterPackTwoPriceA);
		Unit.test(product_list[1].ProductVariant == ProductIAPCurrencyPremium.Variant.StarterPackTwoPriceB);
		return true;
	}

	private static bool unit_test_calculate_price_per_currency_premium()
	{
		ProductIAPCurrencyPremium product = ProductManager.get_product(ProductIAPCurrencyPremium.Variant.One);
		Unit.test(product != null);
		double soft = product.get_amount(PlayerResourceType.CurrencyPremium, true, true);
		Unit.test((soft > 0d));

		double price_per_currency_premium = calculate_price_per_currency_premium();

		if (UnityEngine.Application.isEditor)
			Unit.test(price_per_currency_premium == USD_PRICE[global::PriceTier.One] / soft);
		Unit.test((price_per_currency_premium > 0d));

		return true;
	}

	private static bool unit_test_get_advisor()
	{
		Unit.test(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.AdvisorOne) == null); // We should have no advisors unlocked.
		Unit.test(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.CrateKeyOne) == null); // This product should never return an advisor.
		Unit.test(!(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.AdvisorFour) == null) == IsDoubleAdvisorDay); // Double advisors are only available on double advisor days.
		Unit.test(!(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.AdvisorFour) == null) == IsDoubleAdvisorDay);

		Unit.test(!(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.AdvisorOne) == null));
		Unit.test(!(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.AdvisorTwo) == null));
		Unit.test(!(global::ProductManager.get_advisor(ProductShop.ProductVariantShop.AdvisorThree) == null));
		return true;
	}

	private static bool unit_test_get_available_products_iap_currency_premium()
	{
		// Can be sensatively be affected by our game height, by tutorial locked products, and by kingdom locked products.
		List<ProductIAPCurrencyPremium> available_products = get_available_products_iap_currency_premium();
		Unit.test((available_products.Count >= 6));

		return true;
	}

	private static bool unit_test_get_available_products_shop()
	{
		// Can be sensatively be affected by our game height, by tutorial locked products, and by kingdom locked products.
		List<ProductShop> available_products = get_available_products_shop();
		Unit.test((available_products.Count >= 6));

		return true;
	}

	/// <summary>
	/// Inputs of 0 and -1 hit the early return and 1 is floored to 1, while 1e99 is clamped to the
	/// cached cap.
	/// </summary>
	private static bool unit_test_get_currency_premium_conversion()
	{
		double currency_premium = get_currency_premium_conversion(0);
		Unit.test(currency_premium == 1d);

		currency_premium = get_currency_premium_conversion(-1);
		Unit.test(currency_premium == 1d);

		currency_premium = get_currency_premium_conversion(1);
		Unit.test(currency_premium == 1d);

		currency_premium = get_currency_premium_conversion(1e99);
		Unit.test(currency_premium == s_max_currency_premium_conversion);

		currency_premium = get_currency_premium_conversion(1e6);// Emulating having 1M arcana.
		Unit.test(global::MathHelper.approximately(currency_premium, 720d, 10d));

		currency_premium = get_currency_premium_conversion(1e6);
		Unit.test(global::MathHelper.approximately(currency_premium, 3d, 10d));

		return true;
	}

	private static bool unit_test_get_discounted_product()
	{
		bool value_tested = false;
		for (int iii = 1; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			ProductIAPCurrencyPremium product = get_product(variant);
			if (product == null)
				continue;

			ProductIAPCurrencyPremium discounted_product = get_discounted_product(variant);
			if (discounted_product == null)
				continue;

			Unit.test(is_vanilla_discount(discounted_product.ProductVariant));
			value_tested = true;
		}

		Unit.test(value_tested);
		return true;
	}

	private static bool unit_test_get_last_product_purchased()
	{
		Unit.test(get_last_product_purchased<ProductIAPCurrencyPremium>() == null);
		debug_purchase_vanilla();
		Unit.test(is_vanilla(get_last_product_purchased<ProductIAPCurrencyPremium>().ProductVariant));

		return true;
	}

	private static bool unit_test_get_lifetime_currency_premium_purchased()
	{
		Unit.test(get_lifetime_currency_premium_purchased() == 0d);
		debug_purchase_vanilla();

		ProductIAPCurrencyPremium product = ListExtensions.first(get_vanilla_iap_currency_premium());
		Unit.test(product != null);
		Unit.test(product.get_amount(PlayerResourceType.CurrencyPremium, true, true) == get_lifetime_currency_premium_purchased());

		return true;
	}

	/// <summary>
	/// Checks name parsing and that each exact table price maps back to its own tier.
	/// </summary>
	private static bool unit_test_get_price_tier()
	{
		Unit.test(get_price_tier(ProductTier.Zero) == PriceTier.One);
		Unit.test(get_price_tier("One") == PriceTier.One);
		Unit.test(get_price_tier("Two") == PriceTier.Two);
		Unit.test(get_price_tier("Three") == PriceTier.Three);
		Unit.test(get_price_tier("Five") == PriceTier.Five);
		Unit.test(get_price_tier("Ten") == PriceTier.Ten);
		Unit.test(get_price_tier("Fifteen") == PriceTier.Fifteen);
		Unit.test(get_price_tier("Twenty") == PriceTier.Twenty);
		Unit.test(get_price_tier("TwentyFive") == PriceTier.TwentyFive);
		Unit.test(get_price_tier("Fifty") == PriceTier.Fifty);
		Unit.test(get_price_tier("Hundred") == PriceTier.Hundred);

		Unit.test(get_price_tier(0.99f) == PriceTier.One);
		Unit.test(get_price_tier(1.99f) == PriceTier.Two);
		Unit.test(get_price_tier(2.99f) == PriceTier.Three);
		Unit.test(get_price_tier(4.99f) == PriceTier.Five);
		Unit.test(get_price_tier(9.99f) == PriceTier.Ten);
		Unit.test(get_price_tier(14.99f) == PriceTier.Fifteen);
		Unit.test(get_price_tier(19.99f) == PriceTier.Twenty);
		Unit.test(get_price_tier(24.99f) == PriceTier.TwentyFive);
		Unit.test(get_price_tier(49.99f) == PriceTier.Fifty);
		Unit.test(get_price_tier(99.99f) == PriceTier.Hundred);

		debug_purchase(ProductTier.Zero);
		PriceTier price_tier_after_purchase = get_price_tier(ProductTier.Zero);
		Unit.test(!(price_tier_after_purchase == PriceTier.One));

		return true;
	}

	private static bool unit_test_get_price_tier_usd()
	{
		foreach (KeyValuePair<ProductTier, string> kvp in SAVE_KEY_IAP_PRICE_TIER)
			Unit.test(get_price_tier_usd(kvp.Key) == USD_PRICE[global::PriceTier.One]);

		debug_purchase(ProductTier.Zero);
		float usd_after_purchase = get_price_tier_usd(ProductTier.Zero);
		Unit.test(!(usd_after_purchase == USD_PRICE[global::PriceTier.One]));

		return true;
	}

	private static bool unit_test_get_product()
	{
		// An empty key must return null before any search, and a product's SaveKeyBase must find
		// that same product again.
		Unit.test(ProductManager.get_product(string.Empty) == null);
		ProductCurrencyGoldEmpire product = ProductManager.get_product(global::PlayerResourceType.CurrencyGoldEmpire, ProductStandardPlayerResource.Variant.GoldEmpireSoft) as ProductCurrencyGoldEmpire;
		Unit.test(product != null);
		Unit.test(product.ProductVariant == ProductStandardPlayerResource.Variant.GoldEmpireSoft);
		Unit.test(ProductManager.get_product(product.SaveKeyBase) == product);

		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant product_variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			ProductIAPCurrencyPremium product_iap_currency_premium = ProductManager.get_product(product_variant);
			if (product_iap_currency_premium != null)
				Unit.test(product_iap_currency_premium.ProductVariant == product_variant);
		}

		for (int iii = 0; iii < EnumList.PRODUCT_IAP_SUBSCRIPTION_VARIANT.Length; ++iii)
		{
			ProductIAPSubscription.Variant product_variant = EnumList.PRODUCT_IAP_SUBSCRIPTION_VARIANT[iii];
			ProductIAPSubscription product_iap_subscription = ProductManager.get_product(product_variant);
			if (product_iap_subscription != null)
				Unit.test(product_iap_subscription.ProductVariant == product_variant);
		}

		for (int iii = 0; iii < EnumList.PRODUCT_SHOP_VARIANT.Length; ++iii)
		{
			ProductShop.ProductVariantShop product_variant = EnumList.PRODUCT_SHOP_VARIANT[iii];
			ProductShop product_shop = ProductManager.get_product(product_variant);
			if (product_shop != null)
				Unit.test(product_shop.ProductVariant == product_variant);
		}

		return true;
	}

	private static bool unit_test_get_products()
	{
		for (int iii = 0; iii < EnumList.PLAYER_RESOURCE_TYPE.Length; ++iii)
		{
			PlayerResourceType product_player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[iii];
			ProductStandardPlayerResource[] products = get_products(product_player_resource_type);
			for (int jjj = 0; jjj < products.Length; ++jjj)
				Unit.test(products[jjj].Delta.PlayerResourceType == product_player_resource_type);
		}

		return true;
	}

	/// <summary>
	/// Every PriceTier must map to a festival pack at that price tier or a lower one.
	/// </summary>
	private static bool unit_test_get_product_festival()
	{
		for (int iii = 0; iii < EnumList.PRICE_TIER.Length; ++iii)
		{
			PriceTier price_tier = EnumList.PRICE_TIER[iii];
			ProductIAPCurrencyPremium product_iap = get_product_festival(price_tier);
			Unit.test(product_iap != null);
			Unit.test(product_iap.PriceTier <= price_tier);
		}

		return true;
	}

	private static bool unit_test_get_product_gold_empire()
	{
		for (int iii = 0; iii < EnumList.PRICE_TIER.Length; ++iii)
		{
			PriceTier price_tier = EnumList.PRICE_TIER[iii];
			ProductIAPCurrencyPremium product_iap = get_product_gold_empire(price_tier);
			Unit.test(product_iap != null);
			Unit.test(product_iap.PriceTier <= price_tier);
		}

		return true;
	}

	private static bool unit_test_get_random_interstitial_product()
	{
		ProductIAPCurrencyPremium.Variant[] variants = new ProductIAPCurrencyPremium.Variant[] { ProductIAPCurrencyPremium.Variant.PackTierOneM, ProductIAPCurrencyPremium.Variant.PackTierTwoM };
		for (int iii = 0; iii < 10000; ++iii)
		{
			ProductIAPCurrencyPremium product = get_random_interstitial_product(variants);
			Unit.test(product.ProductVariant == ProductIAPCurrencyPremium.Variant.PackTierOneM);
		}

		return true;
	}

	private static bool unit_test_get_vanilla_iap_currency_premium()
	{
		List<ProductIAPCurrencyPremium> vanilla_iap_currency_premium = get_vanilla_iap_currency_premium();
		Unit.test((vanilla_iap_currency_premium.Count >= 6));
		for (int iii = 0; iii < vanilla_iap_currency_premium.Count; ++iii)
			Unit.test(is_vanilla(vanilla_iap_currency_premium[iii].ProductVariant));

		return true;
	}

	private static bool unit_test_is_any_affordable()
	{
		Unit.test(is_any_affordable<ProductShop>());
		return true;
	}

	private static bool unit_test_is_product_available()
	{
		return true;
	}

	private static bool unit_test_is_starter_pack()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			Unit.test(global::ProductManager.is_starter_pack(variant) == global::EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[variant].Contains("Starter"));
		}

		return true;
	}

	private static bool unit_test_is_vanilla()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			Unit.test(!(global::ProductManager.is_vanilla(variant) == global::EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[variant].Contains("Pack")));
		}

		return true;
	}

	private static bool unit_test_is_vanilla_discount()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			Unit.test(!(global::ProductManager.is_vanilla(variant) == global::EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[variant].Contains("Pack")));
			Unit.test(global::ProductManager.is_vanilla_discount(variant) == global::EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[variant].Contains("Discount"));
		}

		return true;
	}

	private static bool unit_test_is_product_festival()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			if (variant == ProductIAPCurrencyPremium.Variant.PackTierSixL || variant == ProductIAPCurrencyPremium.Variant.PackTierOneX || variant == ProductIAPCurrencyPremium.Variant.PackTierTwoX || variant == ProductIAPCurrencyPremium.Variant.PackTierThreeX || variant == ProductIAPCurrencyPremium.Variant.PackTierFourX)
				Unit.test(global::ProductManager.is_product_festival(variant));
			else
			{
				bool variant_found = false;
				foreach (KeyValuePair<PriceTier, ProductIAPCurrencyPremium.Variant> kvp in PRODUCT_VARIANTS_FESTIVAL)
				{
					if (kvp.Value == variant)
					{
						variant_found = true;
						break;
					}
				}

				Unit.test(global::ProductManager.is_product_festival(variant) == variant_found);
			}
		}

		return true;
	}

	private static bool unit_test_is_product_fortune_wheel()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			Unit.test(global::ProductManager.is_product_fortune_wheel(variant) == PRODUCT_VARIANTS_FORTUNE_WHEEL.Contains(variant));
		}

		return true;
	}

	private static bool unit_test_is_product_gold_empire()
	{
		List<ProductIAPCurrencyPremium.Variant> gold_empire_keys = PRODUCT_VARIANTS_GOLD_EMPIRE.Values.ToList<ProductIAPCurrencyPremium.Variant>();

		for (int iii = 0; iii < EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT.Length; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = EnumList.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[iii];
			Unit.test(global::ProductManager.is_product_gold_empire(variant) == gold_empire_keys.Contains(variant));
		}
		return true;
	}

	private static bool unit_test_localize_strings()
	{
		// We should have received a refresh prior to the unit tests being run, but lets make sure we have one regardless.
		ProductManager.localize_strings();
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			for (int iii = 0; iii < products.Length; ++iii)
			{
				string display_name = products[iii].DisplayName;
				Unit.test(!string.IsNullOrEmpty(display_name));
				Unit.test(!display_name.Contains("_"));
				Unit.test(!display_name.Contains("{"));
			}
		}

		return true;
	}

	private static bool unit_test_num_purchases()
	{
		Unit.test(global::ProductManager.num_purchases<ProductIAPCurrencyPremium>() == 0);
		debug_purchase_vanilla();
		Unit.test(global::ProductManager.num_purchases<ProductIAPCurrencyPremium>() == 1);

		return true;
	}

	private static bool unit_test_refresh()
	{
		Unit.test(!s_products.is_null_or_empty<KeyValuePair<Type, ProductBase[]>>());
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			Unit.test(!products.is_null_or_empty<ProductBase>());
			for (int iii = 0; iii < products.Length; ++iii)
				Unit.test(products[iii] != null);
		}

		return true;
	}

	private static bool unit_test_add_listeners() { return true; }
	private static bool unit_test_remove_listeners() { return true; }

	/// <summary>
	/// After a rebuild every tier from Zero to VanillaB must have a list, and VanillaC must be
	/// empty until a coupon starts.
	/// </summary>
	private static bool unit_test_build_product_dictionary()
	{
		build_product_dictionary();
		Unit.test(!s_products_iap_per_tier.is_null_or_empty<KeyValuePair<ProductTier, List<ProductIAPCurrencyPremium>>>());
		Unit.test(s_products_iap_per_tier[ProductTier.VanillaC].Count == 0); // This array is only populated once a coupon is started.

		for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.VanillaB; ++iii)
		{
			ProductTier product_tier = (ProductTier)iii;

			List<ProductIAPCurrencyPremium> contains_list = null;
			Unit.test(s_products_iap_per_tier.TryGetValue(product_tier, out contains_list) == true);
			Unit.test(!(contains_list == null));
		}

		return true;
	}

	private static bool unit_test_build_receipt()
	{
		Unit.test(string.IsNullOrEmpty(ProductManager.build_receipt(null)));
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			Unit.test(!products.is_null_or_empty<ProductBase>());
			for (int iii = 0; iii < products.Length - 1; ++iii)
				Unit.test(!string.IsNullOrEmpty(ProductManager.build_receipt(products[iii])));
		}

		return true;
	}

	/// <summary>
	/// An empty VanillaC must stay empty without a discount product; after a discount coupon on
	/// Four, only the swapped entry may be a discount variant.
	/// </summary>
	private static bool unit_test_build_vanilla_c()
	{
		List<ProductIAPCurrencyPremium> product_list = s_products_iap_per_tier[ProductTier.VanillaC];
		product_list.Clear(); // We need to clear this array because the array will be empty in new save files
		build_vanilla_c();

		Unit.test(product_list.is_null_or_empty<ProductIAPCurrencyPremium>());
		ProductCoupon.start(ProductIAPCurrencyPremium.Variant.Four, global::CouponType.Discount, global::CouponSource.Debug); // Four is generic and will always exist in all unit test save files.

		build_vanilla_c();
		Unit.test(!product_list.is_null_or_empty<ProductIAPCurrencyPremium>());
		for (int iii = 0; iii < product_list.Count; ++iii)
		{
			ProductIAPCurrencyPremium.Variant variant = product_list[iii].ProductVariant;
			Unit.test(global::ProductManager.is_vanilla_discount(variant) == EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[variant].EndsWith("Four"));
		}

		return true;
	}

	private static bool unit_test_calculate_price_per_product_iap()
	{
		double price_per_product_iap = calculate_price_per_product_iap(null);
		Unit.test(price_per_product_iap == 0d);

		ProductIAPCurrencyPremium product = ListExtensions.first(get_vanilla_iap_currency_premium());
		Unit.test(product != null);
		double soft = product.get_amount(global::PlayerResourceType.CurrencyPremium, true, true);
		Unit.test(soft != 0d);

		price_per_product_iap = calculate_price_per_product_iap(product);
		if (UnityEngine.Application.isEditor)
			Unit.test(price_per_product_iap == USD_PRICE[PriceTier.One] / soft);
		Unit.test((price_per_product_iap != 0d));

		return true;
	}

	private static bool unit_test_load_purchase_history()
	{
		// Not testing 'Valid Save Key' case here.
		load_purchase_history();
		Unit.test(!GameHelperTycoon.is_null_empty(s_purchase_history));
		Unit.test(!GameHelperTycoon.is_null_empty(s_purchase_history_receipts));

		for (int iii = 0; iii < s_purchase_history.Length; ++iii)
			Unit.test(s_purchase_history[iii] == null);

		for (int iii = 0; iii < s_purchase_history_receipts.Length; ++iii)
			Unit.test(string.IsNullOrEmpty(s_purchase_history_receipts[iii]));

		ProductIAPCurrencyPremium product = ListExtensions.first(get_vanilla_iap_currency_premium());
		Unit.test(product != null);

		Unit.test(s_purchase_history[0] == product);
		Unit.test(s_purchase_history_receipts[0] == build_receipt(product));

		return true;
	}

	/// <summary>
	/// Mirrors refresh_latency_timer: the expected score grows by the delta and wraps to 0 at 1 or
	/// more, and the loop ends at that wrap.
	/// </summary>
	private static bool unit_test_refresh_latency_timer()
	{
		double expected_latency = ABVariables.SHOP_LATENCY_START.Value;
		Unit.test(global::MathHelper.approximately(LatencyScore, expected_latency, 0.001d));

		do
		{
			expected_latency += ABVariables.SHOP_LATENCY_DELTA.Value;
			if (expected_latency >= 1d)
				expected_latency = 0d;

			refresh_latency_timer();
			Unit.test(global::MathHelper.approximately(LatencyScore, expected_latency, 0.001d));
		}
		while (expected_latency != 0d);

		Unit.test(LatencyScore == 0d);

		return true;
	}

	private static bool unit_test_refresh_product_fortune_wheel()
	{
		refresh_product_fortune_wheel();
		return ProductFortuneWheel == get_product(PRODUCT_VARIANTS_FORTUNE_WHEEL[0]);
	}

	private static bool unit_test_refresh_products_iap()
	{
		refresh_products_iap();
		List<ProductIAPCurrencyPremium> vanilla_list = get_vanilla_iap_currency_premium();
		for (int iii = 0; iii < vanilla_list.Count; ++iii)
		{
			Unit.test(vanilla_list[iii].IsAvailable);
		}

		Unit.test((get_available_products_iap_currency_premium().Count >= 6)); // Can be sensatively be affected by our game height.

		return true;
	}

	/// <summary>
	/// Walks EnumList.PRODUCT_TIER only up to VanillaA, the first tier without price keys.
	/// </summary>
	private static bool unit_test_set_price_tier()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_TIER.Length; ++iii) // This is not testing setting the other tiers are some of them are co-dependent.
		{
			ProductTier product_tier = EnumList.PRODUCT_TIER[iii];
			if (product_tier == ProductTier.VanillaA)
				break;

			for (int jjj = 0; jjj < EnumList.PRICE_TIER.Length; ++jjj)
			{
				PriceTier price_tier = EnumList.PRICE_TIER[jjj];
				set_price_tier(product_tier, price_tier);
				Unit.test(get_price_tier(product_tier) == price_tier);
			}
		}

		return true;
	}

	/// <summary>
	/// After set_product_as_available each non-empty tier list must have exactly one available
	/// pack.
	/// </summary>
	private static bool unit_test_set_product_as_available()
	{
		for (int iii = 0; iii < EnumList.PRODUCT_TIER.Length; ++iii)
		{
			ProductTier product_tier = EnumList.PRODUCT_TIER[iii];
			if (product_tier == ProductTier.VanillaA)
				break;

			List<ProductIAPCurrencyPremium> product_list = s_products_iap_per_tier[product_tier];

			if (product_list.is_null_or_empty<ProductIAPCurrencyPremium>())
				continue;

			set_product_as_available(product_tier);
			Unit.test(product_list.FindAll(x => x.IsAvailable).Count == 1);
		}

		return true;
	}

	/// <summary>
	/// After each record the newest entry is the last non-null slot, found by scanning from the
	/// end.
	/// </summary>
	private static bool unit_test_update_purchase_history()
	{
		load_purchase_history();
		foreach (KeyValuePair<Type, ProductBase[]> kvp in s_products)
		{
			ProductBase[] products = kvp.Value;
			Unit.test(!products.is_null_or_empty<ProductBase>());
			for (int iii = 0; iii < products.Length - 1; ++iii)
			{
				ProductBase product = products[iii];
				update_purchase_history(product);

				for (int jjj = s_purchase_history.Length - 1; jjj >= 0; --jjj)
				{
					if (s_purchase_history[jjj] == null)
						continue;

					Unit.test(s_purchase_history[jjj] == product);
					Unit.test(s_purchase_history_receipts[jjj] == ProductManager.build_receipt(product));
					break;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Checks that both keys for tiers Zero to Six hold the A/B start tier, as on a fresh save.
	/// </summary>
	private static bool unit_test_validate_price_tiers()
	{
		validate_price_tiers();
		for (int iii = (int)ProductTier.Zero; iii <= (int)ProductTier.Six; ++iii) // We are defaulting all pricing tiers to ABVariable starting points, else everything would start off as a $0.99 package.
		{
			ProductTier product_tier = (ProductTier)iii;
			PriceTier price_tier = get_price_tier(((ABVariable<string>)ABVariables.SHOP_IAP_PACK_PRICE_TIER_START[iii]).Value);
			Unit.test(SaveSystem.get_enum(SAVE_KEY_IAP_PRICE_TIER[product_tier], PriceTier.One) == price_tier);
			Unit.test(SaveSystem.get_enum(SAVE_KEY_IAP_PRICE_TIER_MAX[product_tier], PriceTier.One) == price_tier);
		}

		return true;
	}

	private static bool unit_test_on_product_coupon_start_listener()
	{
		on_product_coupon_start_listener();
		Unit.test((s_products_iap_per_tier[ProductTier.VanillaC].Count()) == 0);

		return true;
	}

	/// <summary>
	/// Calls the listener directly with a vanilla pack and checks the history slot, payer fields,
	/// USD totals and the raised tier Zero price.
	/// </summary>
	private static bool unit_test_on_product_purchased_listener()
	{
		load_purchase_history();

		ProductIAPCurrencyPremium product = ListExtensions.first(get_vanilla_iap_currency_premium());
		Unit.test(product != null);
		PriceTier price_tier_before_purchase = get_price_tier(ProductTier.Zero);
		on_product_purchased_listener(product, ProductSource.UnitTest);

		Unit.test((s_purchase_history[0] == product));
		Unit.test(HasPurchasedProductIAP);
		Unit.test(LastPurchaseSession == Main.Session);
		Unit.test(LastPurchaseTime == Main.CurrentTime);
		Unit.test((LatencyScore == 0d));
		Unit.test((HighestIAPUSD == USD_PRICE[product.PriceTier]));
		Unit.test((TotalIAPUSD == HighestIAPUSD));
		Unit.test(price_tier_before_purchase < get_price_tier(ProductTier.Zero));

		return true;
	}

	/// <summary>
	/// Removing before adding keeps exactly one subscription; at test start the singleton's
	/// coroutines are stopped.
	/// </summary>
	private static void unit_test_add_listener() { UnitTestManager.on_unit_test_start_event -= unit_test_on_start_listener; UnitTestManager.on_unit_test_start_event += unit_test_on_start_listener; }
	private static void unit_test_on_start_listener() { MonoBehaviourSingletonTycoon<ProductManager>.stop_all_coroutines(); }
}
