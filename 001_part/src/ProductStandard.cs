/*
 * Base for products with a serialized normal price and sale price, plus a helper that subclasses
 * call to charge that price before they grant anything.
 */
using UnityEngine;

public abstract class ProductStandard :
  ProductBase {
  protected ProductStandard() {
    }

  [SerializeField] protected PlayerResourceDelta m_price;
  [SerializeField] protected PlayerResourceDelta m_price_sale;

  public virtual bool IsAffectedByAdvisorPerk {
    get;
    protected set;
    }

  public virtual PlayerResourceDelta Price {
    // The sale price is used only while IsOnSale is true and m_price_sale is valid; in every other
    // case the normal price applies.
    get { return IsOnSale && m_price_sale.IsValid ? m_price_sale : m_price; }
    }

  public virtual PlayerResourceDelta PriceDefault {
    get { return m_price; }
    }

  public virtual PlayerResourceDelta PriceSale {
    get { return m_price_sale; }
    }


  /// <summary>
  /// Gifts and video purchases return true without charging anything. Any other purchase returns
  /// true only if PlayerResourceManager removes Price, with the source translated by
  /// transpose_source.
  /// </summary>
  protected bool finalize_purchase_price(
      ProductSource source,
      bool is_gift,
      bool is_video_purchase = false
  ) {
    if (is_gift) {
      return true;
      }

    if (is_video_purchase) {
      return true;
      }

    if (PlayerResourceManager.remove_amount(Price, transpose_source(source))) {
      return true;
      }

    return false;
    }

  public override void editor_validate() {
    }
  }
