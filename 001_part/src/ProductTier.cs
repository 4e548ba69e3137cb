/// <summary>
/// Tiers run from 0 to 6, then VanillaA to VanillaC continue the count at 7 to 9.
/// </summary>
public enum ProductTier
{
	Zero						= 0,
	One							= 1,
	Two							= 2,
	Three						= 3,
	Four						= 4,
	Five						= 5,
	Six							= 6,
	VanillaA					= 7,
	VanillaB					= 8,
	VanillaC					= 9,
}
