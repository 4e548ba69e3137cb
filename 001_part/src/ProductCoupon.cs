/*
 * Runs a time-limited premium-currency coupon, either buy-one-get-one (BOGO) or a discounted
 * product, and keeps all of its state in SaveSystem keys. Advisor gacha pulls, IAP purchases and
 * reward claims arrive through listeners. The first qualifying event stores a threshold of counter
 * plus a random amount. When the counter reaches that threshold, select_coupon picks a type and
 * price tier and calls start. Purchases are matched in consume_coupon, and reset clears the coupon
 * and pushes Cooldown forward. setup must run first so the listeners are attached and the first
 * Cooldown is seeded.
 */
using System.Collections.Generic;
using System.Diagnostics;

public static class ProductCoupon
{
	private const string SAVE_KEY_COUPON_SOURCE = "ProductCoupon::CouponSource";
	private const string SAVE_KEY_COUPON_TYPE = "ProductCoupon::CouponType";
	private const string SAVE_KEY_NUM_COUPONS_OFFERED = "ProductCoupon::NumCouponsUsed";
	private const string SAVE_KEY_NUM_COUPONS_USED = "ProductCoupon::NumCouponsOffered";
	private const string SAVE_KEY_NUM_ADVISOR = "ProductCoupon::NumAdvisor";
	private const string SAVE_KEY_NUM_IAP = "ProductCoupon::NumIAP";
	private const string SAVE_KEY_NUM_REWARD_CRATE = "ProductCoupon::NumReward";
	private const string SAVE_KEY_PRODUCT_VARIANT = "ProductCoupon::ProductVariant";
	private const string SAVE_KEY_TIME_COOLDOWN = "ProductCoupon::TimeCooldown";
	private const string SAVE_KEY_TIME_END = "ProductCoupon::TimeEnd";

	/// <summary>
	/// Held only in memory, not saved; setup looks it up again from Target after a reload.
	/// </summary>
	public static ProductIAPCurrencyPremium DiscountProduct { get; private set; }

	public static CouponSource CouponSource
	{
		get
		{
			return SaveSystem.get_enum<CouponSource>(SAVE_KEY_COUPON_SOURCE, CouponSource.Invalid);
		}
		private set
		{
			SaveSystem.set_enum<CouponSource>(SAVE_KEY_COUPON_SOURCE, value);
		}
	}

	public static CouponType CouponType
	{
		get
		{
			return SaveSystem.get_enum<CouponType>(SAVE_KEY_COUPON_TYPE, CouponType.Invalid);
		}
		private set
		{
			SaveSystem.set_enum<CouponType>(SAVE_KEY_COUPON_TYPE, value);
		}
	}

	public static ProductIAPCurrencyPremium.Variant Target
	{
		get
		{
			return SaveSystem.get_enum<ProductIAPCurrencyPremium.Variant>(SAVE_KEY_PRODUCT_VARIANT, ProductIAPCurrencyPremium.Variant.Invalid);
		}
		private set
		{
			SaveSystem.set_enum<ProductIAPCurrencyPremium.Variant>(SAVE_KEY_PRODUCT_VARIANT, value);
		}
	}

