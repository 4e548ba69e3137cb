// Stands in for the engine's API: GameObject (components, active state, Find, SendMessage/BroadcastMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// GameObject holds its components, Transform first, and is active in the hierarchy only when
	/// in the scene and every flag up its parent chain is set; SetActive and AddComponent refresh
	/// scripts at once through EngineLoop. SendMessage and BroadcastMessage reach MonoBehaviours by
	/// reflection on objects whose own active chain is set.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active_self = true;
		internal bool m_in_scene;
		internal bool m_dont_destroy_on_load;
		Transform m_transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool in_scene)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_game_object = this;
			m_components.Add(m_transform);
			m_in_scene = in_scene;
			if (in_scene)
			{
				EngineLoop.register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is kept here; Unity rejects a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is kept here; Unity throws when set to a tag not defined in the project's tag
		/// list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf
		{
			get { return m_active_self; }
		}

		public bool activeInHierarchy
		{
			get { return m_in_scene && active_chain(); }
		}

		// Active by its own and every parent's flag (templates included, unlike activeInHierarchy).
		internal bool active_chain()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_game_object.m_active_self)
				{
					return false;
				}
			}
			return true;
		}

		public void SetActive(bool value)
		{
			if (m_active_self == value)
			{
				return;
			}
			m_active_self = value;
			EngineLoop.refresh(this);
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_game_object = this;
			m_components.Add(c);
			EngineLoop.refresh_component(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && is_alive(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			collect(type, found, false, true);
			return found.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			Component[] found = GetComponentsInChildren(type, includeInactive);
			return found.Length > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			if (includeInactive || active_chain())
			{
				collect(type, found, includeInactive, false);
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				Component c = t.m_game_object.GetComponent(type);
				if (c != null && t.m_game_object.active_chain())
				{
					return c;
				}
			}
			return null;
		}

		void collect(Type type, List<Component> found, bool include_inactive, bool self_only)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && is_alive(c))
				{
					found.Add(c);
				}
			}
			if (self_only)
			{
				return;
			}
			foreach (Transform child in m_transform.m_children)
			{
				if (include_inactive || child.m_game_object.m_active_self)
				{
					child.m_game_object.collect(type, found, include_inactive, false);
				}
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string root_name = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in EngineLoop.scene_objects())
				{
					if (go.m_transform.m_parent != null || go.name != root_name)
					{
						continue;
					}
					Transform t = slash < 0 ? go.m_transform : go.m_transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.scene_objects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool broadcast(string method_name, object value)
		{
			bool received = deliver(method_name, value);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				received |= child.m_game_object.broadcast(method_name, value);
			}
			return received;
		}

		// Calls the named method (any access, 0 or 1 argument) on every script of this object.
		bool deliver(string method_name, object value)
		{
			if (!active_chain())
			{
				return false;
			}
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour && is_alive(c))
				{
					received |= EngineLoop.call_message(c, method_name, value);
				}
			}
			return received;
		}
	}
}
