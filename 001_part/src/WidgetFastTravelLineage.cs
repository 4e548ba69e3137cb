/*
 * Shows one lineage, set in the editor, as an entry in the fast travel popup. refresh hides the
 * entry unless the lineage is available and locks the travel button unless the lineage is
 * unlocked. It also shows badges for the active lineage, a prestige video event and a tournament.
 * Clicks on the button, or on the entry while it is unavailable, are sent to the open
 * PopupFastTravel.
 */
using UnityEngine;

public class WidgetFastTravelLineage : MonoBehaviour
{
	[SerializeField] private GameObject m_display_arrow;
	[SerializeField] private GameObject m_display_lock;
	[SerializeField] private GameObject m_display_tournament;
	[SerializeField] private GameObject m_display_video_event;
	[SerializeField] private UIButton m_button_travel;
	[SerializeField] private LineageType m_lineage_type = LineageType.Invalid;

	//properties
	public LineageType LineageType
	{
		get
		{
			return m_lineage_type;
		}
	}

	//public
	public void on_click()
	{
		PopupFastTravel popup = PopupManager.get<PopupFastTravel>();
		if(popup == null)
		{
			return;
		}
		
		popup.on_lineage_click(m_lineage_type);
	}

	public void refresh()
	{
		m_button_travel.IsAvailable = KingdomManager.is_lineage_unlocked(m_lineage_type);
		NGUITools.SetActive(this.gameObject, KingdomManager.is_lineage_available(m_lineage_type));
		NGUITools.SetActive(m_display_lock, !m_button_travel.IsAvailable);
		NGUITools.SetActive(m_display_arrow, m_lineage_type == KingdomManager.ActiveLineage);
		// Cleared first so it stays hidden on every path below, including the early return for a
		// concluding tournament the player is not enrolled in.
		NGUITools.SetActive(m_display_tournament, false);
		NGUITools.SetActive(m_display_video_event, VideoEventManager.is_prestige_active(m_lineage_type));

		if(TournamentManager.IsAvailable && m_lineage_type == TournamentManager.ActiveLineage)
		{
			if(TournamentManager.FeatureState == FeatureState.Concluding && !TournamentManager.IsEnrolled)
			{
				return;
			}
			
			NGUITools.SetActive(m_display_tournament, true);
		}
	}

	public void on_unavailable_click()
	{
		PopupFastTravel popup = PopupManager.get<PopupFastTravel>();
		if(popup == null)
		{
			return;
		}
		
		popup.on_lineage_unavailable_click(this);
	}
}
