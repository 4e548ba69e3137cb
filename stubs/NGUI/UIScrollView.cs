// Stands in for NGUI's UIScrollView: content inside a clipped panel; nothing drags it here.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragStarted;
	public OnDragNotification onStoppedMoving;

	public bool isDragging
	{
		get { return false; }
	}

	// Bounds are not measured here, so there is nothing to recompute.
	public void InvalidateBounds()
	{
	}

	// Nothing drags the content, so there is nothing to keep within the range.
	public void set_y_clamp(float y_min, float y_max)
	{
	}
}
