/*
 * Shows one kingdom as an entry in the fast travel popup. populate fills the entry from a kingdom
 * definition and that kingdom's house building. It hides the entry when the definition is null,
 * Invalid or ComingSoon, or when no house exists for it. Awake stores the icon and background
 * colours set in the editor, so populate can restore them for every kingdom except the one the map
 * shows, which gets m_color_visible_kingdom instead. A click forwards the stored kingdom type to
 * the open PopupFastTravel and does nothing if none is found.
 */
using UnityEngine;

public class WidgetFastTravelKingdom : MonoBehaviour
{
	[SerializeField] private GameObject m_display_you_are_here;
	[SerializeField] private GameObject m_display_for_sale;
	[SerializeField] private UILabel m_label_income_per_second;
	[SerializeField] private UILabel m_label_name;
	[SerializeField] private WidgetIcon2D m_icon;
	[SerializeField] private UISprite m_sprite_background;
	[SerializeField] private Color m_color_visible_kingdom = Color.white;

	/// <summary>
	/// Stays Invalid until a populate call passes its checks, so a click on an entry that was never
	/// populated forwards Invalid.
	/// </summary>
	private KingdomType m_kingdom_type = KingdomType.Invalid;
	private Color m_color_background_default = Color.white;
	private Color m_color_icon_default = Color.white;

	//properties
	public KingdomType KingdomType
	{
		get
		{
			return m_kingdom_type;
		}
	}

	//public
	public void on_click()
	{
		PopupFastTravel popup = PopupManager.get<PopupFastTravel>();
		if(popup == null)
		{
			return;
		}
		
		popup.on_kingdom_click(m_kingdom_type);
	}

	public void populate(KingdomDefinition definition)
	{
		if(definition == null || definition.KingdomType == KingdomType.Invalid || definition.KingdomType == KingdomType.ComingSoon)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		
		BuildingHouse building = BuildingManager.get_house(definition.KingdomType);
		if(building == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(this, true);

		m_kingdom_type = definition.KingdomType;

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		// Only the kingdom the map screen currently shows is highlighted; with no map screen, no
		// kingdom is.
		bool visible = screen_map != null && screen_map.VisibleKingdomType == m_kingdom_type;
		string text_indome = StringDefinitions.build_string(KingdomManager.ActiveCurrencySoft, BuildingManager.get_income_per_second(m_kingdom_type), 0, 2, true);

		UIHelper.set_loc(m_label_income_per_second, "LABEL_INCOME_PER_SECOND", text_indome);
		UIHelper.set_value(m_label_name, definition.DisplayName);
		m_icon.change_sprite(definition.SpriteName);

		NGUITools.SetActive(m_display_you_are_here, visible);
		NGUITools.SetActive(m_display_for_sale, !building.IsPurchased);

		m_icon.Sprite.color = visible ? m_color_visible_kingdom : m_color_icon_default;
		m_sprite_background.color = visible ? m_color_visible_kingdom : m_color_background_default;
	}

	//mono
	private void Awake()
	{
		m_color_background_default = m_sprite_background.color;
		m_color_icon_default = m_icon.Sprite.color;
	}
}
