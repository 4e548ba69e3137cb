/// <summary>
/// Names where a product came from, with Invalid (-1) marking none.
/// </summary>
public enum ProductSource
{
	Invalid						= -1,
	Gacha						= 0,
	IAP							= 1,
	Interstitial				= 2,
	Shop						= 3,
	Pack						= 4,
	CrateKey					= 5,
	GoldEmpire					= 6,
	Festival					= 7,
	/// <summary>
	/// Video, at 8, is the highest regular source; the unit-test source below is set apart at 100.
	/// </summary>
	Video						= 8,
	/** --------------------------------- UNIT_TEST ------------------------------------- **/
	UnitTest					= 100,
}
