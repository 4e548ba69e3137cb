/*
 * Serves as the abstract base for real-money store offers. Subclasses name the IAPHelper offer
 * through OfferKey, OfferName and SaleName, and from that offer this class derives the price tier,
 * the base currency amount, the display price strings and the percent-off. setup subscribes to
 * IAPHelper's purchase-success event, picks a PriceTier from the USD price, reads the base amount
 * from consumable_info and sets up the gifts. finalize_purchase only records the source and starts
 * the store purchase; the grant runs later in on_purchase_successful, when the event reports an
 * offer with this product's OfferID. The price strings are parsed from the store price on first
 * use and then cached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable] public abstract class ProductIAP : ProductBase
{   public PriceTier PriceTier
    {   get; private set;
    }
    /// <summary>
    /// The prefix, then a space only when the prefix is longer than one character, then the amount;
    /// for example, prefix "$" and amount "4.99" give "$4.99".
    /// </summary>
    public string DisplayPrice
    {   get
        {   string price = string.Format("{0}{1}{2}",
                                            DisplayPricePrefix,
                                            DisplayPricePrefix.Length > 1 ? " " : string.Empty,
                                            DisplayPriceAmount);
            // The result can only be empty when both parts are empty, and in that case the
            // localized buy label is shown instead.
            if (string.IsNullOrEmpty(price))
            {   return Localization.Get("LABEL_BUY");
            }

            return price;
        }
    }
    /// <summary>
    /// An empty cache triggers a refetch, so while the offer has no price every read parses again.
    /// </summary>
    public string DisplayPriceAmount
    {   get
        {   if (string.IsNullOrEmpty(m_display_price_amount))
            {   fetch_display_price();
            }

            return m_display_price_amount;
        }
    }
    public string DisplayPricePrefix
    {   get
        {   if (string.IsNullOrEmpty(m_display_price_prefix))
            {   fetch_display_price();
            }

            return m_display_price_prefix;
        }
    }
    /// <summary>
    /// Built from the base amount times the price per premium currency, plus each non-null gift's
    /// appraise(), then rounded up and lowered by 0.01; for example 7.3 becomes 8 and then 7.99.
    /// Dots turn into commas when the store price uses commas, and a non-empty result is cached.
    /// </summary>
    public string Appraisal
    {   get
        {   if (string.IsNullOrEmpty(m_display_price_appraisal))
            {   double p = m_base_amount * ProductManager.calculate_price_per_currency_premium();;
                for (int i = 0; i < Gifts.Count; i++)
                {   if (Gifts[i] != null)
                    {   p += Gifts[i].appraise();
                    }
                }
                p = Math.Ceiling(p) - 0.01;

                m_display_price_appraisal = string.Format("{0}{1}{2}",
                                                        DisplayPricePrefix,
                                                        DisplayPricePrefix.Length > 1 ? " " : string.Empty,
                                                        p.ToString("0.00"));
                if (DisplayPrice.Contains(","))
                {   m_display_price_appraisal = m_display_price_appraisal.Replace('.', ',');
                }
            }

            return m_display_price_appraisal;
        }
    }
    public IAPOffer Offer
    {   get { return IAPHelper.get_offer(OfferName, SaleName); }
    }
    public override bool IsOnSale
    {   get { return CurrencyPremiumSale.IsAvailable; }
    }
    /// <summary>
    /// A non-empty base value wins. Otherwise the result is the truncated (appraisal - display) /
    /// appraisal * 100; for example 7.99 against 4.99 gives 37.5, shown as "37". Parse errors or a
    /// zero on either side give null.
    /// </summary>
    public override string PercentOff
    {   get
        {   if (!string.IsNullOrEmpty(base.PercentOff))
            {   return base.PercentOff;
            }

            double appraisal = 0.0, display = 0.0;
            try
            {   appraisal = double.Parse(Appraisal, System.Globalization.NumberStyles.Currency);
                display = double.Parse(DisplayPriceAmount, System.Globalization.NumberStyles.Currency);
            }
            catch (Exception)
            {   return null;
            }

            if (appraisal == 0.0 || display == 0.0)
            {   return null;
            }

            return ((int)(((appraisal - display) / appraisal) * 100.0)).ToString();
        }
    }
    public virtual PlayerResourceType PlayerResourceType
    {   get { return PlayerResourceType.Invalid; }
    }

    protected const string OFFER_ID_TEMPLATE = "{0}Variant{1}";
    protected const string OFFER_ID_PACK_TEMPLATE = "{0}{1}";
    protected const string OFFER_ID_SALE_TEMPLATE = "{0}Sale{1}";

    /// <summary>
    /// The base currency count, read from the offer's consumable_info in setup; it stays 0 when
    /// there is no offer or no key.
    /// </summary>
    int m_base_amount;

    protected abstract string OfferKey
    {   get;
    }
    protected abstract string OfferName
    {   get;
    }
    protected abstract string SaleName
    {   get;
    }

    /// <summary>
    /// Stored by finalize_purchase and handed to the base finalization when the store reports
    /// success.
    /// </summary>
    ProductSource m_product_source = ProductSource.Invalid;
    string m_display_price_appraisal = string.Empty;
    string m_display_price_amount = string.Empty;
    string m_display_price_prefix = string.Empty;

    public override void setup()
    {   base.setup();

        // Each setup call adds one more handler to the static event.
        IAPHelper.on_purchase_successful_event += on_purchase_successful_listener;

        // The tier starts from tier One's USD price; a parsable USDPrice from the offer replaces
        // that price, and the tier is then worked out again from it.
        PriceTier = PriceTier.One;
        float result = ProductManager.USD_PRICE[PriceTier.One];
        if (Offer != null)
        {   if (!float.TryParse(Offer.USDPrice, out result))
            {
            }
        }
        PriceTier = ProductManager.get_price_tier(result);

        // TryGetValue writes m_base_amount (0 when the key is absent) whenever consumable_info is
        // non-null.
        Dictionary<string, int> consumable_info = (Offer != null) ? Offer.consumable_info : null;
        if ((consumable_info != null) 
                && !consumable_info.TryGetValue(OfferKey, out m_base_amount) 
                && !Offer.has_entitlements())
        {
        }

        setup_gifts();
    }
    /// <summary>
    /// Only starts the store purchase with metrics for the source; is_gift and is_video_purchase
    /// are not used here, and the reward waits for the success event.
    /// </summary>
    public override void finalize_purchase(ProductSource source, bool is_gift = false, bool is_video_purchase = false)
    {   m_product_source = source;
        Offer.purchase(GameMetrics.fetch_product_data(source));
    }

    /// <summary>
    /// Premium currency is the base amount plus the VIP bonus rounded up; for example base 100 with
    /// coefficient 0.155 gives 100 + 16 = 116. Gift amounts for the requested type are added
    /// through GameHelperTycoon.
    /// </summary>
    public double get_amount(PlayerResourceType player_resource_type = PlayerResourceType.CurrencyPremium, bool include_gifts = true, bool include_vip = true)
    {   double result = 0.0;

        if (player_resource_type == PlayerResourceType.CurrencyPremium)
        {   result += m_base_amount;
            if (include_vip)
            {   result += Math.Ceiling(VIPManager.CoefficientCurrencyPremium * m_base_amount);
            }
        }
        if (include_gifts && (Gifts != null))
        {   result += GameHelperTycoon.get_amount(Gifts, player_resource_type, include_vip);
        }

        return result;
    }
    /// <summary>
    /// Gives the share of extra units in the sale offer over the regular one, so 120 against 100
    /// gives 0.2; it returns 0 when there is no sale, when either offer is missing, or when a key
    /// is missing.
    /// </summary>
    public float get_percent_free()
    {   if (!IsOnSale)
        {   return 0.0f;
        }

        IAPOffer offer_sale = IAPHelper.get_offer(SaleName);
        if (offer_sale == null)
        {   return 0.0f;
        }
        IAPOffer offer = IAPHelper.get_offer(OfferName);
        if (offer == null)
        {   return 0.0f;
        }

        int amount_sale = 0;
        if (!offer_sale.consumable_info.TryGetValue(OfferKey, out amount_sale))
        {   return 0.0f;
        }
        int amount = 0;
        if (!offer.consumable_info.TryGetValue(OfferKey, out amount))
        {   return 0.0f;
        }

        return ((float)(amount_sale - amount) / amount);
    }

    /// <summary>
    /// Calls are compiled only in DEBUG or UNITY_EDITOR builds; it skips the store and runs the
    /// base finalization at once.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_purchase(ProductSource source, bool is_gift = false)
    {
        m_product_source = source;
        base.finalize_purchase(m_product_source);
    }
    
    /// <summary>
    /// Subclasses grant their resource, then call this to finish with the source that was recorded.
    /// </summary>
    protected virtual void on_purchase_successful()
    {   base.finalize_purchase(m_product_source);
    }
    
    protected virtual ABVariableInt fetch_abv(GiftWithPurchaseType gift_with_purchase_type)
    {   return null;
    }
    
    /// <summary>
    /// Stops at the first gift whose setup returns false, so later gifts are left without setup.
    /// </summary>
    protected virtual void setup_gifts()
    {
        for (int i = 0; i < Gifts.Count; i++)
        {   if (!Gifts[i].setup())
            {   break;
            }
        }
    }
    /// <summary>
    /// Adds the AB variable's value, for this product's resource type, to the first gift of the
    /// given type; it does nothing when either one is missing.
    /// </summary>
    protected void setup_gift(GiftWithPurchaseType gift_with_purchase_type)
    {   ABVariableInt abv = fetch_abv(gift_with_purchase_type);
        if (abv == null)
        {   return;
        }

        GiftWithPurchase gift = Gifts.Find(x => x.GiftWithPurchaseType == gift_with_purchase_type);
        if (gift == null)
        {   return;
        }
        gift.add_amount(PlayerResourceType, abv.Value);
    }

    void on_purchase_successful_listener(IAPOffer offer)
    {
        // The event fires for every offer, so only a matching OfferID goes on to the grant.
        if ((offer == null) || (Offer == null))
        {   return;
        }
        if (offer.OfferID != Offer.OfferID)
        {   return;
        }
        
        on_purchase_successful();
    }
    /// <summary>
    /// The editor uses USDPrice and devices use the store's localized Price.
    /// </summary>
    void fetch_display_price()
    {
        string price = (Offer == null) ? string.Empty : (Application.isEditor ? Offer.USDPrice : Offer.Price);
        // All three caches are cleared, the appraisal included, so each will be built again later.
        if (string.IsNullOrEmpty(price))
        {   m_display_price_appraisal = string.Empty;
            m_display_price_amount = string.Empty;
            m_display_price_prefix = string.Empty;
            return;
        }

        System.Text.StringBuilder prefix = new System.Text.StringBuilder(price.Length);
        System.Text.StringBuilder amount = new System.Text.StringBuilder(price.Length);
        // Digits, dots and commas go to the amount; other characters go to the prefix only before
        // the first of them and are dropped after it. So "€1,99" gives prefix "€" and amount
        // "1,99", while "1,99 €" gives an empty prefix.
        for (int i = 0; i < price.Length; i++)
        {   char c = price[i];
            if (char.IsDigit(c) || (c == '.') || (c == ','))
            {   amount.Append(c);
            }
            else if (amount.Length == 0)
            {   prefix.Append(c);
            }
        }

        m_display_price_amount = amount.ToString();
        m_display_price_prefix = prefix.ToString();
    }
}
