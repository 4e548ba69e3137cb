/// <summary>
/// Groups quests into code blocks: standard and story below 30, rare tiers 30 to 33, festivals from
/// 100 and the video event at 200.
/// </summary>
public enum QuestCategory
{
	Invalid						= -1,
	Standard					= 0,
	Story						= 10,
	RareBronze					= 30,
	RareSilver					= 31,
	RareGold					= 32,
	RarePlatinum				= 33,
	FestivalEaster				= 100,
	FestivalSummer				= 101,
	FestivalHalloween			= 102,
	FestivalThanksgiving		= 103,
	FestivalChristmas			= 104,
	FestivalSuperBowl			= 105,
	FestivalValentines			= 106,
	FestivalStPatricks			= 107,
	FestivalSpring				= 108,
	FestivalFathersDay			= 109,
	FestivalIndependenceDay		= 110,
	FestivalLaborDay			= 111,
	/// <summary>
	/// MotoCity and CapitalistHill sit at 120 and 121, apart from the 100 to 111 festival run.
	/// </summary>
	FestivalMotoCity			= 120,
	FestivalCapitalistHill		= 121,
	VideoEvent					= 200
}
