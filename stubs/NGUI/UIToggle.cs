// Stands in for NGUI's UIToggle: a checkbox whose value flips on click and is announced to its onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	// The toggle whose onChange delegates are running.
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	bool m_is_active;

	public bool value
	{
		get { return m_is_active; }
		set
		{
			if (m_is_active == value)
			{
				return;
			}
			m_is_active = value;
			UIToggle before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}
