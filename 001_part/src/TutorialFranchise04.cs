using UnityEngine;

/**
 * @class TutorialFranchise04
 */
public class TutorialFranchise04 : TutorialBase {
    // Components

    [SerializeField] protected GameObject m_interaction;

    // Events

    /**
     * @name register
     * @info Method that registers all the tutorial's events.
     */
    public static void register() {
        if (TutorialManager.is_complete<TutorialFranchise04>()) {
            return;
        }
        // This waits until the player can afford the PaydayPawn before showing the step.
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
            // Scrolling is locked so the panel, placed once in screen space, stays over the
            // PaydayPawn socket.
            screen.set_scrolling_enabled(false);
            m_interaction.transform.position = GameHelperTycoon.screen_position(screen.get_socket(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.PaydayPawn).transform);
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
     * @name on_currency_soft_changed_listener_static
     * @param player_resource
     * @param delta
     * @param source
     * @desc Method that listens for when any soft currency changes. If the soft currency reaches the requirement needed, the tutorial is shown.
     */
    private static void on_currency_soft_changed_listener_static(PlayerResource player_resource, double delta, PlayerResourceSource source) {
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen == null || screen.VisibleKingdomType != KingdomType.DustValley) {
            return;
        }
        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.PaydayPawn);
        BuildingBase.UpgradeInfo upgrade = franchise.get_upgrade_info();
        // This fires when the current soft currency covers the PaydayPawn cost. For example, with
        // 500 held and a cost of 500, the step is shown.
        if (player_resource.Amount >= upgrade.Cost.Amount) {
            unsubscribe_and_show();
        }
    }

    /**
     * @name on_currency_soft_changed_listener
     * @param player_resource
     * @param delta
     * @param source
     * @desc Method that listens for when any soft currency changes. If the franchise is already purchased, the tutorial is dismissed.
     */
    private void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source) {
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen == null || screen.VisibleKingdomType != KingdomType.DustValley) {
            return;
        }
        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.PaydayPawn);
        // Purchases made without a purchase event reaching this step are still caught on the next
        // currency change.
        if (franchise.IsPurchased) {
            dismiss();
        }
    }

    /**
     * @name on_building_purchase_listener
     * @param building
     * @param upgrade_info
     * @desc Method that listens for when any building gets purchased. If the franchise gets purchased, dismiss it.
     */
    private void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
        BuildingFranchise franchise = building as BuildingFranchise;
        if (franchise != null && franchise.FranchiseType == FranchiseType.PaydayPawn) {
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
     * @desc Method that conditionally shows this popup. Also checks for TutorialMilestone01.
     */
    private static void unsubscribe_and_show() {
        // Both guards return before unsubscribing, so a blocked attempt is retried on the next
        // currency change.
        if (!TutorialManager.is_complete<TutorialMilestone01>()) {
            return;
        }
        if (TutorialManager.is_ui_busy()) {
            return;
        }
        PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener_static;
        // If the SlurpeeMart, the next franchise, is already owned, this step is marked skipped
        // instead of shown.
        BuildingFranchise building = BuildingManager.get_franchise(FranchiseType.SlurpeeMart);
        if (building.IsPurchased) {
            TutorialManager.skip<TutorialFranchise04>();
            return;
        }
        TutorialManager.show<TutorialFranchise04>();
    }
}
