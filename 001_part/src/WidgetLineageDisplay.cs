/*
 * Activates the display objects that match the active lineage and deactivates the rest. An
 * optional festival widget takes priority: when it is relevant and shows something, this widget
 * returns early, because the festival's show() has already hidden these displays. The
 * hidden-until-unlocked option keeps everything hidden until the Space lineage unlocks.
 */
using System;
using UnityEngine;

public class WidgetLineageDisplay : MonoBehaviour {

	[Serializable]
	private class LineageDisplay {

		[SerializeField] private GameObject[] m_displays = null;

		[SerializeField] private LineageType m_lineage_type = LineageType.Invalid;

		public LineageType LineageType {
			get { return m_lineage_type; }
		}

		public GameObject[] Displays {
			get { return m_displays; }
		}

	}

#region Editor Attributes

	[SerializeField] private WidgetFestivalDisplay m_widget_festival = null;
	[SerializeField] private LineageDisplay[] m_displays = null;

	[SerializeField] private bool m_is_hidden_until_unlocked = false;

#endregion

#region Public Interface

	public void show() {
		show(KingdomManager.ActiveLineage);
	}

	public void show(LineageType lineage_type) {
		// Checks the Space lineage whatever lineage_type is passed.
		if (m_is_hidden_until_unlocked && !KingdomManager.is_lineage_unlocked(LineageType.Space)) {
			hide();
			return;
		}

		// An inactive object returns here with its displays unchanged.
		if (!gameObject.activeInHierarchy) {
			return;
		}

		if (m_widget_festival != null && m_widget_festival.IsRelevant) {
			// A true result means the festival hid these displays itself.
			if (m_widget_festival.show()) {
				return;
			}
		}

		for (int i = 0; i < m_displays.Length; ++i) {
			var display = m_displays[i];
			if (display != null) {
				// Displays whose type matches are activated and all others are deactivated.
				NGUITools.SetActive(display.Displays, display.LineageType == lineage_type);
			}
		}
	}

	public void hide() {
		for (int i = 0; i < m_displays.Length; ++i) {
			var display = m_displays[i];
			if (display != null) {
				NGUITools.SetActive(display.Displays, false);
			}
		}
	}

#endregion

#region Event Handlers

	private void on_bundle_load_succeeded_event(string bundle_id, AssetBundle bundle) {
		if (gameObject.activeInHierarchy) {
			show();
		}
	}

	private void on_festival_state_changed_listener() {
		if (gameObject.activeInHierarchy) {
			show();
		}
	}

#endregion

#region MonoBehaviours

	private void OnEnable() {
		show();
	}

	private void OnDestroy() {
		DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_event;
		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
	}

	private void Awake() {
		// Events are subscribed only when there is a festival widget to refresh.
		if (m_widget_festival != null) {
			DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_event;
			FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		}
	}

#endregion

}
