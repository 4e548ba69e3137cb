/// <summary>
/// Spawned by show_midas_tap_flyoffs for the Space lineage; adds no members.
/// </summary>
public class FlyoffMidasTapB : FlyoffPlayerResource
{
}
