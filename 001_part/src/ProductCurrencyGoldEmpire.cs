/*
 * Prices and sizes the Gold Empire currency products. The soft-currency variant's amount grows
 * linearly and its price grows geometrically with the number of earlier purchases in the active
 * lineage's soft currency. Those counts are saved per soft currency and incremented in
 * finalize_purchase. The premium variants give the summed soft amount of every unlocked lineage
 * times a configured multiplier. refresh rebuilds Delta and m_price from these figures.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductCurrencyGoldEmpire : ProductStandardPlayerResource
{
	/// <summary>
	/// Counts are kept per soft currency, so any lineages mapped to the same currency share one
	/// count; a currency missing here throws on lookup.
	/// </summary>
	private static readonly Dictionary<PlayerResourceType, string> SAVE_KEY_NUM_SOFT_PURCHASES = new Dictionary<PlayerResourceType, string>
	{
		{
			PlayerResourceType.CurrencySoftA,
			"ProductCurrencyGoldEmpire::NumSoftPurchasesA"
		},
		{
			PlayerResourceType.CurrencySoftB,
			"ProductCurrencyGoldEmpire::NumSoftPurchasesB"
		},
		{
			PlayerResourceType.CurrencySoftC,
			"ProductCurrencyGoldEmpire::NumSoftPurchasesC"
		}
	};

	public static int get_num_purchases(LineageType lineage_type)
	{
		PlayerResourceType soft_resource_type = KingdomManager.CURRENCY_SOFT[lineage_type];
		return SaveSystem.get_int(SAVE_KEY_NUM_SOFT_PURCHASES[soft_resource_type]);
	}

	public static double get_variant_premium_amount(Variant variant)
	{
		// Index 0 of the multiplier array applies to PremiumOne; every other variant uses index 1.
		double num = ((variant != Variant.GoldEmpirePremiumOne) ? ABVariables.GOLD_EMPIRE_PRODUCT_PREMIUM_AMOUNT_MULTIPLIER[1].Value : ABVariables.GOLD_EMPIRE_PRODUCT_PREMIUM_AMOUNT_MULTIPLIER[0].Value);
		return get_variant_soft_amount() * (double)num;
	}

	public static double get_variant_soft_amount()
	{
		double num = 0.0;
		// Starts at index 1, so the first LINEAGE_TYPE entry is never summed.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineageType = EnumList.LINEAGE_TYPE[i];
			if (KingdomManager.is_lineage_unlocked(lineageType))
			{
				num += get_variant_soft_amount(lineageType);
			}
		}
		return num;
	}

	public static double get_variant_soft_amount(LineageType lineage_type)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return 0.0;
		}
		double @double = GameHelperTycoon.get_double(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_AMOUNT_BASE, lineage_type);
		double @float = GameHelperTycoon.get_float(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_AMOUNT_MULTIPLIER, lineage_type);
		int num_purchases = get_num_purchases(lineage_type);
		// Linear growth: base 50, step 10 and 3 earlier purchases give 80.
		return @double + @float * (double)num_purchases;
	}

	public static double get_variant_soft_price(LineageType lineage_type, out bool is_affected_by_advisor_perk)
	{
		is_affected_by_advisor_perk = false;
		double @double = GameHelperTycoon.get_double(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE, lineage_type);
		double @float = GameHelperTycoon.get_float(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_PRICE_MULTIPLIER, lineage_type);
		int num_purchases = get_num_purchases(lineage_type);
		// Geometric growth: base 100, multiplier 1.5 and 2 purchases give 225. An advisor perk of
		// 0.8 lowers that to 180, and the result is rounded up.
		@double *= System.Math.Pow(@float, num_purchases);
		double total_value = AdvisorManager.get_total_value(PerkType.GoldEmpireProductPrice, KingdomManager.ActiveLineage);
		// Only perk values strictly between 0 and 1 count as a discount.
		if (total_value > 0.0 && total_value < 1.0)
		{
			@double *= total_value;
			is_affected_by_advisor_perk = true;
		}
		return System.Math.Ceiling(@double);
	}

	public override void refresh()
	{
		bool isAffectedByAdvisorPerk = (IsAffectedByAdvisorPerk = false);
		double amount = 0.0;
		// Variants not listed keep their current price and premium currency, with an amount of 0.
		double amount2 = m_price.Amount;
		PlayerResourceType playerResourceType = PlayerResourceType.CurrencyPremium;
		switch (ProductVariant)
		{
		case Variant.GoldEmpireSoft:
			amount = get_variant_soft_amount(KingdomManager.ActiveLineage);
			amount2 = get_variant_soft_price(KingdomManager.ActiveLineage, out isAffectedByAdvisorPerk);
			playerResourceType = KingdomManager.ActiveCurrencySoft;
			break;
		case Variant.GoldEmpirePremiumOne:
			amount = get_variant_premium_amount(Variant.GoldEmpirePremiumOne);
			amount2 = ABVariables.GOLD_EMPIRE_PRODUCT_PREMIUM_PRICE_ONE.Value;
			break;
		case Variant.GoldEmpirePremiumTwo:
			amount = get_variant_premium_amount(Variant.GoldEmpirePremiumTwo);
			amount2 = ABVariables.GOLD_EMPIRE_PRODUCT_PREMIUM_PRICE_TWO.Value;
			break;
		}
		IsAffectedByAdvisorPerk = isAffectedByAdvisorPerk;
		// Both sides are rounded up to whole units.
		Delta = new PlayerResourceDelta(PlayerResourceType.CurrencyGoldEmpire, System.Math.Ceiling(amount));
		m_price = new PlayerResourceDelta(playerResourceType, System.Math.Ceiling(amount2));
		localize_strings();
	}

	public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
	{
		base.finalize_purchase(source, is_gift);
		// Done after the base purchase, so the higher amount and price only show on the next
		// refresh.
		if (ProductVariant == Variant.GoldEmpireSoft)
		{
			PlayerResourceType key = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
			int num = SaveSystem.get_int(SAVE_KEY_NUM_SOFT_PURCHASES[key]);
			SaveSystem.set_int(SAVE_KEY_NUM_SOFT_PURCHASES[key], num + 1);
		}
	}

	public override void localize_strings()
	{
		base.localize_strings();
		m_display_name_localized = Localization.Format("DISPLAY_NAME_PRODUCT_CURRENCY_GOLD_EMPIRE", Delta.Amount);
	}
}
