/*
 * A scroll-list row for one Facebook friend exchange. populate hides the row unless it gets
 * FacebookExchangeData. It shows the friend portrait, or the default portrait while the picture
 * loads and is polled by a coroutine. It then picks one accept display according to active perks,
 * shows the display matching the exchange state, and fills child resource-delta widgets in sorted
 * order. Selection lives both in the toggle and in m_data.IsSelected: refresh copies data into the
 * toggle, and on_widget_toggle copies the toggle back.
 */
using UnityEngine;

public class WidgetScrollableFacebook : WidgetScrollable
{
	[SerializeField] private UIToggle m_toggle;
	[SerializeField] private UILabel m_lable_message;
	[SerializeField] private UITexture m_texture_portrait_default;
	[SerializeField] private UITexture m_texture_portrait_friend;

	[SerializeField] private GameObject m_display_accept;
	[SerializeField] private GameObject m_display_accept_perk_crate_key;
	[SerializeField] private GameObject m_display_accept_perk_gold_empire;
	[SerializeField] private GameObject m_display_request;
	[SerializeField] private GameObject m_display_send;

	[SerializeField] private GameObject[] m_display_crate_key_perk_active;

	private FacebookExchangeData m_data;

	#region WIDGET OVERRIDE

	public override ISortable Data
	{
		get	{ return m_data; }
	}

	public bool IsSelected
	{
		get	{ return m_toggle.value; }
		// The getter reads the toggle, but the setter does nothing without data, so the toggle
		// keeps its old value in that case.
		set
		{
			if (m_data != null)
			{
				m_data.IsSelected = value;
				m_toggle.value = value;
			}
		}
	}

	public override void populate(object data)
	{
		m_data = data as FacebookExchangeData;
		if (m_data == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		// load friend picture
		if (!set_portrait_texture())
		{
			GCFacebookManager.Instance.load_friend_picture(m_data.Friend);

			// Unity cannot start a coroutine on an inactive object. An inactive row keeps the
			// default portrait until populate runs again. StopAllCoroutines ends any poll left
			// from earlier data.
			if (gameObject.activeInHierarchy)
			{
				StopAllCoroutines();
				StartCoroutine(picture_coroutine());
			}
		}

		// perks
		bool gold_empire_active = AdvisorManager.is_perk_active_additive(PerkType.FacebookCurrencyGoldEmpire, KingdomManager.ActiveLineage);
		bool crate_key_active = AdvisorManager.is_perk_active_additive(PerkType.FacebookCrateKey, KingdomManager.ActiveLineage);
		// When both perks are active, the gold empire perk decides the accept display. The
		// crate-key indicators still follow crate_key_active on its own.
		PerkType perk_type = PerkType.Invalid;
		if (gold_empire_active)
			perk_type = PerkType.FacebookCurrencyGoldEmpire;
		else if (crate_key_active)
			perk_type = PerkType.FacebookCrateKey;

		// toggle state
		NGUITools.SetActive(m_display_accept, (m_data.State == FacebookExchangeState.Accept) && perk_type == PerkType.Invalid);
		NGUITools.SetActive(m_display_accept_perk_crate_key, (m_data.State == FacebookExchangeState.Accept) && perk_type == PerkType.FacebookCrateKey);
		NGUITools.SetActive(m_display_accept_perk_gold_empire, (m_data.State == FacebookExchangeState.Accept) && perk_type == PerkType.FacebookCurrencyGoldEmpire);
		NGUITools.SetActive(m_display_request, m_data.State == FacebookExchangeState.Request);
		NGUITools.SetActive(m_display_send, m_data.State == FacebookExchangeState.Send);

		NGUITools.SetActive(m_display_crate_key_perk_active, crate_key_active);

		// resource rewards for multiple giving
		WidgetPlayerResourceDelta[] resource_displays = GameHelper.get_sorted_component_list<WidgetPlayerResourceDelta>(this);
		for (int i = 0; i < resource_displays.Length; ++i)
			resource_displays[i].populate(m_data.PlayerResources.value_or_default(i), m_data.HasVIP);

		refresh();
	}

	public override void refresh()
	{
		if (m_data == null)
			return;

		UIHelper.set_value(m_lable_message, m_data.ToString());
		// Goes through the setter so the toggle matches the stored selection.
		IsSelected = m_data.IsSelected;
	}

	#endregion

	#region BUTTON CALLBACKS

	public void on_widget_toggle()
	{
		if (m_data == null)
			return;

		m_data.IsSelected = m_toggle.value;
	}
	#endregion

	#region TEXTURE
	bool set_portrait_texture()
	{
		// Both portraits are hidden first and exactly one is shown again. It returns true only
		// when the friend picture was assigned; an unloaded picture or any exception while
		// assigning falls back to the default portrait.
		NGUITools.SetActive(m_texture_portrait_friend, false);
		NGUITools.SetActive(m_texture_portrait_default, false);

		if (m_data == null || m_data.Friend == null || !m_data.Friend.PictureLoaded)
		{
			NGUITools.SetActive(m_texture_portrait_default, true);
			return false;
		}

		try
		{
			m_texture_portrait_friend.mainTexture = m_data.Friend.Picture;
			NGUITools.SetActive(m_texture_portrait_friend, true);
		}
		catch(System.Exception)
		{
			NGUITools.SetActive(m_texture_portrait_default, true);
			return false;
		}

		return true;
	}
	#endregion

	#region COROUTINES
	System.Collections.IEnumerator picture_coroutine()
	{
		// Checks once per frame. It stops when the data or friend is cleared or the picture is
		// loaded, and set_portrait_texture then picks the matching portrait.
		while (m_data != null && m_data.Friend != null && !m_data.Friend.PictureLoaded)
			yield return null;

		set_portrait_texture();
	}
	#endregion
}
