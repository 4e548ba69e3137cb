/*
 * Reward that grants an amount of one player resource, defined by a type and a min-max range.
 * build and the constructors create instances and call build_player_resource. That method rolls a
 * value in the range, scales soft and prestige currencies by the player's income or holdings, and
 * applies advisor perks for the global tier and then the reward's own tier. It stores the result,
 * rounded up, as PlayerResourceDelta. claim adds that delta with a source taken from the static
 * RewardSource map, then runs the base claim, while cache_weight zeroes the draw weight of
 * resources the player cannot use yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RewardPlayerResource : RewardBase
{
	/// <summary>
	/// Filled once by the static constructor; any source missing from it maps to
	/// PlayerResourceSource.Invalid in get_player_resource_source.
	/// </summary>
	private static Dictionary<RewardSource, PlayerResourceSource> REWARD_SOURCE_TO_PLAYER_RESOURCE_SOURCE;
	
	[SerializeField] private float m_min_value;
	[SerializeField] private float m_max_value;
	[SerializeField] private PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;

	public PlayerResourceDelta PlayerResourceDelta
	{
		get;
		private set;
	}

	public bool IsAffectedByAdvisorPerk
	{
		get;
		private set;
	}

	public bool IsValid
	{
		// Validity needs a real type, a positive minimum and a maximum not below it: 0-5 and 3-2
		// are invalid, while 2-2 is valid.
		get { return (m_player_resource_type != PlayerResourceType.Invalid &&
					  m_min_value > 0 && m_max_value >= m_min_value
					 ); }
	}

	public PlayerResourceType PlayerResourceType
	{
		get { return m_player_resource_type; }
	}

	public override string UniqueID
	{
		get
		{
			// Built lazily from the tier name and editor display name, then cached; it stays
			// unchanged until editor_validate rewrites m_unique_id.
			if (string.IsNullOrEmpty(m_unique_id))
			{
				m_unique_id = string.Format("{0}: {1}",
						EnumCache.TIER_TYPE[m_tier_type],
						m_editor_display_name);
			}
			
			return m_unique_id;
		}
	}

	public override string DisplayName
	{
		get
		{
			// A missing delta is built on demand without the festival bonus, which rolls a random
			// amount, so the displayed text stays fixed from then on.
			if (PlayerResourceDelta == null)
			{
				build_player_resource(false);
			}
			
			if (PlayerResourceDelta != null)
			{
				return StringDefinitions.build_string(PlayerResourceDelta, 0, 2);
			}
			else
			{
				if (m_min_value > 1)
				{
					return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[m_player_resource_type];
				}
				else
				{
					return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[m_player_resource_type];
				}
			}
		}
	}
	
	public RewardPlayerResource()
	{
		// do nothing
	}
	
	public RewardPlayerResource(PlayerResourceDelta player_resource_delta, RewardSource source, TierType tier_type = TierType.Bronze, bool has_bonus_currency_festival = false)
	{
		Source = source;
		m_tier_type = tier_type;

		if (player_resource_delta != null)
		{
			m_player_resource_type = player_resource_delta.PlayerResourceType;
			// Min and max are equal, so build_player_resource uses the amount without a random
			// roll; a null delta leaves the type Invalid and the range at 0.
			m_min_value = m_max_value = (float)player_resource_delta.Amount;
		}
		
		build_player_resource(has_bonus_currency_festival);
		
		IsBuilt = true;
	}

	public RewardPlayerResource(PlayerResourceType player_resource_type, double amount, RewardSource source, TierType tier_type = TierType.Bronze, bool has_bonus_currency_festival = false)
	{
		Source = source;
		m_player_resource_type = player_resource_type;
		m_min_value = m_max_value = (float)amount;
		m_tier_type = tier_type;
		
		build_player_resource(has_bonus_currency_festival);
		
		IsBuilt = true;
	}
	
	public RewardPlayerResource(RewardPlayerResource template, RewardSource source, TierType tier_type = TierType.Bronze, bool has_bonus_currency_festival = false, bool auto_convert = true)
	{
		Source = source;
		m_tier_type = tier_type;
		
		// Copies the template's type, range and weight but not its tier, which comes from
		// tier_type.
		if (template != null)
		{
			m_player_resource_type = template.PlayerResourceType;
			m_min_value = template.m_min_value;
			m_max_value = template.m_max_value;
			m_weight = template.m_weight;
		}
		
		// With auto_convert, a festival, prestige, soft or income-multiplier type is swapped for
		// the active type of its group before the amount is built.
		if (auto_convert)
		{
			if (PlayerResourceManager.is_currency_festival(m_player_resource_type))
			{
				m_player_resource_type = FestivalManager.ActiveCurrencyFestival;
			}
			else if (PlayerResourceManager.is_currency_prestige(m_player_resource_type))
			{
				m_player_resource_type = KingdomManager.ActiveCurrencyPrestige;
			}
			else if (PlayerResourceManager.is_currency_soft(m_player_resource_type))
			{
				m_player_resource_type = KingdomManager.ActiveCurrencySoft;
			}
			else if (PlayerResourceManager.is_income_multiplier(m_player_resource_type))
			{
				m_player_resource_type = KingdomManager.ActiveIncomeMultipler;
			}
		}
		
		build_player_resource(has_bonus_currency_festival);
		
		IsBuilt = true;
	}
	
	protected static PlayerResourceSource get_player_resource_source(RewardSource source)
	{
		PlayerResourceSource player_resource_source = PlayerResourceSource.Invalid;
		if (REWARD_SOURCE_TO_PLAYER_RESOURCE_SOURCE.TryGetValue(source, out player_resource_source))
		{
			return player_resource_source;
		}
		
		return PlayerResourceSource.Invalid;
	}
	
	public override RewardBase build(RewardSource source, bool has_bonus_currency_festival = true)
	{
		// build<T> copies the source, weights and tier, and the type and range are copied here.
		// The amount is rolled fresh for every built reward, so two builds of one template can
		// differ.
		RewardPlayerResource reward = build<RewardPlayerResource>(source, has_bonus_currency_festival);
		reward.m_player_resource_type = m_player_resource_type;
		reward.m_min_value = m_min_value;
		reward.m_max_value = m_max_value;
		reward.build_player_resource(has_bonus_currency_festival);
		
		reward.IsBuilt = true;
		
		return reward;
	}
		
	public override void cache_weight()
	{
		// Weight starts at 0, so each failed condition below keeps the resource out of weighted
		// draws. For example, profit boost tokens stay out until an Earth kingdom is unlocked, and
		// VIP time only appears for a VIP above level 0 who is not maxed and has no time
		// remaining.
		Weight = 0;
		
		if (m_player_resource_type == PlayerResourceType.TokenProfitBoost)
		{
			if (KingdomManager.get_max_kingdom_unlocked(LineageType.Earth) == 0)
			{
				return;
			}
		}
		
		if (m_player_resource_type == PlayerResourceType.TokenPrestige &&
			Statistics.get_num_prestiges() == 0)
		{
			return;
		}

		if (m_player_resource_type == PlayerResourceType.TokenQuest)
		{
			if (Statistics.NumRewardQuest == 0)
			{
				return;
			}
		}

		if (m_player_resource_type == PlayerResourceType.TokenQuestRefresh)
		{
			if (Statistics.NumRewardQuest == 0)
			{
				return;
			}
		}

		if (m_player_resource_type == PlayerResourceType.VIPTime)
		{
			if (VIPManager.Level == 0 || VIPManager.IsMaxLevel || VIPManager.SecondsRemaining > 0)
			{
				return;
			}
		}

		if (m_player_resource_type == PlayerResourceType.VIP && VIPManager.IsMaxLevel)
		{
			return;
		}

		if (m_player_resource_type == PlayerResourceType.CurrencyGoldEmpire)
		{
			if (!GoldEmpireManager.IsAvailable)
			{
				return;
			}
		}
		
		// Festival currencies are only drawn while the festival feature is active.
		if (PlayerResourceManager.is_currency_festival(m_player_resource_type))
		{
			if (FestivalManager.FeatureState != FeatureState.Active)
			{
				return;
			}
		}

		if (AdvisorManager.is_every_advisor_maxed(m_player_resource_type))
		{
			return;
		}
		
		// A resource tied to a lineage is only drawn while that lineage is active.
		LineageType lineage_type = KingdomManager.get_lineage_type(m_player_resource_type);
		if (lineage_type != LineageType.Invalid &&
		    lineage_type != KingdomManager.ActiveLineage)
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
		
		if (PlayerResourceDelta == null)
		{
			return false;
		}
		
		// The resource is paid before base.claim, which then pays any festival bonus and raises
		// the claim event.
		PlayerResourceManager.add_amount(PlayerResourceDelta, get_player_resource_source(Source));
		
		return base.claim();
	}

	public void editor_set(PlayerResourceType player_resource_type)
	{
		m_player_resource_type = player_resource_type;
	}
	
	public override void editor_validate(FestivalType festival_type)
	{
		if (PlayerResourceManager.is_currency_festival(m_player_resource_type))
		{
			// In the editor, a festival currency template is pointed at the given festival's
			// currency.
			m_player_resource_type = FestivalManager.CURRENCY_FESTIVAL[festival_type];
		}
	}

	public override void editor_validate()
	{
		m_editor_display_name = string.Format("{0} [{1}-{2}]",
					EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type],
					StringDefinitions.double_to_string(m_min_value),
					StringDefinitions.double_to_string(m_max_value)
					);

		// The unique id joins the tier name and resource type name, then appends min and max as
		// integers.
		m_unique_id = GameHelperTycoon.append(string.Empty,
			EnumCache.TIER_TYPE[m_tier_type]
			);
		
		m_unique_id = GameHelperTycoon.append(m_unique_id,
			EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type]
			);
		
		m_unique_id += GameHelperTycoon.to_int(m_min_value);
		m_unique_id += GameHelperTycoon.to_int(m_max_value);
	}
	
	private double apply_perk(TierType tier_type, RewardSource source, double amount)
	{
		var perk_type = PerkBase.get_perk_type(source, m_player_resource_type);
		
        var bonus = AdvisorManager.get_total_value(perk_type, KingdomManager.ActiveLineage, KingdomType.Invalid, tier_type: tier_type);
        
        // A bonus above 1 acts as a multiplier, and a bonus between 0 and 1 as a fractional
        // increase: 100 with bonus 2 gives 200, and with bonus 0.25 gives 125. A bonus of exactly
        // 1, or of 0 or below, leaves the amount unchanged.
        if (bonus > 1)
        {
            amount *= bonus;
            IsAffectedByAdvisorPerk = true;
        } 
        else if (bonus > 0 && bonus < 1)
        {
	        amount = amount + (amount * bonus);

	        IsAffectedByAdvisorPerk = true;
        }

        return amount;
	}
	
	private void build_player_resource(bool has_bonus_currency_festival)
	{
		if (has_bonus_currency_festival && FestivalManager.FeatureState == FeatureState.Active)
		{
			CurrencyFestival = FestivalManager.get_reward_currency(this);
		}

		// Any festival currency type is replaced by the active festival's currency, and this
		// writes m_player_resource_type, so the change stays on the object.
		if (PlayerResourceManager.is_currency_festival(m_player_resource_type))
		{
			m_player_resource_type = FestivalManager.ActiveCurrencyFestival;
		}

		// Tutorial rewards skip the roll, scaling and perks and grant the maximum rounded up, so
		// 2.3 becomes 3.
		if (Source == RewardSource.Tutorial)
		{
			PlayerResourceDelta = new PlayerResourceDelta(m_player_resource_type, Math.Ceiling(m_max_value));
			return;
		}
		
		// Equal bounds skip the random roll and use the maximum directly.
		double amount = (m_min_value != m_max_value) ? UnityEngine.Random.Range(m_min_value, m_max_value) : m_max_value;

		// For soft currency the rolled value multiplies max income per second, and for prestige
		// currency it multiplies the amount held. Either way the result is at least 2; for
		// example, 0.5 times an income of 3 gives 1.5, which is raised to 2.
		if (PlayerResourceManager.is_currency_soft(m_player_resource_type))
		{
			amount *= BuildingManager.get_max_income_per_second(m_player_resource_type);
			amount = Math.Max(2, amount);
		}
		else if (PlayerResourceManager.is_currency_prestige(m_player_resource_type))
		{
			amount *= PlayerResourceManager.get_amount(m_player_resource_type);
			amount = Math.Max(2, amount);
		}

		// Global perks apply first and tier perks second, each on the already boosted amount: 100
		// with a global 0.5 and a tier 2 gives 150, then 300.
		amount = apply_perk(TierType.Global, Source, amount);
		amount = apply_perk(m_tier_type, Source, amount);

		// Rounding up means any fractional amount grants the next whole unit.
		PlayerResourceDelta = new PlayerResourceDelta(m_player_resource_type, Math.Ceiling(amount));
	}

	static RewardPlayerResource()
	{
		// Each listed RewardSource maps to the PlayerResourceSource of the same name;
		// Dictionary.Add throws on a duplicate key, so each source can appear only once.
		Dictionary<RewardSource, PlayerResourceSource> reward_source_to_player_resource_source = new Dictionary<RewardSource, PlayerResourceSource>();
		
		reward_source_to_player_resource_source.Add(RewardSource.Invalid, PlayerResourceSource.Invalid);
		reward_source_to_player_resource_source.Add(RewardSource.CrateKey, PlayerResourceSource.CrateKey);
		reward_source_to_player_resource_source.Add(RewardSource.DailyGift, PlayerResourceSource.DailyGift);
		reward_source_to_player_resource_source.Add(RewardSource.Facebook, PlayerResourceSource.Facebook);
		reward_source_to_player_resource_source.Add(RewardSource.Festival, PlayerResourceSource.Festival);
		reward_source_to_player_resource_source.Add(RewardSource.FortuneWheel, PlayerResourceSource.FortuneWheel);
		reward_source_to_player_resource_source.Add(RewardSource.InternalInterstitial, PlayerResourceSource.InternalInterstitial);
		reward_source_to_player_resource_source.Add(RewardSource.IronSource, PlayerResourceSource.IronSource);
		reward_source_to_player_resource_source.Add(RewardSource.Quest, PlayerResourceSource.Quest);
		reward_source_to_player_resource_source.Add(RewardSource.QuestCrate, PlayerResourceSource.QuestCrate);
		reward_source_to_player_resource_source.Add(RewardSource.QuestDaily, PlayerResourceSource.QuestDaily);
		reward_source_to_player_resource_source.Add(RewardSource.Tapjoy, PlayerResourceSource.Tapjoy);
		reward_source_to_player_resource_source.Add(RewardSource.Tournament, PlayerResourceSource.Tournament);
		reward_source_to_player_resource_source.Add(RewardSource.Tutorial, PlayerResourceSource.Tutorial);
		reward_source_to_player_resource_source.Add(RewardSource.VideoEvent, PlayerResourceSource.VideoEvent);
		reward_source_to_player_resource_source.Add(RewardSource.VideoExchange, PlayerResourceSource.VideoExchange);
		reward_source_to_player_resource_source.Add(RewardSource.VideoFestival, PlayerResourceSource.VideoFestival);
		reward_source_to_player_resource_source.Add(RewardSource.VideoFortuneWheel, PlayerResourceSource.VideoFortuneWheel);
		reward_source_to_player_resource_source.Add(RewardSource.VideoNEC, PlayerResourceSource.VideoNEC);
		reward_source_to_player_resource_source.Add(RewardSource.VideoRewardVault, PlayerResourceSource.VideoRewardVault);
		reward_source_to_player_resource_source.Add(RewardSource.VideoVIP, PlayerResourceSource.VideoVIP);
		reward_source_to_player_resource_source.Add(RewardSource.TapjoyDailyBonus, PlayerResourceSource.TapjoyDailyBonus);
		
		REWARD_SOURCE_TO_PLAYER_RESOURCE_SOURCE = reward_source_to_player_resource_source;
	}
}
