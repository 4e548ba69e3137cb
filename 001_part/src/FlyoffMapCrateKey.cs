/// <summary>
/// Empty FlyoffPlayerResource subclass, pooled and registered under its own concrete type.
/// </summary>
public class FlyoffMapCrateKey : FlyoffPlayerResource
{
}
