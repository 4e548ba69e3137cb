/*
 * Shop row holding a single pack widget that receives the first product of the row data.
 * fetch_widget matches only that widget, and LabelTimer exposes its timer label to callers.
 */
using UnityEngine;
using System.Diagnostics;

public class WidgetScrollableShopPack : WidgetScrollableShop
{
    [SerializeField] WidgetProductPack m_widget_pack = null;

    public UILabel LabelTimer { get { return m_widget_pack.LabelTimer; } }

    public override WidgetProductBase fetch_widget(ProductBase product)
    {
        if (m_widget_pack.Product == product)
            return m_widget_pack;

        return null;
    }

    public override void populate(object data)
    {
        base.populate(data);

        if (m_data == null)
            return;

        m_widget_pack.populate(m_data.Products.first());
    }

    public override void refresh()
    {
        m_widget_pack.refresh();
    }

    /// <summary>
    /// The Conditional attributes remove every call to this method unless UNITY_EDITOR or DEBUG is
    /// defined.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    void editor_validate()
    {
        ProductBase product = m_data.Products.first();

        if (m_data.Products.Count != 1)
        {
            string ids = string.Empty;
            m_data.Products.ForEach((x) => ids += x.get_variant() + ", ");
        }

        else if(product != null && !(product is ProductIAPCurrencyPremium))
        {
        }
    }
}
