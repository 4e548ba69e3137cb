/*
 * Abstract base for quests identified by a single QuestType: subclasses supply Goal and may
 * override Weight and setup, while UniqueID and SortWeight both derive from the quest type.
 */
using System;
using UnityEngine;

/*==============================================================================
[Comments]

Base of the single-type quests.
==============================================================================*/
[Serializable]
public abstract class QuestBase : DefinitionBase
{
	//
	//
	//Variables
	#region structs, get/set
	//=========================================================
	// properties
	//=========================================================
	public abstract double Goal { get; }

	/// <summary>
	/// Zero keeps the quest out of selection.
	/// </summary>
	public virtual int Weight
	{
		get { return m_weight; }
	}

	/// <summary>
	/// The cached name of the quest type, so two quests of the same type share one ID.
	/// </summary>
	public override string UniqueID { get { return EnumCache.QUEST_TYPE[m_quest_type]; } }

	public override int SortWeight
	{
		// Sort order follows the QuestType enum values; assignments are ignored.
		get { return (int)m_quest_type; }
		set { }
	}
	#endregion

	#region Internal
	//========================================
	// internal
	//========================================
	[SerializeField] protected QuestType m_quest_type = QuestType.Invalid;
	/// <summary>
	/// Authored weight, returned as is unless a subclass overrides Weight.
	/// </summary>
	[SerializeField] protected int m_weight;
	#endregion

	//
	//
	//Functions
	#region Interface
	//=========================================================
	// interface
	//=========================================================
	public virtual void setup()
	{
	}
	#endregion
}
