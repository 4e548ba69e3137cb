/*
 * Sells a temporary income multiplier of m_amount that lasts m_duration. setup creates one
 * TimedEffectShop per lineage, each with its own save key, and registers it with BuildingManager
 * under that lineage's income multiplier. A purchase adds the duration to the active lineage's
 * effect and registers it again, so the dictionary must be filled by setup before any purchase.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductShopTimedIncomeMultiplier : ProductShop
{

    [SerializeField] private double m_amount;
    [SerializeField] private double m_duration;
    
    private Dictionary<LineageType, TimedEffectShop> m_timed_effects = new Dictionary<LineageType, TimedEffectShop>();

    public ProductShopTimedIncomeMultiplier() { }

    public override double Amount
    {
        get { return m_amount; }
    }

    public override string ConfirmDescription00
    {
        get { return Localization.Format(StringDefinitions.build_key("DESCRIPTION_CONFIRM_PURCHASE_TIMED_INCOME_MULTIPLIER_00", KingdomManager.ActiveLineage), m_amount, StringDefinitions.build_string(Price)); }
    }

    public override string ConfirmDescription01
    {
        get { return Localization.Format(StringDefinitions.build_key("DESCRIPTION_CONFIRM_PURCHASE_TIMED_INCOME_MULTIPLIER_01", KingdomManager.ActiveLineage), StringDefinitions.build_timer(m_duration), m_amount, StringDefinitions.build_string(Price)); }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return KingdomManager.ActiveIncomeMultipler; }
    }

    public double Duration
    {
        get { return m_duration; }
    }

    public override void setup()
    {
        base.setup();

        // The loop starts at index 1, so the first entry of EnumList.LINEAGE_TYPE gets no effect.
        for (var i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            // The key joins SaveKeyBase, the lineage name and "TimedEffect", so each lineage keeps
            // its remaining time separately.
            var timed_effect_key = SaveKeyBase + "" + EnumCache.LINEAGE_TYPE[lineage_type] + "TimedEffect";
            var timed_effect = new TimedEffectShop(timed_effect_key, m_amount, this);

            m_timed_effects[lineage_type] = timed_effect;
            BuildingManager.add_timed_effect_coefficient(KingdomManager.INCOME_MULTIPLIER[lineage_type], timed_effect);
        }
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase)) return;

        // Looks up the active lineage's effect, which setup must have created.
        var timed_effect = m_timed_effects[KingdomManager.ActiveLineage];
        // Adds time to the same effect object, and the active multiplier's registration is then
        // renewed with BuildingManager.
        timed_effect.add_time(m_duration);
        BuildingManager.add_timed_effect_coefficient(KingdomManager.ActiveIncomeMultipler, timed_effect);

        base.finalize_purchase(source, is_gift, false);
    }

    public override string get_variant()
    {
        return EnumCache.PRODUCT_SHOP_VARIANT[ProductVariant];
    }

    public override void localize_strings()
    {
        base.localize_strings();
        m_display_name_localized = Localization.Format(StringDefinitions.build_key("DISPLAY_NAME_PRODUCT_TIMED_INCOME_MULTIPLIER", KingdomManager.ActiveLineage), m_amount);
    }

}
