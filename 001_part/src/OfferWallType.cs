/*==============================================================================
[Description]
Definition 
==============================================================================*/

//
// OfferWallType
//
public enum OfferWallType
{
	/// <summary>
	/// Invalid sits at -1, so Tapjoy is 0 and IronSource is 1.
	/// </summary>
	Invalid = -1,

	Tapjoy,
	IronSource
}
