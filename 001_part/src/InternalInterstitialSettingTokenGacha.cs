using UnityEngine;

/// <summary>
/// Token gacha option whose product may come from IAP, shop or video variants, in that priority.
/// </summary>
public class InternalInterstitialSettingTokenGacha : InternalInterstitialSetting
{
    [SerializeField] private ProductIAPCurrencyPremium.eType[] m_product_iap_variants;
    [SerializeField] private ProductShop.eType[] m_product_shop_variants;
    [SerializeField] private ProductVideo.eType[] m_product_video_variants;

    public override bool CanShow
    {
        get
        {
            // Only the IAP list is weight-checked; shop and video variants never block showing.
            if (RevenueChannel == RevenueChannel.IAP && ProductManager.get_total_weight(m_product_iap_variants) == 0)
                return false;

            return base.CanShow;
        }
    }

    #region Methods

    public override void cache_values()
    {
        // The first non-empty list wins, so setting IAP variants overrides shop and video ones, as
        // the test shows. If all lists are empty, the previous Product is left unchanged.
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

        settings.m_product_video_variants = new ProductVideo.eType[1]
        {
            ProductVideo.eType.InternalInterstitialGachaOne
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product.Variant == ProductVideo.eType.InternalInterstitialGachaOne.ToString());

        settings.m_product_shop_variants = new ProductShop.eType[1]
        {
            ProductShop.eType.AdvisorFive
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product.Variant == ProductShop.eType.AdvisorFive.ToString());

        settings.m_product_iap_variants = new ProductIAPCurrencyPremium.eType[1]
        {
            ProductIAPCurrencyPremium.eType.DiscountEight
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGacha.Product.Variant == ProductIAPCurrencyPremium.eType.DiscountEight.ToString());

        InternalInterstitialTokenGacha.Product = null;

        return true;
    }

    #endregion
}
