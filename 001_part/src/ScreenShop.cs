/*
 * Runs the shop screen, which lists IAP premium-currency products and in-game shop products as
 * sorted rows of up to three in a pooled scroll view. show() reads an optional target (a
 * substring, an IAP variant or a shop variant) from its args into the m_target_* fields.
 * snap_to_target later uses that target once to find the matching row through get_data and snap to
 * it, then clears it. fetch_data builds the rows and records where newly available products sit,
 * and add_widgets rebuilds the pooled widgets to match. Each timer tick updates the countdown and
 * multiplier labels, and any step that sets m_is_data_dirty leads to a refresh(). A purchase plays
 * a flyoff coroutine with input disabled, then either rebuilds the screen or dismisses it.
 */
#region Preamble
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#endregion

public class ScreenShop : ScreenScrollable
{
    /// <summary>
    /// HYPERLINK_IAP_PACK and HYPERLINK_IAP_VANILLA are substrings passed to get_data(string), so
    /// they match any IAP product whose variant name, offer name or offer id contains them;
    /// INFINITE_DURATION fills the timer column for a permanent multiplier in build_info.
    /// </summary>
    public const string HYPERLINK_CURRENCY_SOFT = "CurrencySoftOne";
    public const string HYPERLINK_IAP_PACK      = "CurrencyPremiumPackTierOne";
    public const string HYPERLINK_IAP_VANILLA   = "CurrencyPremiumVariant";
    public const string INFINITE_DURATION       = "∞";

    /// <summary>
    /// Raised with the cached variant name only after a variant hyperlink has found and scrolled to
    /// its row; the string overload of on_hyperlink_click never raises it.
    /// </summary>
    public static event Action<string> on_hyperlink_click_event;

    [SerializeField] private WidgetFeatureInfo m_widget_multiplier_info;
    [SerializeField] private WidgetPlayerResource m_widget_vip;
    [SerializeField] private UnityEngine.GameObject m_display_advisor_double;
    [SerializeField] private UnityEngine.GameObject m_display_advisor_standard;
    [SerializeField] private UnityEngine.GameObject m_display_currency_premium_sale;
    [SerializeField] private UnityEngine.GameObject m_display_new_product;
    [SerializeField] private UILabel m_label_midas_tap_coefficient;
    [SerializeField] private UILabel m_label_vip_level;
    [SerializeField] private UILabel m_label_timed_income_multiplier;
    [SerializeField] private UILabel m_label_timed_income_multiplier_duration;
    [SerializeField] private UILabel m_label_timed_tap_multiplier;
    [SerializeField] private UILabel m_label_timed_tap_multiplier_duration;
    [SerializeField] private UILabel m_label_timer_adivsor;
    [SerializeField] private UILabel m_label_timer_adivsor_double;
    [SerializeField] private UILabel m_label_timer_sale;
    [SerializeField] private UnityEngine.GameObject[] m_display_income_multiplier_active;
    [SerializeField] private UnityEngine.GameObject[] m_display_income_multiplier_inactive;
    [SerializeField] private UnityEngine.GameObject[] m_display_midas_tap_active;
    [SerializeField] private UnityEngine.GameObject[] m_display_midas_tap_inactive;
    [SerializeField] private UnityEngine.GameObject[] m_display_timed_multipliers_active;
    [SerializeField] private UnityEngine.GameObject[] m_display_timed_multipliers_inactive;
    [SerializeField] private UILabel[] m_label_income_multiplier;
    [SerializeField] private UILabel[] m_label_midas_tap;
    [SerializeField] private Color m_color_timed_multiplier_active = new Color();
    [SerializeField] private Color m_color_timed_multiplier_inactive = new Color();
    [SerializeField] private WidgetPlayerResource[] m_widget_income_multiplier;
    /// <summary>
    /// One countdown label per pack widget, reallocated by add_widgets; it starts empty so
    /// on_timer_changed has nothing to write before the first fetch.
    /// </summary>
    private UILabel[] m_label_timer_pack = new UILabel[0];
    /// <summary>
    /// Widgets taken from the pool by add_widgets; they are all returned to the pool at the start
    /// of the next rebuild.
    /// </summary>
    private List<IPoolResource> m_widgets_scrollable = new List<IPoolResource>(6);
    /// <summary>
    /// Product whose rewarded video is in progress; on_incent_complete reads it to know what to
    /// grant.
    /// </summary>
    private ProductBase m_product_video;
    /// <summary>
    /// True when no available advisor product can still level up; it hides both advisor displays
    /// and stops the midnight countdown in on_timer_changed.
    /// </summary>
    private bool m_is_every_advisor_max;
    /// <summary>
    /// The pending scroll target; each invoke_show overload sets one of these three fields and
    /// resets the other two. snap_to_target checks them in the order substring, then IAP, then
    /// shop, and clears all three after use.
    /// </summary>
    private ProductIAPCurrencyPremium.Variant m_target_variant_iap = ProductIAPCurrencyPremium.Variant.Invalid;
    private ProductShop.ProductVariantShop m_target_variant_shop = ProductShop.ProductVariantShop.Invalid;
    private string m_target_sub_string = string.Empty;
    /// <summary>
    /// -1 means no new-product indicator. During fetch_data it briefly holds a sort weight;
    /// afterwards it holds the row index of the newly available product.
    /// </summary>
    private int m_index_new = -1;

