/*
 * Gold token-gacha setting with two product sources: premium-currency IAP variants first, then
 * shop variants. cache_values stores the chosen product in the static
 * InternalInterstitialTokenGachaGold.Product. CanShow blocks an IAP-channel setting when the IAP
 * variants total zero weight and otherwise defers to the base checks.
 */
using UnityEngine;

public class InternalInterstitialSettingTokenGachaGold : InternalInterstitialSetting
{
    [SerializeField] private ProductIAPCurrencyPremium.Variant[] m_product_iap_variants;
    [SerializeField] private ProductShop.ProductVariantShop[] m_product_shop_variants;

    public override bool CanShow
    {
        get
        {
            if (RevenueChannel == RevenueChannel.IAP && ProductManager.get_total_weight(m_product_iap_variants) == 0)
                return false;

            return base.CanShow;
        }
    }

    #region Methods

    public override void cache_values()
    {
        // IAP variants win whenever any are set; shop variants are used only when the IAP list is
        // null or empty. With both lists empty, the previous Product is left unchanged.
        if (!m_product_iap_variants.is_null_or_empty())
            InternalInterstitialTokenGachaGold.Product = ProductManager.get_random_interstitial_product(m_product_iap_variants);
        else if (!m_product_shop_variants.is_null_or_empty())
            InternalInterstitialTokenGachaGold.Product = ProductManager.get_product(m_product_shop_variants.get_random_entry());
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSettingTokenGachaGold settings = new InternalInterstitialSettingTokenGachaGold();

        Unit.test(InternalInterstitialTokenGachaGold.Product == null);

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGachaGold.Product == null);

        settings.m_product_shop_variants = new ProductShop.ProductVariantShop[1]
        {
            ProductShop.ProductVariantShop.AdvisorFive
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGachaGold.Product.Variant == ProductShop.ProductVariantShop.AdvisorFive.ToString());

        // Adding IAP variants after shop variants shows the IAP source overriding the shop one.
        settings.m_product_iap_variants = new ProductIAPCurrencyPremium.Variant[1]
        {
            ProductIAPCurrencyPremium.Variant.DiscountEight
        };

        settings.cache_values();
        Unit.test(InternalInterstitialTokenGachaGold.Product.Variant == ProductIAPCurrencyPremium.Variant.DiscountEight.ToString());

        InternalInterstitialTokenGachaGold.Product = null;

        return true;
    }

    #endregion
}
