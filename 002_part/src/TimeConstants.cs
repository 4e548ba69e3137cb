/// <summary>
/// Seconds in one hour and in one day, where 86400 is 24 × 3600.
/// </summary>
public static class TimeConstants
{
    public const int SECONDS_PER_HOUR = 3600;
    public const int SECONDS_PER_DAY = 86400;
}
