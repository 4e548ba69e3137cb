/// <summary>
/// Festival states numbered from zero, with Invalid set to -1 below them.
/// </summary>
public enum FestivalState
{
    Invalid = -1,

    Preview,
    Active,
    Concluding
}
