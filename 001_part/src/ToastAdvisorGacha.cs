/*
 * Shows a toast prompting another advisor gacha spin. It is relevant only while the first gacha
 * spin product is time based and its timer has run out, and clicking it opens the gacha popup.
 */
using UnityEngine;

/*==========================================================================================================================================

    # Instances:

        - Main: [Hud -> Center -> ToastAnchor -> ToastAdvisorGacha]

    # Prefab:

        - Main: [UI/Prefabs/Toasts/Tycoon/ToastAdvisorGacha.prefab]

    # Description:

        - Alerts user to open another chest if it is available.

==========================================================================================================================================*/

public class ToastAdvisorGacha : ToastBase
{
    #region Fields

    /// <summary>
    /// Cached on the first relevance check from the first entry of
    /// ProductManager.ProductsAdvisorGachaSpin, and reused afterward.
    /// </summary>
    private ProductAdvisorGachaSpin m_product;

    #endregion

    #region ToastBase

    public override void on_click()
    {
        base.on_click();
        PopupManager.show<PopupAdvisorGacha>(UIShowSource.ToastAdvisorGacha);
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant()) { return false; }

        if (m_product == null)
        {
            m_product = ProductManager.ProductsAdvisorGachaSpin[0];
        }

        // Relevant only for a time-based product whose SecondsRemaining has reached zero or less,
        // which means a new spin is ready.
        return m_product != null && m_product.IsTimeBased && m_product.SecondsRemaining <= 0;
    }

    #endregion
}
