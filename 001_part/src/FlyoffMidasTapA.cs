/// <summary>
/// Spawned by show_midas_tap_flyoffs for the Earth lineage; adds no members.
/// </summary>
public class FlyoffMidasTapA : FlyoffPlayerResource
{
}
