/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffPlayerResource.
/// </summary>
public class FlyoffPopupCurrencySoftC01 : FlyoffPlayerResource
{
}
