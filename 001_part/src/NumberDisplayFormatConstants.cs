/// <summary>
/// Format strings for double.ToString.
/// </summary>
public static class NumberDisplayFormatConstants
{
    // Group separators and no decimals, e.g. 1500 becomes "1,500".
    public const string INT_FORMAT = "N0";
}
