/*
 * Fills a pack info panel from a product's Pack gift, and does nothing for products without one.
 * The text list holds the product's premium-currency amount, the display names of non-advisor shop
 * items, and any remaining gift resources. Each advisor item in the pack also gets its own advisor
 * widget.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary> Information widget for tycoon packs.  Displays the content(s) of the packs. </summary>
public class WidgetProductInfo : WidgetFeatureInfo
{
    [SerializeField] WidgetAdvisorInfo[] m_display_advisor = null;
    [SerializeField] UILabel m_label_product_info = null;

    public void populate(ProductIAP product)
    {
        GiftWithPurchase gift_pack = product.Gifts.Find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);

        if(gift_pack == null)
            return;

        // All advisor slots are hidden first, and the loop re-enables one slot per advisor product
        // in order, so m_display_advisor needs at least as many entries as the pack has advisors.
        NGUITools.SetActive(m_display_advisor, false);

        StringBuilder sb = new StringBuilder();

        sb.AppendLine(StringDefinitions.build_string(PlayerResourceType.CurrencyPremium, product.get_amount(PlayerResourceType.CurrencyPremium, true), 0, 2, white_symbol: true));

        List<PlayerResourceDelta> player_resources = gift_pack.fetch_player_resources();

        for(int i = 0, j = 0; i < gift_pack.Products.Count; ++i)
        {
            ProductShop product_shop = gift_pack.Products[i];

            if (product_shop is ProductShopAdvisor)
            {
                NGUITools.SetActive(m_display_advisor[j], true);
                m_display_advisor[j++].populate((product_shop as ProductShopAdvisor).Advisor);
            }

            else
            {
                sb.AppendLine(product_shop.DisplayName);
                // Drops resources of the same type as this shop item, since its display name
                // already stands for them, so the list below does not show them twice.
                player_resources.RemoveAll((PlayerResourceDelta x) => x.PlayerResourceType == product_shop.PlayerResourceType);
            }
        }

        for (int i = 0; i < player_resources.Count; ++i)
            sb.AppendLine(StringDefinitions.build_string(player_resources[i], 0, 2, true));

        // Trim removes the trailing newline left by the last AppendLine.
        UIHelper.set_value(m_label_product_info, sb.ToString().Trim());
    }
}
