using UnityEngine;

/// <summary>
/// Highlights a DustValley franchise socket once TutorialFranchise02 is done, and dismisses as soon
/// as the player upgrades it.
/// </summary>
public class TutorialMilestone00 : TutorialInteractionHighlight
{
  /// <summary>
  /// Seconds after showing during which clicks are ignored, so taps meant for the earlier screen do
  /// not dismiss this tutorial.
  /// </summary>
  private const float INPUT_BLOCK = 2f;
  //////////////////////////////////////////////////////////////////////////////
  //
  // [Properties]
  //
  [SerializeField] protected UILabel  m_display_level;
  [SerializeField] protected UISprite m_display_fill;

  private float m_time_show;

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Public Methods]
  //

  /// <summary>
  /// This method is meant to be called once at init time.
  /// </summary>
  public static void register()
  {
    if(TutorialManager.is_complete<TutorialMilestone00>())
      return;

    // If TutorialFranchise02 is already done, this polls each heartbeat until the UI is idle.
    // Otherwise it waits for TutorialFranchise02 to be dismissed.
    if(TutorialManager.is_complete<TutorialFranchise02>())
      TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    else
      TutorialBase.on_tutorial_dismiss_event      += on_tutorial_dismiss_listener;
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Public Methods]
  //

  public void on_house_click()
  {
    if(Time.time - m_time_show < INPUT_BLOCK)
      return;

    ScreenMap screen = ScreenManager.get<ScreenMap>();

    if(screen == null)
      return;

    WidgetMapSocket building = screen.get_socket(BuildingType.House, KingdomType.DustValley, FranchiseType.Invalid);

    if(building == null)
      return;

    building.on_click();
  }

  /// <summary>
  /// This method is meant to be called by the UIButton for each building's socket.
  /// </summary>
  public void on_socket_click()
  {
    if(Time.time - m_time_show < INPUT_BLOCK)
      return;
    
    // Passes the click through to the focused building's for-sale action before closing.
    if(TutorialManager.FocusBuildingInfo.is_index_valid(0))
      TutorialManager.FocusBuildingInfo[0].on_for_sale_click();

    dismiss();
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Virtual Methods]
  //
  protected override void on_show_start()
  {
    base.on_show_start();
    
    m_time_show = Time.time;

    if(TutorialManager.FocusMapSocket.is_index_valid(0))
    {
      WidgetMapSocket socket = TutorialManager.FocusMapSocket[0];

      // Refresh these values because they change without observers.
      socket.toggle_widgets(true);
      UIHelper.set_value(m_display_level, socket.Building.Level);
      m_display_fill.fillAmount = socket.Building.get_tier_progress();
    }

    // Subscriptions last only while this tutorial is showing; on_dismiss_start removes them.
    WidgetMapBuildingInfo.on_multi_upgrade_begin_event +=           on_multi_upgrade_begin_listener;
    WidgetMapBuildingInfo.on_single_upgrade_event      +=           on_single_upgrade_listener;
  }

  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();
   
    WidgetMapBuildingInfo.on_multi_upgrade_begin_event -=           on_multi_upgrade_begin_listener;
    WidgetMapBuildingInfo.on_single_upgrade_event      -=           on_single_upgrade_listener;
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Protected Methods]
  //
  protected override Transform fetch_widget_transform(int index)
  {
    return TutorialManager.fetch_socket_transform(index);
  }
  
  private void on_multi_upgrade_begin_listener(BuildingBase building)
  {
    dismiss();
  }
  
  private void on_single_upgrade_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
  {
    dismiss();
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Private Methods]
  //
  
  /// <summary>
  /// This callback is subscribed if the tutorial is waiting on another tutorial.
  /// It unsubscribes and exits after the condition is met.
  /// </summary>
  private static void  on_tutorial_dismiss_listener(TutorialBase tutorial)
  {
    // Shows as soon as TutorialFranchise02 is dismissed, without waiting for the UI to become
    // idle.
    if(tutorial is TutorialFranchise02)
      unsubscribe_and_show();
  }
  
  /// <summary>
  /// This callback is subscribed if the tutorial isn't waiting on another tutorial.
  /// It unsubscribes and exits after the condition is met.
  /// </summary>
  private static void on_tutorial_heartbeat_listener()
  {
    if(!TutorialManager.is_ui_busy(false, false))
      unsubscribe_and_show();
  }
  
  private static void unsubscribe_and_show()
  {
    TutorialManager.clear_focus();
    TutorialManager.focus_on_socket<TutorialMilestone00>(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.Invalid);

    // With nothing to focus, this tutorial is marked complete instead of retrying. The listeners
    // are then never removed, but they do nothing once show sees the bit.
    if(!TutorialManager.FocusMapSocket.is_index_valid(0))
    {
      TutorialManager.skip<TutorialMilestone00>();

      return;
    }

    TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
    TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

    TutorialManager.show<TutorialMilestone00>();
  }
}
