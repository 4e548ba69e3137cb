using System;
using UnityEngine;

/*==============================================================================
[Comments]

Base of the single-type quests shown by WidgetQuest. Progress is kept in
SaveSystem under "QuestBase::<QuestType>::" keys.
==============================================================================*/
[Serializable]
public abstract class QuestBase : DefinitionBase
{
	public static event Action<QuestBase> on_quest_complete_event;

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

	public PlayerResourceDelta CompleteNowPrice { get { return m_complete_now_price; } }
	public string Description { get { return Localization.Format(m_localization_key, StringDefinitions.double_to_string(Goal)); } }
	public string Sprite { get { return m_sprite; } }

	public double Progress
	{
		get { return SaveSystem.get_double(get_save_key("Progress")); }
		private set { SaveSystem.set_double(get_save_key("Progress"), value); }
	}

	/// <summary>
	/// Progress when the quest was set up; the progress bar fills from here to Goal.
	/// </summary>
	public double ProgressInitial
	{
		get { return SaveSystem.get_double(get_save_key("ProgressInitial")); }
	}

	public double ProgressLastSeen
	{
		get { return SaveSystem.get_double(get_save_key("ProgressLastSeen")); }
		set { SaveSystem.set_double(get_save_key("ProgressLastSeen"), value); }
	}

	public override string UniqueID { get { return EnumCache.QUEST_TYPE[m_quest_type]; } }

	public override int SortWeight
	{
		get { return (int)m_quest_type; }
		set { }
	}
	#endregion

	#region Internal
	//========================================
	// internal
	//========================================
	[SerializeField] protected QuestType m_quest_type = QuestType.Invalid;
	[SerializeField] protected int m_weight;
	[SerializeField] private PlayerResourceDelta m_complete_now_price;
	[SerializeField] private string m_localization_key = string.Empty;
	[SerializeField] private string m_sprite = string.Empty;
	#endregion

	//
	//
	//Functions
	#region Interface
	//=========================================================
	// interface
	//=========================================================
	/// <summary>
	/// Records the starting progress the first time the quest is set up.
	/// </summary>
	public virtual void setup()
	{
		string key = get_save_key("ProgressInitial");
		if (!SaveSystem.has_key(key))
		{
			SaveSystem.set_double(key, Progress);
		}
	}

	/// <summary>
	/// Finishes the quest for a quest token, or else for CompleteNowPrice.
	/// </summary>
	public void complete_now()
	{
		if (Progress >= Goal)
		{
			return;
		}

		if (!PlayerResourceManager.remove_amount(PlayerResourceType.TokenQuest, 1, PlayerResourceSource.QuestSkip)
			&& !PlayerResourceManager.remove_amount(m_complete_now_price, PlayerResourceSource.QuestSkip))
		{
			return;
		}

		Progress = Goal;

		if (on_quest_complete_event != null)
		{
			on_quest_complete_event(this);
		}
	}
	#endregion

	private string get_save_key(string name)
	{
		return string.Format("QuestBase::{0}::{1}", UniqueID, name);
	}
}
