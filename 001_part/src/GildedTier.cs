/// <summary>
/// Tiers numbered from zero starting at None, with Invalid set to -1.
/// </summary>
public enum GildedTier
{
    Invalid = -1,

    None,

    Gold,
    Platinum
}
