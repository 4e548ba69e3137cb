/*
 * Toast that offers the premium subscription while none is running, reappearing only after a
 * persisted cooldown. Each show starts a fresh TIME_ON countdown, whose end, like a click, records
 * the dismissal time. Base dismiss clears the countdown, so an interrupted showing is not resumed.
 */
using System.Collections;

using UnityEngine;
using System.Collections.Generic;

public class ToastCurrencyPremiumSubscriptionOffer : ToastBase
{
    private const string SAVE_KEY_TIME_DISMISSED = "ToastCurrencyPremiumSubscriptionOffer::TimeDismissed";

    private double TimeDismissed
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click()
    {
        base.on_click();
        TimeDismissed = Main.CurrentTime;

        PopupManager.show<PopupCurrencyPremiumSubscriptionOffer>
            (UIShowSource.ToastCurrencyPremiumSubscriptionOffer);
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant())
        {
            return false;
        }

        if (!CurrencyPremiumSubscription.IsAvailable)
        {
            return false;
        }

        // Any remaining subscription time hides the offer.
        if (CurrencyPremiumSubscription.SecondsRemaining > 0)
        {
            return false;
        }

        if (m_remaining_wait > 0)
        {
            return true;
        }

        // With no saved time the default 0 is used, so the cooldown counts from a Main.CurrentTime
        // of zero.
        return Main.CurrentTime - TimeDismissed >= ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_TOAST_TIME_OFF.Value;
    }

    protected override int fetch_priority()
    {
        return ABVariables.TOAST_PRIORITY_CURRENCY_PREMIUM_SUBSCRIPTION.Value;
    }

    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();

        // Always resets to the full display time, even if an earlier countdown was cut short.
        m_remaining_wait = ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_TOAST_TIME_ON.Value;

        StartCoroutine
            (waiting_coroutine());
    }

    protected override IEnumerator on_wait()
    {
        if (m_remaining_wait <= 0)
        {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }
}
