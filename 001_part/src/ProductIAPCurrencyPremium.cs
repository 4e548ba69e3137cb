/*
 * Sells premium currency through store offers, covering plain, discount, starter-pack and pack
 * variants, and the kind of each variant follows from its number range in the enum. The variant
 * and its kind form the IAPHelper offer and sale names. setup marks festival and gold-empire
 * products and counts pack gifts, and gift setup adds a sale gift amount from AB variables and
 * finds the first shop advisor among the gift products. On store success, the premium currency
 * with VIP bonus but without gifts is added before the base finalization runs. Static helpers pick
 * a product by price tier, parse a variant from an offer string, and map a tier to an AB lookup
 * key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable] public class ProductIAPCurrencyPremium : ProductIAP
{   public enum Variant
    {   Invalid = -1,
        /// <summary>
        /// The numbers set the kind: 1-8 are plain, 23-28 are plain discounts, 50-99 are starter
        /// packs in blocks of five, and 100 and up are packs; IsVanilla, IsVanillaDiscount,
        /// IsStarterPack and IsPack compare against these bounds, so a new value must go inside its
        /// range.
        /// </summary>
        One = 1,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        /// <summary>
        /// Discount values start at 23, so they stay below StarterPackOnePriceA and still count as
        /// vanilla.
        /// </summary>
        DiscountThree = 23,
        DiscountFour,
        DiscountFive,
        DiscountSix,
        DiscountSeven,
        DiscountEight,
        /// <summary>
        /// Each starter pack reserves five numbers and uses four of them, A to D.
        /// </summary>
        StarterPackOnePriceA = 50,
        StarterPackOnePriceB,
        StarterPackOnePriceC,
        StarterPackOnePriceD,
        StarterPackTwoPriceA = 55,
        StarterPackTwoPriceB,
        StarterPackTwoPriceC,
        StarterPackTwoPriceD,
        StarterPackThreePriceA = 60,
        StarterPackThreePriceB,
        StarterPackThreePriceC,
        StarterPackThreePriceD,
        StarterPackFourPriceA = 65,
        StarterPackFourPriceB,
        StarterPackFourPriceC,
        StarterPackFourPriceD,
        StarterPackFivePriceA = 70,
        StarterPackFivePriceB,
        StarterPackFivePriceC,
        StarterPackFivePriceD,
        StarterPackSixPriceA = 75,
        StarterPackSixPriceB,
        StarterPackSixPriceC,
        StarterPackSixPriceD,
        StarterPackSevenPriceA = 80,
        StarterPackSevenPriceB,
        StarterPackSevenPriceC,
        StarterPackSevenPriceD,
        StarterPackEightPriceA = 85,
        StarterPackEightPriceB,
        StarterPackEightPriceC,
        StarterPackEightPriceD,
        StarterPackNinePriceA = 90,
        StarterPackNinePriceB,
        StarterPackNinePriceC,
        StarterPackNinePriceD,
        /// <summary>
        /// Every value from here on makes IsPack true.
        /// </summary>
        PackTierZeroPriceZeroA = 100,
        PackTierZeroPriceZeroB,
        PackTierZeroPriceZeroC,
        PackTierZeroPriceZeroD,
        PackTierZeroPriceZeroE,
        PackTierZeroPriceZeroF,
        PackTierZeroPriceZeroG,
        PackTierZeroPriceZeroH,
        PackTierZeroPriceZeroI,
        PackTierZeroPriceOneA = 110,
        PackTierZeroPriceOneB,
        PackTierZeroPriceOneC,
        PackTierZeroPriceOneD,
        PackTierZeroPriceOneE,
        PackTierZeroPriceOneF,
        PackTierZeroPriceOneG,
        PackTierZeroPriceOneH,
        PackTierZeroPriceOneI,
        PackTierZeroPriceTwoA = 120,
        PackTierZeroPriceTwoB,
        PackTierZeroPriceTwoC,
        PackTierZeroPriceTwoD,
        PackTierZeroPriceTwoE,
        PackTierZeroPriceTwoF,
        PackTierZeroPriceTwoG,
        PackTierZeroPriceTwoH,
        PackTierZeroPriceTwoI,
        PackTierZeroPriceThreeA = 130,
        PackTierZeroPriceThreeB,
        PackTierZeroPriceThreeC,
        PackTierZeroPriceThreeD,
        PackTierZeroPriceThreeE,
        PackTierZeroPriceThreeF,
        PackTierZeroPriceThreeG,
        PackTierZeroPriceThreeH,
        PackTierZeroPriceThreeI,
        PackTierZeroPriceFourA = 140,
        PackTierZeroPriceFourB,
        PackTierZeroPriceFourC,
        PackTierZeroPriceFourD,
        PackTierZeroPriceFourE,
        PackTierZeroPriceFourF,
        PackTierZeroPriceFourG,
        PackTierZeroPriceFourH,
        PackTierZeroPriceFourI,
        PackTierZeroPriceFiveA = 150,
        PackTierZeroPriceFiveB,
        PackTierZeroPriceFiveC,
        PackTierZeroPriceFiveD,
        PackTierZeroPriceFiveE,
        PackTierZeroPriceFiveF,
        PackTierZeroPriceFiveG,
        PackTierZeroPriceFiveH,
        PackTierZeroPriceFiveI,
        PackTierOneA = 200,
        PackTierOneB,
        PackTierOneC,
        PackTierOneD,
        PackTierOneE,
        PackTierOneF,
        PackTierOneG,
        PackTierOneH,
        PackTierOneI,
        PackTierOneJ,
        PackTierOneK,
        PackTierOneM = 212,
        PackTierOneN,
        PackTierOneO,
        PackTierOneP,
        PackTierOneQ,
        PackTierOneR,
        PackTierOneS,
        PackTierOneT,
        PackTierOneU,
        PackTierOneV,
        PackTierOneW,
        PackTierOneX,
        PackTierTwoA = 250,
        PackTierTwoB,
        PackTierTwoC,
        PackTierTwoD,
        PackTierTwoE,
        PackTierTwoF,
        PackTierTwoG,
        PackTierTwoH,
        PackTierTwoI,
        PackTierTwoJ,
        PackTierTwoK,
        PackTierTwoL,
        PackTierTwoM,
        PackTierTwoN,
        PackTierTwoO,
        PackTierTwoP,
        PackTierTwoQ,
        PackTierTwoR,
        PackTierTwoS,
        PackTierTwoU = 270,
        PackTierTwoW = 272,
        PackTierTwoX,
        PackTierThreeA = 300,
        PackTierThreeB,
        PackTierThreeC,
        PackTierThreeD,
        PackTierThreeE,
        PackTierThreeF,
        PackTierThreeG,
        PackTierThreeH,
        PackTierThreeI,
        PackTierThreeJ,
        PackTierThreeK,
        PackTierThreeM = 312,
        PackTierThreeN,
        PackTierThreeO,
        PackTierThreeP,
        PackTierThreeQ,
        PackTierThreeR,
        PackTierThreeS,
        PackTierThreeU = 320,
        PackTierThreeW = 322,
        PackTierThreeX,
        PackTierFourA = 350,
        PackTierFourB,
        PackTierFourC,
        PackTierFourD,
        PackTierFourE,
        PackTierFourF,
        PackTierFourG,
        PackTierFourH,
        PackTierFourI,
        PackTierFourJ,
        PackTierFourK,
        PackTierFourM = 362,
        PackTierFourN,
        PackTierFourO,
        PackTierFourP,
        PackTierFourQ,
        PackTierFourR,
        PackTierFourS,
        PackTierFourU = 370,
        PackTierFourW = 372,
        PackTierFourX,
        PackTierFiveA = 400,
        PackTierFiveB,
        PackTierFiveC,
        PackTierFiveD,
        PackTierFiveE,
        PackTierFiveF,
        PackTierFiveG,
        PackTierFiveH,
        PackTierFiveI,
        PackTierFiveJ,
        PackTierFiveK,
        PackTierSixA = 450,
        PackTierSixB,
        PackTierSixC,
        PackTierSixD,
        PackTierSixE,
        PackTierSixF,
        PackTierSixG,
        PackTierSixH,
        PackTierSixI,
        PackTierSixJ,
        PackTierSixK,
        PackTierSixL
    }

    /// <summary>
    /// Used as the consumable_info key and stripped from offer strings in get_product_vairant.
    /// </summary>
    const string OFFER_KEY = "CurrencyPremium";

    public double PreviousDelta
    {   get; private set;
    }
    public AdvisorBase Advisor
    {   get; private set;
    }
    public int NumGifts
    {   get; private set;
    }

    public bool IsFestival
    {   get; private set;
    }
    public bool IsGoldEmpire
    {   get; private set;
    }

    public override LineageType LineageType
    {   get { return m_lineage_type; }
    }
    public override PlayerResourceType PlayerResourceType
    {   get { return PlayerResourceType.CurrencyPremium; }
    }

    /// <summary>
    /// For example, 200 (PackTierOneA) is a pack, 56 (StarterPackTwoPriceB) is a starter pack, and
    /// 24 (DiscountFour) is both vanilla and a vanilla discount.
    /// </summary>
    public bool IsPack
    {   get { return ((int)m_variant >= (int)Variant.PackTierZeroPriceZeroA); }
    }
    public bool IsStarterPack
    {   get { return (((int)m_variant >= (int)Variant.StarterPackOnePriceA) && ((int)m_variant < (int)Variant.PackTierZeroPriceZeroA)); }
    }
    public bool IsVanilla
    {   get { return ((int)m_variant < (int)Variant.StarterPackOnePriceA); }
    }
    public bool IsVanillaDiscount
    {   get { return (((int)m_variant >= (int)Variant.DiscountThree) && ((int)m_variant < (int)Variant.StarterPackOnePriceA)); }
    }
    public ProductIAPCurrencyPremium.Variant ProductVariant
    {   get { return m_variant; }
    }

    protected override string OfferKey
    {   get { return OFFER_KEY; }
    }
    /// <summary>
    /// Enum values format by name, so plain and discount variants give names such as
    /// "CurrencyPremiumVariantOne", and packs give names such as "CurrencyPremiumPackTierOneA".
    /// </summary>
    protected override string OfferName
    {   get { return string.Format(IsVanilla ? OFFER_ID_TEMPLATE : OFFER_ID_PACK_TEMPLATE,
                                    PlayerResourceType.CurrencyPremium,
                                    ProductVariant);
        }
    }
    /// <summary>
    /// Vanilla variants get names such as "CurrencyPremiumSaleOne", and all others get an empty
    /// sale name.
    /// </summary>
    protected override string SaleName
    {   get { return (IsVanilla) ? string.Format(OFFER_ID_SALE_TEMPLATE, PlayerResourceType.CurrencyPremium, ProductVariant) : string.Empty; }
    }

    [SerializeField] LineageType m_lineage_type = LineageType.Invalid;
    [SerializeField] Variant m_variant = Variant.Invalid;

    /// <summary>
    /// Starts at the requested tier and moves up one enum value at a time until a product matches,
    /// stopping after PriceTier.Hundred has been tried. For example, with no product at Five it
    /// tries Ten next, and it returns null if nothing matches up to Hundred.
    /// </summary>
    public static ProductIAPCurrencyPremium get_product(List<ProductIAPCurrencyPremium> list, PriceTier price_tier)
    {
        if ((list == null) || (list.Count == 0))
        {   return null;
        }

        ProductIAPCurrencyPremium product = null;
        do
        {   product = list.Find(x => x.PriceTier == price_tier);
            if (price_tier < PriceTier.Hundred)
            {   price_tier = price_tier + 1;
            }
            else
            {   break;
            }
        }
        while (product == null);
        return product;
    }
    /// <summary>
    /// Removes every "CurrencyPremium" from the string and parses the rest case-insensitively, so
    /// "CurrencyPremiumTwo" gives Variant.Two; a parse failure gives Invalid.
    /// </summary>
    public static ProductIAPCurrencyPremium.Variant get_product_vairant(string product_variant_string)
    {   if (string.IsNullOrEmpty(product_variant_string))
        {   return ProductIAPCurrencyPremium.Variant.Invalid;
        }

        try
        {   product_variant_string = product_variant_string.Replace(OFFER_KEY, string.Empty);
            return (ProductIAPCurrencyPremium.Variant)Enum.Parse(typeof(ProductIAPCurrencyPremium.Variant), product_variant_string, true);
        }
        catch (Exception)
        {
        }

        return ProductIAPCurrencyPremium.Variant.Invalid;
    }

    /// <summary>
    /// Tiers that are not listed return null, and several tiers share a key; for example, Two and
    /// Three both use Eight's name.
    /// </summary>
    public static string get_lpv_key(PriceTier price_tier)
    {   string lpv_key = null;
        switch (price_tier)
        {   case PriceTier.One:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.One];
                break;
            case PriceTier.Two:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Eight];
                break;
            case PriceTier.Three:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Eight];
                break;
            case PriceTier.Five:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Two];
                break;
            case PriceTier.Ten:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Three];
                break;
            case PriceTier.Fifteen:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Four];
                break;
            case PriceTier.Twenty:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Four];
                break;
            case PriceTier.TwentyFive:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Five];
                break;
            case PriceTier.Fifty:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Five];
                break;
            case PriceTier.Hundred:
                lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[Variant.Six];
                break;
        }

        return lpv_key;
    }

    public override void setup()
    {   base.setup();

        // Set after the base setup, so it overrides whatever the base set.
        IsAvailable = false;

        IsFestival = ProductManager.is_product_festival(m_variant);
        IsGoldEmpire = ProductManager.is_product_gold_empire(m_variant);

        // NumGifts is counted only for packs and starter packs that have gifts, and stays 0 for
        // the others.
        if (IsPack || IsStarterPack)
        {   if (Gifts.is_null_or_empty())
            {   return;
            }

            GiftWithPurchase gift = Gifts.Find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
            NumGifts = (gift != null) ? gift.NumItems : 0;
        }
    }
    protected override ABVariableInt fetch_abv(GiftWithPurchaseType gift_with_purchase_type)
    {   ABVariableInt abv = null;

        string lpv_key = string.Empty;
        // A discount variant's cached name has "Discount" removed so that it reads the plain
        // variant's AB entry, while pack variants go through the tier mapping.
        if (IsVanillaDiscount)
        {   lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[m_variant].Replace("Discount", string.Empty);
        }
        else if (IsVanilla)
        {   lpv_key = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[m_variant];
        }
        else
        {    lpv_key = get_lpv_key(PriceTier);
        }

        // Only the Sale gift type looks up an amount; every other type gets null.
        if (gift_with_purchase_type == GiftWithPurchaseType.Sale)
        {   ABVariables.CURRENCY_PREMIUM_SALE_GIFT_AMOUNTS.TryGetValue(lpv_key, out abv);
        }
        
        return abv;
    }

    public override void localize_strings()
    {   base.localize_strings();

        string format;
        // A format of "NULL" leaves the display name set by the base class.
        if (StringDefinitions.KEYS_DISPLAY_NAME_PRODUCT_CURRENCY_PREMIUM.TryGetValue(ProductVariant, out format)
                && (format != "NULL"))
        {   if (ProductManager.is_product_festival(m_variant))
            {   m_display_name_localized = Localization.Format(format, StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
            }
            else
            {   m_display_name_localized = Localization.Get(format);
            }
        }
    }

    public override void editor_validate()
    {   if (IsVanilla)
        {   m_lineage_type = LineageType.Invalid;
        }

        string variant = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[m_variant];
    }

    public override string get_variant()
    {   return EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[ProductVariant];
    }
    /// <summary>
    /// Adds the base amount plus the VIP bonus, without gifts, before the base finalization; an
    /// exception from the base step is caught, so the currency stays added.
    /// </summary>
    protected override void on_purchase_successful()
    {   PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, get_amount(PlayerResourceType.CurrencyPremium, false, true), PlayerResourceSource.IAP);

        try
        {   base.on_purchase_successful();
        }
        catch (Exception)
        {
        }
    }
    protected override void setup_gifts()
    {   base.setup_gifts();
        setup_gift(GiftWithPurchaseType.Sale);

        // The outer loop stops once an advisor is found, so only the first ProductShopAdvisor
        // among the gift products is kept.
        for (int i = 0; (i < Gifts.Count) && (Advisor == null); i++)
        {   GiftWithPurchase gift = Gifts[i];
            if ((gift == null) || gift.Products.is_null_or_empty())
            {   continue;
            }

            for (int p = 0; p < gift.Products.Count; p++)
            {   ProductShopAdvisor psa = gift.Products[p] as ProductShopAdvisor;
                if (psa != null)
                {   Advisor = psa.Advisor;
                    break;
                }
            }
        }
    }
}
