// Stands in for NGUI's UIScrollView: content that scrolls inside a clipped panel, moved within a y range.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragStarted;
	public OnDragNotification onStoppedMoving;

	bool m_is_dragging;
	bool m_has_y_clamp;
	float m_y_min;
	float m_y_max;

	public bool isDragging
	{
		get { return m_is_dragging; }
	}

	// Bounds are not measured here, so there is nothing to recompute.
	public void InvalidateBounds()
	{
	}

	public void set_y_clamp(float y_min, float y_max)
	{
		m_has_y_clamp = true;
		m_y_min = y_min;
		m_y_max = y_max;
	}

	// A whole drag by dy: the content moves (kept within the y range) and the panel's clip follows, as a finger would move it.
	public void scroll(float dy)
	{
		if (!enabled)
		{
			return;
		}
		m_is_dragging = true;
		if (onDragStarted != null)
		{
			onDragStarted();
		}
		Vector3 before = transform.localPosition;
		Vector3 after = before + new Vector3(0f, dy, 0f);
		if (m_has_y_clamp)
		{
			after.y = Mathf.Clamp(after.y, m_y_min, m_y_max);
		}
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipOffset -= new Vector2(0f, after.y - before.y);
		}
		m_is_dragging = false;
		if (onStoppedMoving != null)
		{
			onStoppedMoving();
		}
	}
}
