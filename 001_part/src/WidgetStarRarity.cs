/*
 * Shows a star icon for one of three sources: advisor rarity, quest category or tier type. Each
 * populate overload sets its source, resets the other two to Invalid and calls refresh. refresh
 * looks up the sprite name in the matching static table and passes it to the icon. OnEnable
 * repeats refresh, so values set in the inspector also display.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetStarRarity : MonoBehaviour
{
	[SerializeField] WidgetIcon2D m_icon;
	/// <summary>
	/// Inspector-editable sources, all Invalid by default; refresh keeps at most one of them set.
	/// </summary>
	[SerializeField] AdvisorRarity m_advisor_rarity = AdvisorRarity.Invalid;
	[SerializeField] QuestCategory m_quest_category = QuestCategory.Invalid;
	[SerializeField] TierType m_tier_type = TierType.Invalid;

	public static readonly Dictionary<AdvisorRarity, string> ADVISOR_RARITY_SPRITE = new Dictionary<AdvisorRarity, string>()
	{
		{ AdvisorRarity.Invalid,	string.Empty},
		{ AdvisorRarity.OneStar,	"IconStarOne" },
		{ AdvisorRarity.TwoStar,	"IconStarTwo" },
		{ AdvisorRarity.ThreeStar,	"IconStarThree" },
		{ AdvisorRarity.FourStar,	"IconStarFour" },
		{ AdvisorRarity.FiveStar,	"IconStarFive" },
	};

	/// <summary>
	/// Rare quest categories and tier types reuse the advisor star sprites, with bronze matching
	/// two stars up to platinum matching five.
	/// </summary>
	public static readonly Dictionary<QuestCategory, string> QUEST_CATEGORY_SPRITE = new Dictionary<QuestCategory, string>()
	{
		{ QuestCategory.Invalid,						string.Empty},
		{ QuestCategory.FestivalCapitalistHill,			string.Empty},
		{ QuestCategory.FestivalChristmas,				string.Empty},
		{ QuestCategory.FestivalEaster,					string.Empty},
		{ QuestCategory.FestivalFathersDay,				string.Empty},
		{ QuestCategory.FestivalHalloween,				string.Empty},
		{ QuestCategory.FestivalIndependenceDay,		string.Empty},
		{ QuestCategory.FestivalLaborDay,				string.Empty},
		{ QuestCategory.FestivalMotoCity,				string.Empty},
		{ QuestCategory.FestivalSpring,					string.Empty},
		{ QuestCategory.FestivalStPatricks,				string.Empty},
		{ QuestCategory.FestivalSummer,					string.Empty},
		{ QuestCategory.FestivalSuperBowl,				string.Empty},
		{ QuestCategory.FestivalThanksgiving,			string.Empty},
		{ QuestCategory.FestivalValentines,				string.Empty},
		{ QuestCategory.RareBronze,						"IconStarTwo" },
		{ QuestCategory.RareSilver,						"IconStarThree" },
		{ QuestCategory.RareGold,						"IconStarFour" },
		{ QuestCategory.RarePlatinum,					"IconStarFive" },
		{ QuestCategory.Standard,						string.Empty},
		{ QuestCategory.Story,							string.Empty},
		{ QuestCategory.VideoEvent,						string.Empty},
	};

	public static readonly Dictionary<TierType, string> TIER_TYPE_SPRITE = new Dictionary<TierType, string>()
	{
		{ TierType.Invalid,	string.Empty},
		{ TierType.Bronze,	"IconStarTwo" },
		{ TierType.Silver,	"IconStarThree" },
		{ TierType.Gold,	"IconStarFour" },
		{ TierType.Platinum,"IconStarFive" },
		{ TierType.Global,	string.Empty},
		{ TierType.None,	string.Empty},
	};

	public void populate(AdvisorRarity advisor_rarity)
	{
		m_advisor_rarity = advisor_rarity;
		m_quest_category = QuestCategory.Invalid;
		m_tier_type = TierType.Invalid;
		refresh();
	}

	public void populate(QuestCategory quest_category)
	{
		m_advisor_rarity = AdvisorRarity.Invalid;
		m_quest_category = quest_category;
		m_tier_type = TierType.Invalid;
		refresh();
	}

	public void populate(TierType tier_type)
	{
		m_advisor_rarity = AdvisorRarity.Invalid;
		m_quest_category = QuestCategory.Invalid;
		m_tier_type = tier_type;
		refresh();
	}

	void refresh()
	{
		// Checked in order, and the first non-Invalid source clears the others. When several are
		// set, advisor rarity wins over quest category, which wins over tier type. A value missing
		// from its table makes the indexer throw KeyNotFoundException.
		if (m_advisor_rarity != AdvisorRarity.Invalid)
		{
			m_quest_category = QuestCategory.Invalid;
			m_tier_type = TierType.Invalid;
			m_icon.change_sprite(ADVISOR_RARITY_SPRITE[m_advisor_rarity]);
		}

		if (m_quest_category != QuestCategory.Invalid)
		{
			m_advisor_rarity = AdvisorRarity.Invalid;
			m_tier_type = TierType.Invalid;
			m_icon.change_sprite(QUEST_CATEGORY_SPRITE[m_quest_category]);
		}

		if (m_tier_type != TierType.Invalid)
		{
			m_advisor_rarity = AdvisorRarity.Invalid;
			m_quest_category = QuestCategory.Invalid;
			m_icon.change_sprite(TIER_TYPE_SPRITE[m_tier_type]);
		}
	}

	void OnEnable()
	{
		refresh();
	}
}
