/// <summary>
/// Maps each game sound to a fixed code, grouped by range: buttons below 50, UI effects from 50 to
/// 80, events from 100, currency from 200, loot at 300 and music from 1000. Invalid (-1) marks no
/// sound.
/// </summary>
public enum SoundType
{
	Invalid						= -1,
	/******************************* UI *******************************/
	ButtonAccept00				= 0,
	ButtonAccept01				= 1,
	ButtonAccept02				= 2,
	ButtonAccept03				= 3,
	/// <summary>
	/// Button kinds step by ten: accept at 0 to 3, dismiss at 10, unavailable at 20 and power-up
	/// toggle at 30.
	/// </summary>
	ButtonDismiss00				= 10,
	ButtonUnavailable			= 20,
	ButtonPowerUpToggle			= 30,
	// Those zany effects that make the game feel like a game
	UIMapTap					= 50,
	UIProductionCycle			= 51,
	UIBuildMilestone			= 52,
	UIRapidUpgrade				= 53,
	UIUpgrade					= 54,
	UIToasterSlide				= 55,
	UIAdvisorWheelBeep			= 56,
	UIAdvisorWheelPop			= 57,
	UIUpgradePay				= 58,
	UIPremiumSpend				= 59,
	UIPremiumPurchase			= 60,
	UIAdvisorWheelReveal		= 61,
	UIBuzzer					= 62,
	UIRewardCrateOpen			= 63,
	UISacrificeBizbot			= 64,
	UIAdvisorSwap				= 65,
	UIAdvisorSelect				= 66,
	UIFastTravelLocalClose		= 67,
	UIFastTravelLocalOpen		= 68,
	UIFastTravelLineageClose	= 69,
	UIFastTravelLineageOpen		= 70,
	/// <summary>
	/// The numbered wheel reveals at 71 to 75 follow the plain UIAdvisorWheelReveal at 61.
	/// </summary>
	UIAdvisorWheelReveal1		= 71,
	UIAdvisorWheelReveal2		= 72,
	UIAdvisorWheelReveal3		= 73,
	UIAdvisorWheelReveal4		= 74,
	UIAdvisorWheelReveal5		= 75,
	UICheckBoxSlam				= 76,
	UIAdvisorCollectedSlam		= 77,
	UIAdvisorLevelUp			= 78,
	UIFillProfitBoostMeter		= 79,
	UIGildedPaletteReveal		= 80,
	/******************************* Event *******************************/
	EventCurrencyPremium00		= 100,
	EventActivateBizbots		= 101,
	EventRocketBlastOff			= 102,
	EventLuckyAppear			= 103,
	EventLuckyOpen				= 104,
	EventLuckyCollect			= 105,
	EventLuckyFlyoff			= 106,
	EventPrestigeChoir			= 107,
	EventStarGateOpen			= 108,
	EventFortuneWheelSpin		= 109,
	/******************************* Currency *******************************/
	CurrencyCashFlyoffLanding	= 200,
	CurrencyCashFlyoff			= 201,
	CurrencyCashFlyoffChimes	= 202,
	CurrencyCashCritical		= 203,
	CurrencyMidasFlyoff			= 204,
	CurrencyMidasTapHouse		= 205,
	/// <summary>
	/// Premium flyoff starts a new step at 210, after the cash and Midas sounds at 200 to 205.
	/// </summary>
	CurrencyPremiumFlyoff		= 210,
	/******************************* Loot *******************************/
	LootCurrencyPremium00		= 300,
	/******************************* Music *******************************/
	MusicTitle					= 1000,
	/// <summary>
	/// Music codes continue one by one from MusicTitle at 1000.
	/// </summary>
	MusicMap					= 1001,
	MusicSpace					= 1002,
	MusicMonkey					= 1003
}