    /// <summary>
    /// Variant of the last pack or starter pack met in fetch_data; it is reset to Invalid at the
    /// start of each fetch, so it stays Invalid when no pack is listed.
    /// </summary>
    public static ProductIAPCurrencyPremium.Variant ProductVariant { get; private set; }

    /// <summary>
    /// Flyoff destination for tap rewards: the permanent coefficient label while that label is
    /// active, otherwise the timed tap multiplier label.
    /// </summary>
    public UnityEngine.Transform FlyoffTargetTapMultiplier
    {
        get
        {
            return (GameHelperTycoon.is_active(m_label_midas_tap_coefficient)
                ? m_label_midas_tap_coefficient.transform
                : m_label_timed_tap_multiplier.transform);
        }
    }

    public WidgetPlayerResource WidgetIncomeMultiplier
    {
        get
        {
            return GameHelperTycoon.get_active<WidgetPlayerResource>(m_widget_income_multiplier);
        }
    }

    public WidgetPlayerResource WidgetVIP { get { return m_widget_vip; } }

    #region Event Handling

    /// <summary>
    /// Each button hands a fixed target to an on_hyperlink_click overload. The premium-pack button
    /// goes through the substring overload, so it matches by name rather than by an exact variant.
    /// </summary>
    public void on_adivsors_click()       { on_hyperlink_click(ProductShop.ProductVariantShop.AdvisorOne); }
    public void on_currency_premium_click() { on_hyperlink_click(ProductIAPCurrencyPremium.Variant.Four); }
    public void on_currency_premium_pack_click() { on_hyperlink_click(ScreenShop.HYPERLINK_IAP_PACK); }
    public void on_currency_prestige_click() { on_hyperlink_click(ProductShop.ProductVariantShop.CurrencyPrestige); }
    public void on_currency_soft_click()  { on_hyperlink_click(ProductShop.ProductVariantShop.CurrencySoftOne); }
    public void on_midas_tap_click()      { on_hyperlink_click(ProductShop.ProductVariantShop.MidasTap); }
    public void on_multiplier_click()     { on_hyperlink_click(ProductShop.ProductVariantShop.IncomeMultiplierOne); }
    /// <summary>
    /// Fills the info widget with the six strings from get_multiplier_info; on_timer_changed keeps
    /// it current while it stays active.
    /// </summary>
    public void on_multiplier_info_click()   { m_widget_multiplier_info.set_info(get_multiplier_info()); }

    public void on_vip_click()
    {
        ScreenManager.show<ScreenVIP>(UIShowSource.ScreenShopButtonVIP);
    }

    public void on_watch_video_click(ProductBase product)
    {
        // Stored before the base video flow starts, so the reward callback knows which product to
        // grant.
        m_product_video = product;
        base.on_watch_video_click();
    }

    public override bool on_incent_complete(int points = 0)
    {
        // A result with no points returns before the field is cleared, so the stored product is
        // kept for a later callback.
        if (points <= 0)
            return false;

        ProductBase product = m_product_video;
        // Cleared before the purchase is finalized, so a repeated completion callback finds null
        // and cannot grant the product twice.
        m_product_video = null;

        if (product == null)
            return false;

        // Only timed multiplier videos are counted and time-stamped in ProductManager; other video
        // products are just finalized.
        if (product is ProductShopTimedIncomeMultiplier || product is ProductShopTimedTapMultiplier)
        {
            ProductManager.TimedMultiplierVideos++;
            ProductManager.TimedMultiplierLastActivation = Main.CurrentTime;
        }

        product.finalize_purchase(ProductSource.Shop, false, true);

        return true;
    }

    #endregion

    /// <summary>
    /// Args are checked in priority order: a non-empty string read by get_string(args, 0), then an
    /// IAP variant, then a shop variant. The first one found is routed to invoke_show, and
    /// base.show gets the raw args only when none is present. For example, show(source,
    /// Variant.Four) snaps to the row holding that IAP variant.
    /// </summary>
    public override void show(params object[] args)
    {
        UIShowSource source = GameHelperTycoon.get_enum(args, UIShowSource.Untracked);
        string sub_string = GameHelperTycoon.get_string(args, 0);

        if (!string.IsNullOrEmpty(sub_string))
        {
            invoke_show(sub_string, source);
            return;
        }

        ProductIAPCurrencyPremium.Variant vi_var = GameHelperTycoon.get_enum(args, ProductIAPCurrencyPremium.Variant.Invalid);

        if (vi_var != ProductIAPCurrencyPremium.Variant.Invalid)
        {
            invoke_show(vi_var, source);
            return;
        }

        ProductShop.ProductVariantShop shop_var = GameHelperTycoon.get_enum(args, ProductShop.ProductVariantShop.Invalid);

        if (shop_var != ProductShop.ProductVariantShop.Invalid)
        {
            invoke_show(shop_var, source);
            return;
        }

        base.show(args);
    }

