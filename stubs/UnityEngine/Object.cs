// Stands in for the engine's API: UnityEngine.Object (names, Destroy, Instantiate, the "destroyed is null" checks).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_next_id = 1;

		internal bool m_destroyed;
		string m_name = "";
		int m_id = s_next_id++;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && !is_alive(this));
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		internal static bool is_alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool a_alive = is_alive(a);
			bool b_alive = is_alive(b);
			if (!a_alive || !b_alive)
			{
				return a_alive == b_alive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!is_alive(obj))
			{
				return;
			}
			EngineLoop.schedule_destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!is_alive(obj))
			{
				return;
			}
			EngineLoop.destroy_now(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Unity honours DontDestroyOnLoad only for root objects and warns otherwise; this stub
			// marks the root of the target's hierarchy instead.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.m_dont_destroy_on_load = true;
			}
		}

		/// <summary>
		/// Unity also has overloads of Instantiate taking a parent, position or rotation; this stub
		/// offers only the copy with no placement.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			return Cloner.instantiate(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.scene_objects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && is_alive(c))
					{
						found.Add(c);
					}
				}
			}
			// An array of the type asked for, as the engine makes it (so `as GameObject[]` works).
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
	}
}
