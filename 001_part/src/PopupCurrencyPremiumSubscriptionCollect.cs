/*
 * Shows the premium-currency subscription status and, when CurrencyPremiumSubscription.CanCollect
 * allows, claims the daily amount with currency and VIP flyoffs. A timer counts down to midnight
 * while a progress bar shows the fraction of the day left. When the timer completes, refresh runs
 * again, so a new day's reward is collected while the popup stays open. A successful purchase of
 * this same subscription offer refreshes and shows an extended message.
 */
using UnityEngine;
using System;

public class PopupCurrencyPremiumSubscriptionCollect : PopupBase
{
  #region Members

  [SerializeField]
  private GameObject m_display_expired;

  [SerializeField]
  private GameObject m_display_timer;

  [SerializeField]
  private UILabel m_label_currency_premium;

  [SerializeField]
  private UILabel m_label_days_remaining;

  [SerializeField]
  private UILabel m_label_renew;

  [SerializeField]
  private UILabel m_label_vip;

  [SerializeField]
  private UISprite m_progress_bar;

  [SerializeField]
  private Transform m_flyoff_origin_currency_premium;

  [SerializeField]
  private Transform m_flyoff_origin_vip;

  [SerializeField]
  private WidgetProductIAP m_widget_product_subscription;

  private ProductIAPSubscription m_product;

  #endregion

  #region Properties

  /// <summary>
  /// The source stored with a pending request; used as the show source, then reset to Untracked.
  /// </summary>
  public static UIShowSource PendingSource { get; set; }

  public static bool IsPending { get; set; }

  #endregion

  #region Static Functions

  public static bool show_if_pending(UIShowSource source)
  {
    if (!IsPending) return false;

    PopupManager.show<PopupCurrencyPremiumSubscriptionCollect>(PendingSource);

    PendingSource = UIShowSource.Untracked;
    IsPending = false;
    return true;
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();

    // Fetched on every show; the purchase listener compares incoming offers against it.
    m_product = ProductManager.get_product(ProductIAPSubscription.Variant.CurrencyPremiumA);
    m_widget_product_subscription.populate(m_product);

    refresh();
  }

  protected override void add_listeners()
  {
    base.add_listeners();
    IAPHelper.on_purchase_successful_event += on_purchase_successful_listener;
  }

  protected override void fetch_seconds()
  {
    m_seconds = Main.SecondsUntilMidnight;
  }

  protected override void on_timer_changed()
  {
    base.on_timer_changed();
    // Fraction of the day left, for example 21600 seconds before midnight gives 21600 / 86400 =
    // 0.25.
    m_progress_bar.fillAmount = (float) (Main.SecondsUntilMidnight / 86400d);
  }

  protected override void on_timer_complete()
  {
    base.on_timer_complete();
    refresh();
  }

  #endregion

  #region Privatee Functions

  /// <summary>
  /// Updates the labels and displays and restarts the timer every time; the claim and flyoffs
  /// happen only when something is collectable.
  /// </summary>
  private void refresh()
  {
    double daily_amount = CurrencyPremiumSubscription.AmountPerDay;

    UIHelper.set_loc(m_label_days_remaining, "PHRASE_DAYS_REMAINING", CurrencyPremiumSubscription.DaysRemaining.ToString("N0"));
    UIHelper.set_loc(m_label_renew, "DESCRIPTION_PRODUCT_CURRENCY_PREMIUM_SUBSCRIPTION_RENEW", StringDefinitions.build_string(PlayerResourceType.CurrencyPremium, daily_amount));
    NGUITools.SetActive(m_display_timer, CurrencyPremiumSubscription.DaysRemaining > 0);
    // The expired display is the inverse of the timer display's own state, set just above.
    NGUITools.SetActive(m_display_expired, !m_display_timer.activeSelf);
    start_timer();

    // If there is nothing to update, neglect the display and flyoffs
    if (!CurrencyPremiumSubscription.CanCollect)
    {
      NGUITools.SetActive(m_label_currency_premium, false);
      NGUITools.SetActive(m_label_vip, false);
      return;
    }

    NGUITools.SetActive(m_label_currency_premium, true);
    NGUITools.SetActive(m_label_vip, true);

    // daily_amount was read before collect, so the labels and flyoffs use the amount being
    // claimed.
    UIHelper.set_loc(m_label_currency_premium, "DESCRIPTION_YOU_GOT", StringDefinitions.build_string(PlayerResourceType.CurrencyPremium, daily_amount));
    UIHelper.set_value(m_label_vip, PlayerResourceType.VIP, daily_amount, 1);

    // Claim
    CurrencyPremiumSubscription.collect();

    // Flyoff
    disable_input(this);
    // Flyoffs start once the show tweens have played, with VIP half a second later; input returns
    // after whichever flyoff runs longer.
    float stagger_cycle = UIHelper.get_duration(m_show_tweens);
    float duration = FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.CurrencyPremium, daily_amount, stagger_cycle, m_flyoff_origin_currency_premium, false);
    duration = Math.Max(duration, FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.VIP, daily_amount, stagger_cycle + 0.5f, m_flyoff_origin_vip, false));
    enable_input(this, duration);
  }

  #endregion

  #region Listeners

  private void on_purchase_successful_listener(IAPOffer offer)
  {
    // Without the product, its offer or the incoming offer, an error is logged and nothing is
    // updated.
    if (m_product == null || m_product.Offer == null || offer == null)
    {
      Debug.LogError("Something is wrong. Missing a member");
      return;
    }

    if (offer.OfferID != m_product.Offer.OfferID)
      return;

    refresh();

    // Forced visible after refresh, even if refresh hid it because nothing was collectable, then
    // given the extended message.
    NGUITools.SetActive(m_label_currency_premium, true);
    UIHelper.set_loc(m_label_currency_premium, "DESCRIPTION_SUBSCRIPTION_EXTENDED");
  }

  #endregion
}
