using UnityEngine;

public class AdvisorPortrait : ResourceBase
{
	private const string BODY_CONTAINER_NAME = "Scale";
	private const string GACHA_CONTAINER_NAME = "GachaPortrait";

	[SerializeField] private GameObject m_display_effects;

	private Transform m_body_container;
	private Transform m_gacha_container;
	private UIBasicSprite[] m_sprites;

	public override void return_to_pool(bool send_to_recycling = false)
	{
		set_tint(Color.white);
		enable_effects(true);
		base.return_to_pool(send_to_recycling);
	}

	public void editor_validate()
	{
		UI2DSprite[] sprites = GetComponentsInChildren<UI2DSprite>();
		bool found_body = false;
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites [i].sprite2D == null) {
#if UNITY_EDITOR
				Debug.LogError("Sprite is missing");
#endif
			}

			if (sprites [i].name == "Body") {
				if (found_body) {
#if UNITY_EDITOR
					Debug.LogError("Found body multiple times");
#endif
				}
				found_body = true;
				if (sprites [i].sprite2D == null) {
					continue;
				}
				string body_name = gameObject.name + "Body";
				if (body_name != sprites [i].sprite2D.name) {
#if UNITY_EDITOR
					Debug.LogError("Body needs to be named correctly");
#endif
				}
			}
		}
		if (!found_body) {
#if UNITY_EDITOR
			Debug.LogError("Need to have a body");
#endif
		}
	}

	public void enable_effects(bool enable)
	{
		NGUITools.SetActive(m_display_effects, enable);
	}

	public void set_tint(Color tint)
	{
		init();

		for (int i = 0; i < m_sprites.Length; i++) {
			m_sprites [i].color = tint;
		}
	}

	public void show_body(bool show)
	{
		init();

		NGUITools.SetActive(m_body_container, show);
		NGUITools.SetActive(m_gacha_container, !show);
	}

	private void init()
	{
		if (m_sprites != null) {
			return;
		}

		m_body_container = GameHelper.find_transform_in_children(transform, BODY_CONTAINER_NAME);
		m_gacha_container = GameHelper.find_transform_in_children(transform, GACHA_CONTAINER_NAME);
		m_sprites = GetComponentsInChildren<UIBasicSprite>(true);
	}

	private void Awake()
	{
		init();
	}
}
