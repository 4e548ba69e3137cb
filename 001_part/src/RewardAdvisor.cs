/*
 * Reward that grants copies of an advisor, named by a serialized advisor id or by a sentinel id
 * that means random. build turns a template into a claimable instance: RewardBase.build<T> copies
 * the tier and weight, and build then stores the resolved advisor's id. claim adds advisor copies
 * through increment_count, then the base claim marks the reward claimed and fires the event.
 * cache_weight zeroes the weight of advisors that are maxed, lineage-locked or tied to an inactive
 * festival. The editor methods derive display names, the unique id and a tier from rarity.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardAdvisor : RewardBase
{
	/// <summary>
	/// Sentinel advisor id; while m_advisor_id equals it, Advisor stays null until
	/// build(AdvisorBase, ...) supplies one.
	/// </summary>
	private const string RANDOM_ID = "random_id";

	[SerializeField] private string m_advisor_id;

	private AdvisorBase m_advisor = null;

	public override string DisplayName
	{
		get { return (Advisor != null) ? Advisor.DisplayName : string.Empty; }
	}

	public override string UniqueID
	{
		get { return m_advisor_id; }
	}
	
	public AdvisorBase Advisor
	{
		get
		{
			// The advisor is looked up in AdvisorManager on first access and cached; a random
			// reward skips the lookup because the sentinel is not a real id.
			if (m_advisor == null && !IsRandom)
			{
				m_advisor = AdvisorManager.get_advisor(m_advisor_id);
			}
			
			return m_advisor;
		}
	}

	public bool IsRandom
	{
		get { return (m_advisor_id == RANDOM_ID); }
	}

	public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
	{
		if (Advisor == null)
		{
		}
		
		RewardAdvisor reward = build<RewardAdvisor>(source, has_bonus_currency_festival);
		// A random template that was handed an advisor writes that advisor's id into the new
		// reward, so the built reward is no longer random; otherwise the id is copied unchanged.
		reward.m_advisor_id = (m_advisor != null) ? m_advisor.UniqueID : m_advisor_id;
		reward.IsBuilt = true;
		
		return reward;
	}

	public RewardAdvisor build(string advisor_id, RewardSource source)
	{
		// An id already on the template wins; advisor_id only fills an empty one, and it is stored
		// on this template as well as the result.
		if (string.IsNullOrEmpty(m_advisor_id))
		{
			m_advisor_id = advisor_id;
		}

		return build(source) as RewardAdvisor;
	}

	public RewardAdvisor build(AdvisorBase advisor, RewardSource source)
	{
		// The supplied advisor only replaces the cached one on a random template; a fixed-id
		// template ignores the argument.
		if (IsRandom)
		{
			m_advisor = advisor;
		}
		
		return build(source) as RewardAdvisor;
	}
	
	public override void cache_weight()
	{
		// Weight starts at 0, so every early return keeps this advisor out of weighted picks; only
		// the base call restores m_weight.
		Weight = 0;
		
		if (Advisor == null || Advisor.IsMaxLevel)
		{
			return;
		}
		
		if (Advisor.LineageType != LineageType.Invalid &&
			!KingdomManager.is_lineage_unlocked(Advisor.LineageType))
		{
			return;
		}
		
		if (Advisor.FestivalType != FestivalType.Invalid &&
		    Advisor.FestivalType != FestivalManager.ActiveFestival)
		{
			return;
		}
		
		base.cache_weight();
	}

	public override bool claim()
	{
		if (IsClaimed)
		{
			return false;
		}
		
		if (Advisor == null)
		{
			return false;
		}

		// Copies are added before base.claim marks the reward claimed and raises
		// on_reward_claim_event.
		Advisor.increment_count(get_advisor_count(), get_advisor_source());
		
		return base.claim();
	}

	public int get_advisor_count()
	{
		// Tutorial advisors from tutorial rewards, and non-gacha festival advisors from festival
		// rewards, grant AdvisorCountForMaxLevel copies at once; every other case grants 1.
		if (Source == RewardSource.Tutorial && Advisor.IsTutorial)
		{
			return AdvisorManager.AdvisorCountForMaxLevel;
		}

		if (Source == RewardSource.Festival && Advisor.FestivalType != FestivalType.Invalid && !Advisor.IsGacha)
		{
			return AdvisorManager.AdvisorCountForMaxLevel;
		}
		
		return 1;
	}

	public AdvisorSource get_advisor_source()
	{
		switch (Source)
		{
		case RewardSource.Festival: return AdvisorSource.Festival;
		case RewardSource.Tournament: return AdvisorSource.Tournament;
		case RewardSource.Tutorial: return AdvisorSource.Tutorial;
		default: return AdvisorSource.Invalid;
		}
	}

	public override void editor_validate()
	{
		if (string.IsNullOrEmpty(m_advisor_id))
		{
			m_editor_display_name = "NO ADVISOR";
			return;
		}

		if (IsRandom)
		{
			m_editor_display_name = "Random Advisor";
			return;
		}

		m_editor_display_name = m_advisor_id;
		AdvisorBase advisor = editor_get_advisor();
		if (advisor != null)
		{
			m_editor_display_name = advisor.DisplayNameSimplified;
		}

		// The unique id is the tier name, then "RewardAdvisor", then the id; the earlier returns
		// leave m_unique_id untouched for empty or random ids.
		m_unique_id = EnumCache.TIER_TYPE[m_tier_type] +
			"RewardAdvisor" + m_advisor_id;
	}

	public override void editor_validate(FestivalType festival_type)
	{
		AdvisorBase advisor = editor_get_advisor();
		if (advisor != null && advisor.FestivalType != FestivalType.Invalid)
		{
		}
	}

	public AdvisorBase editor_get_advisor()
	{
		return AdvisorManager.editor_get_advisor(m_advisor_id);
	}

	protected override void clamp_tier_type()
	{
		// A tier is only derived when none is set and an advisor is cached: one star gives Bronze,
		// two or three stars give Silver, four or five stars give Gold. The base call then turns
		// any unlisted tier into Bronze.
		if (m_tier_type == TierType.Invalid && m_advisor != null)
		{
			switch (m_advisor.Rarity)
			{
			case AdvisorRarity.OneStar: m_tier_type = TierType.Bronze; break;
			case AdvisorRarity.TwoStar: m_tier_type = TierType.Silver; break;
			case AdvisorRarity.ThreeStar: m_tier_type = TierType.Silver; break;
			case AdvisorRarity.FourStar: m_tier_type = TierType.Gold; break;
			case AdvisorRarity.FiveStar: m_tier_type = TierType.Gold; break;
			}
		}

		base.clamp_tier_type();
	}
}
