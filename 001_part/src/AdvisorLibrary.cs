/// <summary>
/// Enumerations that classify advisors: star rarity, list sort order, where an advisor came from
/// and how it is unlocked. Each one reserves -1 for Invalid and starts its real values at 0.
/// </summary>
public enum AdvisorRarity
{
	Invalid = -1,
	OneStar = 0,
	TwoStar = 1,
	ThreeStar = 2,
	FourStar = 3,
	FiveStar = 4,
}

/// <summary>
/// Values after ActivationDate carry no explicit number, so they count up by one from 0.
/// </summary>
public enum AdvisorSortType
{
	Invalid = -1,
	ActivationDate = 0,
	Perk,
	Rarity,
	DisplayName,
	Owned,
}

public enum AdvisorSource
{
	Invalid = -1,
	Debug	= 0,
	Festival,
	GachaBronze,
	GachaSilver,
	GachaGold,
	GoldEmpire,
	Pack,
	Shop,
	Tournament,
	Tutorial,
	UnitTest
}

/// <summary>
/// Explicit values leave gaps in the numbering. Each entry that follows an explicit value counts up
/// from it, so FestivalEasterGacha is 11 and FestivalMotoCityGacha is 51.
/// </summary>
public enum AdvisorUnlockType
{
	Invalid = -1,
	Gacha = 0,
	GoldEmpire,
	Tournament,
	Tutorial,
	FestivalEaster = 10,
	FestivalEasterGacha,
	FestivalSummer,
	FestivalSummerGacha,
	FestivalHalloween,
	FestivalHalloweenGacha,
	FestivalThanksgiving,
	FestivalThanksgivingGacha,
	FestivalChristmas,
	FestivalChristmasGacha,
	FestivalSuperBowl,
	FestivalSuperBowlGacha,
	FestivalValentines,
	FestivalValentinesGacha,
	FestivalStPatricks,
	FestivalStPatricksGacha,
	FestivalSpring,
	FestivalSpringGacha,
	FestivalFathersDay,
	FestivalFathersDayGacha,
	FestivalIndependenceDay,
	FestivalIndependenceDayGacha,
	FestivalLaborDay,
	FestivalLaborDayGacha,
	FestivalMotoCity = 50,
	FestivalMotoCityGacha,
	FestivalCapitalistHill,
	FestivalCapitalistHillGacha,
}
