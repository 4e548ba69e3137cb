/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffPlayerResource.
/// </summary>
public class FlyoffPopupCurrencySoftB01 : FlyoffPlayerResource
{
}
