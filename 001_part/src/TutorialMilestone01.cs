/*
 * Waits until the player can make the next tier upgrade on the FireworkFoundry franchise, then
 * highlights the DustValley franchise socket and shows income bars for before and after the
 * upgrade. register subscribes four static triggers only while the tutorial is incomplete: soft
 * currency changes, the manager heartbeat, and single and multi upgrades. All four route to
 * unsubscribe_and_show. When its conditions pass, that method removes all four listeners, rebuilds
 * the manager's focus lists, and either skips the tutorial or shows it. Input on the socket is
 * ignored for INPUT_BLOCK seconds after the tutorial shows.
 */
using UnityEngine;

public class TutorialMilestone01 : TutorialInteractionHighlight
{
  /// <summary>
  /// Seconds after on_show_start during which on_socket_click ignores taps.
  /// </summary>
  private const float INPUT_BLOCK = 2f;

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Properties]
  //
  [SerializeField] protected WidgetBar m_widget_bar_after;
  [SerializeField] protected WidgetBar m_widget_bar_before;

  private float m_time_show;

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Public Methods]
  //
  public static void register()
  {
    if(TutorialManager.is_complete<TutorialMilestone01>())
      return;

    PlayerResource           .on_currency_soft_changed_event += on_currency_soft_changed_listener;
    TutorialManager          .on_tutorial_heartbeat_event    += on_tutorial_heartbeat_listener;
    WidgetMapBuildingInfo    .on_multi_upgrade_begin_event   += on_multi_upgrade_begin_listener;
    WidgetMapBuildingInfo    .on_single_upgrade_event        += on_single_upgrade_listener;
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Public Methods]
  //

  /// <summary>
  /// This method is meant to be called by the UIButton for each building's socket.
  /// </summary>
  public void on_socket_click()
  {
    if(Time.time - m_time_show < INPUT_BLOCK)
      return;

    if(TutorialManager.FocusBuildingInfo.is_index_valid(0))
      TutorialManager.FocusBuildingInfo[0].on_release();

    dismiss();
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Virtual Methods]
  //
  protected override void on_show_start()
  {
    base.on_show_start();
    
    // Stored so on_socket_click can ignore taps made during the first INPUT_BLOCK seconds.
    m_time_show = Time.time;

    if(TutorialManager.FocusMapSocket.is_index_valid(0))
    {
      WidgetMapSocket socket = TutorialManager.FocusMapSocket[0];

      // Refresh these values because they change without observers.
      socket.toggle_widgets(true);
      
      // Both bars use one formula, IncomeBase times a level. For example, with IncomeBase 5 and
      // level 9, the after bar gets income 50 and maturation at level 10, while the before bar
      // gets 45 and maturation at level 9.
      BuildingFranchise building  = socket.Building as BuildingFranchise;

      {
        double maturation = building.Definition.get_maturation(building.Level + 1, building.KingdomType);
        double income     = building.Definition.IncomeBase * (building.Level + 1);

        m_widget_bar_after.populate(income, maturation);
      }
      {
        double maturation = building.Definition.get_maturation(building.Level, building.KingdomType);
        double income     = building.Definition.IncomeBase * (building.Level);

        m_widget_bar_before.populate(income, maturation);
      }
    }
  }

  //////////////////////////////////////////////////////////////////////////////
  //
  // [Protected Methods]
  //
  protected override Transform fetch_widget_transform(int index)
  {
    return TutorialManager.fetch_socket_transform(index);
  }
  
  //////////////////////////////////////////////////////////////////////////////
  //
  // [Static Private Methods]
  //

  private static void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
  {
    unsubscribe_and_show();
  }

  private static void on_tutorial_heartbeat_listener()
  {
    unsubscribe_and_show();
  }
  
  private static void on_multi_upgrade_begin_listener(BuildingBase building)
  {
    unsubscribe_and_show();
  }
  
  private static void on_single_upgrade_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
  {
    unsubscribe_and_show();
  }

  /// <summary>
  /// Every trigger calls this method. It returns early, and keeps all listeners, while the UI is
  /// busy, while the map screen is missing, or while the map shows a kingdom other than DustValley.
  /// </summary>
  private static void unsubscribe_and_show()
  {
    if(TutorialManager.is_ui_busy(false, false))
      return;
    
    ScreenMap screen = ScreenManager.get<ScreenMap>();

    if(screen == null || screen.VisibleKingdomType != KingdomType.DustValley)
      return;

    BuildingFranchise          building   = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
    BuildingDefinitionFranchise definition  = building.Definition;
    BuildingDefinitionFranchise.TierFranchise upgrade     = definition.Tiers[1];
    
    // If the tier level is 10, level 8 waits, level 9 proceeds once the balance covers the upgrade
    // cost, level 10 waits, and any level above 10 proceeds at once.
    if(building.Level <= upgrade.Level)
    {
      // Wait until the upgrade into the next tier is affordable.
      BuildingBase.UpgradeInfo  upgrade_info  = building.get_upgrade_info();
      double                    balance       = PlayerResourceManager.get_amount(PlayerResourceType.CurrencySoftA);

      if(building.Level != upgrade.Level - 1 || balance < upgrade_info.Cost.Amount)
        return;
    }

    // All four triggers are removed together, so a later trigger cannot re-run the check once it
    // has passed.
    PlayerResource           .on_currency_soft_changed_event -= on_currency_soft_changed_listener;
    TutorialManager          .on_tutorial_heartbeat_event    -= on_tutorial_heartbeat_listener;
    WidgetMapBuildingInfo    .on_multi_upgrade_begin_event   -= on_multi_upgrade_begin_listener;
    WidgetMapBuildingInfo    .on_single_upgrade_event        -= on_single_upgrade_listener;

    TutorialManager.clear_focus();
    TutorialManager.focus_on_socket<TutorialMilestone01>(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.Invalid);

    // If no socket was focused, the tutorial is marked complete so it never shows. Its listeners
    // are already gone at this point.
    if(!TutorialManager.FocusMapSocket.is_index_valid(0))
    {
      TutorialManager.skip<TutorialMilestone01>();

      return;
    }

    TutorialManager.show<TutorialMilestone01>();
  }
}
