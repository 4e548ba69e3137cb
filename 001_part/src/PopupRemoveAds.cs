/*
 * Product pack popup that stores the shown product's variant in a static property, or Invalid when
 * no product is passed.
 */
using UnityEngine;

public class PopupRemoveAds : PopupProductPack
{
	public static ProductIAPCurrencyPremium.Variant ProductVariant { get; private set; }

	public override void show(params object[] args)
	{
		var product_iap = GameHelperTycoon.get<ProductIAPCurrencyPremium>(args);

		ProductVariant = product_iap != null ? product_iap.ProductVariant : ProductIAPCurrencyPremium.Variant.Invalid;

		base.show(args);
	}
}
