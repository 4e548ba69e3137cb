/*
 * Gacha setting: with the IAP channel it is blocked whenever its premium-currency variants have
 * zero total weight. Otherwise the base checks decide. cache_values stores a randomly drawn
 * product from those variants in the static InternalInterstitialGacha.Product, a single slot that
 * each call replaces.
 */
using UnityEngine;

public class InternalInterstitialSettingGacha : InternalInterstitialSetting
{
    [SerializeField] private ProductIAPCurrencyPremium.Variant[] m_product_variants;

    public override bool CanShow
    {
        get
        {
            if (RevenueChannel == RevenueChannel.IAP && ProductManager.get_total_weight(m_product_variants) == 0)
                return false;

            return base.CanShow;
        }
    }

    #region Methods

    public override void cache_values()
    {
        InternalInterstitialGacha.Product = ProductManager.get_random_interstitial_product(m_product_variants);
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSettingGacha settings = new InternalInterstitialSettingGacha();

        Unit.test(InternalInterstitialGacha.Product == null);

        settings.cache_values();
        // With no variants configured, the drawn product is expected to be null.
        Unit.test(InternalInterstitialGacha.Product == null);

        settings.m_product_variants = new ProductIAPCurrencyPremium.Variant[1]
        {
            ProductIAPCurrencyPremium.Variant.DiscountThree,
        };

        settings.cache_values();
        Unit.test(InternalInterstitialGacha.Product.ProductVariant == ProductIAPCurrencyPremium.Variant.DiscountThree);

        // Resets the shared static so the first assertion holds the next time.
        InternalInterstitialGacha.Product = null;

        return true;
    }

    #endregion
}
