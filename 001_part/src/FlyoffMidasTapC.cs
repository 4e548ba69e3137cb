/// <summary>
/// Spawned by show_midas_tap_flyoffs for the Jungle lineage; adds no members.
/// </summary>
public class FlyoffMidasTapC : FlyoffPlayerResource
{
}