    public override void refresh()
    {
        // Passing m_is_data_dirty lets the base refetch rows through fetch_data only when
        // something marked them stale; snap_to_target is passed along so a pending target can be
        // applied after the rebuild.
        refresh_scrollable_base(m_is_data_dirty, this.snap_to_target);

        // get the player resource that belongs to the current lineage
      PlayerResourceType pr_type = KingdomManager.INCOME_MULTIPLIER[KingdomManager.ActiveLineage];

        UIHelper.set_value(m_label_vip_level, VIPManager.Level);
        UIHelper.set_value(m_label_midas_tap_coefficient, string.Format("{0}x", TapManager.MidasTapCoefficient));

        // Midas tap counts as active when the permanent coefficient or the timed tap coefficient
        // for the current lineage is above 1.
        bool is_midas_tap_active = (
            TapManager.MidasTapCoefficient > 1d
            || TapManager.get_tap_timed_effect_coefficient(KingdomManager.ActiveLineage) > 1d);

        // The income multiplier counts as active when has_amount accepts 2 of the lineage's
        // multiplier resource, or when a timed building effect pushes the coefficient above 1.
        bool is_income_multiplier_active = (
            PlayerResourceManager.has_amount(pr_type, 2d)
            || BuildingManager.get_timed_effect_coefficient(pr_type) > 1d);

        // Order matters: the double display reads the activeSelf value just set on the standard
        // display. So at most one advisor display is on: the standard one on normal days, the
        // double one on IsDoubleAdvisorDay, and neither when every advisor is at max level.
        NGUITools.SetActive(m_display_advisor_standard, !m_is_every_advisor_max && !ProductManager.IsDoubleAdvisorDay);
        NGUITools.SetActive(m_display_advisor_double, !m_is_every_advisor_max && !m_display_advisor_standard.activeSelf);
        NGUITools.SetActive(m_display_income_multiplier_active, is_income_multiplier_active);
        NGUITools.SetActive(m_display_income_multiplier_inactive, !is_income_multiplier_active);
        NGUITools.SetActive(m_display_midas_tap_active, is_midas_tap_active);
        NGUITools.SetActive(m_display_midas_tap_inactive, !is_midas_tap_active);
        NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);
        NGUITools.SetActive(m_display_timed_multipliers_active, ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value);
        NGUITools.SetActive(m_display_timed_multipliers_inactive, !ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value);

