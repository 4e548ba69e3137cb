using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviourSingletonTycoon<AchievementManager>
{
  private const string ACHIEVEMENT_MASTER_OF_THE_UNIVERSE = "Master of the Universe";

  private const float POLL_RATE_LOCAL   = 2f;
  private const float POLL_RATE_SOCIAL  = 120f;

  private static readonly YieldInstruction WAIT_FOR_POLL_LOCAL  = new WaitForSeconds(2.0f);
  private static readonly YieldInstruction WAIT_FOR_POLL_SOCIAL  = new WaitForSeconds(POLL_RATE_SOCIAL);

  private static readonly AchievementSocial[] ACHIEVEMENTS_SOCIAL = 
  {
    new AchievementSocial() { Id="Wheelhouse", StatisticType=StatisticType.PurchasedHouseB, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="Government Spending", StatisticType=StatisticType.PurchasedHouseC, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="A-Lister", StatisticType=StatisticType.PurchasedHouseD, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="Tapanese Empire", StatisticType=StatisticType.PurchasedHouseE, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="Island Getaway", StatisticType=StatisticType.PurchasedHouseF, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="Flying Fortress", StatisticType=StatisticType.PurchasedHouseG, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="Off-Planet Banking", StatisticType=StatisticType.PurchasedHouseH, LineageType=LineageType.Earth, GoalValue=1 },
    new AchievementSocial() { Id="Tapitalism 1", StatisticType=StatisticType.Taps, LineageType=LineageType.Invalid, GoalValue=10000 },
    new AchievementSocial() { Id="Tapitalism 2", StatisticType=StatisticType.Taps, LineageType=LineageType.Invalid, GoalValue=100000 },
    new AchievementSocial() { Id="Tapitalism 3", StatisticType=StatisticType.Taps, LineageType=LineageType.Invalid, GoalValue=250000 },
    new AchievementSocial() { Id="Brick and Mortar 1", StatisticType=StatisticType.PurchasedFranchises, LineageType=LineageType.Invalid, GoalValue=8 },
    new AchievementSocial() { Id="Brick and Mortar 2", StatisticType=StatisticType.PurchasedFranchises, LineageType=LineageType.Invalid, GoalValue=32 },
    new AchievementSocial() { Id="Brick and Mortar 3", StatisticType=StatisticType.PurchasedFranchises, LineageType=LineageType.Invalid, GoalValue=96 },
    new AchievementSocial() { Id="Fruit of Your Labor 1", StatisticType=StatisticType.MaxCurrencySoft, LineageType=LineageType.Earth, GoalValue=1e14 },
    new AchievementSocial() { Id="Fruit of Your Labor 2", StatisticType=StatisticType.MaxCurrencySoft, LineageType=LineageType.Earth, GoalValue=1e41 },
    new AchievementSocial() { Id="Fruit of Your Labor 3", StatisticType=StatisticType.MaxCurrencySoft, LineageType=LineageType.Earth, GoalValue=1e107 },
    new AchievementSocial() { Id="Sales Program 1", StatisticType=StatisticType.MaxCurrencyPrestige, LineageType=LineageType.Earth, GoalValue=10 },
    new AchievementSocial() { Id="Sales Program 2", StatisticType=StatisticType.MaxCurrencyPrestige, LineageType=LineageType.Earth, GoalValue=100 },
    new AchievementSocial() { Id="Sales Program 3", StatisticType=StatisticType.MaxCurrencyPrestige, LineageType=LineageType.Earth, GoalValue=1000 },
    new AchievementSocial() { Id="Sound Advice 1", StatisticType=StatisticType.UnlockedAdvisors, LineageType=LineageType.Invalid, GoalValue=5 },
    new AchievementSocial() { Id="Sound Advice 2", StatisticType=StatisticType.UnlockedAdvisors, LineageType=LineageType.Invalid, GoalValue=20 },
    new AchievementSocial() { Id="Sound Advice 3", StatisticType=StatisticType.UnlockedAdvisors, LineageType=LineageType.Invalid, GoalValue=50 },
    new AchievementSocial() { Id="Windfall 1", StatisticType=StatisticType.CollectedLuckyEvents, LineageType=LineageType.Invalid, GoalValue=10 },
    new AchievementSocial() { Id="Windfall 2", StatisticType=StatisticType.CollectedLuckyEvents, LineageType=LineageType.Invalid, GoalValue=25 },
    new AchievementSocial() { Id="Windfall 3", StatisticType=StatisticType.CollectedLuckyEvents, LineageType=LineageType.Invalid, GoalValue=100 },
    new AchievementSocial() { Id="Tough Critic 1", StatisticType=StatisticType.TapCritical, LineageType=LineageType.Invalid, GoalValue=100 },
    new AchievementSocial() { Id="Tough Critic 2", StatisticType=StatisticType.TapCritical, LineageType=LineageType.Invalid, GoalValue=500 },
    new AchievementSocial() { Id="Tough Critic 3", StatisticType=StatisticType.TapCritical, LineageType=LineageType.Invalid, GoalValue=2000 },
    new AchievementSocial() { Id="No Biz Like Show Biz", StatisticType=StatisticType.UpgradedEntertainment, LineageType=LineageType.Invalid, GoalValue=500 },
    new AchievementSocial() { Id="Public Servant", StatisticType=StatisticType.UpgradedPublic, LineageType=LineageType.Invalid, GoalValue=1500 },
    new AchievementSocial() { Id="Sophisticated Palate", StatisticType=StatisticType.UpgradedFood, LineageType=LineageType.Invalid, GoalValue=2500 },
    new AchievementSocial() { Id="Shopaholic", StatisticType=StatisticType.UpgradedShopping, LineageType=LineageType.Invalid, GoalValue=3500 },
    new AchievementSocial() { Id="Wise Investments", StatisticType=StatisticType.UpgradedCommerce, LineageType=LineageType.Invalid, GoalValue=4500 },
    new AchievementSocial() { Id="Industry Leader", StatisticType=StatisticType.UpgradedIndustrial, LineageType=LineageType.Invalid, GoalValue=5500 },
  };

  public static int NumUnclaimedAchievements { get; private set; }

  public static List<Achievement> Achievements {
    get { return s_achievements; }
  }

  private class AchievementSocial {
    public string Id                     { get; set; }
    public StatisticType StatisticType  { get; set; }
    public LineageType LineageType      { get; set; }
    public double GoalValue             { get; set; }
  }

  [SerializeField] List<AchievementDefinitionLineage>  m_achievement_definitions;

  static List<Achievement>  s_achievements          = null;

  static Coroutine      s_coroutine_poll_local      = null;
  static Coroutine      s_coroutine_poll_social     = null;

  static bool s_social_achievments_added  = false;

  public static void setup() {
    add_listeners();

    s_achievements  = new List<Achievement>(30); // magic number

    var achievement_definitions = Data.m_achievement_definitions;
    int achievement_definitions_count = achievement_definitions.Count;

    for(int i = 0; i < achievement_definitions_count; i++) {
      AchievementDefinitionLineage achievement_definition_lineage = achievement_definitions[i];

      if(achievement_definition_lineage.LineageType != LineageType.Invalid && !KingdomManager.is_lineage_available(achievement_definition_lineage.LineageType)) {
        continue;
      }

      s_achievements.AddRange(achievement_definition_lineage.Achievements);
    }

    SortingHelper.sort(s_achievements, SortType.Weight);

    int achievements_count = s_achievements.Count;

    // Setup and verify
    for(int i = 0; i < achievements_count; i++) {
      s_achievements[i].setup();
    }

    #if UNITY_ANDROID || UNITY_IOS
    Singleton<AchievementsManager>.Instance.initialize(string.Empty);
    #endif

    start_coroutine(poll_achievements_local_coroutine(), ref s_coroutine_poll_local);
    start_coroutine(poll_achievements_social_coroutine(), ref s_coroutine_poll_social);
  }

  public static void localize_strings() {
    int achievements_count = s_achievements.Count;

    for(int i = 0; i < achievements_count; i++) {
      s_achievements[i].localize_strings();
    }
  }

  public override void editor_validate() {
    // Migrate achievements between lists based on LineageType
    for(int i = 0; i < m_achievement_definitions.Count; i++) {
      for(int j = 0; j < m_achievement_definitions.Count; j++) {
        if(m_achievement_definitions[i] != m_achievement_definitions[j]) {
          m_achievement_definitions[i].Achievements.AddRange(m_achievement_definitions[j].Achievements.FindAll(x => x.LineageType == m_achievement_definitions[i].LineageType));
        }
      }
    }

    // Kill achievements whose LineageTypes don't match the list they are attached to.
    for(int i = 0; i < m_achievement_definitions.Count; i++) {
      m_achievement_definitions[i].Achievements.RemoveAll(x => x.LineageType != m_achievement_definitions[i].LineageType || x.UniqueID == "DELETE_ME");
    }
  }

  protected override void on_stop_all_coroutines() {
    s_coroutine_poll_local      = null;
    s_coroutine_poll_social     = null;
  }

  private static void add_listeners() {
    remove_listeners();

    Achievement.on_achievement_claimed_event += on_achievement_claimed_listener;
    GameSocialManager.on_login_complete_event += on_game_social_login_complete_listener;
  }

  private static void remove_listeners() {
    Achievement.on_achievement_claimed_event -= on_achievement_claimed_listener;
    GameSocialManager.on_login_complete_event -= on_game_social_login_complete_listener;
  }

  private static void check_achievements() {
    NumUnclaimedAchievements = 0;

    int achievements_count = s_achievements.Count;

    for(int i = 0; i < achievements_count; i++) {
      if(s_achievements[i].Complete)
        continue;

      s_achievements[i].check_tier_progress();

      if(s_achievements[i].CanClaim)
        NumUnclaimedAchievements++;
    }
  }

  private static void check_achievements_social(bool is_first_check) {
    // Will not check unless our social achievements have been added
    if(!s_social_achievments_added)
      return;

    if(!GameSocialManager.IsLoggedIn)
      return;

    int completed = 0;

    for(int i = 0; i < ACHIEVEMENTS_SOCIAL.Length; i++) {
      AchievementSocial ach = ACHIEVEMENTS_SOCIAL[i];

      double count = 0;

      if(ach.LineageType == LineageType.Invalid && Statistics.is_statistic_supported_globaly(ach.StatisticType)) {
        count = Statistics.get_statistic(ach.StatisticType);
      }
      else {
        count = Statistics.get_statistic(ach.LineageType, ach.StatisticType);
      }

      if(count < ach.GoalValue) // has not met the goal
        continue;

      if(is_first_check || !AchievementsManager.Instance.is_achievement_completed(ach.Id))
        AchievementsManager.Instance.complete_achievement(ach.Id);

      ++completed;
    }

    if(!is_first_check && AchievementsManager.Instance.is_achievement_completed(ACHIEVEMENT_MASTER_OF_THE_UNIVERSE))
      return;

    if(completed >= ACHIEVEMENTS_SOCIAL.Length)
      AchievementsManager.Instance.complete_achievement(ACHIEVEMENT_MASTER_OF_THE_UNIVERSE);
  }

  private static void init_social_achievements() {
    // No-op if we've added our social achievements
    if(s_social_achievments_added)
      return;

    int reached_count = 0;

    for(int i = 0; i < ACHIEVEMENTS_SOCIAL.Length; i++) {
      AchievementSocial ach = ACHIEVEMENTS_SOCIAL[i];

      double count = 0;

      if(ach.LineageType == LineageType.Invalid && Statistics.is_statistic_supported_globaly(ach.StatisticType)) {
        count = Statistics.get_statistic(ach.StatisticType);
      }
      else {
        count = Statistics.get_statistic(ach.LineageType, ach.StatisticType);
      }

      bool is_reached = (count >= ach.GoalValue);

      if(is_reached)
        ++reached_count;

      // Only want to add achievements that are complete on start to ensure they don't get dispatched locally
      #if UNITY_ANDROID || UNITY_IOS
      AchievementsManager.Instance.add_achievement(ach.Id, 1f, is_reached ? 1f : 0f, string.Empty, true);
      #endif
    }

    #if UNITY_ANDROID || UNITY_IOS
    AchievementsManager.Instance.add_achievement(ACHIEVEMENT_MASTER_OF_THE_UNIVERSE, 1f, reached_count >= ACHIEVEMENTS_SOCIAL.Length ? 1f : 0f, string.Empty, true);
    #endif

    s_social_achievments_added = true;
  }

  private static System.Collections.IEnumerator poll_achievements_local_coroutine() {
    // Quick delay to ensure kingdom lineage has properly set.
    yield return GameHelper.WAIT_FOR_SECONDS_05;

    check_achievements();

    while(true) {
      yield return WAIT_FOR_POLL_LOCAL;

      check_achievements();
    }
  }

  private static System.Collections.IEnumerator poll_achievements_social_coroutine() {
    // Give the kingdom some on the start of the game.
    yield return GameHelper.WAIT_FOR_SECONDS_05;

    init_social_achievements();

    // Delay to allow Taps to be added
    yield return GameHelper.WAIT_FOR_SECONDS_05;

    // Do first check
    check_achievements_social(true);

    while(true) {
      int previous = NumUnclaimedAchievements;

      yield return WAIT_FOR_POLL_SOCIAL;
      
      // Only when it changed, we most likely added an achievement, so we need to add and check it. A bit of a hack, but works.
      if(NumUnclaimedAchievements == previous)
        continue;

      init_social_achievements();

      check_achievements_social(false);
    }
  }

  private static void on_achievement_claimed_listener(Achievement achievement, int tier) {
    check_achievements();
    check_achievements_social(false);
  }

  private static void on_game_social_login_complete_listener() {
    init_social_achievements();
  }

#region Unit Test

  static bool unit_test_Achievements() {
    Unit.test(Achievements == s_achievements);

    return true;
  }

  static bool unit_test_setup() {
    s_achievements  = null;

    setup();

    // Since setup is basically ran out of the box, this mimics that behaviour to primary a valid test.
    Unit.test(s_achievements != null);
    Unit.test(s_achievements.Count != 0);

    for(int i = 0; i < s_achievements.Count; i++) {
      Achievement a = s_achievements[i];

      Unit.test(a != null);

      if(a.LineageType != LineageType.Invalid) {
        Unit.test(KingdomManager.is_lineage_available(a.LineageType));
      }

      // Can't test ordering on last element.
      if(i == s_achievements.Count - 1)
        break;

      Unit.test(a.SortWeight <= s_achievements[i + 1].SortWeight);
    }

    Unit.test(s_coroutine_poll_local != null);
    Unit.test(s_coroutine_poll_social != null);

    return true;
  }

  static bool unit_test_localize_strings() {
    localize_strings();

    for(int i = 0; i < s_achievements.Count; i++) {
      Achievement a = s_achievements[i];

      Unit.test(a != null);
      Unit.test(!string.IsNullOrEmpty(a.Description));
      Unit.test(!a.Description.Contains("{0}"));
    }

    return true;
  }

  static bool unit_test_on_stop_all_coroutines() {
    // Hmmm... Well we just want to make sure they were removed. Our coroutines setup before doesn't actually use
    // the intervals we have setup, so can't really test those. Would have to make a "unit test" setup to do that.
    Unit.test(s_coroutine_poll_local == null);
    Unit.test(s_coroutine_poll_social == null);

    return true;
  }

  static bool unit_test_check_achievements() {
    check_achievements();

    // Can't really say how many unclaimed achievements without forcing all achievement
    // tiers to completion. Since that requires many hours of gameplay, testing will be limited.
    Unit.test(NumUnclaimedAchievements == 0);

    for(int i = 0; i < s_achievements.Count; i++) {
      Achievement a = s_achievements[i];

      Unit.test(a != null);

      double previous = a.TierProgress;

      check_achievements();

      Unit.test(previous == a.TierProgress);

      for(int j = 0; j < Achievement.NUM_TIERS; j++) {
        AchievementTier tier = a.get_tier(j);

        int num_tests = tier.GoalValue < 10 ? (int)tier.GoalValue : 10;

        for(int test_num = 0; test_num <= num_tests; test_num++) {
          check_achievements();

          var progress = tier.Progress / tier.GoalValue;

          // Progress should be at the correct relative interval
          if(test_num == 0)
            Unit.test(progress == (double)0);

          if(test_num == num_tests)
            Unit.test(progress == (double)1);

          Unit.test(MathHelper.approximately(progress, (float)test_num / num_tests, 0.1f));
        }
      }
    }

    Unit.test(NumUnclaimedAchievements == s_achievements.Count);

    return true;
  }

  static bool unit_test_check_achievements_social() {
    Unit.test(() => check_achievements_social(false));
    Unit.test(() => check_achievements_social(true));

    return true;
  }

  static bool unit_test_init_social_achievements() {
    Unit.test(init_social_achievements);

    return true;
  }

  static bool unit_test_poll_achievements_local_coroutine() {
    // Does involve intervals, and can't test in Unity Editor mode, so the test coroutine will
    // simply be skipped in favor of the more "proper" testing above.

    return true;
  }

  static bool unit_test_poll_achievements_social_coroutine() {
    // Does involve intervals, and can't test in Unity Editor mode, so the test coroutine will
    // simply be skipped in favor of the more "proper" testing above.

    return true;
  }

  static bool unit_test_on_achievement_claimed_listener() {
    int count = NumUnclaimedAchievements;

    on_achievement_claimed_listener(null, 0);

    // Should not affect unclaimed achievements
    Unit.test(count == NumUnclaimedAchievements);

    return true;
  }

  static bool unit_test_on_game_social_login_complete_listener() {
    Unit.test(on_game_social_login_complete_listener);

    return true;
  }

  static void unit_test_add_listener() {
    UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
    UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
  }

  static void on_unit_test_start_listener() {
    AchievementManager.stop_all_coroutines();

    NumUnclaimedAchievements = 0;
  }

#endregion
}
