/// <summary>
/// Adds nothing to its base; its type keys its own pool and mapping.
/// </summary>
public class FlyoffMultiplierTapB : FlyoffPlayerResource
{
}
