/*
 * On each enable, shows only the display whose index equals the active lineage's enum value.
 */
using UnityEngine;

public class WidgetShopLineageCurrency : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_displays_lineage;

    private void OnEnable()
    {
        for (int i = 0; i < m_displays_lineage.Length; ++i)
        {
            NGUITools.SetActive(m_displays_lineage[i], i == (int)KingdomManager.ActiveLineage);
        }
    }
}
