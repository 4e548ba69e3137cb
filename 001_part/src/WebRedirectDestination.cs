/*==============================================================================
[Description]
Definition 
==============================================================================*/
//
//WebRedirectDestination
//
public enum WebRedirectDestination
{
	/// <summary>
	/// Invalid sits at -1, outside the real values, so OfferWall is 0 and VideoProvider is 1.
	/// </summary>
	Invalid = -1,

	OfferWall,
	VideoProvider
}
