// Don't change the numbers!
public enum RewardSource
{
	Invalid						= -1,
	CrateKey					= 0,
	DailyGift					= 1,
	Facebook					= 2,
	Festival					= 3,
	FortuneWheel				= 4,
	/// <summary>
	/// Values are explicit, so InternalInterstitial keeps 16 though it is listed between 4 and 5.
	/// </summary>
	InternalInterstitial		= 16,
	IronSource					= 5,
	Quest						= 6,
	QuestCrate					= 7,
	QuestDaily					= 8,
	Tapjoy						= 9,
	Tournament					= 10,
	Tutorial					= 11,
	VideoEvent					= 12,
	VideoExchange				= 13,
	VideoFestival				= 14,
	VideoFortuneWheel			= 15,
	VideoNEC					= 17,
	VideoRewardVault			= 18,
	VideoVIP					= 19,
	/// <summary>
	/// TapjoyDailyBonus takes 20, the highest code, one past VideoVIP.
	/// </summary>
	TapjoyDailyBonus			= 20
}
