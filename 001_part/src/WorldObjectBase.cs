/*
 * Shared base for objects placed in the world: it caches the transform, exposes its position,
 * rotation, scale and parent, plays a tap animation on the object's Animation, and sets a
 * "_Brightness" shader float on every child MeshRenderer. Awake fills the transform cache and the
 * renderer array that set_brightness and the coroutine depend on. Brightness is either set at once
 * or faded over half a second by a coroutine. Returning to the pool stops any animation before the
 * base class runs.
 */
using UnityEngine;
using System.Collections;

#region WorldObjectBase
/// <summary>
/// Attach to a game object that exists in the world.
/// </summary>
#endregion
public class WorldObjectBase : ResourceBase {
	// constants
	const float BRIGHTEN_DURATION = 0.5f;

	// attributes
	[SerializeField] AnimationControllerSimple m_animation_tap;
	
  // associations
	protected MeshRenderer[] m_meshes;
	protected MeshAnimated m_mesh_animated;
  protected Transform m_transform;
  
  // internal
	protected bool m_flipped;
  
  // private
  float m_brightness;
	Coroutine m_brightness_coroutine;

  // accessors
  public virtual Animation Animation       { get { return m_mesh_animated != null ? m_mesh_animated.Animation : null; } }
  /// <summary>
  /// Fills the cache on first use if Awake has not run yet.
  /// </summary>
  public Transform Transform                   { get { if (m_transform == null) { m_transform = transform; } return m_transform; } }
  public Vector3 LocalPosition             { get { return Transform.localPosition; } set { Transform.localPosition = value; } }
  public Vector3 Position                  { get { return Transform.position; } set { Transform.position = value; } }
  public Quaternion Rotation               { get { return Transform.rotation; } set { Transform.rotation = value; } }
  public Vector3 Scale                     { get { return Transform.localScale; } set { Transform.localScale = value; } }
  /// <summary>
  /// Reads m_transform directly, so it relies on Awake or the Transform getter having set it.
  /// </summary>
  public Vector2 ScreenPosition            { get { return GameHelperTycoon.screen_position(m_transform); } }
  public Transform Parent                  { get { return m_transform.parent; } set { m_transform.parent = value; } }
  
  public override void return_to_pool(bool send_to_recycling = false) {
    if (Animation != null) {
      Animation.Stop();
    }
		base.return_to_pool(send_to_recycling);
	}

	public virtual void on_tap() {
		if (m_animation_tap == null || Animation == null) {
			return;
		}
		m_animation_tap.play_animation(Animation);
	}
	
	/// <summary>
	/// A fade cannot run on an inactive object, so instant and inactive requests stop any fade and
	/// set 0 or 1 directly. Otherwise a fade starts only when none is running and the brightness
	/// sits at the opposite end. A request made during a fade is ignored.
	/// </summary>
	public void set_brightness(bool is_bright, bool instant) {
		if (instant || !gameObject.activeInHierarchy) {
			if (m_brightness_coroutine != null) {
				StopCoroutine(m_brightness_coroutine);
				m_brightness_coroutine = null;
			}
			m_brightness = is_bright ? 1f : 0f;
			for (int i = 0; i < m_meshes.Length; ++i) {
				m_meshes[i].material.SetFloat("_Brightness", m_brightness);
			}
		} else if(m_brightness_coroutine == null) {
			if (((is_bright && m_brightness == 0f) || (!is_bright && m_brightness == 1f))) {
				m_brightness_coroutine = StartCoroutine(brightness_coroutine(is_bright));
			}
		}
	}
	
	/// <summary>
	/// Time advances after each yield, so a 0.1 s frame gives 0.2 when brightening or 0.8 when
	/// darkening. Clamp01 ends the fade at exactly 1 or 0, which the equality checks in
	/// set_brightness need.
	/// </summary>
	IEnumerator brightness_coroutine(bool is_bright) {
		float time = 0f;
		while (time < BRIGHTEN_DURATION) {
			yield return null;
			time += Time.deltaTime;
			m_brightness = Mathf.Clamp01(time / BRIGHTEN_DURATION);
			if (!is_bright) {
				m_brightness = 1f - m_brightness;
			}
			for (int i = 0; i < m_meshes.Length; ++i) {
				m_meshes[i].material.SetFloat("_Brightness", m_brightness);
			}
		}
		m_brightness_coroutine = null;
	}
	
	protected virtual void Awake() {
    m_transform = transform;
    // Passing true also collects renderers on inactive children.
    m_meshes = GetComponentsInChildren<MeshRenderer>(true);
  }
}