	public static int NumCouponsOffered
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_COUPONS_OFFERED, 0);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_COUPONS_OFFERED, value);
		}
	}

	public static int NumCouponsUsed
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_COUPONS_USED, 0);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_COUPONS_USED, value);
		}
	}

	/// <summary>
	/// Saved threshold measured against the gacha spin count; int.MaxValue when unset, so the
	/// remaining count never reaches zero.
	/// </summary>
	public static int NumAdvisors
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_ADVISOR, int.MaxValue);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_ADVISOR, value);
		}
	}

	public static int NumIAP
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_IAP, int.MaxValue);
		}
		// Write-once: the value is kept only if the key is absent; start deletes the key so a new
		// threshold can be stored.
		private set
		{
			if (!SaveSystem.has_key(SAVE_KEY_NUM_IAP))
			{
				SaveSystem.set_int(SAVE_KEY_NUM_IAP, value);
			}
		}
	}

	public static int NumRewardCrates
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_REWARD_CRATE, int.MaxValue);
		}
		private set
		{
			if (!SaveSystem.has_key(SAVE_KEY_NUM_REWARD_CRATE))
			{
				SaveSystem.set_int(SAVE_KEY_NUM_REWARD_CRATE, value);
			}
		}
	}

	/// <summary>
	/// Difference between the stored threshold and gacha spins so far. For example, a threshold of
	/// 25 after 20 spins leaves 5; int.MaxValue when the feature flag is off or no threshold is
	/// stored.
	/// </summary>
	public static int RemainingAdvisors
	{
		get
		{
			if (ABVariables.COUPON_ADVISORS.Value && SaveSystem.has_key(SAVE_KEY_NUM_ADVISOR))
			{
				return NumAdvisors - Statistics.get_num_gacha_spins();
			}
			return int.MaxValue;
		}
	}

	public static int RemainingIAP
	{
		get
		{
			if (ABVariables.COUPON_IAP.Value && SaveSystem.has_key(SAVE_KEY_NUM_IAP))
			{
				return NumIAP - ProductManager.num_purchases<ProductIAPCurrencyPremium>();
			}
			return int.MaxValue;
		}
	}

	public static int RemainingRewardCrates
	{
		get
		{
			if (ABVariables.COUPON_REWARD_CRATES.Value && SaveSystem.has_key(SAVE_KEY_NUM_REWARD_CRATE))
			{
				return NumRewardCrates - Statistics.NumRewardCrates;
			}
			return int.MaxValue;
		}
	}


	public static double EndTime
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_END, 0.0);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_END, value);
		}
	}

	public static double Cooldown
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_COOLDOWN, 0.0);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_COOLDOWN, value);
		}
	}

	/// <summary>
	/// Each type needs its own payload: BOGO needs a Target, and Discount needs the in-memory
	/// DiscountProduct.
	/// </summary>
	public static bool IsAvailable
	{
		get
		{
			if (CouponType == CouponType.Invalid)
			{
				return false;
			}
			if (CouponType == CouponType.BOGO && Target == ProductIAPCurrencyPremium.Variant.Invalid)
			{
				return false;
			}
			if (CouponType == CouponType.Discount && DiscountProduct == null)
			{
				return false;
			}
			// Reading SecondsRemaining can itself call reset, so this getter may change saved
			// state.
			return SecondsRemaining > 0.0;
		}
	}

	public static bool IsOnCooldown
	{
		get
		{
			return Cooldown > Main.CurrentTime;
		}
	}

	/// <summary>
	/// Once expired, this getter calls reset() without clearing EndTime. Cooldown then becomes at
	/// least EndTime plus COUPON_COOLDOWN_NEXT; for example, EndTime 1000 and a next cooldown of
	/// 3600 give 4600.
	/// </summary>
	public static double SecondsRemaining
	{
		get
		{
			if (EndTime > Main.CurrentTime)
			{
				return EndTime - Main.CurrentTime;
			}
			if (CouponType != CouponType.Invalid)
			{
				reset();
			}
			return 0.0;
		}
	}

	public static event System.Action<ProductIAPCurrencyPremium> on_product_coupon_claimed_event = delegate
	{
	};

	public static event System.Action on_product_coupon_start_event = delegate
	{
	};

	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void debug_end_early(double seconds)
	{
		EndTime = Main.CurrentTime + seconds;
		if (SecondsRemaining <= 0.0)
		{
			reset(clear_end_time: true);
		}
	}

	public static void setup()
	{
		add_listeners();
		// A zero Cooldown means nothing was ever stored, so the first run is held back by the
		// install cooldown.
		if (Cooldown == 0.0)
		{
			Cooldown = Main.CurrentTime + ABVariables.COUPON_COOLDOWN_INSTALL.Value;
		}
		// Restores the in-memory discount product; if it cannot be found, the saved coupon is
		// dropped.
		if (SecondsRemaining > 0.0 && CouponType != CouponType.BOGO)
		{
			DiscountProduct = ProductManager.get_discounted_product(Target);
			if (DiscountProduct == null)
			{
				reset(clear_end_time: true);
			}
		}
	}

	/// <summary>
	/// EndTime is set before the checks because the getters and reset read it; each failure path
	/// clears it again.
	/// </summary>
	public static void start(ProductIAPCurrencyPremium.Variant product_variant, CouponType coupon_type, CouponSource coupon_source)
	{
		DiscountProduct = null;
		CouponSource = coupon_source;
		CouponType = coupon_type;
		Target = product_variant;
		// Coupons last 86400 seconds (24 hours).
		EndTime = Main.CurrentTime + 86400.0;
		if (ProductManager.get_product(Target) == null)
		{
			reset(clear_end_time: true);
			return;
		}
		if (CouponType == CouponType.Discount)
		{
			DiscountProduct = ProductManager.get_discounted_product(Target);
			if (DiscountProduct == null)
			{
				reset(clear_end_time: true);
				return;
			}
		}
		// Clears all three trigger thresholds so every source has to count up from scratch after
		// this coupon.
		SaveSystem.delete_key(SAVE_KEY_NUM_ADVISOR);
		SaveSystem.delete_key(SAVE_KEY_NUM_IAP);
		SaveSystem.delete_key(SAVE_KEY_NUM_REWARD_CRATE);
		NumCouponsOffered++;
		if (ProductCoupon.on_product_coupon_start_event != null)
		{
			ProductCoupon.on_product_coupon_start_event();
		}
	}

	/// <summary>
	/// With clear_end_time the end time is zeroed and Cooldown is left alone. Otherwise EndTime is
	/// kept, and Cooldown is raised to at least EndTime plus COUPON_COOLDOWN_NEXT but never
	/// lowered.
	/// </summary>
	private static void reset(bool clear_end_time = false)
	{
		if (DiscountProduct != null)
		{
			// Withdraws the discount product before the reference is dropped.
			DiscountProduct.IsAvailable = false;
		}
		CouponSource = CouponSource.Invalid;
		CouponType = CouponType.Invalid;
		DiscountProduct = null;
		Target = ProductIAPCurrencyPremium.Variant.Invalid;
		if (clear_end_time)
		{
			EndTime = 0.0;
		}
		else
		{
			Cooldown = System.Math.Max(Cooldown, EndTime + ABVariables.COUPON_COOLDOWN_NEXT.Value);
		}
	}

	private static void select_coupon(CouponSource coupon_source)
	{
		// Does nothing while a coupon is running, when neither type is enabled, below the required
		// level, or during a premium sale unless COUPON_DURING_SALE allows it.
		if (IsAvailable || (!ABVariables.COUPON_AVAILABILITY_BOGO.Value && !ABVariables.COUPON_AVAILABILITY_DISCOUNT.Value) || PlayerManager.Level < ABVariables.COUPON_REQUIRED_LEVEL.Value || (CurrencyPremiumSale.IsAvailable && !ABVariables.COUPON_DURING_SALE.Value))
		{
			return;
		}
		CouponType couponType = CouponType.Invalid;
		// The very first coupon may be forced by a config string parsed case-insensitively; an
		// unparseable string falls back to the weighted pick.
		if (NumCouponsOffered == 0 && !string.IsNullOrEmpty(ABVariables.COUPON_FIRST_TYPE.Value))
		{
			try
			{
				couponType = (CouponType)System.Enum.Parse(typeof(CouponType), ABVariables.COUPON_FIRST_TYPE.Value, true);
			}
			catch
			{
				couponType = CouponType.Invalid;
			}
		}
		if (couponType == CouponType.Invalid)
		{
			CouponWeight couponWeight = WeightedObjectHelper.get_random_weighted_entry(s_coupon_weights);
			if (couponWeight == null)
			{
				return;
			}
			couponType = couponWeight.CouponType;
		}
		if (couponType != CouponType.Invalid)
		{
			List<ProductIAPCurrencyPremium> vanilla_iap_currency_premium = ProductManager.get_vanilla_iap_currency_premium();
			PriceTier price_tier = ProductManager.get_price_tier(ProductTier.Zero);
			// Discount coupons lift any base tier below 4 up to PriceTier.Ten before the offset is
			// applied.
			if (couponType == CouponType.Discount && (int)price_tier < 4)
			{
				price_tier = PriceTier.Ten;
			}
			int b = ((couponType != CouponType.BOGO) ? ABVariables.COUPON_PRICE_TIER_OFFSET_DISCOUNT.Value : ABVariables.COUPON_PRICE_TIER_OFFSET_BOGO.Value);
			// Adds the per-type offset and caps at Hundred. For example, tier 5 with offset 2
			// gives 7, while tier 7 with offset 3 reaches 10, which is not below 9, so the result
			// is Hundred.
			price_tier = (((int)price_tier + b < 9) ? (price_tier + b) : PriceTier.Hundred);
			ProductIAPCurrencyPremium product = ProductIAPCurrencyPremium.get_product(vanilla_iap_currency_premium, price_tier);
			if (!(product == null))
			{
				start(product.ProductVariant, couponType, coupon_source);
			}
		}
	}

	private static void consume_coupon(ProductIAPCurrencyPremium product)
	{
		if (!(product == null))
		{
			bool flag = false;
			if (CouponType == CouponType.BOGO && product.ProductVariant == Target)
			{
				// A BOGO match credits the product's premium amount a second time.
				PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, product.get_amount(PlayerResourceType.CurrencyPremium, true, true), PlayerResourceSource.IAP);
				flag = true;
			}
			else if (product == DiscountProduct)
			{
				flag = true;
			}
			if (flag)
			{
				if (ProductCoupon.on_product_coupon_claimed_event != null)
				{
					ProductCoupon.on_product_coupon_claimed_event(product);
				}
				NumCouponsUsed++;
				// Plain reset keeps EndTime, so the cooldown is counted from the coupon's
				// scheduled end, not from the moment it was claimed.
				reset();
			}
		}
	}

	private static void add_listeners()
	{
		// Removing first keeps repeated setup calls from subscribing the handlers twice.
		remove_listeners();
		AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
		ProductBase.on_product_purchased_event += on_product_purchase_listener;
		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	private static void remove_listeners()
	{
		AdvisorBase.on_advisor_count_changed_event -= on_advisor_count_changed_listener;
		ProductBase.on_product_purchased_event -= on_product_purchase_listener;
		RewardBase.on_reward_claim_event -= on_reward_claim_listener;
	}

	private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
	{
		// Only advisors from the gacha sources, Bronze through Gold inclusive, count.
		if (source >= AdvisorSource.GachaBronze && source <= AdvisorSource.GachaGold)
		{
			if (RemainingAdvisors <= 0)
			{
				select_coupon(CouponSource.Advisor);
			}
			else if (!SaveSystem.has_key(SAVE_KEY_NUM_ADVISOR) && !IsOnCooldown)
			{
				// Unity's integer Random.Range leaves out its maximum, so the threshold is spins
				// plus MIN up to MAX-1.
				NumAdvisors = Statistics.get_num_gacha_spins() + UnityEngine.Random.Range(ABVariables.COUPON_ADVISORS_MIN.Value, ABVariables.COUPON_ADVISORS_MAX.Value);
			}
		}
	}

	private static void on_product_purchase_listener(ProductBase product, ProductSource source)
	{
		if (!(product is ProductIAP))
		{
			return;
		}
		if (IsAvailable)
		{
			// While a coupon is active, an IAP purchase is only checked against it and never
			// starts a new one; the as-cast passes null for other IAP types, and consume_coupon
			// ignores null.
			consume_coupon(product as ProductIAPCurrencyPremium);
		}
		else if (RemainingIAP <= 0 || (NumCouponsOffered == 0 && ABVariables.COUPON_IAP_FIRST_PURCHASE.Value))
		{
			select_coupon(CouponSource.IAP);
		}
		else if (SaveSystem.has_key(SAVE_KEY_TIME_COOLDOWN) && !SaveSystem.has_key(SAVE_KEY_NUM_IAP) && !IsOnCooldown)
		{
			NumIAP = ProductManager.num_purchases<ProductIAPCurrencyPremium>() + UnityEngine.Random.Range(ABVariables.COUPON_IAP_MIN.Value, ABVariables.COUPON_IAP_MAX.Value);
		}
		// Runs after the branches above, so this purchase's own checks still saw the previous
		// Cooldown.
		Cooldown = System.Math.Max(Cooldown, Main.CurrentTime + ABVariables.COUPON_IAP_COOLDOWN.Value);
	}

	private static void on_reward_claim_listener(RewardBase reward)
	{
		if (RemainingRewardCrates <= 0)
		{
			select_coupon(CouponSource.RewardCrate);
		}
		else if (!SaveSystem.has_key(SAVE_KEY_NUM_REWARD_CRATE) && !IsOnCooldown)
		{
			NumRewardCrates = Statistics.NumRewardCrates + UnityEngine.Random.Range(ABVariables.COUPON_REWARD_CRATES_MIN.Value, ABVariables.COUPON_REWARD_CRATES_MAX.Value);
		}
	}

	/// <summary>
	/// Weighted pool for select_coupon, with one entry per coupon type.
	/// </summary>
	private static CouponWeight[] s_coupon_weights = new CouponWeight[2]
	{
		new CouponWeight
		{
			CouponType = CouponType.BOGO
		},
		new CouponWeight
		{
			CouponType = CouponType.Discount
		}
	};

	private class CouponWeight : IWeightedObject
	{
		public CouponType CouponType { get; set; }

		public int Weight { get; private set; }

		/// <summary>
		/// A type switched off by its availability flag gets zero weight; otherwise its configured
		/// weight is used.
		/// </summary>
		public void cache_weight()
		{
			Weight = 0;
			if (CouponType == CouponType.BOGO)
			{
				Weight = (ABVariables.COUPON_AVAILABILITY_BOGO.Value ? ABVariables.COUPON_WEIGHT_BOGO.Value : 0);
			}
			else if (CouponType == CouponType.Discount)
			{
				Weight = (ABVariables.COUPON_AVAILABILITY_DISCOUNT.Value ? ABVariables.COUPON_WEIGHT_DISCOUNT.Value : 0);
			}
		}
	}
}
