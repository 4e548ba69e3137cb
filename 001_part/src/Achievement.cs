/*
 * Defines a serializable achievement made of up to five tiers. Its two progress counters live in
 * the save system under keys that setup builds, so setup must run before TierCurrent,
 * TiersCompleted or anything that reads them. check_tier_progress moves the completed count
 * forward when a goal is reached, and claim pays premium currency for the current tier and then
 * moves the claimed count forward. Each of these two steps raises its own static event.
 */
using System;
using UnityEngine;

[Serializable]
public class Achievement : DefintionLineageSpecific
{
  public enum Difficulty
  {
    Easy,
    Medium,
    Hard,
  }

  /// <summary>
  /// Reward tables are indexed by TierCurrent, with one entry per tier. The A tables serve Earth
  /// and Invalid, where they are scaled, and Jungle; the B tables serve Space.
  /// </summary>
  private static readonly int[] ACHIEVEMENT_REWARDS_EASY_A   = { 5, 6, 7, 8, 9 };
  private static readonly int[] ACHIEVEMENT_REWARDS_MEDIUM_A = { 10, 11, 12, 13, 14 };
  private static readonly int[] ACHIEVEMENT_REWARDS_HARD_A   = { 15, 16, 17, 18, 19 };

  private static readonly int[] ACHIEVEMENT_REWARDS_EASY_B   = { 10, 11, 12, 13, 14 };
  private static readonly int[] ACHIEVEMENT_REWARDS_MEDIUM_B = { 16, 17, 18, 19, 20 };
  private static readonly int[] ACHIEVEMENT_REWARDS_HARD_B   = { 22, 23, 24, 25, 26 };

  /// <summary>
  /// This field is not readonly because setup can replace it with values parsed for the
  /// Achievement000 id.
  /// </summary>
  private static int[] ACHIEVEMENT_REWARD_000 = { 15, 16, 17, 18, 19 };

  public const int NUM_TIERS = 5;

  public static event Action<Achievement, int> on_achievement_tier_complete_event = null;
  public static event Action<Achievement, int> on_achievement_claimed_event       = null;

  public string SaveKeyTierCurrent   { get; private set; }
  public string SaveKeyTiersCompleted { get; private set; }

  /// <summary>
  /// Claimed tiers trail completed tiers; for example, TiersCompleted 3 with TierCurrent 1 leaves
  /// two claims pending.
  /// </summary>
  public bool CanClaim {
    get { return (TierCurrent < TiersCompleted); }
  }
  public bool Complete {
    get { return (TierCurrent >= NUM_TIERS); }
  }

  public override string DisplayName {
    get { return m_display_name; }
  }

  public string Description {
    get { return ListExtensions.is_index_valid(m_tiers, TierCurrent) ? m_tiers[TierCurrent].Description : string.Empty; }
  }

  /// <summary>
  /// Example: Earth, Medium and TierCurrent 2 give a coeff of 12. A coefficient of 0.5 gives
  /// Ceiling(6) = 6, while 0.01 gives Ceiling(0.12) = 1. Max keeps Earth and Invalid rewards at 1
  /// or more, Jungle and Space return table values unscaled, and other lineages return 0.
  /// </summary>
  public double NextRewardAmount {
    get {
      if (!ListExtensions.is_index_valid(m_tiers, TierCurrent))
        return 0;

      // The Achievement000 id is checked before the lineage, so it ignores lineage and difficulty.
      if (m_save_key_id == SAVE_KEY_ID_000)
        return ACHIEVEMENT_REWARD_000[TierCurrent];

      switch (m_lineage_type) {
        case LineageType.Invalid:
        case LineageType.Earth:
          double coeff = 1;
          switch (m_difficulty) {
            case Difficulty.Easy:
              coeff = ACHIEVEMENT_REWARDS_EASY_A[TierCurrent];
              break;
            case Difficulty.Medium:
              coeff = ACHIEVEMENT_REWARDS_MEDIUM_A[TierCurrent];
              break;
            case Difficulty.Hard:
              coeff = ACHIEVEMENT_REWARDS_HARD_A[TierCurrent];
              break;
          }
          return Math.Max(1.0, Math.Ceiling(coeff * ABVariables.ACHIEVEMENT_REWARD_COEFFICIENT.Value));
        case LineageType.Jungle:
          switch (m_difficulty) {
            case Difficulty.Easy:
              return ACHIEVEMENT_REWARDS_EASY_A[TierCurrent];
            case Difficulty.Medium:
              return ACHIEVEMENT_REWARDS_MEDIUM_A[TierCurrent];
            case Difficulty.Hard:
              return ACHIEVEMENT_REWARDS_HARD_A[TierCurrent];
          }
          break;
        case LineageType.Space:
          switch (m_difficulty) {
            case Difficulty.Easy:
              return ACHIEVEMENT_REWARDS_EASY_B[TierCurrent];
            case Difficulty.Medium:
              return ACHIEVEMENT_REWARDS_MEDIUM_B[TierCurrent];
            case Difficulty.Hard:
              return ACHIEVEMENT_REWARDS_HARD_B[TierCurrent];
          }
          break;
      }

      return 0;
    }
  }

  public override string UniqueID {
    get { return m_save_key_id; }
  }

