// Stands in for the engine's API: Component and Behaviour (reach the owning object, its transform and siblings).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_game_object;

		public GameObject gameObject
		{
			get { return m_game_object; }
		}

		public Transform transform
		{
			get { return m_game_object.transform; }
		}

		public override string name
		{
			get { return m_game_object.name; }
			set { m_game_object.name = value; }
		}

		public Component GetComponent(Type type)
		{
			return m_game_object.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_game_object.GetComponent<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return m_game_object.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return m_game_object.GetComponents<T>();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return m_game_object.GetComponentInChildren(type, includeInactive);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_game_object.GetComponentInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return m_game_object.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_game_object.GetComponentsInChildren<T>(includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			return m_game_object.GetComponentInParent(type);
		}

		public T GetComponentInParent<T>()
		{
			return m_game_object.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName)
		{
			m_game_object.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_game_object.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_game_object.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_game_object.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			m_game_object.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			m_game_object.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_game_object.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			m_game_object.BroadcastMessage(methodName, parameter, options);
		}

	}

	public class Behaviour : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				EngineLoop.refresh_component(this);
			}
		}

	}
}
