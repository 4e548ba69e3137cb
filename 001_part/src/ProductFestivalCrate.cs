/*
 * Sells tiered festival crates that hand out a weighted random advisor or player-resource reward.
 * One saved flag marks every crate as on sale. It is set once the festival is active with 48 hours
 * or less left and no crate has been bought since the festival began. setup fixes the tier and
 * builds the combined reward pool used for drawing and for probability text. The festival state
 * listener rewrites the sale flag on every state change.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductFestivalCrate : ProductStandard
{
	private const string SAVE_KEY_IS_ON_SALE = "ProductFestivalCrate::IsOnSale";

	[SerializeField]
	private List<RewardAdvisor> m_advisors;

	[SerializeField]
	private List<RewardPlayerResource> m_rewards;

	[SerializeField]
	private TierType m_tier_type = TierType.Invalid;

	private List<RewardBase> m_all_rewards;

	public static bool IsCratesOnSale
	{
		// Latches: once true it stays true until on_festival_state_changed_listener saves a new
		// value.
		get
		{
			if (SaveSystem.get_bool(SAVE_KEY_IS_ON_SALE))
			{
				return true;
			}
			if (is_sale_available())
			{
				SaveSystem.set_bool(SAVE_KEY_IS_ON_SALE, value: true);
				return true;
			}
			return false;
		}
	}

	public override bool IsOnSale
	{
		get
		{
			return IsCratesOnSale;
		}
	}

	public TierType TierType
	{
		get
		{
			return m_tier_type;
		}
	}

	public override void setup()
	{
		base.setup();
		add_listeners();
		clamp_tier_type();
		// Advisors come first and resources second; get_random_reward and get_probability_info
		// rely on this list, so setup must run before them.
		m_all_rewards = new List<RewardBase>(m_advisors.Count + m_rewards.Count);
		for (int i = 0; i < m_advisors.Count; i++)
		{
			m_all_rewards.Add(m_advisors[i]);
		}
		for (int j = 0; j < m_rewards.Count; j++)
		{
			m_all_rewards.Add(m_rewards[j]);
		}
	}

	public override void editor_validate()
	{
		m_advisors.ForEach(delegate(RewardAdvisor x)
		{
		});
		m_rewards.ForEach(delegate(RewardPlayerResource x)
		{
		});
	}

	public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
	{
		// The base purchase runs only when payment succeeds.
		if (finalize_purchase_price(source, is_gift, is_video_purchase))
		{
			base.finalize_purchase(source, is_gift);
		}
	}

	public override string get_probability_info(bool hide_zero_weights = true)
	{
		return GameHelperTycoon.get_probability_info(m_all_rewards, hide_zero_weights);
	}

	public RewardBase get_random_reward()
	{
		RewardBase rewardBase = null;
		// Debug filters: a chosen resource type narrows the pool, and the advisor flag overrides
		// that; an empty result falls back to the full pool.
		if (RewardManager.DebugPlayerResourceType != PlayerResourceType.Invalid)
		{
			rewardBase = WeightedObjectHelper.get_random_weighted_entry(m_rewards.FindAll((RewardPlayerResource x) => x.PlayerResourceType == RewardManager.DebugPlayerResourceType));
		}
		if (RewardManager.DebugIsAdvisor)
		{
			rewardBase = WeightedObjectHelper.get_random_weighted_entry(m_advisors);
		}
		if (rewardBase == null)
		{
			rewardBase = WeightedObjectHelper.get_random_weighted_entry(m_all_rewards);
		}
		// Null when no entry was drawn.
		return rewardBase?.build(RewardSource.Festival);
	}

	public override string get_variant()
	{
		return EnumCache.TIER_TYPE[TierType];
	}

	public override void localize_strings()
	{
		base.localize_strings();
		m_display_name_localized = Localization.Format("DISPLAY_NAME_PRODUCT_FESTIVAL_CRATE", StringDefinitions.DISPLAY_NAMES_TIER_TYPE[m_tier_type], StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
	}

	private void add_listeners()
	{
		remove_listeners();
		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
	}

	private void remove_listeners()
	{
		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
	}

	private static bool is_sale_available()
	{
		// 172800 seconds is 48 hours; sales only apply in an active festival's final two days.
		if (FestivalManager.FeatureState != FeatureState.Active || FestivalManager.SecondsRemaining > 172800.0)
		{
			return false;
		}
		if (SaveSystem.get_bool(SAVE_KEY_IS_ON_SALE))
		{
			return true;
		}
		for (int i = 0; i < ProductManager.ProductsFestivalCrate.Length; i++)
		{
			// Any crate bought after the festival began blocks the sale.
			if (ProductManager.ProductsFestivalCrate[i].LastPurchaseDate > FestivalManager.DateActive)
			{
				return false;
			}
		}
		return true;
	}

	private void on_festival_state_changed_listener()
	{
		SaveSystem.set_bool(SAVE_KEY_IS_ON_SALE, is_sale_available());
	}

	private void clamp_tier_type()
	{
		// Any tier other than Bronze, Silver or Gold, Invalid included, becomes Bronze.
		switch (m_tier_type)
		{
		default:
			m_tier_type = TierType.Bronze;
			break;
		case TierType.Bronze:
		case TierType.Silver:
		case TierType.Gold:
			break;
		}
	}
}
