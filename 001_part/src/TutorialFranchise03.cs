using UnityEngine;

/**
 * @class TutorialFranchise03
 */
public class TutorialFranchise03 : TutorialBase {
    /// <summary>
    /// This step appears only when the FireworkFoundry is exactly at this level, 24.
    /// </summary>
    private const int TARGET_LEVEL = 24;

    // Events

    /**
     * @name register
     * @desc Method that registers all the tutorial's events.
     */
    public static void register() {
        if (TutorialManager.is_complete<TutorialFranchise03>()) {
            return;
        }
        // The heartbeat makes the level check run again even when no upgrade happens, for example
        // right after loading.
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
        BuildingBase.on_building_upgraded_event += on_building_upgraded_static_listener;
    }

    // Overrides

    /**
     * @name on_show_start
     * @desc Method executed when the step is about to be shown.
     */
    protected override void on_show_start() {
        base.on_show_start();
        PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener;
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen != null) {
            BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
            BuildingBase.UpgradeInfo upgrade = franchise.get_upgrade_info();
            WidgetMapSocket socket = screen.get_socket(BuildingType.House, KingdomType.DustValley);
            // If the upgrade is already valid, the step closes at once, so there is nothing to
            // wait for. Otherwise the house tap indicator points the player toward earning
            // currency.
            if (upgrade.IsValid) {
                dismiss();
            } else {
                socket.show_tap_indicator(true);
            }
        }
    }

    /**
     * @name on_dismiss_start
     * @desc Method executed when the step is about to be dismissed.
     */
    protected override void on_dismiss_start() {
        base.on_dismiss_start();

        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen != null) {
            WidgetMapSocket socket = screen.get_socket(BuildingType.House, KingdomType.DustValley);
            socket.remove_tap_indicator();
        }
        PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener;
    }

    // Events

    /**
     * @name on_currency_soft_changed_listener
     * @param player_resource
     * @param delta
     * @param source
     * @desc Method that listens for when any soft currency changes. Once the FireworkFoundry upgrade becomes available, the tutorial is dismissed.
     */
    private void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source) {
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        // Currency changes are ignored unless the DustValley map is visible.
        if (screen == null || screen.VisibleKingdomType != KingdomType.DustValley) {
            return;
        }
        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
        BuildingBase.UpgradeInfo upgrade = franchise.get_upgrade_info();
        if (upgrade.IsValid) {
            dismiss();
        }
    }

    /**
     * @name on_building_upgraded_static_listener
     * @param building (BuildingBase)
     * @param upgrade_info (UpgradeInfo)
     * @desc Method that listens for when any building gets upgraded. Checks conditionally whether or not to show the tutorial.
     */
    private static void on_building_upgraded_static_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
        unsubscribe_and_show();
    }

    /**
     * @name on_tutorial_heartbeat_listener
     * @desc Method that listens for the heartbeat delegate. Checks conditionally whether or not to show the tutorial.
     */
    private static void on_tutorial_heartbeat_listener() {
        unsubscribe_and_show();
    }

    /**
     * @name unsubscribe_and_show
     * @desc Method that unsubscribes this event and shows the tutorial's popup.
     */
    private static void unsubscribe_and_show() {
        BuildingFranchise franchise0 = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
        // The level is checked only when the lookup returned a FireworkFoundry. With level 25 or
        // higher the step is skipped for good, with level 23 or lower it keeps waiting, and with
        // exactly 24 it is shown.
        if (franchise0.FranchiseType == FranchiseType.FireworkFoundry) {
            if (franchise0.Level > TARGET_LEVEL) {
                TutorialManager.skip<TutorialFranchise03>();
                return;
            } else if (franchise0.Level < TARGET_LEVEL) {
                return;
            }
        }

        // Both triggers are removed before showing, so the step cannot be shown twice.
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_static_listener;
        TutorialManager.show<TutorialFranchise03>();
    }
}
