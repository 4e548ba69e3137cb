/*
 * Toast that sends the player to the offer wall when their premium currency is low. Clicking the
 * toast, or letting its on-screen time run out, saves a dismissal date. is_relevant then hides the
 * toast until a cooldown has passed since that date, and uses a separate cooldown when a premium
 * currency purchase came after the last dismissal.
 */
using UnityEngine;
using System.Collections;
using System;

/*=========================================================================================*/
public class ToastOfferWall : ToastBase
{
    #region Unsave/Save
    /*---------------------------------------------------------------------------------------*/
    private const string SAVE_KEY_DATE_DISMISSED = "ToastOfferWall::DateDismissed";
    private DateTime DateDismissed
    {
        // A date that was never saved reads as default(DateTime), which makes the elapsed time
        // huge, so the cooldown check passes.
        get { return SaveSystem.get_date(SAVE_KEY_DATE_DISMISSED, default(DateTime)); }
        set { SaveSystem.set_date(SAVE_KEY_DATE_DISMISSED, value); }
    }
    #endregion

    /*---------------------------------------------------------------------------------------*/
    public override void on_click()
    {
        base.on_click();

        DateDismissed = Main.Date;
        MonoBehaviourSingleton<PopupManager>.Instance.web_redirect(UIManager.Toaster, WebRedirectDestination.OfferWall, WebRedirectSource.FreeCurrencyPremium);
    }

    /*---------------------------------------------------------------------------------------*/
    public override bool is_relevant()
    {
        // Hidden while the player still holds the trigger amount of premium currency.
        if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.CurrencyPremium,
            ABVariables.OFFER_WALL_TOAST_LOW_GEMS_TRIGGER.Value)) return false;
        if (MonoBehaviourSingleton<Player>.Instance.Level < ABVariables.OFFER_WALL_TOAST_MIN_LEVEL.Value) return false;

        ProductIAPCurrencyPremium last_product = MonoBehaviourSingleton<ProductManager>.Instance.get_last_product_purchased<ProductIAPCurrencyPremium>();

        // A purchase newer than the last dismissal selects the IAP cooldown; with no purchase, or
        // one made before the dismissal, the normal cooldown applies.
        double cooldown = last_product != null && last_product.LastPurchaseDate > DateDismissed ?
            ABVariables.OFFER_WALL_TOAST_COOLDOWN_IAP.Value : ABVariables.OFFER_WALL_TOAST_COOLDOWN.Value;

        // With a 3600-second cooldown and a dismissal 1800 seconds ago, the toast stays hidden for
        // another 1800 seconds.
        if ((Main.Date - DateDismissed).TotalSeconds < cooldown) return false;

        return true;
    }
    protected override int fetch_priority() { return ABVariables.TOAST_PRIORITY_OFFER_WALL.Value; }

    /*---------------------------------------------------------------------------------------*/
    protected override void on_show_tweens_finished()
    {
        base.on_show_tweens_finished();
        m_remaining_wait = ABVariables.OFFER_WALL_TOAST_TIME_ON.Value;
        StartCoroutine(waiting_coroutine());
    }
    protected override IEnumerator on_wait()
    {
        // The dismissal date is stamped only once no wait time is left, so timing out counts the
        // same as a dismissal.
        if (m_remaining_wait <= 0f) DateDismissed = Main.Date;

        yield break;
    }
}
