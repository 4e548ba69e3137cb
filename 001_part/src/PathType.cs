/// <summary>
/// Members get implicit values in order, so Bezier is 0, Linear 1 and LinearUniform 2.
/// </summary>
public enum PathType
{
	Bezier,
	Linear,
	LinearUniform
}
