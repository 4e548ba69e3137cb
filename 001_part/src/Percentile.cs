/// <summary>
/// Each value equals its percentage; no member is 0, so default(Percentile) matches no name.
/// </summary>
public enum Percentile
{
	Invalid			= -1,
	TopOne			= 1,
	TopTwo			= 2,
	TopThree		= 3,
	TopTen			= 10,
	TopTwentyFive	= 25,
	TopFifty		= 50,
	TopEighty		= 80,
	TopNinety		= 90,
	TopHundred		= 100
}
