/*
 * A shop product that spins the advisor gacha at bronze, silver or gold tier. update_price picks
 * the cost: a tier token if the player holds one, otherwise one soft currency for bronze,
 * otherwise a premium price from AB variables, which an advisor perk can reduce. A bronze spin
 * paid in soft currency is time based: a save key per soft currency stores when the next spin
 * becomes available. finalize_purchase refunds the price if the award fails, and for time-based
 * spins refunds it and starts the cooldown.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

//=================================================================================================
public class ProductAdvisorGachaSpin : ProductStandard {

	//-------------------------------------------------------------------------------------------------
	public static readonly Dictionary<TierType, PlayerResourceType> TOKEN_TYPE = new Dictionary<TierType, PlayerResourceType>() {
		{ TierType.Bronze, PlayerResourceType.TokenGachaBronze },
		{ TierType.Silver, PlayerResourceType.TokenGachaSilver },
		{ TierType.Gold, PlayerResourceType.TokenGachaGold }
	};

	//-------------------------------------------------------------------------------------------------
	public static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_TIME_AVAIALABLE = new Dictionary<PlayerResourceType, string>() {
		{ PlayerResourceType.CurrencySoftA, "ProductAdvisorGachaSpin::TimeAvailableA" },
		{ PlayerResourceType.CurrencySoftB, "ProductAdvisorGachaSpin::TimeAvailableB" },
		{ PlayerResourceType.CurrencySoftC, "ProductAdvisorGachaSpin::TimeAvailableC" },
	};

	//=================================================================================================
	// Serialized
	[SerializeField] TierType m_tier_type = TierType.Invalid;

	//=================================================================================================
	// Properties
	public override LineageType LineageType { get { return KingdomManager.ActiveLineage; } }
	/// <summary>
	/// True only for bronze when the current price is a soft currency, so a bronze spin paid with a
	/// token is not time based.
	/// </summary>
	public bool IsTimeBased { get { return (TierType == TierType.Bronze) && PlayerResourceManager.is_currency_soft(Price.PlayerResourceType); } }
	/// <summary>
	/// Negative once the spin is available again; 0 when the spin is not time based.
	/// </summary>
	public double SecondsRemaining { get { return IsTimeBased ? (TimeAvailable - Main.CurrentTime) : 0.0; } }
	public TierType TierType { get { return m_tier_type; } }
	public double TimeAvailable {
		// The key is chosen by the active soft currency, so each soft currency keeps its own
		// cooldown.
		get { return IsTimeBased ? SaveSystem.get_double(SAVE_KEY_TIME_AVAIALABLE[KingdomManager.ActiveCurrencySoft]) : 0.0; }
		private set { if(IsTimeBased) SaveSystem.set_double(SAVE_KEY_TIME_AVAIALABLE[KingdomManager.ActiveCurrencySoft], value); }
	}

	//-------------------------------------------------------------------------------------------------
	public static double get_seconds_remaining(PlayerResourceType player_resource_type) {
		if(!SAVE_KEY_TIME_AVAIALABLE.ContainsKey(player_resource_type)) {
			// A type with no cooldown key reports one year, 31,536,000 seconds.
			return (365.0d * 24.0d * 60.0d * 60);
		}
		return (SaveSystem.get_double(SAVE_KEY_TIME_AVAIALABLE[player_resource_type]) - Main.CurrentTime);
	}

	//-------------------------------------------------------------------------------------------------
	public override void setup() {
		base.setup();
		
		// A stored availability more than a day ahead is pulled back to Main.Midnight, unless the
		// player is flagged as a time cheater.
		if((SecondsRemaining > (24.0d * 60.0d * 60.0d)) && !Main.IsTimeCheater) {
			TimeAvailable = Main.Midnight;
		}
		// Any tier other than bronze, silver or gold falls back to bronze.
		clamp_tier_type();
	}

	//-------------------------------------------------------------------------------------------------
	public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false) {
		// Nothing happens when finalize_purchase_price returns false.
		if(!finalize_purchase_price(source, is_gift, is_video_purchase)) {
			return;
		}

		var failed = false;
		// An exception from the award counts as a failed spin.
		try {
			AdvisorGacha.award_advisor(KingdomManager.ActiveLineage, m_tier_type);
		}
		catch(Exception) {
			failed = true;
		}

		if(failed || (AdvisorGacha.SelectedAdvisor == null)) {
			// On failure the price is returned under the mapped source, and no purchase is
			// recorded.
			PlayerResourceManager.add_amount(Price, ProductBase.transpose_source(source));
			return;
		}

		// Time-based spins are free but rate limited. The price is given back and the cooldown
		// starts, e.g. at time 1000 with a cooldown of 3600 the spin opens at 4600.
		if(IsTimeBased) {
			PlayerResourceManager.add_amount(Price, PlayerResourceSource.ProductGacha);
			TimeAvailable = Main.CurrentTime + (double)ABVariables.ADVISOR_GACHA_TIME_SPIN_COOLDOWN.Value;
		}
		// Records the purchase and activates gifts; is_video_purchase is not passed on.
		base.finalize_purchase(source, is_gift);
	}

	//-------------------------------------------------------------------------------------------------
	public override string get_variant() {
		return EnumCache.TIER_TYPE[TierType];
	}

	//-------------------------------------------------------------------------------------------------
	public void update_price() {
		// Cleared first, so the flag reflects only this computation.
		IsAffectedByAdvisorPerk = false;

		// Holding a tier token always takes priority over any currency price.
		if(PlayerResourceManager.has_amount(TOKEN_TYPE[TierType], 1.0d)) {
			m_price = new PlayerResourceDelta(TOKEN_TYPE[TierType], 1.0d);
			return;
		}

		if(TierType == TierType.Bronze) {
			m_price = new PlayerResourceDelta(KingdomManager.ActiveCurrencySoft, 1.0d);
			return;
		}

		// Starts from the previous amount, which is kept if the tier matches neither case below.
		double price = m_price.Amount;

		if(AdvisorGachaSale.IsAvailable) {
			switch(TierType) {
				case TierType.Silver:	price = ABVariables.ADVISOR_GACHA_SALE_SPIN_PRICE_SILVER.Value;	break;
				case TierType.Gold:		price = ABVariables.ADVISOR_GACHA_SALE_SPIN_PRICE_GOLD.Value;		break;
			}

		} else {
			switch(TierType) {
				case TierType.Silver:	price = ABVariables.ADVISOR_SPIN_PRICE_SILVER.Value;	break;
				case TierType.Gold:		price = ABVariables.ADVISOR_SPIN_PRICE_GOLD.Value;		break;
			}
		}
		
		double perk_gacha_product_price = AdvisorManager.get_total_value(PerkType.GachaProductPrice, KingdomManager.ActiveLineage, KingdomType.Invalid, null, m_tier_type);
		// Applied only as a multiplier strictly between 0 and 1, e.g. 200 at 0.85 gives 170.
		if(perk_gacha_product_price > 0.0d && perk_gacha_product_price < 1.0d) {
			price *= perk_gacha_product_price;
			IsAffectedByAdvisorPerk = true;
		}

		// Premium prices are rounded up to whole units.
		m_price = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, System.Math.Ceiling(price));
	}

	// Helpers
	private void clamp_tier_type() {
		switch(m_tier_type) {
			case TierType.Bronze:
			case TierType.Silver:
			case TierType.Gold: {
				break;
			} default: {
				m_tier_type = TierType.Bronze;
				break;
			}
		}
	}
}
