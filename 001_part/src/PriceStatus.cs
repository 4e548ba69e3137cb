/// <summary>
/// Tells whether a price can be paid; Affordable is 0, the enum's default value.
/// </summary>
public enum PriceStatus
{
	Invalid						= -1,
	Affordable					= 0,
	NotAffordable				= 1,
}
