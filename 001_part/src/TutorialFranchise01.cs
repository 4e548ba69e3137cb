using UnityEngine;

/**
 * @class TutorialFranchise01
 */
public class TutorialFranchise01 : TutorialInteractionHighlight {
    // Events

    /**
     * @name register
     * @info Method that registers all the tutorial's events.
     */
    public static void register() {
        if (TutorialManager.is_complete<TutorialFranchise01>()) {
            return;
        }
        // This waits for TutorialHouseTap00 to be dismissed before it runs.
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    // Interactions

    /**
     * @name on_house_click
     * @desc Method executed when the user clicks on the house.
     */
    public void on_house_click() {
        ScreenMap screen = ScreenManager.get<ScreenMap>();
        if (screen == null) {
            return;
        }
        // The house socket in DustValley is clicked for the player, which acts as the house tap
        // step.
        WidgetMapSocket socket = screen.get_socket(BuildingType.House, KingdomType.DustValley);
        if (socket == null) {
            return;
        }
        socket.on_click();
    }

    /**
     * @name on_socket_click
     * @desc Method executed when the user clicks on the for sale icon.
     */
    public void on_socket_click() {
        // The for-sale click is forwarded only if a focus entry exists. The step is dismissed
        // either way, so the tutorial cannot get stuck.
        if (TutorialManager.FocusBuildingInfo.is_index_valid(0)) {
            TutorialManager.FocusBuildingInfo[0].on_for_sale_click();
        }
        dismiss();
    }

    // Overrides

    /**
     * @name on_show_start
     * @desc Method executed when the step is about to be shown.
     */
    protected override void on_show_start() {
        base.on_show_start();
        // The focused socket's widgets are turned on so the highlighted for-sale icon is visible.
        if (TutorialManager.FocusMapSocket.is_index_valid(0)) {
            TutorialManager.FocusMapSocket[0].toggle_widgets(true);
        }
    }

    /**
     * @name fetch_widget_transform
     * @return (Transform)
     * @desc Method that returns the correct transform to align the tutorial instance. Return 'null' to have the tutorial use the Main camera.
     */
    protected override Transform fetch_widget_transform(int index) {
        return TutorialManager.fetch_socket_transform(index);
    }

    // Events

    /**
     * @name on_tutorial_dismiss_listener
     * @param tutorial (TutorialBase)
     * @desc Method that listens for when a tutorial is dismissed. This tutorial, specifically, listens for when the House tutorial is complete - in order to show itself.
     */
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        if (tutorial is TutorialHouseTap00) {
            unsubscribe_and_show();
        }
    }

    /**
     * @name unsubscribe_and_show
     * @desc Method that unsubscribes the event and shows the tutorial.
     */
    private static void unsubscribe_and_show() {
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        // Old focus is cleared first so that index 0 refers to the franchise socket focused on the
        // next line.
        TutorialManager.clear_focus();
        TutorialManager.focus_on_socket<TutorialFranchise01>(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.Invalid, false);
        // If focusing found no building info, the step is not shown, but the listener has already
        // been removed, so it will not try again.
        if (!TutorialManager.FocusBuildingInfo.is_index_valid(0)) {
            return;
        }
        TutorialManager.show<TutorialFranchise01>();
    }
}
