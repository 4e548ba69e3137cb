/*
 * Tracks the one tutorial on screen and stores each tutorial's completion as a saved bool, keyed
 * by a prefix plus the prefab name of its type. setup runs once: it wires the listeners, patches
 * old installs, sets whether saving is allowed, and starts a heartbeat that ticks once a second
 * while anything listens. Tutorial classes subscribe in their register methods. When their
 * condition holds, they fill the shared focus lists with clear_focus and focus_on_socket, then
 * call show. When a tutorial is dismissed, the dismiss listener sets its completion bit and frees
 * the slot for the next show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class TutorialManager : MonoBehaviourSingletonTycoon<TutorialManager>
{
  //////////////////////////////////////////////////////////////////////////////
  //
  // [Constants]
  //
  public const float POPUP_BUFFER                = 0.5f;
  private const int  TOAST_ACHIEVEMENT_LEVEL_LOCK = 6;  // locked until player level 6

  /// <summary>
  /// Installs with an InstallVersion below this value get their first-run tutorials patched by
  /// patch_data.
  /// </summary>
  public const float      TUTORIAL_REWORK_VERSION = 2.34f;

  /// <summary>
  /// Each save key is this prefix followed by UIPrefabReferences.get_name of the tutorial type.
  /// </summary>
  private const string    SAVE_KEY_TUTORIAL_PREFIX = "TutorialManager::";

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Properties]
  //
  public static event Action      on_tutorial_heartbeat_event = null;
  /// <summary>
  /// Raised only when skip actually flips a bit from incomplete to complete. It is not raised for
  /// tutorials that were already complete.
  /// </summary>
  public static event Action<Type> on_tutorial_skip_event      = null;

  /// <summary>
  /// Parent that show reparents every new tutorial under. debug_enter_test_suite hides it.
  /// </summary>
  [SerializeField] private Transform m_tutorials_root;

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Public Methods]
  //
  public static List<WidgetMapBuildingInfo> FocusBuildingInfo
  {
    get; private set;
  }

  /// <summary>
  /// Index-aligned with FocusBuildingInfo: focus_on_socket appends to both together, and
  /// fetch_socket_transform reads the same index from each.
  /// </summary>
  public static List<WidgetMapSocket> FocusMapSocket
  {
    get; private set;
  }

  /// <summary>
  /// Time left on the shared tutorial cooldown, floored at zero. For example, with a cooldown of 30
  /// and a dismissal at time 100, this gives 20 at time 110 and 0 at time 140.
  /// </summary>
  public static double SecondsRemaining
  {
    get { return Math.Max(0.0, ABVariables.TUTORIAL_COOLDOWN.Value - (Time.time - UIBase.get_time_dismiss<TutorialBase>())); }
  }

  /// <summary>
  /// This method should be called once during init time.
  /// </summary>
  public static void setup()
  {
    add_listeners();
    // Patching runs before the saving flag below is computed, so a patched install that now has
    // TutorialFranchise02 complete gets saving enabled at once.
    patch_data();
    
    Main.IsSavingEnabled = is_complete<TutorialFranchise02>();

    UIPrefabReferences.register_tutorials();

    // setup is the only caller that starts this coroutine, so it runs once per session.
    start_coroutine(heartbeat_coroutine());
  }

  /// <summary>
  /// Reports whether a tutorial should wait. Global blockers are checked first: saves, screen
  /// loading, map wait, prestige, a running lucky event, any tutorial or popup, and an optional
  /// pending offline income popup. If the map screen is not active, the answer is not busy.
  /// Otherwise it also checks map scrolling, an optional multi-upgrade, and the popup buffer.
  /// </summary>
  public static bool is_ui_busy(bool include_multi_upgrade = true, bool include_popup_offline_income = true)
  {
    if(Main.IsWaitingForSave)
      return true;

    if(ScreenManager.IsInstantiating)
      return true;

    if(UIManager.IsWaitingForMap)
      return true;

    if(PlayerManager.IsPrestigeOccurring)
      return true;

    if(LuckyEventManager.SecondsRemaining > 0)
      return true;

    if(is_any_active())
      return true;

    if(PopupManager.is_any_active())
      return true;

    if(include_popup_offline_income && PopupOfflineIncome.IsPending)
      return true;

    if(!ScreenManager.is_active<ScreenMap>())
      return false;

    ScreenMap screen = ScreenManager.get<ScreenMap>();

    if(screen != null && screen.IsScrollableDirty)
      return true;

    if(include_multi_upgrade && WidgetMapBuildingInfo.IsMultiUpgradeActive)
      return true;

    // A popup shown or dismissed less than POPUP_BUFFER seconds ago still counts as busy. For
    // example, a dismissal at 12.0 with Time.time at 12.3 gives 0.3, which is under 0.5.
    if(Time.time - UIBase.get_time_show<PopupBase>() < POPUP_BUFFER)
      return true;

    if(Time.time - UIBase.get_time_dismiss<PopupBase>() < POPUP_BUFFER)
      return true;

    return false;
  }

  /// <summary>
  /// Creates both focus lists on first use and empties them afterwards. Callers run this before
  /// focus_on_socket, which appends without creating the lists.
  /// </summary>
  public static void clear_focus()
  {
    if(FocusMapSocket == null)
    {
      FocusMapSocket     = new List<WidgetMapSocket>();
      FocusBuildingInfo  = new List<WidgetMapBuildingInfo>();
    }
    else
    {
      FocusMapSocket.Clear();
      FocusBuildingInfo.Clear();
    }
  }

  /// <summary>
  /// Prepares the focused socket so it can be highlighted.
  /// </summary>
  /// <param name="index">A index in the range of the focus map socket list.</param>
  /// <returns>
  /// A reference to the target socket's transform so the tutorial UI framework
  /// can repurpose into a highlight.
  /// </returns>
  public static Transform fetch_socket_transform(int index)
  {
    if(!FocusMapSocket.is_index_valid(index))
      return null;

    WidgetMapSocket       socket = FocusMapSocket[index];
    // Uses the same index as the socket list because the two lists are filled in pairs.
    WidgetMapBuildingInfo info   = FocusBuildingInfo[index];

    // Restore any buttons if focusing the sockets.
    UIHelper.restore_buttons(socket.WidgetMapBuildingInfo);
    UIHelper.restore_buttons(socket);

    // The order matters: buttons are restored and the info is refreshed, then a franchise gets
    // expanded, then any open info panel gets collapsed, so the highlight covers the socket in its
    // final layout.
    if(info != null)
      info.refresh_upgrade_info();

    // Franchises are expanded so the tutorial can focus on them.
    if(socket.Building is BuildingFranchise && !socket.IsInfoExpanded)
      socket.on_click();

    if(info != null && info.IsShowingInfo)
      info.toggle_info();

    return socket.transform;
  }

  /// <summary>
  /// Adds a socket to the focus lists only when the map is showing the given kingdom, the socket
  /// and its building exist, and the purchase state matches is_purchased. Any failed check leaves
  /// the lists untouched. That is how callers detect failure, through an empty FocusMapSocket.
  /// </summary>
  public static void focus_on_socket<T>(BuildingType building_type, KingdomType kingdom_type, FranchiseType franchise_type = FranchiseType.Invalid, bool is_purchased = true) where T : TutorialBase
  {
    ScreenMap map = ScreenManager.get<ScreenMap>();

    if(map == null || map.VisibleKingdomType != kingdom_type)
      return;

    WidgetMapSocket socket = map.get_socket(building_type, kingdom_type, franchise_type);

    if(socket == null || socket.Building == null)
      return;

    if(socket.Building.IsPurchased != is_purchased)
      return;

    // The map scrolls only while T is still incomplete. The socket is still added to the focus
    // lists either way.
    if(!TutorialManager.is_complete<T>())
    {
      map.scroll_to_socket(socket);
    }

    if(socket.Building.IsPurchased && socket.Building.BuildingType == BuildingType.Franchise && !socket.IsInfoExpanded)
      socket.on_click();

    FocusMapSocket.Add(socket);
    FocusBuildingInfo.Add(socket.WidgetMapBuildingInfo);
  }

  /// <summary>
  /// True while less than TUTORIAL_COOLDOWN seconds have passed since the last tutorial dismissal.
  /// It uses the same clock as SecondsRemaining.
  /// </summary>
  public static bool is_on_cooldown()
  {
    return Time.time - UIBase.get_time_dismiss<TutorialBase>() < ABVariables.TUTORIAL_COOLDOWN.Value;
  }

  public static bool is_complete(TutorialBase tutorial)
  {
    return is_complete(tutorial.GetType());
  }

  public static bool is_complete(Type type)
  {
    return SaveSystem.get_bool(get_save_key(type), false);
  }

  /// <summary>
  /// By default the tutorial will not be considered complete if its ancestor is not as well.
  /// </summary>
  /// <typeparam name="T">The tutorial who's completion will be queried.</typeparam>
  /// <typeparam name="U">The ancestor of T.</typeparam>
  public static bool is_complete<T, U>() where T : TutorialBase where U : TutorialBase
  {
    // This check has a side effect: if ancestor U is incomplete, T's saved bit is cleared, even if
    // T had been completed before.
    if(!is_complete<U>())
    {
      SaveSystem.set_bool(get_save_key<T>(), false);

      return false;
    }
    
    return is_complete<T>();
  }

  public static bool is_complete<T>() where T : TutorialBase
  {
    return SaveSystem.get_bool(get_save_key<T>(), false);
  }

  /// <summary>
  /// Before the first prestige, achievement toasts stay locked below the level limit. Every other
  /// toast, including achievement toasts at or above that level, stays locked until
  /// TutorialFranchise06 is complete. After any prestige, nothing is locked.
  /// </summary>
  public static bool is_locked(ToastBase toast)
  {
    // Locked, until tutorial 06 completes.
    if(Statistics.get_num_prestiges() <= 0)
    {
      if(toast is ToastAchievement && PlayerManager.Level < TOAST_ACHIEVEMENT_LEVEL_LOCK)
        return true;

      return !is_complete<TutorialFranchise06>();
    }

    return false;
  }

  /// <summary>
  /// For installs older than TUTORIAL_REWORK_VERSION, if any FTUE_PATCH tutorial is incomplete,
  /// every entry is skipped. skip ignores entries that are already complete, so the skip event
  /// fires only for entries that were incomplete. If all entries are complete, nothing changes.
  /// </summary>
  public static void patch_data()
  {
    if(Main.InstallVersion >= TUTORIAL_REWORK_VERSION)
      return;

    for(int i = 0; i < FTUE_PATCH.Length; i++)
    {
      if(!is_complete(FTUE_PATCH[i]))
      {
        for(int j = 0; j < FTUE_PATCH.Length; j++)
          skip(FTUE_PATCH[j]);

        break;
      }
    }
  }

  /// <summary>
  /// Because of these attributes, calls to this method are compiled out unless UNITY_EDITOR or
  /// DEBUG is defined.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_clear_cooldown()
  {
  }

  /// <summary>
  /// Deactivates the parent for the tutorials.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_enter_test_suite()
  {
    NGUITools.SetActive(MonoBehaviourSingletonTycoon<TutorialManager>.Data.m_tutorials_root, false);
  }

  /// <summary>
  /// Useful for accessing internals while testing.
  /// </summary>
  public static TutorialBase debug_get_active()
  {
    // This method has no Conditional attribute, so it is callable in every build. It treats a
    // tombstoned current tutorial as absent.
    if(s_current_tutorial == null || s_current_tutorial.IsTombstoned)
      return null;

    return s_current_tutorial;
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_toggle_all_tutorials(bool value, string prefix = "", string exlcusion = "")
  {
    // Finds every concrete TutorialBase subclass in the assembly that defines TutorialBase, using
    // reflection.
    List<Type> all_tutorials_on_assembly = Assembly.GetAssembly(typeof(TutorialBase)).GetTypes()
                                                                                     .Where(t => !t.IsAbstract && typeof(TutorialBase).IsAssignableFrom(t))
                                                                                     .ToList();

    for(int i = 0; i < all_tutorials_on_assembly.Count; i++)
    {
      Type   type           = all_tutorials_on_assembly[i];
      string type_as_string = type.ToString();

      // An exclusion match wins over the prefix match. An empty prefix selects every tutorial type
      // that was not excluded.
      if(!string.IsNullOrEmpty(exlcusion) && type_as_string.StartsWith(exlcusion))
        continue;

      if(string.IsNullOrEmpty(prefix) || type_as_string.StartsWith(prefix))
        SaveSystem.set_bool(get_save_key(type), value);
    }

    ScreenMap map = ScreenManager.get<ScreenMap>();

    if(map != null)
      map.toggle_widgets_on_sockets(true);

    // After the bits are rewritten, the map widgets are shown again and any open tutorial is
    // dismissed.
    if(s_current_tutorial != null)
      s_current_tutorial.dismiss();
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_toggle_tutorial_chain(bool value)
  {
  }

  /// <summary>
  /// This method fails if the tutorial is already active or complete.
  /// </summary>
  public static void show<T>() where T : TutorialBase
  {
    // Only one tutorial can be shown at a time. A second show call returns while
    // s_current_tutorial is set, even for a different type.
    if(s_current_tutorial != null)
      return;

    if(is_complete<T>())
      return;

    // The slot is claimed before show runs. If instantiation returns null, the slot stays null and
    // nothing is shown.
    s_current_tutorial = UIPrefabReferences.instantiate<T>(true);

    if(s_current_tutorial == null)
      return;

    // Reached through the singleton's Data instance, because the serialized root belongs to the
    // scene object while this method is static.
    UIHelper.reparent(s_current_tutorial, MonoBehaviourSingletonTycoon<TutorialManager>.Data.m_tutorials_root, true);

    s_current_tutorial.show();
  }

  public override void editor_validate()
  {
  }

  /// <summary>
  /// Matches only the exact runtime type. is_active&lt;T&gt; uses an as-cast instead, so it also
  /// matches subclasses of T.
  /// </summary>
  public static bool is_active(Type type)
  {
    return s_current_tutorial != null && s_current_tutorial.GetType() == type;
  }

  public static bool is_active<T>() where T : TutorialBase
  {
    return s_current_tutorial as T != null;
  }

  public static bool is_any_active()
  {
    return s_current_tutorial != null;
  }

  /// <summary>
  /// A hidden building stays hidden until the tutorial that gates it is complete. The gated cases
  /// are four franchises behind TutorialHouseNew01, PaydayPawn, SlurpeeMart, ArchBurger, and houses
  /// in MotoCity. Everything else is visible.
  /// </summary>
  public static bool is_building_hidden_by_tutorial(BuildingBase building)
  {
    BuildingFranchise building_franchise = building as BuildingFranchise;
    if(building_franchise != null)
    {
      switch(building_franchise.FranchiseType)
      {
      case FranchiseType.PaydayPawn:   return !is_complete<TutorialMilestone01>();

      case FranchiseType.SlurpeeMart:  return !is_complete<TutorialFranchise04>();
      case FranchiseType.ArchBurger:   return !is_complete<TutorialFranchise05>();

      case FranchiseType.BassetHoundBuses:
      case FranchiseType.MotoCityStadium:
      case FranchiseType.AutoPartOutlet:
      case FranchiseType.SodaworksShop:    return !is_complete<TutorialHouseNew01>();
      }
    }
    else if(building is BuildingHouse)
    {
      switch(building.KingdomType)
      {
      case KingdomType.MotoCity: return !is_complete<TutorialFranchise06>();
      }
    }
    return false;
  }

  public static void navigate_backwards()
  {
    if(s_current_tutorial != null)
      s_current_tutorial.navigate_backwards();
  }

  /// <summary>
  /// This method succeeds (no-op) if already complete, otherwise sets the data so a particular tutorial never evaluates.
  /// Also propagates on_tutorial_skip_event.
  /// </summary>
  public static void skip(Type type)
  {
    // Returns early for a tutorial that is already complete, so the skip event fires at most once
    // per completion.
    if(is_complete(type))
      return;

    SaveSystem.set_bool(get_save_key(type), true);

    if(on_tutorial_skip_event != null)
      on_tutorial_skip_event(type);
  }

  public static void skip<T>() where T : TutorialBase
  {
    if(is_complete<T>())
      return;

    SaveSystem.set_bool(get_save_key<T>(), true);

    if(on_tutorial_skip_event != null)
      on_tutorial_skip_event(typeof(T));
  }

  /// <summary>
  /// This method fails (no-op) if already complete, otherwise it clears the completion bit and re-evaluates statics.
  /// </summary>
  public static void reset<T>() where T : TutorialBase
  {
    if(!is_complete<T>())
      return;

    SaveSystem.set_bool(get_save_key<T>(), false);

    // Looks up a public method named register on T and invokes it with no target. Tutorials such
    // as TutorialMilestone01 re-subscribe their trigger listeners this way after a reset. Types
    // without that method are left alone.
    MethodInfo m = typeof(T).GetMethod("register");
    
    if(m != null)
      m.Invoke(null, null);
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Private Methods]
  //

  private static void add_listeners()
  {
    CloudSaveHandler .on_load_begin_event += on_cloud_save_load_begin_listener;
    TutorialBase     .on_tutorial_show_event += on_tutorial_show_listener;
    TutorialBase     .on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
  }

  /// <summary>
  /// The string is cached per type in s_save_keys, so get_name runs once per tutorial type.
  /// </summary>
  private static string get_save_key(Type type)
  {
    string value = null;

    if(!s_save_keys.TryGetValue(type, out value))
    {
      value = SAVE_KEY_TUTORIAL_PREFIX + UIPrefabReferences.get_name(type);

      s_save_keys[type] = value;
    }

    return value;
  }

  private static string get_save_key<T>() where T : TutorialBase
  {
    return get_save_key(typeof(T));
  }

  private static IEnumerator heartbeat_coroutine()
  {
    yield return GameHelper.WAIT_FOR_SECOND;

    // The loop stops for good the first time the event has no subscribers. Listeners added after
    // that point are never ticked.
    while(on_tutorial_heartbeat_event != null)
    {
      on_tutorial_heartbeat_event();

      yield return GameHelper.WAIT_FOR_SECOND;
    }
  }

  /// <summary>
  /// Starting a cloud load dismisses the open tutorial.
  /// </summary>
  private static void on_cloud_save_load_begin_listener()
  {
    if(s_current_tutorial != null)
      s_current_tutorial.dismiss();
  }

  private static void on_tutorial_show_listener(TutorialBase tutorial)
  {
  }

  private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
  {
    if(tutorial == null)
      return;

    // Ignores dismissals of tutorials other than the one this manager is tracking, so only the
    // tracked tutorial gets its completion bit set here.
    if(s_current_tutorial != tutorial)
      return;

    // By setting the completion bit, the tutorial will never display again.
    SaveSystem.set_bool(get_save_key(tutorial.GetType()), true);

    // Saving stays disabled until TutorialFranchise02 is complete, and it is re-checked on every
    // tracked dismissal.
    Main.IsSavingEnabled = is_complete<TutorialFranchise02>();

    // Assume nothing is showing.
    s_current_tutorial = null;
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Objects]
  //
  private static TutorialBase                  s_current_tutorial = null;
  /// <summary>
  /// The capacity of 100 only presizes the cache. It is not a limit.
  /// </summary>
  private static Dictionary<Type, string>      s_save_keys        = new Dictionary<Type, string>(100);
  /// <summary>
  /// The tutorials that patch_data treats as one group for installs older than
  /// TUTORIAL_REWORK_VERSION.
  /// </summary>
  private static Type[]                        FTUE_PATCH =
  {
    typeof(TutorialFranchise00),
    typeof(TutorialFranchise01),
    typeof(TutorialFranchise02),
    typeof(TutorialFranchise03),
    typeof(TutorialFranchise04),
    typeof(TutorialFranchise05),
    typeof(TutorialFranchise06),
    typeof(TutorialFranchiseTapHold00),
    typeof(TutorialFranchiseInfo00),
    typeof(TutorialFranchiseInfo01),
    typeof(TutorialAdvisorGacha00),
    typeof(TutorialAdvisorGacha01),
    typeof(TutorialHouseTap00),
    typeof(TutorialHouseNew00),
    typeof(TutorialHouseNew01),
    typeof(TutorialMilestone00),
    typeof(TutorialMilestone01),
  };
}
