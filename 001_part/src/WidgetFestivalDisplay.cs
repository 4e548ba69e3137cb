/*
 * Shows festival decorations while the festival's current feature state is in the configured list,
 * and otherwise falls back to the lineage display. Each FestivalDecoration puts a pooled resource
 * on its anchor through a coroutine. New loads are spread over frames by waiting one frame per
 * load counted in UIManager.ResourceLoadCounter. When any decoration is showing or still loading,
 * the linked lineage widget is hidden, and hide() shows it again. A widget without a lineage
 * widget refreshes itself on enable, on bundle loads and on festival state changes; otherwise the
 * lineage widget drives show().
 */
using System.Collections;
using UnityEngine;

public class WidgetFestivalDisplay : MonoBehaviour {

	[System.Serializable]
	public class FestivalDecoration {

		[SerializeField] private Transform m_anchor = null;

		[SerializeField] private DecorationType m_decoration_type = DecorationType.Invalid;

		private ResourceBase m_decoration = null;
		/// <summary>
		/// Loads this decoration has in flight; the setter mirrors each change into
		/// UIManager.ResourceLoadCounter.
		/// </summary>
		private int m_resource_load_counter = 0;

		public bool IsShowing {
			get { return GameHelperTycoon.is_active(m_decoration); }
		}

		public int ResourceLoadCounter {
			get { return m_resource_load_counter; }
			set {
				if (value == m_resource_load_counter) {
					return;
				}

				// Only the difference reaches the global counter, e.g. setting 2 to 0 subtracts 2,
				// so resetting a decoration also releases its share of the global count.
				var delta_value = value - m_resource_load_counter;
				m_resource_load_counter = Mathf.Max(0, value);
				UIManager.ResourceLoadCounter += delta_value;
			}
		}

		public IEnumerator show() {
			if (m_decoration_type == DecorationType.Invalid || m_anchor == null) {
				yield break;
			}

			var resource_id = FestivalManager.get_resource_id(m_decoration_type);
			if (resource_id == null) {
				yield break;
			}

			// We already have the correct asset.
			if (m_decoration != null) {
				// Same file path means the decoration already shows the asset it needs.
				if (m_decoration.ResourceFilePath == resource_id.FilePath) {
					yield break;
				}

				// A different asset goes back to the pool before it is replaced.
				m_decoration.return_to_pool();
				m_decoration = null;
			}

			// The resource we need already exists in the pool.
			if (ResourceManager.resource_exists_in_pool(resource_id)) {
				// A pooled resource is created and activated in the same frame, without waiting.
				m_decoration = ResourceManager.create<ResourceBase>(resource_id, m_anchor);
				NGUITools.SetActive(m_decoration, true);
				yield break;
			}

			// We have to load a new resource.
			ResourceLoadCounter++;

			// This should occur once per resource being loaded at the same time.
			var count = UIManager.ResourceLoadCounter + 1; // +1 to make sure we at least wait one frame.
			// E.g. the global counter is 2 after this decoration's increment: count is 3 and the
			// coroutine waits three frames, so simultaneous loads are spread further apart.
			for (int i = 0; i < count; ++i) {
				yield return null;
			}

			m_decoration = ResourceManager.create<ResourceBase>(resource_id, m_anchor);

			// Goes through the setter, so the global counter is released as well.
			ResourceLoadCounter--;
		}

		public void hide() {
			if (m_decoration != null) {
				m_decoration.return_to_pool();
			}
			m_decoration = null;
		}

	}

#region Editor Attributes

	[SerializeField] private WidgetLineageDisplay m_widget_lineage = null;
	[SerializeField] private GameObject[] m_displays = null;
	[SerializeField] private FestivalDecoration[] m_decorations = null;

	[SerializeField] private FeatureState[] m_feature_state = null;

#endregion

#region Properties

	public bool IsRelevant {
		// Needs the festival to be available, a non-null state list, and the current festival
		// state in that list.
		get { return FestivalManager.IsAvailable && m_feature_state != null && m_feature_state.contains_enum(FestivalManager.FeatureState); }
	}

#endregion

#region Public Interface

	public bool show() {
		if (!IsRelevant) {
			hide();
			return false;
		}

		NGUITools.SetActive(m_displays, true);

		// Stopped coroutines never reach their decrement, so every decoration's counter is reset
		// to release the global count before new loads start.
		StopAllCoroutines();
		for (int i = 0; i < m_decorations.Length; ++i) {
			m_decorations[i].ResourceLoadCounter = 0;
		}
		// StartCoroutine needs an active object; while inactive no decoration loads, and
		// is_any_showing sees only decorations that already exist.
		if (gameObject.activeInHierarchy) {
			for (int i = 0; i < m_decorations.Length; ++i) {
				StartCoroutine(m_decorations[i].show());
			}
		}

		// StartCoroutine runs each coroutine up to its first yield, so a decoration that started
		// loading already has a counter above 0 here and counts as showing.
		if (!is_any_showing()) {
			return false;
		}

		// The lineage is hidden only when the festival actually shows something or is loading it.
		if (m_widget_lineage != null) {
			m_widget_lineage.hide();
		}

		return true;
	}

	/// <summary>
	/// When show() calls this because IsRelevant is false, the lineage widget's show() also finds
	/// the festival irrelevant and does not call back into show().
	/// </summary>
	public void hide() {
		NGUITools.SetActive(m_displays, false);

		if (m_widget_lineage != null) {
			m_widget_lineage.show();
		}

		for (int i = 0; i < m_decorations.Length; ++i) {
			m_decorations[i].hide();
		}
	}

	public bool is_any_showing() {
		for (int i = 0; i < m_decorations.Length; ++i) {
			var decoration = m_decorations[i];
			// A decoration that is still loading counts as showing.
			if (decoration.IsShowing || decoration.ResourceLoadCounter > 0) {
				return true;
			}
		}
		return false;
	}

#endregion

#region Event Handlers

	private void on_bundle_load_succeeded_event(string bundle_id, AssetBundle bundle) {
		// Only widgets without a lineage widget react; the lineage widget handles these events for
		// the others.
		if (m_widget_lineage == null && gameObject.activeInHierarchy) {
			show();
		}
	}

	private void on_festival_state_changed_listener() {
		if (m_widget_lineage == null && gameObject.activeInHierarchy) {
			show();
		}
	}

#endregion

#region MonoBehaviours

	private void OnEnable() {
		if (m_widget_lineage == null) {
			show();
		}
	}

	private void OnDisable() {
		// Unity stops the coroutines of a deactivated object, so the counters are reset to keep
		// UIManager.ResourceLoadCounter from staying raised.
		for (int i = 0; i < m_decorations.Length; ++i) {
			m_decorations[i].ResourceLoadCounter = 0;
		}
	}

	private void OnDestroy() {
		DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_event;
		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
	}

	private void Awake() {
		// Subscribed from Awake to OnDestroy, so events still arrive while disabled; the handlers
		// check activeInHierarchy.
		DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_event;
		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
	}

#endregion

}
