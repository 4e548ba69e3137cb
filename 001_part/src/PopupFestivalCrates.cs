/*
 * Festival shop popup listing festival crates, video-reward products and a premium pack.
 * fetch_products builds the product list and picks the tier-zero festival pack, publishing its
 * variant statically. Each timer tick subtracts half a second from the midnight and video-wait
 * counts, and products refresh when the video wait ends. A completed rewarded video finalizes the
 * chosen product and marks the popup pending, so show_if_pending can reopen it. A festival state
 * change dismisses the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupFestivalCrates : PopupProducts
{
    [SerializeField] WidgetPlayerResource m_widget_currency_festival;
    [SerializeField] WidgetProductIAP[]   m_widget_product_pack;

    [SerializeField] GameObject[] m_display_multi;
    [SerializeField] GameObject[] m_display_single;

    [SerializeField] UILabel[] m_labels_timer;
    [SerializeField] UILabel[] m_labels_timer_tap;

    ProductIAPCurrencyPremium m_product_pack;
    ProductFestivalVideo      m_product_video;
    double m_seconds_tap;
    double m_seconds_until_midnight;

    public static ProductIAPCurrencyPremium.Variant ProductVariant { get; private set; }
    public static bool IsPending { get; set; }

    public WidgetPlayerResource WidgetCurrencyFestival { get { return m_widget_currency_festival; } }

    public static bool show_if_pending(UIShowSource source)
    {
        if (!IsPending)
        {
            return false;
        }

        PopupManager.show<PopupFestivalCrates>(source);
        IsPending = false;
        return true;
    }

    /// <summary>
    /// Requires both a positive point count and a selected video. The selection is cleared after
    /// finalizing, so a repeated completion returns false.
    /// </summary>
    public override bool on_incent_complete(int points = 0)
    {
        if (points <= 0)
        {
            return false;
        }

        if (m_product_video == null)
        {
            return false;
        }

        m_product_video.finalize_purchase(ProductSource.Festival, false, true);
        m_product_video = null;
        IsPending       = true;

        return true;
    }

    public void watch_video(ProductFestivalVideo product)
    {
        // Ignores the request while the popup is hidden, while input is disabled, or for a
        // missing, invalid or unavailable product.
        if (!IsShowing || IsInputDisabled || product == null || product.ProductVariant == ProductFestivalVideo.Variant.Invalid || !product.IsAvailable)
        {
            return;
        }

        m_product_video = product;
        on_watch_video_click();
    }

    protected override void fetch_products()
    {
        var products_crate = ProductManager.ProductsFestivalCrate;
        var products_video = ProductManager.ProductsFestivalVideo;

        // Crate products come first, then video products, each in the manager's order.
        var products = new List<ProductBase>();
        for (int i = 0; i < products_crate.Length; ++i)
        {
            products.Add(products_crate[i]);
        }

        for (int i = 0; i < products_video.Length; ++i)
        {
            products.Add(products_video[i]);
        }

        m_products = products.ToArray();

        var tier_zero   = ProductManager.get_price_tier(ProductTier.Zero);
        m_product_pack = ProductManager.get_product_festival(tier_zero);
        m_product_pack.refresh();

        ProductVariant = m_product_pack.ProductVariant;
    }

    protected override void refresh_widgets_product()
    {
        base.refresh_widgets_product();

        for (int i = 0; i < m_widget_product_pack.Length; ++i)
        {
            m_widget_product_pack[i].populate(m_product_pack);
        }

        NGUITools.SetActive(m_display_multi, ABVariables.FESTIVAL_VIDEO_PRODUCTS_AVAILABLE.Value);
        NGUITools.SetActive(m_display_single, !ABVariables.FESTIVAL_VIDEO_PRODUCTS_AVAILABLE.Value);

        start_timer();
    }

    protected override void fetch_seconds()
    {
        m_seconds             = System.Math.Floor(FestivalManager.SecondsRemaining);
        m_seconds_until_midnight = System.Math.Floor(Main.SecondsUntilMidnight);

        var crate = ProductManager.ProductsFestivalVideo.first();
        // With no video product, the tap countdown starts at 0 and stays idle.
        m_seconds_tap = crate != null ? System.Math.Floor(crate.SecondsRemaining) : 0;
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
    }

    protected override void on_timer_changed()
    {
        base.on_timer_changed();

        // Each tick takes half a second off the local counts instead of refetching them.
        m_seconds_until_midnight -= 0.5;
        UIHelper.set_timer(m_labels_timer, m_seconds_until_midnight);

        if (m_seconds_tap <= 0)
        {
            return;
        }

        // When the count crosses zero the products refresh, which calls start_timer again. For
        // example, 0.5 falls to 0 and triggers the refresh, while a count already at 0 is skipped
        // above.
        m_seconds_tap -= 0.5;

        if (m_seconds_tap > 0)
        {
            UIHelper.set_timer(m_labels_timer_tap, m_seconds_tap);
        }
        else
        {
            refresh_widgets_product();
        }
    }

    protected override void on_timer_complete()
    {
        refresh_widgets_product();
    }

    void on_festival_state_changed_listener()
    {
        dismiss();
    }
}
