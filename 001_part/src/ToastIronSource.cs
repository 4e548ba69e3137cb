/*
 * Advertises an offer wall to connected players at level 7 or above while the wall is enabled. A
 * tap either starts its first tutorial or redirects through UIManager.incent_redirect. The
 * dismissal is kept as a saved DateTime compared with Main.Date, and the cooldown grows from 600
 * to 604800 seconds when a premium currency purchase is newer than the last dismissal. The date is
 * also stamped when the 60-second on-time runs out.
 */
using System.Collections;
using System;

public class ToastIronSource : ToastBase {
    private const string SAVE_KEY_DATE_DISMISSED = "ToastIronSource::DateDismissed";

    private const double TOAST_COOLDOWN = 600.0;
    private const double TOAST_COOLDOWN_IAP = 604800.0;
    private const float TOAST_TIME_ON = 60f;

    private DateTime DateDismissed {
        // GameHelperTycoon.DEFAULT_DATE comes back when nothing is saved and acts as the
        // never-dismissed marker.
        get { return SaveSystem.get_date(SAVE_KEY_DATE_DISMISSED, GameHelperTycoon.DEFAULT_DATE); }
        set { SaveSystem.set_date(SAVE_KEY_DATE_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        DateDismissed = Main.Date;

        // While the flag is on and the tutorial is incomplete, the tutorial replaces the redirect
        // for this tap.
        if (ABVariables.IRON_SOURCE_OFFER_WALL_TUTORIAL_01.Value && !TutorialManager.is_complete<TutorialIronSource01>()) {
            TutorialManager.show<TutorialIronSource01>();
            return;
        }

        UIManager.incent_redirect(UIManager.Toaster, IncentType.IronSource);
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (!ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value) {
            return false;
        }

        if (!NetworkStateManager.isConnected) {
            return false;
        }

        if (PlayerManager.Level < 7) {
            return false;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        // On the first check with no saved date, the date is stamped and the toast stays hidden,
        // so it first appears at least 600 seconds later.
        if (DateDismissed == GameHelperTycoon.DEFAULT_DATE) {
            DateDismissed = Main.Date;
            return false;
        }

        ProductIAPCurrencyPremium product_last = ProductManager.get_last_product_purchased<ProductIAPCurrencyPremium>();
        // Example: dismissed at noon with a premium pack bought at 12:05, the purchase is newer,
        // so the toast waits 604800 seconds instead of 600.
        double cooldown = product_last != null && product_last.LastPurchaseDate > DateDismissed ? TOAST_COOLDOWN_IAP : TOAST_COOLDOWN;

        return (Main.Date - DateDismissed).TotalSeconds >= cooldown;
    }

    protected override int fetch_priority() {
        return ABVariables.TOAST_PRIORITY_IRON_SOURCE.Value;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        m_remaining_wait = TOAST_TIME_ON;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        if (m_remaining_wait <= 0f) {
            DateDismissed = Main.Date;
        }

        yield break;
    }
}
