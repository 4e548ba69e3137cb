/*
 * Defines one tournament reward tier, keyed by a percentile, that holds serialized advisor rewards
 * and player-resource rewards. build resolves each advisor and replaces any that ends up with no
 * advisor by a single gacha token whose grade follows the percentile. It then builds every
 * resource reward. claim grants the resources first, then the advisors, then raises a static
 * event. Rewards merges both lists lazily, advisors first, into a cache that build clears, so read
 * it after build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TournamentReward : DefinitionBase
{
	public static event Action<TournamentReward> on_tournament_reward_claim_event;

	public override string DisplayName { get { return Localization.Get(StringDefinitions.KEYS_DISPLAY_NAME_PERCENTILE[m_percentile]); } }
	/// <summary>
	/// The setter ignores assignments, so the order always follows the percentile's enum value.
	/// </summary>
	public override int SortWeight { get { return (int) m_percentile; } set {} }
	public override string UniqueID { get { return EnumCache.PERCENTILE[m_percentile]; } }

	public List<RewardAdvisor> Advisors { get { return m_advisors; } }
	public Percentile Percentile { get { return m_percentile; } }
	public List<RewardBase> Rewards
	{
		get
		{
			// The merged list is built once and then reused. Later changes to either source list
			// show up only after build resets the cache to null.
			if(m_all_rewards == null)
			{
				m_all_rewards = new List<RewardBase>(m_advisors.Count + m_rewards.Count);
				for(int i = 0; i < m_advisors.Count; ++i)
				{
					m_all_rewards.Add(m_advisors[i]);
				}
				for(int i = 0; i < m_rewards.Count; ++i)
				{
					m_all_rewards.Add(m_rewards[i]);
				}
			}
			return m_all_rewards;
		}
	}

	[SerializeField] private Percentile m_percentile = Percentile.Invalid;
	[SerializeField] private List<RewardAdvisor> m_advisors;
	[SerializeField] private List<RewardPlayerResource> m_rewards;

	private List<RewardBase> m_all_rewards;

	public override void editor_validate()
	{
		m_rewards.ForEach(x => x.editor_validate());
		m_advisors.ForEach(x => x.editor_validate());
		m_editor_display_name = DisplayName;
	}

	public void claim()
	{
		for(int i = 0; i < m_rewards.Count; i++)
		{
			m_rewards[i].claim();
		}
		for(int i= 0; i < m_advisors.Count; i++)
		{
			m_advisors[i].claim();
		}
		if(on_tournament_reward_claim_event != null)
		{
			on_tournament_reward_claim_event(this);
		}
	}

	public void build()
	{
		// Drop the cached merge, because the loop below can remove advisors and insert token
		// rewards.
		m_all_rewards = null;
		// The index advances only when the advisor is kept. A removal shifts the next advisor into
		// slot i, so that slot is examined again.
		for(int i = 0; i < m_advisors.Count;)
		{
			RewardAdvisor advisor = m_advisors[i];
			if(advisor.IsRandom)
			{
				// A random advisor takes a variant drawn for this percentile. If no variant comes
				// back, the unbuilt advisor stays, and its Advisor is then checked below.
				AdvisorBase variant_advisor = TournamentManager.get_random_advisor(m_percentile);
				if(variant_advisor != null)
				{
					advisor = advisor.build(variant_advisor, RewardSource.Tournament);
				}
			}
			else
			{
				advisor = advisor.build(RewardSource.Tournament, false) as RewardAdvisor;
			}

			if(advisor.Advisor == null)
			{
				m_advisors.RemoveAt(i);

				// A percentile outside the listed cases leaves currency Invalid, and an
				// Invalid-typed token is still inserted.
				PlayerResourceType currency = PlayerResourceType.Invalid;
				switch(Percentile)
				{
					case Percentile.TopOne:
					case Percentile.TopTwo:
					case Percentile.TopThree:
					{
						currency = PlayerResourceType.TokenGachaGold;
					} break;
					case Percentile.TopTen:
					case Percentile.TopTwentyFive:
					{
						currency = PlayerResourceType.TokenGachaSilver;
					} break;
					case Percentile.TopFifty:
					case Percentile.TopEighty:
					{
						currency = PlayerResourceType.TokenGachaBronze;
					} break;
				}
				// Inserting at the front means that, with two advisors replaced, the later
				// replacement's token ends up first in m_rewards.
				m_rewards.Insert(0, new RewardPlayerResource(currency, 1, RewardSource.Tournament));
			}
			else
			{
				m_advisors[i] = advisor;
				i++;
			}
		}
		for(int i = 0; i < m_rewards.Count; i++)
		{
			m_rewards[i] = m_rewards[i].build(RewardSource.Tournament, false) as RewardPlayerResource;
		}
	}
}
