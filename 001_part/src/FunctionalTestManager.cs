using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class FunctionalTestManager: MonoBehaviourSingletonTycoon<FunctionalTestManager>
{
  private const string FILENAME_IMPORT = "TycoonFunctionalTests.csv";
  private const string FILENAME_EXPORT = "TycoonFunctionalTestResults.csv";
  private const string BOOL_SELECTED = "X";

  private enum Column: int
  {
    ID = 0,
    Event,
    Expression,
    Requirements,
    FailFirstExec,
  }

  private static Dictionary<string, List<FunctionalTest>> s_tests_pending = new Dictionary<string, List<FunctionalTest>>
  {
    { EventNames.ON_ADVISOR_COUNT_CHANGED,        new List<FunctionalTest>() },
    { EventNames.ON_BUILDING_PURCHASE,            new List<FunctionalTest>() },
    { EventNames.ON_FUNCTIONAL_TEST_COMPLETE,     new List<FunctionalTest>() },
    { EventNames.ON_HOUSE_TAP,                    new List<FunctionalTest>() },
    { EventNames.ON_LUCKY_EVENT_ACCEPTED,         new List<FunctionalTest>() },
    { EventNames.ON_LUCKY_EVENT_AVAILABLE,        new List<FunctionalTest>() },
    { EventNames.ON_LUCKY_EVENT_COMPLETE,         new List<FunctionalTest>() },
    { EventNames.ON_LUCKY_EVENT_EXPIRED,          new List<FunctionalTest>() },
    { EventNames.ON_PLAYER_PRESTIGE_COMPLETE,     new List<FunctionalTest>() },
    { EventNames.ON_PLAYER_RESOURCE_CHANGED,      new List<FunctionalTest>() },
    { EventNames.ON_POPUP_DISMISS,                new List<FunctionalTest>() },
    { EventNames.ON_POPUP_SHOW,                   new List<FunctionalTest>() },
    { EventNames.ON_PRODUCT_PURCHASED,            new List<FunctionalTest>() },
    { EventNames.ON_PURCHASE_FAILED,              new List<FunctionalTest>() },
    { EventNames.ON_PURCHASE_INITIATED,           new List<FunctionalTest>() },
    { EventNames.ON_PURCHASE_SUCCESSFUL,          new List<FunctionalTest>() },
    { "on_screen_dimiss",                         new List<FunctionalTest>() },
    { EventNames.ON_SCREEN_SHOW,                  new List<FunctionalTest>() },
    { EventNames.ON_TUTORIAL_DISMISS,             new List<FunctionalTest>() },
    { EventNames.ON_TUTORIAL_SHOW,                new List<FunctionalTest>() },
  };

  private static List<FunctionalTest> s_tests_failed = new List<FunctionalTest>();
  private static List<FunctionalTest> s_tests_passed = new List<FunctionalTest>();

  public static int NumErrors { get; private set; }
  public static bool IsActive { get; private set; }
  public static bool IsCompiled { get; private set; }

  public static void compile()
  {
    ErrorManager.on_error_enqueue_event += on_error_enqueue_listener;
    ErrorManager.ErrorsViewed.Clear();
    NumErrors  = 0;
    IsCompiled = false;

    s_tests_failed.Clear();
    s_tests_passed.Clear();
    foreach (var kvp in s_tests_pending)
    {
      kvp.Value.Clear();
    }
    int num_rows = 0;
    int num_cols = System.Enum.GetValues(typeof(Column)).Length;

    string file_path = get_file_path(FILENAME_IMPORT);
    StreamReader reader = null;

    if (File.Exists(file_path))
    {
      reader = new StreamReader(file_path);
    }

    while (reader != null && reader.EndOfStream == false)
    {
      string line = reader.ReadLine();
      ++num_rows;
      string[] cols_list = line.Split(',');

      if (cols_list.Length != num_cols)
      {
        break;
      }

      if (num_rows == 1)
      {
        continue;
      }
        
      int test_id = 0;
      bool valid = int.TryParse(cols_list[0], out test_id);

      if (valid == false)
      {
        break;
      }

      string event_name = cols_list[1] as string;

      List <FunctionalTest> test_list;
      valid = s_tests_pending.TryGetValue(event_name, out test_list);

      if (valid == false)
      {
        break;
      }

      string expression = cols_list[2] as string;
      string req = cols_list[3] as string;

      string fail_first_exec_str = cols_list[4];
      if (fail_first_exec_str.Length > 0 && fail_first_exec_str != BOOL_SELECTED)
      {
        break;
      }

      bool fail_first_exec = (fail_first_exec_str == BOOL_SELECTED);

      FunctionalTest ft = null;
      try
      {
        ft = new FunctionalTest(test_id, event_name, expression, req, fail_first_exec);
      }
      catch (System.Exception)
      {
        break;
      }

      if (ft == null || ft.TestState == TestState.Invalid)
      {
        break;
      }

      test_list.Add(ft);
    }

    IsCompiled = (NumErrors == 0);
    ErrorManager.on_error_enqueue_event -= on_error_enqueue_listener;
  }

  public static List<FunctionalTest> get_tests(TestState test_state) 
  {
    switch(test_state)
    {
      case TestState.Failed:
      {
        s_tests_failed.Sort(delegate(FunctionalTest x, FunctionalTest y)
        {
          return x.ID.CompareTo(y.ID);
        });

        return s_tests_failed;
      }

      case TestState.Passed:
      {
        s_tests_passed.Sort(delegate(FunctionalTest x, FunctionalTest y)
        {
          return x.ID.CompareTo(y.ID);
        });

        return s_tests_passed;
      }

      case TestState.Pending:
      {
        List<FunctionalTest> pending = new List<FunctionalTest>();
        foreach(var kvp in s_tests_pending)
        {
          pending.AddRange(kvp.Value);
        }

        pending.Sort(delegate(FunctionalTest x, FunctionalTest y)
        {
          return x.ID.CompareTo(y.ID);
        });
        return pending;
      }

      default:
      {
        break;
      }
    }

    return null;
  }

  public static bool exec_function_call(string function_call, string param, out bool return_value)
  {
    return_value = false;

    // Verify that the function call is valid
    System.Type returnType;
    if (TestConst.FUNCTION_CALLS.TryGetValue(function_call, out returnType) == false)
    {
      return false;
    }

    // verify that the return type for the function call is correct
    if (returnType != typeof(bool))
    {
      return false;
    }

    switch(function_call)
    {
      case "is_active":
      {
        return_value = exec_is_active(param);
        return true;
      }
      default:
      {
        return false;
      }
    }
  }

  private static bool exec_is_active(string param)
  {
    System.Type type = System.Type.GetType(param);
    if (type == null)
    {
      return false;
    }

    // Screen or popup
    if (type.IsSubclassOf(typeof(UIBase)))
    {
      return UIManager.is_active(type);
    }

    return false;
  }

  public static void start()
  {
    add_listeners();
    IsActive = true;
    MonoBehaviourSingletonTycoon<FunctionalTestManager>.Data.gameObject.SetActive(true);

    if (IsCompiled == false)
    {
      compile();
    }

    // Dont run tests in an uncompiled state
    if (NumErrors > 0)
    {
      stop();
      return;
    }
  }

  public static void stop()
  {
    IsActive = false;
    MonoBehaviourSingletonTycoon<FunctionalTestManager>.Data.gameObject.SetActive(false);
    remove_listeners();
  }

  public static void export()
  {
    if (s_tests_failed == null || s_tests_passed == null || NumErrors > 0)
    {
      return;
    }

    // collect the ID and state of each test executed
    List<FunctionalTest>states = new List<FunctionalTest>(s_tests_failed.Count + s_tests_passed.Count);

    states.AddRange(s_tests_failed);
    states.AddRange(s_tests_passed);

    foreach(var kvp in s_tests_pending)
    {
      states.AddRange(kvp.Value);
    }

    // sort
    states.Sort(delegate(FunctionalTest x, FunctionalTest y)
    {
      return x.ID.CompareTo(y.ID);
    });

    // string builder for exporting
    StringBuilder sb = new StringBuilder(states.Count * 10);

    // go through sorted tests and record results in proper order
    for (int i = 0; i < states.Count; ++i)
    {
      FunctionalTest ft = states[i];
      string line = string.Format("{0},{1}", ft.ID, EnumCache.TEST_STATE[ft.TestState]);
      sb.AppendLine(line);
    }

    string file_path = get_file_path(FILENAME_EXPORT);
    File.WriteAllText(file_path, sb.ToString());
  }

  public override void editor_validate()
  {
    // ignore this function, thank you.
  }

  private static void add_listeners()
  {
    remove_listeners();

    AdvisorBase.on_advisor_count_changed_event               += on_advisor_count_changed_listener;
    BuildingBase.on_building_purchase_event                  += on_building_purchase_listener;
    BuildingHouse.on_house_tap_event                         += on_house_tap_listener;
    FunctionalTest.on_functional_test_complete_event         += on_functional_test_complete_listener;
    IAPHelper.on_purchase_failed_event                       += on_purchase_failed_listener;
    IAPHelper.on_purchase_initiated_event                    += on_purchase_initiated_listener;
    IAPHelper.on_purchase_successful_event                   += on_purchase_successful_listener;
    LuckyEventManager.on_lucky_event_accepted_event          += on_lucky_event_accepted_listener;
    LuckyEventManager.on_lucky_event_available_event         += on_lucky_event_available_listener;
    LuckyEventManager.on_lucky_event_complete_event          += on_lucky_event_complete_listener;
    LuckyEventManager.on_lucky_event_expired_event           += on_lucky_event_expired_listener;
    PlayerManager.on_player_prestige_complete_event          += on_player_prestige_complete_listener;
    PlayerResource.on_player_resource_changed_event          += on_player_resource_changed_listener;
    PopupBase.on_popup_dismiss_event                         += on_popup_dismiss_listener;
    PopupBase.on_popup_show_event                            += on_popup_show_listener;
    ProductBase.on_product_purchased_event                   += on_product_purchased_listener;
    ScreenBase.on_screen_dismiss_event                       += on_screen_dismiss_listener;
    ScreenBase.on_screen_show_event                          += on_screen_show_listener;
    TutorialBase.on_tutorial_dismiss_event                   += on_tutorial_dismiss_listener;
    TutorialBase.on_tutorial_show_event                      += on_tutorial_show_listener;
  }

  private static void remove_listeners()
  {
    AdvisorBase.on_advisor_count_changed_event               -= on_advisor_count_changed_listener;
    BuildingBase.on_building_purchase_event                  -= on_building_purchase_listener;
    BuildingHouse.on_house_tap_event                         -= on_house_tap_listener;
    FunctionalTest.on_functional_test_complete_event         -= on_functional_test_complete_listener;
    IAPHelper.on_purchase_failed_event                       -= on_purchase_failed_listener;
    IAPHelper.on_purchase_initiated_event                    -= on_purchase_initiated_listener;
    IAPHelper.on_purchase_successful_event                   -= on_purchase_successful_listener;
    LuckyEventManager.on_lucky_event_accepted_event          -= on_lucky_event_accepted_listener;
    LuckyEventManager.on_lucky_event_available_event         -= on_lucky_event_available_listener;
    LuckyEventManager.on_lucky_event_complete_event          -= on_lucky_event_complete_listener;
    LuckyEventManager.on_lucky_event_expired_event           -= on_lucky_event_expired_listener;
    PlayerManager.on_player_prestige_complete_event          -= on_player_prestige_complete_listener;
    PlayerResource.on_player_resource_changed_event          -= on_player_resource_changed_listener;
    PopupBase.on_popup_dismiss_event                         -= on_popup_dismiss_listener;
    PopupBase.on_popup_show_event                            -= on_popup_show_listener;
    ProductBase.on_product_purchased_event                   -= on_product_purchased_listener;
    ScreenBase.on_screen_dismiss_event                       -= on_screen_dismiss_listener;
    ScreenBase.on_screen_show_event                          -= on_screen_show_listener;
    TutorialBase.on_tutorial_dismiss_event                   -= on_tutorial_dismiss_listener;
    TutorialBase.on_tutorial_show_event                      -= on_tutorial_show_listener;
  }

  private static void append_building_data(BuildingBase building, Dictionary<string, object> data)
  {
    if (building == null || data == null)
    {
      return;
    }

    data[TestConst.BUILDING] = building;

    switch (building.BuildingType)
    {
      case BuildingType.Franchise:
      {
        data[TestConst.FRANCHISE] = building as BuildingFranchise;
        break;
      }
      case BuildingType.House:
      {
        data[TestConst.HOUSE] = building as BuildingHouse;
        break;
      }
    }
  }

  private static void exec(List<FunctionalTest> tests, Dictionary<string, object> data = null)
  {
    if (tests == null)
    {
      return;
    }

    // run it!
    for (int i = 0; i < tests.Count; ++i)
    {
      FunctionalTest test = tests[i];
      test.exec(data);

      // record test state
      switch (test.TestState)
      {
        case TestState.Failed:
        {
          s_tests_failed.Add(test);
          break;
        }
        case TestState.Passed:
        {
          s_tests_passed.Add(test);
          break;
        }
        default:
        {
          break;
        }
      }
    }

    // remove tests that are already done
    tests.RemoveAll(delegate(FunctionalTest x)
    {
      return (x.TestState != TestState.Pending);
    });
  }

  private static string get_file_path(string filename)
  {
    return string.Format("{0}/{1}", DeviceUtilities.get_external_storage_path(), filename);
  }

  private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.ADVISOR,           advisor },
      { TestConst.IS_NEW_LEVEL,      is_new_level },
      { TestConst.IS_NEW_UNLOCK,     is_new_unlock },
      { TestConst.SOURCE,            source },
    };
    exec(s_tests_pending[EventNames.ON_ADVISOR_COUNT_CHANGED], data);
  }

  private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
  {
    BuildingBase.UpgradeInfo info = new BuildingBase.UpgradeInfo();
    info.copy(upgrade_info);

    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.UPGRADE_INFO,      info },
    };

    append_building_data(building, data);
    exec(s_tests_pending[EventNames.ON_BUILDING_PURCHASE], data);
  }

  private static void on_functional_test_complete_listener(FunctionalTest functional_test)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.FUNCTIONAL_TEST,      functional_test },
    };

    exec(s_tests_pending[EventNames.ON_FUNCTIONAL_TEST_COMPLETE], data);
  }

  private static void on_error_enqueue_listener(ErrorManager.Error error)
  {
    if (Application.isPlaying == false || UnitTestManager.IsSuiteRunning == true)
    {
      return;
    }

    ++NumErrors;
  }

  private static void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { "tap_info",      tap_info },
    };

    exec(s_tests_pending[EventNames.ON_HOUSE_TAP], data);
  }

  private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.LUCKY_EVENT,      lucky_event },
    };

    exec(s_tests_pending[EventNames.ON_LUCKY_EVENT_ACCEPTED], data);
  }

  private static void on_lucky_event_available_listener(LuckyEvent lucky_event)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.LUCKY_EVENT,      lucky_event },
    };

    exec(s_tests_pending[EventNames.ON_LUCKY_EVENT_AVAILABLE], data);
  }

  private static void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event_timed_effect)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.LUCKY_EVENT_TIMED_EFFECT,      lucky_event_timed_effect },
    };

    exec(s_tests_pending[EventNames.ON_LUCKY_EVENT_COMPLETE], data);
  }

  private static void on_lucky_event_expired_listener(LuckyEvent lucky_event)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.LUCKY_EVENT,      lucky_event },
    };

    exec(s_tests_pending[EventNames.ON_LUCKY_EVENT_EXPIRED], data);
  }

  private static void on_player_resource_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { "player_resource",                  player_resource },
      { TestConst.DELTA,         delta },
      { TestConst.SOURCE,        source },
    };

    exec(s_tests_pending[EventNames.ON_PLAYER_RESOURCE_CHANGED], data);
  }


  private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.IS_RESET,      is_reset },
      { TestConst.DELTA,         currency_prestige_delta },
    };

    exec(s_tests_pending[EventNames.ON_PLAYER_PRESTIGE_COMPLETE], data);
  }

  private static void on_popup_dismiss_listener(PopupBase popup)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.POPUP, popup },
    };

    exec(s_tests_pending[EventNames.ON_POPUP_DISMISS], data);
  }

  private static void on_popup_show_listener(PopupBase popup)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.POPUP, popup },
    };

    exec(s_tests_pending[EventNames.ON_POPUP_SHOW], data);
  }

  private static void on_product_purchased_listener(ProductBase product, ProductSource source)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.PRODUCT, product },
      { TestConst.SOURCE, source },
    };

    ProductStandard product_standard = product as ProductStandard;
    if (product_standard != null)
    {
      data[TestConst.PRICE] = product_standard.Price;
      data[TestConst.PRICE_DEFAULT] = product_standard.PriceDefault;
      data[TestConst.PRICE_SALE] = product_standard.PriceDefault;
    }

    exec(s_tests_pending[EventNames.ON_PRODUCT_PURCHASED], data);
  }

  private static void on_purchase_failed_listener(string offer_id)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.OFFER_ID, offer_id },
    };

    exec(s_tests_pending[EventNames.ON_PURCHASE_FAILED], data);
  }

  private static void on_purchase_initiated_listener(string offer_id)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.OFFER_ID, offer_id },
    };

    exec(s_tests_pending[EventNames.ON_PURCHASE_INITIATED], data);
  }

  private static void on_purchase_successful_listener(IAPOffer offer)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.OFFER, offer },
    };

    exec(s_tests_pending[EventNames.ON_PURCHASE_SUCCESSFUL], data);
  }

  private static void on_screen_dismiss_listener(ScreenBase screen)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.SCREEN, screen },
    };

    exec(s_tests_pending["on_screen_dimiss"], data);
  }

  private static void on_screen_show_listener(ScreenBase screen)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.SCREEN, screen },
    };

    exec(s_tests_pending[EventNames.ON_SCREEN_SHOW], data);
  }

  private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.TUTORIAL, tutorial },
    };

    exec(s_tests_pending[EventNames.ON_TUTORIAL_DISMISS], data);
  }

  private static void on_tutorial_show_listener(TutorialBase tutorial)
  {
    Dictionary<string, object> data = new Dictionary<string, object>
    {
      { TestConst.TUTORIAL, tutorial },
    };

    exec(s_tests_pending[EventNames.ON_TUTORIAL_SHOW], data);
  }
}
