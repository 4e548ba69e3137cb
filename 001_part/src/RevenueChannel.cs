/// <summary>
/// The comment on the declaration limits this enum to 64 distinct values.
/// </summary>
public enum RevenueChannel	// Each Event Group can only have 64 unique values
{
	Invalid						= -1,
	External					= 0,
	IAP							= 1,
	Offerwall					= 2,
	Video						= 3,
	Premium						= 4,
	Feature						= 5,	// Tournaments
	CrateKeys					= 6		// Free Crate Keys
}
