/*
 * Product that grants a fixed serialized reward of one resource and amount, charged at m_price.
 * IsAvailable is always false. A paid purchase adds the whole reward delta, and a gift adds
 * nothing here.
 */
using UnityEngine;

public class ProductShopInterstitial : ProductShop
{

    [SerializeField] private string m_display_name_localization_key;
    [SerializeField] private PlayerResourceDelta m_reward;

    public ProductShopInterstitial() { }

    public override double Amount
    {
        get { return m_reward.Amount; }
    }
    
    public override bool IsAvailable
    {
        get { return false; }
    }

    public override string ConfirmDescription00
    {
        get { return Localization.Format("TITLE_INTERNAL_INTERSTITIAL_PURCHASE", DisplayName); }
    }

    public override string ConfirmDescription01
    {
        // Reads m_price directly rather than the Price property.
        get { return Localization.Format("DESCRIPTION_INTERNAL_INTERSTITIAL_PURCHASE", DisplayName, StringDefinitions.build_string(m_price)); }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return m_reward.PlayerResourceType; }
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase))
            return;

        if (!is_gift)
            PlayerResourceManager.add_amount(m_reward, transpose_source(source));
        
        base.finalize_purchase(source, is_gift, false);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        // Replaces the name only when a key is set; otherwise the base name stays.
        if (!string.IsNullOrEmpty(m_display_name_localization_key))
            m_display_name_localized = Localization.Get(m_display_name_localization_key);
    }

}
