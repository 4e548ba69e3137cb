// Stands in for the engine's API: Component and Behaviour (reach the owning object, its transform and siblings).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Component and Behaviour hand every lookup and message to the owning GameObject; setting
	/// enabled to a new value makes EngineLoop run OnEnable or OnDisable at once.
	/// </summary>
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

		public T GetComponent<T>()
		{
			return m_game_object.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_game_object.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_game_object.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_game_object.GetComponentsInChildren<T>(includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			return m_game_object.GetComponentInParent(type);
		}

		public void SendMessage(string methodName, object value)
		{
			m_game_object.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_game_object.SendMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_game_object.BroadcastMessage(methodName, options);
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