  public override int SortWeight {
    get { return m_sort_weight; }
    // Assignments are discarded, so the serialized m_sort_weight is the only source of the weight.
    set {} // no-op
  }

  public string Sprite {
    get { return m_sprite; }
  }

  public double TierProgress {
    get { return ListExtensions.is_index_valid(m_tiers, TierCurrent) ? m_tiers[TierCurrent].Progress : 0; }
  }

  public double TierGoal {
    get { return ListExtensions.is_index_valid(m_tiers, TierCurrent) ? m_tiers[TierCurrent].GoalValue : 0; }
  }

  public int TierCurrent {
    // Each read goes to the save system, so the value persists without a cached copy.
    get { return SaveSystem.get_int(SaveKeyTierCurrent); }
    private set { SaveSystem.set_int(SaveKeyTierCurrent, value); }
  }

  public int TiersCompleted {
    get { return SaveSystem.get_int(SaveKeyTiersCompleted); }
    private set { SaveSystem.set_int(SaveKeyTiersCompleted, value); }
  }

  [SerializeField] Difficulty   m_difficulty;
  [SerializeField] string         m_save_key_id;
  [SerializeField] string         m_display_name;
  [SerializeField] string         m_sprite;
  [SerializeField] int          m_sort_weight;
  [SerializeField] AchievementTier[]  m_tiers;

  private const string SAVE_KEY_ID_000   = "Achievement000";

  private const string SAVE_KEY_PREFIX  = "Achievement::";

  public void setup() {
    SaveKeyTierCurrent    = SAVE_KEY_PREFIX + m_save_key_id + "TierCurrent";
    SaveKeyTiersCompleted  = SAVE_KEY_PREFIX + m_save_key_id + "TiersCompleted";

    ABVariableInt difficultyOverride;
    // An override stored for this save id replaces the serialized difficulty through an integer
    // cast to the enum.
    if (ABVariables.ACHIEVEMENT_DIFFICULTY_OVERRIDE.TryGetValue(m_save_key_id, out difficultyOverride))
      m_difficulty = (Difficulty)difficultyOverride.Value;

    if (m_save_key_id == SAVE_KEY_ID_000) {
      string[] ACHIEVEMENT_REWARD_000_Str = ABVariables.ACHIEVEMENT_REWARD_000.Value.Split('|');
      var ACHIEVEMENT_REWARD_000_Num   = 0;
      // The table is replaced only when exactly five '|' parts exist, and each unparsable part
      // falls back to the Hard A value at its index. For example, "20|x|22|23|24" becomes {20, 16,
      // 22, 23, 24}.
      if (ACHIEVEMENT_REWARD_000_Str.Length == ACHIEVEMENT_REWARDS_HARD_A.Length) {
        ACHIEVEMENT_REWARD_000 = new int[ACHIEVEMENT_REWARDS_HARD_A.Length];
        for (int i = 0; i < ACHIEVEMENT_REWARD_000.Length; i++)
          ACHIEVEMENT_REWARD_000[i] = int.TryParse(ACHIEVEMENT_REWARD_000_Str[i], out ACHIEVEMENT_REWARD_000_Num) ? ACHIEVEMENT_REWARD_000_Num : ACHIEVEMENT_REWARDS_HARD_A[i];
      }
    }

    // Every tier receives this achievement's lineage type.
    for (int i = 0; i < m_tiers.Length; i++)
      m_tiers[i].setup(LineageType);
  }

  public void check_tier_progress() {
    // Only the tier at index TiersCompleted is tested, so one call completes at most one tier.
    // Once all tiers are done, the index is out of range and nothing happens.
    var complete = ListExtensions.is_index_valid(m_tiers, TiersCompleted) && m_tiers[TiersCompleted].IsGoalReached;

    if (!complete)
      return;

    ++TiersCompleted;

    if (on_achievement_tier_complete_event != null)
      on_achievement_tier_complete_event(this, TiersCompleted - 1);
  }

  public void claim() {
    if (!CanClaim)
      return;

    int claim_tier = TierCurrent;

    if (claim_tier >= NUM_TIERS) // Can't claim nonexistent rewards
      return;

    // The reward is computed before TierCurrent is incremented, so the payout matches the tier
    // being claimed.
    PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, NextRewardAmount, PlayerResourceSource.Achievement);

    ++TierCurrent;

    if (on_achievement_claimed_event != null)
      on_achievement_claimed_event(this, claim_tier);
  }

  public AchievementTier get_tier(int index) {
    return ListExtensions.value_or_default(m_tiers, index);
  }

  public void localize_strings() {
    for (int i = 0; i < m_tiers.Length; i++)
      m_tiers[i].localize_strings();
  }

  public override void editor_validate() {
    // Extra tiers are trimmed so that no more than NUM_TIERS remain.
    if(m_tiers.Length > NUM_TIERS) {
      Array.Resize(ref m_tiers, NUM_TIERS);
    }
    for(int i = 0; i < m_tiers.Length; i++) {
      // When a tier's statistic is unsupported for this lineage but supported for Earth, the
      // achievement is moved to Earth.
      if(!Statistics.is_statistic_supported(LineageType, m_tiers[i].StatisticType) && Statistics.is_statistic_supported(LineageType.Earth, m_tiers[i].StatisticType)) {
        m_lineage_type = LineageType.Earth;
      }
    }
  }
}
