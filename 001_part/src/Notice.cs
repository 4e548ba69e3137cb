/*
 * Shows a count badge for a set of notice types, switching between active and inactive displays
 * and refreshing whenever NoticeManager reports a notice change.
 */
using UnityEngine;

public class Notice : MonoBehaviour
{
	[SerializeField]
	NoticeType[] m_notice_types;

	[SerializeField]
	UILabel m_notice_label;

	[SerializeField]
	GameObject m_display_active;

	[SerializeField]
	GameObject m_display_inactive;

	void refresh()
	{
		int num_active = NoticeManager.get_num_active(m_notice_types);

		NGUITools.SetActive(m_display_active, (num_active > 0));
		NGUITools.SetActive(m_display_inactive, (num_active <= 0));

		if (m_notice_label != null)
		{
			// With no active notices the label is emptied rather than showing 0.
			UIHelper.set_value(m_notice_label, (num_active > 0 ? num_active.ToString() : string.Empty));
		}
	}

	void on_notice_active_listener(NoticeType notice_type, bool active)
	{
		refresh();
	}

	void add_listeners()
	{
		NoticeManager.on_notice_active_event += on_notice_active_listener;
	}

	void remove_listeners()
	{
		NoticeManager.on_notice_active_event -= on_notice_active_listener;
	}

	void OnEnable()
	{
		add_listeners();

		// Refreshing on enable catches changes made while disabled, when no listener was attached.
		refresh();
	}

	void OnDisable()
	{
		remove_listeners();
	}
}
