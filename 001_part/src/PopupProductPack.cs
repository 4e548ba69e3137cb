/*
 * Offers the pack gift attached to a premium-currency product, handing the product to one of two
 * pack widgets by the gift's item count. show stores the product from args before calling the base
 * show. on_show_start dismisses the popup when there is no product or no pack gift.
 */
using UnityEngine;

public class PopupProductPack : PopupBase
{
    /* PUBLIC
     *
     *
     *
     *
     * Public
     * Public
     * Public
     */
    public ProductIAPCurrencyPremium Product { get; private set; }
    public bool IsDeclined { get; private set; }

    public override void show(params object[] args)
    {
        // Empty args show nothing, because no product can be taken from them.
        if (args.Length > 0)
        {
            invoke_show(GameHelperTycoon.get<ProductIAPCurrencyPremium>(args), args);
        }
    }

    public override void on_dismiss_click()
    {
        // The declined flag is set before the base dismissal runs and is cleared again on the next
        // show.
        IsDeclined = true;
        base.on_dismiss_click();
    }

    /* DATA
     *
     *
     *
     *
     * Private
     */
    [SerializeField] private WidgetProductPack m_widget_pack_02;
    [SerializeField] private WidgetProductPack m_widget_pack_03;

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

        IsDeclined = false;

        if (Product == null)
        {
            dismiss();
            return;
        }

        NGUITools.SetActive(m_widget_pack_02, false);
        NGUITools.SetActive(m_widget_pack_03, false);

        var giftWithPurchase = Product.Gifts.Find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);

        if (giftWithPurchase == null)
        {
            dismiss();
            return;
        }

        var num_items = giftWithPurchase.NumItems;

        if (m_widget_pack_02 != null)
        {
            // A gift with 1 item fills pack_02 and one with 2 items fills pack_03, and the other
            // widget receives null; e.g. NumItems 2 gives pack_02 null and pack_03 the product.
            m_widget_pack_02.populate(num_items == 1 ? Product : null);
        }

        if (m_widget_pack_03 != null)
        {
            m_widget_pack_03.populate(num_items == 2 ? Product : null);
        }
    }

    /* PRIVATE
     *
     *
     *
     *
     * Misc
     * Misc
     * Misc
     */
    protected void assign_widget_product_pack(int num)
    {
        // The first WidgetProductPack found among the children goes into the slot chosen by num;
        // only 2 and 3 assign a slot, and any other value changes nothing.
        var w = GetComponentInChildren<WidgetProductPack>();

        if (w == null)
        {
            return;
        }

        if (num == 2)
        {
            m_widget_pack_02 = w;
        }
        else if (num == 3)
        {
            m_widget_pack_03 = w;
        }
    }

    private void invoke_show(ProductIAPCurrencyPremium product, params object[] args)
    {
        Product = product;
        base.show(args);
    }
}
