/*
 * Holds a single 3D object as the only child of this transform, destroying earlier children first,
 * and turns it around the local Y axis every frame by RotationSpeed.
 */
using UnityEngine;

public class WidgetIcon3D : MonoBehaviour {

#region Editor Attributes

	[SerializeField] private float m_rotation_speed = 0.0f;

#endregion

#region Private Variables

	private Transform m_transform = null;

#endregion

#region Properties

	public float RotationSpeed {
		get { return m_rotation_speed; }
		set { m_rotation_speed = value; }
	}

#endregion

#region Public Interface

	public void init(GameObject obj) {
		clear();

		if (obj == null) {
			return;
		}

		// clear() ran first, so m_transform is set before obj is parented under it.
		obj.transform.add_child_to_parent(m_transform, false);
		NGUITools.SetLayer(obj, obj.layer);

		var renderers = obj.GetComponentsInChildren<SpriteRenderer>();
		foreach (var renderer in renderers) {
			// E.g. 3 renderers each move down by 4 sorting orders.
			renderer.sortingOrder -= (renderers.Length + 1); // Removing an extra 1 so that later we can lift the fades a little.
		}
	}

	public void clear() {
		if (m_transform == null) {
			m_transform = transform;
		}

		foreach (Transform transform in m_transform) {
			// Destroy takes effect at the end of the frame.
			Destroy(transform.gameObject);
		}
	}

#endregion

#region MonoBehaviours

	private void Update() {
		if (m_transform != null && m_rotation_speed != 0.0f) {
			// Degrees per frame, with no scaling by frame time.
			m_transform.Rotate(0.0f, m_rotation_speed, 0.0f);
		}
	}

#endregion

}
