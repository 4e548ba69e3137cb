/// <summary>
/// Picks a number display style; Default is 0, so it is also the enum's default value.
/// </summary>
public enum NumberFormat
{
	Default				= 0,
	Scientific			= 1,
}
