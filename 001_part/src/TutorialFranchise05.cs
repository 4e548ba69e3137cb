using UnityEngine;

/**
 * @class TutorialFranchise05
 */
public class TutorialFranchise05 : TutorialBase {
    /// <summary>
    /// The PaydayPawn must reach this level, 10, before the SlurpeeMart step appears.
    /// </summary>
    private const int FRANCHISE_LEVEL_PREREQUISITE = 10;

    // Components

    [SerializeField] protected GameObject m_interaction;

    // Events

    /**
     * @name register
     * @info Method that registers all the tutorial's events.
     */
    public static void register() {
        if (TutorialManager.is_complete<TutorialFranchise05>()) {
            return;
        }
        // The purchase listener allows the step to be skipped even if it was never shown.
        BuildingBase.on_building_purchase_event += on_building_purchase_static_listener;
        PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener_static;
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
            screen.set_scrolling_enabled(false);
            m_interaction.transform.position = GameHelperTycoon.screen_position(screen.get_socket(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.SlurpeeMart).transform);
        }
        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
        PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener;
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
            screen.set_scrolling_enabled(true);
        }
        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
        PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        PopupBase.on_popup_show_event -= on_popup_show_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    // Events

    /**
     * @name on_building_purchase_static_listener
     * @param building (BuildingBase)
     * @param upgrade_info (UpgradeInfo)
     * @desc Method that listens for any building purchased event. If the SlurpeeMart is already purchased, then dismiss and skip.
     */
    private static void on_building_purchase_static_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
        BuildingFranchise franchise = building as BuildingFranchise;
        if (franchise != null && franchise.FranchiseType == FranchiseType.SlurpeeMart) {
            // Both static listeners are removed together, so no other path can show the step after
            // it is skipped.
            BuildingBase.on_building_purchase_event -= on_building_purchase_static_listener;
            PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener_static;
            TutorialManager.skip<TutorialFranchise05>();
        }
    }

    /**
     * @name on_currency_soft_changed_listener_static
     * @param player_resource (PlayerResource)
     * @param delta (double)
     * @param source (PlayerResourceSource)
     * @desc Method that listens for when any soft currency changes. If the soft currency reaches the requirement needed, the tutorial is shown.
     */
    private static void on_currency_soft_changed_listener_static(PlayerResource player_resource, double delta, PlayerResourceSource source) {
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen == null || screen.VisibleKingdomType != KingdomType.DustValley) {
            return;
        }
        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.SlurpeeMart);
        BuildingBase.UpgradeInfo upgrade = franchise.get_upgrade_info();
        // This fires when the current soft currency covers the SlurpeeMart cost.
        if (player_resource.Amount >= upgrade.Cost.Amount) {
            unsubscribe_and_show();
        }
    }

    /**
     * @name on_currency_soft_changed_listener
     * @param player_resource
     * @param delta
     * @param source
     * @desc Method that listens for when any soft currency changes. If the SlurpeeMart is already purchased, the tutorial is dismissed.
     */
    private void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source) {
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen == null || screen.VisibleKingdomType != KingdomType.DustValley) {
            return;
        }
        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.SlurpeeMart);
        if (franchise.IsPurchased) {
            dismiss();
        }
    }

    /**
     * @name on_building_purchase_listener
     * @param building (BuildingBase)
     * @param upgrade_info (UpgradeInfo)
     * @desc Method that listens for when any building gets purchased. If the SlurpeeMart gets purchased, dismiss this step.
     */
    private void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
        BuildingFranchise franchise = building as BuildingFranchise;
        if (franchise != null && franchise.FranchiseType == FranchiseType.SlurpeeMart) {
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
        // The panel shows only when no popup is open and the map shows DustValley.
        m_interaction.SetActive(!PopupManager.is_any_active() && screen_map != null && screen_map.VisibleKingdomType == KingdomType.DustValley);
    }

    /**
     * @name unsubscribe_and_show
     * @desc Method that conditionally shows this popup. Also checks for TutorialFranchise04 and the PaydayPawn level.
     */
    private static void unsubscribe_and_show() {
        // The step is gated on TutorialFranchise04 being complete and the UI being free. In both
        // cases it returns while still subscribed, so it is tried again later.
        if (!TutorialManager.is_complete<TutorialFranchise04>()) {
            return;
        }
        if (TutorialManager.is_ui_busy()) {
            return;
        }
        BuildingFranchise building = BuildingManager.get_franchise(FranchiseType.SlurpeeMart);
        // If the SlurpeeMart was bought early, the listeners are removed and the step is skipped.
        if (building.IsPurchased) {
            BuildingBase.on_building_purchase_event -= on_building_purchase_static_listener;
            PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener_static;
            TutorialManager.skip<TutorialFranchise05>();
            return;
        }
        building = BuildingManager.get_franchise(FranchiseType.PaydayPawn);
        // If the PaydayPawn is below level 10, for example at level 9, this keeps waiting with
        // both listeners still attached.
        if (building.Level < FRANCHISE_LEVEL_PREREQUISITE) {
            return;
        }
        BuildingBase.on_building_purchase_event -= on_building_purchase_static_listener;
        PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener_static;
        TutorialManager.show<TutorialFranchise05>();
    }
}
