// Stands in for the engine's player loop: the host or a test drives frames, pause and quit through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives every script by reflection: refresh and refresh_component turn an object's active
	/// state into Awake, OnEnable and OnDisable calls; tick runs one frame (pending destroys,
	/// Start, Update, coroutines waiting on null, LateUpdate, end-of-frame coroutines, due
	/// destroys, pending scene loads); destroy_now runs OnDisable then OnDestroy over a whole tree
	/// before marking it. Methods are found by name and argument count up to MonoBehaviour or
	/// ScriptableObject and cached, misses included. Coroutines are stepped by hand, and the serial
	/// stamped at each wait keeps one that yielded during a pass from resuming again in that pass.
	/// </summary>
	public static class EngineLoop
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_pending_destroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		static long s_serial;

		// Runs one frame of the given length in seconds (real, unscaled).
		public static void tick(float seconds)
		{
			Time.advance(seconds);
			process_destroys();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			MonoBehaviour[] behaviours = s_behaviours.ToArray();
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.m_on && !b.m_started && !b.m_destroyed)
				{
					b.m_started = true;
					if (invoke(b, "Start", null) is IEnumerator routine)
					{
						start_coroutine(b, routine);
					}
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.m_on && b.m_started && !b.m_destroyed)
				{
					invoke(b, "Update", null);
				}
			}
			// Unlike Unity, tick has no FixedUpdate or physics step, so a coroutine yielding
			// WaitForFixedUpdate falls to the default case of ready and resumes here on the next
			// frame, like one yielding null.
			run_coroutines(false);
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.m_on && b.m_started && !b.m_destroyed)
				{
					invoke(b, "LateUpdate", null);
				}
			}
			run_coroutines(true);
			process_destroys();
			SceneManagement.SceneManager.load_pending();
			s_objects.RemoveAll(go => go.m_destroyed);
		}

		// Destroys asked for since the last frame's end (e.g. in an Awake run outside a frame) take effect before Start.
		static void process_destroys()
		{
			foreach (KeyValuePair<Object, float> pending in s_pending_destroy.ToArray())
			{
				if (pending.Value <= Time.time)
				{
					s_pending_destroy.Remove(pending);
					if (Object.is_alive(pending.Key))
					{
						destroy_now(pending.Key);
					}
				}
			}
		}

		// The app going to the background (true) or coming back (false).
		public static void pause(bool paused)
		{
			if (paused)
			{
				send_all("OnApplicationFocus", false);
				send_all("OnApplicationPause", true);
			}
			else
			{
				send_all("OnApplicationPause", false);
				send_all("OnApplicationFocus", true);
			}
		}

		// The app quitting: OnApplicationQuit to every live script, player prefs saved.
		public static void quit()
		{
			if (Application.QuitRequested)
			{
				return;
			}
			Application.QuitRequested = true;
			send_all("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void send_all(string method_name, object value)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_awoken && b.gameObject.activeInHierarchy)
				{
					invoke(b, method_name, value == null ? null : new object[] { value });
				}
			}
		}

		internal static void register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static GameObject[] scene_objects()
		{
			return s_objects.FindAll(go => !go.m_destroyed).ToArray();
		}

		// Marks a tree as part of the scene (or not), after a parent change or an Instantiate.
		internal static void set_in_scene(GameObject go, bool in_scene)
		{
			if (go.m_in_scene != in_scene)
			{
				go.m_in_scene = in_scene;
				if (in_scene)
				{
					register(go);
				}
			}
			foreach (Transform child in go.transform.m_children)
			{
				set_in_scene(child.m_game_object, in_scene);
			}
		}

		internal static void reparented(GameObject go)
		{
			Transform parent = go.transform.m_parent;
			if (parent != null)
			{
				set_in_scene(go, parent.m_game_object.m_in_scene);
			}
			refresh(go);
			foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (b.m_awoken)
				{
					invoke(b, "OnTransformParentChanged", null);
				}
			}
		}

		// Brings every script of the tree in line with its active state: Awake, OnEnable, OnDisable.
		internal static void refresh(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				refresh_component(c);
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				refresh(child.m_game_object);
			}
		}

		internal static void refresh_component(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.m_destroyed)
			{
				return;
			}
			bool active = b.m_game_object.activeInHierarchy;
			if (active && !b.m_awoken)
			{
				b.m_awoken = true;
				s_behaviours.Add(b);
				invoke(b, "Awake", null);
				if (b.m_destroyed)
				{
					return;
				}
				active = b.m_game_object.activeInHierarchy;
			}
			bool on = active && b.enabled && b.m_awoken;
			if (on && !b.m_on)
			{
				b.m_on = true;
				invoke(b, "OnEnable", null);
			}
			else if (!on && b.m_on)
			{
				b.m_on = false;
				invoke(b, "OnDisable", null);
			}
			if (!active)
			{
				stop_coroutines(b, co => true);
			}
		}

		internal static void schedule_destroy(Object obj, float delay)
		{
			s_pending_destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void destroy_now(Object obj)
		{
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>();
				collect_tree(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						disable_for_destroy(c);
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						if (c is MonoBehaviour b && b.m_awoken && !b.m_destroyed)
						{
							invoke(b, "OnDestroy", null);
						}
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components)
					{
						c.m_destroyed = true;
					}
					g.m_destroyed = true;
				}
				go.transform.m_parent?.m_children.Remove(go.transform);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (obj is Component component)
			{
				disable_for_destroy(component);
				if (component is MonoBehaviour b && b.m_awoken)
				{
					invoke(b, "OnDestroy", null);
				}
				component.m_destroyed = true;
				component.m_game_object.m_components.Remove(component);
				return;
			}
			if (obj is ScriptableObject)
			{
				invoke(obj, "OnDisable", null);
				invoke(obj, "OnDestroy", null);
			}
			obj.m_destroyed = true;
		}

		static void collect_tree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_children)
			{
				collect_tree(child.m_game_object, tree);
			}
		}

		static void disable_for_destroy(Component c)
		{
			if (c is MonoBehaviour b && !b.m_destroyed)
			{
				if (b.m_on)
				{
					b.m_on = false;
					invoke(b, "OnDisable", null);
				}
				stop_coroutines(b, co => true);
			}
		}

		// --- reflection calls, as the engine finds its messages: by name, at any access level ---

		static MethodInfo find_method(Type type, string name, int arg_count)
		{
			var key = (type, name, arg_count);
			if (s_methods.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name == name && m.GetParameters().Length == arg_count && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_methods[key] = found;
			return found;
		}

		// Calls a method if the object has it; an exception is logged, as the engine does.
		internal static object invoke(object target, string name, object[] args)
		{
			MethodInfo m = find_method(target.GetType(), name, args == null ? 0 : args.Length);
			return m == null ? null : invoke(m, target, args);
		}

		static object invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static bool call_message(Component c, string name, object value)
		{
			MethodInfo m = find_method(c.GetType(), name, value == null ? 0 : 1) ?? find_method(c.GetType(), name, value == null ? 1 : 0);
			if (m == null)
			{
				return false;
			}
			invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
			return true;
		}

		// --- coroutines ---

		internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine };
			s_coroutines.Add(c);
			step(c);
			return c;
		}

		internal static void stop_coroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner == (object)owner && !c.m_done && match(c))
				{
					c.m_done = true;
					s_coroutines.Remove(c);
				}
			}
		}

		static void step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_done)
			{
				return;
			}
			if (!more)
			{
				c.m_done = true;
				s_coroutines.Remove(c);
				if (c.m_waiters != null)
				{
					foreach (Coroutine waiter in c.m_waiters)
					{
						if (!waiter.m_done)
						{
							step(waiter);
						}
					}
				}
				return;
			}
			wait_on(c, c.m_routine.Current);
		}

		static void wait_on(Coroutine c, object instruction)
		{
			c.m_wait = instruction;
			c.m_wait_serial = ++s_serial;
			c.m_wait_frame = Time.frameCount;
			if (instruction is WaitForSeconds seconds)
			{
				c.m_wait_until = Time.time + seconds.m_seconds;
			}
			else if (instruction is Coroutine other)
			{
				if (other.m_done)
				{
					c.m_wait = null;
				}
				else
				{
					(other.m_waiters ??= new List<Coroutine>()).Add(c);
				}
			}
			else if (instruction is IEnumerator nested)
			{
				Coroutine child = new Coroutine { m_owner = c.m_owner, m_routine = nested, m_waiters = new List<Coroutine> { c } };
				c.m_wait = child;
				s_coroutines.Add(child);
				step(child);
			}
		}

		static bool ready(Coroutine c, bool end_of_frame, long serial)
		{
			if (c.m_done || c.m_wait_serial > serial)
			{
				return false;
			}
			if (end_of_frame)
			{
				return c.m_wait is WaitForEndOfFrame;
			}
			if (c.m_wait_frame >= Time.frameCount)
			{
				return false;
			}
			switch (c.m_wait)
			{
				case WaitForEndOfFrame _:
				case Coroutine _:
					return false;
				case WaitForSeconds _:
					return Time.time >= c.m_wait_until;
				case AsyncOperation op:
					return op.isDone;
				default:
					return true;
			}
		}

		static void run_coroutines(bool end_of_frame)
		{
			long serial = s_serial;
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (ready(c, end_of_frame, serial))
				{
					step(c);
				}
			}
		}
	}
}
