/*
 * Tracks which festival variant of the premium-currency IAP bundle the player is offered, and
 * moves it along fixed promotion and demotion tables. The variant and two timestamps are persisted
 * through SaveSystem: TimeAvailable marks the end of a cooldown, and TimeExpires marks the end of
 * the offer window that follows it. Buying a festival bundle while the window is open promotes the
 * variant and starts the payer cooldown. Letting the window lapse demotes it on the next
 * check_expiration and starts the non-payer cooldown. setup() must run to hook the purchase and
 * festival-state events, and when the A/B flag is off a fixed per-tier default bundle is served
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FestivalProductProgression
{
  /// <summary>
  /// Kind of change reported by on_festival_product_variant_changed_event: Initial on first
  /// assignment from a price tier, Promotion after a qualifying purchase, Demotion after a window
  /// lapses unbought.
  /// </summary>
  public enum Delta
  {
    Demotion,
    Initial,
    Promotion
  }

  /// <summary>
  /// Bundle per price tier, served only when the A/B flag is off; none of its values is a key of
  /// the promotion or demotion tables.
  /// </summary>
  private static readonly Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_DEFAULT;
  /// <summary>
  /// First variant assigned from the caller's price tier. Every value is a key of both step tables,
  /// and both tables map only onto that same key set, so repeated steps starting here never hit a
  /// missing key.
  /// </summary>
  private static readonly Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_INITIAL;
  /// <summary>
  /// Next variant after a qualifying purchase; SixL maps to itself, so it is the ceiling. Example:
  /// OneJ promotes to TwoJ, and TwoJ promotes to ThreeK.
  /// </summary>
  private static readonly Dictionary<ProductIAPCurrencyPremium.Variant, ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_PROMOTION;
  /// <summary>
  /// Next variant after a window lapses unbought; OneK and SixL map to themselves. Example: TwoJ
  /// demotes to OneJ, and ThreeK demotes to ThreeJ.
  /// </summary>
  private static readonly Dictionary<ProductIAPCurrencyPremium.Variant, ProductIAPCurrencyPremium.Variant> PRODUCT_VARIANTS_DEMOTION;
  private const string SAVE_KEY_TIME_AVAILABLE = "FestivalProductProgression::TimeAvailable";
  private const string SAVE_KEY_TIME_EXPIRES = "FestivalProductProgression::TimeExpires";
  private const string SAVE_KEY_VARIANT = "FestivalProductProgression::Variant";
  /// <summary>
  /// Margin before festival end: expiry is capped this far ahead of it, and check_expiration
  /// applies no demotion inside it.
  /// </summary>
  private const double SECONDS_TEN_MINUTES = 10 * 60;

  /// <summary>
  /// Indicates the type of adjustment that was made to the player's current variant.
  /// </summary>
  public static event Action<Delta> on_festival_product_variant_changed_event;

  /// <summary>
  /// Persisted variant; Invalid, the stored default, means none has been assigned yet, and
  /// get_product_festival fills it lazily from a price tier.
  /// </summary>
  public static ProductIAPCurrencyPremium.Variant CurrentVariant
  {
    get => SaveSystem.get_enum(SAVE_KEY_VARIANT, ProductIAPCurrencyPremium.Variant.Invalid);
    private set => SaveSystem.set_enum(SAVE_KEY_VARIANT, value);
  }

  /// <summary>
  /// Indicates if special festival variants of IAP bundles are on or off.
  /// </summary>
  public static bool IsAvailable
  {
    get
    {
      // With the A/B flag off, progression is disabled and the offer always counts as available.
      if (!ABVariables.SHOP_FESTIVAL_PROGRESSION_AVAILABLE.Value)
        return true;
      // Open only between the end of the cooldown and TimeExpires; when both are zero, as after an
      // inactive-festival reset, this is false.
      return !IsOnCooldown && TimeExpires > Main.CurrentTime;
    }
  }

  /// <summary>
  /// Indicates if special festival variants of IAP bundles are off but could be on again.
  /// </summary>
  public static bool IsExpired
  {
    get
    {
      if (!ABVariables.SHOP_FESTIVAL_PROGRESSION_AVAILABLE.Value)
        return false;
      // True once the window has closed and no cooldown is pending; this is the state
      // check_expiration treats as an unbought lapse.
      return !IsOnCooldown && TimeExpires <= Main.CurrentTime;
    }
  }

  public static bool IsOnCooldown => TimeAvailable > Main.CurrentTime;

  /// <summary>
  /// Indicates when the variants will expire.
  /// </summary>
  public static double SecondsRemaining => TimeExpires - Main.CurrentTime;

  /// <summary>
  /// Indicates when the player can purchase festival variants again.
  /// </summary>
  public static double SecondsUntilAvailable => TimeAvailable - Main.CurrentTime;

  /// <summary>
  /// End of the current cooldown and start of the next offer window. Setting it also recomputes
  /// TimeExpires through set_expiration, so the window always starts from the new value.
  /// </summary>
  public static double TimeAvailable
  {
    get => SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE, 0);
    private set
    {
      SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value);
      set_expiration();
    }
  }

  public static double TimeExpires
  {
    get => SaveSystem.get_double(SAVE_KEY_TIME_EXPIRES, 0);
    private set => SaveSystem.set_double(SAVE_KEY_TIME_EXPIRES, value);
  }

  /// <summary>
  /// Subscribes to purchase and festival-state events, then brings the persisted window up to date
  /// with the current time.
  /// </summary>
  public static void setup()
  {
    add_listeners();
    check_expiration();
  }

  /// <summary>
  /// Returns the bundle to show. price_tier only matters for the default table or the first
  /// assignment; after that, the persisted variant wins whatever tier is passed. A tier absent from
  /// a table makes the Dictionary indexer throw KeyNotFoundException.
  /// </summary>
  public static ProductIAPCurrencyPremium get_product_festival(PriceTier price_tier)
  {
    if (!ABVariables.SHOP_FESTIVAL_PROGRESSION_AVAILABLE.Value)
      return ProductManager.get_product(PRODUCT_VARIANTS_DEFAULT[price_tier]);
    if (CurrentVariant == ProductIAPCurrencyPremium.Variant.Invalid)
      set_initial_variant(price_tier);
    // Runs after any initial assignment, so a lapsed window is demoted before the product is
    // looked up.
    check_expiration();
    return ProductManager.get_product(CurrentVariant);
  }

  /// <summary>
  /// Resets, opens or closes the offer window. Order matters: the inactive reset comes first, then
  /// a zero TimeAvailable opens a window now, and only after that can a lapse demote.
  /// </summary>
  public static void check_expiration()
  {
    if (FestivalManager.FeatureState != FeatureState.Active)
    {
      // Chained assignment runs right to left: TimeExpires is cleared first, then the
      // TimeAvailable setter's set_expiration returns early because the festival is inactive, so
      // both values stay zero.
      TimeAvailable = TimeExpires = 0;
      return;
    }
    // Zero means no window yet for this festival; setting it to now opens one, and set_expiration
    // computes its end.
    if (TimeAvailable == 0)
      TimeAvailable = Main.CurrentTime;
    if (CurrentVariant == ProductIAPCurrencyPremium.Variant.Invalid)
      return;
    // Nothing is demoted once fewer than ten minutes remain. A window shortened by the cap in
    // set_expiration closes at the moment this guard starts skipping.
    if (FestivalManager.SecondsRemaining < SECONDS_TEN_MINUTES)
      return;
    if (!IsExpired)
      return;
    CurrentVariant = PRODUCT_VARIANTS_DEMOTION[CurrentVariant];
    // Non-payer cooldown; the setter places the next window's end at this time plus the duration.
    TimeAvailable = Main.CurrentTime + ABVariables.SHOP_FESTIVAL_PROGRESSION_COOLDOWN_NON_PAY.Value;
    on_festival_product_variant_changed_event?.Invoke(Delta.Demotion);
  }

  private static void add_listeners()
  {
    // Removing first keeps repeated setup() calls from subscribing the handlers twice; removing a
    // delegate that is not subscribed does nothing.
    remove_listeners();
    ProductBase.on_product_purchased_event += on_purchsed_listener;
    FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
  }

  private static void remove_listeners()
  {
    ProductBase.on_product_purchased_event -= on_purchsed_listener;
    FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
  }

  /// <summary>
  /// The window end is TimeAvailable plus the configured duration, capped at ten minutes before the
  /// festival ends. Example: now 1000, TimeAvailable 1000, duration 3600 and festival
  /// SecondsRemaining 2000 give min(4600, 1000 + 2000 - 600) = 2400.
  /// </summary>
  private static void set_expiration()
  {
    // An inactive festival leaves TimeExpires untouched, which lets check_expiration clear it.
    if (FestivalManager.FeatureState != FeatureState.Active)
      return;
    TimeExpires = TimeAvailable + ABVariables.SHOP_FESTIVAL_PROGRESSION_DURATION.Value;
    TimeExpires = Math.Min(TimeExpires, (Main.CurrentTime + FestivalManager.SecondsRemaining) - SECONDS_TEN_MINUTES);
  }

  private static void set_initial_variant(PriceTier price_tier)
  {
    // Called only from get_product_festival while CurrentVariant is Invalid; it sets no
    // timestamps, and check_expiration handles those immediately afterwards.
    CurrentVariant = PRODUCT_VARIANTS_INITIAL[price_tier];
    on_festival_product_variant_changed_event?.Invoke(Delta.Initial);
  }

  private static void on_festival_state_changed_listener() => check_expiration();

  /// <summary>
  /// Promotes only for a ProductIAPCurrencyPremium that ProductManager reports as a festival
  /// product, bought while the festival is active, a variant is assigned and no cooldown is
  /// running; any other purchase is ignored.
  /// </summary>
  private static void on_purchsed_listener(ProductBase product, ProductSource source)
  {
    if (!ABVariables.SHOP_FESTIVAL_PROGRESSION_AVAILABLE.Value)
      return;
    if (FestivalManager.FeatureState != FeatureState.Active || CurrentVariant == ProductIAPCurrencyPremium.Variant.Invalid)
      return;
    // A purchase during cooldown, before the window reopens, does not promote.
    if (IsOnCooldown)
      return;
    var product_chips = product as ProductIAPCurrencyPremium;
    if (product_chips == null)
      return;
    if (!ProductManager.is_product_festival(product_chips.ProductVariant))
      return;
    CurrentVariant = PRODUCT_VARIANTS_PROMOTION[CurrentVariant];
    // Payer cooldown; the setter moves TimeExpires to the cooldown end plus the duration, so the
    // promoted offer opens only after the cooldown.
    TimeAvailable = Main.CurrentTime + ABVariables.SHOP_FESTIVAL_PROGRESSION_COOLDOWN_PAYER.Value;
    on_festival_product_variant_changed_event?.Invoke(Delta.Promotion);
  }

  /// <summary>
  /// Builds the four tables as locals that shadow the readonly fields, then assigns them to those
  /// fields; the event starts with no subscribers.
  /// </summary>
  static FestivalProductProgression()
  {
    Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant>
    PRODUCT_VARIANTS_DEFAULT = new Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant>(),
    PRODUCT_VARIANTS_INITIAL = new Dictionary<PriceTier, ProductIAPCurrencyPremium.Variant>();
    Dictionary<ProductIAPCurrencyPremium.Variant, ProductIAPCurrencyPremium.Variant>
    PRODUCT_VARIANTS_PROMOTION = new Dictionary<ProductIAPCurrencyPremium.Variant, ProductIAPCurrencyPremium.Variant>(),
    PRODUCT_VARIANTS_DEMOTION = new Dictionary<ProductIAPCurrencyPremium.Variant, ProductIAPCurrencyPremium.Variant>();
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.One, ProductIAPCurrencyPremium.Variant.PackTierOneI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Two, ProductIAPCurrencyPremium.Variant.PackTierTwoI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Three, ProductIAPCurrencyPremium.Variant.PackTierTwoI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Five, ProductIAPCurrencyPremium.Variant.PackTierTwoI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Ten, ProductIAPCurrencyPremium.Variant.PackTierThreeI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Fifteen, ProductIAPCurrencyPremium.Variant.PackTierThreeI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Twenty, ProductIAPCurrencyPremium.Variant.PackTierFourI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.TwentyFive, ProductIAPCurrencyPremium.Variant.PackTierFiveI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Fifty, ProductIAPCurrencyPremium.Variant.PackTierFiveI);
    PRODUCT_VARIANTS_DEFAULT.Add(PriceTier.Hundred, ProductIAPCurrencyPremium.Variant.PackTierSixI);

    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.One, ProductIAPCurrencyPremium.Variant.PackTierOneJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Two, ProductIAPCurrencyPremium.Variant.PackTierOneJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Three, ProductIAPCurrencyPremium.Variant.PackTierOneJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Five, ProductIAPCurrencyPremium.Variant.PackTierTwoJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Ten, ProductIAPCurrencyPremium.Variant.PackTierThreeJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Fifteen, ProductIAPCurrencyPremium.Variant.PackTierThreeJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Twenty, ProductIAPCurrencyPremium.Variant.PackTierFourJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.TwentyFive, ProductIAPCurrencyPremium.Variant.PackTierFourJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Fifty, ProductIAPCurrencyPremium.Variant.PackTierFiveJ);
    PRODUCT_VARIANTS_INITIAL.Add(PriceTier.Hundred, ProductIAPCurrencyPremium.Variant.PackTierSixJ);

    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierOneJ, ProductIAPCurrencyPremium.Variant.PackTierTwoJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierTwoJ, ProductIAPCurrencyPremium.Variant.PackTierThreeK);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierThreeJ, ProductIAPCurrencyPremium.Variant.PackTierFourJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFourJ, ProductIAPCurrencyPremium.Variant.PackTierFiveJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFiveJ, ProductIAPCurrencyPremium.Variant.PackTierSixJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierSixJ, ProductIAPCurrencyPremium.Variant.PackTierSixK);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierOneK, ProductIAPCurrencyPremium.Variant.PackTierTwoK);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierTwoK, ProductIAPCurrencyPremium.Variant.PackTierOneJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierThreeK, ProductIAPCurrencyPremium.Variant.PackTierFiveJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFourK, ProductIAPCurrencyPremium.Variant.PackTierSixJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFiveK, ProductIAPCurrencyPremium.Variant.PackTierSixJ);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierSixK, ProductIAPCurrencyPremium.Variant.PackTierSixL);
    PRODUCT_VARIANTS_PROMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierSixL, ProductIAPCurrencyPremium.Variant.PackTierSixL);

    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierOneJ, ProductIAPCurrencyPremium.Variant.PackTierTwoK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierTwoJ, ProductIAPCurrencyPremium.Variant.PackTierOneJ);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierThreeJ, ProductIAPCurrencyPremium.Variant.PackTierTwoJ);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFourJ, ProductIAPCurrencyPremium.Variant.PackTierThreeK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFiveJ, ProductIAPCurrencyPremium.Variant.PackTierFourK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierSixJ, ProductIAPCurrencyPremium.Variant.PackTierSixK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierOneK, ProductIAPCurrencyPremium.Variant.PackTierOneK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierTwoK, ProductIAPCurrencyPremium.Variant.PackTierOneK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierThreeK, ProductIAPCurrencyPremium.Variant.PackTierThreeJ);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFourK, ProductIAPCurrencyPremium.Variant.PackTierFiveK);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierFiveK, ProductIAPCurrencyPremium.Variant.PackTierFourJ);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierSixK, ProductIAPCurrencyPremium.Variant.PackTierSixL);
    PRODUCT_VARIANTS_DEMOTION.Add(ProductIAPCurrencyPremium.Variant.PackTierSixL, ProductIAPCurrencyPremium.Variant.PackTierSixL);

    FestivalProductProgression.PRODUCT_VARIANTS_DEFAULT = PRODUCT_VARIANTS_DEFAULT;
    FestivalProductProgression.PRODUCT_VARIANTS_INITIAL = PRODUCT_VARIANTS_INITIAL;
    FestivalProductProgression.PRODUCT_VARIANTS_PROMOTION = PRODUCT_VARIANTS_PROMOTION;
    FestivalProductProgression.PRODUCT_VARIANTS_DEMOTION = PRODUCT_VARIANTS_DEMOTION;

    FestivalProductProgression.on_festival_product_variant_changed_event = null;
  }
}
