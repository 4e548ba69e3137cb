/// <summary>
/// Adds no members; behaves exactly like its base, FlyoffTextDown.
/// </summary>
public class FlyoffScreenTextDown : FlyoffTextDown
{
}
