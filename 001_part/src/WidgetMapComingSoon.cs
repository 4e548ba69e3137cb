/*
 * Chooses which end-of-map banner to show for the active lineage. Before the final kingdom is
 * unlocked, it shows the hidden-kingdom banner; after that, it shows the lineage-cap banner and,
 * in some cases, the coming-soon banner. It refreshes when enabled and whenever kingdom
 * progression is reported.
 */
using UnityEngine;

public class WidgetMapComingSoon : MonoBehaviour
{
    [SerializeField] private GameObject m_display_coming_soon;
    [SerializeField] private GameObject m_display_hidden_kingdom;
    [SerializeField] private GameObject m_display_lineage_cap;

    public void refresh()
    {
        if (KingdomManager.is_final_kingdom_unlocked(KingdomManager.ActiveLineage))
        {
            // The cap is fixed at Jungle: the cap display shows when that enum value is above
            // zero, and coming-soon shows when the active lineage is Jungle.
            LineageType lineage_cap_type = LineageType.Jungle;

            NGUITools.SetActive(m_display_lineage_cap, lineage_cap_type > 0);
            NGUITools.SetActive(m_display_coming_soon, KingdomManager.ActiveLineage == lineage_cap_type || lineage_cap_type == LineageType.Earth);
            NGUITools.SetActive(m_display_hidden_kingdom, false);
        }
        else
        {
            // The lineage-cap display is hidden on this branch.
            NGUITools.SetActive(m_display_lineage_cap, false);
            NGUITools.SetActive(m_display_coming_soon, false);
            NGUITools.SetActive(m_display_hidden_kingdom, true);
        }
    }

    private void on_kingdom_progression_listener(KingdomType _) => refresh();

    private void OnEnable() => refresh();

    /// <summary>
    /// Subscribed once in Awake and unsubscribed in OnDestroy.
    /// </summary>
    private void Awake() => KingdomManager.on_kingdom_progression_event += on_kingdom_progression_listener;

    /// <summary>
    /// Unsubscribing here stops the static event from calling into a destroyed widget.
    /// </summary>
    private void OnDestroy() => KingdomManager.on_kingdom_progression_event -= on_kingdom_progression_listener;
}
