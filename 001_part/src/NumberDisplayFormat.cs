/// <summary>
/// Precisions passed to the number formatting of StringDefinitions.
/// </summary>
public static class NumberDisplayFormat
{
    // Whole numbers: premium currency amounts have no fractions.
    public const int Smart = 0;
}
