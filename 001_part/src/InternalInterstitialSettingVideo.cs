/*
 * Video setting with no extra CanShow rule. cache_values picks a random video variant and stores
 * its product in the static InternalInterstitialVideo.ProductVariant, which is read as shared
 * state.
 */
using UnityEngine;

public class InternalInterstitialSettingVideo : InternalInterstitialSetting
{
    [SerializeField] private ProductVideo.Variant[] m_product_variants;

    #region Methods

    public override void cache_values()
    {
        // The test expects a null array to leave the stored value null instead of throwing.
        InternalInterstitialVideo.ProductVariant = ProductManager.get_product(m_product_variants.get_random_entry());
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSettingVideo settings = new InternalInterstitialSettingVideo();

        Unit.test(InternalInterstitialVideo.ProductVariant == null);

        settings.cache_values();
        Unit.test(InternalInterstitialVideo.ProductVariant == null);

        settings.m_product_variants = new ProductVideo.Variant[1]
        {
            ProductVideo.Variant.InternalInterstitialGachaOne
        };

        settings.cache_values();
        Unit.test(InternalInterstitialVideo.ProductVariant.ProductVariant == ProductVideo.Variant.InternalInterstitialGachaOne);

        InternalInterstitialVideo.ProductVariant = null;

        return true;
    }

    #endregion
}
