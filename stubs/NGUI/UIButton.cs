// Stands in for NGUI's UIButton (with the maker's availability additions): a click runs the onClick delegates; an unavailable button runs its unavailable ones instead.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
	// The button whose delegates are running.
	public static UIButton current;

	public static event Action on_unavailable_button_click;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onUnavailableClick = new List<EventDelegate>();
	public UITweener[] unavailableTweens = new UITweener[0];

	[SerializeField]
	bool m_is_available = true;
	bool m_has_default_color;
	Color m_default_color = Color.white;

	public bool IsAvailable
	{
		get { return m_is_available; }
		set { m_is_available = value; }
	}

	// Availability saved while the owning UI has input disabled.
	public bool? WasAvailable { get; set; }

	// The owning UI's list of pending input-disable requests, shared while input is disabled.
	public List<GameObject> DisableRequests { get; set; }

	// Enabled while the script is enabled and its collider, if any, is enabled.
	public virtual bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider c = GetComponent<Collider>();
			if (c != null && !c.enabled)
			{
				return false;
			}
			Collider2D c2 = GetComponent<Collider2D>();
			return c2 == null || c2.enabled;
		}
	}

	// Active, and its centre seen by the UI camera inside the screen.
	public bool IsOnScreen
	{
		get
		{
			if (!gameObject.activeInHierarchy)
			{
				return false;
			}
			Camera cam = UICamera.mainCamera;
			if (cam == null)
			{
				return true;
			}
			Vector3 p = cam.WorldToScreenPoint(transform.position);
			return p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
		}
	}

	// The colour of the button's widget in its normal state.
	public Color defaultColor
	{
		get
		{
			if (!m_has_default_color)
			{
				UIWidget widget = GetComponent<UIWidget>();
				return (widget != null) ? widget.color : m_default_color;
			}
			return m_default_color;
		}
		set
		{
			m_has_default_color = true;
			m_default_color = value;
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = value;
			}
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnPress(bool isPressed)
	{
	}

	protected virtual void OnDragOut()
	{
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
		{
			return;
		}
		current = this;
		if (IsAvailable)
		{
			EventDelegate.Execute(onClick);
		}
		else
		{
			NGUITools.play_tweens(unavailableTweens, true, true);
			EventDelegate.Execute(onUnavailableClick);
			if (on_unavailable_button_click != null)
			{
				on_unavailable_button_click();
			}
		}
		current = null;
	}
}
