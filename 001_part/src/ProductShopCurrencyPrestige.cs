/// <summary>
/// Sells an immediate prestige for a fixed 30 premium currency. Amount is the prestige currency
/// PlayerManager computes for the player at the moment, and the confirm lines show it with the
/// income bonus it would give. finalize_purchase records Amount in PreviousPurchaseAmount before
/// perform_prestige runs, so the value from before the prestige is kept.
/// </summary>
public class ProductShopCurrencyPrestige : ProductShop
{

    public ProductShopCurrencyPrestige() { }

    public double PreviousPurchaseAmount { get; private set; }

    public override PlayerResourceDelta Price
    {
        // Fixed static price; m_price plays no part here.
        get { return CURRENCY_PREMIUM_PRESTIGE_PRICE; }
    }

    public override string ConfirmDescription00
    {
        get
        {
            var currency_name = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige];
            return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PRESTIGE_00", StringDefinitions.build_string(Price), currency_name);
        }
    }

    public override string ConfirmDescription01
    {
        get
        {
            var currency_name = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige];
            // PlayerManager turns Amount into an income bonus shown as a percent, and Amount is
            // also shown to 2 decimals with the currency's plural name.
            var tenacity_increase = StringDefinitions.build_percent(PlayerManager.get_prestige_income_bonus(KingdomManager.ActiveLineage, Amount));
            return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PRESTIGE_01", tenacity_increase, StringDefinitions.double_to_string(Amount, 2, true), currency_name);
        }
    }

    public override double Amount
    {
        get { return PlayerManager.get_potential_currency_prestige(KingdomManager.ActiveLineage, true, true, true, true); }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return KingdomManager.ActiveCurrencyPrestige; }
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (!finalize_purchase_price(source, is_gift, is_video_purchase))
            return;

        // Recorded before the prestige, because Amount is computed live on every read.
        PreviousPurchaseAmount = Amount;

        PlayerManager.perform_prestige(false);

        base.finalize_purchase(source, is_gift, false);
    }

    public override void localize_strings()
    {
        base.localize_strings();

        // Set after base.localize_strings, so these names replace whatever the base set.
        m_display_name_localized = Localization.Format("LABEL_ACTIVATE_CURRENCY_PRESTIGE", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[PlayerResourceType]);
        m_confirm_title = Localization.Get("TITLE_CONFIRM_PREMIUM_PRESTIGE");
    }

    public static readonly PlayerResourceDelta CURRENCY_PREMIUM_PRESTIGE_PRICE = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 30);

}
