/*
 * Shows an in-app purchase product in a shop widget and starts its purchase when the button is
 * clicked. `refresh` fills the amount, VIP, sale and coupon displays from `Product`, and then
 * hands over to the base class. `UIShowSource` turns the product's variant into a tracking source,
 * which is passed along with every popup and purchase request the widget makes.
 * `on_purchase_click` checks three things in order: plugin readiness, connectivity and currency
 * overflow. Only after all three pass does it register a purchase listener, call `purchase()` and
 * raise a static click event. Price text waits for the IAP plugin: `Awake` subscribes to its
 * initialization event when the plugin is not ready yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// WidgetProductIAP
public class WidgetProductIAP : WidgetProductBase
{
	/// <summary>
	/// Optional coupon widget. When it is unassigned, purchases are sent with `CouponType.Invalid`
	/// and `refresh` leaves the purchase button's visibility alone.
	/// </summary>
	[SerializeField]
	protected WidgetProductCoupon m_widget_coupon;

	/// <summary>
	/// Indicator that `refresh` shows exactly when the VIP premium-currency coefficient is above
	/// zero.
	/// </summary>
	[SerializeField]
	protected GameObject m_display_vip;

	/// <summary>
	/// Second amount label, used instead of the base amount label while the player is VIP.
	/// `refresh` turns off one label whenever it turns on the other.
	/// </summary>
	[SerializeField]
	protected UILabel m_label_amount_vip;

	/// <summary>
	/// Filled from `Product.Appraisal` next to the price label, each time `set_price_text` runs.
	/// </summary>
	[SerializeField]
	protected UILabel m_label_appraisal;

	/// <summary>
	/// Maps each premium-currency variant to the tracking source attached to popups and purchase
	/// metadata. It is static and readonly, so it is built once for the type and shared by all
	/// widgets. The collection initializer calls `Add`, so a repeated key would throw when the type
	/// initializes. A new premium variant needs its own entry here to be tracked.
	/// </summary>
	private static readonly Dictionary<ProductIAPCurrencyPremium.Variant,UIShowSource> UI_SHOW_SOURCE = new Dictionary<ProductIAPCurrencyPremium.Variant,UIShowSource>() {
		{ ProductIAPCurrencyPremium.Variant.One, UIShowSource.WidgetProductIAPOne },
		{ ProductIAPCurrencyPremium.Variant.Two, UIShowSource.WidgetProductIAPTwo },
		{ ProductIAPCurrencyPremium.Variant.Three, UIShowSource.WidgetProductIAPThree },
		{ ProductIAPCurrencyPremium.Variant.Four, UIShowSource.WidgetProductIAPFour },
		{ ProductIAPCurrencyPremium.Variant.Five, UIShowSource.WidgetProductIAPFive },
		{ ProductIAPCurrencyPremium.Variant.Six, UIShowSource.WidgetProductIAPSix },
		{ ProductIAPCurrencyPremium.Variant.Seven, UIShowSource.WidgetProductIAPSeven },
		{ ProductIAPCurrencyPremium.Variant.Eight, UIShowSource.WidgetProductIAPEight },
		{ ProductIAPCurrencyPremium.Variant.DiscountThree, UIShowSource.WidgetProductIAPDiscountThree },
		{ ProductIAPCurrencyPremium.Variant.DiscountFour, UIShowSource.WidgetProductIAPDiscountFour },
		{ ProductIAPCurrencyPremium.Variant.DiscountFive, UIShowSource.WidgetProductIAPDiscountFive },
		{ ProductIAPCurrencyPremium.Variant.DiscountSix, UIShowSource.WidgetProductIAPDiscountSix },
		{ ProductIAPCurrencyPremium.Variant.DiscountSeven, UIShowSource.WidgetProductIAPDiscountSeven },
		{ ProductIAPCurrencyPremium.Variant.DiscountEight, UIShowSource.WidgetProductIAPDiscountEight },
		{ ProductIAPCurrencyPremium.Variant.StarterPackOnePriceA, UIShowSource.WidgetProductIAPStarterPackOnePriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackOnePriceB, UIShowSource.WidgetProductIAPStarterPackOnePriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackOnePriceC, UIShowSource.WidgetProductIAPStarterPackOnePriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackOnePriceD, UIShowSource.WidgetProductIAPStarterPackOnePriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackTwoPriceA, UIShowSource.WidgetProductIAPStarterPackTwoPriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackTwoPriceB, UIShowSource.WidgetProductIAPStarterPackTwoPriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackTwoPriceC, UIShowSource.WidgetProductIAPStarterPackTwoPriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackTwoPriceD, UIShowSource.WidgetProductIAPStarterPackTwoPriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackThreePriceA, UIShowSource.WidgetProductIAPStarterPackThreePriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackThreePriceB, UIShowSource.WidgetProductIAPStarterPackThreePriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackThreePriceC, UIShowSource.WidgetProductIAPStarterPackThreePriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackThreePriceD, UIShowSource.WidgetProductIAPStarterPackThreePriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFourPriceA, UIShowSource.WidgetProductIAPStarterPackFourPriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFourPriceB, UIShowSource.WidgetProductIAPStarterPackFourPriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFourPriceC, UIShowSource.WidgetProductIAPStarterPackFourPriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFourPriceD, UIShowSource.WidgetProductIAPStarterPackFourPriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFivePriceA, UIShowSource.WidgetProductIAPStarterPackFivePriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFivePriceB, UIShowSource.WidgetProductIAPStarterPackFivePriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFivePriceC, UIShowSource.WidgetProductIAPStarterPackFivePriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackFivePriceD, UIShowSource.WidgetProductIAPStarterPackFivePriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSixPriceA, UIShowSource.WidgetProductIAPStarterPackSixPriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSixPriceB, UIShowSource.WidgetProductIAPStarterPackSixPriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSixPriceC, UIShowSource.WidgetProductIAPStarterPackSixPriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSixPriceD, UIShowSource.WidgetProductIAPStarterPackSixPriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSevenPriceA, UIShowSource.WidgetProductIAPStarterPackSevenPriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSevenPriceB, UIShowSource.WidgetProductIAPStarterPackSevenPriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSevenPriceC, UIShowSource.WidgetProductIAPStarterPackSevenPriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackSevenPriceD, UIShowSource.WidgetProductIAPStarterPackSevenPriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackEightPriceA, UIShowSource.WidgetProductIAPStarterPackEightPriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackEightPriceB, UIShowSource.WidgetProductIAPStarterPackEightPriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackEightPriceC, UIShowSource.WidgetProductIAPStarterPackEightPriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackEightPriceD, UIShowSource.WidgetProductIAPStarterPackEightPriceD },
		{ ProductIAPCurrencyPremium.Variant.StarterPackNinePriceA, UIShowSource.WidgetProductIAPStarterPackNinePriceA },
		{ ProductIAPCurrencyPremium.Variant.StarterPackNinePriceB, UIShowSource.WidgetProductIAPStarterPackNinePriceB },
		{ ProductIAPCurrencyPremium.Variant.StarterPackNinePriceC, UIShowSource.WidgetProductIAPStarterPackNinePriceC },
		{ ProductIAPCurrencyPremium.Variant.StarterPackNinePriceD, UIShowSource.WidgetProductIAPStarterPackNinePriceD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroA, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroA },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroB, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroB },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroC, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroC },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroD, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroE, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroE },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroF, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroF },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroG, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroG },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroH, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroH },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceZeroI, UIShowSource.WidgetProductIAPPackTierZeroPriceZeroI },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneA, UIShowSource.WidgetProductIAPPackTierZeroPriceOneA },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneB, UIShowSource.WidgetProductIAPPackTierZeroPriceOneB },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneC, UIShowSource.WidgetProductIAPPackTierZeroPriceOneC },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneD, UIShowSource.WidgetProductIAPPackTierZeroPriceOneD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneE, UIShowSource.WidgetProductIAPPackTierZeroPriceOneE },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneF, UIShowSource.WidgetProductIAPPackTierZeroPriceOneF },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneG, UIShowSource.WidgetProductIAPPackTierZeroPriceOneG },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneH, UIShowSource.WidgetProductIAPPackTierZeroPriceOneH },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceOneI, UIShowSource.WidgetProductIAPPackTierZeroPriceOneI },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoA, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoA },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoB, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoB },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoC, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoC },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoD, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoE, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoE },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoF, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoF },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoG, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoG },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoH, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoH },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceTwoI, UIShowSource.WidgetProductIAPPackTierZeroPriceTwoI },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeA, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeA },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeB, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeB },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeC, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeC },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeD, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeE, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeE },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeF, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeF },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeG, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeG },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeH, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeH },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceThreeI, UIShowSource.WidgetProductIAPPackTierZeroPriceThreeI },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourA, UIShowSource.WidgetProductIAPPackTierZeroPriceFourA },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourB, UIShowSource.WidgetProductIAPPackTierZeroPriceFourB },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourC, UIShowSource.WidgetProductIAPPackTierZeroPriceFourC },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourD, UIShowSource.WidgetProductIAPPackTierZeroPriceFourD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourE, UIShowSource.WidgetProductIAPPackTierZeroPriceFourE },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourF, UIShowSource.WidgetProductIAPPackTierZeroPriceFourF },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourG, UIShowSource.WidgetProductIAPPackTierZeroPriceFourG },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourH, UIShowSource.WidgetProductIAPPackTierZeroPriceFourH },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFourI, UIShowSource.WidgetProductIAPPackTierZeroPriceFourI },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveA, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveA },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveB, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveB },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveC, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveC },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveD, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveD },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveE, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveE },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveF, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveF },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveG, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveG },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveH, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveH },
		{ ProductIAPCurrencyPremium.Variant.PackTierZeroPriceFiveI, UIShowSource.WidgetProductIAPPackTierZeroPriceFiveI },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneA, UIShowSource.WidgetProductIAPPackTierOneA },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneB, UIShowSource.WidgetProductIAPPackTierOneB },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneC, UIShowSource.WidgetProductIAPPackTierOneC },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneD, UIShowSource.WidgetProductIAPPackTierOneD },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneE, UIShowSource.WidgetProductIAPPackTierOneE },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneF, UIShowSource.WidgetProductIAPPackTierOneF },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneG, UIShowSource.WidgetProductIAPPackTierOneG },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneH, UIShowSource.WidgetProductIAPPackTierOneH },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneI, UIShowSource.WidgetProductIAPPackTierOneI },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneJ, UIShowSource.WidgetProductIAPPackTierOneJ },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneK, UIShowSource.WidgetProductIAPPackTierOneK },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneM, UIShowSource.WidgetProductIAPPackTierOneM },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneN, UIShowSource.WidgetProductIAPPackTierOneN },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneO, UIShowSource.WidgetProductIAPPackTierOneO },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneP, UIShowSource.WidgetProductIAPPackTierOneP },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneQ, UIShowSource.WidgetProductIAPPackTierOneQ },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneR, UIShowSource.WidgetProductIAPPackTierOneR },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneS, UIShowSource.WidgetProductIAPPackTierOneS },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneT, UIShowSource.WidgetProductIAPPackTierOneT },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneU, UIShowSource.WidgetProductIAPPackTierOneU },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneV, UIShowSource.WidgetProductIAPPackTierOneV },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneW, UIShowSource.WidgetProductIAPPackTierOneW },
		{ ProductIAPCurrencyPremium.Variant.PackTierOneX, UIShowSource.WidgetProductIAPPackTierOneX },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoA, UIShowSource.WidgetProductIAPPackTierTwoA },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoB, UIShowSource.WidgetProductIAPPackTierTwoB },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoC, UIShowSource.WidgetProductIAPPackTierTwoC },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoD, UIShowSource.WidgetProductIAPPackTierTwoD },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoE, UIShowSource.WidgetProductIAPPackTierTwoE },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoF, UIShowSource.WidgetProductIAPPackTierTwoF },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoG, UIShowSource.WidgetProductIAPPackTierTwoG },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoH, UIShowSource.WidgetProductIAPPackTierTwoH },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoI, UIShowSource.WidgetProductIAPPackTierTwoI },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoJ, UIShowSource.WidgetProductIAPPackTierTwoJ },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoK, UIShowSource.WidgetProductIAPPackTierTwoK },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoL, UIShowSource.WidgetProductIAPPackTierTwoL },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoM, UIShowSource.WidgetProductIAPPackTierTwoM },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoN, UIShowSource.WidgetProductIAPPackTierTwoN },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoO, UIShowSource.WidgetProductIAPPackTierTwoO },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoP, UIShowSource.WidgetProductIAPPackTierTwoP },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoQ, UIShowSource.WidgetProductIAPPackTierTwoQ },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoR, UIShowSource.WidgetProductIAPPackTierTwoR },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoS, UIShowSource.WidgetProductIAPPackTierTwoS },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoU, UIShowSource.WidgetProductIAPPackTierTwoU },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoW, UIShowSource.WidgetProductIAPPackTierTwoW },
		{ ProductIAPCurrencyPremium.Variant.PackTierTwoX, UIShowSource.WidgetProductIAPPackTierTwoX },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeA, UIShowSource.WidgetProductIAPPackTierThreeA },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeB, UIShowSource.WidgetProductIAPPackTierThreeB },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeC, UIShowSource.WidgetProductIAPPackTierThreeC },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeD, UIShowSource.WidgetProductIAPPackTierThreeD },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeE, UIShowSource.WidgetProductIAPPackTierThreeE },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeF, UIShowSource.WidgetProductIAPPackTierThreeF },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeG, UIShowSource.WidgetProductIAPPackTierThreeG },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeH, UIShowSource.WidgetProductIAPPackTierThreeH },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeI, UIShowSource.WidgetProductIAPPackTierThreeI },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeJ, UIShowSource.WidgetProductIAPPackTierThreeJ },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeK, UIShowSource.WidgetProductIAPPackTierThreeK },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeM, UIShowSource.WidgetProductIAPPackTierThreeM },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeN, UIShowSource.WidgetProductIAPPackTierThreeN },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeO, UIShowSource.WidgetProductIAPPackTierThreeO },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeP, UIShowSource.WidgetProductIAPPackTierThreeP },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeQ, UIShowSource.WidgetProductIAPPackTierThreeQ },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeR, UIShowSource.WidgetProductIAPPackTierThreeR },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeS, UIShowSource.WidgetProductIAPPackTierThreeS },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeU, UIShowSource.WidgetProductIAPPackTierThreeU },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeW, UIShowSource.WidgetProductIAPPackTierThreeW },
		{ ProductIAPCurrencyPremium.Variant.PackTierThreeX, UIShowSource.WidgetProductIAPPackTierThreeX },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourA, UIShowSource.WidgetProductIAPPackTierFourA },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourB, UIShowSource.WidgetProductIAPPackTierFourB },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourC, UIShowSource.WidgetProductIAPPackTierFourC },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourD, UIShowSource.WidgetProductIAPPackTierFourD },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourE, UIShowSource.WidgetProductIAPPackTierFourE },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourF, UIShowSource.WidgetProductIAPPackTierFourF },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourG, UIShowSource.WidgetProductIAPPackTierFourG },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourH, UIShowSource.WidgetProductIAPPackTierFourH },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourI, UIShowSource.WidgetProductIAPPackTierFourI },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourJ, UIShowSource.WidgetProductIAPPackTierFourJ },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourK, UIShowSource.WidgetProductIAPPackTierFourK },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourM, UIShowSource.WidgetProductIAPPackTierFourM },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourN, UIShowSource.WidgetProductIAPPackTierFourN },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourO, UIShowSource.WidgetProductIAPPackTierFourO },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourP, UIShowSource.WidgetProductIAPPackTierFourP },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourQ, UIShowSource.WidgetProductIAPPackTierFourQ },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourR, UIShowSource.WidgetProductIAPPackTierFourR },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourS, UIShowSource.WidgetProductIAPPackTierFourS },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourU, UIShowSource.WidgetProductIAPPackTierFourU },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourW, UIShowSource.WidgetProductIAPPackTierFourW },
		{ ProductIAPCurrencyPremium.Variant.PackTierFourX, UIShowSource.WidgetProductIAPPackTierFourX },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveA, UIShowSource.WidgetProductIAPPackTierFiveA },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveB, UIShowSource.WidgetProductIAPPackTierFiveB },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveC, UIShowSource.WidgetProductIAPPackTierFiveC },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveD, UIShowSource.WidgetProductIAPPackTierFiveD },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveE, UIShowSource.WidgetProductIAPPackTierFiveE },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveF, UIShowSource.WidgetProductIAPPackTierFiveF },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveG, UIShowSource.WidgetProductIAPPackTierFiveG },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveH, UIShowSource.WidgetProductIAPPackTierFiveH },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveI, UIShowSource.WidgetProductIAPPackTierFiveI },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveJ, UIShowSource.WidgetProductIAPPackTierFiveJ },
		{ ProductIAPCurrencyPremium.Variant.PackTierFiveK, UIShowSource.WidgetProductIAPPackTierFiveK },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixA, UIShowSource.WidgetProductIAPPackTierSixA },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixB, UIShowSource.WidgetProductIAPPackTierSixB },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixC, UIShowSource.WidgetProductIAPPackTierSixC },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixD, UIShowSource.WidgetProductIAPPackTierSixD },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixE, UIShowSource.WidgetProductIAPPackTierSixE },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixF, UIShowSource.WidgetProductIAPPackTierSixF },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixG, UIShowSource.WidgetProductIAPPackTierSixG },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixH, UIShowSource.WidgetProductIAPPackTierSixH },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixI, UIShowSource.WidgetProductIAPPackTierSixI },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixJ, UIShowSource.WidgetProductIAPPackTierSixJ },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixK, UIShowSource.WidgetProductIAPPackTierSixK },
		{ ProductIAPCurrencyPremium.Variant.PackTierSixL, UIShowSource.WidgetProductIAPPackTierSixL },
	};

	/// <summary>
	/// Casts the base `Data` with `as`, so this is null when there is no data or the data is not a
	/// `ProductIAP`. Every method below checks for or relies on that.
	/// </summary>
	public ProductIAP Product { get { return Data as ProductIAP; } }
	/// <summary>
	/// Resolved every time it is read, never cached, so it always follows the current `Product`.
	/// With a null `Product`, both `is` checks fail and the result is `Untracked`.
	/// </summary>
	public override UIShowSource UIShowSource
	{
		get
		{
			// Premium-currency products are resolved through the static table, keyed by their
			// variant.
			if (Product is ProductIAPCurrencyPremium)
			{
				// Declares the out variable that receives the table value for this variant.
				UIShowSource ui_show_source = UIShowSource.Untracked;
				// `TryGetValue` writes its out argument in both cases, so the value returned is
				// whatever the lookup produced.
				UI_SHOW_SOURCE.TryGetValue((Product as ProductIAPCurrencyPremium).ProductVariant, out ui_show_source);
				return ui_show_source;
			}
			else if (Product is ProductIAPSubscription)
			{
				// Subscriptions are not in the table. Only `CurrencyPremiumA` has a tracked source
				// of its own.
				ProductIAPSubscription.Variant var = (Product as ProductIAPSubscription).ProductVariant;
				switch (var)
				{
					case ProductIAPSubscription.Variant.CurrencyPremiumA:
						return UIShowSource.WidgetProductIAPCurrencyPremiumA;
					default:
						break;
				}
			}
			// Reached by subscription variants other than `CurrencyPremiumA`, by every other
			// `ProductIAP` subtype, and by a null product.
			return UIShowSource.Untracked;
		}
	}

	/// <summary>
	/// Static, so one subscriber hears clicks from every instance of this widget. A subscriber also
	/// stays referenced by the type until it unsubscribes.
	/// </summary>
	public static event Action<WidgetProductIAP> on_purchase_click_event;

	/// <summary>
	/// Runs the purchase pre-checks in order and stops at the first one that fails. Only when all
	/// pass are the listener and the purchase started.
	/// </summary>
	public override void on_purchase_click()
	{
		// Clicks before the IAP plugin is ready are dropped without any message or popup.
		if (!IAPHelper.PluginInitialized)
		{
			return;
		}

		// Offline clicks only show the no-internet popup, tagged with this widget's tracking
		// source. No purchase is attempted.
		if (!NetworkStateManager.isConnected)
		{
			// Passes `UIShowSource` so the popup carries the same tracking source as a purchase
			// would.
			PopupManager.show<PopupNoInternet>(UIShowSource);
		}
		else if (PlayerResourceManager.get_amount(Product.PlayerResourceType) > 1e+308 - Product.get_amount(PlayerResourceType.CurrencyPremium, true, true))
		{
			// The overflow check just above compares the current balance with 1e308 minus the
			// product amount, rather than adding the two, so the sum is never computed near the
			// double limit. For example, a product of 5e307 makes the limit 9.5e307, so any
			// balance above that lands in this branch.
			string body = Localization.Format("DESCRIPTION_PLAYER_RESOURCE_OVERFLOW", StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[PlayerResourceType.CurrencyPremium]);
			// Overflow is reported as a generic error popup, and the purchase is not started.
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), body);
		}
		else
		{
			// A missing coupon widget counts as no coupon.
			CouponType coupon_type = (m_widget_coupon != null)? m_widget_coupon.CouponType : CouponType.Invalid;
			// Bundles the product, the coupon and the tracking source into the metadata handed to
			// `UIManager.listen_for_purchase` on the next line.
			ProductMetaData product_meta_data = new ProductMetaData(Product, coupon_type, UIShowSource);
			// Registered before `purchase()`, so the listener is already in place when the
			// purchase flow starts. `m_parent_ui` is the base-class field passed along with the
			// metadata.
			UIManager.listen_for_purchase(product_meta_data, m_parent_ui);
			// Inherited purchase call. It runs only after all three pre-checks have passed.
			purchase();

			// The null check skips raising the event when nobody has subscribed.
			if (on_purchase_click_event != null)
			{
				on_purchase_click_event(this);
			}
		}
	}

	/// <summary>
	/// Accepts any `ProductIAP`, subclasses included. Null and non-IAP products fail the `is` test.
	/// </summary>
	public override bool is_product_valid(ProductBase product)
	{
		return product is ProductIAP;
	}

	/// <summary>
	/// Fills this widget's own displays first and then calls `base.refresh()` as its last step.
	/// </summary>
	public override void refresh()
	{
		// Without an IAP product, the whole widget is hidden and the method returns early,
		// skipping `base.refresh()` as well.
		if (Product == null)
		{
			NGUITools.SetActive(this.gameObject, false);
			return;
		}

		// Override the default amount.
		double product_amount = 0;
		// Subscriptions show a 30-day total instead of the product amount.
		if (Product is ProductIAPSubscription)
		{
			// For example, a daily amount of 10 displays as 300.
			product_amount = CurrencyPremiumSubscription.AmountPerDay*30;
		}
		else
		{
			// Non-subscription products take their premium-currency amount from the product
			// itself, with both flags set to true.
			product_amount = Product.get_amount(PlayerResourceType.CurrencyPremium, true, true);
		}
		// We want to ignore sale when determining displayed base amount ...
		GiftWithPurchase sale_gift_with_purchase = Product.Gifts.Find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Sale);
		// The sale gift's premium amount, or 0 when the product has no gift of type `Sale`.
		double sale_total = (sale_gift_with_purchase != null)? sale_gift_with_purchase.get_amount(PlayerResourceType.CurrencyPremium, true) : 0;
		// Subtracts the sale bonus so the main label shows the base amount and the sale display
		// shows the bonus separately. For example, a product worth 1200 that includes a 200 sale
		// gift shows 1000 on the main label and 200 on the sale display. This also applies to the
		// 30-day subscription total.
		product_amount -= sale_total;

		// When the base amount label exists, the plain label is shown and the VIP label is hidden
		// by default. The VIP block below may then swap them.
		if (m_label_amount != null)
		{
			// Formats the amount for premium currency using the `Smart` number format.
			UIHelper.set_value(m_label_amount, PlayerResourceType.CurrencyPremium, product_amount, 0, NumberDisplayFormat.Smart, true);
			NGUITools.SetActive(m_label_amount, true);
			// Hides the VIP label here, so a widget that is no longer VIP does not keep showing
			// it.
			NGUITools.SetActive(m_label_amount_vip, false);
		}

		// Any coefficient above zero counts as VIP, and the VIP indicator is toggled to match.
		bool is_vip = VIPManager.CoefficientCurrencyPremium > 0;
		// Shows or hides the VIP indicator to match `is_vip`.
		NGUITools.SetActive(m_display_vip, is_vip);
		// The VIP label needs both the label and VIP status. Otherwise the plain amount label set
		// above stays visible.
		if (m_label_amount_vip != null && is_vip)
		{
			// Copies the text already formatted into `m_label_amount`, so the VIP label shows the
			// same number. It also means this step depends on the amount label having been filled
			// just above.
			UIHelper.set_value(m_label_amount_vip, m_label_amount.text);
			NGUITools.SetActive(m_label_amount, false);
			NGUITools.SetActive(m_label_amount_vip, true);
		}

		// Sale display is optional.
		if (m_display_sale != null)
		{
			// Shown only when a sale gift contributes a positive amount.
			NGUITools.SetActive(m_display_sale, sale_total > 0);
			// Collects every `UILabel` under the sale display so they can all be set at once.
			UILabel[] amounts = m_display_sale.GetComponentsInChildren<UILabel>();
			// Sets each of those labels to the same sale total.
			UIHelper.set_value(amounts, sale_total, NumberDisplayFormat.Smart, true);
		}

		// With a coupon widget present, it is populated from the product and decides whether the
		// purchase button is visible.
		if (m_widget_coupon != null)
		{
			// The `as` cast gives null for subscriptions and any other non-premium IAP product.
			m_widget_coupon.populate(Product as ProductIAPCurrencyPremium);
			// The purchase button stays visible only when the coupon widget reports no coupon
			// (`CouponType.Invalid`).
			NGUITools.SetActive(m_button_purchase, m_widget_coupon.CouponType == CouponType.Invalid);
		}

		// The base refresh comes after this widget's own labels and toggles are set.
		base.refresh();
	}

	/// <summary>
	/// Writes the store price and appraisal text from the product.
	/// </summary>
	protected override void set_price_text()
	{
		// Returns without touching either label when there is no IAP product.
		if (Product == null)
		{
			return;
		}

		// Uses the product's `DisplayPrice` as shown. Nothing is formatted here.
		UIHelper.set_value(m_label_price, Product.DisplayPrice);
		// The appraisal label is updated together with the price.
		UIHelper.set_value(m_label_appraisal, Product.Appraisal);
	}

	/// <summary>
	/// Unsubscribes itself before anything else, so it runs at most once per subscription.
	/// </summary>
	private void on_initialized_listener()
	{
		// Removing the handler first keeps later initialization events from calling this widget
		// again.
		IAPHelper.on_initialized_event -= on_initialized_listener;
		// Fills the price labels once the IAP plugin reports that it is initialized.
		set_price_text();
	}

	/// <summary>
	/// Calls the base setup first, then waits for the IAP plugin if it is not ready yet.
	/// </summary>
	protected override void Awake()
	{
		// Keeps the base class's own setup ahead of the IAP-specific work.
		base.Awake();

		// Subscribes only while the plugin is uninitialized. If the plugin is already ready, no
		// listener is added here.
		if (!IAPHelper.PluginInitialized)
		{
			// Adds the one-shot listener that sets the price text after initialization.
			IAPHelper.on_initialized_event += on_initialized_listener;
		}
	}
}
