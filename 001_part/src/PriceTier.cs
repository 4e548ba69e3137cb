/// <summary>
/// Values are positions, not amounts: Five is 3 and Hundred is 9, and One is the default.
/// </summary>
public enum PriceTier
{
	One						= 0,
	Two						= 1,
	Three					= 2,
	Five					= 3,
	Ten						= 4,
	Fifteen					= 5,
	Twenty					= 6,
	TwentyFive				= 7,
	Fifty					= 8,
	Hundred					= 9,
}
