/*
 * Runs the reward crate screen: crate product widgets with price and affordability highlighting,
 * Facebook connect, invite and request panels, an offer-wall entry and a countdown to midnight.
 * on_show_start prices and fills each product widget before refresh sets panel visibility from the
 * login state and ABVariables flags, and login and logout events call refresh again. On dismiss,
 * the crate notice is suppressed for each tier the player can afford.
 */
using UnityEngine;

public class ScreenRewardCrates : ScreenBase
{
    [SerializeField] GameObject m_display_cost_reset_timer = null;
    [SerializeField] GameObject m_display_default = null;
    [SerializeField] GameObject m_display_facebook_connect = null;
    [SerializeField] GameObject m_display_facebook_invite = null;
    [SerializeField] GameObject m_display_ironsource = null;
    [SerializeField] GameObject m_display_products = null;

    [SerializeField] WidgetPlayerResource m_widget_crate_key = null;

    [SerializeField] GameObject[] m_display_inbox_overlay = null;
    [SerializeField] GameObject[] m_display_request_overlay = null;

    [SerializeField] WidgetProductRewardCrate[] m_widgets_product = null;

    public Transform DisplayFacebookConnectTransform { get { return m_display_facebook_connect.transform; } }

    public Transform DisplayProductTransform { get { return m_display_products.transform; } }

    public WidgetPlayerResource WidgetCrateKey { get { return m_widget_crate_key; } }

    public void on_facebook_invite_click()
    {
        // Connectivity is checked first, then login; the app invite is sent only when both pass,
        // and each failure shows its own popup.
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.show<PopupNoInternet>(UIShowSource.ScreenRewardCratesButtonInvite);
        }
        else if (!GCFacebookManager.Instance.IsLoggedIn)
        {
            PopupManager.show<PopupFacebookInfo>(UIShowSource.ScreenRewardCratesButtonInvite);
        }
        else
        {
            GCFacebookManager.Instance.show_app_invite_request(
                Localization.Get("DESCRIPTION_FACEBOOK_APP_INVITE"),
                Localization.Get("TITLE_FACEBOOK_APP_INVITE"),
                "AppInvite");
        }
    }

    public void on_facebook_request_click()
    {
        show_facebook_request(PlayerResourceType.CrateKey);
    }

    // Interface

    public override void on_iron_source_click()
    {
        // This screen is dismissed before the vault popup or the base handler runs.
        dismiss();

        if (IncentivizeManager.has_points(IncentType.IronSource))
        {
            PopupManager.show<PopupRewardVault>(IncentType.IronSource, UIShowSource.ScreenRewardCratesButtonIronSource);
        }
        else
        {
            base.on_iron_source_click();
        }
    }

    public override void refresh()
    {
        base.refresh();

        // Without a Facebook manager instance the panel toggles below are skipped, and only
        // base.refresh has run.
        if (GCFacebookManager.Instance == null)
        {
            return;
        }

        NGUITools.SetActive(m_display_cost_reset_timer, ABVariables.SOCIAL_REWARD_CRATE_SHOW_RESET_TIMER.Value);

        NGUITools.SetActive(m_display_facebook_connect, !GCFacebookManager.Instance.IsLoggedIn);
        // The invite panel shows only while the connect panel is hidden, that is, when logged in.
        NGUITools.SetActive(m_display_facebook_invite, !GameHelperTycoon.is_active(m_display_facebook_connect));
        NGUITools.SetActive(m_display_default, !ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value);
        NGUITools.SetActive(m_display_ironsource, ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value);

        // The inbox and request overlays are mutually exclusive, chosen by whether requests are
        // pending.
        NGUITools.SetActive(m_display_inbox_overlay, GCFacebookManager.Instance.AreRequestsPending);
        NGUITools.SetActive(m_display_request_overlay, !GCFacebookManager.Instance.AreRequestsPending);
    }

    // Handlers

    protected override void on_show_start()
    {
        base.on_show_start();
        FacebookRewardManager.clean_up_requests();

        bool animated_affordable = false;
        
        ProductRewardCrate[] products = ProductManager.ProductsRewardCrate;
        // Walks from last to first, so the highest-index affordable crate is the one highlighted;
        // products needs at least as many entries as m_widgets_product.
        for (int i = m_widgets_product.Length - 1; i >= 0 ; --i)
		{
            ProductRewardCrate data_product = products[i];
            // The price is updated before populate and before the affordability check below.
            data_product.update_price();

            WidgetProductRewardCrate widget_product = m_widgets_product[i];
            widget_product.populate(data_product);

            // Only the first affordable product found plays the tween and all others are reset,
            // e.g. with crates 0 and 2 affordable only crate 2 animates.
            if (!animated_affordable && PlayerResourceManager.has_amount(data_product.Price))
            {
                UIHelper.play(widget_product.TweenAffordable, true);
                animated_affordable = true;
            }
            else
            {
                UIHelper.reset(widget_product.TweenAffordable);
            }
		}

        refresh();
        start_timer();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        ProductRewardCrate[] products = ProductManager.ProductsRewardCrate;
        for (int i = 0; i < m_widgets_product.Length; ++i)
		{
            ProductRewardCrate data_product = products[i];
            // On leaving, the crate notice is suppressed for every tier the player can afford.
            if (PlayerResourceManager.has_amount(data_product.Price))
            {
                NoticeManager.set_reward_crate_suppressed(data_product.TierType, true);
            }
        }
    }

    // Timer

    protected override void fetch_seconds()
    {
        m_seconds = Main.SecondsUntilMidnight;
    }

    protected override void on_timer_complete()
    {
        base.on_timer_complete();
        // Restarts the countdown to the next midnight after each expiry.
        start_timer();
    }

    // Notifications

    protected override void add_listeners()
    {
        base.add_listeners();

        GCFacebookManager.on_login_complete_event += on_login_complete_listener;
        GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;
    }

    void on_login_complete_listener()
    {
        refresh();
    }
    
    void on_logout_complete_listener()
    {
        refresh();
    }
}
