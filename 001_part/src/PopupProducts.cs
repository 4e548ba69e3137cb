/*
 * Base for popups that list products in widgets under a parent transform. On show and when the
 * timer completes, the widgets are fetched in sorted order from the parent's direct children, and
 * subclasses fill m_products through fetch_products. Products are then matched to the widgets in
 * order. fetch_widget finds the widget showing a given product by reference.
 */
using UnityEngine;

public abstract class PopupProducts : PopupBase
{

    /* PROTECTED
     *
     *
     *
     *
     * Properties
     * Properties
     * Properties
     */
    protected ProductBase[] m_products;


    /* PROTECTED
     *
     *
     *
     *
     * Misc
     * Misc
     * Misc
     */
    protected virtual void fetch_widgets_product()
    {
        m_widgets_product = GameHelper.get_sorted_components_in_direct_children<WidgetProductBase>(m_widget_product_parent, true);
    }

    protected virtual void refresh_widgets_product()
    {
        fetch_widgets_product();
        fetch_products();

        var product_index = 0;

        // Each widget takes the next product only if it accepts it; otherwise the widget is hidden
        // and the product waits for a later widget. E.g. products A and B with widgets w0, w1 and
        // w2, where w0 rejects A, gives w0 hidden, A in w1 and B in w2.
        for (var widget_index = 0; widget_index < m_widgets_product.Length; ++widget_index)
        {
            if (m_products.is_index_valid(product_index) &&
                m_widgets_product[widget_index].is_product_valid(m_products[product_index]))
            {
                m_widgets_product[widget_index].populate(m_products[product_index++]);
                continue;
            }

            NGUITools.SetActive(m_widgets_product[widget_index], false);
        }
    }


    /* OVERRIDES
     *
     *
     *
     *
     * PopupBase
     * PopupBase
     * PopupBase
     */
    protected override void on_show_start()
    {
        base.on_show_start();
        refresh_widgets_product();
    }

    protected override void on_timer_complete()
    {
        base.on_timer_complete();
        refresh_widgets_product();
    }

    /* ABSTRACT
     *
     *
     *
     *
     * Misc
     * Misc
     * Misc
     */
    protected abstract void fetch_products();


    /* PROTECTED
     *
     *
     *
     *
     * Misc
     * Misc
     * Misc
     */
    protected WidgetProductBase fetch_widget(ProductBase product)
    {
        // A null product matches no widget and returns null.
        if (product == null)
        {
            return null;
        }

        for (var widget_index = 0; widget_index < m_widgets_product.Length; ++widget_index)
        {
            // Widgets are compared by reference to their Data, and Data that is not a ProductBase
            // never matches.
            var widget_product = m_widgets_product[widget_index].Data as ProductBase;
            if (widget_product == product)
            {
                return m_widgets_product[widget_index];
            }
        }

        return null;
    }


    /* DATA
     *
     *
     *
     *
     * Private
     */
    [SerializeField] private Transform m_widget_product_parent;


    /* DATA
     *
     *
     *
     *
     * Private
     */
    private WidgetProductBase[] m_widgets_product;
}
