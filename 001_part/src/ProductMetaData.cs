using UnityEngine;

public class ProductMetaData
{

    public ProductMetaData(ProductIAP product, CouponType coupon_type = CouponType.Invalid, UIShowSource source = UIShowSource.Untracked)
    {
        Product = product;
        CouponType = coupon_type;
        UIShowSource = source;
        // Premium currency amount from the product, doubled only for a BOGO coupon; for
        // example a 100 pack with that coupon records 200.
        Amount = product.get_amount(PlayerResourceType.CurrencyPremium, true, true) * (CouponType == CouponType.BOGO ? 2d : 1d);
    }

    public ProductIAP Product { get; private set; }

    public CouponType CouponType { get; private set; }

    public UIShowSource UIShowSource { get; private set; }

    public double Amount { get; private set; }

    public string OfferID
    {
        get
        {
            // Yields an empty string when there is no product or it has no offer, so callers never
            // get null.
            return (Product != null && Product.Offer != null) ? Product.Offer.OfferID : string.Empty;
        }
    }

}
