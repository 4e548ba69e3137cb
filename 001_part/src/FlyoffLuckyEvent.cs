/// <summary>
/// Adds no members; its type keys its own pool, duration and resource mapping.
/// </summary>
public class FlyoffLuckyEvent : FlyoffPlayerResource
{
}
