/*
 * Step shown after TutorialFranchiseTapHold00 that highlights the focused map socket and waits for
 * multi-upgrades. It sums the levels gained by upgrade events of any building while multi-upgrade
 * is active and dismisses at three; any popup shown also dismisses it. Update dismisses each frame
 * when the FireworkFoundry franchise's three-level upgrade info is invalid, or is a milestone
 * while TutorialMilestone01 is incomplete. register subscribes to dismissals only while this step
 * is incomplete.
 */
using UnityEngine;

public class TutorialFranchiseTapHold01 : TutorialInteractionHighlight
{
    //--------------------------------------------------------------//
    // Constants
    //--------------------------------------------------------------//
    private const int UPGRADE_COUNT = 3;
    
    //--------------------------------------------------------------//
    // Variables
    //--------------------------------------------------------------//
    private int m_counter;

    //--------------------------------------------------------------//
    // System methods
    //--------------------------------------------------------------//
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialFranchiseTapHold01>())
            return;

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void on_show_start()
    {
        base.on_show_start();

        // Needs FocusMapSocket to hold at least one entry; unsubscribe_and_show only checks that
        // it is non-null.
        TutorialManager.FocusMapSocket[0].toggle_widgets(true);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // unsubscribe
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
        // Both subscriptions from add_listeners are removed here.
        PopupBase.on_popup_show_event -= on_popup_show_listener;
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    protected override void add_listeners()
    {
        base.add_listeners();

        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        return TutorialManager.fetch_socket_transform(index);
    }

    private void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Upgrades made without multi-upgrade add nothing to the counter.
        if (!WidgetMapBuildingInfo.IsMultiUpgradeActive)
            return;

        // Example: events with counts 1 then 2 bring m_counter to 3, reaching UPGRADE_COUNT and
        // dismissing; counts 1 and 1 leave it at 2.
        m_counter += upgrade_info.Count;

        if (m_counter < UPGRADE_COUNT)
            return;

        dismiss();
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        // Any popup at all ends the step.
        dismiss();
    }

    //--------------------------------------------------------------//
    // Event methods
    //--------------------------------------------------------------//
    private void Update()
    {
        BuildingFranchise building_f = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
        BuildingBase.UpgradeInfo info = building_f.get_upgrade_info(UPGRADE_COUNT, false);

        // Dismisses when the queried three-level upgrade is not valid.
        if (!info.IsValid)
        {
            dismiss();
        }
        else if (info.IsMilestone && !TutorialManager.is_complete<TutorialMilestone01>())
        {
            // Also dismisses when that upgrade is a milestone and TutorialMilestone01 is not yet
            // complete.
            dismiss();
        }
    }

    //--------------------------------------------------------------//
    // Static Event methods
    //--------------------------------------------------------------//
    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialFranchiseTapHold00)
        {
            unsubscribe_and_show();
        }
    }

    //--------------------------------------------------------------//
    // Private methods
    //--------------------------------------------------------------//
    private static void unsubscribe_and_show()
    {
        // Returns before unsubscribing, so with no focus socket the listener stays and a later
        // TutorialFranchiseTapHold00 dismissal can retry.
        if (TutorialManager.FocusMapSocket == null)
            return;

        // unsubscribe
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // show
        TutorialManager.show<TutorialFranchiseTapHold01>();
    }
}
