/// <summary>
/// Identifies kinds of player resource, such as currencies, tokens, income multipliers, VIP and
/// festival currencies, by fixed codes. Declaration order does not follow value order, so only the
/// values identify members.
/// </summary>
public enum PlayerResourceType
{
	Invalid						= -1,
	CurrencyPremium				= 001,
	CurrencyPrestigeA			= 002,
	CurrencyPrestigeB			= 005,
	CurrencyPrestigeC			= 050,
	CurrencySoftA				= 003,
	CurrencySoftB				= 006,
	CurrencySoftC				= 051,
	CrateKey					= 004,
	CurrencyGoldEmpire			= 007,
	/// <summary>
	/// C# reads 010 as decimal ten, not octal eight; every zero-padded literal in this enum is
	/// decimal.
	/// </summary>
	IncomeMultiplierA			= 010,
	IncomeMultiplierB			= 011,
	IncomeMultiplierC			= 052,
	TokenGachaBronze			= 020,
	TokenGachaSilver			= 021,
	TokenGachaGold				= 022,
	TokenPrestige				= 030,
	TokenProfitBoost			= 031,
	TokenQuest					= 032,
	TokenQuestRefresh			= 033,
	TokenProductCurrencySoft	= 034,
	TokenFortuneWheel			= 035,
	VIP							= 040,
	VIPTime						= 041,
	QuestPoint					= 060,
	/// <summary>
	/// Festival currencies take the contiguous run from 100 to 113.
	/// </summary>
	CurrencyFestivalEaster		= 100,
	CurrencyFestivalSummer		= 101,
	CurrencyFestivalMotoCity	= 102,
	CurrencyFestivalHalloween	= 103,
	CurrencyFestivalThanksgiving= 104,
	CurrencyFestivalChristmas	= 105,
	CurrencyFestivalCapitalistHill = 106,
	CurrencyFestivalSuperBowl 	= 107,
	CurrencyFestivalValentines	= 108,
	CurrencyFestivalStPatricks	= 109,
	CurrencyFestivalSpring		= 110,
	CurrencyFestivalFathersDay	= 111,
	CurrencyFestivalIndependenceDay= 112,
	CurrencyFestivalLaborDay	= 113,
}

/*
	Don't add new entries in the middle of this enum; it's referenced by value elsewhere.
*/
