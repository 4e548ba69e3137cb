/*
 * Tracks one festival objective, made of a main reward plus sub-objectives that each unlock a
 * reward once enough festival currency is held. setup must run first: it subscribes to the global
 * reward-claim event, builds the rewards and derives the save keys under which claimed flags
 * persist. Progress and readiness are read live from those saved flags and from currency amounts.
 * When a festival-sourced reward is claimed, the listener matches it by reference against the main
 * reward and then each sub-objective's reward, and marks the one that matches as claimed.
 */
using System;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
/// Festival Objective
///////////////////////////////////////////////////////////////////////////////
[Serializable]
public class FestivalObjective : DefinitionBase
{
	/// <summary>
	/// Fixed reward, used only when m_reward_advisor has an empty UniqueID.
	/// </summary>
	[SerializeField] RewardPlayerResource m_reward;
	[SerializeField] RewardAdvisor m_reward_advisor;
	/// <summary>
	/// Suffix appended to the base key passed to setup or clear_data; the combined key is also the
	/// prefix for every sub-objective key.
	/// </summary>
	[SerializeField] string m_save_key = string.Empty;
	/// <summary>
	/// Exposed only through Requirement; Progress does not consult it.
	/// </summary>
	[SerializeField] double m_requirement = 1;
	[SerializeField] SubObjective[] m_sub_objectives = null;

	public RewardBase Reward { get; private set; }

	/// <summary>
	/// Stays null until setup or clear_data builds it, so IsClaimed and everything that reads it
	/// need one of those calls first. Example: base "F_" plus key "O1" gives "F_O1", and a
	/// sub-objective key "A" then becomes "F_O1A".
	/// </summary>
	string m_save_key_is_claimed = null;

	/// <summary>
	/// Sum of the sub-objective goals, computed only in editor_validate.
	/// </summary>
	int m_sort_weight = 0;

	///////////////////////////////////////////////////////////////////////////
	/// DefinitionBase Methods
	///////////////////////////////////////////////////////////////////////////
	public override string UniqueID => m_save_key;

	public override int SortWeight
	{
		get { return m_sort_weight; }
		// Ignores assigned values; the weight comes only from editor_validate.
		set { }
	}

	public override string DisplayName
	{
		get
		{
			if (Reward == null)
			{
				// Builds the reward lazily so a name is available even before setup.
				build_reward();
			}

			return Reward != null ? Reward.DisplayName : "TODO";
		}
	}
	///////////////////////////////////////////////////////////////////////////
	/// Methods
	///////////////////////////////////////////////////////////////////////////
	public bool IsEverythingClaimed
	{
		get
		{
			// The main claim is checked first; the loop below then requires every sub-objective to
			// be claimed as well.
			if (!IsClaimed)
			{
				return false;
			}

			for (int i = 0; i < m_sub_objectives.Length; i++)
			{
				if (!m_sub_objectives[i].IsClaimed)
				{
					return false;
				}
			}

			return true;
		}
	}

	public bool IsClaimed
	{
		get { return SaveSystem.get_bool(m_save_key_is_claimed); }
		private set { SaveSystem.set_bool(m_save_key_is_claimed, value); }
	}

	public bool IsRewardReady
	{
		// Dereferences Reward, so setup or build_reward must have run.
		get { return !IsClaimed && !Reward.IsClaimed && Progress >= 1; }
	}

	public float Progress
	{
		get
		{
			if (IsClaimed)
			{
				return 1;
			}

			// With no sub-objectives, an unclaimed objective stays at 0 and never becomes ready.
			if (m_sub_objectives.Length == 0)
			{
				return 0;
			}

			int num_completed = 0;
			for (int i = 0; i < m_sub_objectives.Length; i++)
			{
				if (m_sub_objectives[i].Progress >= 1)
				{
					num_completed++;
				}
			}

			// Counts only fully completed sub-objectives. Example: 3 of 4 at full progress gives
			// 0.75.
			return Mathf.Clamp01((float)num_completed / m_sub_objectives.Length);
		}
	}

	public double Requirement
	{
		get => m_requirement;
	}

	public SubObjective[] SubObjectives
	{
		get => m_sub_objectives;
	}

	/// //////////////////////////////////////////////////////////////////////
	/// Methods
	/// //////////////////////////////////////////////////////////////////////
	public void setup(FestivalType festival_type, string save_key_base)
	{
		// Each call adds another subscription to the static event.
		add_listeners();
		build_reward();

		// Must be set before the sub-objectives are set up, because it is their key prefix.
		m_save_key_is_claimed = save_key_base + m_save_key;

		for (int i = 0; i < m_sub_objectives.Length; i++)
		{
			m_sub_objectives[i].setup(festival_type, m_save_key_is_claimed);
		}
	}

	public void clear_data(string save_key_base)
	{
		// Data is removed only while the festival feature state is Invalid; in any other state the
		// call does nothing.
		if (FestivalManager.FeatureState != FeatureState.Invalid)
		{
			return;
		}

		m_save_key_is_claimed = save_key_base + m_save_key;

		for (int i = 0; i < m_sub_objectives.Length; i++)
		{
			m_sub_objectives[i].clear_data(m_save_key_is_claimed);
		}

		SaveSystem.delete_key(m_save_key_is_claimed, SaveKeyType.Other);
	}

