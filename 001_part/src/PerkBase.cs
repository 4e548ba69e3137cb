/*
 * Defines the shared data of a perk: a perk type, optional kingdom, franchise category, franchise
 * type and tier filters, and a numeric value. In is_relevant, a filter field left Invalid matches
 * any value, but the tier must match exactly. editor_validate clamps the tier to the set allowed
 * for the perk type, which keeps that exact tier match workable. Static helpers sort perk types
 * into additive, reduction and tap groups, and map a reward source and resource to a perk type.
 * SpriteName picks an icon from the most specific filter that is set.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class PerkBase : DefinitionBase
{
    /// <summary>
    /// Fallback icon name that SpriteName returns when no filter and no lineage is set.
    /// </summary>
    public const string SPRITE_GLOBAL = "IconUniversal";

    [SerializeField]
    protected PerkType m_perk_type = PerkType.Invalid;
    [SerializeField]
    protected KingdomType m_kingdom_type = KingdomType.Invalid;
    [SerializeField]
    protected FranchiseCategory m_franchise_category = FranchiseCategory.Invalid;
    [SerializeField]
    protected FranchiseType m_franchise_type = FranchiseType.Invalid;
    [SerializeField]
    protected TierType m_tier_type = TierType.Invalid;
    /// <summary>
    /// Strength of the perk. PerkManager.get_total_value adds it for most types and multiplies by
    /// (1 - value) for reduction types, so a reduction value of 0.25 scales a price to 0.75.
    /// </summary>
    [SerializeField]
    protected double m_value;

    /// <summary>
    /// Each subclass supplies its own lineage. SpriteName checks it last, just before the fallback
    /// icon.
    /// </summary>
    public abstract LineageType LineageType { get; set; }

    public PerkType PerkType
    {
        get { return m_perk_type; }
    }

    public KingdomType KingdomType
    {
        get { return m_kingdom_type; }
    }

    public FranchiseCategory FranchiseCategory
    {
        get { return m_franchise_category; }
    }

    public FranchiseType FranchiseType
    {
        get { return m_franchise_type; }
    }

    public TierType TierType
    {
        get { return m_tier_type; }
    }

    public double Value
    {
        get { return m_value; }
    }

    public override int SortWeight
    {
        // Sum of the enum ordinals. The setter discards writes, so in this class the weight
        // follows the filter fields. Different combinations can give the same sum, for example
        // ordinals 2+0 and 1+1.
        get { return (int)m_perk_type + (int)m_kingdom_type + (int)m_franchise_category + (int)m_franchise_type; }
        set { }
    }

    public string SpriteName
    {
        get
        {
            // Checks run from franchise category down to lineage, so a perk with both a category
            // and a kingdom shows the category icon.
            if (FranchiseCategory != FranchiseCategory.Invalid)
                return BuildingManager.get_sprite(FranchiseCategory);
            if (FranchiseType != FranchiseType.Invalid)
                return BuildingManager.get_sprite(FranchiseType);
            if (KingdomType != KingdomType.Invalid)
                return KingdomManager.get_kingdom_sprite_name(KingdomType);
            if (LineageType != LineageType.Invalid)
                return KingdomManager.get_lineage_sprite_name(LineageType);
            return SPRITE_GLOBAL;
        }
    }

    public bool IsAddative
    {
        get { return is_additive(m_perk_type); }
    }

    public bool IsReduction
    {
        get { return is_reduction(m_perk_type); }
    }

    public bool IsTapPerk
    {
        get { return is_tap_perk(m_perk_type); }
    }

    /// <summary>
    /// Lists the perk types treated as additive. Any other type, Invalid included, returns false.
    /// </summary>
    public static bool is_additive(PerkType perk_type)
    {
        switch (perk_type)
        {
            case PerkType.PrestigePotency:
            case PerkType.CurrencyPrestigePotency:
            case PerkType.AdvisorPassiveBonus:
            case PerkType.FacebookCrateKey:
            case PerkType.FacebookCurrencyGoldEmpire:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Reduction types are combined by multiplying from a start of 1 in
    /// PerkManager.get_total_value. PerkCost and PerkRequirement coefficients are used by
    /// PerkPrestige only when they fall strictly between 0 and 1.
    /// </summary>
    public static bool is_reduction(PerkType perk_type)
    {
        switch (perk_type)
        {
            case PerkType.RewardCrateProductPrice:
            case PerkType.GachaProductPrice:
            case PerkType.PerkRequirement:
            case PerkType.GoldEmpireUpgradeCost:
            case PerkType.AdvisorProductPrice:
            case PerkType.MilestoneCost:
            case PerkType.GoldEmpireMilestoneCost:
            case PerkType.GoldEmpireProductPrice:
            case PerkType.PerkCost:
            case PerkType.UpgradeCost:
                return true;
            default:
                return false;
        }
    }

    public static bool is_tap_perk(PerkType perk_type)
    {
        switch (perk_type)
        {
            case PerkType.TapIncome:
            case PerkType.TapCritPotency:
            case PerkType.TapCritFrequency:
            case PerkType.TapPremiumFrequency:
            case PerkType.TapCrateKeyFrequency:
            case PerkType.TapGoldEmpireFrequency:
            case PerkType.TapFestivalFrequency:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Checks the source in a fixed order and returns on the first match. A CrateKey source whose
    /// resource fails its checks falls through to the quest and tournament checks. Any pair that
    /// matches nothing returns Invalid.
    /// </summary>
    public static PerkType get_perk_type(RewardSource source, PlayerResourceType player_resource_type)
    {
        if (source == RewardSource.CrateKey)
        {
            // Festival currency is tested before gold-empire and soft currency, so a resource
            // accepted by more than one test maps to the festival perk.
            if (PlayerResourceManager.is_currency_festival(player_resource_type)) return PerkType.RewardCrateCurrencyFestival;
            if (player_resource_type == PlayerResourceType.CurrencyGoldEmpire) return PerkType.RewardCrateCurrencyGoldEmpire;
            if (PlayerResourceManager.is_currency_soft(player_resource_type)) return PerkType.SocialCrateCurrencySoft;
        }

        if (RewardManager.is_quest(source))
        {
            if (PlayerResourceManager.is_currency_soft(player_resource_type)) return PerkType.QuestCrateCurrencySoft;
            if (player_resource_type == PlayerResourceType.CurrencyGoldEmpire) return PerkType.QuestCrateCurrencyGoldEmpire;
        }

        if (source == RewardSource.Tournament)
        {
            if (player_resource_type == PlayerResourceType.CrateKey) return PerkType.TournamentCrateKey;
            if (player_resource_type == PlayerResourceType.CurrencyGoldEmpire) return PerkType.TournamentCurrencyGoldEmpire;
        }

        return PerkType.Invalid;
    }

    public override void editor_validate()
    {
        clamp_tier_type();

        // Filter names are joined with no separator and Invalid ones are left out. A perk with
        // only a kingdom set shows as "Type [Kingdom]", and one with no filters as "Type []".
        m_editor_display_name = string.Format("{0} [{1}{2}{3}]", m_perk_type,
                                              m_kingdom_type != KingdomType.Invalid ? m_kingdom_type.ToString() : string.Empty,
                                              m_franchise_category != FranchiseCategory.Invalid ? m_franchise_category.ToString() : string.Empty,
                                              m_franchise_type != FranchiseType.Invalid ? m_franchise_type.ToString() : string.Empty);
    }

    /// <summary>
    /// Each filter on this perk that is not Invalid must equal the caller's value, while Invalid
    /// filters accept anything. A null franchise_definition counts as Invalid category and type, so
    /// franchise-specific perks never match it.
    /// </summary>
    public bool is_relevant(KingdomType kingdom, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
    {
        var franchise_category = FranchiseCategory.Invalid;
        var franchise_type = FranchiseType.Invalid;
        if (franchise_definition != null)
        {
            franchise_category = franchise_definition.FranchiseCategory;
            franchise_type = franchise_definition.FranchiseType;
        }

        if (FranchiseCategory != FranchiseCategory.Invalid && FranchiseCategory != franchise_category) return false;
        if (FranchiseType != FranchiseType.Invalid && FranchiseType != franchise_type) return false;
        if (KingdomType != KingdomType.Invalid && KingdomType != kingdom) return false;
        // The tier is compared exactly. A perk with kingdom K and tier Gold matches (K, any
        // franchise, Gold) but not (K, any franchise, Invalid), and a tier-less perk matches only
        // callers that pass Invalid.
        return m_tier_type == tier_type;
    }

    public bool is_relevant(PerkType perk_type, KingdomType kingdom, BuildingDefinitionFranchise franchise_definition, TierType tier_type = TierType.Invalid)
    {
        // The type check comes first, so perks of other types never reach the filter checks.
        if (perk_type != PerkType) return false;
        return is_relevant(kingdom, franchise_definition, tier_type);
    }

    /// <summary>
    /// Forces m_tier_type into the tiers valid for the perk type, falling back to a fixed default
    /// tier. Every other type is reset to Invalid so it only matches tier-less lookups.
    /// </summary>
    private void clamp_tier_type()
    {
        switch (m_perk_type)
        {
            case PerkType.RewardCrateCurrencyFestival:
            case PerkType.RewardCrateCurrencyGoldEmpire:
            case PerkType.RewardCrateProductPrice:
            case PerkType.GachaProductPrice:
            case PerkType.QuestCrateCurrencyGoldEmpire:
            case PerkType.QuestCrateCurrencySoft:
            case PerkType.SocialCrateCurrencySoft:
            case PerkType.TournamentCrateKey:
            case PerkType.TournamentCurrencyGoldEmpire:
                // Crate, quest and tournament reward perks accept Bronze, Silver, Gold or Global;
                // Platinum, for example, becomes Bronze.
                switch (m_tier_type)
                {
                    case TierType.Bronze:
                    case TierType.Silver:
                    case TierType.Gold:
                    case TierType.Global:
                        break;
                    default:
                        m_tier_type = TierType.Bronze;
                        break;
                }
                break;
            case PerkType.GoldEmpireIncome:
                switch (m_tier_type)
                {
                    case TierType.Gold:
                    case TierType.Platinum:
                    case TierType.Global:
                        break;
                    default:
                        // GoldEmpireIncome accepts only Gold, Platinum or Global, so Bronze or
                        // Invalid becomes Gold.
                        m_tier_type = TierType.Gold;
                        break;
                }
                break;
            case PerkType.AdvisorProductPrice:
                switch (m_tier_type)
                {
                    case TierType.Bronze:
                    case TierType.Silver:
                    case TierType.Gold:
                    case TierType.Platinum:
                    case TierType.Global:
                        break;
                    default:
                        m_tier_type = TierType.Bronze;
                        break;
                }
                break;
            default:
                // These perk types carry no tier, so any tier set in the editor is discarded.
                m_tier_type = TierType.Invalid;
                break;
        }
    }
}
