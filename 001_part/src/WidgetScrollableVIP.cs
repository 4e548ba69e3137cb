/*
 * A scroll-list row describing one VIP level. WidgetData stores the level, which also serves as
 * its sort weight and unique ID. It builds a localized name and a multi-line benefit description
 * from VIPManager on first read and caches both for the wrapper's lifetime. populate compares the
 * row's level with the player's VIPManager.Level for the locked and unlocked displays, lights
 * backgrounds and stars by level, sets the unlock requirement text and fills the labels. refresh
 * only checks for data, so a change in VIP state shows only after populate runs again.
 */
using System.Text;
using UnityEngine;

public class WidgetScrollableVIP : WidgetScrollable
{
	#region WIDGET DATA
	public class WidgetData : ISortable
	{
		string m_display_name;
		string m_description;

		public WidgetData(int level)
		{
			Level = SortWeight = level;
		}

		public int Level { get; private set; }

		public int SortWeight { get; private set; }

		public string DisplayName
		{
			get
			{
				// Cached on first read, so later changes to the localization are not picked up by
				// this wrapper.
				if (m_display_name == null)
					m_display_name = Localization.Format("LABEL_LEVEL", Level.ToString());
				return m_display_name;
			}
		}
		
		public string UniqueID
		{
			get { return Level.ToString(); }
		}

		public string Description
		{
			get
			{
				if (m_description == null)
				{
					// Each benefit adds a line only when its value is positive; a level whose only
					// benefit is crate keys yields a single line.
					StringBuilder builder = new StringBuilder(100);

					// premium currency bonus
					double premium_currency_bonus = VIPManager.get_coefficient_currency_premium(Level);
					if (premium_currency_bonus > 0d)
						builder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_CURRENCY_PREMIUM", StringDefinitions.build_percent(premium_currency_bonus)));

					// prestige currency bonus
					double prestige_currency_bonus = VIPManager.get_coefficient_currency_prestige(Level);
					if (prestige_currency_bonus > 0d)
						builder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_CURRENCY_PRESTIGE",
							StringDefinitions.build_percent(prestige_currency_bonus), StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige]));

					// num crate keys
					int num_crate_keys = VIPManager.get_num_crate_keys(Level);
					if (num_crate_keys > 0)
						builder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_NUM_CRATE_KEY",
							StringDefinitions.build_string(PlayerResourceType.CrateKey, num_crate_keys)));

					// offline income bonus
					double offline_income_bonus = VIPManager.get_coefficient_offline_income(Level);
					if (offline_income_bonus > 0d)
						builder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_OFFLINE_INCOME", StringDefinitions.build_percent(offline_income_bonus)));

					// seconds of lucky event
					double seconds_lucky_event = VIPManager.get_seconds_lucky_event(Level);
					if (seconds_lucky_event > 0d)
						builder.AppendLine(Localization.Format("DESCRIPTION_VIP_LEVEL_LUCKY_EVENT", StringDefinitions.double_to_string(seconds_lucky_event), Localization.Get(ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value)));

					if (Level == VIPManager.MaxLevel)
						builder.AppendLine(Localization.Get("DESCRIPTION_VIP_INFINITE_TIME"));

					// Trim drops the newline left by the last AppendLine; a level with no benefits
					// gives an empty string.
					m_description = builder.ToString().Trim();
				}
				return m_description;
			}
		}
	}
	#endregion

	[SerializeField] UIGrid m_grid_stars;
	[SerializeField] UILabel m_label_description;
	[SerializeField] UILabel m_label_level;
	[SerializeField] UILabel m_label_unlock;
	[SerializeField] GameObject m_display_locked;
	[SerializeField] GameObject m_display_unlocked;
	[SerializeField] GameObject[] m_displays_background;
	[SerializeField] GameObject[] m_displays_star;

	WidgetData m_data;

	#region WIDGET OVERRIDE
	public override ISortable Data
	{
		get	{ return m_data; }
	}

	public override void populate(object data)
	{
		m_data = data as WidgetData;
		if (m_data == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		NGUITools.SetActive(gameObject, true);

		// A row above the player's level is locked and the player's own level is unlocked; lower
		// levels show neither display.
		NGUITools.SetActive(m_display_locked, m_data.Level > VIPManager.Level);
		NGUITools.SetActive(m_display_unlocked, m_data.Level == VIPManager.Level);

		// Only background index Level - 1 is active, so level 3 lights index 2; a level past the
		// array's end lights none.
		for (int i = 0; i < m_displays_background.Length; ++i)
			NGUITools.SetActive(m_displays_background[i], m_data.Level == i + 1);

		// Level 3 lights stars 0 to 2. The grid is repositioned afterwards so it lays out only the
		// active stars.
		for (int i = 0; i < m_displays_star.Length; ++i)
			NGUITools.SetActive(m_displays_star[i], m_data.Level > i);

		m_grid_stars.Reposition();

		// Level 1 unlocks by purchase; any other level up to MaxLevel shows its required points,
		// and levels beyond MaxLevel show no unlock text.
		if (m_data.Level == 1)
			UIHelper.set_loc(m_label_unlock, "PHRASE_VIP_UNLOCK_WITH_PURCHASE");
		else if (m_data.Level <= VIPManager.MaxLevel)
			UIHelper.set_loc(m_label_unlock, "PHRASE_VIP_UNLOCK_POINTS", VIPManager.get_required_points(m_data.Level).ToString());
		else
			UIHelper.set_value(m_label_unlock, string.Empty);

		UIHelper.set_value(m_label_level, m_data.DisplayName);
		UIHelper.set_value(m_label_description, m_data.Description);
	}

	public override void refresh()
	{
		if (m_data == null)
			return;
	}
	#endregion
}
