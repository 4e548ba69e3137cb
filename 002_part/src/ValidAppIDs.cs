/// <summary>
/// The names of the ids the app is built with (see AppIDs).
/// </summary>
public enum ValidAppIDs
{
    AdMobBannerID,
    AdMobInterstitialId,
    ChartboostID,
    ChartboostSignature,
    FacebookAudienceNetworkInterstitialID,
    GCMSenderID,
    IronSourceAppKey,
    LeanPlumDevelopmentKey,
    LeanPlumID,
    LeanPlumProductionKey,
    MoPubBannerID,
}
