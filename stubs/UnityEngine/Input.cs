// Stands in for the engine's API: Input; no touch, mouse button or key is ever down (the host calls the handlers).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's TouchPhase, this enum has no Canceled value.
	/// </summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
	}

	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		P = 112,
		KeypadEnter = 271,
		F12 = 293,
		RightControl = 305,
		LeftControl = 306,
		Menu = 319,
	}

	/// <summary>
	/// Unity's Touch also carries fingerId, deltaPosition, tapCount and more; this stub keeps only
	/// position and phase.
	/// </summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static readonly Dictionary<KeyCode, int> s_key_down_frame = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> s_key_up_frame = new Dictionary<KeyCode, int>();
		static readonly bool[] s_buttons_held = new bool[3];
		static readonly int[] s_button_down_frame = { -1, -1, -1 };
		static readonly int[] s_button_up_frame = { -1, -1, -1 };

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }

		public static int touchCount => s_touches.Length;

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_key_down_frame.TryGetValue(key, out int frame) && frame == Time.frameCount;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_key_up_frame.TryGetValue(key, out int frame) && frame == Time.frameCount;
		}

		public static bool GetMouseButton(int button)
		{
			return s_buttons_held[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_button_down_frame[button] == Time.frameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_button_up_frame[button] == Time.frameCount;
		}
	}
}
