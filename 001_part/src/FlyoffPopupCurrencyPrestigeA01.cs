/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffPlayerResource.
/// </summary>
public class FlyoffPopupCurrencyPrestigeA01 : FlyoffPlayerResource
{
}
