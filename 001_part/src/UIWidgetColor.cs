using UnityEngine;

public class UIWidgetColor : UIWidget {

	UIWidget[] m_widgets;
	Color[] m_colors_original;
	Color m_color_current = Color.white;

	protected override void OnUpdate ()
	{
		base.OnUpdate ();

		// Tints are reapplied only when this widget's color changes.
		if (color == m_color_current)
			return;

		m_color_current = color;

		for (int i = 0; i < m_widgets.Length; ++i) {
			// The widget list includes this component, so it is skipped to keep its own color.
			if (m_widgets [i] == this)
				continue;
			// Each child gets its Awake-time color times the tint, keeping ratios (white times
			// grey gives grey).
			m_widgets [i].color = m_colors_original [i] * m_color_current;
		}
	}

	protected override void Awake()
	{
		base.Awake ();
		// Inactive children are also included.
		m_widgets = gameObject.GetComponentsInChildren<UIWidget> (true);
		m_colors_original = new Color[m_widgets.Length];
		m_color_current = this.color;
		for (int i = 0; i < m_widgets.Length; ++i) {
			m_colors_original [i] = m_widgets [i].color;
		}
	}
}
