/// <summary>
/// Two variants numbered 0 and 1, with Invalid set to -1 below them.
/// </summary>
public enum LootTableVariant
{
    Invalid = -1,

    Proto_A,
    Proto_B,
}
