/// <summary>
/// Empty FlyoffTextUp subclass; counted as text and pooled under its own type.
/// </summary>
public class FlyoffMapTextUpLuckyEvent : FlyoffTextUp
{
}
