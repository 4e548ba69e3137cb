/*
 * Scrolls a long ISortable array through a small, fixed pool of WidgetScrollable children laid out
 * by an NGUI UIGrid, moving an end widget to the other end and refilling it as the view moves.
 * setup must run first, and only once; it caches the scroll view, panel and grid, hooks the drag
 * events and fills the widgets from the start of the data. Every move goes through
 * move_scroll_view_transform, which clamps to the range from set_y_min_max, offsets the panel clip
 * and calls evaluate_widget_positions. DirtyCounter is reset on each change, and Update keeps
 * evaluating and springing until the view settles. The coroutines scroll, snap or center on a
 * target, and each public starter cancels any running one.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIScrollableBase : MonoBehaviour
{
	[SerializeField]
	UIScrollView m_scroll_view;

	[SerializeField]
	Transform m_center;

	[SerializeField]
	float m_scroll_speed;

	[SerializeField]
	float m_scroll_dy_max;

	[SerializeField]
	float m_scroll_dy_min;

	[SerializeField]
	float m_spring_power;

	[SerializeField]
	float m_y_min_offset;

	[SerializeField]
	float m_y_max_offset;

	[SerializeField]
	bool m_center_on_stop_moving;

	[SerializeField]
	bool m_is_static_widgets;

	ISortable[] m_data;
	/// <summary>
	/// Kept in on-screen order by shift_widgets, so in recycling mode m_widgets[0] shows
	/// m_data[m_scroll_index].
	/// </summary>
	WidgetScrollable[] m_widgets;
	Transform[] m_widget_transforms;

	const float DEAD_ZONE = 1.0f;
	/// <summary>
	/// Number of settled Update frames after the last change before the closest widget is cached
	/// and Update goes idle.
	/// </summary>
	const int DIRTY_COUNT = 3;

	UIPanel m_panel;
	UIGrid m_widget_grid;
	Transform m_widget_grid_transform;
	Transform m_scroll_view_transform;
	GameObject m_scroll_view_parent;
	
	Vector2 m_default_clip_offset = Vector2.zero;
	
	ISortable m_snap_target;
	UIBase m_owner;
	
	float m_y_max;
	float m_y_min;
	/// <summary>
	/// Scroll position at which the window last shifted; the evaluation thresholds are offsets from
	/// it, and each shift moves it by one CellHeight.
	/// </summary>
	float m_limit;
	
	int m_num_data;
	int m_num_widgets;
	int m_scroll_index;
	int m_scan_direction;
	int m_shift_counter;
	
	bool m_is_line_up_active;
	bool m_is_scroll_view_active;

	WidgetScrollable m_closest_widget;

	public int CellHeight
	{
		get;
		private set;
	}

	public int DirtyCounter
	{
		get;
		private set;
	}
	
	public event UIScrollView.OnDragNotification OnDragStarted
	{
		add
		{
			m_scroll_view.onDragStarted += value;
		}
		remove
		{
			m_scroll_view.onDragStarted -= value;
		}
	}

	public event UIScrollView.OnDragNotification OnStoppedMoving
	{
		add
		{
			m_scroll_view.onStoppedMoving += value;
		}
		remove
		{
			m_scroll_view.onStoppedMoving -= value;
		}
	}

	public ISortable[] Data
	{
		get
		{
			return m_data;
		}
	}

	public WidgetScrollable ClosestWidget
	{
		get
		{
			// Recomputed on every read while movement is recent, so a read during a scroll
			// reflects the current frame.
			if (DirtyCounter > 0 || m_closest_widget == null)
			{
				m_closest_widget = calculate_closest_widget();
			}
			return m_closest_widget;
		}
	}

	public ISortable ClosestData
	{
		get
		{
			return ClosestWidget != null ? ClosestWidget.Data : null;
		}
	}

	public UIPanel Panel
	{
		get
		{
			return m_panel;
		}
	}	

	public Transform GridTransform
	{
		get
		{
			return m_widget_grid_transform;
		}
	}

	public Transform ScrollViewTransform
	{
		get
		{
			return m_scroll_view_transform;
		}
	}

	public int ScrollIndex
	{
		get
		{
			return m_scroll_index;
		}
	}

	public float YMin
	{
		get
		{
			return m_y_min;
		}
	}

	public float YMax
	{
		get
		{
			return m_y_max;
		}
	}

	public WidgetScrollable[] Widgets
	{
		get
		{
			return m_widgets;
		}
	}

	/// <summary>
	/// Editor-only through the Conditional attribute: replaces every grid child after the first
	/// with a copy of the first, named with the grid prefix and a two-digit index such as 03, so
	/// the name sort in setup_widgets matches the grid order.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_update_widgets()
	{
		UIGrid grid = m_scroll_view.GetComponentInChildren<UIGrid>();
		Transform grid_transform = grid.transform;
		WidgetScrollable[] widgets = GameHelper.get_sorted_components_in_direct_children<WidgetScrollable>(grid_transform, include_inactive:true);
		if (widgets.Length == 0)
		{
			return;
		}
		WidgetScrollable widget = widgets[0];
		for (int i = 1; i < widgets.Length; ++i)
		{
			GameObject.DestroyImmediate(widgets[i].gameObject);
			widgets[i] = GameObject.Instantiate<WidgetScrollable>(widget);
			widgets[i].transform.parent = grid_transform;
			GameHelper.reset_locals(widgets[i].transform);
			widgets[i].name = string.Format("{0}{1:00}", grid.m_child_prefix, i);
		}
		grid.Reposition();
	}

	public void setup(UIBase owner, ISortable[] data)
	{
		// Later calls return here, so rebuild is the way to swap in new data.
		if (m_owner != null)
		{
			return;
		}
		DirtyCounter = DIRTY_COUNT;
		m_owner = owner;
		m_data = data;
		m_scroll_view_transform = m_scroll_view.transform;
		m_scroll_view_parent = m_scroll_view_transform.parent.gameObject;
		// An inactive parent is recorded so that Update can activate it a few frames later.
		m_is_scroll_view_active = m_scroll_view_parent.activeSelf;		
		m_panel = m_scroll_view.GetComponent<UIPanel>();
		m_default_clip_offset = m_panel.clipOffset;
		m_widget_grid = m_scroll_view.GetComponentInChildren<UIGrid>();
		m_widget_grid_transform = m_widget_grid.transform;
		// A negative grid cellHeight stacks rows the other way; its absolute value is the step,
		// and its sign picks the evaluation routine.
		CellHeight = Mathf.FloorToInt((Mathf.Abs(m_widget_grid.cellHeight)));
		m_scroll_view.onDragStarted += on_drag_started_listener;
		m_scroll_view.onStoppedMoving += on_stopped_moving_listener;
		setup_widgets();
	}

	public void rebuild(ISortable[] data)
	{
		m_data = data;
		setup_widgets();
	}

	/// <summary>
	/// When the new array still fills every widget, the scroll position is kept: the window
	/// restarts from the new-array index of the item shown first. Shorter arrays reset to the top
	/// through rebuild.
	/// </summary>
	public void update_data(ISortable[] data)
	{
		if (data.Length < m_num_widgets)
		{
			rebuild(data);
		}
		else
		{
			int index = Array.IndexOf(m_data, m_widgets[0].Data);
			// When the list shrank so the window would run past the end, the view and every widget
			// step back one cell per row of overrun. For example, 3 items removed from 20 with 5
			// widgets starting at index 15 gives index 12, and each of the 3 steps moves by one
			// CellHeight.
			if (index + m_num_widgets > data.Length)
			{
				int delta = index + m_num_widgets - data.Length;
				index -= delta;
				int multiplier = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? -1 : 1;
				float dy = CellHeight * multiplier;
				for (int i = 0; i < delta; ++i)
				{
					m_scroll_index--;
					m_limit += dy;
					move_scroll_view_transform(dy, is_local:true, evaluate:false);
					for (int j = 0; j < m_num_widgets; ++j)
					{
						m_widget_transforms[j].localPosition -= new Vector3(0, dy, 0);
					}
				}
			}
			m_data = data;
			m_num_data = m_data.Length;
			set_y_min_max();
			for (int i = 0; i < m_num_widgets; ++i, ++index)
			{
				// Indexes past the end of the new data leave a widget holding null.
				m_widgets[i].populate(m_data.is_index_valid(index) ? m_data[index] : null);
			}
		}
	}

	public void refresh()
	{
		for (int i = 0; i < m_num_widgets; ++i)
		{
			m_widgets[i].refresh();
		}
	}

	public void toggle_additional_input(bool available)
	{
		m_scroll_view.enabled = available;
	}

	public WidgetScrollable get_widget(ISortable data)
	{
		return Array.Find(m_widgets, x => x.Data == data);
	}

	public WidgetScrollable get_widget(int data_index)
	{
		if (m_data.is_index_valid(data_index))
		{
			return get_widget(m_data[data_index]);
		}
		return null;
	}

	/// <summary>
	/// Clamps the local y to [m_y_min, m_y_max] after the move and lowers clipOffset.y by the net
	/// rise, so the clip region stays put while the content slides. Returns false when clamping
	/// happened, which callers treat as a stop. Example: m_y_max 500, y 480, dy 50 gives 530,
	/// corrected by -30 to 500, clipOffset.y drops by 20, returns false.
	/// </summary>
	public bool move_scroll_view_transform(float dy, bool is_local, bool evaluate = true)
	{
		DirtyCounter = DIRTY_COUNT;
		float pre_y = m_scroll_view_transform.localPosition.y;
		if (is_local)
		{
			m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);
		}
		else
		{
			m_scroll_view_transform.position += new Vector3(0, dy, 0);
		}
		dy = 0;
		if (m_scroll_view_transform.localPosition.y < m_y_min)
		{
			dy = m_y_min - m_scroll_view_transform.localPosition.y;
		}
		else if (m_scroll_view_transform.localPosition.y > m_y_max)
		{
			dy = m_y_max - m_scroll_view_transform.localPosition.y;
		}
		if (dy != 0)
		{
			m_scroll_view_transform.localPosition += new Vector3(0, dy, 0);
		}
		m_panel.clipOffset -= new Vector2(0, m_scroll_view_transform.localPosition.y - pre_y);
		if (evaluate)
		{
			evaluate_widget_positions();
			calculate_closest_widget();
		}
		return dy == 0;
	}

	public Coroutine scroll_to_data(ISortable data)
	{
		// Stopping every coroutine first means a new request cancels a running scroll, snap or
		// centering.
		StopAllCoroutines();
		return StartCoroutine(scroll_to_data_coroutine(data));
	}

	public Coroutine snap_to_data(ISortable data)
	{
		StopAllCoroutines();
		return StartCoroutine(snap_to_data_coroutine(data));
	}

	public Coroutine snap_to_index(int index)
	{
		StopAllCoroutines();
		return StartCoroutine(snap_to_index_coroutine(index));
	}

	public Coroutine center_on_transform(Transform target, bool scroll = true, Action callback = null)
	{
		StopAllCoroutines();
		return StartCoroutine(center_on_transform_coroutine(target, scroll, callback));
	}

	IEnumerator center_on_transform_coroutine(Transform target, bool scroll = true, Action callback = null)
	{
		if (scroll && target != null)
		{
			float direction = m_center.position.y > target.position.y ? 1 : -1;
			while (Mathf.Abs(m_center.position.y - target.position.y) > 0.01f)
			{
				// The step is proportional to the remaining gap, and its size is clamped to
				// [m_scroll_dy_min, m_scroll_dy_max]; a sign flip means the target was passed.
				float dy = (m_center.position.y - target.position.y) * m_scroll_speed * Time.deltaTime;
				float sign = Mathf.Sign(dy);
				if (sign != Mathf.Sign(direction))
				{
					break;
				}
				dy = Mathf.Abs(dy);
				dy = Mathf.Clamp(dy, m_scroll_dy_min, m_scroll_dy_max);
				if (!move_scroll_view_transform(dy * sign, is_local:false, evaluate:true))
				{
					break;
				}
				yield return null;
			}
		}
		else
		{
			yield return StartCoroutine(line_up_transforms_coroutine(m_center, target));
		}
		if (callback != null)
		{
			callback();
		}
	}

	IEnumerator scroll_to_data_coroutine(ISortable data)
	{
		if (data == null)
		{
			yield break;
		}

		int target_index = Array.IndexOf(m_data, data);
		if (target_index < 0)
		{
			yield break;
		}

		int current_index = Array.IndexOf(m_data, ClosestWidget.Data);
		if (current_index < 0)
		{
			yield break;
		}

		// Positive moves toward higher indexes with a Top pivot; a Bottom pivot reverses this.
		float direction = (current_index < target_index ? 1 : -1) * (m_scroll_view.contentPivot == UIWidget.Pivot.Bottom ? -1 : 1);
		while (ClosestWidget.Data != data)
		{
			float dy = m_scroll_speed * Time.deltaTime * direction;
			float sign = Mathf.Sign(dy);
			dy = Mathf.Abs(dy);
			dy = Mathf.Clamp(dy, m_scroll_dy_min, m_scroll_dy_max);
			if (!move_scroll_view_transform(dy * sign, is_local:false, evaluate:true))
			{
				break;
			}
			yield return null;
		}
		yield return StartCoroutine(center_on_transform_coroutine(ClosestWidget.transform));
	}

	IEnumerator snap_to_data_coroutine(ISortable data)
	{
		if (m_data == null || data == null)
		{
			yield break;
		}

		int target_index = Array.IndexOf(m_data, data);
		if (data == null || target_index < 0)
		{
			yield break;
		}

		// While m_snap_target is set, spring_to_limits stays idle.
		m_snap_target = null;
		if (ClosestWidget != null && ClosestWidget.Data != m_snap_target)
		{
			m_scan_direction = target_index < Array.IndexOf(m_data, ClosestWidget.Data) ? -1 : 1;
			if (m_scroll_view.contentPivot == UIWidget.Pivot.Bottom)
			{
				m_scan_direction = m_scan_direction * -1;
			}
			m_snap_target = data;
			yield return StartCoroutine(snap_to_target_coroutine());
		}
	}

	/// <summary>
	/// The loop never yields, so the whole walk runs in one frame; m_scroll_index advances as the
	/// moves cause widget shifts. A range limit ends it early, and the closest widget is then lined
	/// up with m_center.
	/// </summary>
	IEnumerator snap_to_index_coroutine(int index)
	{
		if (!m_data.is_index_valid(index) || m_scroll_index == index)
		{
			yield break;
		}
		m_scan_direction = (m_scroll_index < index ? 1 : -1) * (m_scroll_view.contentPivot == UIWidget.Pivot.Bottom ? -1 : 1);
		while (m_scroll_index != index)
		{
			float dy = CellHeight * m_scan_direction;
			if (!move_scroll_view_transform(dy, is_local:true, evaluate:true))
			{
				break;
			}
		}
		yield return StartCoroutine(line_up_transforms_coroutine(m_center, ClosestWidget.transform));
	}

	IEnumerator snap_to_target_coroutine()
	{
		// One cell per pass within a single frame; the direction reverses when the closest widget
		// holds the first or last item, so a walk that began the wrong way turns back.
		while (ClosestWidget.Data != m_snap_target)
		{
			int index = Array.IndexOf(m_data, ClosestWidget.Data);
			if (index == 0)
			{
				m_scan_direction = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? 1 : -1;
			}
			else if (index == m_data.Length - 1)
			{
				m_scan_direction = m_scroll_view.contentPivot == UIWidget.Pivot.Top ? -1 : 1;
			}
			float dy = CellHeight * m_scan_direction;
			if (!move_scroll_view_transform(dy, is_local:true, evaluate:true))
			{
				break;
			}
		}
		m_snap_target = null;
		yield return StartCoroutine(line_up_transforms_coroutine(m_center, ClosestWidget.transform));
	}

	IEnumerator line_up_transforms_coroutine(Transform destination, Transform source)
	{
		// Waits one frame, then closes the whole world-space y gap in a single clamped move.
		yield return null;
		if (m_is_line_up_active || destination == null || source == null)
		{
			yield break;
		}
		move_scroll_view_transform(destination.position.y - source.position.y, is_local:false, evaluate:true);
		bool above = destination.position.y > source.position.y;
		while (m_is_line_up_active && destination != null && source != null)
		{
			if (above)
			{
				if (destination.position.y <= source.position.y)
				{
					break;
				}
			}
			else if (destination.position.y >= source.position.y)
			{
				break;
			}
			if (!move_scroll_view_transform(Time.deltaTime * (above ? 1 : -1), is_local:false, evaluate:true))
			{
				break;
			}
			yield return null;
		}
		m_is_line_up_active = false;
	}

	void evaluate_widget_positions()
	{
		// Static widgets are never recycled; only those whose world y lies within ±1.25 stay
		// active.
		if (m_is_static_widgets)
		{
			for (int i = 0; i < m_num_widgets; ++i)
			{
				Transform widget_transform = m_widget_transforms[i];
				if (widget_transform == null)
				{
					continue;
				}
				float y = widget_transform.position.y;
				NGUITools.SetActive(widget_transform, y > -1.0f * 1.25f && y < 1.0f * 1.25f);
			}
			return;
		}
		float transform_y = m_scroll_view_transform.localPosition.y;
		// shift_widgets uses this to end a pass after m_num_widgets + 1 shifts.
		m_shift_counter = 0;
		if (CellHeight <= m_panel.height)
		{
			while (evaluate_widget_positions_small(transform_y))
			{
				continue;
			}
		}
		else if (m_widget_grid.cellHeight < 0)
		{
			while (evaluate_widget_positions_large_ascending(transform_y))
			{
				continue;
			}
		}
		else
		{
			while (evaluate_widget_positions_large_descending(transform_y))
			{
				continue;
			}
		}
	}

	/// <summary>
	/// Band of one cell above m_limit. Example with m_limit 0 and CellHeight 100: a y above 101
	/// moves the first widget to the end and m_limit becomes 100; then y at or below 101 shifts
	/// back, and a y above 201 shifts again.
	/// </summary>
	bool evaluate_widget_positions_small(float y)
	{
		float increase = (m_limit + DEAD_ZONE);
		float decrease = (m_limit + CellHeight + DEAD_ZONE);
		if (y > decrease && m_scroll_index + m_num_widgets < m_num_data)
		{
			return shift_widgets(end:true, direction:-1);
		}
		else if (y <= increase && m_scroll_index > 0)
		{
			return shift_widgets(end:false, direction:1);
		}
		return false;
	}

	/// <summary>
	/// With m_limit 0 and CellHeight 100, a y below -150 shifts forward and m_limit becomes -100;
	/// after that, a y of -151 or more shifts back.
	/// </summary>
	bool evaluate_widget_positions_large_ascending(float y)
	{
		float increase = m_limit - CellHeight * 1.5f;
		float decrease = m_limit - CellHeight * 0.5f - DEAD_ZONE;
		if (y < increase)
		{
			if (m_scroll_index + m_num_widgets < m_num_data)
			{
				return shift_widgets(end:true, direction:1);
			}
		}
		else if (y >= decrease && m_scroll_index > 0)
		{
			return shift_widgets(end:false, direction:-1);
		}
		return false;
	}

	/// <summary>
	/// Mirror of the ascending test: a y above 150 shifts forward and sets m_limit to 100, and a y
	/// at or below 151 then shifts back.
	/// </summary>
	bool evaluate_widget_positions_large_descending(float y)
	{
		float increase = m_limit + CellHeight * 1.5f;
		float decrease = m_limit + CellHeight * 0.5f + DEAD_ZONE;
		if (y > increase)
		{
			if (m_scroll_index + m_num_widgets < m_num_data)
			{
				return shift_widgets(end:true, direction:-1);
			}
		}
		else if (y <= decrease && m_scroll_index > 0)
		{
			return shift_widgets(end:false, direction:1);
		}
		return false;
	}

	/// <summary>
	/// With end true, the first widget moves N cells, shows m_data[m_scroll_index + N - 1] after
	/// the increment and rotates to the last slot; with end false, the last widget shows
	/// m_data[m_scroll_index] and becomes first. Example: N 5, index 0, end true gives index 1,
	/// with m_data[5] in slot 4.
	/// </summary>
	bool shift_widgets(bool end, int direction)
	{
		if (m_widgets.is_null_empty() || m_widget_transforms.is_null_empty())
		{
			return false;
		}

		WidgetScrollable widget = m_widgets[end ? 0 : m_num_widgets - 1];
		if (widget == null)
		{
			return false;
		}

		Transform widget_transform = m_widget_transforms[end ? 0 : m_num_widgets - 1];
		if (widget_transform == null)
		{
			return false;
		}

		int increment = end ? 1 : -1;
		m_scroll_index += increment;
		m_limit -= CellHeight * direction;
		widget_transform.localPosition += new Vector3(0, CellHeight * m_num_widgets, 0) * direction;
		widget.populate(m_data[m_scroll_index + (end ? m_num_widgets - 1 : 0)]);

		for (int i = end ? 0 : m_num_widgets - 1; end ? i < m_num_widgets - 1 : i > 0; i += increment)
		{
			m_widgets[i] = m_widgets[i + increment];
			m_widget_transforms[i] = m_widgets[i + increment].transform;
		}
		m_widgets[end ? m_num_widgets - 1 : 0] = widget;
		m_widget_transforms[end ? m_num_widgets - 1 : 0] = widget_transform;
		if (m_scroll_view != null)
		{
			m_scroll_view.InvalidateBounds();
		}
		DirtyCounter = DIRTY_COUNT;
		return ++m_shift_counter <= m_num_widgets;
	}

	void spring_to_limits()
	{
		if (m_spring_power == 0)
		{
			return;
		}
		if (m_snap_target != null)
		{
			return;
		}
		float target = 0;
		float current = m_scroll_view_transform.localPosition.y;
		bool is_top = m_scroll_view.contentPivot == UIWidget.Pivot.Top;
		float far_limit = is_top ? m_y_max : m_y_min;
		// Pulls back toward 0 before the start of the range, or toward the far limit beyond it, by m_spring_power of
		// the overshoot per call; momentum is cleared so dragging inertia does not fight the
		// spring.
		if (is_top ? current < 0 : current > 0)
		{
			target = -current * m_spring_power;
		}
		else if (Mathf.Abs(current) > Mathf.Abs(far_limit))
		{
			target = (far_limit - current) * m_spring_power;
		}
		// Example with a Top pivot and m_spring_power 0.2: current -50 gives target 10. Steps of
		// 0.1 or less are dropped, so the spring stops instead of creeping.
		if (Mathf.Abs(target) > 0.1f)
		{
			move_scroll_view_transform(target, is_local:true, evaluate:true);
			m_scroll_view.currentMomentum = Vector3.zero;
		}
	}

	/// <summary>
	/// Nearest active widget Center to m_center in world y; on an exact tie the later widget wins.
	/// In static mode its slot also becomes m_scroll_index.
	/// </summary>
	WidgetScrollable calculate_closest_widget()
	{
		float shortest_distance = float.MaxValue;
		WidgetScrollable closest_widget = null;
		for (int i = 0; i < m_widgets.Length; ++i)
		{
			WidgetScrollable widget = m_widgets[i];
			if (!widget.is_active())
			{
				continue;
			}
			float spacing = Mathf.Abs(m_center.position.y - widget.Center.position.y);
			if (spacing > shortest_distance)
			{
				continue;
			}
			shortest_distance = spacing;
			closest_widget = widget;

			if (m_is_static_widgets)
			{
				m_scroll_index = i;
			}
		}
		return closest_widget;
	}

	/// <summary>
	/// Reactivates every grid child, resets the view transform and clip offset, and sorts the
	/// widgets by name so slot order matches the layout. It then fills them from index 0.
	/// </summary>
	void setup_widgets()
	{
		m_widgets = GameHelper.get_sorted_components_in_direct_children<WidgetScrollable>(m_widget_grid_transform, include_inactive: true);
		NGUITools.SetActive(m_widgets);
		GameHelper.reset_locals(m_scroll_view_transform);
		m_panel.clipOffset = m_default_clip_offset;
		m_widget_grid.Reposition();

		m_scroll_index = 0;
		m_num_data = m_data != null ? m_data.Length : 0;
		m_num_widgets = m_widgets.Length;
		m_widget_transforms = new Transform[m_num_widgets];
		DirtyCounter = DIRTY_COUNT;
		System.Array.Sort(m_widgets, (x , y) =>
		{
			return x.name.CompareTo(y.name);
		});
		for (int i = 0; i < m_num_widgets; ++i)
		{
			m_widgets[i].populate(i < m_num_data ? m_data[i] : null);
			m_widget_transforms[i] = m_widgets[i].transform;
			m_widget_transforms[i].localScale = Vector3.one;
		}
		m_limit = 0;
		set_y_min_max();
	}

	/// <summary>
	/// Example with a Top pivot, 20 items, 5 widgets, CellHeight 100 and zero offsets: m_y_max is
	/// 1700. A Bottom pivot mirrors the range into negatives.
	/// </summary>
	void set_y_min_max()
	{
		if (m_scroll_view.contentPivot == UIWidget.Pivot.Top)
		{
			m_y_min = m_y_min_offset;
			if (m_is_static_widgets)
			{
				m_y_max = m_num_widgets * CellHeight + m_y_max_offset;
			}
			else
			{
				m_y_max = (m_num_data - m_num_widgets + 2) * CellHeight + m_y_max_offset;
			}
		}
		else
		{
			m_y_max = m_y_max_offset;
			if (m_is_static_widgets)
			{
				m_y_min = m_num_widgets * CellHeight * -1 + m_y_min_offset;
			}
			else
			{
				m_y_min = (m_num_data - m_num_widgets + 2) * CellHeight * -1 + m_y_min_offset;
			}
		}
		m_scroll_view.set_y_clamp(m_y_min, m_y_max);
	}

	void on_drag_started_listener()
	{
		StopAllCoroutines();
		DirtyCounter = DIRTY_COUNT;
	}

	void on_stopped_moving_listener()
	{
		// Settles the window and spring when the scroll view stops, then optionally eases the
		// closest widget onto m_center.
		DirtyCounter = DIRTY_COUNT;
		evaluate_widget_positions();
		spring_to_limits();
		if (m_center_on_stop_moving && ClosestWidget != null)
		{
			center_on_transform(ClosestWidget.transform);
		}
	}

	void Update()
	{
		// Idle before setup and after settling.
		if (m_scroll_view_parent == null || DirtyCounter <= 0)
		{
			return;
		}

		if (!m_is_scroll_view_active)
		{
			// Starting from 3, the first frame ends at 1 after both decrements. The second frame
			// reaches 0 here, activates the parent and restarts the count.
			if (--DirtyCounter == 0)
			{
				NGUITools.SetActive(m_scroll_view_parent, true);
				m_is_scroll_view_active = true;
				DirtyCounter = DIRTY_COUNT;
			}
		}		
		evaluate_widget_positions();
		spring_to_limits();
		// The count is held while a drag or momentum continues, so caching waits for a full stop.
		if (m_scroll_view.isDragging || m_scroll_view.currentMomentum.sqrMagnitude > 0)
		{
			return;
		}

		if (--DirtyCounter == 0)
		{
			m_closest_widget = calculate_closest_widget();
		}
	}
}
