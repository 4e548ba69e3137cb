/// <summary>
/// Declares the game's enumerations, covering buildings, coupons, ad decorations and placements,
/// festivals, franchises, kingdoms, lucky events, input and music playback states. Many of them
/// begin with Invalid = -1, so their first real member is 0, and that member is the value an
/// unassigned field holds. Any member without an explicit value takes the previous value plus one.
/// This means inserting a member renumbers every later member, and explicit values leave gaps in
/// several of these enums.
/// </summary>
public enum BannerAdVariant {
	IAP,
}
public enum BuildingType {
	Invalid = -1,
	Franchise,
	House,
}
public enum CloudRestoreType {
	Invalid = -1,
	RestoreCloudAuto,
	RestoreCloudManual,
	RestoreDevice,
}
public enum CouponSource {
	Invalid = -1,
	Advisor,
	Debug,
	IAP,
	RewardCrate,
}
public enum CouponType {
	Invalid = -1,
	BOGO,
	Discount,
}
public enum DecorationType {
	Invalid = -1,
	AdvisorGachaBronze,
	AdvisorGachaSilver,
	AdvisorGachaGold,
	Banner,
	CrateBronze,
	CrateSilver,
	CrateGold,
	Currency,
	/// <summary>
	/// Currency is 7, so 8 and 9 are never used. Numbering restarts here at 10, which makes
	/// DisplayNewContent 11, DisplayPreview 12, Outfit 13 and Product 14.
	/// </summary>
	DisplayConcluding = 10,
	DisplayNewContent,
	DisplayPreview,
	Outfit,
	Product,
	/// <summary>
	/// Product is 14, and these two members jump to 31 and 33, leaving 32 unassigned between them.
	/// </summary>
	PopupFestivalCratesBottom = 31,
	PopupFestivalCratesTop = 33,
	/// <summary>
	/// ScreenRewardCratesIronSource follows as 41, and the next two members are pinned to 50 and
	/// 60.
	/// </summary>
	ScreenRewardCratesBottom = 40,
	ScreenRewardCratesIronSource,
	ScreenMenuTapjoy = 50,
	ScreenFortuneWheelBanner = 60,
}
public enum FacebookExchangeState {
	/// <summary>
	/// There is no Invalid member here, so Accept is 0 and is the value a field of this type holds
	/// before assignment.
	/// </summary>
	Accept,
	Request,
	Send,
}
public enum FadedBackgroundType {
	/// <summary>
	/// None is 0, so default(FadedBackgroundType) means no faded background.
	/// </summary>
	None,
	Popup,
	World,
	Tutorial,
	Loading,
}
public enum FeatureInfoType {
	Invalid = -1,
	AdvisorSelection,
	AdvisorPassiveBonus,
	AdvisorVerbose,
	Prestige,
	IAP,
	GoldEmpire,
	RewardProbability,
	Multipliers,
}
public enum FeatureState {
	Invalid = -1,
	Preview,
	Active,
	Scoring,
	Concluding,
}
public enum FestivalType {
	Invalid = -1,
	Easter,
	Summer,
	Halloween,
	Thanksgiving,
	Christmas,
	SuperBowl,
	Valentines,
	StPatricks,
	Spring,
	FathersDay,
	IndependenceDay,
	LaborDay,
	/// <summary>
	/// LaborDay is 11, and MotoCity is pinned to 20 with CapitalistHill following as 21, which
	/// leaves 12 to 19 unused.
	/// </summary>
	MotoCity = 20,
	CapitalistHill,
}
public enum FlyoffDepth {
	Maturation,
	World,
	Screens,
	Popups,
}
public enum FranchiseCategory {
	Invalid = -1,
	Food,
	Shopping,
	Entertainment,
	Industrial,
	Public,
	Commerce,
}
public enum FranchiseType {
	Invalid = -1,
	/// <summary>
	/// Values follow declaration order from 0, so only appending at the end keeps every existing
	/// member's value unchanged.
	/// </summary>
	FireworkFoundry,
	PaydayPawn,
	SlurpeeMart,
	ArchBurger,
	BassetHoundBuses,
	MotoCityStadium,
	AutoPartOutlet,
	SodaworksShop,
	CoffeeBeanBistro,
	MuseumOfRiches,
	NationalSpySupply,
	KickbackBank,
	CashCouture,
	MillionaireMovies,
	TimelessDiamonds,
	PlanetMoneywood,
	ToylandTreasury,
	PrizePaidArcade,
	TapTempura,
	NASTAPExchange,
	VolcanoVault,
	TycoonTowers,
	TriassicPark,
	LavaLabsEnergy,
	RayGunEmporium,
	DroidDepot,
	GalaxyNewsNetwork,
	Area52Labs,
	MilkyWayMine,
	SpaceJamCafe,
	Moonwalkers,
	MoonRockMarket,
	BlackHoleBank,
	PlutoniumPizza,
	KorbenCabs,
	GalacticGateway,
	DeepSeaSandwiches,
	UnderwaterLoans,
	ShipwreckFunpark,
	FishOilFracking,
	WarpSpeedWeddings,
	MultiverseMagic,
	BlackjackBeyond,
	SteakSpace,
	SuperStarSolar,
	EZMoneyHedgeFund,
	HatchmartSupercenter,
	EventHorizonFuels,
	BananaHammocks,
	NanasPrimeEats,
	PrimatePrimary,
	HungryHoard,
	BananaORama,
	TarPitTires,
	BarrelBoutique,
	CopaBanana,
	AlabananaUniversity,
	MonkeyMint,
	CircusBananimus,
	InfernoForge,
	MonkeyMarket,
	CandyConfections,
	DamselDungeon,
	AbracadabraAlchemy,
	MajesticMelodrama,
	MonkeyWrenchWorks,
	CavalierCuts,
	ApeXShipping,
	FancifulBananciful,
	MonkeyhattanProject,
	BANANASDAQ,
	ChimpDales,
}
public enum GiftWithPurchaseType {
	Invalid = -1,
	Generic,
	Sale,
	Pack,
}
public enum IncentType {
	Invalid = -1,
	IronSource,
	Tapjoy,
	VideoProvider,
}
public enum InputState {
	None,
	NewTouch,
	Hold,
	Drag,
	SwipeRelease,
	Release,
}
public enum InternalInterstitialType {
	Invalid = -1,
	/// <summary>
	/// Values step by 100, from PopupAdvisorGachaSale at 0 up to PopupVideoIncent at 2900.
	/// </summary>
	PopupAdvisorGachaSale = 0,
	PopupAdvisorProductAvailable = 100,
	PopupAdvisorProductKingdom = 200,
	PopupAdvisorProductLuckyEvent = 300,
	PopupCrateKeys = 400,
	PopupCurrencyGoldEmpire = 500,
	PopupCurrencyPremiumSale = 600,
	PopupCurrencyPremiumSubscriptionOffer = 700,
	PopupCurrencyPrestige = 800,
	PopupFacebookInfo = 900,
	PopupFestival = 1000,
	PopupFlashDeal = 1100,
	PopupGacha = 1200,
	PopupTokenGachaGold = 1300,
	PopupIronSource = 1400,
	PopupMidasTap = 1500,
	PopupProductRewardCrate = 1600,
	PopupProfitBoost = 1700,
	PopupProfitBoostProduct = 1800,
	PopupRateUs = 1900,
	PopupRemoveAds = 2000,
	PopupRewardVault = 2100,
	PopupSale = 2200,
	PopupStarterPack = 2300,
	PopupTapjoy = 2400,
	PopupTokenGacha = 2500,
	PopupTokenQuest = 2600,
	PopupTapMultiplier = 2700,
	PopupVideo = 2800,
	PopupVideoIncent = 2900,
}
public enum InterstitialPlacement {
	Invalid = -1,
	Debug,
	AdvisorSwap,
	BuyHouse,
	GameStart,
	GameQuit,
	Idle,
	LuckyEventAdDeclined,
	LuckyEventLumpSum,
	LuckyEventTimer,
	OfferwallDismiss,
	PopupAdvisorGachaDismiss,
	PopupConfirmationPremiumDismiss,
	PopupNotEnoughCurrencyDismiss,
	PopupProfitBoostDismiss,
	PopupRebuildDismiss,
	ScreenAdvisorSelectionDismiss,
	ScreenFortuneWheelDismiss,
	ScreenGoldEmpireDismiss,
	ScreenMapShow,
	ScreenPrestigeDismiss,
	ScreenRewardCratesDismiss,
	ScreenShopDismiss,
	ToastHouse,
}
public enum InterstitialTransactionItemType {
	Invalid = -1,
	DividerEnd,
	DividerStart,
	End,
	GateFail,
	GatePass,
	Pending,
	Start,
}
public enum KingdomType {
	Invalid = -1,
	DustValley,
	MotoCity,
	CapitalistHill,
	MoneyWood,
	Tapan,
	TycoonIsland,
	SkyForceOne,
	Moonwaukee,
	Marstropolis,
	PortEuropa,
	SpaceVegas,
	HomeworldZeta,
	RioDeBonobo,
	Bananarock,
	Apelantis,
	Bananalot,
	Gorillondon,
	Chimpopolis,
	/// <summary>
	/// Chimpopolis is 17, and the three members from here stand apart at 101, 102 and 200.
	/// </summary>
	RocketToSpace = 101,
	PortalToJungle = 102,
	ComingSoon = 200,
}
public enum LineageType {
	Invalid = -1,
	Earth,
	Space,
	Jungle,
}
public enum LuckyEventDoubling {
	None,
	CurrencyPremium,
	IncentVideo,
}
public enum LuckyEventSize {
	Invalid = -1,
	Small,
	Big,
}
public enum LuckyEventType {
	Invalid = -1,
	CurrencySoft,
	CurrencyPremium,
	/// <summary>
	/// CurrencyPremium is 1, so 2 is skipped; MaturationIncome is 3 and the members after it count
	/// on to TokenProductCurrencySoft at 11.
	/// </summary>
	MaturationIncome = 3,
	TapIncome,
	TapCrit,
	TokenPrestige,
	TokenGachaBronze,
	TokenGachaSilver,
	TokenGachaGold,
	TokenProfitBoost,
	TokenProductCurrencySoft,
}
public enum MenuBannerInfoType {
	Invalid = -1,
	Default,
	FortuneWheelVideo,
	GoldEmpireVideo,
	PrestigeCurrencyVideo,
	TapjoyDailyBonus,
	GachaSales,
	FestivalAdvisors,
	GachaEvent,
}
public enum MusicState {
	/// <summary>
	/// Stopped is 0, so an unassigned MusicState reads as stopped.
	/// </summary>
	Stopped,
	Playing,
	Paused,
	FadingIn,
	FadingOut,
	Ducking,
	Ducked,
	Lifting,
}
