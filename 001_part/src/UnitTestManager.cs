/*
 * Finds and runs in-game tests: static non-public methods on each class in TYPES that are named
 * with the unit_test_ prefix, take no arguments and return bool. build_tests resets the counters
 * and calls fetch_tests for each type. fetch_tests queues compiled test delegates, runs setup
 * hooks at once, keeps cleanup hooks, and measures how many of the type's methods have a
 * same-named test. test_suite_coroutine runs each queued test one frame apart after clearing saved
 * data, then TEST_CASES, then the timing checks, and finally the cleanup hooks. A failing test's
 * type and name are saved to PlayerPrefs so the next run can narrow to that one test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public class UnitTestManager : MonoBehaviourSingletonTycoon<UnitTestManager>
{
    /// <summary>
    /// One queued test: its name with the prefix removed, and a delegate that calls the static
    /// method.
    /// </summary>
    public class Test
    {
        public Func<bool> Func;
        public string Name;
    }

    /// <summary>
    /// Reserved hook names, matched exactly in fetch_tests before the prefix check, so they are
    /// never queued as tests. The add-listener and set-AB hooks are invoked as soon as they are
    /// found. The clear-AB hook is kept until the suite ends or is stopped.
    /// </summary>
    public const string METHOD_ADD_LISTENER = "unit_test_add_listener";
    public const string METHOD_CLEAR_AB_VARIABLES = "unit_test_clear_ab_variables";
    public const string METHOD_SET_AB_VARIABLES = "unit_test_set_ab_variables";
    /// <summary>
    /// Removed from a method name to form the test name. For example, unit_test_add_money becomes
    /// add_money, which check_for_missing_unit_test compares with the type's method names.
    /// </summary>
    public const string METHOD_PREFIX = "unit_test_";

    /// <summary>
    /// PlayerPrefs keys that keep the last failing test across sessions.
    /// </summary>
    private const string SAVE_KEY_TARGET_TEST_NAME = "UnitTestManager::TargetTestName";
    private const string SAVE_KEY_TARGET_TYPE_NAME = "UnitTestManager::TargetTypeName";

    /// <summary>
    /// Wait durations in seconds for test_time_coroutine. Each one adds one test to NumTestsFound.
    /// </summary>
    public static readonly List<float> TIMES = new List<float>
    {
        0.1f,
        0.5f,
        1,
        2,
        5,
        10,
    };

    /// <summary>
    /// Classes scanned by fetch_tests. When a type's name matches TargetTypeName, only that type's
    /// tests are queued.
    /// </summary>
    public static readonly List<Type> TYPES = new List<Type>
    {
        typeof(AchievementManager),
        typeof(AdManager),
        typeof(AdvisorManager),
        typeof(BuildingManager),
        typeof(FacebookRewardManager),
        typeof(FestivalManager),
        typeof(FortuneWheelManager),
        typeof(GameNotificationManager),
        typeof(GameSocialManager),
        typeof(GoldEmpireManager),
        typeof(KingdomManager),
        typeof(IncentivizeManager),
        typeof(Main),
        typeof(NoticeManager),
        typeof(PerkManager),
        typeof(PlayerManager),
        typeof(PlayerResourceManager),
        typeof(ProductManager),
        typeof(ProfitBoostManager),
        typeof(QuestManager),
        typeof(TapManager),
        typeof(TournamentManager),
        typeof(VideoEventManager),
        typeof(VisualEffectsManager),
        typeof(VIPManager),
        typeof(InternalInterstitialSetting),
        typeof(InternalInterstitialSettingFlashDeal),
        typeof(InternalInterstitialSettingGacha),
        typeof(InternalInterstitialSettingSale),
        typeof(InternalInterstitialSettingTokenGacha),
        typeof(InternalInterstitialSettingTokenGachaGold),
        typeof(InternalInterstitialSettingVideo),
        typeof(InterstitialPlacementWhiteList),
        typeof(RevenueChannelWeight),
    };

    /// <summary>
    /// The maker's framework tests (UnitTest.TestCase), run whole after the types above; each logs
    /// every method's result.
    /// </summary>
    public static readonly List<UnitTest.TestCase> TEST_CASES = new List<UnitTest.TestCase>
    {
        new CryptoUtilities_UnitTest(),
        new DeviceUtilities_UnitTest(),
        new MessageAuth_UnitTest(),
    };

    /// <summary>
    /// Raised in run before each queued test. It is not raised for TEST_CASES or the timing checks.
    /// </summary>
    public static event Action on_unit_test_start_event = null;

    /// <summary>
    /// Clear-AB hooks gathered from all scanned types. They are invoked at the end of
    /// test_suite_coroutine and in stop_test_suite.
    /// </summary>
    private static List<MethodInfo> s_cleanup_methods = null;
    /// <summary>
    /// Per-type queues built by fetch_tests. A type with no non-public static methods gets no entry
    /// here.
    /// </summary>
    private static Dictionary<Type, Queue<Test>> s_test_queue = null;
    private static Coroutine s_coroutine_test_suite = null;
    private static Type s_current_type = null;
    /// <summary>
    /// When set, fetch_tests queues tests only for this type.
    /// </summary>
    private static Type s_target_type = null;
    /// <summary>
    /// When set, test_suite_coroutine skips every other queued test.
    /// </summary>
    private static Test s_target_test = null;

    public static string CurrentTestName { get; private set; }
    public static string CurrentTypeName { get; private set; }
    public static int NumMethods { get; private set; }
    public static int NumMethodsTested { get; private set; }
    public static int NumTestsFailed { get; private set; }
    public static int NumTestsFound { get; private set; }
    public static int NumTestsPassed { get; private set; }
    public static int NumTestsRan { get; private set; }

    public static bool IsTestSuiteEnabled { get; private set; }
    public static bool IsSuiteRunning { get; private set; }

    /// <summary>
    /// Fraction of counted methods that have a same-named test. For example, 3 tested out of 4
    /// gives 0.75. It returns 0 when nothing was counted instead of dividing by zero.
    /// </summary>
    public static double PercentCoverage
    {
        get { return NumMethods > 0 ? (double)NumMethodsTested / NumMethods : 0; }
    }

    /// <summary>
    /// Saved at once with PlayerPrefs.Save, so the value survives a restart. An unset key reads as
    /// an empty string.
    /// </summary>
    public static string TargetTestName
    {
        get { return PlayerPrefs.GetString(SAVE_KEY_TARGET_TEST_NAME); }
        set
        {
            PlayerPrefs.SetString(SAVE_KEY_TARGET_TEST_NAME, value);
            PlayerPrefs.Save();
        }
    }

    public static string TargetTypeName
    {
        get { return PlayerPrefs.GetString(SAVE_KEY_TARGET_TYPE_NAME); }
        set
        {
            PlayerPrefs.SetString(SAVE_KEY_TARGET_TYPE_NAME, value);
            PlayerPrefs.Save();
        }
    }

    public static void enter_test_suite()
    {
        // The suite stays disabled while saving is enabled or once any franchise purchase is
        // recorded. Each test calls SaveSystem.clear_all, so the suite is limited to sessions with
        // neither.
        if (Main.IsSavingEnabled || Statistics.get_num_purchases(BuildingType.Franchise) > 0)
            return;

        // A test name without a type can never be matched, because fetch_tests needs the current
        // type to equal the target type. The name is therefore dropped.
        if (String.IsNullOrEmpty(TargetTypeName))
            TargetTestName = string.Empty;

        IsTestSuiteEnabled = true;
    }

    public static void run_test_suite()
    {
        if (IsSuiteRunning || !IsTestSuiteEnabled)
            return;

        // In-memory targets are cleared here and rebuilt from PlayerPrefs in build_tests. A run
        // therefore follows the saved failure, not an earlier in-memory target.
        s_target_test = null;
        s_target_type = null;
        start_coroutine(test_suite_coroutine(), ref s_coroutine_test_suite);
    }

    public static void stop_test_suite()
    {
        // Stopping the coroutine skips its own cleanup at the end, so the cleanup hooks are
        // invoked here instead.
        stop_coroutine(ref s_coroutine_test_suite);

        for (int ii = 0; ii < s_cleanup_methods.Count; ++ii)
            s_cleanup_methods[ii].Invoke(null, null);

        s_target_test = null;
        s_target_type = null;
        s_coroutine_test_suite = null;
        IsSuiteRunning = false;
    }

    public override void editor_validate() { }
    protected override void on_stop_all_coroutines() { s_coroutine_test_suite = null; }

    static void build_tests()
    {
        // The counters are reset on each build, so all figures describe the current run only.
        NumTestsRan = NumTestsPassed = NumTestsFailed = NumMethodsTested = NumMethods = 0;
        // Each timing check in TIMES and each entry of TEST_CASES counts as one test, so the found
        // total starts at their counts before any methods are scanned.
        NumTestsFound = TIMES.Count + TEST_CASES.Count;
        s_cleanup_methods = new List<MethodInfo>(TYPES.Count);
        s_test_queue = new Dictionary<Type, Queue<Test>>(TYPES.Count);

        // TYPES is searched by the Type.ToString text that run saved earlier through
        // CurrentTypeName. An empty or unknown name leaves the target null, so every type is
        // tested.
        if (s_target_type == null)
            s_target_type = TYPES.Find(x => x.ToString() == TargetTypeName);

        for (int ii = 0; ii < TYPES.Count; ++ii)
            fetch_tests(TYPES[ii]);
    }

    static void check_for_missing_unit_test()
    {
        var tests = s_test_queue[s_current_type].ToArray();
        // Unlike fetch_tests, this scan includes public methods, so public methods also count
        // toward NumMethods and need a matching test to count as covered.
        var methods = s_current_type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);

        for (int ii = 0; ii < methods.Length; ++ii)
        {
            var method_info = methods[ii];
            var method_name = method_info.Name;
            var method_name_lower = method_name.ToLower();

            // Ignore developer tests
            if (method_name_lower.Contains(UnitTestManager.METHOD_PREFIX)
                || method_name_lower.EndsWith("_listeners")
                || method_name_lower.EndsWith("_event")
                || method_name_lower.Contains("debug")
                || method_name_lower.Contains("developer")
                || method_name_lower.Contains("editor")
                || method_name_lower.Contains("emulating")
                || method_name_lower.Contains("emulator"))
            {
                continue;
            }

            // Ignore getter / setters that don't have a body (compiler-generated functions)
            if (is_property_without_body(method_info, methods))
                continue;

            // Counted after the filters above. For example, a type with add_money and
            // unit_test_add_money counts one method and one tested method. A get_Money/set_Money
            // pair that passes is_property_without_body adds nothing.
            ++NumMethods;

            method_name = clean_method_name(method_name);

            // The match is exact and case-sensitive against the test name with its prefix removed.
            if (Array.Find(tests, x => x.Name == method_name) == null)
                continue;

            ++NumMethodsTested;
        }
    }

    /// <summary>
    /// get_Money gives Money, and a name such as &lt;Update&gt;x gives Update. A test named after
    /// the property or the enclosing method therefore covers it.
    /// </summary>
    static string clean_method_name(string method_name)
    {
        if (is_property(method_name))
            return method_name.Substring(4);
        if (method_name.StartsWith("<"))
            return method_name.Substring(1, method_name.IndexOf(">") - 1);
        return method_name;
    }

    static void fetch_tests(Type type)
    {
        s_current_type = type;
        CurrentTypeName = s_current_type.ToString();

        // Only non-public static methods declared on the type itself are considered, so public or
        // inherited test methods are never found.
        var methods = s_current_type.GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);

        if (methods.Length == 0)
            return;

        var queue = new Queue<Test>(methods.Length / 2);
        s_test_queue[s_current_type] = queue;

        for (int ii = 0; ii < methods.Length; ++ii)
        {
            var method_info = methods[ii];
            var method_name = method_info.Name;

            // Only static, args-free, bool methods can be tests
            if (method_info.GetParameters().Length > 0)
                continue;

            // These hooks run even when another type is targeted, because this check comes before
            // the target filter.
            if (method_name.Equals(UnitTestManager.METHOD_ADD_LISTENER) || method_name.Equals(UnitTestManager.METHOD_SET_AB_VARIABLES))
            {
                method_info.Invoke(null, null);
                continue;
            }

            if (method_name.Equals(UnitTestManager.METHOD_CLEAR_AB_VARIABLES))
            {
                s_cleanup_methods.Add(method_info);
                continue;
            }

            // A non-target type still gets an empty queue entry, which the coroutine passes over.
            if (s_target_type != null && s_current_type != s_target_type)
                continue;

            if (!method_info.ReturnType.Equals(typeof(bool)))
                continue;

            if (!method_name.StartsWith(UnitTestManager.METHOD_PREFIX))
                continue;

            // The call is compiled into a Func<bool> once, so each run calls a delegate rather
            // than invoking through MethodInfo. Replace strips every occurrence of the prefix, not
            // only the leading one.
            var test = new Test
            {
                Name = method_name.Replace(UnitTestManager.METHOD_PREFIX, string.Empty),
                Func = Expression.Lambda<Func<bool>>(Expression.Call(method_info), new ParameterExpression[0]).Compile()
            };
            queue.Enqueue(test);
            ++NumTestsFound;

            // TargetTestName is cleared right after matching, so a saved target is used for one
            // run only. run saves it again if the test fails again.
            if (s_target_test == null && s_current_type == s_target_type && test.Name == TargetTestName)
            {
                s_target_test = test;
                TargetTestName = string.Empty;
            }
        }

        // When a target type is set, coverage is measured only for that type.
        if (s_target_type != null && s_current_type != s_target_type)
            return;

        check_for_missing_unit_test();
    }

    static bool is_property(MethodInfo method_info)
    {
        return is_property(method_info.Name);
    }

    static bool is_property(string method_name)
    {
        // get_Money qualifies. get_money and a bare get_ do not, so lower-case accessors such as
        // get_num_purchases count as ordinary methods.
        return method_name.Length > 4
                && char.IsUpper(method_name[4])
                && (method_name.StartsWith("get_") || method_name.StartsWith("set_"));
    }

    /// <summary>
    /// A get_/set_ pair is treated as having no body only when both halves exist and match this
    /// shape: a getter with max stack 1 and one local, and a setter with max stack 8 and no locals.
    /// Starting from either half, the method finds the other by name.
    /// </summary>
    static bool is_property_without_body(MethodInfo method_info, MethodInfo[] methods)
    {
        var method_name = method_info.Name;

        if (!is_property(method_name))
            return false;

        var method_body = method_info.GetMethodBody();
        
        if (method_name.StartsWith("get_") && method_body.MaxStackSize == 1 && method_body.LocalVariables.Count == 1)
        {
            method_name = "set_" + method_name.Substring(4);
            method_info = Array.Find(methods, x => x.Name == method_name);

            if (method_info == null)
                return false;

            method_body = method_info.GetMethodBody();
            return method_body.MaxStackSize == 8 && method_body.LocalVariables.Count == 0;
        }
        
        if (method_name.StartsWith("set_") && method_body.MaxStackSize == 8 && method_body.LocalVariables.Count == 0)
        {
            method_name = "get_" + method_name.Substring(4);
            method_info = Array.Find(methods, x => x.Name == method_name);

            if (method_info == null)
                return false;

            method_body = method_info.GetMethodBody();
            return method_body.MaxStackSize == 1 && method_body.LocalVariables.Count == 1;
        }

        return false;
    }

    /// <summary>
    /// A test passes only by returning true. A false result or any exception, including
    /// UnitTestException from Unit.test, counts as a failure.
    /// </summary>
    static void run(Test test)
    {
        if (on_unit_test_start_event != null)
            on_unit_test_start_event();

        ++NumTestsRan;

        try
        {
            if (test.Func())
            {
                ++NumTestsPassed;
                return;
            }
        }
        catch (Exception)
        {
        }

        ++NumTestsFailed;
        // The failure is saved so the next run narrows to this type and test. A later failure
        // overwrites it.
        TargetTestName = test.Name;
        TargetTypeName = CurrentTypeName;
        if (Application.isEditor)
            s_target_test = test;
    }

    static IEnumerator test_suite_coroutine()
    {
        IsSuiteRunning = true;
        CurrentTestName = CurrentTypeName = string.Empty;
        Unit.clear();

        build_tests();

        // Queues are emptied as their tests run, so s_test_queue can be walked only once.
        // build_tests creates fresh queues for each run.
        foreach (var pair in s_test_queue)
        {
            var queue = pair.Value;
            s_current_type = pair.Key;
            CurrentTypeName = s_current_type.ToString();

            while (queue.Count > 0)
            {
                var test = queue.Dequeue();

                if (s_target_test != null && test != s_target_test)
                    continue;

                // Each test starts from cleared save data and gets one frame after the clear
                // before it runs.
                SaveSystem.clear_all();
                CurrentTestName = test.Name;
                yield return null;
                run(test);

                // In the editor, the first failure ends the queued tests. Outside the editor,
                // every test runs.
                if (Application.isEditor && NumTestsFailed > 0)
                    break;
            }

            if (Application.isEditor && NumTestsFailed > 0)
                break;
        }

        // TEST_CASES run regardless of earlier failures or targeting. Each one adds one pass or
        // one fail.
        for (int ii = 0; ii < TEST_CASES.Count; ++ii)
        {
            CurrentTestName = TEST_CASES[ii].GetType().Name;
            ++NumTestsRan;
            if (TEST_CASES[ii].run())
                ++NumTestsPassed;
            else
                ++NumTestsFailed;
            yield return null;
        }

        for (int ii = 0; ii < TIMES.Count; ++ii)
        {
            // The timing checks are skipped in the editor after any failure or when a type is
            // targeted.
            if (Application.isEditor && (NumTestsFailed > 0 || s_target_type != null))
                break;

            yield return start_coroutine(test_time_coroutine(TIMES[ii]));
        }

        for (int ii = 0; ii < s_cleanup_methods.Count; ++ii)
            s_cleanup_methods[ii].Invoke(null, null);

        s_coroutine_test_suite = null;
        IsSuiteRunning = false;
    }
    
    /// <summary>
    /// Measures the elapsed Main.CurrentTime across a WaitForSeconds. For example, for 2 seconds
    /// the elapsed value is compared with 2 by MathHelper.approximately using tolerance 0.15. A
    /// false result makes Unit.test throw, and the catch turns that into a failure.
    /// </summary>
    static IEnumerator test_time_coroutine(float duration)
    {
        CurrentTestName = "test_time: " + duration;
        ++NumTestsRan;
        var time_stamp = Main.CurrentTime;
        yield return new WaitForSeconds(duration);

        try
        {
            Unit.test(MathHelper.approximately(duration, Main.CurrentTime - time_stamp, TestConst.TOLERANCE_TIME));
            ++NumTestsPassed;
            yield break;
        }
        catch (Exception)
        {
        }

        ++NumTestsFailed;
    }
}

/// <summary>
/// Thrown by Unit.test for a failed check. It records a source line number taken from three frames
/// up the stack.
/// </summary>
public class UnitTestException : Exception
{
    public UnitTestException()
        : base()
    {
        set_line_number();
    }

    public UnitTestException(string message)
        : base(message)
    {
        set_line_number();
    }

    public UnitTestException(string message, params string[] p)
        : base(string.Format(message, p))
    {
        set_line_number();
    }

    public UnitTestException(string message, params object[] p)
        : base(string.Format(message, p))
    {
        set_line_number();
    }

    public int LineNumber { get; private set; }

    private void set_line_number()
    {
        // Frame 0 is this method, frame 1 the constructor, frame 2 the code that creates the
        // exception (such as Unit.test), and frame 3 that code's caller, the line of the failing
        // check. Each constructor calls this method directly, so the depth stays the same.
        // GetFileLineNumber gives 0 when no line information is available.
        var st = new System.Diagnostics.StackFrame(3, true);
        LineNumber = st.GetFileLineNumber();
    }
}
