public enum NotificationType
{
	/// <summary>
	/// Values are grouped in ranges: lapsed-player notifications use 0-14, availability and
	/// reminder notifications start at 100.
	/// </summary>
	Invalid						= -1,
	// Player Lapsed (0-14)
	PlayerLapsed00				= 00,	// Incentivized Ad
	/// <summary>
	/// Leading zeros here are only alignment. C# reads 01 to 09 as plain decimal, so 09 is nine.
	/// </summary>
	PlayerLapsed01				= 01,	// Welcome Back
	PlayerLapsed02				= 02,	// Payer Social
	PlayerLapsed03				= 03,	// Payer Achievement
	PlayerLapsed04				= 04,	// Payer Profit Boost
	PlayerLapsed05				= 05,	// Payer Tournament
	PlayerLapsed06				= 06,	// Payer Lucky Event
	PlayerLapsed07				= 07,	// Payer Perk Challenge
	PlayerLapsed08				= 08,	// Payer Prestige
	PlayerLapsed09				= 09,	// Payer Reward Crate
	PlayerLapsed10				= 10,	// Payer Advisor Purchase
	PlayerLapsed11				= 11,	// Payer Franchise Upgrade
	PlayerLapsed12				= 12,	// Payer Buy 1
	PlayerLapsed13				= 13,	// Payer Buy 1
	PlayerLapsed14				= 14,	// Payer Buy 1
	// Available (100+)
	AvailableHouse				= 100,	// Better Alt House
	AvailableAdvisor			= 101,	// Better Alt Advisor
	/// <summary>
	/// This entry sits out of numeric order. Its value is 105, not the next number after 101. Match
	/// on the value, not the position.
	/// </summary>
	AvailableFortuneWheel		= 105,	// Fortune Wheel
	AvailableFranchise			= 102,	// Upgrade Franchise
	AvailableMilestone			= 103,	// Building Milestone
	AvailablePrestige			= 104,	// Prestige
	AvailableProfitBoost		= 106,	// Profit Boost
	// Currency Premium Subscription
	CurrencyPremiumSubscriptionReady		= 107,
	CurrencyPremiumSubscriptionExpired		= 108,
	CurrencyPremiumSubscriptionExpiringA	= 109,
	CurrencyPremiumSubscriptionExpiringB	= 110,
	ExpiringCurrencyPremiumSale	= 111,	// Currency Premium Subscription ends
	ExpiringProfitBoost			= 112,	// Profit Boost ends
	InefficientAdvisors			= 113,	// Deprecated
	LeftWithoutAchievement		= 114,
	LeftWithoutAdvisorPurchase	= 115,	// Advisor Purchase ends
	LeftWithoutFranchise		= 116,	// Upgrade Franchise
	LeftWithoutHouse			= 117,	// Better Alt
	LeftWithoutLuckyEvent		= 118,
	LeftWithoutMilestone		= 119,
	LeftWithoutOfferWallRewards	= 120,
	LeftWithoutPerks			= 121,
	/// <summary>
	/// The numbers skip 122 and 124. An unused number is not taken just because it is free, since
	/// stored values stay tied to their entries.
	/// </summary>
	LeftWithoutPrestige			= 123,	// Better Alt
	LeftWithoutProfitBoost		= 125,	// Better Alt
	OfflineLuckyEvent			= 126,
	ProductCouponExpiringA		= 127,
	ProductCouponExpiringB		= 128,
	VIPExpired					= 129,
	VIPExpiring					= 130,
	/// <summary>
	/// Tournament notifications start at 140 and festival ones at 150. Each event keeps its own
	/// block of ten values.
	/// </summary>
	TournamentActive			= 140,	// Tournament
	TournamentConcludingA		= 141,	// Tournament Ending<24hrs
	TournamentConcludingB		= 142,	// Tournament Ending<2hrs
	TournamentConcludingC		= 143,	// Tournament Feels Worth
	FestivalActiveA				= 150,
	FestivalActiveB				= 151,
	FestivalActiveC				= 152,
	FestivalActiveD				= 153,
	FestivalConcludingA			= 154,	// Festival Ending<24hrs
	FestivalConcludingB			= 155,	// Festival Ending<2hrs
	/// <summary>
	/// Video event notifications start at 170. The comments name the event day each one belongs to.
	/// </summary>
	VideoEventActiveA			= 170, // Event Day 2
	VideoEventActiveB			= 171, // Event Day 3
	VideoEventActiveC			= 172, // Event Day 4
	VideoEventActiveD			= 173, // First Day Left in Event
	// Quest
	QuestDailyReward			= 180,
	QuestRefresh				= 181,
	TimedIncomeMultiplierExpiring	= 190,	// Timed Income Multiplier 
	TimedTapMultiplierExpiring		= 191, // Timed Tap Multiplier
}
