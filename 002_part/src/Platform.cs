/// <summary>
/// The platform a build is made for; Android is another name for ANDROID.
/// </summary>
public enum Platform
{
    ANDROID,
    IOS,

    Android = ANDROID,
}
