// Stands in for NGUI's NGUITools: helpers to show/hide objects, add children, find parents, set layers and play tweens.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A plain field in this stub; NGUI's soundVolume is a property saved in player prefs.
	/// </summary>
	public static float soundVolume = 1f;

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	public static void SetActive(Component component, bool state)
	{
		if (component != null)
		{
			SetActive(component.gameObject, state);
		}
	}

	public static void SetActive(IList<GameObject> gos, bool state)
	{
		if (gos != null)
		{
			foreach (GameObject go in gos)
			{
				SetActive(go, state);
			}
		}
	}

	// Without a state the components are shown.
	public static void SetActive<T>(IList<T> components, bool state = true) where T : Component
	{
		if (components != null)
		{
			foreach (T component in components)
			{
				SetActive(component, state);
			}
		}
	}

	public static void NGUITools_SetActive(this GameObject go, bool state)
	{
		SetActive(go, state);
	}

	public static void NGUITools_SetActive(this Component component, bool state)
	{
		SetActive(component, state);
	}

	public static void NGUITools_SetActive(this IList<GameObject> gos, bool state)
	{
		SetActive(gos, state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			SetActive(t.GetChild(i).gameObject, state);
		}
	}

	// A new child at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		// Named with the full type name here; NGUI drops a leading "UI" from the name.
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return (go != null) ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	// Tells every widget below that its parent changed.
	public static void MarkParentAsChanged(GameObject go)
	{
		// Only widgets are told in this stub; NGUI tells every UIRect below, panels included.
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>())
		{
			widget.ParentHasChanged();
		}
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	public static void play_tweens(UITweener[] tweens, bool forward, bool reset)
	{
		if (tweens == null)
		{
			return;
		}
		foreach (UITweener tween in tweens)
		{
			if (tween == null)
			{
				continue;
			}
			if (reset)
			{
				tween.ResetToBeginning();
			}
			tween.Play(forward);
		}
	}
}
