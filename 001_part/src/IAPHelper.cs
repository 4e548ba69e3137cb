/*
 * Wraps the IAPManager singleton behind static calls and re-raises its events as IAPHelper's own
 * static events. The manager is fetched lazily through IAPManagerInstance, and that same first
 * access subscribes the private listeners. Until some member such as process_sales or get_offer
 * has touched the manager, none of the public events fire and PluginInitialized stays false. The
 * listeners record PluginInitialized and IsSaleActive before forwarding. Offer lookups go through
 * get_offer_by_name, and a disabled offer can be swapped for an override or sale offer.
 */
using System;
using UnityEngine;

public static class IAPHelper
{
    private static IAPManager m_iap_manager_instance = null;

    private static IAPManager IAPManagerInstance
    {
        get
        {
            // Caching and subscribing happen together, so the listeners attach once per cached
            // manager rather than on every access.
            if (m_iap_manager_instance == null)
            {
                m_iap_manager_instance = IAPManager.Instance;
                init(m_iap_manager_instance);
            }

            return m_iap_manager_instance;
        }
    }

    public static bool PluginInitialized { get; private set; }

    public static event Action on_initialized_event;
    public static event Action<IAPOffer> on_purchase_successful_event;
    public static event Action<string> on_purchase_failed_event;
    public static event Action<string> on_purchase_initiated_event;
    public static event Action<IIAPSale, IIAPSale> on_active_sale_changed_event;

    // Unused
    public static event Action<string> OnRestoreTransactionsFailedEvent
    {
        add { }
        remove { }
    }

    // Unused
    public static event Action OnRestoreTransactionsFinishedEvent
    {
        add { }
        remove { }
    }

    public static bool IsSaleActive { get; private set; }

    private static void init(IAPManager iap_manager)
    {
        iap_manager.on_initialized_event += on_initialized_listener;
        iap_manager.on_purchase_successful_event += on_purchase_successful_listener;
        iap_manager.on_purchase_failed_event += on_purchase_failed_listener;
        iap_manager.on_purchase_initiated_event += on_purchase_initiated_listener;
        iap_manager.on_active_sale_changed_event += on_active_sale_changed_listener;
    }

    public static void process_sales()
    {
        IAPManagerInstance.process_sales();
    }

    public static void restore_transactions()
    {
        IAPManagerInstance.restore_transactions();
    }

    // Returns the overriden IAPOffer if needed
    public static IAPOffer get_offer(string offer_name, string override_name = null)
    {
        var ret = IAPManagerInstance.get_offer_by_name(offer_name);
        if (ret == null)
        {
            Debug.LogError(string.Format("No offer for {0} in IAPManagerInstance", offer_name));
            return null;
        }

        // When the named offer is disabled and an override name is given, the override lookup is
        // returned as is, so the result can still be null without the error log. An enabled offer
        // is returned even if an override name is passed.
        if (!ret.OfferEnabled && !string.IsNullOrEmpty(override_name))
            ret = IAPManagerInstance.get_offer_by_name(override_name);

        return ret;
    }

    // Returns true if given offer is being overriden by given sale
    public static bool is_on_sale(string offer_name, string sale_name)
    {
        // True only when the offer exists and is disabled and the sale offer exists and is
        // enabled. A disabled offer with an enabled sale gives true; an enabled offer gives false
        // whatever the sale.
        var offer = IAPManagerInstance.get_offer_by_name(offer_name);
        if (offer == null || offer.OfferEnabled)
            return false;

        var sale = IAPManagerInstance.get_offer_by_name(sale_name);
        if (sale != null && sale.OfferEnabled)
            return true;

        return false;
    }

    private static void on_initialized_listener()
    {
        // Set before forwarding so subscribers to on_initialized_event already read
        // PluginInitialized as true.
        PluginInitialized = true;

        if (on_initialized_event != null)
            on_initialized_event();
    }

    private static void on_purchase_successful_listener(IAPOffer offer)
    {
        if (on_purchase_successful_event != null)
            on_purchase_successful_event(offer);
    }

    private static void on_purchase_failed_listener(string reason)
    {
        if (on_purchase_failed_event != null)
            on_purchase_failed_event(reason);
    }

    private static void on_purchase_initiated_listener(string sku)
    {
        if (on_purchase_initiated_event != null)
            on_purchase_initiated_event(sku);
    }

    private static void on_active_sale_changed_listener(IIAPSale old_sale, IIAPSale new_sale)
    {
        // A null new sale means no sale is running; the flag is updated before subscribers run so
        // they read the new value.
        IsSaleActive = new_sale != null;

        if (on_active_sale_changed_event != null)
            on_active_sale_changed_event(old_sale, new_sale);
    }
}
