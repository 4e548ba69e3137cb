// Stands in for NGUI's NGUIMath: the layout arithmetic the widgets share.
using UnityEngine;

public static class NGUIMath
{
	// Offset of a pivot within a rectangle, from (0, 0) bottom-left to (1, 1) top-right.
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		int p = (int)pv;
		return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
	}
}
