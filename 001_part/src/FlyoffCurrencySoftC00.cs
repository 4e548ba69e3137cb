/// <summary>
/// Adds no behavior; its type is the key for its own pool and registrations.
/// </summary>
public class FlyoffCurrencySoftC00 : FlyoffPlayerResource
{
}
