/*
 * Defines one achievement threshold: a statistic and the goal value that statistic must reach.
 * Progress reads the statistic from Statistics, either game-wide or scoped to the lineage passed
 * to setup, and IsGoalReached compares it with the goal. The description is built lazily from a
 * localization key. Its {0} placeholder is filled with a goal-specific value such as a formatted
 * amount, a currency label or a kingdom name. UniqueID and the description are cached in
 * unserialized fields, so editor_validate clears the ID after edits.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class AchievementTier : DefinitionBase
{
	[SerializeField]
	private double m_goal_value;

	[SerializeField]
	private string m_localization_key;

	private string m_description;

	private string m_unique_id;

	[SerializeField]
	private StatisticType m_statistic_type = StatisticType.Invalid;

	private LineageType m_lineage_type = LineageType.Invalid;

	public override string UniqueID
	{
		get
		{
			// The ID is the statistic's cached name followed by the goal formatted with group
			// separators and no decimals. For example, a goal of 5000 appends "5,000" under a
			// culture that groups with commas, so the result depends on the current culture.
			if (string.IsNullOrEmpty(this.m_unique_id))
			{
				this.m_unique_id = EnumCache.STATISTICS_TYPE[this.m_statistic_type] + this.m_goal_value.ToString("N0");
			}
			return this.m_unique_id;
		}
	}

	public override int SortWeight
	{
		get
		{
			return (int)this.m_statistic_type;
		}
		set
		{
		}
	}

	public double Progress
	{
		get
		{
			// Invalid means setup was never called or was given Invalid, so the game-wide
			// statistic is read instead of a lineage-specific one.
			if (this.m_lineage_type == LineageType.Invalid)
			{
				return Statistics.get_statistic(this.m_statistic_type);
			}
			return Statistics.get_statistic(this.m_lineage_type, this.m_statistic_type);
		}
	}

	public double GoalValue
	{
		get
		{
			return this.m_goal_value;
		}
	}

	public string Description
	{
		get
		{
			// If the localized text is empty, the cached field stays empty and localize_strings
			// runs again on every read.
			if (string.IsNullOrEmpty(this.m_description))
			{
				this.localize_strings();
			}
			return this.m_description;
		}
	}

	public bool IsGoalReached
	{
		get
		{
			return this.Progress >= this.GoalValue;
		}
	}

	public StatisticType StatisticType
	{
		get
		{
			return this.m_statistic_type;
		}
	}

	public override void editor_validate()
	{
		// Clearing the cached ID makes UniqueID rebuild it from the edited statistic and goal on
		// the next read.
		this.m_unique_id = null;
		this.m_editor_display_name = string.Format("{0} [{1}]", this.m_statistic_type, StringDefinitions.double_to_string(this.m_goal_value, 2, true));
	}

	public void setup(LineageType lineage_type)
	{
		this.m_lineage_type = lineage_type;
	}

	public void localize_strings()
	{
		if (this.m_statistic_type == StatisticType.CollectedLuckyEvents)
		{
			// A goal of 1 or less uses the singular key, and anything above appends "_PLURAL". For
			// example, a goal of 3 selects the plural name.
			string key = ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value + ((this.m_goal_value <= 1.0) ? string.Empty : "_PLURAL");
			this.m_description = Localization.Format(this.m_localization_key, new object[]
			{
				StringDefinitions.double_to_string(this.m_goal_value, 2, true),
				Localization.Get(key)
			});
			return;
		}
		this.m_description = Localization.Get(this.m_localization_key);
		// Templates without a placeholder are kept as they are, skipping the value formatting
		// below.
		if (!this.m_description.Contains("{0}"))
		{
			return;
		}
		string value = string.Empty;
		switch (this.m_statistic_type)
		{
		case StatisticType.AcquiredCurrencySoft:
		case StatisticType.SpentCurrencySoft:
		case StatisticType.CurrentCurrencySoft:
		case StatisticType.MaxCurrencySoft:
			// The currency label is looked up by the lineage stored by setup, so the same goal
			// reads with that lineage's soft currency.
			value = StringDefinitions.build_string(KingdomManager.CURRENCY_SOFT[this.m_lineage_type], this.m_goal_value, 0, 2, true);
			break;
		case StatisticType.AcquiredCurrencyPrestige:
		case StatisticType.SpentCurrencyPrestige:
		case StatisticType.CurrentCurrencyPrestige:
		case StatisticType.MaxCurrencyPrestige:
			value = StringDefinitions.build_string(KingdomManager.CURRENCY_PRESTIGE[this.m_lineage_type], this.m_goal_value, 0, 2, true);
			break;
		case StatisticType.PurchasedHouseA:
		case StatisticType.PurchasedHouseB:
		case StatisticType.PurchasedHouseC:
		case StatisticType.PurchasedHouseD:
		case StatisticType.PurchasedHouseE:
		case StatisticType.PurchasedHouseF:
		case StatisticType.PurchasedHouseG:
		case StatisticType.PurchasedHouseH:
		case StatisticType.PurchasedHouseI:
			value = this.get_kingdom_display_name();
			break;
		default:
			value = StringDefinitions.double_to_string(this.m_goal_value, 2, true);
			break;
		}
		this.m_description = Localization.Format(this.m_localization_key, new object[]
		{
			value
		});
	}

	/// <summary>
	/// Maps each purchased-house statistic to the display name of its kingdom; any other statistic
	/// yields an empty string.
	/// </summary>
	private string get_kingdom_display_name()
	{
		switch (this.m_statistic_type)
		{
		case StatisticType.PurchasedHouseA:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.DustValley];
		case StatisticType.PurchasedHouseB:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.MotoCity];
		case StatisticType.PurchasedHouseC:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.CapitalistHill];
		case StatisticType.PurchasedHouseD:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.MoneyWood];
		case StatisticType.PurchasedHouseE:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.Tapan];
		case StatisticType.PurchasedHouseF:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.TycoonIsland];
		case StatisticType.PurchasedHouseG:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.SkyForceOne];
		case StatisticType.PurchasedHouseH:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.Moonwaukee];
		case StatisticType.PurchasedHouseI:
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType.Marstropolis];
		default:
			return string.Empty;
		}
	}
}
