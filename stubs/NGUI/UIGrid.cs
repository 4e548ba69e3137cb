// Stands in for NGUI's UIGrid: lays its children out in cells of cellWidth by cellHeight.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public string m_child_prefix = "";

	/// <summary>
	/// Children keep hierarchy order here; NGUI's grid can also sort them by its sorting setting.
	/// </summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		return list;
	}

	// Row by row (or column by column), top-left first, then shifted so the pivot sits at the grid's origin.
	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0;
		int y = 0;
		int max_x = 0;
		int max_y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			max_x = Mathf.Max(max_x, x);
			max_y = Mathf.Max(max_y, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (pivot == UIWidget.Pivot.TopLeft)
		{
			return;
		}
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		int columns = (arrangement == Arrangement.Horizontal) ? max_x : max_y;
		int rows = (arrangement == Arrangement.Horizontal) ? max_y : max_x;
		float fx = Mathf.Lerp(0f, columns * cellWidth, po.x);
		float fy = Mathf.Lerp(-rows * cellHeight, 0f, po.y);
		foreach (Transform t in list)
		{
			Vector3 pos = t.localPosition;
			pos.x -= fx;
			pos.y -= fy;
			t.localPosition = pos;
		}
	}

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		// Only switches off in this stub; NGUI's Update first repositions when a reposition was
		// requested.
		enabled = false;
	}
}
