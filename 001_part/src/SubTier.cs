/// <summary>
/// Values equal sub-tier numbers 1 to 10; no member is 0, so the default matches no name.
/// </summary>
public enum SubTier
{
	Invalid			= -1,
	One				= 1,
	Two				= 2,
	Three			= 3,
	Four			= 4,
	Five			= 5,
	Six				= 6,
	Seven			= 7,
	Eight			= 8,
	Nine			= 9,
	Ten				= 10,	
}
