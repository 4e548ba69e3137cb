/// <summary>
/// Sells the next Midas tap tier for premium currency. Price, Amount and the confirm title all read
/// TapManager.MidasTierNext, so once increment_midas_tier runs they describe the following tier. It
/// is offered only while the ABVariables temporary-multiplier flag is off.
/// </summary>
public class ProductShopMidasTap : ProductShop
{

    public ProductShopMidasTap() { }

    public override double Amount
    {
        get { return TapManager.get_midas_tap_coefficient(TapManager.MidasTierNext); }
    }

    public override bool IsAvailable
    {
        get { return !ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value; }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return PlayerResourceType.Invalid; }
    }

    public override PlayerResourceDelta Price
    {
        get
        {
            var price = TapManager.get_midas_tap_price(TapManager.MidasTierNext);
            return new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, price);
        }
    }

    public override string ConfirmDescription00
    {
        get { return Localization.Format(StringDefinitions.build_key("DESCRIPTION_CONFIRM_PURCHASE_MIDAS_TAP_00", KingdomManager.ActiveLineage), StringDefinitions.build_string(Price)); }
    }

    public override string ConfirmDescription01
    {
        get { return Localization.Format(StringDefinitions.build_key("DESCRIPTION_CONFIRM_PURCHASE_MIDAS_TAP_01", KingdomManager.ActiveLineage), TapManager.MidasTapCoefficientNext); }
    }

    public override string ConfirmTitle
    {
        // The tier is shown one higher than stored, so a MidasTierNext of 0 reads as 1.
        get { return Localization.Format(StringDefinitions.build_key("TITLE_CONFIRM_MIDAS_TAP", KingdomManager.ActiveLineage), (TapManager.MidasTierNext + 1).ToString()); }
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase))
            return;

        // The tier is raised only after payment succeeds.
        TapManager.increment_midas_tier(KingdomManager.ActiveLineage);
        base.finalize_purchase(source, is_gift, false);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        m_display_name_localized = Localization.Get(StringDefinitions.build_key("DISPLAY_NAME_PRODUCT_MIDAS_TAP", KingdomManager.ActiveLineage));
    }

}
