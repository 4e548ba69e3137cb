/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffTextUp.
/// </summary>
public class FlyoffScreenTextUp : FlyoffTextUp
{
}