        refresh_display_new_product();
    }

    /// <summary>
    /// Lineage-specific widget types and phrases are set before refresh(), so the rows and labels
    /// built there use the active lineage.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();

        NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);

        for(int i = 0; i < m_widget_income_multiplier.Length; i++)
        {
            m_widget_income_multiplier[i].change_player_resource_type(KingdomManager.ActiveIncomeMultipler);
        }

        UIHelper.set_value(m_label_income_multiplier, StringDefinitions.PHRASE_INCOME_MULTIPLIER[KingdomManager.ActiveLineage]);
        UIHelper.set_value(m_label_midas_tap, StringDefinitions.PHRASE_MIDAS_TAP_MULTIPLIER[KingdomManager.ActiveLineage]);
        UIHelper.set_value(m_label_vip_level, VIPManager.Level);

        // Schedules a forced rebuild for the moment VIP runs out; no call is scheduled when VIP is
        // not running.
        if(VIPManager.SecondsRemaining > 0)
        {
            this.wait_to_call(on_vip_expire, (float)VIPManager.SecondsRemaining);
        }

        // Order matters: refresh() builds the rows that snap_to_target searches. on_timer_changed
        // is then called at once so the countdown labels are filled before the first tick.
        refresh();

        snap_to_target();

        start_timer();

        on_timer_changed();
    }

    /// <summary>
    /// Called when screen has dismissed
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Marked dirty so the next show fetches fresh rows instead of reusing the ones from this
        // visit.
        m_is_data_dirty = true;

        // Reset targeting
        m_target_sub_string = string.Empty;
        m_target_variant_iap = ProductIAPCurrencyPremium.Variant.Invalid;
        m_target_variant_shop = ProductShop.ProductVariantShop.Invalid;

        // Reset newly available label flags
        if (m_scrollable_base.Data == null)
            return;

        // Sets WasAvailable on every listed shop product before the screen closes; IAP products in
        // the same rows are skipped by the cast.
        for (int d = 0; d < m_scrollable_base.Data.Length; d++)
        {
            WidgetScrollableShop.WidgetData data = m_scrollable_base.Data[d] as WidgetScrollableShop.WidgetData;

            for (int p = 0; p < data.Products.Count; p++)
            {
                ProductShop product = data.Products[p] as ProductShop;

                if (product != null)
                {
                    product.WasAvailable = true;
                }
            }
        }
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        // Subscribed here so purchases made while the screen is showing can play flyoffs and
        // trigger a rebuild.
        ProductBase.on_product_purchased_event += on_purchased_listener;
    }

    protected override ISortable[] fetch_data()
    {
        ProductVariant = ProductIAPCurrencyPremium.Variant.Invalid;

        List<ProductShop> products_shop = ProductManager.get_available_products_shop();

        List<ProductIAPCurrencyPremium> products_iap_currency_premium = ProductManager.get_available_products_iap_currency_premium();

        List<WidgetScrollableShop.WidgetData> result = new List<WidgetScrollableShop.WidgetData>(products_iap_currency_premium.Count + products_shop.Count);

        WidgetScrollableShop.WidgetData data = null;
        m_index_new = -1;

        int length = products_iap_currency_premium.Count;
        int num_advisors = 0;
        int num_packs = 0;
        int num_iap_widgets = 0;

        // IAP rows: each available product joins the open row, and starter packs are skipped
        // unless an AB variable or EnableAllIAP allows them. A pack or starter pack closes its row
        // at once, and other rows close at three products. Example: [Pack, A, B, C, D] gives rows
        // [Pack], [A,B,C], [D], with num_packs 1 and num_iap_widgets 3.
        for (int d = 0; d < length; d++)
        {
            ProductIAPCurrencyPremium product = products_iap_currency_premium[d];

            if (!product.IsAvailable)
                continue;

			if (product.IsStarterPack && !ABVariables.STARTER_PACK_SHOW_IN_SHOP.Value && !ProductManager.EnableAllIAP)
				continue;

            if (data == null)
                data = new WidgetScrollableShop.WidgetData();

            data.add_product(product);

            if (product.IsPack || product.IsStarterPack)
            {
                ProductVariant = product.ProductVariant;
                num_packs++;
            }

            if (product.IsPack || product.IsStarterPack || data.Products.Count == 3)
            {
                result.Add(data);
                data = null;

                num_iap_widgets++;
            }
        }

        // add any empty pack widgets
        if (data != null)
        {
            result.Add(data);
            num_iap_widgets++;
        }

        data = null;
        // Assumed true until the first pass finds an advisor that is available and below max
        // level.
        m_is_every_advisor_max = true;

        length = products_shop.Count;

        // First pass only counts levelable advisors; the count is used by the second pass to close
        // the advisor row, and by add_widgets.
        for (int d = 0; d < length; d++)
        {
            ProductShopAdvisor product = products_shop[d] as ProductShopAdvisor;

            if (product == null)
                continue;

            if (product.IsAvailable && !product.Advisor.IsMaxLevel)
            {
                m_is_every_advisor_max = false;
                num_advisors++;
            }
        }

        // Second pass groups shop products into rows of three. A row also closes early when an
        // advisor product brings it to num_advisors products. For example, with 2 levelable
        // advisors listed first, the advisor row closes after the second one.
        for (int d = 0; d < length; d++)
        {
            ProductShop product = products_shop[d];

            if (!product.IsAvailable || (product.ProductVariant == ProductShop.ProductVariantShop.AdvisorCustom))
                continue; // this product is not available to be shown right now at the current game state

            if (data == null)
                data = new WidgetScrollableShop.WidgetData();

            data.add_product(product);

            if (product.IsNewlyAvailable)
            {
                // Holds the row's SortWeight at the time of adding, not an index; the largest such
                // weight wins when several new products exist.
                m_index_new = Mathf.Max(m_index_new, data.SortWeight);
            }

            if (data.Products.Count == 3 || (data.Products.Count == num_advisors && product is ProductShopAdvisor))
            {
                result.Add(data);
                data = null;
            }
        }

        SortingHelper.sort<WidgetScrollableShop.WidgetData>(result, SortType.Weight, true);

        // Cleared before the new-index step, so any flag set during this fetch comes only from
        // later events.
        m_is_data_dirty = false;

        if (m_index_new != -1)
        {
            // Turns the stored weight into the index of the first row with that weight in the
            // sorted list. Rows 0 and 1 do not raise the indicator, and Find returning null gives
            // IndexOf -1, which also resets it.
            m_index_new = result.IndexOf(result.Find(x => x.SortWeight == m_index_new));

            if (m_index_new < 2)
            {
                m_index_new = -1;
            }
        }

        // The widgets are rebuilt from the counts here, so their number and kinds match the rows
        // being returned.
        add_widgets(num_packs, num_advisors, num_iap_widgets);

        ISortable[] result_list = result.ToArray();

        return result_list;
    }

    protected override void fetch_seconds()
    {
        // The base countdown follows the packs' remaining time; on_timer_complete fires when it
        // runs out.
        m_seconds = ProductManager.SecondsRemainingPacks;
    }

    protected override void on_timer_changed()
    {
        base.on_timer_changed();

        // Copies the base timer text to every pack label, or "0:00" when there is no base timer
        // label.
        UIHelper.set_value(m_label_timer_pack, m_label_timer != null ? m_label_timer.text : "0:00");

        // When the starter pack is listed and the view sits at the first row, the pack labels show
        // the starter pack countdown instead.
        if (StarterPack.IsAvailable && ABVariables.STARTER_PACK_SHOW_IN_SHOP.Value && m_scrollable_base.ScrollIndex == 0)
        {
            double value = StarterPack.SecondsRemaining;
            UIHelper.set_timer(m_label_timer_pack, value);
        }

        if (!m_is_every_advisor_max)
        {
            double value = Main.SecondsUntilMidnight;
            UIHelper.set_timer(m_label_timer_adivsor_double, value);
            UIHelper.set_timer(m_label_timer_adivsor, value);

            // Within half a second of midnight the advisor rows are marked stale, so the day
            // change is picked up by the refresh at the end of this method.
            if (Main.SecondsUntilMidnight <= 0.5)
            {
                m_is_data_dirty = true;
            }
        }

        // Reacts only to a change in sale availability, toggling the banner and forcing a rebuild
        // because the listed products may differ.
        if (m_display_currency_premium_sale.activeSelf != CurrencyPremiumSale.IsAvailable)
        {
            NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);
            m_is_data_dirty = true;
        }

        UIHelper.set_timer(m_label_timer_sale, CurrencyPremiumSale.SecondsRemaining);

        if (m_widget_multiplier_info.IsActive)
        {
            m_widget_multiplier_info.set_info(get_multiplier_info());
        }

        // income multiplier
        double total_multiplier = BuildingManager.get_income_multiplier(KingdomManager.ActiveIncomeMultipler, 0);
        string current_timer = null;
        TimedEffect effect = BuildingManager.get_next_timed_effect(KingdomManager.ActiveIncomeMultipler, Main.CurrentTime);

        // The duration text stays null, which clears the label, unless the next timed effect
        // exists and still has time left; the label colour only depends on whether such an effect
        // exists.
        if(effect != null)
        {
            if(effect.SecondsRemaining > 0d)
            {
                current_timer = StringDefinitions.build_timer(effect.SecondsRemaining);
            }
        }

        m_label_timed_income_multiplier.color = (effect != null ? m_color_timed_multiplier_active : m_color_timed_multiplier_inactive);
        UIHelper.set_value(m_label_timed_income_multiplier, string.Format("{0}x", total_multiplier));
        UIHelper.set_value(m_label_timed_income_multiplier_duration, current_timer);


        // midas taps
        double total_coefficient = TapManager.get_tap_multiplier(KingdomManager.ActiveLineage);
        current_timer = null;
        effect = TapManager.get_next_timed_tap_effect(KingdomManager.ActiveLineage, Main.CurrentTime);

        if (effect != null)
        {
            if (effect.SecondsRemaining > 0d)
            {
                current_timer = StringDefinitions.build_timer(effect.SecondsRemaining);
            }
        }

        m_label_timed_tap_multiplier.color = (effect != null ? m_color_timed_multiplier_active : m_color_timed_multiplier_inactive);
        UIHelper.set_value(m_label_timed_tap_multiplier, string.Format("{0}x", total_coefficient));
        UIHelper.set_value(m_label_timed_tap_multiplier_duration, current_timer);


        // Every dirty flag set above, or before this tick, leads to at most one refresh here.
        if(m_is_data_dirty)
        {
            refresh();
        }
    }

    protected override void on_timer_complete()
    {
        base.on_timer_complete();

        // The pack timer ran out, so the pack rows are rebuilt at once.
        m_is_data_dirty = true;

        refresh();
    }

    /// <summary>
    /// Returns all previous widgets to the pool, then creates them in a fixed order: one pack
    /// widget per pack, num_advisors / 3 advisor widgets (integer division), two generic shop
    /// widgets, then one IAP widget per non-pack IAP row. Example: packs 1, advisors 5, IAP rows 3
    /// gives 1 + 1 + 2 + 2 = 6 widgets.
    /// </summary>
    private void add_widgets(int num_packs, int num_advisors, int num_iap_widgets)
    {
        for (int i = 0; i < m_widgets_scrollable.Count; i++)
        {
            m_widgets_scrollable[i].return_to_pool();
        }

        m_widgets_scrollable.Clear();

        m_label_timer_pack = new UILabel[num_packs];

        Transform parent = m_scrollable_base.GridTransform;
        int index_order = 0;
        int length = num_packs;

        for (int i = 0; i < length; i++)
        {
            WidgetScrollableShopPack widget = ResourceManager.create<WidgetScrollableShopPack>(UIPrefabReferences.get_resource_id<WidgetScrollableShopPack>(), parent);

            m_label_timer_pack[i] = widget.LabelTimer;
            m_widgets_scrollable.Add(widget);
            // Names are the running creation index zero-padded to three digits ("000", "001",
            // ...), so name order follows creation order.
            widget.name = index_order++.ToString("D3");
        }

        length = num_advisors / 3;

        for (int i = 0; i < length; i++)
        {
            WidgetScrollableShopAdvisor widget = ResourceManager.create<WidgetScrollableShopAdvisor>(UIPrefabReferences.get_resource_id<WidgetScrollableShopAdvisor>(), parent);
            widget.name = index_order++.ToString("D3");
            m_widgets_scrollable.Add(widget);
        }

        length = 2;

        for (int i = 0; i < length; i++)
        {
            WidgetScrollableShop widget = ResourceManager.create<WidgetScrollableShop>(UIPrefabReferences.get_resource_id<WidgetScrollableShop>(), parent);
            widget.name = index_order++.ToString("D3");
            m_widgets_scrollable.Add(widget);
        }

        length = num_iap_widgets - num_packs;

        for (int i = 0; i < length; i++)
        {
            WidgetScrollableShopIAP widget = ResourceManager.create<WidgetScrollableShopIAP>(UIPrefabReferences.get_resource_id<WidgetScrollableShopIAP>(), parent);
            widget.name = index_order++.ToString("D3");
            m_widgets_scrollable.Add(widget);
        }

        // The base countdown writes into the first pack widget's label; the other pack labels get
        // a copy of its text in on_timer_changed.
        m_label_timer = m_label_timer_pack.first();
    }

    /// <summary>
    /// Appends three strings to info: the multiplier lines, the matching timer lines, and the
    /// total. The total starts at 0 and includes the permanent value only when it is above 1, then
    /// adds each timed multiplier. Example: permanent 2 with timed 3 and 1.5 gives three lines and
    /// a total of 6.5.
    /// </summary>
    private void build_info(ref List<string> info, double permenent_multiplier, List<TimedEffect> timed_effects, string key_permanent, string key_timed, string key_total, int body_total)
    {
        StringBuilder builder_multiplier = new StringBuilder();
        StringBuilder builder_timer = new StringBuilder();

        double total_multiplier = 0d;
        int body_count = 0;
        string total_string = null;

        // permanent
        if (permenent_multiplier > 1d)
        {
            total_multiplier = permenent_multiplier;

            GameHelperTycoon.prepend_line(builder_multiplier, Localization.Format(key_permanent, total_multiplier), body_count);
            GameHelperTycoon.prepend_line(builder_timer, INFINITE_DURATION, body_count);

            body_count++;
        }

        // Timed effects.
        if (timed_effects != null)
        {
            for (int d = 0; d < timed_effects.Count; d++)
            {
                TimedEffect effect = timed_effects[d];

                total_multiplier += effect.Multiplier;

                GameHelperTycoon.prepend_line(builder_multiplier, Localization.Format(key_timed, effect.Multiplier), body_count);
                GameHelperTycoon.prepend_line(builder_timer, StringDefinitions.build_timer(effect.SecondsRemaining), body_count);

                body_count++;
            }
        }

        // no active multiplier
        if (total_multiplier <= 1d)
        {
            GameHelperTycoon.prepend_line(builder_multiplier, Localization.Get("LABEL_NONE"), body_count);

            total_string = string.Empty;

            body_count++;
        }
        // active multipler
        else
        {
            total_string = Localization.Format(key_total, total_multiplier);
        }
        // Pad both sides of the body.

        for (int p = (body_total - body_count), i = 0; i < p; i++)
        {
            GameHelperTycoon.prepend_line(builder_multiplier, string.Empty, body_count);
            GameHelperTycoon.prepend_line(builder_timer, string.Empty, body_count);
        }

        info.Add(builder_multiplier.ToString());
        info.Add(builder_timer.ToString());
        info.Add(total_string);
    }

    private string[] get_multiplier_info()
    {
        // Copied into new lists so that removing expired effects below does not change the
        // managers' own collections.
        List<TimedEffect> timed_effects_income_multiplier = new List<TimedEffect>(BuildingManager.get_timed_effects(KingdomManager.ActiveIncomeMultipler));
        List<TimedEffect> timed_effects_tap = new List<TimedEffect>(TapManager.get_tap_timed_effects(KingdomManager.ActiveLineage));

        timed_effects_income_multiplier.RemoveAll(x => x.SecondsRemaining <= 0d);
        timed_effects_tap.RemoveAll(x => x.SecondsRemaining <= 0d);

        double permenent_income_multiplier = PlayerResourceManager.get_amount(KingdomManager.ActiveIncomeMultipler);
        double permenent_tap_coefficient = TapManager.MidasTapCoefficient;

        // Row counts are the live timed effects plus one for a permanent value above 1; the larger
        // count becomes the shared body height for both panels.
        int count_income_multiplier = GameHelperTycoon.count(timed_effects_income_multiplier) + (permenent_income_multiplier > 1 ? 1 : 0);
        int count_tap = GameHelperTycoon.count(timed_effects_tap) + (permenent_tap_coefficient > 1 ? 1 : 0);
        int total_count = Mathf.Max(count_income_multiplier, count_tap);

        // Ends up holding six strings: income lines, income timers, income total, then tap lines,
        // tap timers, tap total.
        List<string> info = new List<string>();

        build_info(
            ref info,
            permenent_income_multiplier,
            timed_effects_income_multiplier,
            "PHRASE_TIMED_INCOME_MULTIPLIER_INFO_PERMANENT", // Key
            "PHRASE_TIMED_INCOME_MULTIPLIER_INFO", // Key
            "PHRASE_TIMED_INCOME_MULTIPLIER_INFO_TOTAL", // Key
            total_count);

        build_info(
            ref info,
            permenent_tap_coefficient,
            timed_effects_tap,
            "PHRASE_TIMED_TAP_MULTIPLIER_INFO_PERMANENT", // Key
            "PHRASE_TIMED_TAP_MULTIPLIER_INFO", // Key
            "PHRASE_TIMED_TAP_MULTIPLIER_INFO_TOTAL", // Key
            total_count);

        return info.ToArray();
    }

    /// <summary>
    /// When already showing, the screen snaps at once; otherwise base.show runs on_show_start,
    /// which snaps after refresh() has built the rows. An empty substring dismisses the screen
    /// instead.
    /// </summary>
    private void invoke_show(string product_sub_string, UIShowSource source)
    {
        m_target_sub_string = product_sub_string;
        m_target_variant_iap = ProductIAPCurrencyPremium.Variant.Invalid;
        m_target_variant_shop = ProductShop.ProductVariantShop.Invalid;

        if (string.IsNullOrEmpty(m_target_sub_string))
        {
            this.dismiss();
        }
        else if (this.IsShowing)
        {
            snap_to_target();
        }
        else
        {
            base.show(source);
        }
    }

    private void invoke_show(ProductIAPCurrencyPremium.Variant variant, UIShowSource source)
    {
        m_target_sub_string = string.Empty;
        m_target_variant_iap = variant;
        m_target_variant_shop = ProductShop.ProductVariantShop.Invalid;

        if (this.IsShowing)
        {
            snap_to_target();
        }
        else
        {
            base.show(source);
        }
    }

    private void invoke_show(ProductShop.ProductVariantShop variant, UIShowSource source)
    {
        m_target_sub_string = string.Empty;
        m_target_variant_shop = variant;
        m_target_variant_iap = ProductIAPCurrencyPremium.Variant.Invalid;

        if (this.IsShowing)
        {
            snap_to_target();
        }
        else
        {
            base.show(source);
        }
    }
    #region Hyperlinks

    /// <summary>
    /// Does nothing when no row holds the variant, so the event is raised only after a successful
    /// scroll.
    /// </summary>
    private void on_hyperlink_click(ProductShop.ProductVariantShop variant)
    {
        WidgetScrollableShop.WidgetData data = get_data(variant);

        if (data == null)
            return;

        m_scrollable_base.scroll_to_data(data);

        if (on_hyperlink_click_event != null)
        {
            on_hyperlink_click_event(EnumCache.PRODUCT_SHOP_VARIANT[variant]);
        }
    }

    private void on_hyperlink_click(ProductIAPCurrencyPremium.Variant variant)
    {
        WidgetScrollableShop.WidgetData data = get_data(variant);

        // When no row holds this exact variant, the substring lookup with HYPERLINK_IAP_VANILLA is
        // tried before giving up.
        if (data == null)
        {
            // If more than one exist, try the vanilla offer variant. Example: CurrencyPremiumTierOne, CurrencyPremiumTierTwo
            data = get_data(HYPERLINK_IAP_VANILLA);
        }

        if (data == null)
            return;

        m_scrollable_base.scroll_to_data(data);

        if (on_hyperlink_click_event != null)
        {
            on_hyperlink_click_event(EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[variant]);
        }
    }

    private void on_hyperlink_click(string variant)
    {
        WidgetScrollableShop.WidgetData data = get_data(variant);

        if (data == null)
        {
            // If more than one exist, try the vanilla offer variant. Example: CurrencyPremiumTierOne, CurrencyPremiumTierTwo
            data = get_data(HYPERLINK_IAP_VANILLA);
        }

        if (data == null)
            return;

        m_scrollable_base.scroll_to_data(data);
    }

    #endregion

    /// <summary>
    /// VIP ending can change what the shop lists, so the rows are rebuilt.
    /// </summary>
    private void on_vip_expire()
    {
        m_is_data_dirty = true;

        refresh();
    }

	private void snap_to_target()
	{
		// Returns without clearing the target when no rows exist yet, so the target stays pending
		// until a later call.
		if (m_scrollable_base.Data == null || m_scrollable_base.Data.Length == 0)
			return;

		WidgetScrollableShop.WidgetData data = null;

		if (!string.IsNullOrEmpty(m_target_sub_string))
		{
			data = get_data(m_target_sub_string);
		}
		else if (m_target_variant_iap != ProductIAPCurrencyPremium.Variant.Invalid)
		{
			data = get_data(m_target_variant_iap);
		}
		else if (m_target_variant_shop != ProductShop.ProductVariantShop.Invalid)
		{
			data = get_data(m_target_variant_shop);
		}

		// The targets are cleared before snapping, so later refreshes do not jump back to them.
		// data stays null when no target is set or none matches, and is passed on as it is.
		m_target_sub_string = string.Empty;
		m_target_variant_iap = ProductIAPCurrencyPremium.Variant.Invalid;
		m_target_variant_shop = ProductShop.ProductVariantShop.Invalid;

		m_scrollable_base.snap_to_data(data);
	}

    /// <summary>
    /// The indicator stays on while the new row lies beyond the current scroll index. Once the user
    /// reaches it, the index is reset so the indicator stays off until the next fetch. Example: new
    /// row 4 is shown at scroll index 2 and cleared at scroll index 4.
    /// </summary>
    private void refresh_display_new_product()
    {
        if (m_index_new > m_scrollable_base.ScrollIndex)
        {
            NGUITools.SetActive(m_display_new_product, true);
        }
        else
        {
            NGUITools.SetActive(m_display_new_product, false);
            m_index_new = -1;
        }
    }

    /// <summary>
    /// Retrieves the scrollable widget data that contains a product
    /// of the given *IAP VARIANT* arg.
    /// </summary>
    /// <param name="variant"></param>
    /// <returns></returns>
    private WidgetScrollableShop.WidgetData get_data(ProductIAPCurrencyPremium.Variant variant)
    {
        if (m_scrollable_base.Data == null)
            return null;

        for (int i = 0; i < m_scrollable_base.Data.Length; i++)
        {
            // Rows are searched in their sorted order, and the first row with a matching product
            // is returned.
            WidgetScrollableShop.WidgetData data = m_scrollable_base.Data[i] as WidgetScrollableShop.WidgetData;

            for (int p = 0; p < data.Products.Count; p++)
            {
                ProductIAPCurrencyPremium product = data.Products[p] as ProductIAPCurrencyPremium;

                if (product != null && product.ProductVariant == variant)
                {
                    return data;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Retrieves the scrollable widget data that contains a product
    /// of the given *SHOP VARIANT* arg.
    /// </summary>
    /// <param name="variant"></param>
    /// <returns></returns>
    private WidgetScrollableShop.WidgetData get_data(ProductShop.ProductVariantShop variant)
    {
        if (m_scrollable_base.Data == null)
            return null;

        for (int d = 0; d < m_scrollable_base.Data.Length; d++)
        {
            WidgetScrollableShop.WidgetData data = m_scrollable_base.Data[d] as WidgetScrollableShop.WidgetData;

            for (int p = 0; p < data.Products.Count; p++)
            {
                ProductShop product = data.Products[p] as ProductShop;

                if (product != null && product.ProductVariant == variant)
                {
                    return data;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Retrieves the scrollable widget data that contains a product
    /// whose variant, offer name or offer id holds the *SUB STRING* arg.
    /// </summary>
    /// <param name="sub_string"></param>
    /// <returns></returns>
    private WidgetScrollableShop.WidgetData get_data(string sub_string)
    {
        // string.Contains is ordinal and case-sensitive. For IAP products, the variant's cached
        // name, offer name and offer id are all tested; for shop products, only the variant's
        // cached name is tested.
        if (m_scrollable_base.Data == null)
            return null;

        for (int d = 0; d < m_scrollable_base.Data.Length; d++)
        {
            WidgetScrollableShop.WidgetData data = m_scrollable_base.Data[d] as WidgetScrollableShop.WidgetData;

            for (int p = 0; p < data.Products.Count; p++)
            {
                ProductIAPCurrencyPremium product_iap = data.Products[p] as ProductIAPCurrencyPremium;

                if (product_iap != null)
                {
                    bool is_variant_match = EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product_iap.ProductVariant].Contains(sub_string);
                    bool is_offer_name_match = product_iap.Offer.Name.Contains(sub_string);
                    bool is_offer_id_match = product_iap.Offer.OfferID.Contains(sub_string);

                    if(is_variant_match || is_offer_name_match || is_offer_id_match)
                    {
                        return data;
                    }
                }

                ProductShop product_shop = data.Products[p] as ProductShop;

                if (product_shop != null && EnumCache.PRODUCT_SHOP_VARIANT[product_shop.ProductVariant].Contains(sub_string))
                {
                    return data;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Asks each scrollable widget for the child widget showing this product; null when no widget
    /// holds it.
    /// </summary>
    private WidgetProductBase fetch_widget(ProductBase product)
    {
        for (int d = 0; d < m_scrollable_base.Widgets.Length; d++)
        {
            WidgetScrollableShop ws = m_scrollable_base.Widgets[d] as WidgetScrollableShop;
            WidgetProductBase widget = ws.fetch_widget(product);

            if (widget != null)
            {
                return widget;
            }
        }

        return null;
    }

    private IEnumerator on_purchased_coroutine(ProductBase product)
    {
        // Waits a frame before acting on the purchase.
        yield return null;

        if (product is ProductShop)
        {
            // if product shop, wait for flyoff
            yield return StartCoroutine(product_shop_coroutine(product as ProductShop));
        }

        // One more frame after the flyoffs before marking the rows stale; a pending rebuild popup
        // dismisses the screen instead of refreshing it.
        yield return null;

        m_is_data_dirty = true;

        if (PopupRebuild.IsPending)
        {
            this.dismiss();
        }
        else
        {
            refresh();
        }
    }

    private IEnumerator product_shop_coroutine(ProductShop product_shop)
    {
        if(product_shop == null)
        {
            yield break;
        }

        // Returns before disabling input when the product has no widget, so no flyoff plays.
        WidgetProductBase widget_product = this.fetch_widget(product_shop);

        if(widget_product == null)
        {
            yield break;
        }

        // Input stays disabled through the one-second wait, the flyoff duration and one extra
        // second, and is enabled again at the end.
        disable_input(this);

        yield return GameHelper.WAIT_FOR_SECOND;

        ProductShopTimedIncomeMultiplier product_timed_income_multiplier = (product_shop as ProductShopTimedIncomeMultiplier);
        ProductShopTimedTapMultiplier product_timed_tap_multiplier = (product_shop as ProductShopTimedTapMultiplier);

        // For timed multipliers, the info panel is opened if closed so the new effect is visible
        // while the flyoff plays.
        if (!m_widget_multiplier_info.IsActive)
        {
            if (product_timed_income_multiplier != null || product_timed_tap_multiplier != null)
            {
                m_widget_multiplier_info.on_button_click();
                this.on_multiplier_info_click();
            }
        }

        float delay = 0f;

        // Tap rewards fly to FlyoffTargetTapMultiplier: a midas tap sends amount 1, a timed tap
        // multiplier sends its Amount. Other products fly their player resource from the widget,
        // and prestige currency uses PreviousPurchaseAmount.
        if ((product_shop is ProductShopMidasTap) || product_timed_tap_multiplier != null)
        {
            double product_amount = 1d;

            if (product_timed_tap_multiplier != null)
            {
                product_amount = product_timed_tap_multiplier.Amount;
            }

            delay = FlyoffManager.show_midas_tap_flyoffs(
                this,
                product_shop.LineageType,
                product_amount,
			    0f,
			    widget_product.TransformWidgetAttach,
			    FlyoffTargetTapMultiplier) + 1f;
        }
        else
        {
            double product_amount = product_shop is ProductShopCurrencyPrestige ? (product_shop as ProductShopCurrencyPrestige).PreviousPurchaseAmount : product_shop.Amount;

            delay = FlyoffManager.show_player_resource_flyoffs(
                this,
                product_shop.PlayerResourceType,
                product_amount,
			    0f,
			    widget_product.TransformWidgetAttach) + 1f;
        }

        yield return new WaitForSeconds(delay);

        enable_input(this);
    }

    #region Listener Methods

    protected override void on_game_unpause_listener()
    {
        // Skipped while hidden, during a flyoff (input disabled) or while a purchase is pending,
        // so the rows are not rebuilt in the middle of a purchase.
        if (!IsShowing || IsInputDisabled || UIManager.IsPurchasePending)
            return;

        m_is_data_dirty = true;

        base.on_game_unpause_listener();
    }

    private void on_purchased_listener(ProductBase product, ProductSource source)
    {
        // Purchases made while the screen is hidden get no flyoff here; on_dismiss_start marked
        // the data dirty, so the next show fetches fresh rows.
        if (!IsShowing)
            return;

        StartCoroutine(on_purchased_coroutine(product));
    }

    /// <summary>
    /// Rechecks the new-product indicator against the scroll position each time scrolling stops.
    /// </summary>
    private void on_stopped_moving_listener()
    {
        refresh_display_new_product();
    }

    protected override void Awake()
    {
        base.Awake();

        // Subscribed once in Awake, so scroll-stop events are handled whether or not listeners are
        // added on show.
        m_scrollable_base.OnStoppedMoving += on_stopped_moving_listener;
    }
    #endregion
}
