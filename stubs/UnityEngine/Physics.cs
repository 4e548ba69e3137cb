// Stands in for the engine's API: colliders, layers and ray casts (there is no physics: a ray hits nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 m_Center;
		[SerializeField]
		Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		/// <summary>
		/// Unity's bounds enclose the rotated box along world axes; here rotation is ignored and
		/// only the size is scaled.
		/// </summary>
		public Bounds bounds => new Bounds(transform.TransformPoint(m_Center), Vector3.Scale(transform.lossyScale, m_Size));
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField]
		Vector2 m_Offset;
		[SerializeField]
		Vector2 m_Size = new Vector2(1f, 1f);

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; }
		}

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		public Bounds bounds => new Bounds(transform.TransformPoint(m_Offset), Vector3.Scale(transform.lossyScale, m_Size));
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			return false;
		}
	}

	// Layer numbers by name: the engine's built-in layers, then each new name takes the next free number from 8.
	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			int layer = s_names.IndexOf(layerName);
			// Unity gives -1 for a name not set up in the project; this stub registers it instead,
			// giving -1 only once 32 names exist.
			if (layer < 0 && s_names.Count < 32 && !string.IsNullOrEmpty(layerName))
			{
				s_names.Add(layerName);
				layer = s_names.Count - 1;
			}
			return layer;
		}

	}
}
