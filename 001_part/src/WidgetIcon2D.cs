/*
 * Wraps the UISprite or UITexture on its own object, which validate() finds lazily. It changes the
 * sprite or texture and then resizes the widget to fit a maximum box. Every change, and every
 * validate() call, is copied to an optional silhouette icon, which repeats the same steps on its
 * own object. clamp_size first restores the native pixel size, then scales it by the smallest
 * limit.
 */
using UnityEngine;

// This exists to provide additional context when changing the sprite of an UI icon. This will ensure all components that may exist on the same game object are considered.
public class WidgetIcon2D : MonoBehaviour {

#region Editor Attributes

	[HideInInspector]
	[SerializeField] private UISprite m_sprite = null;
	[HideInInspector]
	[SerializeField] private UITexture m_texture = null;
	/// <summary>
	/// Another icon that copies this one's sprite, texture and size limits; a silhouette on this
	/// same object is cleared in validate().
	/// </summary>
	[SerializeField] private WidgetIcon2D m_silhouette = null;
	/// <summary>
	/// 0 or less means no limit on that axis.
	/// </summary>
	[SerializeField] private int m_max_width = 0;
	[SerializeField] private int m_max_height = 0;
	/// <summary>
	/// When true, the scale never goes above 1, so icons only shrink.
	/// </summary>
	[SerializeField] private bool m_clamp_scale = false;

#endregion

#region Private Variables

	/// <summary>
	/// The widget that clamp_size resizes; if both a sprite and a texture exist, the texture wins
	/// because it is assigned last.
	/// </summary>
	private UIBasicSprite m_basic_sprite = null;
	private Transform m_center = null;

#endregion

#region Properties

	public UISprite Sprite {
		get { validate(); return m_sprite; }
	}

	public UITexture Texture {
		get { validate(); return m_texture; }
	}

	public int MaxWidth {
		get { return m_max_width; }
		set {
			m_max_width = value;
			clamp_size();
		}
	}

	public int MaxHeight {
		get { return m_max_height; }
		set {
			m_max_height = value;
			clamp_size();
		}
	}

	public Transform Center {
		get {
			if (m_center == null) {
				m_center = GameHelper.add_child<Transform>(this, "Center");
			}

			// The child is created on first use, and its position is recomputed from the sprite on
			// every read.
			m_center.transform.localPosition = Sprite.local_center();
			return m_center;
		}
	}

#endregion

#region Public Interface

	public bool change_sprite(string sprite_name, UIAtlas atlas = null) {
		// An empty name hides the whole object and returns false.
		if (string.IsNullOrEmpty(sprite_name)) {
			NGUITools.SetActive(gameObject, false);
			return false;
		}

		if (!validate()) {
			return false;
		}

		if (atlas != null) {
			// A null atlas keeps the current one; the silhouette gets the same null and keeps its
			// own.
			m_sprite.atlas = atlas;
		}

		// An unknown name leaves the previous sprite and active state unchanged.
		if (m_sprite.atlas.GetSprite(sprite_name) == null) {
			return false;
		}

		NGUITools.SetActive(gameObject, true);
		m_sprite.spriteName = sprite_name;
		clamp_size();

		if (m_silhouette != null) {
			m_silhouette.change_sprite(sprite_name, atlas);
		}
		return true;
	}

	public bool change_texture(string texture_name) {
		if (!validate()) {
			return false;
		}

		NGUITools.SetActive(gameObject, true);

		// The object is already active, so a failed load leaves it shown with no texture and
		// returns false.
		m_texture.mainTexture = Resources.Load(texture_name, typeof(Texture2D)) as Texture2D;
		if (m_texture.mainTexture == null) {
			return false;
		}

		clamp_size();

		if (m_silhouette != null) {
			m_silhouette.change_texture(m_texture);
		}

		return true;
	}

	public bool change_texture(UITexture texture) {
		if (texture == null) {
			return false;
		}

		if (!validate()) {
			return false;
		}

		NGUITools.SetActive(gameObject, true);

		m_texture.mainTexture = texture.mainTexture;
		if (m_texture.mainTexture == null) {
			return false;
		}

		clamp_size();

		if (m_silhouette != null) {
			m_silhouette.change_texture(texture);
		}

		return true;
	}

	public void unload_texture() {
		if (m_texture == null) {
			return;
		}

		var texture = m_texture.mainTexture;
		// Cleared from the widget before Resources.UnloadAsset unloads it.
		m_texture.mainTexture = null;
		Resources.UnloadAsset(texture);
	}

	public void clamp_size() {
		if (!validate()) {
			return;
		}

		m_basic_sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		// Resetting to the native pixel size first keeps repeated calls from compounding the
		// scale.
		m_basic_sprite.MakePixelPerfect();

		var scale = 1.0f;

		// E.g. native 200x100 with max 50x50: the width gives 0.25 and the height 0.5, and the
		// minimum 0.25 yields 50x25. With only a max height of 50, the scale is 0.5 and the result
		// 100x50. With no limit, the scale stays 1.
		if (m_max_width > 0) {
			scale = m_max_width / (float)m_basic_sprite.width;
		}

		if (m_max_height > 0) {
			scale = Mathf.Min((m_max_width > 0 ? scale : float.MaxValue), m_max_height / (float)m_basic_sprite.height);
		}

		if (m_clamp_scale) {
			// E.g. native width 20 with max 50 gives 2.5, clamped to 1.
			scale = Mathf.Clamp01(scale);
		}

		m_basic_sprite.width  = Mathf.FloorToInt(m_basic_sprite.width * scale);
		m_basic_sprite.height = Mathf.FloorToInt(m_basic_sprite.height * scale);

		if (m_silhouette != null) {
			// These setters make the silhouette run its own clamp_size.
			m_silhouette.MaxWidth = m_max_width;
			m_silhouette.MaxHeight = m_max_height;
		}
	}

	private bool validate() {
		// The component lookup runs only until a widget is found.
		if (m_basic_sprite == null) {
			if (m_sprite == null) {
				m_sprite = GetComponent<UISprite>();
			}

			if (m_sprite != null) {
				// Sprites are forced to the Simple type.
				m_sprite.type = UIBasicSprite.Type.Simple;
				m_basic_sprite = m_sprite;
			}

			if (m_texture == null) {
				m_texture = GetComponent<UITexture>();
            }

			if (m_texture != null) {
				m_basic_sprite = m_texture;
			}
		}

		// Break any cycles.
		if (m_silhouette != null && m_silhouette.gameObject == gameObject) {
			m_silhouette = null;
		}

		// Match the silhouette with the parent.
		if (m_silhouette != null) {
			// Runs on every validate(), so every property read, change and clamp pushes the
			// current sprite or texture to the silhouette again.
			if (m_sprite != null) {
				m_silhouette.change_sprite(m_sprite.spriteName, null);
			}
			else {
				m_silhouette.change_texture(m_texture);
			}
		}

		return m_basic_sprite != null;
	}

#endregion

}
