/// <summary>
/// The platform and store this build is made for: the Google Play build for Android.
/// </summary>
public static class Platforms
{
#if UNITY_IOS
    public static readonly Platform platform = Platform.IOS;
#else
    public static readonly Platform platform = Platform.ANDROID;
#endif

    public static bool IsiOS
    {
        get { return platform == Platform.IOS; }
    }

    public static bool IsAmazon
    {
        get { return false; }
    }
}
