/// <summary>
/// Names tracked player statistics by fixed codes in ranges: actions below 100, house purchases at
/// 100 to 108, earnings at 200, spending at 300, wallet at 400, maxima at 500, gilding at 600, misc
/// at 1000 and time at 1100.
/// </summary>
public enum StatisticType
{
	Invalid						= -1,
	// Action
	Taps						= 0,
	TapCritical					= 1,
	TapCurrencySoft				= 2,
	TapCurrencyGoldEmpire		= 3,
	TapCrateKey					= 4,
	CollectedLuckyEvents		= 20,
	UnlockedAdvisors			= 30,
	/// <summary>
	/// Codes are explicit, so SwappedAdvisors is 21 even though it is listed between 30 and 32.
	/// </summary>
	SwappedAdvisors				= 21,	
	BuildingAdvisors			= 32,
	PurchasedHouses				= 40,
	PurchasedFranchises			= 41,
	UpgradedHouses				= 42,
	UpgradedFranchises			= 43,
	CurrentHighestLevelFranchise= 44,
	/// <summary>
	/// Upgrade counts per building category take the run from 50 to 55.
	/// </summary>
	UpgradedFood				= 50,
	UpgradedShopping			= 51,
	UpgradedEntertainment		= 52,
	UpgradedIndustrial			= 53,
	UpgradedPublic				= 54,
	UpgradedCommerce			= 55,
	// Building Type
	PurchasedHouseA				= 100,
	PurchasedHouseB				= 101,
	PurchasedHouseC				= 102,
	PurchasedHouseD				= 103,
	PurchasedHouseE				= 104,
	PurchasedHouseF				= 105,
	PurchasedHouseG				= 106,
	PurchasedHouseH				= 107,
	PurchasedHouseI				= 108,
	// Earnings
	AcquiredCurrencyPremium		= 200,
	AcquiredCurrencyPrestige	= 201,
	AcquiredCurrencySoft		= 202,
	AcquiredIncomeMultiplier	= 203,
	// Spending
	SpentCurrencyPremium		= 300,
	SpentCurrencyPrestige		= 301,
	SpentCurrencySoft			= 302,
	SpentIncomeMultiplier		= 303,
	// Wallet
	CurrentCurrencyPremium		= 400,
	CurrentCurrencyPrestige		= 401,
	CurrentCurrencySoft			= 402,
	CurrentIncomeMultiplier		= 403,
	CurrentIncomeSoft			= 404,

	/// <summary>
	/// Max codes pair with Current ones 100 apart, so 400 + n becomes 500 + n, including income
	/// soft at 404 and 504.
	/// </summary>
	MaxCurrencyPremium			= 500,
	MaxCurrencyPrestige			= 501,
	MaxCurrencySoft				= 502,
	MaxIncomeMultiplier			= 503,	
	MaxIncomeSoft				= 504,	

	// Gilding
	GildedFranchise				= 600,
	GildedTierGold				= 601,
	GildedTierPlatinum			= 602,

	// Misc
	NumQuestsComplete			= 1000,	
	NumRewardCrates				= 1001,		// Quest
	NumRewardCratesGold			= 1002,		// Gold Empire, Festival, Achievements etc
	NumVideosCompleted			= 1003,

	// Time
	SecondsInGame				= 1100,
	SecondsSinceInstall			= 1101,
	Session						= 1102
}

/*
	Don't add new statistics in the middle of this enum, it's referenced elsewhere as an integer.
*/
