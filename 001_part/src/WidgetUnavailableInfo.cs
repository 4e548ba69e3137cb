/*
 * A pooled popup that appears at an anchor showing a text, hides itself after its show tween plus
 * m_hide_delay, and then reports once through an optional callback. show plays the show tween and
 * schedules hide. hide plays the hide tween and schedules on_hide_complete, which deactivates the
 * object and fires the callback. The callback is cleared before deactivation everywhere, so the
 * OnDisable this triggers cannot fire it a second time.
 */
using System;
using UnityEngine;

public class WidgetUnavailableInfo : MonoBehaviour, IPoolResource
{
	[SerializeField] float m_hide_delay;

	[SerializeField] UILabel m_label;
	[SerializeField] UITweener m_tween_show;
	[SerializeField] UITweener m_tween_hide;

	Action<WidgetUnavailableInfo> m_callback;
	Transform m_transform;

	public Transform Anchor { get; private set; }

	#region IPoolResource implementation
	public string ResourceFilePath	{ get;	set; }
	public void return_to_pool(bool send_to_recycling = false)
	{
		// Anchor and callback are cleared before deactivating, so the OnDisable this causes calls
		// nothing.
		Anchor = null;
		m_callback = null;
		NGUITools.SetActive(this, false);
		ResourceManager.return_to_pool(this, send_to_recycling);
	}
	#endregion

	public void show(Transform anchor, string text, Action<WidgetUnavailableInfo> callback = null)
	{
		m_callback = callback;

		Anchor = anchor;
		// With no anchor nothing is shown and the callback runs at once. m_callback is cleared
		// first so the OnDisable from deactivation does not run it too.
		if (Anchor == null)
		{
			m_callback = null;
			NGUITools.SetActive(this, false);
			if (callback != null)
				callback(this);
			return;
		}

		NGUITools.SetActive(this, true);
		m_transform.position = Anchor.position;

		// set the text
		UIHelper.set_value(m_label, text);

		// show + delay
		UIHelper.reset(m_tween_hide);
		// Worked example: if the show tween play returns 0.3 and m_hide_delay is 2, hide runs
		// after 2.3 seconds.
		float delay = m_hide_delay + UIHelper.play(m_tween_show, true, true);
		GameHelper.wait_to_call(this, hide, delay);
	}

	public void hide()
	{
		if (m_tween_hide.enabled)	// already hide-ing
			return;

		StopAllCoroutines();
		m_tween_show.enabled = false;	// interrupt showing
		float delay = UIHelper.play(m_tween_hide, true, true);
		GameHelper.wait_to_call(this, on_hide_complete, delay);
	}

	void on_hide_complete()
	{
		// The callback is copied and cleared before SetActive(false), because deactivation
		// re-enters this method through OnDisable.
		Action<WidgetUnavailableInfo> callback = m_callback;
		m_callback = null;
		NGUITools.SetActive(this, false);
		if (callback != null)
			callback(this);
	}

	#region UNITY CALLBACKS
	/// <summary>
	/// Disabling by any route still runs the callback, once per show, even when hiding also
	/// deactivates the object.
	/// </summary>
	void OnDisable()
	{
		on_hide_complete();
	}

	void Awake()
	{
		// Cached here because show positions the popup through it.
		m_transform = transform;
	}
	#endregion
}
