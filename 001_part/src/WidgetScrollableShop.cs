/*
 * Pooled scrollable row that lays out a group of shop products. WidgetData collects the products
 * for one row and derives its sort key from them. populate binds that data to the row's product
 * widgets, subclasses extend it with their own widget arrays, and fetch_widget finds which widget
 * shows a given product. return_to_pool hides the row and hands it back to ResourceManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetScrollableShop : WidgetScrollable, IPoolResource
{
    #region Nested Classes

    /// <summary> Data to be bound to the prefab. </summary >
    public class WidgetData : ISortable
    {
        public List<ProductBase> Products { get; private set; }

        //! ISortable functionality.
        public string DisplayName { get; private set; }
        public string UniqueID { get; private set; }
        /// <summary>
        /// Starts at int.MaxValue so the first added product's weight always becomes the minimum.
        /// </summary>
        public int SortWeight { get; private set; }

        public WidgetData()
        {
            SortWeight = int.MaxValue;
        }

        public void add_product(ProductBase product)
        {
            if (Products == null)
                Products = new List<ProductBase>(3);

            Products.Add(product);

            // SortWeight ends up as the lowest weight of all added products; adding weights 5 then
            // 2 gives 2.
            for (int i = 0; i < Products.Count; ++i)
                SortWeight = Mathf.Min(SortWeight, product.SortWeight);

            // The sort weight, as text, serves as both name and ID, so two rows with the same
            // lowest weight share an ID.
            UniqueID = DisplayName = SortWeight.ToString();
        }
    }
    #endregion

    /// <summary> Up to three shop products per shop scrollable. </summary>
    [SerializeField] WidgetProductShop[] m_widgets_shop = null;
    protected WidgetData m_data = null;

    /// <summary> Returns the file path coming from ResourceManager. </summary>
    public string ResourceFilePath { get; set; }
    public override ISortable Data { get { return m_data; } }

    public virtual WidgetProductBase fetch_widget(ProductBase product)
    {
        for (int i = 0; i < m_widgets_shop.Length; ++i)
        {
            // Matches by reference, and returns null when no widget shows the product.
            if (m_widgets_shop[i].Product == product)
                return m_widgets_shop[i];
        }

        return null;
    }

    /// <summary> Populate the scrollable panel. </summary>
    public override void populate(object data)
    {
        m_data = data as WidgetData;

        //! Hide the scrollable panel if empty.
        if (m_data == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // With exactly one product the shared shop widgets are left as they were, and subclasses
        // still run their own populate after this returns.
        if (m_data.Products.Count == 1)
            return;

        for(int i = 0; i < m_widgets_shop.Length; ++i)
        {
            ProductBase product = m_data.Products.value_or_default(i);

            m_widgets_shop[i].populate(product);
        }
    }
    
    public override void refresh()
    {
        for (int i = 0; i < m_widgets_shop.Length; ++i)
            m_widgets_shop[i].refresh();
    }
    
    public virtual void return_to_pool(bool send_to_recycling = false)
    {
        // Deactivated before pooling so the row stays hidden while it waits in the pool.
        NGUITools.SetActive(this, false);
        ResourceManager.return_to_pool(this, send_to_recycling);
    }    
}
