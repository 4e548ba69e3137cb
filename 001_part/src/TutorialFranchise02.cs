using UnityEngine;

/**
 * @class TutorialFranchise02
 */
public class TutorialFranchise02 : TutorialBase {
    /// <summary>
    /// The FireworkFoundry must reach at least this level, 10, to finish the step.
    /// </summary>
    private const int TARGET_LEVEL = 10;

    // Components

    [SerializeField] protected GameObject m_display_upgrade;
    [SerializeField] protected GameObject m_interaction;

    // Events

    /**
     * @name register
     * @info Method that registers all the tutorial's events.
     */
    public static void register() {
        if (TutorialManager.is_complete<TutorialFranchise02>()) {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    // Overrides

    /**
     * @name on_show_start
     * @desc Method executed when the step is about to be shown.
     */
    protected override void on_show_start() {
        base.on_show_start();

        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen != null) {
            // Scrolling is locked so the interaction panel, which is placed once in screen space,
            // stays over the FireworkFoundry socket.
            screen.set_scrolling_enabled(false);
            m_interaction.transform.position = GameHelperTycoon.screen_position(screen.get_socket(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.FireworkFoundry).transform);
        }
        // These subscriptions are removed again in on_dismiss_start, which keeps the pairs
        // balanced.
        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    /**
     * @name on_dismiss_start
     * @desc Method executed when the step is about to be dismissed.
     */
    protected override void on_dismiss_start() {
        base.on_dismiss_start();

        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen != null) {
            // Scrolling is turned back on here because on_show_start turned it off.
            screen.set_scrolling_enabled(true);
            BuildingHouse house = BuildingManager.get_house(KingdomType.DustValley);
            WidgetMapSocket socket = screen.get_socket(house);
            // The tap indicator on the DustValley house is removed here. This assumes get_socket
            // finds a socket for that house.
            socket.remove_tap_indicator();
        }
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        PopupBase.on_popup_show_event -= on_popup_show_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    // Events

    /**
     * @name on_building_upgraded_listener
     * @param building (BuildingBase)
     * @param upgrade_info (UpgradeInfo)
     * @desc Method that listens for when any building has been upgraded.
     */
    private void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
        BuildingFranchise franchise = building as BuildingFranchise;
        // Upgrades of other buildings are ignored. Upgrading the FireworkFoundry to level 9 keeps
        // the step open, and level 10 or higher closes it.
        if (franchise != null && franchise.FranchiseType == FranchiseType.FireworkFoundry && franchise.Level >= TARGET_LEVEL) {
            dismiss();
        }
    }

    /**
     * @name on_popup_dismiss_listener
     * @param popup (PopupBase)
     * @desc Method triggered when the popup has fully dismissed.
     */
    private void on_popup_dismiss_listener(PopupBase popup) {
        refresh();
    }

    /**
     * @name on_popup_show_listener
     * @param popup (PopupBase)
     * @desc Method triggered when the popup has fully shown.
     */
    private void on_popup_show_listener(PopupBase popup) {
        refresh();
    }

    /**
     * @name on_screen_show_listener
     * @param screen (ScreenBase)
     * @desc Method that listens for when a screen gets shown into view.
     */
    private void on_screen_show_listener(ScreenBase screen) {
        refresh();
    }

    /**
     * @name refresh
     * @desc Method that conditionally toggles the interaction panel.
     */
    private void refresh() {
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        // The panel shows only when no popup is open and the map shows DustValley. Otherwise it
        // would cover popups or point at a socket of another kingdom.
        m_interaction.SetActive(!PopupManager.is_any_active() && screen_map != null && screen_map.VisibleKingdomType == KingdomType.DustValley);
    }

    // Events

    /**
     * @name on_tutorial_dismiss_listener
     * @param tutorial (TutorialBase)
     * @desc Method that listens for when a tutorial is dismissed. This tutorial, specifically, listens for when TutorialFranchise01 is complete - in order to show itself.
     */
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        if (tutorial is TutorialFranchise01) {
            unsubscribe_and_show();
        }
    }

    /**
     * @name unsubscribe_and_show
     * @desc Method that unsubscribes the event and shows the tutorial.
     */
    private static void unsubscribe_and_show() {
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialFranchise02>();
    }
}
