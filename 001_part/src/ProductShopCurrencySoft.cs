/*
 * Sells a bundle of soft currency worth m_days days of the player's maximum income per second
 * without timed bonuses. It is paid in premium currency, or with one token when the bundle is a
 * one-day one and the player holds a token. Price and Amount are computed on every read, so both
 * follow the current income and token count. The text keys follow the active kingdom's soft
 * currency: B and C have their own keys, and any other type uses the A key.
 */
using UnityEngine;

public class ProductShopCurrencySoft : ProductShop
{

    [SerializeField] private int m_days;

    public ProductShopCurrencySoft() { }

    public override PlayerResourceDelta Price
    {
        get
        {
            // For the one-day bundle a held token comes before premium currency as the price.
            if (m_days == 1 && PlayerResourceManager.has_amount(PRICE_TOKEN))
                return PRICE_TOKEN;

            var price = 0;
            // CurrencySoftOne maps to index 0 and CurrencySoftTwo to 1; an index outside the
            // ABVariables list leaves the price at 0.
            var index = ProductVariant - ProductVariantShop.CurrencySoftOne;
            if (ListExtensions.is_index_valid(ABVariables.SHOP_CURRENCY_SOFT_PRICE, index))
                price = ABVariables.SHOP_CURRENCY_SOFT_PRICE[index].Value;

            return new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, price);
        }
    }

    private static readonly PlayerResourceDelta PRICE_TOKEN = new PlayerResourceDelta(PlayerResourceType.TokenProductCurrencySoft, 1);

    public override string ConfirmDescription00
    {
        get
        {
            var days = Localization.Format(m_days == 1 ? "LABEL_DAY" : "LABEL_DAY_PLURAL", m_days);
            var currency = "DESCRIPTION_CONFIRM_PURCHASE_CURRENCY_SOFT_A";
            switch (PlayerResourceType)
            {
                case PlayerResourceType.CurrencySoftB:
                    currency = "DESCRIPTION_CONFIRM_PURCHASE_CURRENCY_SOFT_B";
                    break;
                case PlayerResourceType.CurrencySoftC:
                    currency = "DESCRIPTION_CONFIRM_PURCHASE_CURRENCY_SOFT_C";
                    break;
            }

            return Localization.Format(currency, days, StringDefinitions.build_string(Price));
        }
    }

    public override string ConfirmDescription01
    {
        get
        {
            var currency = StringDefinitions.build_string(PlayerResourceType, Amount);
            return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_DAYS_CURRENCY_SOFT", currency);
        }
    }

    public override double Amount
    {
        // Example: 5 per second for 2 days gives 5 × 2 × 86400 = 864000.
        get { return BuildingManager.MaxIncomePerSecondNoTimedBonus * m_days * 86400d; }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return KingdomManager.ActiveCurrencySoft; }
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase))
            return;

        // Gifts add nothing here; for them only base.finalize_purchase runs after the price step.
        if (!is_gift)
            PlayerResourceManager.add_amount(PlayerResourceType, Amount, transpose_source(source));

        base.finalize_purchase(source, is_gift, false);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        var day_string = Localization.Format(m_days == 1 ? "LABEL_DAY" : "LABEL_DAY_PLURAL", m_days);
        var currency = "DISPLAY_NAME_PRODUCT_CURRENCY_SOFT_A";
        switch (PlayerResourceType)
        {
            case PlayerResourceType.CurrencySoftB:
                currency = "DISPLAY_NAME_PRODUCT_CURRENCY_SOFT_B";
                break;
            case PlayerResourceType.CurrencySoftC:
                currency = "DISPLAY_NAME_PRODUCT_CURRENCY_SOFT_C";
                break;
        }
        m_display_name_localized = Localization.Format(currency, day_string);

        // Uses the display name just built, so this line must stay after it.
        m_confirm_title = Localization.Format("TITLE_CONFIRM_PURCHASE", m_display_name_localized);
    }

}
