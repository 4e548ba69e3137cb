/*
 * Sells a store subscription whose only real variant, CurrencyPremiumA, uses the offer
 * "CurrencyPremiumSubscriptionA" with the key "CurrencyPremium" and has no sale offer. It is
 * available only while an AB flag is on and the player level reaches an AB-set minimum. On store
 * success it starts CurrencyPremiumSubscription before the base finalization. Any other variant
 * gets empty offer names and the Invalid resource type, and is never available.
 */
using System;
using UnityEngine;

[Serializable]  public class ProductIAPSubscription : ProductIAP
{   public enum Variant
    {   Invalid = -1,

        CurrencyPremiumA
    }

    public override bool IsAvailable
    {   get {
            // Both AB values are read on every access, and the level check is inclusive, so a
            // player at exactly the required level qualifies.
            if (m_variant == Variant.CurrencyPremiumA)
            {   return ((ABVariable<bool>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_ENABLED).Value
                        && (PlayerManager.Level >= ((ABVariable<int>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_REQUIRED_LEVEL).Value);
            }

            return false;
        }
    }
    public override PlayerResourceType PlayerResourceType
    {   get
        {   if (m_variant == Variant.CurrencyPremiumA)
            {   return PlayerResourceType.CurrencyPremium;
            }

            return PlayerResourceType.Invalid;
        }
    }
    public ProductIAPSubscription.Variant ProductVariant
    {   get { return m_variant; }
    }

    protected override string OfferKey
    {   get {
            if (m_variant == Variant.CurrencyPremiumA)
            {   return "CurrencyPremium";
            }

            return string.Empty;
        }
    }
    protected override string OfferName
    {   get {
            if (m_variant == Variant.CurrencyPremiumA)
            {   return OfferKey + "SubscriptionA";
            }
            
            return string.Empty;
        }
    }
    protected override string SaleName
    {   get { return string.Empty; }
    }

    [SerializeField] Variant m_variant = Variant.Invalid;

    public override void editor_validate()
    {   string variant = EnumCache.PRODUCT_IAP_SUBSCRIPTION_VARIANT[m_variant];
    }

    public override string get_variant()
    {   return EnumCache.PRODUCT_IAP_SUBSCRIPTION_VARIANT[ProductVariant];
    }
    /// <summary>
    /// The subscription starts before the base finalization, and an exception from that base step
    /// is caught so the subscription stays started.
    /// </summary>
    protected override void on_purchase_successful()
    {   if (m_variant == Variant.CurrencyPremiumA)
        {   CurrencyPremiumSubscription.start();
        }

        try
        {   base.on_purchase_successful();
        }
        catch (Exception)
        {
        }
    }
}
