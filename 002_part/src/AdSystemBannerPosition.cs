/// <summary>
/// Where a banner sits on screen. The plug-ins receive the value as an int, so the order is fixed.
/// </summary>
public enum AdSystemBannerPosition
{
    Top = 0,
    Bottom = 1,
}
