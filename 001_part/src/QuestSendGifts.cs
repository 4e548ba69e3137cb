/*
 * A quest whose goal is a serialized value and whose weight reads as 0 while the Facebook reward
 * manager is unavailable. It does not override setup, so any other weight is whatever the base
 * class holds. editor_validate sets the quest type to SendGifts.
 */
using UnityEngine;

/*==============================================================================
[Comments]

This class holds data for Send Gifts quest
==============================================================================*/

//
// QuestSendGifts
//
public class QuestSendGifts : QuestBase
{
	//
	//
	//Variables
	#region structs, get/set
	//=========================================================
	// properties
	//=========================================================
	public override double Goal
	{
		get
		{
			return m_goal_value;
		}
	}

	public override int Weight
	{
		get
		{
			// When unavailable the weight is 0; otherwise the base weight passes through
			// unchanged.
			if(!FacebookRewardManager.IsAvailable)
			{
				return 0;
			}

			return base.Weight;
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
	public override void editor_validate()
	{
		base.editor_validate();
		// Set after base validation, so SendGifts is the type that remains.
		m_quest_type = QuestType.SendGifts;
	}
	#endregion
}
