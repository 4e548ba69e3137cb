/// <summary>
/// Bronze, Silver and Gold take values 0 to 2, and Invalid is -1.
/// </summary>
public enum RewardTier
{
    Invalid = -1,

    Bronze,
    Silver,
    Gold
}
