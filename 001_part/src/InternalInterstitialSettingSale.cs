/*
 * Sale setting: an IAP-channel sale cannot show while its premium-currency variants total zero
 * weight. Otherwise base CanShow applies. cache_values writes a random product from the variants
 * into the static InternalInterstitialSale.Product, which holds only the latest pick.
 */
using UnityEngine;

public class InternalInterstitialSettingSale : InternalInterstitialSetting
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
        InternalInterstitialSale.Product = ProductManager.get_random_interstitial_product(m_product_variants);
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSettingSale settings = new InternalInterstitialSettingSale();

        Unit.test(InternalInterstitialSale.Product == null);

        settings.cache_values();
        // A null variant array is expected to produce a null product rather than an exception.
        Unit.test(InternalInterstitialSale.Product == null);

        settings.m_product_variants = new ProductIAPCurrencyPremium.Variant[1]
        {
            ProductIAPCurrencyPremium.Variant.DiscountThree,
        };

        settings.cache_values();
        Unit.test(InternalInterstitialSale.Product.ProductVariant == ProductIAPCurrencyPremium.Variant.DiscountThree);

        // Leaves the static slot null so later tests see a clean start.
        InternalInterstitialSale.Product = null;

        return true;
    }

    #endregion
}
