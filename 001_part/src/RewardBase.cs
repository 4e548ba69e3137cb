/*
 * Base for serializable reward definitions that serve both as templates and as built instances.
 * build<T> creates a fresh instance that carries the template's source, weights and tier, and adds
 * a bonus festival currency while the festival feature is active. claim pays that bonus once and
 * raises on_reward_claim_event. Both subclasses override cache_weight and claim to add their own
 * checks, then call these base versions.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardBase : DefinitionBase, IWeightedObject
{
	public static event Action<RewardBase> on_reward_claim_event;
	
	[SerializeField] protected int m_weight;
	[SerializeField] [HideInInspector] protected string m_unique_id = null;
	[SerializeField] protected TierType m_tier_type = TierType.Invalid;
	
	public PlayerResourceDelta CurrencyFestival
	{
		get;
		protected set;
	}
	
	public RewardSource Source
	{
		get;
		protected set;
	}
	
	public int Weight
	{
		get;
		protected set;
	}
	
	public bool IsBuilt
	{
		get;
		protected set;
	}
	
	public bool IsClaimed
	{
		get;
		protected set;
	}
	
	public TierType TierType
	{
		get { return m_tier_type; }
	}

	/// <summary>
	/// Sorting uses the serialized weight, not the cached Weight, and assignments are ignored.
	/// </summary>
	public override int SortWeight
	{
		get { return m_weight; }
		set { /* do nothing */ }
	}

	public override string UniqueID
	{
		get { return null; }
	}

	public virtual RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
	{
		return null;
	}
	
	public T build<T>(RewardSource source, bool has_bonus_currency_festival = true) where T : RewardBase, new()
	{
		if (source == RewardSource.Invalid)
		{
			return null;
		}
		
		// The new instance copies both the cached Weight and the serialized m_weight, so it can be
		// drawn or sorted without calling cache_weight again.
		T reward = new T()
		{
			Source = source,
			Weight = Weight,
			m_tier_type = m_tier_type,
			m_weight = m_weight,
			IsBuilt = true
		};
		
		if (has_bonus_currency_festival && FestivalManager.FeatureState == FeatureState.Active)
		{
			reward.CurrencyFestival = FestivalManager.get_reward_currency(this);
		}
		
		return reward;
	}

	public virtual void cache_weight()
	{
		Weight = m_weight;
	}
	
	public virtual bool claim()
	{
		if (!IsBuilt)
		{
			return false;
		}
		
		if (IsClaimed)
		{
			return false;
		}
		
		// IsClaimed is set before the festival currency is paid and listeners are notified, so a
		// repeat call returns false and pays nothing twice.
		IsClaimed = true;
		
		if (CurrencyFestival != null)
		{
			PlayerResourceManager.add_amount(CurrencyFestival, PlayerResourceSource.Festival);
		}

		if (on_reward_claim_event != null)
		{
			on_reward_claim_event(this);
		}
		
		return true;
	}

	public virtual void editor_validate(FestivalType festival_type)
	{
	}

	public virtual void editor_validate(TierType tier_type)
	{
		m_unique_id = null;
		m_tier_type = tier_type;
		clamp_tier_type();
	}

	/// <summary>
	/// Any tier outside the five listed values, including Invalid, falls back to Bronze.
	/// </summary>
	protected virtual void clamp_tier_type()
	{
		switch (m_tier_type)
		{
		case TierType.Bronze:
		case TierType.Silver:
		case TierType.Gold:
		case TierType.Platinum:
		case TierType.Global: break;
		default: m_tier_type = TierType.Bronze; break;
		}
	}
}
