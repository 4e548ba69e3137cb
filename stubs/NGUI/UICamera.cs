// Stands in for NGUI's UICamera: delivers the player's presses to objects (OnPress messages) as the engine's input would.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public static List<UICamera> list = new List<UICamera>();

	// Touch being handled: 0 and up for fingers, -1 to -3 for mouse buttons, -100 for none.
	public static int currentTouchID = -100;
	public static Vector2 lastEventPosition = Vector2.zero;
	public static BoolDelegate onPress;

	// A touch faked by test code; this stand-in does no hit testing, so it presses nothing and is dropped once it ends.
	public static DebugTouch DebugTouch { get; set; }

	static int s_presses;

	// The camera of the first live UICamera.
	public static Camera mainCamera
	{
		get { return (list.Count > 0) ? list[0].GetComponent<Camera>() : null; }
	}

	// Touches and buttons held down now.
	public static int CountInputSources()
	{
		return s_presses;
	}

	// The host's press (true) or release (false) of an object, for holds.
	public static void deliver_press(GameObject go, bool is_pressed)
	{
		press(go, is_pressed);
		if (!is_pressed)
		{
			currentTouchID = -100;
		}
	}

	static void press(GameObject go, bool is_pressed)
	{
		currentTouchID = 0;
		if (is_pressed)
		{
			++s_presses;
			if (go != null && mainCamera != null)
			{
				lastEventPosition = mainCamera.WorldToScreenPoint(go.transform.position);
			}
		}
		else if (s_presses > 0)
		{
			--s_presses;
		}
		if (onPress != null)
		{
			onPress(go, is_pressed);
		}
		if (go != null)
		{
			go.SendMessage("OnPress", is_pressed, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (DebugTouch != null && DebugTouch.phase == TouchPhase.Ended)
		{
			DebugTouch = null;
		}
	}
}
