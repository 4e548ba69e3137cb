/*
 * Chooses which starter-pack IAP product is offered and rotates it over time, saving its progress
 * through SaveSystem. setup reads pipe-separated variant names from an AB variable, then keeps the
 * matching starter-pack products and a sorted list of their distinct price tiers. refresh_product
 * picks a tier from how long the pack has been offered, picks a product in that tier by a saved
 * index for that tier, and moves that index on each time the cycle timer runs out. setup must run
 * first. The level-change listener calls refresh_product once the player qualifies and no product
 * is offered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class StarterPack {
  private const string SAVE_KEY_NUM_PRODUCTS_CYCLED = "StarterPack::NumProductsCycled";
  private const string SAVE_KEY_TIME_FIRST_AVAILABLE = "StarterPack::TimeFirstAvailable";
  private const string SAVE_KEY_TIME_NEXT_CYCLE = "StarterPack::TimeNextCycle";

  /// <summary>
  /// One saved rotation index per price tier; whichever tier refresh_product settles on must be a
  /// key here, or the lookup throws.
  /// </summary>
  private static readonly Dictionary<PriceTier, string> SAVE_KEY_IAP_INDEX = new Dictionary<PriceTier, string> {
    { PriceTier.One, "StarterPack::IndexOne" },
    { PriceTier.Two, "StarterPack::IndexTwo" },
    { PriceTier.Three, "StarterPack::IndexThree" },
    { PriceTier.Five, "StarterPack::IndexFive" },
    { PriceTier.Ten, "StarterPack::IndexTen" },
    { PriceTier.Fifteen, "StarterPack::IndexFifteen" },
    { PriceTier.Twenty, "StarterPack::IndexTwenty" },
    { PriceTier.TwentyFive, "StarterPack::IndexTwentyFive" },
    { PriceTier.Fifty, "StarterPack::IndexFifty" },
    { PriceTier.Hundred, "StarterPack::IndexHundred" }
  };

  private static List<ProductIAPCurrencyPremium> s_products = null;
  private static List<PriceTier> s_price_tiers = null;


  public static ProductIAPCurrencyPremium Product {
    get; private set;
    }

  /// <summary>
  /// True only when the player meets the level requirement, a product is currently chosen and no
  /// IAP has been bought.
  /// </summary>
  public static bool IsAvailable {
    get {
      if (PlayerManager.Level < ABVariables.STARTER_PACK_REQUIRED_LEVEL.Value) {
        return false;
        }

      if (ProductVariant == ProductIAPCurrencyPremium.Variant.Invalid) {
        return false;
        }

      if (ProductManager.HasPurchasedProductIAP) {
        return false;
        }

      return true;
      }
    }

  public static ProductIAPCurrencyPremium.Variant ProductVariant {
    get {
      return Product != null ? Product.ProductVariant : ProductIAPCurrencyPremium.Variant.Invalid;
      }
    }

  public static double NumProductsCycled {
    get { return SaveSystem.get_double(SAVE_KEY_NUM_PRODUCTS_CYCLED); }
    private set { SaveSystem.set_double(SAVE_KEY_NUM_PRODUCTS_CYCLED, value); }
    }

  public static double SecondsRemaining {
    get { return TimeNextCycle - Main.CurrentTime; }
    }

  public static double TimeFirstAvailable {
    // With nothing saved this returns the current time, so the elapsed time reads as zero.
    get { return SaveSystem.get_double(SAVE_KEY_TIME_FIRST_AVAILABLE, Main.CurrentTime); }
    private set { SaveSystem.set_double(SAVE_KEY_TIME_FIRST_AVAILABLE, value); }
    }

  public static double TimeNextCycle {
    // This reads 0 when nothing is saved, and refresh_product takes 0 to mean the timer hasn't
    // started.
    get { return SaveSystem.get_double(SAVE_KEY_TIME_NEXT_CYCLE); }
    private set { SaveSystem.set_double(SAVE_KEY_TIME_NEXT_CYCLE, value); }
    }


  public static void setup() {
    // add_listeners removes the handler before adding it, so calling setup again doesn't subscribe
    // twice.
    add_listeners();

    // Both lists are created before the early returns, so refresh_product later finds empty lists
    // rather than null.
    s_products = new List<ProductIAPCurrencyPremium>(capacity: 4);
    s_price_tiers = new List<PriceTier>(capacity: 4);

    //Fetch products from matrix
    if (ProductManager.HasPurchasedProductIAP) {
      return;
      }

    string variants = ABVariables.STARTER_PACK_VARIANTS.Value;

    if (string.IsNullOrEmpty(variants)) {
      return;
      }

    string[] variant_values = variants.Split('|');

    for (int i = 0; i < variant_values.Length; ++i) {
      // Names that don't resolve to a variant are skipped, and so are products that aren't starter
      // packs.
      ProductIAPCurrencyPremium.Variant fg = ProductIAPCurrencyPremium.get_product_vairant(variant_values[i]);

      if (fg == ProductIAPCurrencyPremium.Variant.Invalid) {
        continue;
        }

      ProductIAPCurrencyPremium product = ProductManager.get_product(fg);

      if (product != null && product.IsStarterPack) {
        s_products.Add(product);
        // Each tier is added only once, and the list is sorted in ascending order below;
        // fetch_price_tier depends on that order when it counts down from the top.
        s_price_tiers.add_unique(product.PriceTier);
        }
      }

    s_price_tiers.Sort();
    }

  public static void refresh_product() {
    // Cleared first so that every early return below leaves no product offered.
    Product = null;

    if (s_products == null || s_products.Count == 0) {
      return;
      }

    for (int i = 0; i < s_products.Count; ++i) {
      // Every candidate is hidden here, and only the chosen product is shown again at the end.
      s_products[i].IsAvailable = false;
      }

    // Once NumProductsCycled reaches the number of products, no product is offered again.
    if (ProductManager.HasPurchasedProductIAP || NumProductsCycled >= s_products.Count) {
      return;
      }

    if (PlayerManager.Level < ABVariables.STARTER_PACK_REQUIRED_LEVEL.Value) {
      return;
      }
      
    List<ProductIAPCurrencyPremium> products = new List<ProductIAPCurrencyPremium>(capacity: 10);
    PriceTier first_price_tier = fetch_price_tier();
    PriceTier target_price_tier = first_price_tier;
    int num_products = s_products.Count;

    //Gather all of the SPs for that price tier.
    while (true) {
      // Gathers every product in the target tier; if there are none, the loop moves to the next
      // tier, wrapping from Hundred to One, and stops when it is back at the first tier.
      for (int i = 0; i < num_products; ++i) {
        if (s_products[i].PriceTier == target_price_tier) {
          products.Add(s_products[i]);
          }
        }

      if (products.Count > 0) {
        break;
        }

      //It is possible that we won't find any SPs for the tier we anticipated.  We will loop in this case, starting at
      //the bottom of the tier list again and check each one until we find our first price tier, or some SPs at another
      //tier.
      if (target_price_tier == PriceTier.Hundred) {
        target_price_tier = PriceTier.One;
        }
      else {
        target_price_tier++;
        }

      if (target_price_tier == first_price_tier) {
        break;
        }
      }

    if (products.Count == 0) { //This should happen really rarely, but it is always possible.
      return;
      }

    // An index that was never saved reads as 0, so a tier starts with its first product.
    int product_index = SaveSystem.get_int(SAVE_KEY_IAP_INDEX[target_price_tier]);

    // The first time through, this starts the cooldown for the current product.
    if (TimeNextCycle == 0.0) {
      TimeNextCycle = Main.CurrentTime + ABVariables.STARTER_PACK_CYCLE_COOLDOWN.Value;
      }

    // When the timer has run out, it restarts, the index moves to the next product and wraps to 0,
    // and one more cycle is counted. With three products, the third expiry makes the count 3 and
    // the method returns with nothing offered.
    if (SecondsRemaining <= 0.0) {
      TimeNextCycle = Main.CurrentTime + ABVariables.STARTER_PACK_CYCLE_COOLDOWN.Value;

      if (++product_index >= products.Count) {
        product_index = 0;
        }
      
      if (++NumProductsCycled >= num_products) {
        return;
        }
      }

    //Should be redundant, but we can't be too safe when indexing things.

    product_index = Mathf.Clamp(product_index, 0, products.Count - 1);
    // Saves the index, already clamped into the tier's range, under that tier's key so the next
    // refresh starts from it.
    SaveSystem.set_int(SAVE_KEY_IAP_INDEX[target_price_tier], product_index);

    // The first-available time is recorded only once, when a product is first offered, and
    // fetch_price_tier measures elapsed time from it.
    if (!SaveSystem.has_key(SAVE_KEY_TIME_FIRST_AVAILABLE)) {
      TimeFirstAvailable = Main.CurrentTime;
      }

    Product = products[product_index];
    Product.IsAvailable = true;
    Product.SortWeight = 0;
    }

  /// <summary>
  /// Starts at the most expensive tier and steps down one index for each conversion-time threshold
  /// passed, limited by the maximum number of reductions. Example: with tiers [One, Five, Ten], an
  /// elapsed time between thresholds one and two, and a cap of at least 1, the index goes from 2 to
  /// 1 and Five is chosen. If the cap blocks the step that the elapsed time calls for, no later
  /// branch matches and the top tier is kept. An out-of-range index falls back to the cheapest
  /// tier.
  /// </summary>
  private static PriceTier fetch_price_tier() {
    int index = s_price_tiers.Count - 1;
    double time_delta = Main.CurrentTime - TimeFirstAvailable;

    // Below the first threshold, the top tier is kept.
    if (time_delta < ABVariables.STARTER_PACK_CONVERSION_TIME_ONE.Value) {
      }
    else if (time_delta < ABVariables.STARTER_PACK_CONVERSION_TIME_TWO.Value &&
             ABVariables.STARTER_PACK_MAX_PRICE_REDUCTIONS.Value >= 1) {
      index--;
      }
    else if (time_delta < ABVariables.STARTER_PACK_CONVERSION_TIME_THREE.Value &&
             ABVariables.STARTER_PACK_MAX_PRICE_REDUCTIONS.Value >= 2) {
      index -= 2;
      }
    else if (ABVariables.STARTER_PACK_MAX_PRICE_REDUCTIONS.Value >= 3) {
      index -= 3;
      }

    if (s_price_tiers.is_index_valid(index)) {
      return s_price_tiers[index];
      }

    return s_price_tiers[0];
    }

  private static void add_listeners() {
    remove_listeners();

    PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
    }

  private static void remove_listeners() {
    PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
    }

  /// <summary>
  /// Refreshes only while no product is offered, so a level change doesn't replace a current offer.
  /// </summary>
  private static void on_player_level_changed_listener() {
    if (ProductManager.HasPurchasedProductIAP || PlayerManager.Level < ABVariables.STARTER_PACK_REQUIRED_LEVEL.Value) {
      return;
      }

    if (Product == null) {
      StarterPack.refresh_product();
      }
    }
  }
