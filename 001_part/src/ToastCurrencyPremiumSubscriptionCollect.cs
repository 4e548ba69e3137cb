/*
 * Toast that opens the premium-subscription collect popup on click and counts as relevant only
 * when it is not tutorial-locked and CurrencyPremiumSubscription.CanCollect is true.
 */
using UnityEngine;


public class ToastCurrencyPremiumSubscriptionCollect : ToastBase
{
    public override void on_click()
    {
        base.on_click();

        PopupManager.show<PopupCurrencyPremiumSubscriptionCollect>
            (UIShowSource.ToastCurrencyPremiumSubscriptionCollect);
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant())
        {
            return false;
        }

        if (!CurrencyPremiumSubscription.CanCollect)
        {
            return false;
        }

        return true;
    }
}
