// Stands in for the engine's API: Transform (parent/children hierarchy and plain position, rotation, scale values).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_local_position = Vector3.zero;
		Quaternion m_local_rotation = Quaternion.identity;
		Vector3 m_local_scale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		// A path of child names separated by '/', inactive children included.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent)
			{
				return;
			}
			for (Transform t = p; t != null; t = t.m_parent)
			{
				if (t == this)
				{
					// As the engine refuses it: an object can't become the child of itself or of one of its own children.
					Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children");
					return;
				}
			}
			Vector3 world_position = position;
			Quaternion world_rotation = rotation;
			Vector3 world_scale = lossyScale;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 parent_scale = p == null ? Vector3.one : p.lossyScale;
				m_local_scale = new Vector3(div(world_scale.x, parent_scale.x), div(world_scale.y, parent_scale.y), div(world_scale.z, parent_scale.z));
			}
			EngineLoop.reparented(m_game_object);
		}

		static float div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Vector3 localPosition
		{
			get { return m_local_position; }
			set { m_local_position = value; }
		}

		public Quaternion localRotation
		{
			get { return m_local_rotation; }
			set { m_local_rotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_local_scale; }
			set { m_local_scale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_local_rotation.eulerAngles; }
			set { m_local_rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
			set { m_local_position = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			// The combined scale is applied before the whole world rotation, so this matches Unity
			// only when no rotated object sits below one with non-uniform scale; Unity multiplies
			// each level's own position, rotation and scale matrix in turn.
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(div(local.x, s.x), div(local.y, s.y), div(local.z, s.z));
		}

		public void Rotate(Vector3 eulers)
		{
			m_local_rotation = m_local_rotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}
	}
}
