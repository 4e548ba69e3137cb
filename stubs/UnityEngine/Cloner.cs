// Stands in for the engine's Instantiate: deep copy of an object tree with its serialized fields.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Builds the copy tree first, making every component before any serialized field is copied
	/// through the shared original-to-copy map; only then is the root put in the scene and
	/// refreshed, so Awake and OnEnable see filled fields.
	/// </summary>
	internal static class Cloner
	{
		internal static Object instantiate(Object original)
		{
			if (!Object.is_alive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (source == null)
			{
				Object plain = (Object)Activator.CreateInstance(original.GetType(), true);
				SerializedFields.copy(original, plain, map, 0);
				plain.name = original.name + "(Clone)";
				return plain;
			}
			GameObject copy = copy_tree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					SerializedFields.copy(c, pair.Value, map, 0);
				}
			}
			EngineLoop.set_in_scene(copy, true);
			EngineLoop.refresh(copy);
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject copy_tree(GameObject source, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.m_active_self = source.m_active_self;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_game_object = go;
				go.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject child_copy = copy_tree(child.m_game_object, map);
				child_copy.transform.m_parent = go.transform;
				go.transform.m_children.Add(child_copy.transform);
			}
			return go;
		}
	}
}
