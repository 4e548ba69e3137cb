/*
 * Boots the game, keeps its clock, and drives saving, all through static state on one scene
 * singleton. Awake pauses the game. Start loads played time, fixes the login clock with set_time,
 * counts a new session, wires listeners and sets up the managers; finalize_start_coroutine then
 * brings up the UI, starts network plugin setup and the save loop, and marks the game playable.
 * Each frame Update calls update_times, which moves Date and CurrentTime forward from the login
 * values by the real UTC ticks elapsed, then applies any pending unpause. Listeners zero two
 * shared countdowns, s_save_delay_local and s_save_delay_cloud, to pull a save forward;
 * save_coroutine counts them down and calls save. set_time and save_logout_date compare the stored
 * logout date with the device clock and keep a persistent time-cheat counter.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using CoreTech;
using CoreTech.NativeUtilities;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Main : MonoBehaviourSingletonTycoon<Main>
{
  public const string GAME_NAME                 = "Taps to Riches";
  /// <summary>
  /// A ceiling just under double.MaxValue, which is about 1.8e308.
  /// </summary>
  public const double MAX_VALUE                 = 1e308;
  public const int MINUTES_IN_DAY               = 1440;
  public const int SECONDS_IN_HOUR              = 3600;
  /// <summary>
  /// 24 * 3600 = 86400 seconds; update_times uses it as the widest allowed gap to the next daily
  /// boundary.
  /// </summary>
  public const int SECONDS_IN_DAY               = 24 * SECONDS_IN_HOUR;
  public const int SECONDS_IN_WEEK              = 7 * SECONDS_IN_DAY;
  /// <summary>
  /// 365 * 86400 = 31,536,000 seconds, with no leap days; get_seconds_out_of_sync reports this as
  /// the drift for a cheat session.
  /// </summary>
  public const int SECONDS_IN_YEAR              = 365 * SECONDS_IN_DAY;
  /// <summary>
  /// Epoch for CurrentTime, InstallTime and the login tick counts: ticks are measured from this
  /// date, so CurrentTime is seconds since it.
  /// </summary>
  public static readonly DateTime DEFAULT_DATE  = new DateTime(2016, 1, 1, 0, 0, 0);
  public const string SAVE_KEY_APP_VERSION      = "Main::Version";
  public const string SAVE_KEY_APP_REVISION     = "Main::Revision";
  /// <summary>
  /// Played time is written as a double; Start reads it as a double and passes a float read of the
  /// same key as the default.
  /// </summary>
  public const string SAVE_KEY_PLAY_TIME_SECONDS= "Main::PlayTimeSeconds";
  private const string APP_URL_IOS              = "https://itunes.apple.com/us/app/taps-to-riches/id1069160488?ls=1&mt=8";
  private const string APP_URL_AMAZON           = "https://www.amazon.com/DalraTec-LLC-Taps-to-Riches/dp/B01JH0267S";
  private const string APP_URL_GOOGLE           = "https://play.google.com/store/apps/details?id=com.dalratec.tycoon";
  private const string MARKET_URL_GOOGLE        = "https://play.google.com/store/apps/details?id=com.dalratec.tycoon";
  private const string SAVE_KEY_INSTALL_VERSION = "Main::InstallVersion";
  private const string SAVE_KEY_INSTALL_TIME    = "Main::InstallTime";
  private const string SAVE_KEY_TIME_CHEAT_COUNT= "Main::TimeCheatCount";
  private const string SAVE_KEY_LOG_OUT         = "Main::LogOut";
  private const string SAVE_KEY_SESSION         = "Main::Session";
  private const string SAVE_KEY_NOTIFICATIONS   = "Main::Notifications";
  private const string SAVE_KEY_VIBRATION       = "Main::Vibration";
  /// <summary>
  /// A DateTime tick is 100 nanoseconds, so multiplying ticks by 1e-7 gives seconds.
  /// </summary>
  private const double SECONDS_PER_TICK         = 1e-7;
  /// <summary>
  /// Seconds between local saves; it is also the starting value of both save countdowns and the
  /// value save() resets the local countdown to.
  /// </summary>
  private const float SAVE_INTERVAL             = 30;
  /// <summary>
  /// Seconds after a cloud post during which IsWaitingForSave can still report true while cloud
  /// post-processing is busy.
  /// </summary>
  private const float CLOUD_SAVE_TIMEOUT        = 3;

  /// <summary>
  /// Raised only when pause_game or unpause_game actually changes IsPaused, never on a repeated
  /// call.
  /// </summary>
  public static event Action on_game_pause_event   = null;
  public static event Action on_game_unpause_event = null;

  /// <summary>
  /// Raised by the NotificationsOn setter after the new value is stored, only when the value
  /// changed.
  /// </summary>
  public static event Action<bool> on_notifications_toggled_event = null;

  /// <summary>
  /// Handles passed by ref to wait_to_call; on_stop_all_coroutines nulls both.
  /// </summary>
  private static Coroutine s_coroutine_cloud_patch;
  private static Coroutine s_coroutine_garbage_collect;

  /// <summary>
  /// Countdowns in seconds. save_coroutine subtracts each unpaused frame's deltaTime and saves once
  /// the local one is at or below zero with modified data. Listeners set them to 0 to save on the
  /// next frame. save() resets them.
  /// </summary>
  private static float s_save_delay_cloud = SAVE_INTERVAL;
  private static float s_save_delay_local = SAVE_INTERVAL;
  /// <summary>
  /// Number of screen, popup and tutorial events since the last collection; the 10th schedules a
  /// GC.
  /// </summary>
  private static int   s_collect_garbage_requests;

  /// <summary>
  /// Game-clock login date: the later of the stored logout date and the device clock, or the device
  /// clock when time cheating is allowed.
  /// </summary>
  private static DateTime s_login_date;
  private static DateTime s_login_date_device;
  /// <summary>
  /// Login times in ticks since DEFAULT_DATE. Outside a cheat session s_login_ticks only grows,
  /// through Math.Max in set_time.
  /// </summary>
  private static long s_login_ticks;
  private static long s_login_ticks_device;
  /// <summary>
  /// realtimeSinceStartup of the last cloud post; 0 means no post yet this run, and then
  /// IsWaitingForSave ignores the cloud.
  /// </summary>
  private static double s_time_cloud_save;
  /// <summary>
  /// Seconds added by debug_add_time_quit; save_logout_date moves the login date forward by this
  /// much before writing it.
  /// </summary>
  private static double s_time_debug_seconds;
  /// <summary>
  /// realtimeSinceStartup when Session was last set; a resume more than 1800 seconds later counts
  /// as a new session.
  /// </summary>
  private static double s_time_session_set;
  /// <summary>
  /// UtcNow ticks from which update_times measures elapsed time; set_time never moves it backwards.
  /// </summary>
  private static long s_ticks;

  private static bool s_time_debug_message_sent;
  /// <summary>
  /// Set when TimeCheatCounter rises this run. Makes SecondsOutOfSync a full year and makes resume
  /// skip set_time.
  /// </summary>
  private static bool s_is_cheat_session;
  /// <summary>
  /// Makes save_coroutine save even with no modified data, and is passed to CloudSaveHandler.post;
  /// cleared after a cloud save branch runs.
  /// </summary>
  private static bool s_is_cloud_save_forced;
  /// <summary>
  /// Guard that makes a nested or repeated call to save() return at once while a save is in
  /// progress.
  /// </summary>
  private static bool s_is_saving_locally;
  /// <summary>
  /// Read by Update, which then calls unpause_game; unpause_game clears it only when the game was
  /// paused.
  /// </summary>
  private static bool s_is_unpause_requested;

#pragma warning disable 0649  // disable warning about var never assigned
  /// <summary>
  /// Assigned in the scene inspector and read through RecyclingBin on the singleton instance.
  /// </summary>
  [SerializeField] private Transform m_recycling_bin;
#pragma warning restore 0649  // enable warning about var never assigned

  /// <summary>
  /// Set to the main camera in setup_global_managers; it stays null until Start runs.
  /// </summary>
  public static UnityEngine.Camera Camera
  {
    get;
    private set;
  }

  /// <summary>
  /// Game-clock date, refreshed every frame as s_login_date plus the ticks elapsed since s_ticks.
  /// </summary>
  public static DateTime Date
  {
    get;
    private set;
  }

  /// <summary>
  /// Device-clock counterpart of Date, built from s_login_date_device with the same elapsed ticks.
  /// </summary>
  public static DateTime DateDevice
  {
    get;
    private set;
  }

  public static string AdvertiserID
  {
    get;
    private set;
  }

  /// <summary>
  /// CurrentTime value of the next 04:00 UTC boundary on the game clock. update_times recomputes it
  /// whenever it falls behind CurrentTime or more than a day ahead.
  /// </summary>
  public static double Midnight
  {
    get;
    private set;
  }

  /// <summary>
  /// Sum of Time.unscaledDeltaTime over update_times calls; reset to 0 at Start and when resume
  /// begins a new session.
  /// </summary>
  public static double SecondsCurrentSession
  {
    get;
    private set;
  }

  /// <summary>
  /// Persisted played seconds; loaded at Start and after a cloud load, and written back by
  /// save_logout_date.
  /// </summary>
  public static double SecondsInGame
  {
    get;
    private set;
  }

  /// <summary>
  /// Absolute gap in seconds between the game-clock and device-clock login dates, as computed by
  /// get_seconds_out_of_sync.
  /// </summary>
  public static double SecondsOutOfSync
  {
    get;
    private set;
  }

  public static double SecondsSinceInstall
  {
    get;
    private set;
  }

  public static double SecondsUntilMidnight
  {
    get;
    private set;
  }

  /// <summary>
  /// Seconds since DEFAULT_DATE on the game clock; CurrentTimeDevice is the same measure on the
  /// device clock.
  /// </summary>
  public static double CurrentTime
  {
    get;
    private set;
  }

  public static double CurrentTimeDevice
  {
    get;
    private set;
  }

  /// <summary>
  /// True only while Session equals 1; set by the Session setter.
  /// </summary>
  public static bool IsFirstSession
  {
    get;
    private set;
  }

  public static bool IsGameInitialized
  {
    get;
    private set;
  }

  public static bool IsGamePlayable
  {
    get;
    private set;
  }

  public static bool IsPaused
  {
    get;
    private set;
  }

  /// <summary>
  /// Defaults to false, and save() does nothing until something sets this to true.
  /// </summary>
  public static bool IsSavingEnabled
  {
    get;
    set;
  }

  /// <summary>
  /// Recomputed on every update_times call: true in a cheat session or once the stored counter
  /// reaches ABVariables.TIME_CHEAT_COUNT.
  /// </summary>
  public static bool IsTimeCheater
  {
    get;
    private set;
  }

  /// <summary>
  /// True while a local save is running, or once either countdown has expired. With no cloud post
  /// this run it is otherwise false. After a post it stays true for up to CLOUD_SAVE_TIMEOUT
  /// seconds while GCCloudDataHandler is post-processing. Example: a post 1 second ago while busy
  /// gives true; the same post 3 seconds ago gives false.
  /// </summary>
  public static bool IsWaitingForSave
  {
    get
    {
      if (s_is_saving_locally)
      {
        return (true);
      }

      if (s_save_delay_local <= 0 || s_save_delay_cloud <= 0)
      {
        return (true);
      }

      if (s_time_cloud_save == 0)
      {
        return (false);
      }

      if (!GCCloudDataHandler.IsPostProcessBusy)
      {
        return (false);
      }

      return (Time.realtimeSinceStartup - s_time_cloud_save < CLOUD_SAVE_TIMEOUT);
    }
  }

  public static DateTime InstallDate
  {
    // Turns InstallTime seconds back into a date: with InstallTime 100 this is DEFAULT_DATE plus
    // 100 seconds.
    get { return (DEFAULT_DATE.AddSeconds(InstallTime)); }
  }

  /// <summary>
  /// Seconds since DEFAULT_DATE when the install was first seen. set_time and debug_set_date write
  /// it only when the key is missing.
  /// </summary>
  public static double InstallTime
  {
    get { return (SaveSystem.get_double(SAVE_KEY_INSTALL_TIME)); }
    private set { SaveSystem.set_double(SAVE_KEY_INSTALL_TIME, value); }
  }

  public static float InstallVersion
  {
    get { return (SaveSystem.get_float(SAVE_KEY_INSTALL_VERSION)); }
    private set { SaveSystem.set_float(SAVE_KEY_INSTALL_VERSION, value); }
  }

  public static DateTime DateLogin
  {
    get { return (s_login_date); }
  }

  public static DateTime DateLoginDevice
  {
    get { return (s_login_date_device); }
  }

  public static bool NotificationsOn
  {
    // An unset key reads as true, so notifications start enabled.
    get { return (SaveSystem.get_bool(SAVE_KEY_NOTIFICATIONS, true)); }

    set
    {
      // Setting the current value returns early, so neither the manager call nor the event runs.
      if (NotificationsOn == value)
      {
        return;
      }

      SaveSystem.set_bool(SAVE_KEY_NOTIFICATIONS, value);

      // Any exception from the notifications manager is swallowed, so the saved value and the
      // event still go through when no manager exists.
      try
      {
        NotificationsManager.Instance.NotificationsEnabled = value;
      }
      catch (Exception)
      {
        // unit test...do nothing
      }

      if (on_notifications_toggled_event != null)
      {
        on_notifications_toggled_event(value);
      }
    }
  }

  public static Transform RecyclingBin
  {
    // Reads the inspector field through the singleton's Data instance, since the property is
    // static and the field is not.
    get { return (MonoBehaviourSingletonTycoon<Main>.Data.m_recycling_bin); }
  }

  public static float SaveSystemDataAppVersion
  {
    get { return (SaveSystem.get_float(SAVE_KEY_APP_VERSION)); }
    private set { SaveSystem.set_float(SAVE_KEY_APP_VERSION, value); }
  }

  public static int SaveSystemDataAppRevision
  {
    get { return (SaveSystem.get_int(SAVE_KEY_APP_REVISION)); }
    private set { SaveSystem.set_int(SAVE_KEY_APP_REVISION, value); }
  }

  public static int Session
  {
    // Start increments this once per launch, so the first launch reads 1.
    get { return (SaveSystem.get_int(SAVE_KEY_SESSION)); }

    // Besides storing the count, records when it was set (for the resume gap check) and whether
    // this is the first session.
    private set
    {
      SaveSystem.set_int(SAVE_KEY_SESSION, value);
      s_time_session_set = Time.realtimeSinceStartup;
      IsFirstSession     = (value == 1);
    }
  }

  /// <summary>
  /// Persistent count of launches or resumes where the stored logout date was at least
  /// TIME_CHEAT_DAYS ahead of the device clock.
  /// </summary>
  public static int TimeCheatCounter
  {
    get { return (SaveSystem.get_int(SAVE_KEY_TIME_CHEAT_COUNT)); }

    private set
    {
      // Only increases are accepted. With the counter at 1, setting 0 or 1 changes nothing.
      if (value <= TimeCheatCounter)
      {
        return;
      }

      SaveSystem.set_int(SAVE_KEY_TIME_CHEAT_COUNT, value);
      // A rise also marks this run as a cheat session and zeroes both countdowns, so
      // save_coroutine saves on its next unpaused frame.
      s_is_cheat_session = true;
      s_save_delay_local = 0;
      s_save_delay_cloud = 0;
    }
  }

  public static bool VibrationOn
  {
    // An unset key reads as true.
    get { return (SaveSystem.get_bool(SAVE_KEY_VIBRATION, true)); }
    set { SaveSystem.set_bool(SAVE_KEY_VIBRATION, value); }
  }

  public static string WebAddressApp
  {
    // iOS is checked before Amazon, and any other platform gets the Google store address.
    get
    {
      if (Platforms.IsiOS)
      {
        return (APP_URL_IOS);
      }

      if (Platforms.IsAmazon)
      {
        return (APP_URL_AMAZON);
      }

      return (APP_URL_GOOGLE);
    }
  }

  public static string WebAddressMarket
  {
    // Uses the same platform order as WebAddressApp: iOS, then Amazon, then Google.
    get
    {
      if (Platforms.IsiOS)
      {
        return (APP_URL_IOS);
      }

      if (Platforms.IsAmazon)
      {
        return (APP_URL_AMAZON);
      }

      return (APP_URL_GOOGLE);
    }
  }

  /// <summary>
  /// True only when preview &lt;= active &lt;= concluding &lt; end. The first pairs may be equal,
  /// but concluding must be strictly before end. Example with tick values 100, 200, 300, 400: true;
  /// swap the first two and it is false; make concluding equal end and it is false.
  /// </summary>
  public static bool are_dates_consecutive(DateTime preview,
                                           DateTime active,
                                           DateTime concluding,
                                           DateTime end)
  {
    if (preview > active || preview > concluding || preview > end)
    {
      return (false);
    }

    if (active > concluding || active > end)
    {
      return (false);
    }

    return (concluding < end);
  }

  /// <summary>
  /// Parses case-insensitively into FeatureState. Null, empty or unparsable text gives
  /// FeatureState.Invalid instead of an exception.
  /// </summary>
  public static FeatureState get_feature_state(string feature_state_string)
  {
    if (string.IsNullOrEmpty(feature_state_string))
    {
      return (FeatureState.Invalid);
    }

    try
    {
      return ((FeatureState)Enum.Parse(typeof(FeatureState),
                                       feature_state_string, true));
    }
    catch (Exception) {}

    return (FeatureState.Invalid);
  }

  /// <summary>
  /// Saves nothing by itself. post_to_cloud zeroes the cloud countdown so the next save() posts to
  /// the cloud. force_cloud makes save_coroutine call save() on its next unpaused frame even when
  /// no data changed. Passing force_cloud false never clears an earlier force.
  /// </summary>
  public static void save(bool post_to_cloud, bool force_cloud = false)
  {
    if (post_to_cloud)
    {
      s_save_delay_cloud = 0;
    }

    if (force_cloud)
    {
      s_is_cloud_save_forced = force_cloud;
    }
  }

  /// <summary>
  /// The Conditional attributes remove every call to this method when neither UNITY_EDITOR nor
  /// DEBUG is defined; the same holds for each debug_ method below.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_add_time(double seconds, bool is_quitting)
  {
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_add_time(double seconds)
  {
    if (seconds <= 0)
    {
      return;
    }
  }

  /// <summary>
  /// The seconds are applied when a later save runs save_logout_date in a debug build. That moves
  /// the login date forward and stores it as the logout date, so the next launch starts that much
  /// later.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_add_time_quit(double seconds)
  {
    s_time_debug_seconds = seconds;
    Application.Quit();
  }

  [Conditional("DEBUG")]
  [Conditional("UNITY_EDITOR")]
  public static void debug_change_session(int delta)
  {
    // Clamped so the session never goes below 0; the setter also refreshes IsFirstSession and the
    // session timestamp.
    Session = Mathf.Max(0, Session + delta);
  }

  [Conditional("DEBUG")]
  [Conditional("UNITY_EDITOR")]
  public static void debug_change_timer_cheat_counter(int delta)
  {
    // The setter ignores decreases, so only a positive delta changes the stored count and marks a
    // cheat session; IsTimeCheater is then recomputed right away.
    TimeCheatCounter += delta;
    IsTimeCheater = s_is_cheat_session || TimeCheatCounter >= ABVariables.TIME_CHEAT_COUNT.Value;
  }

  [Conditional("DEBUG")]
  [Conditional("UNITY_EDITOR")]
  public static void debug_clear_timer_cheat_counter()
  {
    // Written straight to the save system because the TimeCheatCounter setter refuses any
    // decrease.
    SaveSystem.set_int(SAVE_KEY_TIME_CHEAT_COUNT, 0);
    s_is_cheat_session = false;
    IsTimeCheater      = false;
  }

  /// <summary>
  /// Writes the current state to the "TycoonSeed" slot instead of "TycoonSave". It stamps the
  /// version and revision first and stops when nothing is modified. The logout date is Date as is,
  /// without the device-clock comparison save_logout_date makes.
  /// </summary>
  [Conditional("DEBUG")]
  [Conditional("UNITY_EDITOR")]
  public static void debug_save_seed()
  {
    if (!IsSavingEnabled)
    {
      return;
    }

    SaveSystemDataAppVersion  = AppInfo.Instance.Version;
    SaveSystemDataAppRevision = AppInfo.Instance.Revision;

    if (!SaveSystem.IsDataModified)
    {
      return;
    }

    if (DebugManager.IsDebugBuild && s_time_debug_seconds > 0)
    {
      s_login_date = s_login_date.AddSeconds(s_time_debug_seconds);
    }

    SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date);
    SaveSystem.set_double(SAVE_KEY_PLAY_TIME_SECONDS, SecondsInGame);
    SaveSystem.save_game_state("TycoonSeed");
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_set_date(DateTime date)
  {
    // Paused first so nothing ticks while the clocks are replaced; the unpause request below
    // resumes on the next Update.
    pause_game();

    // Moving before the current login date removes the install time, so the block below records
    // the install again at the new date.
    if (date < s_login_date)
    {
      SaveSystem.delete_key(SAVE_KEY_INSTALL_TIME, SaveKeyType.Other);
    }

    s_login_date      = s_login_date_device = date;
    // Both clocks are pinned to the same date, and s_ticks restarts elapsed time from now, so
    // update_times counts forward from the chosen date.
    s_login_ticks     = s_login_ticks_device = s_login_date.Ticks - DEFAULT_DATE.Ticks;
    s_ticks           = DateTime.UtcNow.Ticks;

    if (!SaveSystem.has_key(SAVE_KEY_INSTALL_TIME, SaveKeyType.Other))
    {
      InstallTime    = s_login_ticks * SECONDS_PER_TICK;
      InstallVersion = AppInfo.Instance.Version;
    }

    // Setting 0 puts Midnight behind CurrentTime, which makes update_times compute a fresh daily
    // boundary.
    Midnight             = 0;
    CurrentTime          = CurrentTimeDevice = s_login_ticks * SECONDS_PER_TICK;
    s_is_unpause_requested = true;

    // While unit tests run, Update is called directly so the new time applies before the next test
    // step.
    if (UnitTestManager.IsSuiteRunning)
    {
      Data.Update();
    }
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_set_seconds_in_game(double value)
  {
    if (value < 0)
    {
      return;
    }
    
    SecondsInGame = value;
  }

  [Conditional("DEBUG")]
  [Conditional("UNITY_EDITOR")]
  public static void debug_set_seconds_since_install(double value)
  {
    if (value < 0)
    {
      return;
    }

    // Moves the install time back from now. Example: CurrentTime 1000 and value 300 give
    // InstallTime 700, so SecondsSinceInstall reads 300 after update_times.
    InstallTime = CurrentTime - value;
    update_times();
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_set_session(int value)
  {
    if (value < 0)
    {
      return;
    }
    
    Session = value;
  }

  public override void editor_validate()
  {
  }

  /// <summary>
  /// The coroutines were stopped, so their handles are nulled.
  /// </summary>
  protected override void on_stop_all_coroutines()
  {
    s_coroutine_cloud_patch   = null;
    s_coroutine_garbage_collect = null;
  }

  /// <summary>
  /// Called once from Start, before setup_global_managers; these handle pause, resume, quit, cloud
  /// loading and garbage collection requests.
  /// </summary>
  private static void add_core_listeners()
  {
    CloudSaveHandler.on_load_begin_event        += on_cloud_save_load_begin_listener;
    CloudSaveHandler.on_load_complete_event     += on_cloud_save_load_complete_listener;
    PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
    PopupBase.on_popup_dismiss_event            += on_popup_dismiss_listener;
    ProductBase.on_product_purchased_event      += on_product_purchased_listener;
    ScreenBase.on_screen_show_event             += on_screen_show_listener;
    SessionManager.OnApplicationPauseEvent      += on_application_pause_listener;
    SessionManager.OnApplicationQuitEvent       += on_application_quit_listener;
    SessionManager.OnApplicationResumeEvent     += on_application_resume_listener;
    TutorialBase.on_tutorial_dismiss_event      += on_tutorial_dismiss_listener;
  }

  /// <summary>
  /// Attached after every manager is set up in Start; each of these listeners zeroes a save
  /// countdown.
  /// </summary>
  private static void add_save_listeners()
  {
    AdvisorBase.on_advisor_count_changed_event     += on_advisor_count_changed_listener;
    GCFacebookManager.on_login_complete_event      += on_facebook_login_complete_listener;
    PlayerManager.on_player_prestige_complete_event+= on_player_prestige_complete_listener;
    PlayerResource.on_currency_premium_changed_event+= on_currency_premium_changed_listener;
    TournamentReward.on_tournament_reward_claim_event+= on_tournament_reward_claim_listener;
  }

  /// <summary>
  /// Resets the request count so the next 10 requests are needed before another collection is
  /// scheduled.
  /// </summary>
  private static void collect_garbage()
  {
    GC.Collect();
    s_collect_garbage_requests = 0;
  }

  /// <summary>
  /// Returns 0 when time cheating is allowed for debugging, and a full year during a cheat session.
  /// Otherwise it returns the absolute gap between the two login dates. Example: a stored logout
  /// two hours ahead of the device gives 7200.
  /// </summary>
  private static double get_seconds_out_of_sync()
  {
    if (ABVariables.DEBUG_ALLOW_TIME_CHEATING.Value)
    {
      return (0);
    }

    if (s_is_cheat_session)
    {
      return (SECONDS_IN_YEAR);
    }

    if (s_login_date_device > s_login_date)
    {
      return ((s_login_date_device - s_login_date).TotalSeconds);
    }

    return ((s_login_date - s_login_date_device).TotalSeconds);
  }

  private static void pause_game()
  {
    // Repeat calls return here, so on_game_pause_event fires once per pause.
    if (IsPaused)
    {
      return;
    }

    IsPaused = true;

    if (on_game_pause_event != null)
    {
      on_game_pause_event();
    }
  }

  private static void queue_garbage_collection()
  {
    // Pre-increment: with the count at 9 this call makes it 10 and goes on to schedule the
    // collection; counts 1 to 9 return early.
    if (++s_collect_garbage_requests < 10)
    {
      return;
    }

    // Schedules collect_garbage for 1 second later, keeping the handle in
    // s_coroutine_garbage_collect.
    wait_to_call(collect_garbage, ref s_coroutine_garbage_collect, 1, true);
  }

  private static void request_permissions()
  {
    // Only developer devices that lack the external storage read permission are asked for it.
    if (DebugManager.IsDeveloperDevice
        && !DeviceUtilities.is_permission_granted(AndroidDangerousPermissions.READ_EXTERNAL_STORAGE))
    {
      DeviceUtilities.check_and_request_permission(AndroidDangerousPermissions.READ_EXTERNAL_STORAGE);
    }
  }

  private static void save()
  {
    // Returns early when a save is in progress or saving is disabled, leaving both countdowns as
    // they were.
    if (s_is_saving_locally || !IsSavingEnabled)
    {
      return;
    }

    s_is_saving_locally       = true;
    SaveSystemDataAppVersion  = AppInfo.Instance.Version;
    SaveSystemDataAppRevision = AppInfo.Instance.Revision;
    // Play time and the logout date go into the save data before it is serialized below.
    save_logout_date();

    var save_data = SaveSystem.save_game_state("TycoonSave");

    // The cloud branch runs only when the cloud countdown has expired. Scores are posted even when
    // the cloud upload below is skipped.
    if (s_save_delay_cloud <= 0)
    {
      LeaderboardManager.post_scores();

      // Uploads only with an initialized, logged-in Facebook session and a known cloud save id;
      // the time is recorded for IsWaitingForSave.
      if (GCFacebookManager.Instance.IsInitialized
          && GCFacebookManager.Instance.IsLoggedIn
          && !string.IsNullOrEmpty(CloudSaveHandler.PrimaryId))
      {
        CloudSaveHandler.post(save_data, s_is_cloud_save_forced);
        s_time_cloud_save = Time.realtimeSinceStartup;
      }

      // The heartbeat and force flag are reset even when the upload was skipped, so the next cloud
      // attempt waits a full heartbeat.
      s_save_delay_cloud     = ABVariables.CLOUD_SAVE_HEARTBEAT_DURATION.Value;
      s_is_cloud_save_forced = false;
    }

    // Every completed save restarts the local countdown at 30 seconds and releases the guard.
    s_save_delay_local   = SAVE_INTERVAL;
    s_is_saving_locally  = false;
  }

  private static void save_logout_date()
  {
    // Played seconds are stored on every call, before any branch below can return or skip the
    // logout date.
    SaveSystem.set_double(SAVE_KEY_PLAY_TIME_SECONDS, SecondsInGame);

    // A debug build with pending debug seconds stores the shifted login date as the logout date,
    // bypassing the checks below.
    if (DebugManager.IsDebugBuild && s_time_debug_seconds > 0)
    {
      s_login_date = s_login_date.AddSeconds(s_time_debug_seconds);
      SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date);
      return;
    }

    // Below the cheat threshold, the earlier of the game date and the real UTC now is stored.
    // Example: Date 10:00 and device 09:00 stores 09:00, so a game clock ahead of the device is
    // not carried into the next launch.
    if (TimeCheatCounter < ABVariables.TIME_CHEAT_COUNT.Value)
    {
      var date = DateTime.UtcNow;
      SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date < date ? Date : date);
      return;
    }

    // At or above the threshold, the game date is stored only when the clocks differ by under an
    // hour; otherwise the previous logout date is kept and only the flag below is set.
    if (SecondsOutOfSync < SECONDS_IN_HOUR)
    {
      SaveSystem.set_date(SAVE_KEY_LOG_OUT, Date);
      return;
    }

    s_time_debug_message_sent = true;
  }

  /// <summary>
  /// Called at Start, after a cloud load and on most resumes; it rebuilds every login value and
  /// then refreshes the derived times.
  /// </summary>
  private static void set_time()
  {
    s_login_date_device = DateTime.UtcNow;
    // Reads the stored logout date, with the current device time as the default when none exists.
    s_login_date        = SaveSystem.get_date(SAVE_KEY_LOG_OUT, s_login_date_device);
    // Elapsed time is measured from here on, and Math.Max keeps this baseline from moving
    // backwards.
    s_ticks             = Math.Max(s_ticks, s_login_date_device.Ticks);

    // Normal case: the device clock is ahead of the last logout, so the game clock starts from the
    // device time.
    if (s_login_date_device > s_login_date)
    {
      s_login_date = s_login_date_device;
    }
    else if (ABVariables.DEBUG_ALLOW_TIME_CHEATING.Value)
    {
      s_login_date    = s_login_date_device;
      s_is_cheat_session = false;
      SaveSystem.set_int(SAVE_KEY_TIME_CHEAT_COUNT, 0);
    }
    else if (!IsTimeCheater)
    {
      // Days the stored logout is ahead of the device. Example: 3 days ahead with TIME_CHEAT_DAYS
      // at 2 raises the counter, which also marks a cheat session and forces a save.
      var days = (s_login_date - s_login_date_device).TotalDays;

      if (days >= ABVariables.TIME_CHEAT_DAYS.Value)
      {
        TimeCheatCounter++;
      }
    }

    s_login_ticks_device = s_login_date_device.Ticks - DEFAULT_DATE.Ticks;

    // In a cheat session the game clock starts from the earlier of the two dates, which is the
    // device time here.
    if (s_is_cheat_session)
    {
      s_login_ticks = ((s_login_date_device < s_login_date 
                        ? s_login_date_device
                        : s_login_date).Ticks - DEFAULT_DATE.Ticks);
    }
    else
    {
      // Otherwise CurrentTime never goes backwards within a run, because the login ticks keep the
      // larger of the old and new values.
      s_login_ticks = Math.Max(s_login_ticks, s_login_date.Ticks - DEFAULT_DATE.Ticks);
    }

    // The install time and version are recorded only on the first call that finds no stored
    // install time.
    if (!SaveSystem.has_key(SAVE_KEY_INSTALL_TIME, SaveKeyType.Other))
    {
      InstallTime    = s_login_ticks * SECONDS_PER_TICK;
      InstallVersion = AppInfo.Instance.Version;
    }

    update_times();
  }

  private static void setup_developer_options()
  {
    // Debug starting premium currency and the three income multipliers are granted only in the
    // first session.
    if (Session == 1)
    {
      PlayerResourceManager.add_amount(
        PlayerResourceType.CurrencyPremium,
        ABVariables.DEBUG_STARTING_CURRENCY_PREMIUM.Value,
        PlayerResourceSource.Debug);

      PlayerResourceManager.add_amount(
        PlayerResourceType.IncomeMultiplierA,
        ABVariables.DEBUG_STARTING_INCOME_MULTIPLIER.Value,
        PlayerResourceSource.Debug);
      
      PlayerResourceManager.add_amount(
        PlayerResourceType.IncomeMultiplierB,
        ABVariables.DEBUG_STARTING_INCOME_MULTIPLIER.Value,
        PlayerResourceSource.Debug);
      
      PlayerResourceManager.add_amount(
        PlayerResourceType.IncomeMultiplierC,
        ABVariables.DEBUG_STARTING_INCOME_MULTIPLIER.Value,
        PlayerResourceSource.Debug);
    }

    if (ABVariables.DEBUG_FUCNTIONAL_TESTS.Value)
    {
      FunctionalTestManager.start();
    }
  }

  /// <summary>
  /// Runs synchronously inside Start: the main camera is fetched first, then the enum cache and
  /// language, then each manager in this order.
  /// </summary>
  private static void setup_global_managers()
  {
    Camera = UnityEngine.Camera.main;
    Camera.transparencySortMode = TransparencySortMode.Orthographic;

    EnumCache.setup();
    UIManager.load_language();

    PlayerResourceManager.setup();
    Statistics.setup();
    AdvisorManager.setup();
    PerkManager.setup();
    PlayerManager.setup();
    KingdomManager.setup();
    ProfitBoostManager.setup();
    GoldEmpireManager.setup();
    BuildingManager.setup();
    LuckyEventManager.setup();
    SoundManager.setup();
    FestivalManager.setup();
    ProductManager.setup();
    RewardManager.setup();
    VisualEffectsManager.setup();
    AchievementManager.setup();
    TapManager.setup();
    TournamentManager.setup();
    VideoEventManager.setup();
    QuestManager.setup();
    VIPManager.setup();
    GameNotificationManager.setup();
    AssetBundleManager.setup();
  }

  /// <summary>
  /// Started near the end of finalize_start_coroutine and runs alongside the rest of startup. Each
  /// plugin is set up in its own step, with a short wait after each to spread the work across
  /// frames.
  /// </summary>
  private static IEnumerator setup_network_plugins_coroutine()
  {
    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    // Polls once a second until the network is connected, so nothing below runs offline.
    while (!NetworkStateManager.isConnected)
    {
      yield return GameHelper.WAIT_FOR_SECOND;
    }

    // Removing before adding keeps the listener from being attached twice if this coroutine runs
    // again.
    DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;

    try
    {
      DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
    }
    catch (Exception) // unit test
    {
      // A failed subscription ends the coroutine, so no plugin after this point is set up in that
      // environment.
      yield break;
    }

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    try
    {
      AdManager.setup();
    }
    catch (Exception) // unit test
    {
    }

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    try
    {
      IAPManager.Instance.initialize();
    }
    catch (Exception) // unit test
    {
    }

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;
    
    // Values 1 to 3 pick the offer wall reward method; any other value leaves TapjoyAdapter's
    // setting unchanged.
    switch (ABVariables.OFFER_WALL_METHOD.Value)
    {
      case 1:
        TapjoyAdapter.RewardMethod = TapjoyAdapter.Method.SYNCHRONOUS;
        break;

      case 2:
        TapjoyAdapter.RewardMethod = TapjoyAdapter.Method.ASYNC_IMMEDIATE;
        break;

      case 3:
        TapjoyAdapter.RewardMethod = TapjoyAdapter.Method.ASYNC_DELAYED;
        break;
    }

    // The network time is initialized and its first date update is requested.
    NetworkTime.initialize();
    NetworkTime.update_network_date();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;
    
    CrossPromo.setup("toast");

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    FacebookRewardManager.setup();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    CloudSaveHandler.setup();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    CloudPatchHandler.setup();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    GameSocialManager.setup();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    LeaderboardManager.setup();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    RetentionDecisionTreeManager.setup();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    Debug.Log(string.Format("--- Network Plugins Ready --- Time: {0} ---",
                            Time.realtimeSinceStartup.ToString("N4")));

    // Runs after every plugin step above has completed.
    AndroidJNIHelper.debug = false;
    UIManager.refresh_banner_ads();
    UIManager.refresh_camera_position();
  }

  private static void update_times()
  {
    // Clamped at 0 so a device clock set back mid-run never moves Date before the login date.
    long delta = Math.Max(0, DateTime.UtcNow.Ticks - s_ticks);
    Date       = s_login_date.AddTicks(delta);
    DateDevice = s_login_date_device.AddTicks(delta);

    // Example: login ticks worth 1,000,000 seconds and 5 seconds elapsed (50,000,000 ticks) give
    // CurrentTime 1,000,005.
    CurrentTime       = (s_login_ticks + delta) * SECONDS_PER_TICK;
    CurrentTimeDevice = (s_login_ticks_device + delta) * SECONDS_PER_TICK;

    // Unscaled frame time, so time scaling does not change played time; every call adds one
    // frame's delta.
    var seconds                = Time.unscaledDeltaTime;
    SecondsCurrentSession     += seconds;
    SecondsInGame             += seconds;
    SecondsOutOfSync           = get_seconds_out_of_sync();
    SecondsSinceInstall        = CurrentTime - InstallTime;
    // Uses Midnight as it was before the check below, so a recomputed boundary shows here from the
    // next call on.
    SecondsUntilMidnight       = Midnight - CurrentTime;

    var midnight = Midnight - CurrentTime;
    
    // Recomputes when the boundary has passed or lies more than a day ahead, for example after
    // debug_set_date sets Midnight to 0.
    if (midnight < 0 || midnight > SECONDS_IN_DAY)
    {
      // Takes 04:00 UTC on Date's day and moves it a day forward if already past. Example: Date at
      // 02:30 gives 5400 seconds ahead; Date at 05:00 gives the next day's 04:00, 82800 seconds
      // ahead.
      var debug_date = new DateTime(Date.Year, Date.Month, Date.Day, 4, 0, 0, DateTimeKind.Utc);

      if (debug_date < Date)
      {
        debug_date = debug_date.AddDays(1);
      }

      Midnight = CurrentTime + (debug_date - Date).TotalSeconds;
    }

    IsTimeCheater = s_is_cheat_session || TimeCheatCounter >= ABVariables.TIME_CHEAT_COUNT.Value;
  }

  /// <summary>
  /// Started at the end of Start and waits a frame before UI setup. The final pause and quit save
  /// listeners, IsGameInitialized, network plugin setup and the save loop start in that order.
  /// IsGamePlayable is set only after they have.
  /// </summary>
  private static IEnumerator finalize_start_coroutine()
  {
    yield return null;
    UIManager.setup();
    UIManager.enable_faded_background<Main>(FadedBackgroundType.Popup, true);
    PlayerResourceManager.refresh();
    ProductManager.refresh();
    Debug.Log(string.Format("--- Game Initialized ---"));
    Debug.Log(string.Format("--- Core Initialized --- Time: {0} ---",
                            Time.realtimeSinceStartup.ToString("N4")));
    yield return null;

    if (DebugManager.IsDeveloperDevice)
    {
      setup_developer_options();
    }

    UIManager.show();

    // Waits for the map screen to finish loading before metrics and the save listeners are
    // attached.
    while (ScreenMap.IsLoading)
    {
      yield return null;
    }
    
    yield return GameHelper.WAIT_FOR_DECISECOND;
    
    GameMetrics.setup();

    // Added after the core listeners, so on pause or quit the game pauses (and on quit shuts down)
    // before these listeners save.
    SessionManager.OnApplicationPauseEvent += on_application_pause_listener_final;
    SessionManager.OnApplicationQuitEvent  += on_application_quit_listener_final;

    IsGameInitialized      = true;
    // The game has been paused since Awake; the next Update unpauses it.
    s_is_unpause_requested   = true;

    Debug.Log(string.Format("--- Game Is Initialized --- Time: {0} ---",
                            Time.realtimeSinceStartup.ToString("N4")));

    PopupManager.queue_pending_popups();

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    // Network plugins are set up in a separate coroutine while this one continues.
    start_coroutine(setup_network_plugins_coroutine());
    UIManager.disable_faded_background<Main>(FadedBackgroundType.Popup, false);

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;
    // can be null when unit testing
    try
    {
      // The stored preference is applied to the notifications manager; an exception, as when no
      // manager exists, is ignored.
      NotificationsManager.Instance.NotificationsEnabled = NotificationsOn;
    }
    catch (Exception) {}

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_SECOND;

    if (NotificationsManager.Instance != null)
    {
      yield return GameHelper.WAIT_FOR_DECISECOND;
      GameNotificationManager.check_for_push_notifications();
    }
    
    Debug.Log(string.Format("--- Notifications Processed --- Time: {0} ---",
                            Time.realtimeSinceStartup.ToString("N4")));

    LuckyEventManager.start_timer();
    StarterPack.refresh_product();
    // Periodic saving starts only here; until then only the pause, quit and cloud-load paths call
    // save().
    start_coroutine(save_coroutine());

    // Let the GUI think just a bit
    yield return GameHelper.WAIT_FOR_DECISECOND;

    Handheld.StopActivityIndicator();

    IsGamePlayable = true;

    Debug.Log(string.Format("--- Game Is Now Playable --- Time: {0} ---",
                            Time.realtimeSinceStartup.ToString("N4")));

    // After a feedback email has been sent, waits 10 seconds so a pending save can start, then
    // fetches fresh cloud data.
    if (ScreenSendFeedback.NumEmailSent > 0)
    {
      // Give an opportunity for the previous save to initiate and 
      // cause this screeen to reset after a fresh fetch of the cloud state.
      yield return new WaitForSeconds(10);
      CloudPatchHandler.fetch_new_cloud_data();
    }

    if (Debug.isDebugBuild)
    {
      ABVariableFileOverrides.Instance.verify_override_file();
    }
  }

  /// <summary>
  /// Runs forever once started. It checks at the end of every frame and, while unpaused, counts
  /// both save countdowns down by the scaled frame time.
  /// </summary>
  private static IEnumerator save_coroutine()
  {
    request_permissions();

    while (true)
    {
      yield return GameHelper.WAIT_FOR_END_OF_FRAME;

      // Countdowns freeze while paused, so time spent paused never brings a save closer.
      if (IsPaused)
      {
        continue;
      }

      var delta = Time.deltaTime;
      s_save_delay_cloud  -= delta;
      s_save_delay_local  -= delta;

      // The local countdown keeps going negative while nothing changes, so the first frame with
      // modified data saves at once. A forced cloud save runs whatever the data state.
      if ((s_save_delay_local <= 0 && SaveSystem.IsDataModified) || s_is_cloud_save_forced)
      {
        save();
      }
    }
  }

  private static void on_cloud_save_load_begin_listener()
  {
    // Stops resume from restarting the clock or unpausing while cloud data is loading; the
    // load-complete listener re-attaches it.
    SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
    pause_game();
  }

  private static void on_cloud_save_load_complete_listener()
  {
    // The loaded data may carry a different play time and logout date, so both are re-read before
    // the clock is rebuilt and saved.
    SecondsInGame = SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS);
    set_time();
    save();
    // Removing first keeps a single subscription even if a begin event never arrived.
    SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
    SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
    s_is_unpause_requested = true;
  }

  private static void on_advertiser_id_obtained_listener(string id)
  {
    AdvertiserID = id;
    // The advertiser id is stored and passed on to the cloud data handler.
    GCCloudDataHandler.initialize(id);
  }

  private static void on_application_resume_listener(bool is_new_session_on_return)
  {
    // Outside a cheat session, and with time cheating not allowed for debugging, the clock is
    // rebuilt from the stored logout date and the device time. Otherwise the current clock just
    // keeps running.
    if (!s_is_cheat_session && !ABVariables.DEBUG_ALLOW_TIME_CHEATING.Value)
    {
      set_time();
    }
    else
    {
      update_times();
    }

    // Example: Session last set at 100 seconds since startup and a resume at 2000 gives a gap of
    // 1900, over 1800, so a new session starts.
    if (Time.realtimeSinceStartup - s_time_session_set > 1800)
    {
      Session++;
      SecondsCurrentSession = 0;
    }

    if (ScreenSendFeedback.NumEmailSent > 0)
    {
      // Give an opportunity for the previous save to initiate and 
      // cause this screeen to reset after a fresh fetch of the cloud state.
      wait_to_call(CloudPatchHandler.fetch_new_cloud_data, ref s_coroutine_cloud_patch, 10, false);
    }

    s_is_unpause_requested = true;
  }

  private static void on_application_pause_listener(bool is_new_session_on_return)
  {
    pause_game();
  }

  private static void on_application_quit_listener()
  {
    // Pauses, stops this object's coroutines, then shuts down networking, error handling and UI;
    // the final quit listener saves after this.
    pause_game();
    stop_all_coroutines();
    NetworkStateManager.stop();
    ErrorManager.shut_down();
    UIManager.shut_down();
  }

  private static void on_application_quit_listener_final()
  {
    save();
  }

  private static void on_application_pause_listener_final(bool is_new_session_on_return)
  {
    save();
  }

  private static void on_advisor_count_changed_listener(AdvisorBase       advisor,
                                                        bool              is_new_level,
                                                        bool              is_new_unlock,
                                                        AdvisorSource     source)
  {
    // An advisor change forces a local and a cloud save on the next unpaused frame.
    s_save_delay_local = 0;
    s_save_delay_cloud = 0;
  }

  private static void on_currency_premium_changed_listener(PlayerResource       player_resource,
                                                           double               delta,
                                                           PlayerResourceSource source)
  {
    // Premium changes coming from cloud save resolution don't schedule a save; any other source
    // forces a local save only.
    if (source == PlayerResourceSource.CloudSaveResolution)
    {
      return;
    }

    s_save_delay_local = 0;
  }

  private static void on_facebook_login_complete_listener()
  {
    // After a Facebook login the next save posts to the cloud; it happens when the local countdown
    // next expires or a save is forced.
    s_save_delay_cloud = 0;
  }

  private static void on_player_prestige_complete_listener(bool                 reset,
                                                           PlayerResourceDelta  amount)
  {
    s_save_delay_local = 0;
    s_save_delay_cloud = 0;
  }
  
  private static void on_player_level_changed_listener()
  {
    CrossPromo.progression_level = PlayerManager.Level;
  }

  private static void on_popup_dismiss_listener(PopupBase popup)
  {
    queue_garbage_collection();
  }

  private static void on_product_purchased_listener(ProductBase       product,
                                                    ProductSource     source)
  {
    s_save_delay_local = 0;
    s_save_delay_cloud = 0;
  }

  private static void on_purchase_failed_listener(string offer_id)
  {
  }

  private static void on_purchase_initiated_listener(string offer_id)
  {
  }

  private static void on_purchase_successful_listener(IAPOffer offer)
  {
  }

  private static void on_screen_show_listener(ScreenBase screen)
  {
    queue_garbage_collection();
  }

  private static void on_tournament_reward_claim_listener(TournamentReward tournament_reward)
  {
    s_save_delay_local = 0;
    s_save_delay_cloud = 0;
  }

  private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
  {
    queue_garbage_collection();
  }

  private static void unpause_game()
  {
    // Repeat calls return here, leaving any pending unpause request set.
    if (!IsPaused)
    {
      return;
    }

    IsPaused = false;
    s_is_unpause_requested = false;

    if (on_game_unpause_event != null)
    {
      on_game_unpause_event();
    }
  }

  private void Update()
  {
    // The clock is refreshed before the unpause, so unpause listeners see the current time.
    update_times();

    if (s_is_unpause_requested)
    {
      unpause_game();
    }
  }

  private void Start()
  {
    Debug.Log(string.Format("--- Spinning Up Main --- Time: {0} ---",
                            Time.realtimeSinceStartup.ToString("N4")));

    StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());

    // Caps the frame rate at 60, sets the fixed step to 1 second, and allows single touch only.
    Application.targetFrameRate = 60;
    Time.fixedDeltaTime         = 1;
    Input.multiTouchEnabled     = false;

    SecondsInGame               = SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS, SaveSystem.get_float(SAVE_KEY_PLAY_TIME_SECONDS));
    // The clock is rebuilt before Session++ and the manager setup, so install time and CurrentTime
    // are ready before any manager reads them.
    set_time();
    SecondsCurrentSession       = 0;
    Session++;

    add_core_listeners();
    setup_global_managers();
    add_save_listeners();

    // Starter buildings are created only on the first launch, after BuildingManager has been set
    // up.
    if (Session == 1)
    {
      BuildingManager.create_starter_buildings(LineageType.Earth);
    }

    StartCoroutine(finalize_start_coroutine());
  }

  protected override void Awake()
  {
    base.Awake();
    // Starts paused; finalize_start_coroutine requests the unpause once the game is initialized.
    pause_game();
  }

  #region Unit Tests

  /// <summary>
  /// Steps through each branch of IsWaitingForSave, restoring the countdowns to 1 second between
  /// cases.
  /// </summary>
  private static bool unit_test_IsWaitingForSave()
  {
    const float SAVE_DELAY = 1;
    s_save_delay_local = SAVE_DELAY;
    s_save_delay_cloud = SAVE_DELAY;
    Unit.test(!IsWaitingForSave);

    s_is_saving_locally = true;
    Unit.test(IsWaitingForSave);
    s_is_saving_locally = false;

    s_save_delay_local = 0;
    Unit.test(IsWaitingForSave);
    s_save_delay_local = SAVE_DELAY;

    s_save_delay_cloud = 0;
    Unit.test(IsWaitingForSave);
    s_save_delay_local = SAVE_DELAY;
    s_save_delay_cloud = SAVE_DELAY;

    // An old cloud save time makes the result follow only the post-processing busy flag.
    s_time_cloud_save  = 1;
    Unit.test(IsWaitingForSave == GCCloudDataHandler.IsPostProcessBusy);
    Unit.test(!IsWaitingForSave);

    s_time_cloud_save  = Time.realtimeSinceStartup;
    Unit.test(!IsWaitingForSave);

    return (true);
  }

  private static bool unit_test_InstallDate()
  {
    Unit.test(InstallDate == DEFAULT_DATE);
    InstallTime = 100;
    Unit.test(InstallDate == DEFAULT_DATE.AddSeconds(100));
    return (true);
  }

  private static bool unit_test_InstallTime()
  {
    Unit.test(InstallTime == 0);
    InstallTime = CurrentTime;
    Unit.test(InstallTime == CurrentTime);
    return (true);
  }

  private static bool unit_test_InstallVersion()
  {
    Unit.test(InstallVersion == 0);
    InstallVersion = 9.9f;
    Unit.test(InstallVersion == 9.9f);
    return (true);
  }

  private static bool unit_test_DateLogin()
  {
    Unit.test(DateLogin == s_login_date);
    return (true);
  }
  
  private static bool unit_test_DateLoginDevice()
  {
    Unit.test(DateLoginDevice == s_login_date_device);
    return (true);
  }

  private static bool unit_test_NotificationsOn()
  {
    Unit.test(!NotificationsOn);
    NotificationsOn = true;
    Unit.test(NotificationsOn);
    Unit.test(NotificationsManager.Instance.NotificationsEnabled);
    return (true);
  }
  
  private static bool unit_test_RecyclingBin()
  {
    Unit.test(RecyclingBin != null);
    Unit.test(RecyclingBin == MonoBehaviourSingletonTycoon<Main>.Data.m_recycling_bin);
    return (true);
  }

  private static bool unit_test_SaveSystemDataAppVersion()
  {
    Unit.test(SaveSystemDataAppVersion == 0);
    SaveSystemDataAppVersion = 9.9f;
    Unit.test(SaveSystemDataAppVersion == 9.9f);
    return (true);
  }

  private static bool unit_test_SaveSystemDataAppRevision()
  {
    Unit.test(SaveSystemDataAppRevision == 0);
    SaveSystemDataAppRevision = 999;
    Unit.test(SaveSystemDataAppRevision == 999);
    return (true);
  }

  private static bool unit_test_Session()
  {
    IsFirstSession = false;
    Unit.test(Session == 0);
    Unit.test(!IsFirstSession);
    // Setting 1 should mark the first session and stamp the session time.
    Session = 1;
    Unit.test(Session == 1);
    Unit.test(IsFirstSession);
    Unit.test(s_time_session_set > 0);
    Session++;
    Unit.test(Session == 2);
    return (true);
  }

  private static bool unit_test_TimeCheatCounter()
  {
    Unit.test(TimeCheatCounter == 0);
    TimeCheatCounter = 1;
    Unit.test(TimeCheatCounter == 1);
    Unit.test(s_is_cheat_session);
    Unit.test(s_save_delay_local == 0);
    Unit.test(s_save_delay_cloud == 0);
    // Attempting to lower the counter should leave it at 1.
    TimeCheatCounter = 0;
    Unit.test(TimeCheatCounter == 1);
    return (true);
  }

  private static bool unit_test_VibrationOn()
  {
    Unit.test(VibrationOn);
    VibrationOn = false;
    Unit.test(!VibrationOn);
    return (true);
  }

  private static bool unit_test_WebAddressApp()
  {
    if (Platforms.IsiOS)
    {
      Unit.test(WebAddressApp == APP_URL_IOS);
    }
    else if (Platforms.IsAmazon)
    {
      Unit.test(WebAddressApp == APP_URL_AMAZON);
    }
    else
    {
      Unit.test(WebAddressApp == APP_URL_GOOGLE);
    }

    return (true);
  }

  private static bool unit_test_WebAddressMarket()
  {
    if (Platforms.IsiOS)
    {
      Unit.test(WebAddressMarket == APP_URL_IOS);
    }
    else if (Platforms.IsAmazon)
    {
      Unit.test(WebAddressMarket == APP_URL_AMAZON);
    }
    else
    {
      Unit.test(WebAddressMarket == APP_URL_GOOGLE);
    }

    return (true);
  }

  private static bool unit_test_are_dates_consecutive()
  {
    var date1 = new DateTime(100);
    var date2 = new DateTime(200);
    var date3 = new DateTime(300);
    var date4 = new DateTime(400);
    // Only the ascending order passes; each rotated order fails.
    Unit.test(are_dates_consecutive(date1, date2, date3, date4));
    Unit.test(!are_dates_consecutive(date2, date1, date3, date4));
    Unit.test(!are_dates_consecutive(date2, date3, date1, date4));
    Unit.test(!are_dates_consecutive(date2, date3, date4, date1));
    return (true);
  }

  private static bool unit_test_get_feature_state()
  {
    Unit.test(get_feature_state(null) == FeatureState.Invalid);

    foreach (var feature in EnumList.FEATURE_STATE)
    {
      Unit.test(get_feature_state(EnumCache.FEATURE_STATE[feature]) == feature);
    }

    return (true);
  }

  private static bool unit_test_save()
  {
    const float DELAY = 1;
    s_save_delay_cloud = DELAY;
    s_is_cloud_save_forced = false;
    // save(true, true) only flags work for save_coroutine: the cloud countdown becomes 0 and the
    // force flag is set.
    save(true, true);
    Unit.test(s_save_delay_cloud == 0);
    Unit.test(s_is_cloud_save_forced);

    // With saving disabled this call writes nothing, so the stored version stays 0.
    save();
    Unit.test(SaveSystemDataAppVersion == 0);
    IsSavingEnabled = true;
    save();
    IsSavingEnabled = false;
    Unit.test(SaveSystemDataAppVersion == AppInfo.Instance.Version);
    Unit.test(SaveSystemDataAppRevision == AppInfo.Instance.Revision);
    Unit.test(SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS) > 0);
    Unit.test(SaveSystem.get_date(SAVE_KEY_LOG_OUT) != DEFAULT_DATE);
    Unit.test(s_save_delay_local == SAVE_INTERVAL);
    Unit.test(s_save_delay_cloud == ABVariables.CLOUD_SAVE_HEARTBEAT_DURATION.Value);
    Unit.test(!s_is_cloud_save_forced);
    Unit.test(!s_is_saving_locally);

    return (true);
  }

  private static bool unit_test_on_stop_all_coroutines()
  {
    Unit.test(s_coroutine_cloud_patch == null);
    Unit.test(s_coroutine_garbage_collect == null);
    return (true);
  }

  private static bool unit_test_collect_garbage()
  {
    s_collect_garbage_requests = 2;
    collect_garbage();
    Unit.test(s_collect_garbage_requests == 0);
    return (true);
  }

  private static bool unit_test_get_seconds_out_of_sync()
  {
    Unit.test(get_seconds_out_of_sync() == 0);

    s_is_cheat_session = true;
    Unit.test(get_seconds_out_of_sync() == SECONDS_IN_YEAR);
    s_is_cheat_session = false;

    Unit.test(get_seconds_out_of_sync() >= 0);

    return (true);
  }

  private static bool unit_test_pause_game()
  {
    pause_game();
    Unit.test(IsPaused);
    return (true);
  }

  private static bool unit_test_queue_garbage_collection()
  {
    s_collect_garbage_requests = 0;
    queue_garbage_collection();
    Unit.test(s_collect_garbage_requests == 1);
    Unit.test(s_coroutine_garbage_collect == null);

    // Starting from 9, the next request reaches the threshold of 10 and schedules the collection.
    s_collect_garbage_requests = 9;
    queue_garbage_collection();
    Unit.test(s_coroutine_garbage_collect != null);

    return (true);
  }

  private static bool unit_test_request_permissions()
  {
    Unit.test(request_permissions);
    return (true);
  }

  private static bool unit_test_save_logout_date()
  {
    save_logout_date();
    Unit.test(SaveSystem.get_double(SAVE_KEY_PLAY_TIME_SECONDS) > 0);
    Unit.test(SaveSystem.get_date(SAVE_KEY_LOG_OUT) > DEFAULT_DATE);
    return (true);
  }

  private static bool unit_test_set_time()
  {
    set_time();
    Unit.test(s_login_date_device > DEFAULT_DATE);
    Unit.test(s_login_date > DEFAULT_DATE);
    Unit.test(s_ticks > 0);
    Unit.test(s_login_date_device.Ticks <= s_ticks);
    Unit.test(s_login_ticks > 0);
    Unit.test(InstallTime > 0);
    Unit.test(InstallVersion == AppInfo.Instance.Version);
    return (true);
  }

  private static bool unit_test_setup_global_managers()
  {
    return (true);
  }

  private static bool unit_test_update_times()
  {
    Unit.test(Date >= s_login_date);
    Unit.test(DateDevice >= s_login_date_device);
    Unit.test(CurrentTime >= s_login_ticks * SECONDS_PER_TICK);
    Unit.test(CurrentTimeDevice >= s_login_ticks_device * SECONDS_PER_TICK);
    Unit.test(SecondsCurrentSession > 0);
    Unit.test(SecondsInGame > 0);
    Unit.test(SecondsOutOfSync >= 0);
    Unit.test(SecondsSinceInstall > 0);
    Unit.test(SecondsUntilMidnight > 0);
    Unit.test(Midnight >= CurrentTime);
    return (true);
  }

  private static bool unit_test_finalize_start_coroutine()
  {
    return (true);
  }

  private static bool unit_test_save_coroutine()
  {
    return (true);
  }

  private static bool unit_test_setup_network_plugins_coroutine()
  {
    return (true);
  }

  private static bool unit_test_on_cloud_save_load_begin_listener()
  {
    on_cloud_save_load_begin_listener();
    Unit.test(IsPaused);
    return (true);
  }

  private static bool unit_test_on_cloud_save_load_complete_listener()
  {
    on_cloud_save_load_complete_listener();
    Unit.test(SecondsInGame > 0);
    Unit.test(s_save_delay_local == SAVE_INTERVAL);
    return (true);
  }

  private static bool unit_test_on_advertiser_id_obtained_listener()
  {
    on_advertiser_id_obtained_listener("Test");
    Unit.test(AdvertiserID == "Test");
    return (true);
  }

  private static bool unit_test_on_application_resume_listener()
  {
    on_application_resume_listener(true);
    Unit.test(Session == 0);
    // A value of -1800 makes the gap since the last session set exceed 1800 seconds, forcing a new
    // session.
    s_time_session_set = -1800;
    on_application_resume_listener(true);
    Unit.test(Session == 1);
    Unit.test(SecondsCurrentSession == 0);
    Unit.test(s_is_unpause_requested);
    return (true);
  }

  private static bool unit_test_on_application_pause_listener()
  {
    on_application_pause_listener(true);
    Unit.test(IsPaused);
    return (true);
  }

  private static bool unit_test_on_application_quit_listener()
  {
    return (true);
  }

  private static bool unit_test_on_application_quit_listener_final()
  {
    on_application_quit_listener_final();
    Unit.test(s_save_delay_local == SAVE_INTERVAL);
    return (true);
  }

  private static bool unit_test_on_application_pause_listener_final()
  {
    on_application_pause_listener_final(true);
    Unit.test(s_save_delay_local == SAVE_INTERVAL);
    return (true);
  }

  private static bool unit_test_on_advisor_count_changed_listener()
  {
    s_save_delay_local = 1;
    s_save_delay_cloud = 1;
    on_advisor_count_changed_listener(null, false, false, AdvisorSource.UnitTest);
    Unit.test(s_save_delay_local == 0);
    Unit.test(s_save_delay_cloud == 0);
    return (true);
  }

  private static bool unit_test_on_currency_premium_changed_listener()
  {
    s_save_delay_local = 1;
    // A change from cloud save resolution must leave the countdown at 1.
    on_currency_premium_changed_listener(null, 0, PlayerResourceSource.CloudSaveResolution);
    Unit.test(s_save_delay_local == 1);
    on_currency_premium_changed_listener(null, 0, PlayerResourceSource.UnitTest);
    Unit.test(s_save_delay_local == 0);
    return (true);
  }

  private static bool unit_test_on_facebook_login_complete_listener()
  {
    s_save_delay_cloud = 1;
    on_facebook_login_complete_listener();
    Unit.test(s_save_delay_cloud == 0);
    return (true);
  }

  private static bool unit_test_on_popup_dismiss_listener()
  {
    on_popup_dismiss_listener(null);
    Unit.test(s_coroutine_garbage_collect != null);
    return (true);
  }

  private static bool unit_test_on_product_purchased_listener()
  {
    s_save_delay_local = 1;
    s_save_delay_cloud = 1;
    on_product_purchased_listener(null, ProductSource.UnitTest);
    Unit.test(s_save_delay_local == 0);
    Unit.test(s_save_delay_cloud == 0);
    return (true);
  }

  private static bool unit_test_on_purchase_failed_listener()
  {
    Unit.test(() => on_purchase_failed_listener(null));
    return (true);
  }

  private static bool unit_test_on_purchase_initiated_listener()
  {
    Unit.test(() => on_purchase_initiated_listener(null));
    return (true);
  }

  private static bool unit_test_on_purchase_successful_listener()
  {
    Unit.test(() => on_purchase_successful_listener(null));
    return (true);
  }

  private static bool unit_test_on_player_prestige_complete_listener()
  {
    s_save_delay_local = 1;
    s_save_delay_cloud = 1;
    on_player_prestige_complete_listener(true, null);
    Unit.test(s_save_delay_local == 0);
    Unit.test(s_save_delay_cloud == 0);
    return (true);
  }

  private static bool unit_test_on_player_level_changed_listener()
  {
    Unit.test(on_player_level_changed_listener);
    return (true);
  }

  private static bool unit_test_on_screen_show_listener()
  {
    on_screen_show_listener(null);
    Unit.test(s_coroutine_garbage_collect != null);
    return (true);
  }

  private static bool unit_test_on_tournament_reward_claim_listener()
  {
    s_save_delay_local = 1;
    s_save_delay_cloud = 1;
    on_tournament_reward_claim_listener(null);
    Unit.test(s_save_delay_local == 0);
    Unit.test(s_save_delay_cloud == 0);
    return (true);
  }

  private static bool unit_test_on_tutorial_dismiss_listener()
  {
    on_tutorial_dismiss_listener(null);
    Unit.test(s_coroutine_garbage_collect != null);
    return (true);
  }

  private static bool unit_test_unpause_game()
  {
    // Unpausing while already unpaused should be harmless; pausing then unpausing must clear the
    // pending request.
    unpause_game();
    Unit.test(!IsPaused);
    pause_game();
    unpause_game();
    Unit.test(!s_is_unpause_requested);
    return (true);
  }

  private static void unit_test_add_listener()
  {
    // Removing before adding keeps a single subscription if this runs more than once.
    UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
    UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
  }

  private static void on_unit_test_start_listener()
  {
    // Stops coroutines, clears cheat state and requests an unpause, then runs one Update so each
    // test starts from a running clock.
    stop_all_coroutines();
    s_is_cheat_session       = false;
    s_is_unpause_requested   = true;
    Data.Update();
  }

  #endregion Unit Tests
}
