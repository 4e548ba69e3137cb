/*
 * A shop product that, once bought, multiplies tap effects for the active lineage for a set time.
 * setup builds one TimedEffectShop per lineage, stores it in m_timed_effects and registers it with
 * TapManager, so each lineage keeps its own saved timer. finalize_purchase charges the price,
 * extends the active lineage's timer by m_duration, registers that effect again, then passes
 * control to the base class. setup has to run before any purchase, because finalize_purchase reads
 * the dictionary without checking for the key.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProductShopTimedTapMultiplier :
  ProductShop {
  [SerializeField] private double m_amount;
  [SerializeField] private double m_duration;

  private Dictionary<LineageType, TimedEffectShop> m_timed_effects = new Dictionary<LineageType, TimedEffectShop>();


  public override double Amount {
    get { return m_amount; }
    }


  public override string ConfirmDescription00 {
    get {
      return Localization.Format(
        StringDefinitions.build_key(
          "DESCRIPTION_CONFIRM_PURCHASE_TIMED_TAP_MULTIPLIER_00",
          KingdomManager.ActiveLineage
        ),
        m_amount,
        StringDefinitions.build_string(Price, put_colon: true)
      );
      }
    }


  public override string ConfirmDescription01 {
    get {
      return Localization.Format(
        StringDefinitions.build_key(
          "DESCRIPTION_CONFIRM_PURCHASE_TIMED_TAP_MULTIPLIER_01",
          KingdomManager.ActiveLineage
        ),
        StringDefinitions.build_timer(m_duration),
        m_amount,
        StringDefinitions.build_string(Price, put_colon: true)
      );
      }
    }


  public override PlayerResourceType PlayerResourceType {
    get { return PlayerResourceType.Invalid; }
    }

  public double Duration {
    get { return m_duration; }
    }

  public override void setup() {
    base.setup();

    // The loop starts at 1, so the first entry of EnumList.LINEAGE_TYPE gets no timed effect.
    for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i) {
      LineageType lin = EnumList.LINEAGE_TYPE[i];

      // The key joins SaveKeyBase, the lineage's cached name and "TimedEffect", so each lineage's
      // timer is saved under its own key.
      string save_key = SaveKeyBase + EnumCache.LINEAGE_TYPE[lin] + "TimedEffect";
      TimedEffectShop timed_effect =  new TimedEffectShop(save_key, m_amount, this);
      m_timed_effects[lin] = timed_effect;
      TapManager.add_tap_effect_coefficient(lin, timed_effect);
      }
    }

  public override void finalize_purchase(
      ProductSource source,
      bool is_gift = false, 
      bool is_video_purchase = false
  ) {
    // If the price can't be taken, no time is added and the base purchase step is skipped.
    if (!finalize_purchase_price(source, is_gift, is_video_purchase)) {
      return;
      }

    TimedEffectShop timed_effect = m_timed_effects[KingdomManager.ActiveLineage];
    timed_effect.add_time(m_duration);
    TapManager.add_tap_effect_coefficient(KingdomManager.ActiveLineage, timed_effect);

    // The base class always receives is_video_purchase as false, whatever the caller passed.
    base.finalize_purchase(source, is_gift, is_video_purchase: false);
    }


  public override string get_variant() {
    return EnumCache.PRODUCT_SHOP_VARIANT[ProductVariant];
    }

  public override void localize_strings() {
    base.localize_strings();

    m_display_name_localized = Localization.Format(
      StringDefinitions.build_key(
        "DISPLAY_NAME_PRODUCT_TIMED_TAP_MULTIPLIER",
        KingdomManager.ActiveLineage
      ),
      m_amount
    );
  }
}
