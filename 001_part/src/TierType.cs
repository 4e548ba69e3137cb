public enum TierType
{
	/// <summary>
	/// The right-hand comments pair each tier with a second numbering. None and Global each cover a
	/// range of five.
	/// </summary>
	Invalid						= -1,	// Egypt 0
	Bronze						= 0,	// Egypt 1
	Silver						= 1,	// Egypt 2
	Gold						= 2,	// Egypt 3
	Platinum					= 3,	// Egypt 4
	None						= 10,	// Egypt 13-17
	Global						= 11	// Egypt 18-22
}
