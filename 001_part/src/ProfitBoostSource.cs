/// <summary>
/// Names a profit boost's source: premium currency, a token or a video; Invalid is -1.
/// </summary>
public enum ProfitBoostSource
{
	Invalid						= -1,
	CurrencyPremium				= 0,
	TokenProfitBoost			= 1,
	Video						= 2,
}
