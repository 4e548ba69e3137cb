/// <summary>
/// Holds the number of seconds in one hour: 60 × 60 = 3600.
/// </summary>
public static class TimeUtilities
{
    public const int SECONDS_IN_AN_HOUR = 3600;
}
