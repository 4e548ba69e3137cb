using System;
using System.Collections.Generic;
using UnityEngine;

//============================================================================
// FESTIVAL DEFINITION
//============================================================================
[Serializable]
public class FestivalDefinition : DefinitionBase
{
  //============================================================================
  // MEMBERS
  //============================================================================
  [SerializeField]
  FestivalType m_festival_type = FestivalType.Invalid;
  [SerializeField]
  string m_unique_id;
  [SerializeField]
  FestivalObjective[] m_objectives;
  [SerializeField]
  DecorationDefinition[] m_decorations;
  [SerializeField]
  RewardCurrency[] m_reward_currency;
  [SerializeField]
  PlayerResourceDelta m_reward_quest_daily;

  /// <summary>
  /// Gets the identifier for this object.
  /// </summary>
  public override string UniqueID
  {
    get
    {
      return m_unique_id;
    }
  }

  /// <summary>
  /// Gets or sets the sorting weight.
  /// </summary>
  public override int SortWeight
  {
    get
    {
      return (int)m_festival_type;
    }
    set
    {
    }
  }

  /// <summary>
  /// Gets the display name.
  /// </summary>
  public override string DisplayName
  {
    get
    {
      return StringDefinitions.DISPLAY_NAMES_FESTIVAL[m_festival_type];
    }
  }

  /// <summary>
  /// Gets the type of the festival.
  /// </summary>
  public FestivalType FestivalType
  {
    get
    {
      return m_festival_type;
    }
  }

  /// <summary>
  /// Gets the type of the player resource.
  /// </summary>
  public PlayerResourceType PlayerResourceType
  {
    get { return FestivalManager.CURRENCY_FESTIVAL[m_festival_type]; }
  }

  /// <summary>
  /// Gets the objectives.
  /// </summary>
  public FestivalObjective[] Objectives
  {
    get
    {
      return m_objectives;
    }
  }

  /// <summary>
  /// Gets the decorations.
  /// </summary>
  public DecorationDefinition[] Decorations
  {
    get
    {
      return m_decorations;
    }
  }

  /// <summary>
  /// Editor only method for validations
  /// </summary>
  public override void editor_validate()
  {
    // Entries whose decoration type has no cached name are dropped before the rest are validated
    // and sorted.
    List<DecorationDefinition> decorations_list = new List<DecorationDefinition>(m_decorations);
    decorations_list.RemoveAll(x => !EnumCache.DECORATION_TYPE.ContainsKey(x.DecorationType));
    m_decorations = decorations_list.ToArray();

    Array.ForEach(m_decorations, x => x.editor_validate(FestivalType));
    Array.ForEach(m_objectives, x => x.editor_validate(FestivalType));
    Array.ForEach(m_reward_currency, x => x.editor_validate(FestivalType));

    // Sorted by weight, which is the decoration type's enum value.
    SortingHelper.sort(m_decorations, SortType.Weight, true);

    // The daily quest reward must pay in this festival's currency; a mismatched type is replaced
    // and the amount kept.
    if (m_reward_quest_daily.PlayerResourceType != FestivalManager.CURRENCY_FESTIVAL[FestivalType])
    {
      m_reward_quest_daily = new PlayerResourceDelta(FestivalManager.CURRENCY_FESTIVAL[FestivalType], m_reward_quest_daily.Amount);
    }
  }

  /// <summary>
  /// Setup.
  /// </summary>
  public void setup()
  {
    // One save key per festival type, shared by all objectives, so clear_data must use the same
    // key to reach their data.
    string save_key = get_save_key();
    for (int i = 0; i < m_objectives.Length; ++i)
    {
      m_objectives[i].setup(m_festival_type, save_key);
    }
  }

  /// <summary>
  /// Clear save data
  /// </summary>
  public void clear_data()
  {
    string save_key = get_save_key();
    for (int i = 0; i < m_objectives.Length; ++i)
    {
      m_objectives[i].clear_data(save_key);
    }
  }

  /// <summary>
  /// Gets the resource id for the given decoration type.
  /// </summary>
  /// <param name="decoration_type">The decoration type.</param>
  /// <returns>The resource id.</returns>
  public ResourceID get_resource_id(DecorationType decoration_type)
  {
    for (int i = 0; i < m_decorations.Length; ++i)
    {
      var decoration = m_decorations[i];
      if (decoration.DecorationType == decoration_type)
      {
        return decoration.ResourceID;
      }
    }
    // Null when no decoration of that type is listed; callers must handle it.
    return null;
  }

  /// <summary>
  /// Gets the Reward Currency.
  /// </summary>
  public PlayerResourceDelta get_reward_currency(RewardBase reward)
  {
    // Daily quest rewards ignore tiers and always pay the fixed daily amount.
    if (reward.Source == RewardSource.QuestDaily)
    {
      return m_reward_quest_daily;
    }
    
    for (int i = 0; i < m_reward_currency.Length; ++i)
    {
      RewardCurrency currency = m_reward_currency[i];
      // The first entry with a matching tier wins; null when no tier matches.
      if (currency.TierType == reward.TierType)
      {
        return currency.Currency;
      }
    }
    return null;
  }

  /// <summary>
  /// Gets the save key.
  /// </summary>
  /// <returns>The save key.</returns>
  public string get_save_key()
  {
    // For example, a festival type whose cached name is "Winter" gives "Festival::Winter".
    return "Festival::" + EnumCache.FESTIVAL_TYPE[m_festival_type];
  }

  //============================================================================
  // REWARD CURRENCY
  //============================================================================
  [Serializable]
  public class RewardCurrency : DefinitionBase
  {
    //============================================================================
    // MEMBERS
    //============================================================================
    [SerializeField]
    TierType m_tier_type = TierType.Invalid;
    [SerializeField]
    PlayerResourceDelta m_currency;

    //============================================================================
    // PROPERTIES
    //============================================================================
    /// <summary>
    /// Gets the unique identifier for this object.
    /// </summary>
    public override string UniqueID
    {
      get
      {
        // The identifier is the editor display name, which is only set by editor_validate.
        return m_editor_display_name;
      }
    }

    /// <summary>
    /// Gets or sets the sorting weight.
    /// </summary>
    public override int SortWeight
    {
      get
      {
        return (int)m_tier_type;
      }
      set
      {
      }
    }

    /// <summary>
    /// Gets the tier type.
    /// </summary>
    public TierType TierType
    {
      get
      {
        return m_tier_type;
      }
    }

    /// <summary>
    /// Gets the currency value.
    /// </summary>
    public PlayerResourceDelta Currency
    {
      get
      {
        return m_currency;
      }
    }

    //============================================================================
    // METHODS
    //============================================================================
    /// <summary>
    /// Editor only method for validations
    /// </summary>
    public void editor_validate(FestivalType festival_type)
    {
      // The display name shows the tier and the amount to two decimal places, and it is built
      // before the currency is corrected.
      m_editor_display_name = string.Format("{0} [{1}]", EnumCache.TIER_TYPE[m_tier_type], StringDefinitions.double_to_string(m_currency.Amount, 2, true));
      if (m_currency.PlayerResourceType != FestivalManager.CURRENCY_FESTIVAL[festival_type])
      {
        // A mismatched currency type is replaced with the festival's currency and the amount is
        // kept.
        m_currency = new PlayerResourceDelta(FestivalManager.CURRENCY_FESTIVAL[festival_type], m_currency.Amount);
      }
    }
  }
}
