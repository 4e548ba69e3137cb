/*
 * Presents the premium-currency subscription next to a regular gem bundle (Variant.Three), with
 * labels for the daily and total subscription amounts. IsDeclined is reset on every show and
 * becomes true only when the dismiss button is used.
 */
using UnityEngine;

public class PopupCurrencyPremiumSubscriptionOffer : PopupBase
{
  #region Members

  [SerializeField]
  private UILabel m_label_daily;

  [SerializeField]
  private UILabel m_label_description;

  [SerializeField]
  private WidgetProductIAP m_widget_product_subscription;

  [SerializeField]
  private WidgetProductIAP m_widget_product_default;

  #endregion

  #region Properties

  public bool IsDeclined
  {
    get;
    private set;
  }

  #endregion

  #region Public Functions

  /// <summary>
  /// Only this path marks the offer declined; other ways of closing leave IsDeclined false.
  /// </summary>
  public override void on_dismiss_click()
  {
    IsDeclined = true;
    base.on_dismiss_click();
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();

    IsDeclined = false;

    // Subscription Widget
    m_widget_product_subscription.populate(ProductManager.get_product(ProductIAPSubscription.Variant.CurrencyPremiumA));

    // Gem Bundle Widget
    m_widget_product_default.populate(ProductManager.get_product(ProductIAPCurrencyPremium.Variant.Three));

    // Daily
    UIHelper.set_loc(m_label_daily, "PHRASE_CURRENCY_PREMIUM_SUBSCRIPTION_DAILY", StringDefinitions.double_to_string(CurrencyPremiumSubscription.AmountPerDay));

    // Description
    UIHelper.set_loc(m_label_description, "DESCRIPTION_PRODUCT_CURRENCY_PREMIUM_SUBSCRIPTION", StringDefinitions.double_to_string(CurrencyPremiumSubscription.AmountTotal));
  }

  #endregion
}
