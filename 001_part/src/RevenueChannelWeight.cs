/// <summary>
/// Pairs a revenue channel with a weight fixed at construction so channels can take part in
/// weighted selection alongside other weighted objects. cache_weight is a no-op because nothing
/// recomputes the weight after the constructor.
/// </summary>
public class RevenueChannelWeight : IWeightedObject
{
    public RevenueChannelWeight(RevenueChannel channel, int weight)
    {
        Channel = channel;
        Weight = weight;
    }

    public RevenueChannel Channel { get; private set; }

    public int Weight { get; private set; }

    public void cache_weight() { }

    #region Unit Tests

    private static bool unit_test_Channel()
    {
        RevenueChannelWeight weight = new RevenueChannelWeight(RevenueChannel.CrateKeys, 123);

        Unit.test(weight.Channel == RevenueChannel.CrateKeys);

        return true;
    }

    private static bool unit_test_Weight()
    {
        RevenueChannelWeight weight = new RevenueChannelWeight(RevenueChannel.External, 99);

        Unit.test(weight.Weight == 99);

        return true;
    }

    /// <summary>
    /// Only checks that the no-op call runs without throwing; Weight stays 33.
    /// </summary>
    private static bool unit_test_cache_weight()
    {
        RevenueChannelWeight weight = new RevenueChannelWeight(RevenueChannel.Feature, 33);

        weight.cache_weight();

        return true;
    }


    #endregion
}
