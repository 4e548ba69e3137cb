/*
 * Token-gacha setting that can be fed from three product sources: premium-currency IAP variants,
 * shop variants or video variants. cache_values writes one product into the static
 * InternalInterstitialTokenGacha.Product, taking the first non-empty source in that order. When
 * the channel is IAP, CanShow only checks the IAP list's total weight; the shop and video lists
 * play no part in it.
 */
using UnityEngine;

public class InternalInterstitialSettingTokenGacha : InternalInterstitialSetting
{
    [SerializeField] private ProductIAPCurrencyPremium.Variant[] m_product_iap_variants;
    [SerializeField] private ProductShop.ProductVariantShop[] m_product_shop_variants;
    [SerializeField] private ProductVideo.Variant[] m_product_video_variants;

    public override bool CanShow
    {
        get
        {
            // Only the IAP variants are weighed here, so an IAP-channel setting with zero IAP
            // weight is hidden even if shop or video variants are set.
            if (RevenueChannel == RevenueChannel.IAP && ProductManager.get_total_weight(m_product_iap_variants) == 0)
                return false;

            return base.CanShow;
        }
    }

    #region Methods

    public override void cache_values()
    {
        // Priority is IAP, then shop, then video, e.g. with video and shop both set the shop
        // product wins, as the tests step through. If all three are empty, Product keeps whatever
        // an earlier call stored.
        if (!m_product_iap_variants.is_null_or_empty())
            InternalInterstitialTokenGacha.Product = ProductManager.get_random_interstitial_product(m_product_iap_variants);
        else if (!m_product_shop_variants.is_null_or_empty())
            InternalInterstitialTokenGacha.Product = ProductManager.get_product(m_product_shop_variants.get_random_entry());
        else if (!m_product_video_variants.is_null_or_empty())
            InternalInterstitialTokenGacha.Product = ProductManager.get_product(m_product_video_variants.get_random_entry());
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSettingTokenGacha settings = new InternalInterstitialSettingTokenGacha();

        Unit.test(InternalInterstitialTokenGacha.Product == null);

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product == null);

        settings.m_product_video_variants = new ProductVideo.Variant[1]
        {
            ProductVideo.Variant.InternalInterstitialGachaOne
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product.Variant == ProductVideo.Variant.InternalInterstitialGachaOne.ToString());

        // Setting shop variants while video variants are still present checks that the shop source
        // takes precedence.
        settings.m_product_shop_variants = new ProductShop.ProductVariantShop[1]
        {
            ProductShop.ProductVariantShop.AdvisorFive
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product.Variant == ProductShop.ProductVariantShop.AdvisorFive.ToString());

        settings.m_product_iap_variants = new ProductIAPCurrencyPremium.Variant[1]
        {
            ProductIAPCurrencyPremium.Variant.DiscountEight
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product.Variant == ProductIAPCurrencyPremium.Variant.DiscountEight.ToString());

        // Clears the shared static for later tests.
        InternalInterstitialTokenGacha.Product = null;

        return true;
    }

    #endregion
}
