/*
 * Shop row for premium-currency purchases. It reuses the base populate, then gives each IAP widget
 * the product at its index as a ProductIAPCurrencyPremium. Searching and refreshing touch only
 * those widgets.
 */
using UnityEngine;

public class WidgetScrollableShopIAP : WidgetScrollableShop
{
    [SerializeField] WidgetProductIAP[] m_widgets_iap = null;

    public override WidgetProductBase fetch_widget(ProductBase product)
    {
        for (int i = 0; i < m_widgets_iap.Length; ++i)
        {
            if (m_widgets_iap[i].Product == product)
                return m_widgets_iap[i];
        }

        return null;
    }

    public override void populate(object data)
    {
        base.populate(data);

        if (m_data == null)
            return;

        for (int i = 0; i < m_widgets_iap.Length; ++i)
        {
            ProductBase product = m_data.Products.value_or_default(i);

            // Products of any other type reach the widget as null because of the as cast.
            m_widgets_iap[i].populate(product as ProductIAPCurrencyPremium);
        }
    }

    public override void refresh()
    {
        for (int i = 0; i < m_widgets_iap.Length; ++i)
            m_widgets_iap[i].refresh();
    }
}
