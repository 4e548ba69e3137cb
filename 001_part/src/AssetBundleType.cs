/// <summary>
/// Kinds of asset bundle. The festival entries run from 0 upward after Invalid, with explicit jumps
/// to 20, 21 and 50.
/// </summary>
public enum AssetBundleType
{
	Invalid = -1,
	FestivalEaster,
	FestivalSummer,
	FestivalHalloween,
	FestivalThanksgiving,
	FestivalChristmas,
	FestivalSuperBowl,
	FestivalValentines,
	FestivalStPatricks,
	FestivalSpring,
	FestivalFathersDay,
	FestivalIndependenceDay,
	FestivalLaborDay,
	FestivalMotoCity = 20,
	FestivalCapitalistHill = 21,
	Tournaments = 50
}
