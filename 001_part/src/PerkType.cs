public enum PerkType
{
	/// <summary>
	/// Only the listed numbers are valid. Numbers 2, 4 and 6 are unused, so casting an int that is
	/// not listed gives an unnamed value.
	/// </summary>
	Invalid							= -1,
	/****** Perk Types ********/// Effect
	Income							= 1,	// Income Per Business
	Maturation						= 3,	// Process Time
	UpgradeCost						= 5,	// Upgrade Cost
	TapIncome						= 7,	// Backlog Windfall
	TapCritPotency					= 8,	// Critical Profit
	TapCritFrequency				= 9,	// Critical Odds
	TapPremiumFrequency				= 10,	// Currency Premium Extraction
	LuckyEventPotency				= 11,	// Lucky Event Reward
	PrestigePotency					= 12,	// Prestige Income
	MilestoneCost					= 13,	// Milestone Multiplier
	CurrencyPrestigePotency			= 14,	// Political Win Potency
	AdvisorPassiveBonus				= 15,	// Material Effect
	GoldEmpireMilestoneCost			= 16,	// Gold Empire Milestone Multiplier
	/// <summary>
	/// Entries without a comment have no separate effect name.
	/// </summary>
	GoldEmpireProductPrice			= 17,
	PerkCost						= 18,	// Perk Cost
	TapCrateKeyFrequency			= 19,	// Crate Key Extraction
	TapGoldEmpireFrequency			= 20,	// Gold Empire Extraction
	TapFestivalFrequency			= 21,	// Festival Extraction
	RewardCrateCurrencyFestival		= 22,
	RewardCrateCurrencyGoldEmpire	= 23,
	RewardCrateProductPrice			= 24,
	GachaProductPrice				= 25,
	PerkRequirement					= 26,	// Backlog Demand
	GoldEmpireIncome				= 27,	// Gold Empire Income Per Business
	GoldEmpireUpgradeCost			= 28,
	QuestCrateCurrencyGoldEmpire	= 29,
	QuestCrateCurrencySoft			= 30,
	SocialCrateCurrencySoft			= 31,
	LuckyEventDuration				= 32,	// Lucky Event Persistence
	AdvisorProductPrice				= 33,
	TournamentCrateKey				= 34,
	TournamentCurrencyGoldEmpire	= 35,
	FacebookCrateKey				= 36,
	FacebookCurrencyGoldEmpire		= 37,
	LuckyEventCurrencySoft			= 38,

	/// <summary>
	/// LuckyEventIncome and LuckyEventTapCrit continue the numbering after 38, with no gap.
	/// </summary>
	LuckyEventIncome				= 39,
	LuckyEventTapCrit				= 40
}
