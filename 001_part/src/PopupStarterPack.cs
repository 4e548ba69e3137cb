/*
 * Shows the starter pack product with its countdown, choosing the layout and extra displays from
 * A/B variables before the base pack popup shows.
 */
using UnityEngine;

public class PopupStarterPack : PopupProductPack
{
    public enum Variant
    {
        Invalid = -1,
        Default = 0,
        GoldBox = 1,
    }

    [SerializeField] private GameObject m_display_default;
    [SerializeField] private GameObject m_display_gold_box;
    [SerializeField] private GameObject[] m_display_bonus_box;
    [SerializeField] private GameObject[] m_display_timer;
    [SerializeField] private GameObject[] m_display_vip;



    public override void show(params object[] args)
    {
        // The product is refreshed before it is handed to the base show together with the show
        // source.
        StarterPack.refresh_product();
        base.show(StarterPack.Product, GameHelperTycoon.get_enum(args, UIShowSource.Untracked));
    }

    protected override void on_show_start()
    {
        // The layout variable is compared with the cached value for each variant. A value matching
        // neither leaves both layouts hidden.
        NGUITools.SetActive(m_display_default, ABVariables.STARTER_PACK_POPUP_LAYOUT.Value == EnumCache.POPUP_STARTER_PACK_VARIANT[Variant.Default]);
        NGUITools.SetActive(m_display_gold_box, ABVariables.STARTER_PACK_POPUP_LAYOUT.Value == EnumCache.POPUP_STARTER_PACK_VARIANT[Variant.GoldBox]);
        NGUITools.SetActive(m_display_bonus_box, ABVariables.STARTER_PACK_POPUP_SHOW_BONUS_BOX.Value);
        NGUITools.SetActive(m_display_timer, ABVariables.STARTER_PACK_POPUP_SHOW_TIMER.Value);
        NGUITools.SetActive(m_display_vip, ABVariables.STARTER_PACK_POPUP_SHOW_VIP.Value);

        assign_widget_product_pack(3);
        start_timer();

        // Displays and the timer are set up before the base on_show_start runs.
        base.on_show_start();
    }

    protected override void fetch_seconds()
    {
        m_seconds = StarterPack.SecondsRemaining;
    }
}
