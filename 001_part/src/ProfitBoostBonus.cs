using UnityEngine;

/// <summary>
/// Profit boost bonus tier
/// </summary>
public class ProfitBoostBonus : IWeightedObject
{
    #region Weighting members

    private int m_weight = default(int);

    #endregion

    private TierType m_tier_type = TierType.Invalid;

    /// <summary>
    /// Create a profit boost bonus for the given tier and weight
    /// </summary>
    public ProfitBoostBonus(TierType tier_type, int weight)
    {
        // The tier is fixed at construction and has no setter.
        m_tier_type = tier_type;
        m_weight = weight;
    }

    public string DisplayName
    {
        // The lookup uses the dictionary indexer, so a tier with no entry in the display-name
        // table, such as Invalid, throws instead of returning an empty name.
        get { return StringDefinitions.DISPLAY_NAMES_PROFIT_BOOST_BONUS[m_tier_type]; }
    }

    public TierType TierType
    {
        get { return m_tier_type; }
    }

    /// <summary>
    /// Get the multiplier value for this profit boost bonus 
    /// </summary>
    public double Value
    {
        get
        {
            // Only Bronze through Platinum have a multiplier; Invalid and any other tier fall
            // through to 0.0, so the boost adds nothing.
            switch (m_tier_type)
            {
                case TierType.Bronze: return 2.5;
                case TierType.Silver: return 5.0;
                case TierType.Gold: return 7.5;
                case TierType.Platinum: return 10.0;
            }
            // default to 0.0 value for everything else....just in case someone mispells something...
            return 0.0;
        }
    }

    /// <summary>
    /// The state of a profit boost tier
    /// </summary>
    public enum State
    {
        Invalid = -1,
        Active = 0,
        Available = 1,
        Expired = 2,
    }

    #region IWeightdObject implementation

    /// <summary>
    /// The weight associated with this object
    /// </summary>
    public int Weight
    {
        // Fixed at construction; cache_weight leaves it unchanged.
        get { return m_weight; }
    }

    /// <summary>
    /// Cache the current (weighted) value associated with this object
    /// </summary>
    public void cache_weight()
    {

    }

    #endregion
}
