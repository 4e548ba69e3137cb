/*
 * A timed effect tied to a shop product. It saves which product variant it belongs to and, each
 * time time is added or set, starts a coroutine again. When the remaining time runs out, the
 * coroutine raises on_timed_effect_shop_expired_event with that product.
 */
using System;
using System.Collections;
using UnityEngine;


public class TimedEffectShop :
  TimedEffect {
  private const string SAVE_KEY_PRODUCT_NAME = "ProductVariant";

  private const string COROUTINE_KEY_EXPIRATION = "::ExpirationCoroutine";

  private string m_save_key_product_variant;


  public TimedEffectShop(string save_key_prefix, double multiplier, ProductShop product) 
    : base(save_key_prefix, multiplier) {
    // The variant is saved under the prefix followed by "ProductVariant", and the same string
    // serves as the coroutine key in add_time and set_time.
    m_save_key_product_variant = save_key_prefix + SAVE_KEY_PRODUCT_NAME;

    ProductName = product.ProductVariant;
    Product = ProductManager.get_product(product.ProductVariant);
    }


  public static event Action<ProductShop> on_timed_effect_shop_expired_event;


  public ProductShop Product {
    get; private set;
    }

  public ProductShop.ProductVariantShop ProductName {
    get { return SaveSystem.get_enum<ProductShop.ProductVariantShop>(m_save_key_product_variant, ProductShop.ProductVariantShop.Invalid); }
    set { SaveSystem.set_enum<ProductShop.ProductVariantShop>(m_save_key_product_variant, value); }
    }

  public override void add_time(double seconds) {
    base.add_time(seconds);

    // Starting the coroutine again after each change means the wait is based on the updated
    // SecondsRemaining.
    CoroutineManager.Instance.start_coroutine_unique(this, m_save_key_product_variant, expiration_coroutine());
    }

  public override void set_time(double seconds) {
    base.set_time(seconds);

    CoroutineManager.Instance.start_coroutine_unique(this, m_save_key_product_variant, expiration_coroutine());
    }


  private IEnumerator expiration_coroutine() {
    // SecondsRemaining is read once, when the wait begins, and converted to float for
    // WaitForSeconds.
    yield return new WaitForSeconds((float)SecondsRemaining);

    // The event is raised only when it has at least one subscriber.
    if (TimedEffectShop.on_timed_effect_shop_expired_event != null) {
      TimedEffectShop.on_timed_effect_shop_expired_event(Product);
      }
    }
  }
