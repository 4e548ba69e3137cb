/*
 * Base for tutorials that spotlight a UI widget by temporarily reparenting it under an interaction
 * object. On show, the interactions are activated at once or after m_interaction_delay.
 * position_interaction then asks the subclass for one widget per interaction and records its
 * original parent and local position. It moves the interaction to the widget's screen position and
 * puts the widget under it on the interaction's layer. A coroutine keeps validating the setup and
 * dismisses when it breaks; dismissal and tombstoning both call revert_interaction to put every
 * widget back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialInteractionHighlight : TutorialBase {
	#region editor

	[SerializeField]
	protected GameObject[] m_interactions;
	[SerializeField]
	protected float m_interaction_delay;

	#endregion

	/// <summary>
	/// Returns the widget to highlight for an interaction index; returning null makes
	/// position_interaction dismiss the tutorial.
	/// </summary>
	protected abstract Transform fetch_widget_transform(int index);

	/// <summary>
	/// These three lists are parallel: entry i of each belongs to the widget reparented under
	/// m_interactions[i].
	/// </summary>
	protected List<Transform> m_widget_parent_defaults = new List<Transform>();
	protected List<Transform> m_widget_transforms = new List<Transform>();
	protected List<Vector2> m_widget_positions = new List<Vector2>();
	
	#region inherited

	protected override void on_show_start() {
		base.on_show_start();

		// No interactions means nothing to highlight. A zero delay activates them now, and a
		// positive delay hides them and activates them after the wait. A negative delay activates
		// nothing.
		if (GameHelperTycoon.is_null_empty(m_interactions)) { return; }
		if (m_interaction_delay == 0f) { set_interaction_active(); }

		if (m_interaction_delay > 0f) {
			NGUITools.SetActive(m_interactions, false);
			GameHelper.wait_to_call(this, set_interaction_active, m_interaction_delay, false);
		}
	}

	protected override void on_dismiss_start() {
		base.on_dismiss_start();
		
		revert_interaction();
	}
	
	protected virtual void set_interaction_active() {
		NGUITools.SetActive(m_interactions, true);
		position_interaction();
	}

	protected virtual void position_interaction() {
		for (int index = 0; index < m_interactions.Length; index++) {
			Transform widget_transform = fetch_widget_transform(index);
			// A missing widget dismisses the tutorial and stops positioning the remaining
			// interactions.
			if (widget_transform == null) {
				dismiss();
				return;
			}
			m_widget_transforms.Add(widget_transform);
			m_interactions[index].transform.position = widget_transform.screen_position();
			
			// The parent and local position are recorded before reparenting so revert_interaction
			// can restore the widget exactly.
			m_widget_parent_defaults.Add(widget_transform.parent);
			m_widget_positions.Add(widget_transform.localPosition);
			
			widget_transform.parent = m_interactions[index].transform;
			// The widget takes the interaction's layer so it renders with the highlight; revert
			// puts back the original parent's layer.
			NGUITools.SetLayer(widget_transform.gameObject, m_interactions[index].gameObject.layer);
			NGUITools.MarkParentAsChanged(widget_transform.gameObject);
		}
		
		StartCoroutine(interaction_validation_coroutine());
	}

	protected override void on_tombstone() {
		base.on_tombstone();

		revert_interaction();
	}

	#endregion

	private void revert_interaction() {
		// Returns when nothing is recorded, so a dismissal followed by a tombstone restores the
		// widgets only once.
		if (m_widget_transforms.is_null_or_empty()) { return; }
		for (int index = 0; index < m_interactions.Length; index++) {
			m_widget_transforms[index].parent = m_widget_parent_defaults[index];
			m_widget_transforms[index].localPosition = m_widget_positions[index];
			NGUITools.SetLayer(m_widget_transforms[index].gameObject, m_widget_parent_defaults[index].gameObject.layer);
			NGUITools.MarkParentAsChanged(m_widget_transforms[index].gameObject);
		}
		// Clearing the lists also ends the validation coroutine on its next pass.
		m_widget_transforms.Clear();
		m_widget_parent_defaults.Clear();
		m_widget_positions.Clear();
	}
	
	private IEnumerator interaction_validation_coroutine() {
		// Waits one UI refresh before the first check and another on each loop pass, so checks run
		// once per refresh rather than once per frame.
		yield return UIManager.WAIT_FOR_UI_REFRESH;
		if (m_interactions.is_null_or_empty()) { yield break; }
		
		Transform interaction_transform = null;
		GameObject target = null;
		GameObject parent = null;
		
		while (true) {
			yield return UIManager.WAIT_FOR_UI_REFRESH;
			if (m_widget_transforms.is_null_or_empty()) { yield break; }
			
			for (int index = 0; index < m_interactions.Length; index++) {
				interaction_transform = m_interactions[index].transform;
				target = m_widget_transforms?[index].gameObject;
				parent = m_widget_parent_defaults?[index].gameObject;

				if (m_interactions[index].activeSelf) {
					// An active interaction whose world y leaves the range -1 to 1 dismisses the
					// tutorial. For example, a y of 1.2 dismisses and 0.8 does not.
					if (interaction_transform.position.y < -1f ||
					    interaction_transform.position.y > 1f) {
						dismiss();
						continue;
					}
				}
				// The tutorial is also dismissed when the highlighted widget is deactivated or its
				// original parent leaves the active hierarchy. dismiss can be reached several
				// times in one pass.
				if (target != null && !target.activeSelf) {
					dismiss();
				} else if (parent != null && !parent.activeInHierarchy) {
					dismiss();
				}
			}
		}
	}
}
