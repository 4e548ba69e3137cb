/*
 * Describes one VIP level as a serialized definition. The level number serves as its ID, display
 * name and sort weight, alongside bonus coefficients, a crate-key count and lucky-event seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class VIPLevel : DefinitionBase
{
	public override string DisplayName { get { return string.Format("Level {0}", m_level); } }
	public override string UniqueID { get { return m_level.ToString(); } }
	public override int SortWeight { get { return m_level; } set {} }

	public int Level { get { return m_level; } }
	/// <summary>
	/// Point thresholds are fixed in code per level, not serialized. Any level outside 0 to 6, for
	/// example 7, yields int.MaxValue (2147483647).
	/// </summary>
	public int RequiredPoints
	{
		get
		{
			switch(m_level)
			{
				case 0: return 0;
				// Level 1 needs just one point, so any nonzero total reaches it.
				case 1: return 1;
				case 2: return 350;
				case 3: return 4250;
				case 4: return 12500;
				case 5: return 25000;
				case 6: return 50000;
				default: return int.MaxValue;
			}
		}
	}
	public double CoefficientCurrencyPremium { get { return m_coefficient_currency_premium; } }
	public double CoefficientCurrencyPrestige { get { return m_coefficient_currency_prestige; } }
	public double CoefficientOfflineIncome { get { return m_coefficient_offline_income; } }
	public int NumCrateKey { get { return m_num_crate_key; } }
	public double SecondsLuckyEvent { get { return m_seconds_lucky_event; } }

	[SerializeField] private int m_level;

	[SerializeField] private double m_coefficient_currency_premium;
	[SerializeField] private double m_coefficient_currency_prestige;
	[SerializeField] private double m_coefficient_offline_income;
	[SerializeField] private double m_seconds_lucky_event;

	[SerializeField] private int m_num_crate_key;
}
