/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffPlayerResource.
/// </summary>
public class FlyoffPopupCrateKey : FlyoffPlayerResource
{
}
