/*
 * A product that grants a serialized player-resource amount (Delta) when bought, with a Variant
 * that EnumCache maps to its name.
 */
using UnityEngine;

public abstract class ProductStandardPlayerResource :
  ProductStandard {
  protected ProductStandardPlayerResource() {
    }

  [SerializeField] private PlayerResourceDelta m_amount;
  [SerializeField] private ProductStandardPlayerResource.Variant m_variant = ProductStandardPlayerResource.Variant.Invalid;

  public PlayerResourceDelta Delta {
    get { return m_amount; }
    protected set { m_amount = value; }
    }

  public ProductStandardPlayerResource.Variant ProductVariant {
    get { return m_variant; }
    }

  public override void editor_validate() {
    string str = EnumCache.PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT[m_variant];
    }

  public override void finalize_purchase(
      ProductSource source,
      bool is_gift = false,
      bool is_video_purchase = false
  ) {
    if (!finalize_purchase_price(source, is_gift, is_video_purchase)) {
      return;
      }

    // A gift still passes the price step, but Delta is not added here; the base purchase step runs
    // either way.
    if (!is_gift) {
      PlayerResourceManager.add_amount(Delta, transpose_source(source));
      }

    // is_video_purchase is not passed on, so the base call gets its default value.
    base.finalize_purchase(source, is_gift);
    }

  public override string get_variant() {
    return EnumCache.PRODUCT_STANDARD_PLAYER_RESOURCE_VARIANT[ProductVariant];
    }

  /// <summary>
  /// Invalid is -1 and the first real member is 1, so the members after it count up from there:
  /// GoldEmpirePremiumOne is 2 and GoldEmpirePremiumTwo is 3.
  /// </summary>
  public enum Variant {
    Invalid = -1,
    GoldEmpireSoft = 1,
    GoldEmpirePremiumOne,
    GoldEmpirePremiumTwo
    }
  }
