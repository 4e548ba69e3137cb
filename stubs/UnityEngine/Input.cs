// Stands in for the engine's API: Input, fed by the host (touches, mouse, keys); none by default.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		P = 112,
		KeypadEnter = 271,
		F12 = 293,
		RightControl = 305,
		LeftControl = 306,
		Menu = 319,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static readonly HashSet<KeyCode> s_keys_held = new HashSet<KeyCode>();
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

		public static bool GetKey(KeyCode key)
		{
			return s_keys_held.Contains(key);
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

		// --- the host's side: what the player does, seen by the game from the next frame on ---

		// The touches of the coming frames (until set again); none clears them.
		public static void set_touches(params Touch[] touches)
		{
			s_touches = touches ?? new Touch[0];
		}

		public static void set_mouse_position(Vector3 position)
		{
			mousePosition = position;
		}

		public static void press_mouse_button(int button)
		{
			s_buttons_held[button] = true;
			s_button_down_frame[button] = Time.frameCount + 1;
		}

		public static void release_mouse_button(int button)
		{
			s_buttons_held[button] = false;
			s_button_up_frame[button] = Time.frameCount + 1;
		}

		public static void press_key(KeyCode key)
		{
			s_keys_held.Add(key);
			s_key_down_frame[key] = Time.frameCount + 1;
		}

		public static void release_key(KeyCode key)
		{
			s_keys_held.Remove(key);
			s_key_up_frame[key] = Time.frameCount + 1;
		}

		internal static void reset()
		{
			s_touches = new Touch[0];
			s_keys_held.Clear();
			s_key_down_frame.Clear();
			s_key_up_frame.Clear();
			for (int i = 0; i < 3; i++)
			{
				s_buttons_held[i] = false;
				s_button_down_frame[i] = -1;
				s_button_up_frame[i] = -1;
			}
			mousePosition = Vector3.zero;
			multiTouchEnabled = true;
		}
	}
}