	public int count_unclaimed_rewards()
	{
		// Example: main reward ready and two sub-objectives ready gives 3.
		int num_unclaimed_rewards = IsRewardReady ? 1 : 0;

		for (int i = 0; i < m_sub_objectives.Length; i++)
		{
			if (m_sub_objectives[i].IsRewardReady)
			{
				num_unclaimed_rewards++;
			}
		}

		return num_unclaimed_rewards;
	}

	public void editor_validate(FestivalType festival_type)
	{
		build_reward();
		Reward.editor_validate(festival_type);
		m_editor_display_name = string.Format("[{0}] {1}", m_save_key, Reward.EditorDisplayName);
		m_sort_weight = 0;
		for (int i = 0; i < m_sub_objectives.Length; i++)
		{
			SubObjective next_sub_objective = m_sub_objectives[i];
			next_sub_objective.editor_validate(festival_type);
			// Goals are truncated to int by SubObjective.SortWeight. Example: goals 100.7 and 50
			// sum to 150.
			m_sort_weight += next_sub_objective.SortWeight;
		}
	}

	void add_listeners()
	{
		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	void build_reward()
	{
		// Prioritize the advisor reward over the fixed reward if one is assigned
		if (!string.IsNullOrEmpty(m_reward_advisor.UniqueID))
		{
			Reward = m_reward_advisor.build(RewardSource.Festival);
		}
		else
		{
			Reward = m_reward.build(RewardSource.Festival);
		}
	}

	/// <summary>
	/// Receives every reward claim in the game, so it filters by source and then matches by
	/// reference.
	/// </summary>
	void on_reward_claim_listener(RewardBase reward)
	{
		// Evaluated before this claim is recorded, so the unsubscribe takes effect on a later
		// claim.
		if (IsEverythingClaimed)
		{
			RewardBase.on_reward_claim_event -= on_reward_claim_listener;
		}

		if (reward.Source != RewardSource.Festival)
		{
			return;
		}

		// Reference equality means the reward must be the instance made by the last build_reward
		// call.
		if (reward == Reward)
		{
			IsClaimed = true;
			return;
		}

		for (int i = 0; i < m_sub_objectives.Length; i++)
		{
			SubObjective next_sub_objective = m_sub_objectives[i];

			if (reward == next_sub_objective.Reward)
			{
				next_sub_objective.IsClaimed = true;
				return;
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	/// Sub Objective Class
	///////////////////////////////////////////////////////////////////////////

	[Serializable]
	public class SubObjective : DefinitionBase
	{
		[SerializeField] RewardPlayerResource m_reward;
		[SerializeField] RewardAdvisor m_reward_advisor;
		[SerializeField] double m_goal = 0;
		[SerializeField] string m_save_key = string.Empty;

		string m_save_key_is_claimed = null;

		/// <summary>
		/// Invalid until setup maps the festival type to its currency.
		/// </summary>
		PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;

		public RewardBase Reward { get; private set; }

		///////////////////////////////////////////////////////////////////////
		/// DefinitionBase Methods
		///////////////////////////////////////////////////////////////////////
		public override string UniqueID
		{
			get { return m_save_key; }
		}

		public override int SortWeight
		{
			// Truncates the goal. Example: 1000.9 gives 1000.
			get { return (int)m_goal; }
			set { }
		}

		///////////////////////////////////////////////////////////////////////
		/// SubObjective Methods
		///////////////////////////////////////////////////////////////////////
		public double Goal => m_goal;

		public bool IsClaimed
		{
			get { return SaveSystem.get_bool(m_save_key_is_claimed); }
			// Public so the owning objective's claim listener can set it.
			set { SaveSystem.set_bool(m_save_key_is_claimed, value); }
		}

		public bool IsRewardReady
		{
			get { return !IsClaimed && !Reward.IsClaimed && Progress >= 1; }
		}

		public float Progress
		{
			get
			{
				if (IsClaimed)
				{
					return 1;
				}

				double amount = PlayerResourceManager.get_amount(m_player_resource_type);
				// A goal of zero or less is treated as 1. Example: 250 held with a goal of 1000
				// gives 0.25.
				double goal = m_goal > 0 ? m_goal : 1;
				return Mathf.Clamp01((float)(amount / goal));
			}
		}

		public void setup(FestivalType festival_type, string save_key_base)
		{
			m_player_resource_type = FestivalManager.CURRENCY_FESTIVAL[festival_type];
			// Receives the parent's full claimed key as its prefix.
			m_save_key_is_claimed = save_key_base + m_save_key;
			build_reward();
		}

		void build_reward()
		{
			// Prioritize the advisor reward over the fixed reward if one is assigned
			if (!string.IsNullOrEmpty(m_reward_advisor.UniqueID))
			{
				Reward = m_reward_advisor.build(RewardSource.Festival);
			}
			else
			{
				Reward = m_reward.build(RewardSource.Festival);
			}
		}

		public void clear_data(string save_key_base)
		{
			m_save_key_is_claimed = save_key_base + m_save_key;

			SaveSystem.delete_key(m_save_key_is_claimed, SaveKeyType.Other);
		}

		public void editor_validate(FestivalType festival_type)
		{
			build_reward();

			Reward.editor_validate(festival_type);
			m_editor_display_name = string.Format("[{0}] {1}", m_save_key, Reward.EditorDisplayName);
		}
	}
}
