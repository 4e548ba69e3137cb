/*
 * A quest whose goal is a serialized value and whose weight is loaded from an A/B variable in
 * setup. The weight reads as 0 whenever the Facebook reward manager is unavailable.
 * editor_validate sets the quest type to InviteFriends after the base validation.
 */
using UnityEngine;

/*==============================================================================
[Comments]

This class holds data for Invite Friends quest
==============================================================================*/
public class QuestInviteFriends : QuestBase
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
			// Returns 0 regardless of the weight setup stored, for as long as the reward manager
			// is unavailable.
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
	public override void setup()
	{
		// call first
		base.setup();

		// Overwrites any weight base.setup assigned, which is why base.setup must run first.
		m_weight = ABVariables.QUEST_WEIGHT_INVITE_FRIENDS.Value;
	}

	public override void editor_validate()
	{
		base.editor_validate();
		// Assigned after base validation, so this type is the one that remains.
		m_quest_type = QuestType.InviteFriends;
	}
	#endregion
}
