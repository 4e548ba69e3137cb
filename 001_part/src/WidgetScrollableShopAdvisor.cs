/*
 * Shop row whose products are advisors. After the base populate, each advisor widget gets the
 * product at its index, cast to ProductShopAdvisor. fetch_widget and refresh work on the advisor
 * widgets instead of the base shop widgets.
 */
using UnityEngine;

/// <summary> Advisor shop scrollable panel prefab specific logic. </summary>
public class WidgetScrollableShopAdvisor : WidgetScrollableShop
{
    [SerializeField] WidgetProductShopAdvisor[] m_widgets_advisor = null;

    public override WidgetProductBase fetch_widget(ProductBase product)
    {
        for (int i = 0; i < m_widgets_advisor.Length; ++i)
        {
            if (m_widgets_advisor[i].Product == product)
                return m_widgets_advisor[i];
        }

        return null;
    }

    public override void populate(object data)
    {
        base.populate(data);

        // The base populate has already hidden the row when data is missing.
        if (m_data == null)
            return;

        for(int i = 0; i < m_widgets_advisor.Length; ++i)
        {
            ProductBase product = m_data.Products.value_or_default(i);

            // A product that is not a ProductShopAdvisor is passed as null because of the as cast.
            m_widgets_advisor[i].populate(product as ProductShopAdvisor);
        }
    }

    public override void refresh()
    {
        for (int i = 0; i < m_widgets_advisor.Length; ++i)
            m_widgets_advisor[i].refresh();
    }
}
