/// <summary>
/// Holds the descriptors of one quest: its quest type, plus an optional advisor, rarity, building,
/// festival, franchise, kingdom, lineage and tier, and a numeric Delta. All setters are private, so
/// set and clear are the only writers. set fills every property from a loose argument list, and
/// clear resets them all to null, Invalid or 0.0.
/// </summary>
public class QuestMetaData
{
	public QuestMetaData()
	{
		
	}

	public AdvisorBase Advisor
	{
		get;
		private set;
	}
	
	public AdvisorRarity AdvisorRarity
	{
		get;
		private set;
	}
	
	public BuildingType BuildingType
	{
		get;
		private set;
	}
	
	public FestivalType FestivalType
	{
		get;
		private set;
	}
	
	public FranchiseCategory FranchiseCategory
	{
		get;
		private set;
	}
	
	public FranchiseType FranchiseType
	{
		get;
		private set;
	}
	
	public KingdomType KingdomType
	{
		get;
		private set;
	}
	
	public LineageType LineageType
	{
		get;
		private set;
	}
	
	public QuestType QuestType
	{
		get;
		private set;
	}
	
	public TierType TierType
	{
		get;
		private set;
	}
	
	public double Delta
	{
		get;
		private set;
	}

	/// <summary>
	/// Invalid marks each enum as unset, Advisor becomes null and Delta returns to zero.
	/// </summary>
	public void clear()
	{
		Advisor = null;
		AdvisorRarity = AdvisorRarity.Invalid;
		BuildingType = BuildingType.Invalid;
		FestivalType = FestivalType.Invalid;
		FranchiseCategory = FranchiseCategory.Invalid;
		FranchiseType = FranchiseType.Invalid;
		KingdomType = KingdomType.Invalid;
		LineageType = LineageType.Invalid;
		QuestType = QuestType.Invalid;
		TierType = TierType.Invalid;
		Delta = 0.0;
	}

	public void set(QuestType quest_type, params object[] args)
	{
		QuestType = quest_type;
		// Every lookup gets the whole args array and a type parameter, and the enum lookups pass
		// Invalid as their fallback value.
		Advisor = GameHelperTycoon.get<AdvisorBase>(args);
		AdvisorRarity = GameHelperTycoon.get_enum<AdvisorRarity>(args, AdvisorRarity.Invalid);
		BuildingType = GameHelperTycoon.get_enum<BuildingType>(args, BuildingType.Invalid);
		FestivalType = GameHelperTycoon.get_enum<FestivalType>(args, FestivalType.Invalid);
		FranchiseCategory = GameHelperTycoon.get_enum<FranchiseCategory>(args, FranchiseCategory.Invalid);
		FranchiseType = GameHelperTycoon.get_enum<FranchiseType>(args, FranchiseType.Invalid);
		KingdomType = GameHelperTycoon.get_enum<KingdomType>(args, KingdomType.Invalid);
		LineageType = GameHelperTycoon.get_enum<LineageType>(args, LineageType.Invalid);
		TierType = GameHelperTycoon.get_enum<TierType>(args, TierType.Invalid);

		// A double is tried first; if it is zero or negative, an int lookup with fallback -1
		// replaces it. For example, a -1.0 fallback from the double lookup leads to the int
		// lookup, and that lookup's own -1 fallback would leave Delta at -1.0.
		Delta = GameHelperTycoon.get_double(args, -1, -1.0);
		if (Delta <= 0)
		{
			Delta = GameHelperTycoon.get_int(args, -1, -1);
		}
	}
}
