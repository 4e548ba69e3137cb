/*
 * Sells gold empire currency. fetch_products loads the currency products and picks a pack at price
 * tier Zero, publishing its variant (Invalid if none) through the static ProductVariant. When a
 * purchase event arrives while showing, a coroutine pauses the currency widget and plays flyoffs
 * from the bought product's widget with input off. It then refreshes the product widgets.
 */
using UnityEngine;
using System.Collections;

public class PopupCurrencyGoldEmpireOffer : PopupProducts
{
  #region Properties

  /// <summary>
  /// Static and overwritten by every fetch_products call, so it reflects the most recently chosen
  /// pack.
  /// </summary>
  public static ProductIAPCurrencyPremium.Variant ProductVariant
  {
    get;
    private set;
  }

  public WidgetPlayerResource WidgetCurrencyGoldEmpire
  {
    get { return m_widget_currency_gold_empire; }
  }

  #endregion

  #region Members

  [SerializeField]
  private WidgetPlayerResource m_widget_currency_gold_empire;

  [SerializeField]
  private WidgetProductIAP m_widget_product_pack;

  private ProductIAPCurrencyPremium m_product_pack;

  #endregion

  #region Protected Functions

  protected override void add_listeners()
  {
    base.add_listeners();
    ProductBase.on_product_purchased_event += on_purchased_listener;
  }

  protected override void on_show_start()
  {
    base.on_show_start();
    m_widget_product_pack.populate(m_product_pack);
  }

  protected override void fetch_products()
  {
    m_products = ProductManager.get_products(PlayerResourceType.CurrencyGoldEmpire);

    // The pack is taken from the Zero price tier.
    PriceTier price_tier = ProductManager.get_price_tier(ProductTier.Zero);
    m_product_pack = ProductManager.get_product_gold_empire(price_tier);
    ProductVariant = m_product_pack != null ? m_product_pack.ProductVariant : ProductIAPCurrencyPremium.Variant.Invalid;
  }

  protected override void refresh_widgets_product()
  {
    base.refresh_widgets_product();

    // The pack is only refreshed when one was found.
    if (m_product_pack != null)
    {
      m_product_pack.refresh();
      m_widget_product_pack.refresh();
    }
  }

  #endregion

  #region Listeners

  private void on_purchased_listener(ProductBase product, ProductSource source)
  {
    if (!IsShowing) return;

    // Run as a coroutine so it can wait out the flyoffs.
    StartCoroutine(on_purchased_coroutine(product));
  }

  private IEnumerator on_purchased_coroutine(ProductBase product)
  {
    // Purchases of any other product type are ignored.
    if (!(product is ProductCurrencyGoldEmpire)) yield break; // Invalid Product

    ProductCurrencyGoldEmpire product_currency_gold_empire = product as ProductCurrencyGoldEmpire;
    WidgetProductBase widget_product = fetch_widget(product_currency_gold_empire);
    if (widget_product == null) yield break; // Invalid Product Widget

    // Update Currency
    m_widget_currency_gold_empire.pause(-1.0f);

    // Show Flyoff
    disable_input(this);
    // The flyoff call returns its duration; input stays disabled for exactly that long.
    float flyoff_duration = FlyoffManager.show_player_resource_flyoffs(this, product_currency_gold_empire.Delta, 1.0f, widget_product.TransformWidgetAttach);
    yield return new WaitForSeconds(flyoff_duration);
    enable_input(this);

    // Product widgets are refreshed only after the flyoffs finish.
    refresh_widgets_product();
  }

  #endregion
}
