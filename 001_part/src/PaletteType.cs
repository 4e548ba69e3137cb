/// <summary>
/// Names palette choices Default, Gold and Platinum; Invalid is -1 and Default is 0.
/// </summary>
public enum PaletteType
{
	Invalid			= -1,
	Default			= 0,
	Gold			= 1,
	Platinum		= 2
}
