// Stands in for the engine's API: renderers, materials and meshes (they keep their settings; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Orthographic = 2,
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

		public Material(Material source)
		{
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, float> pair in source.m_floats)
			{
				m_floats[pair.Key] = pair.Value;
			}
		}

		internal Material()
		{
		}

		public int renderQueue { get; set; } = 2000;

		public void SetFloat(string name, float value)
		{
			m_floats[name] = value;
		}
	}

	public class Renderer : Component
	{
		[SerializeField]
		Material m_Material;
		Material m_instance;

		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				m_instance = null;
			}
		}

		// This renderer's own copy of its material, made on first use.
		public Material material
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material();
					m_Material = m_instance;
				}
				return m_instance;
			}
			set
			{
				m_Material = value;
				m_instance = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}
}
