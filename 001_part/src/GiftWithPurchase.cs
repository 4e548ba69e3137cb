/*
 * Bundles extra rewards with a product purchase: fixed resource amounts, other shop products and
 * advisors, all granted when the owning product is bought. setup resolves the configured product
 * variants and advisor ids into product instances, swaps festival currencies for the active
 * festival currency, and collects the distinct resource types to display. fetch_player_resources
 * dereferences PlayerResourceTypes, and get_amount, appraise and activate go through it or its
 * data, so setup has to run first. activate grants the lineage-filtered amounts and finalizes each
 * bundled product as a gift; ProductBase.finalize_purchase calls it for every GiftWithPurchase
 * component on the product's GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

//=================================================================================================
public class GiftWithPurchase : MonoBehaviour {

	//=================================================================================================
	// Serialized
	[SerializeField] GiftWithPurchaseType m_gift_with_purchase_type;
	/// <summary>
	/// Fixed resource grants. setup rewrites festival entries in place, add_amount appends to the
	/// list and clear empties it.
	/// </summary>
	[SerializeField] List<PlayerResourceDelta> m_resources = new System.Collections.Generic.List<PlayerResourceDelta>();
	/// <summary>
	/// Resolved through ProductManager.get_product in setup; any variant that resolves to null
	/// makes setup return false.
	/// </summary>
	[SerializeField] List<ProductShop.ProductVariantShop> m_product_variants = new System.Collections.Generic.List<ProductShop.ProductVariantShop>();
	/// <summary>
	/// Each id becomes a ProductShopAdvisor, unless m_products already holds one for that advisor.
	/// </summary>
	[SerializeField] List<string> m_advisor_ids = new System.Collections.Generic.List<string>();

	//=================================================================================================
	// Properties
	public List<PlayerResourceType> PlayerResourceTypes { get; private set; }
	/// <summary>
	/// Counts the products, plus each resource type that no currency product of the same kind
	/// already represents; set only by setup.
	/// </summary>
	public int NumItems { get; private set; }
	public GiftWithPurchaseType GiftWithPurchaseType { get { return m_gift_with_purchase_type; } }
	public List<ProductShop> Products { get { return m_products; } }

	//-------------------------------------------------------------------------------------------------
	public bool IsValid {
		// A Sale gift counts only while CurrencyPremiumSale.IsAvailable; any other type is valid
		// unless it is Invalid. When this is false, get_amount and appraise return 0 and activate
		// does nothing.
		get {
			if(m_gift_with_purchase_type == GiftWithPurchaseType.Sale) {
				return CurrencyPremiumSale.IsAvailable;
			}
			else {
				return m_gift_with_purchase_type != GiftWithPurchaseType.Invalid;
			}
		}
	}
	
	//=================================================================================================
	private List<ProductShop> m_products = new System.Collections.Generic.List<ProductShop>(3);

	//=================================================================================================
	public bool setup() {
		// Returns false at the first unresolvable variant or advisor, leaving the lists partly
		// filled.
		PlayerResourceTypes = new System.Collections.Generic.List<PlayerResourceType>(3);
		
		bool has_prestige = false;
		bool has_soft = false;
		bool has_income_multiplier = false;
		
		for(int i = 0; i < m_product_variants.Count; i++) {
			ProductShop product = ProductManager.get_product(m_product_variants[i]);
			if(product == null) {
				return false;
			}
			
			// A currency product adds every non-Invalid type from its KingdomManager dictionary,
			// one per lineage, and sets a flag so NumItems does not count those types a second
			// time.
			if(product is ProductShopCurrencyPrestige) {
				add_unique_player_resource_type(KingdomManager.CURRENCY_PRESTIGE);
				has_prestige = true;
			}
			else if(product is ProductShopCurrencySoft) {
				add_unique_player_resource_type(KingdomManager.CURRENCY_SOFT);
				has_soft = true;
			}
			else if(product is ProductShopIncomeMultiplier) {
				add_unique_player_resource_type(KingdomManager.INCOME_MULTIPLIER);
				has_income_multiplier = true;
			}
			m_products.add_unique(product, false);
		}
		
		for(int i = 0; i < m_resources.Count; i++) {
			PlayerResourceType player_resource_type = m_resources[i].PlayerResourceType;
			if(player_resource_type == PlayerResourceType.Invalid) {
				continue;
			}
			
			// The generic festival type is replaced by the active festival currency, and the list
			// entry is rewritten so get_amount later matches it.
			if(PlayerResourceManager.is_currency_festival(player_resource_type)) {
				player_resource_type = FestivalManager.ActiveCurrencyFestival;
				m_resources[i] = new PlayerResourceDelta(player_resource_type, m_resources[i].Amount);
			}
			
			PlayerResourceTypes.add_unique(player_resource_type, false);
		}
		
		for(int i = 0; i < m_advisor_ids.Count; i++) {
			AdvisorBase advisor = AdvisorManager.get_advisor(m_advisor_ids[i]);
			if(advisor == null) {
				return false;
			}
			ProductShopAdvisor product = null;
			
			// Looks for an advisor product already bundled through m_product_variants; if several
			// match, the last one wins.
			for(int j = 0; j < m_products.Count; j++) {
				var p = m_products[j];
				
				if((p is ProductShopAdvisor) && ((p as ProductShopAdvisor).Advisor == advisor)) {
					product = p as ProductShopAdvisor;
				}
			}
			if(product == null) {
				// If none is found, a ProductShopAdvisor child is created under this GameObject
				// and bundled like any other product.
				product = NGUITools.AddChild<ProductShopAdvisor>(gameObject);
				product.set_advisor(advisor);
				m_products.add_unique(product, false);
			}
		}
		
		// Example: two products, one of them soft currency, with PlayerResourceTypes holding the
		// soft types plus CurrencyPremium. The soft types are skipped because has_soft is set, so
		// NumItems is 2 + 1 = 3.
		NumItems = m_products.Count;
		for(int i = 0; i < PlayerResourceTypes.Count; i++) {
			var player_resource_type = PlayerResourceTypes[i];
			if(PlayerResourceManager.is_currency_prestige(player_resource_type) && has_prestige ||
				PlayerResourceManager.is_currency_soft(player_resource_type) && has_soft ||
				PlayerResourceManager.is_income_multiplier(player_resource_type) && has_income_multiplier) {
				continue;
			}
			NumItems++;
		}
		
		return true;
	}

	//-------------------------------------------------------------------------------------------------
	public void clear() {
		// The configured variant and advisor lists are kept, so a later setup can rebuild the
		// products from them.
		PlayerResourceTypes.Clear();
		m_resources.Clear();
		m_products.Clear();
	}

	//-------------------------------------------------------------------------------------------------
	public void add_amount(PlayerResourceType player_resource_type, double amount) {
		// Ignores invalid types and zero amounts, and does nothing before setup has created
		// PlayerResourceTypes.
		if((player_resource_type == PlayerResourceType.Invalid) || (amount == 0.0d) || (PlayerResourceTypes == null)) {
			return;
		}
		
		m_resources.Add(new PlayerResourceDelta(player_resource_type, amount));
		PlayerResourceTypes.add_unique(player_resource_type, false);
	}

	//-------------------------------------------------------------------------------------------------
	public double get_amount(PlayerResourceType player_resource_type, bool include_vip = true) {
		if(!IsValid) {
			return 0.0d;
		}

		// Sums every delta of this type; duplicate entries add up.
		double amount = 0.0d;
		foreach(var resource in m_resources) {
			if(resource.PlayerResourceType == player_resource_type) {
				amount += resource.Amount;
			}
		}

		// Gold Empire returns early: the summed deltas are scaled by the soft amount per variant
		// and rounded up. Product amounts and the VIP bonus are not applied.
		if(player_resource_type == PlayerResourceType.CurrencyGoldEmpire) {
			return System.Math.Ceiling(ProductCurrencyGoldEmpire.get_variant_soft_amount() * amount);
		}

		// Adds the amount of each bundled currency or income-multiplier product whose category
		// matches the requested type.
		for(int i = 0; i < m_products.Count; i++) {
			var product = m_products[i];
			if(PlayerResourceManager.is_currency_soft(player_resource_type) && (product is ProductShopCurrencySoft)) {
				amount += (product as ProductShopCurrencySoft).Amount;
			}
			else if(PlayerResourceManager.is_currency_prestige(player_resource_type) && (product is ProductShopCurrencyPrestige)) {
				amount += (product as ProductShopCurrencyPrestige).Amount;
			}
			else if(PlayerResourceManager.is_income_multiplier(player_resource_type) && (product is ProductShopIncomeMultiplier)) {
				amount += (product as ProductShopIncomeMultiplier).Amount;
			}
		}

		// The VIP bonus scales the total, e.g. 100 with a coefficient of 0.25 gives 125. Passing
		// include_vip false skips it.
		if(player_resource_type == PlayerResourceType.CurrencyPremium && include_vip) {
			amount += VIPManager.CoefficientCurrencyPremium * amount;
		}

		// Rounds up, e.g. 12.2 becomes 13.
		return System.Math.Ceiling(amount);
	}

	//-------------------------------------------------------------------------------------------------
	public List<PlayerResourceDelta> fetch_player_resources() {
		// Skips types that belong to a lineage other than the active one, keeps types with no
		// lineage, and drops amounts that are not positive.
		var player_resources = new List<PlayerResourceDelta>(PlayerResourceTypes.Count);
		for(int i = 0; i < PlayerResourceTypes.Count; i++) {
			var player_resource_type = PlayerResourceTypes[i];
			var lineage_type = KingdomManager.get_lineage_type(player_resource_type);
			if(lineage_type != LineageType.Invalid && lineage_type != KingdomManager.ActiveLineage) {
				continue;
			}
			
			double amount = get_amount(player_resource_type);
			if(amount > 0.0d) {
				player_resources.Add(new PlayerResourceDelta(player_resource_type, amount));
			}
		}
		return player_resources;
	}

	//-------------------------------------------------------------------------------------------------
	public double appraise() {
		// Values the gift by its premium-currency worth: premium amounts, VIP bonus included, plus
		// the premium prices of bundled products, each multiplied by the price per premium unit.
		// Example: 50 premium at 0.02 gives 1.0.
		if(!IsValid) {
			return 0.0d;
		}
		
		double appraisal = 0.0d;
		double price_per_currency_premium = ProductManager.calculate_price_per_currency_premium();

		var player_resources = fetch_player_resources();
		for(int i = 0; i < player_resources.Count; i++) {
			var player_resource = player_resources[i];

			if(player_resource.PlayerResourceType == PlayerResourceType.CurrencyPremium) {
				appraisal += player_resource.Amount * price_per_currency_premium;
			}
		}

		for(int i = 0; i < m_products.Count; i++) {
			var product = m_products[i];
			
			if(product.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium) {
				appraisal += product.Price.Amount * price_per_currency_premium;
			}
		}

		return appraisal;
	}

	//-------------------------------------------------------------------------------------------------
	public void activate(ProductSource source) {
		// Grants the resources under the mapped source, then finalizes each product with is_gift
		// true. Their purchase counters and purchase event are skipped, but their own gifts still
		// activate.
		if(!IsValid) {
			return;
		}
		
		PlayerResourceManager.add_amount(fetch_player_resources(), ProductBase.transpose_source(source));
		for(int i = 0; i < m_products.Count; i++) {
			var product = m_products[i];
			product.finalize_purchase(source, true);
		}
	}

	// Helpers
	private void add_unique_player_resource_type(Dictionary<LineageType, PlayerResourceType> dictionary) {
		// Takes a lineage-to-type dictionary and adds each non-Invalid value once.
		foreach(var kvp in dictionary) {
			if(kvp.Value != PlayerResourceType.Invalid) {
				PlayerResourceTypes.add_unique(kvp.Value, false);
			}
		}
	}
}
