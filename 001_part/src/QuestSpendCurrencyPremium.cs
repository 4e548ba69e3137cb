/*
 * A quest with a serialized goal value and a weight loaded from an A/B variable during setup. It
 * has no availability check, and editor_validate sets the quest type to SpendCurrencyPremium after
 * base validation.
 */
using UnityEngine;

/*==============================================================================
[Comments]

This class holds data for premium currency quest
==============================================================================*/


//
// QuestSpendCurrencyPremium
//
public class QuestSpendCurrencyPremium : QuestBase
{
	//
	//
	//Variables
	#region structs, get/set
	//========================================
	// properties
	//========================================
	public override double Goal
	{
		get
		{
			// The goal is whatever was serialized into m_goal_value; nothing here computes it.
			return m_goal_value;
		}
	}
	#endregion

	#region Internal
	//========================================
	// internal
	//========================================
	// cache
	[SerializeField] private double m_goal_value;
	#endregion

	//
	//
	//Functions
	#region Interface
	//=========================================================
	// interface
	//=========================================================
	public override void setup()
	{
		// call first
		base.setup();

		// Base setup runs first, so this A/B weight replaces any weight it assigned.
		m_weight = ABVariables.QUEST_WEIGHT_SPEND_CURRENCY_PREMIUM.Value;
	}

	public override void editor_validate()
	{
		base.editor_validate();
		// Assigned after base validation, so this type is the one kept.
		m_quest_type = QuestType.SpendCurrencyPremium;
	}
	#endregion
}
