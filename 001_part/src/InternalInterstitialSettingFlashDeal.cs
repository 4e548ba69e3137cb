/*
 * Flash-deal setting: when its channel is IAP it refuses to show if its premium-currency variants
 * add up to zero total weight. cache_values draws a random product from those variants into the
 * static InternalInterstitialFlashDeal.Product, which is shared by every flash-deal setting and
 * overwritten on each call.
 */
using UnityEngine;

public class InternalInterstitialSettingFlashDeal : InternalInterstitialSetting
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
        InternalInterstitialFlashDeal.Product = ProductManager.get_random_interstitial_product(m_product_variants);
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSettingFlashDeal settings = new InternalInterstitialSettingFlashDeal();

        // The static slot is shared across tests, so this check relies on earlier tests resetting
        // it to null.
        Unit.test(InternalInterstitialFlashDeal.Product == null);

        settings.cache_values();
        Unit.test(InternalInterstitialFlashDeal.Product == null);

        settings.m_product_variants = new ProductIAPCurrencyPremium.Variant[1]
        {
            ProductIAPCurrencyPremium.Variant.DiscountThree,
        };

        settings.cache_values();
        Unit.test(InternalInterstitialFlashDeal.Product.ProductVariant == ProductIAPCurrencyPremium.Variant.DiscountThree);

        // Clears the shared static so later runs again start from null.
        InternalInterstitialFlashDeal.Product = null;

        return true;
    }

    #endregion
}
