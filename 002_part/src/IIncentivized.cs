/// <summary>
/// Rewarded video and offer wall side of an ad network adapter. Results come back through the
/// callback object (displayed, reward granted or failed, dismissed, failed).
/// </summary>
public interface IIncentivized
{
    void show(string placement_alias, string placement_id);
    void cache(string placement_alias, string placement_id);
    bool has_cached(string placement_id);
    void on_pause();
    void on_unpause();
    void on_quit();
}
