/*
 * Pairs a premium-currency product with a weight fixed at construction; cache_weight does nothing
 * because the weight never changes.
 */
using UnityEngine;

public class ProductIAPCurrencyPremiumVariantWeight : IWeightedObject
{
    public ProductIAPCurrencyPremiumVariantWeight(ProductIAPCurrencyPremium product, int weight)
    {
        Product = product;
        Weight = weight;
    }

    public ProductIAPCurrencyPremium Product { get; private set; }

    public int Weight { get; private set; }

    public void cache_weight() { }
}
