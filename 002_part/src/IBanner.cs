/// <summary>
/// Banner side of an ad network adapter.
/// </summary>
public interface IBanner
{
    /// <summary>
    /// Starts the banner; false tells the mediation this network did not start one.
    /// </summary>
    bool enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in);
    void disable();
    void show();
    void hide();
    void next();
}
