/*
 * Runs a toggleable info panel that is moved under a foreground panel while shown and returned to
 * its original parent once dismissed. The static show event keeps only one enabled instance open:
 * showing one makes every other enabled instance hide, and any popup or screen being shown hides
 * it too. show() activates the display and plays the tweens. hide() plays the tweens in reverse
 * and schedules on_dismiss_complete after the tween's duration, which resets the tweens,
 * deactivates the display and restores the parent. Awake must record both parents before OnEnable
 * reparents.
 */
using System;
using UnityEngine;

public class WidgetFeatureInfo : MonoBehaviour {

#region Events

	/// <summary>
	/// Raised from hide() as soon as the reverse tween starts, not when the dismissal finishes.
	/// </summary>
	public static event Action<WidgetFeatureInfo> on_feature_info_dismiss_event = delegate{};
	/// <summary>
	/// Every enabled instance listens to this, so one widget showing makes the others hide.
	/// </summary>
	public static event Action<WidgetFeatureInfo> on_feature_info_show_event = delegate{};

#endregion

#region Editor Attributes

	[SerializeField] private GameObject m_display_info = null;
	[SerializeField] private UILabel[] m_label_info = null;
	[SerializeField] private UITweener[] m_tweens_info = null;

	[SerializeField] private FeatureInfoType m_feature_info_type = FeatureInfoType.Invalid;

#endregion

#region Private Variables

	private Transform m_transform_foreground = null;
	private Transform m_transform_default = null;

	/// <summary>
	/// Main.CurrentTime at the last show(); e.g. shown at 100.0 with the current time at 103.5
	/// gives SecondsShown 3.5.
	/// </summary>
	private double m_time_shown = 0.0;

#endregion

#region Properties

	public bool IsActive {
		get { return GameHelperTycoon.is_active(m_display_info); }
	}

	public FeatureInfoType FeatureInfoType {
		get { return m_feature_info_type; }
	}

	public double SecondsShown {
		get { return Main.CurrentTime - m_time_shown; }
	}

#endregion

#region Button Callbacks

	public void on_button_click() {
		if (m_display_info.activeSelf) {
			hide();
		}
		else {
			show();
		}
	}

#endregion

#region Public Interface

	public void set_info(params string[] info) {
		UIHelper.set_value(m_label_info, info);
	}

	public void show() {
		UIHelper.reparent(this, m_transform_foreground, false);

		// Read before the display is activated, so it is true only when the widget was hidden
		// before this call.
		var tween_forward = !m_display_info.activeSelf;

		NGUITools.SetActive(m_display_info, true);
		UIHelper.play(m_tweens_info, true, tween_forward);

		// Reset on every show(), including repeated calls while already visible.
		m_time_shown = Main.CurrentTime;

		on_feature_info_show_event(this);
	}

	public void hide() {
		// Keeps an already hidden widget from replaying the reverse tween and scheduling another
		// on_dismiss_complete.
		if (!m_display_info.activeSelf) {
			return;
		}

		var tween = UIHelper.play(m_tweens_info, false);
		// Deactivation and reparenting wait for the tween's duration, so the panel stays visible
		// while it animates out.
		GameHelper.wait_to_call(this, on_dismiss_complete, UIHelper.get_duration(tween));

		on_feature_info_dismiss_event(this);
	}

	public void on_dismiss_complete() {
		UIHelper.reset(m_tweens_info);
		NGUITools.SetActive(m_display_info, false);

		// OnDisable also calls this; reparenting happens only while the object is active in the
		// hierarchy.
		if (gameObject.activeInHierarchy) {
			UIHelper.reparent(this, m_transform_default, false);
		}
	}

#endregion

#region Event Handlers

    private void on_feature_info_show_listener(WidgetFeatureInfo widget) {
		// Skips its own event, so show() does not hide the widget that just raised it.
		if (this != widget) {
			hide();
		}
	}

	private void on_popup_show_listener(PopupBase popup) {
		hide();
	}

	private void on_screen_show_listener(ScreenBase screen) {
		hide();
	}

#endregion

#region MonoBehaviours

	private void OnEnable() {
		PopupBase.on_popup_show_event += on_popup_show_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		on_feature_info_show_event += on_feature_info_show_listener;

		// Setup the animation.
		UIHelper.reset(m_tweens_info);
		NGUITools.SetActive(m_display_info, false);

		// Every enable starts hidden under the default parent, even if the widget was disabled
		// while in the foreground.
		UIHelper.reparent(this, m_transform_default, false);
	}

	private void OnDisable() {
		PopupBase.on_popup_show_event -= on_popup_show_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		on_feature_info_show_event -= on_feature_info_show_listener;

		// Closes the display at once instead of waiting for a scheduled on_dismiss_complete.
		if (GameHelperTycoon.is_active(m_display_info)) {
			on_dismiss_complete();
		}
	}

	private void Awake() {
		// Awake runs before OnEnable, so the default parent is known before OnEnable reparents to
		// it.
		m_transform_default = transform.parent;

		var panel = NGUITools.FindInParents<UIPanel>(m_transform_default);
		if (panel == null) {
			return;
		}

		// The foreground is looked up among the siblings of the enclosing UIPanel; without a
		// panel, its parent or a child named "PanelForeground", m_transform_foreground stays null.
		var folder = panel.transform.parent;
		if (folder == null) {
			return;
		}

		foreach (Transform transform in folder) {
			if (transform.name == "PanelForeground") {
				m_transform_foreground = transform;
				break;
			}
		}
	}

#endregion

}
