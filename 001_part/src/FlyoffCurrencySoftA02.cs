/// <summary>
/// Plain FlyoffPlayerResource subclass; the manager keys pools and durations by this type.
/// </summary>
public class FlyoffCurrencySoftA02 : FlyoffPlayerResource
{
}
