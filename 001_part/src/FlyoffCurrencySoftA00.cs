/// <summary>
/// Adds nothing to FlyoffPlayerResource; its own type keys a separate pool and registrations.
/// </summary>
public class FlyoffCurrencySoftA00 : FlyoffPlayerResource
{
}
