/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffPlayerResource.
/// </summary>
public class FlyoffPopupCurrencySoftA02 : FlyoffPlayerResource
{
}
