/*
 * Sells one copy of an advisor for premium currency. The advisor is either fixed by the variants
 * AdvisorOne to AdvisorSix or supplied through set_advisor. refresh resolves the advisor, builds
 * save keys from its UniqueID, and prices it by rarity, a daily purchase counter and advisor
 * perks. The first purchase in a window starts a one-day timer, and set_keys deletes the counter
 * and the timer once that timer has passed, so the price growth starts over.
 */
using System;

public class ProductShopAdvisor : ProductShop
{
    private const string SAVE_KEY_COUNT = "ProductShopAdvisor::Count{0}";
    private const string SAVE_KEY_TIME = "ProductShopAdvisor::Time{0}";

    private string m_save_key_count;
    private string m_save_key_time;

    public ProductShopAdvisor() { }

    public AdvisorBase Advisor { get; private set; }

    public override double Amount
    {
        get { return 1; }
    }

    public override bool IsAvailable
    {
        // Replaces the base rule: the product is available exactly when refresh or set_advisor has
        // resolved an advisor.
        get { return !(Advisor == null); }
    }

    public override string ConfirmDescription00
    {
        get
        {
            // The _01 text is used for an unlocked advisor and the _00 text otherwise; the
            // advisor's name and price are formatted in. Advisor must not be null here.
            var format = Localization.Get(Advisor.IsUnlocked ? "DESCRIPTION_CONFIRM_PURCHASE_ADVISOR_01" : "DESCRIPTION_CONFIRM_PURCHASE_ADVISOR_00");
            return string.Format(format, Advisor.DisplayName, StringDefinitions.build_string(Price));
        }
    }

    public override string ConfirmDescription01
    {
        get { return string.Empty; }
    }

    public override string DisplayName
    {
        get { return Advisor != null ? Advisor.DisplayName : Localization.Get("LABEL_ADVISORS"); }
    }

    public override LineageType LineageType
    {
        get { return Advisor != null ? Advisor.LineageType : LineageType.Invalid; }
    }

    public override PlayerResourceType PlayerResourceType
    {
        get { return PlayerResourceType.Invalid; }
    }

    public int DailyCounter
    {
        get { return SaveSystem.get_int(m_save_key_count); }
        private set { SaveSystem.set_int(m_save_key_count, value); }
    }

    public override void refresh()
    {
        base.refresh();

        // A fixed variant looks its advisor up again on each refresh, while AdvisorCustom keeps
        // the advisor given to set_advisor.
        if (ProductVariant != ProductVariantShop.AdvisorCustom)
            Advisor = ProductManager.get_advisor(ProductVariant);

        if (Advisor == null)
            return;

        // The keys come first because set_price reads DailyCounter through them.
        set_keys();
        set_price();

        m_display_name_localized = m_confirm_title = Advisor.DisplayName;
    }

    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {
        if (Advisor == null)
            return;

        // Gifts skip payment; otherwise the purchase stops if the price cannot be removed.
        if (!is_gift && !PlayerResourceManager.remove_amount(Price, transpose_source(source)))
            return;

        // Only the first purchase of a window sets the expiry one day (86400 s) ahead; later
        // purchases do not extend it.
        if (DailyCounter == 0)
            SaveSystem.set_double(m_save_key_time, Main.CurrentTime + 86400d);
        // Amount is always 1, so each purchase raises the counter by one.
        DailyCounter += (int)Amount;

        Advisor.increment_count((int)Amount, AdvisorBase.transpose_source(source));

        base.finalize_purchase(source, is_gift, false);
    }

    public void set_advisor(AdvisorBase advisor)
    {
        if (advisor == null)
            return;

        // Products with a fixed variant ignore set_advisor; any other becomes AdvisorCustom, the
        // one value the setter accepts, and refreshes at once.
        if (ProductVariant >= ProductVariantShop.AdvisorOne && ProductVariant <= ProductVariantShop.AdvisorSix)
            return;

        ProductVariant = ProductVariantShop.AdvisorCustom;
        Advisor = advisor;

        refresh();
    }

    private void set_keys()
    {
        m_save_key_count = string.Format(SAVE_KEY_COUNT, Advisor.UniqueID);
        m_save_key_time = string.Format(SAVE_KEY_TIME, Advisor.UniqueID);

        if (SaveSystem.get_double(m_save_key_time) - Main.CurrentTime < 0d)
        {
            SaveSystem.delete_key(m_save_key_count);
            SaveSystem.delete_key(m_save_key_time);
        }
    }

    private void set_price()
    {
        double price = 0;

        var coefficient = 0d;
        var tier_type = TierType.Bronze;

        IsAffectedByAdvisorPerk = false;

        // Rarity picks the base price and the tier used for the perk lookup; a rarity not listed
        // leaves the price at 0.
        switch (Advisor.Rarity)
        {
            case AdvisorRarity.OneStar:
                price = ABVariables.ADVISOR_SHOP_PRICE_ONE_STAR.Value;
                tier_type = TierType.Bronze;
                break;
            case AdvisorRarity.TwoStar:
                price = ABVariables.ADVISOR_SHOP_PRICE_TWO_STAR.Value;
                tier_type = TierType.Silver;
                break;
            case AdvisorRarity.ThreeStar:
                price = ABVariables.ADVISOR_SHOP_PRICE_THREE_STAR.Value;
                tier_type = TierType.Gold;
                break;
            case AdvisorRarity.FourStar:
                price = ABVariables.ADVISOR_SHOP_PRICE_FOUR_STAR.Value;
                tier_type = TierType.Platinum;
                break;
        }

        // Example: base 100, coefficient 2 and three purchases today give 100 × 2³ = 800.
        price *= Math.Pow(ABVariables.ADVISOR_SHOP_PRICE_COEFFICIENT.Value, DailyCounter);

        // Two perk passes run, first the tier's perk and then the Global one, and each applies
        // only when strictly between 0 and 1; values of 0.9 and 0.8 turn 800 into 576.
        coefficient = AdvisorManager.get_total_value(PerkType.AdvisorProductPrice, KingdomManager.ActiveLineage, KingdomType.Invalid, null, tier_type);
        if (coefficient > 0 && coefficient < 1)
        {
            price *= coefficient;
            IsAffectedByAdvisorPerk = true;
        }

        coefficient = AdvisorManager.get_total_value(PerkType.AdvisorProductPrice, KingdomManager.ActiveLineage, KingdomType.Invalid, null, TierType.Global);
        if (coefficient > 0 && coefficient < 1)
        {
            price *= coefficient;
            IsAffectedByAdvisorPerk = true;
        }

        // Math.Round uses round-half-to-even by default, so 576.5 becomes 576.
        m_price = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, Math.Round(price));
    }

}
