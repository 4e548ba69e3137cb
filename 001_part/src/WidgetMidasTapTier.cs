/*
 * Shows the current or next Midas tap tier as a level label, and replays its tweens when the tier
 * is upgraded.
 */
using UnityEngine;

public class WidgetMidasTapTier : MonoBehaviour {

#region Editor Attributes

	[SerializeField] private UILabel m_label_tier = null;
	[SerializeField] private UITweener[] m_tweens = null;

	[SerializeField] private bool m_show_next_tier = false;

#endregion

#region Private Methods

	private void update_display() {
		var tier = m_show_next_tier ? TapManager.MidasTierNext : TapManager.MidasTierCurrent;
		// Tiers start at 0, so tier 0 is shown as level 1.
		m_label_tier.set_loc("LABEL_LVL", tier + 1);
	}

#endregion

#region Event Handlers

	private void on_midas_tap_upgraded_listener() {
		update_display();
		UIHelper.play(m_tweens, true, true);
	}

#endregion

#region MonoBehaviours

	private void OnEnable() {
		update_display();
	}

	private void OnDestroy() {
		TapManager.on_midas_tap_upgraded_event -= on_midas_tap_upgraded_listener;
	}

	private void Awake() {
		// Subscribed from Awake to OnDestroy, so upgrades that happen while the object is disabled
		// still reach the handler.
		TapManager.on_midas_tap_upgraded_event += on_midas_tap_upgraded_listener;
	}

#endregion

}
