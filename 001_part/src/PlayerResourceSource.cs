/// <summary>
/// Tags where a player resource change came from; the named sources run without gaps from 0 to 57,
/// and Invalid (-1) marks none.
/// </summary>
public enum PlayerResourceSource
{
	Invalid						= -1,
	Achievement					= 0,
	AdvisorDuplicate			= 1,
	AdvisorPreset				= 2,
	CloudPatch					= 3,
	CloudSaveResolution			= 4,
	CrateKey					= 5,
	DailyGift					= 6,
	Debug						= 7,
	Facebook					= 8,
	Festival					= 9,
	FortuneWheel				= 10,
	Franchise					= 11,
	GoldEmpire					= 12,
	ProfitBoost					= 13,
	ProfitBoostUpgradeDuration	= 14,
	ProfitBoostUpgradeMultiplier	= 15,
	IAP							= 16,
	IAPEntitlement				= 17,
	IAPSubscription				= 18,
	LuckyEvent					= 19,
	NotEnoughCurrency			= 20,
	Notifications				= 21,
	InternalInterstitial		= 22,
	IronSource					= 23,
	Patch						= 24,
	Pack						= 25,
	Perk						= 26,
	Prestige					= 27,
	PrestigeRebuild				= 28,
	ProductGacha				= 29,
	ProductGoldEmpire			= 30,
	ProductInterstitial			= 31,
	ProductShop					= 32,
	PushNotification			= 33,
	/// <summary>
	/// C# has no octal literals, so the leading zeros leave this at decimal 34, between
	/// PushNotification at 33 and Quest at 35.
	/// </summary>
	PushNotificationRefund		= 000034,
	Quest						= 35,
	QuestCrate					= 36,
	QuestDaily					= 37,
	QuestRefresh				= 38,
	QuestSkip					= 39,
	Tap							= 40,
	Tapjoy						= 41,
	TapjoyDailyBonus			= 42,
	Tournament					= 43,
	Tutorial					= 44,		
	UnitTest					= 45,
	UpgradeHouse				= 46,
	UpgradeFranchise			= 47,
	VideoEvent					= 48,
	VideoExchange				= 49,
	VideoFestival				= 50,
	VideoFortuneWheel			= 51,
	VideoIncent					= 52,
	VideoNEC					= 53,
	VideoOfflineIncome			= 54,
	VideoRewardVault			= 55,
	VideoVIP					= 56,
	VIP							= 57,
}
