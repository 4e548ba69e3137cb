/*
 * Shows this step to point the player at the ArchBurger franchise socket in DustValley once they
 * can afford it. The static listener attached by register watches soft-currency changes. While the
 * DustValley map is visible and the amount covers the franchise's upgrade cost, it calls
 * unsubscribe_and_show, which waits for TutorialFranchise05 and a free UI and then shows or skips
 * this step. While shown, the instance locks map scrolling, places the interaction object over the
 * socket, and listens for purchases, currency changes, popups and screens. on_dismiss_start
 * removes those listeners and turns scrolling back on.
 */
using UnityEngine;

public class TutorialFranchise06 : TutorialBase
{
    [SerializeField]
    protected GameObject m_interaction;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialFranchise06>())
        {
            return;
        }

        // The listener is attached only while this step is incomplete, and it stays until
        // unsubscribe_and_show gets past its early returns, so the check repeats on every currency
        // change until then.
        PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener_static;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map != null)
        {
            screen_map.set_scrolling_enabled(false);
            // Converts the socket's transform to a screen position so the marker sits over the
            // ArchBurger socket.
            m_interaction.transform.position = GameHelperTycoon.screen_position(screen_map.get_socket(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.ArchBurger).transform);
        }

        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
        PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map != null)
        {
            screen_map.set_scrolling_enabled(true);
        }

        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
        PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        PopupBase.on_popup_show_event -= on_popup_show_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    static void on_currency_soft_changed_listener_static(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null || screen_map.VisibleKingdomType != KingdomType.DustValley)
        {
            return;
        }

        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.ArchBurger);
        BuildingBase.UpgradeInfo upgrade_info = franchise.get_upgrade_info();
        // Compares the current amount, not the delta, so an amount of 500 against a cost of 400
        // triggers even when the last change was only 1.
        if (player_resource.Amount >= upgrade_info.Cost.Amount)
        {
            unsubscribe_and_show();
        }
    }

    void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null || screen_map.VisibleKingdomType != KingdomType.DustValley)
        {
            return;
        }

        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.ArchBurger);
        // Ends the step once the franchise is owned, including purchases noticed only through the
        // currency change they cause.
        if (franchise.IsPurchased)
        {
            dismiss();
        }
    }

    void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        BuildingFranchise franchise = building as BuildingFranchise;
        if (franchise != null && franchise.FranchiseType == FranchiseType.ArchBurger)
        {
            dismiss();
        }
    }

    void on_popup_dismiss_listener(PopupBase popup)
    {
        refresh();
    }

    void on_popup_show_listener(PopupBase popup)
    {
        refresh();
    }

    void on_screen_show_listener(ScreenBase screen)
    {
        refresh();
    }

    void refresh()
    {
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();

        // Hides the marker while any popup is active or the map shows another kingdom, and shows
        // it otherwise; it is re-evaluated on every popup show, popup dismiss and screen show.
        m_interaction.SetActive(!PopupManager.is_any_active(false) && screen_map != null && screen_map.VisibleKingdomType == KingdomType.DustValley);
    }

    static void unsubscribe_and_show()
    {
        if (!TutorialManager.is_complete<TutorialFranchise05>())
        {
            return;
        }

        if (TutorialManager.is_ui_busy(false, false))
        {
            return;
        }

        // Unsubscribes only after both gates pass, so an early return leaves the listener in place
        // for the next currency change.
        PlayerResource.on_currency_soft_changed_event -= on_currency_soft_changed_listener_static;

        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.ArchBurger);
        if (franchise.IsPurchased)
        {
            // An already bought franchise leaves nothing to point at, so the step is marked
            // skipped instead of shown.
            TutorialManager.skip<TutorialFranchise06>();
            return;
        }

        TutorialManager.show<TutorialFranchise06>();
    }
}
