/*
 * Shows a target object only while the player's level is inside a configured range, and moves the
 * shown target onto a destination transform. It refreshes on every enable.
 */
using UnityEngine;

public class WidgetLevelRequirement : MonoBehaviour {

#region Editor Attributes

	[SerializeField] private GameObject m_target = null;
	[SerializeField] private Transform m_destination = null;
	[SerializeField] private int m_level_min = 0;
	[SerializeField] private int m_level_max = 0;

	[SerializeField] private bool m_control_visibility = true;

#endregion

#region Public Interface

	public void refresh() {
		var should_show = false;

		// An unset range shows the target at any level, e.g. max 0, or min 5 with max 3.
		if (m_level_max < m_level_min || m_level_max <= 0) {
			should_show = true;
		}
		else {
			should_show = (PlayerManager.Level >= m_level_min && PlayerManager.Level <= m_level_max);
		}

		if (m_control_visibility) {
			NGUITools.SetActive(m_target, should_show);
		}

		if (should_show && m_destination != null) {
			// Moved only when shown, and placed at the destination's origin.
			m_target.transform.parent = m_destination;
			m_target.transform.localPosition = Vector3.zero;
		}
	}

#endregion

#region MonoBehaviours

	private void OnEnable() {
		refresh();
	}

#endregion

}
