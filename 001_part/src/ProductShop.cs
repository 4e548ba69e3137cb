/*
 * Base for shop products paid with in-game resources. Each subclass supplies the amount, the
 * resource type and two confirm-dialog lines, while this class holds the serialized variant,
 * availability tracking and the video-offer checks. refresh copies the current IsAvailable into
 * WasAvailable, so IsNewlyAvailable is true only for a product that has become available since the
 * previous refresh. A static parser turns a variant name into the enum.
 */
using System;
using UnityEngine;

public abstract class ProductShop : ProductStandard
{

    /// <summary>
    /// Members are grouped in numeric ranges. IsTimedMultiplier and ProductShopAdvisor.set_advisor
    /// test those ranges, and subclasses index their price lists as the variant minus the first
    /// member of the group (CurrencySoftTwo − CurrencySoftOne = 1), so a new member must sit in its
    /// group's range.
    /// </summary>
    public enum ProductVariantShop
    {
        Invalid = -1,

        //One Offs
        CurrencyPrestige = 1,
        MidasTap = 2,

        //Player Resource Offering
        CurrencySoftOne = 10,
        CurrencySoftTwo = 11,

        //Income Multiplier Offering
        IncomeMultiplierOne = 20,
        IncomeMultiplierTwo = 21,
        IncomeMultiplierThree = 22,
        IncomeMultiplierFour = 23,
        IncomeMultiplierFive = 24,
        IncomeMultiplierSix = 25,
        IncomeMultiplierSeven = 26,
        IncomeMultiplierEight = 27,

        //Crate Key Offering
        CrateKeyOne = 30,
        CrateKeyTwo = 31,
        CrateKeyThree = 32,

        //Advisor Offering
        AdvisorOne = 40,
        AdvisorTwo = 41,
        AdvisorThree = 42,
        AdvisorFour = 43,
        AdvisorFive = 44,
        AdvisorSix = 45,
        AdvisorCustom = 49,

        //Temporary Timed Multipliers
        TimedIncomeMultiplierOne = 100,
        TimedIncomeMultiplierTwo = 101,
        TimedIncomeMultiplierThree = 102,
        TimedIncomeMultiplierFour = 103,
        TimedIncomeMultiplierFive = 104,
        TimedIncomeMultiplierSix = 105,
        TimedTapMultiplierOne = 110,
        TimedTapMultiplierTwo = 111,
        TimedTapMultiplierThree = 120,
        TimedTapMultiplierFour = 121,
        TimedTapMultiplierFive = 122,
        TimedTapMultiplierSix = 123,

        //Interstitial Offerings
        InterstitialTokenGachaOne = 1000,
        InterstitialTokenGachaTwo = 2000,
        InterstitialTokenGachaGold = 3000,

    }

    /// <summary>
    /// Only read by IsVideoOffer, which needs both this flag and the manager's override switch.
    /// </summary>
    [SerializeField] private bool m_allow_video_override;
    [SerializeField] private ProductVariantShop m_variant = ProductVariantShop.Invalid;

    protected string m_confirm_title;

    public abstract double Amount { get; }

    public abstract PlayerResourceType PlayerResourceType { get; }

    public abstract string ConfirmDescription00 { get; }

    public abstract string ConfirmDescription01 { get; }

    protected ProductShop() { }

    public bool WasAvailable { get; set; }

    public override bool IsAvailable
    {
        get
        {
            // The two permanent income multiplier variants are shown only while the ABVariables
            // temporary-multiplier flag is off; every other variant defers to the base rule.
            switch (ProductVariant)
            {
                case ProductVariantShop.IncomeMultiplierOne:
                case ProductVariantShop.IncomeMultiplierTwo:
                    return !ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value;
                default:
                    return base.IsAvailable;
            }
        }

        set
        {
            base.IsAvailable = value;
        }

    }

    public override LineageType LineageType
    {
        get { return KingdomManager.ActiveLineage; }
    }

    public virtual string ConfirmTitle
    {
        get { return m_confirm_title; }
    }

    public bool IsNewlyAvailable
    {
        get
        {
            if (!IsAvailable)
                return false;

            // True only on the first refresh-free check after the product turns available, since
            // refresh then sets WasAvailable.
            return !WasAvailable;
        }
    }

    public bool IsTimedMultiplier
    {
        // Inclusive range from 100 to 123, covering every timed income and tap member.
        get { return m_variant >= ProductVariantShop.TimedIncomeMultiplierOne && m_variant <= ProductVariantShop.TimedTapMultiplierSix ? true : false; }
    }

    public bool IsVideoOffer
    {
        get
        {
            // The checks run in order: a video must be ready, the count of timed multiplier videos
            // must be below the ABVariables limit, and then both the product's override flag and
            // the manager's override switch must be on.
            if (!IncentivizeManager.IsVideoAvailable)
                return false;

            if (ProductManager.TimedMultiplierVideos >= ABVariables.SHOP_TEMPORARY_MULTIPLIERS_VIDEO_LIMIT.Value)
                return false;

            if (m_allow_video_override && ProductManager.TimedMultiplierVideoOverrideEnabled)
                return true;

            return false;
        }
    }

    public ProductVariantShop ProductVariant
    {
        get { return m_variant; }
        protected set
        {
            // Accepts only AdvisorCustom; any other value is ignored and the serialized variant
            // stays. set_advisor relies on this to switch a product to a custom advisor.
            if (value != ProductVariantShop.AdvisorCustom)
                return;
            m_variant = value;
        }
    }

    public static ProductVariantShop get_product_vairant(string product_variant_string)
    {
        // Null, empty or unknown names give Invalid, and exceptions from Enum.Parse are swallowed.
        // Matching ignores case, and a numeric string parses to that number even when no member
        // has that value.
        if (string.IsNullOrEmpty(product_variant_string))
            return ProductVariantShop.Invalid;

        try
        {
            return (ProductVariantShop)Enum.Parse(typeof(ProductVariantShop), product_variant_string, true);
        }
        catch (Exception) { }

        return ProductVariantShop.Invalid;
    }

    public override void editor_validate()
    {
        var unused = EnumCache.PRODUCT_SHOP_VARIANT[m_variant];
    }

    public override string get_variant()
    {
        return EnumCache.PRODUCT_SHOP_VARIANT[ProductVariant];
    }

    public override void refresh()
    {
        base.refresh();

        // Runs after base.refresh so it records availability as that refresh left it.
        WasAvailable = IsAvailable;
    }

}
