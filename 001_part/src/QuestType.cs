/// <summary>
/// Names quest goals by fixed codes in blocks of twenty: acquiring at 0, advisors at 20, buildings
/// at 40, lucky events at 60, prestige at 80, and so on up to the social goals at 220.
/// </summary>
public enum QuestType
{
	Invalid						= -1,
	AcquireCrateKeys			= 0,
	AcquireCurrencyFestival		= 1,
	AcquireCurrencyGoldEmpire	= 2,
	AcquireCurrencyPremium		= 3,
	AcquireCurrencyPrestige		= 4,
	AdvisorCountDelta			= 20,
	AdvisorLevelUp				= 21,
	AdvisorUnlock				= 22,
	PurchaseBuilding			= 40,
	LuckyEvent					= 60,
	LuckyEventDouble			= 61,
	LuckyEventMaturationIncome	= 62,	// Replaced by LuckyEventIncome
	LuckyEventTapCrit			= 63,	// Replaced by LuckyEventTapCrit
	Prestige					= 80,
	PrestigePerk				= 81,
	ProfitBoostActivated		= 100,
	ProfitBoostUpgraded			= 101,
	RewardViaCrateKey			= 120,
	RewardViaFestival			= 121,
	RewardViaForturneWheel		= 122,
	RewardViaVideoEvent			= 123,
	SpendCrateKeys				= 140,
	SpendCurrencyGoldEmpire		= 141,
	SpendCurrencyPremium		= 142,
	/// <summary>
	/// Tap goals fill 160 to 166, the longest run within one block.
	/// </summary>
	TapCrateKey					= 160,
	TapCritical					= 161,
	TapCurrencyFestival			= 162,
	TapCurrencyPremium			= 163,
	TapCurrencySoft				= 164,
	TapCurrencyGoldEmpire		= 165,
	TapHouse					= 166,
	TournamentEnroll			= 180,
	UpgradeFranchise			= 200,
	InviteFriends				= 220,
	SendGifts					= 221
}
