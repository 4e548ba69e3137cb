/// <summary>
/// Empty FlyoffTextDown subclass; as a text flyoff it counts toward the text cap.
/// </summary>
public class FlyoffMapTextDown : FlyoffTextDown
{
}
