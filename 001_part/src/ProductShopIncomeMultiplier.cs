/*
 * Sells a permanent increase of m_amount to the active kingdom's income multiplier resource for
 * premium currency. It is offered only while the ABVariables temporary-multiplier flag is off, and
 * only for the variants IncomeMultiplierOne and IncomeMultiplierTwo. The price comes from
 * SHOP_GLOBAL_PROFIT_PRICE at the variant's offset, and a purchase adds m_amount to the resource
 * unless it is a gift.
 */
using UnityEngine;

public class ProductShopIncomeMultiplier : ProductShop
{

    [SerializeField] private double m_amount;

    public ProductShopIncomeMultiplier() { }

    public override bool IsAvailable
    {
        get
        {
            // This replaces the base rule, so the base availability flag plays no part here.
            if (ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value)
                return false;

            switch (ProductVariant)
            {
                case ProductVariantShop.IncomeMultiplierOne:
                case ProductVariantShop.IncomeMultiplierTwo:
                    return true;
                default:
                    return false;
            }
        }
    }

    public override double Amount
    {
        get { return m_amount; }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return KingdomManager.ActiveIncomeMultipler; }
    }

    public override PlayerResourceDelta Price
    {
        get
        {
            var price = 0;
            // IncomeMultiplierTwo gives index 1; an index outside the list leaves the price at 0.
            var index = ProductVariant - ProductVariantShop.IncomeMultiplierOne;
            if (ListExtensions.is_index_valid(ABVariables.SHOP_GLOBAL_PROFIT_PRICE, index))
                price = ABVariables.SHOP_GLOBAL_PROFIT_PRICE[index].Value;
            return new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, price);
        }
    }

    public override string ConfirmDescription00
    {
        get
        {
            var income_multiplier = StringDefinitions.build_string(PlayerResourceType, m_amount);
            return Localization.Format(StringDefinitions.build_key("DESCRIPTION_CONFIRM_PURCHASE_INCOME_MULTIPLIER_00", KingdomManager.ActiveLineage),
                income_multiplier, StringDefinitions.build_string(Price));
        }
    }

    public override string ConfirmDescription01
    {
        get
        {
            var score_current = PlayerResourceManager.get_amount(PlayerResourceType);
            // The current value counts only when above 1, so 3 current plus 2 offered shows 5,
            // while a current value of 1 shows just 2.
            var score_offer = m_amount + (score_current > 1 ? score_current : 0);
            var income_multiplier = StringDefinitions.build_string(PlayerResourceType, score_offer);
            return Localization.Format(StringDefinitions.build_key("DESCRIPTION_CONFIRM_PURCHASE_INCOME_MULTIPLIER_01", KingdomManager.ActiveLineage), income_multiplier);
        }
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase))
            return;

        // Gifts pay and add nothing here; only the base step runs for them.
        if (!is_gift)
            PlayerResourceManager.add_amount(PlayerResourceType, m_amount, transpose_source(source));

        base.finalize_purchase(source, is_gift, false);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        // Keys are built per lineage, so each kingdom line gets its own wording.
        m_display_name_localized = Localization.Format(StringDefinitions.build_key("DISPLAY_NAME_PRODUCT_INCOME_MULTIPLIER", KingdomManager.ActiveLineage), m_amount);
        m_confirm_title = Localization.Format(StringDefinitions.build_key("TITLE_CONFIRM_PRODUCT_INCOME_MULTIPLIER", KingdomManager.ActiveLineage), m_amount);
    }

}
