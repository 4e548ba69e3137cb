/*
 * Fills in and animates a single advisor reveal card: the name, star rarity, perk icons and
 * descriptions, the level widget, a passive-bonus percentage and per-perk value changes. The
 * expected order is populate, then reveal, then the increment_* calls. populate stores the advisor
 * and uses calculate_perks to fill m_perk_values_previous and m_perk_values_current. The increment
 * methods read those arrays later to show the change between the two levels. Portraits come from
 * outside through set_portrait and go back to their pool through reset_portrait. An
 * AdvisorResourceLoader owned by the card loads on populate and OnEnable and is reset on
 * OnDisable.
 */
using UnityEngine;

#pragma warning disable 108 // new keyword hiding

public class WidgetAdvisorReveal : MonoBehaviour, IWidgetAdvisor
{
	#region Variables
	
	#region Unity Editor
	[SerializeField]
	private WidgetAdvisorLevel m_widget_level;
	
	[SerializeField]
	private WidgetStarRarity m_widget_star_rarity;
	
	[SerializeField]
	private GameObject m_display_max_level;
	
	[SerializeField]
	private GameObject m_display_standard;
	
	[SerializeField]
	private Transform m_portrait_attach;
	
	[SerializeField]
	private UIGrid m_grid_perk_labels;
	
	[SerializeField]
	private UIGrid m_grid_perk_sprites;
	
	[SerializeField]
	private UILabel m_label_passive;
	
	[SerializeField]
	private UILabel m_label_passive_delta;
	
	[SerializeField]
	private UILabel[] m_label_name;
	
	[SerializeField]
	private UILabel[] m_label_perk_description;
	
	[SerializeField]
	private UILabel[] m_label_perk_value_delta;
	
	/// <summary>
	/// Passed unchanged to UIHelper.incrememnt_text as the step setting for the passive percentage
	/// count-up.
	/// </summary>
	[SerializeField]
	private float m_frame_delta_passive = 0.1f;
	
	#endregion
	
	private AdvisorResourceLoader m_resource_loader;
	
	private WidgetIcon2D[] m_sprites_perks = null;
	
	/// <summary>
	/// Both arrays are indexed by perk and are replaced on every populate; percent perks are stored
	/// already multiplied by 100.
	/// </summary>
	private double[] m_perk_values_previous = null;
	
	private double[] m_perk_values_current = null;

	public AdvisorBase Advisor { get; private set; }

	public AdvisorPortrait AdvisorPortrait { get; set; }

	public bool ForceShown { get; private set; }
	
	public Transform PortraitAttach			{ get { return m_portrait_attach; } }
	#endregion
	
	#region Methods
	/// <summary>
	/// Does nothing until populate has set an advisor. Otherwise it activates the card and plays
	/// the reveal sound for its rarity.
	/// </summary>
	public void reveal()
	{
		if (Advisor == null)
		{
			return;
		}
		
		// Show widget
		NGUITools.SetActive(this, true);
		// A rarity outside one to five stars plays no sound.
		switch (Advisor.Rarity)
		{
		case AdvisorRarity.OneStar: SoundManager.play_sound(SoundType.UIAdvisorWheelReveal1); break;
		case AdvisorRarity.TwoStar: SoundManager.play_sound(SoundType.UIAdvisorWheelReveal2); break;
		case AdvisorRarity.ThreeStar: SoundManager.play_sound(SoundType.UIAdvisorWheelReveal3); break;
		case AdvisorRarity.FourStar: SoundManager.play_sound(SoundType.UIAdvisorWheelReveal4); break;
		case AdvisorRarity.FiveStar: SoundManager.play_sound(SoundType.UIAdvisorWheelReveal5); break;
		}
		
		// Show widgets components 
		m_grid_perk_labels.Reposition();
		m_grid_perk_sprites.Reposition();
	}
	
	/// <summary>
	/// A null advisor hides the whole card and returns before any field is touched. Perk
	/// description and delta labels start hidden, and only the advisor's perk slots are switched
	/// back on below.
	/// </summary>
	public void populate(AdvisorBase advisor)
	{
		Advisor = advisor;
		ForceShown = false;
		
		if (Advisor == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		// Show widget
		NGUITools.SetActive(gameObject, true);
		
		NGUITools.SetActive(m_label_perk_description, false);
		NGUITools.SetActive(m_label_perk_value_delta, false);
		
		// Populate Widget Fields
		UIHelper.set_value(m_label_name, Advisor.DisplayName);
		
		if (m_widget_star_rarity != null)
		{
			m_widget_star_rarity.populate(Advisor.Rarity);
		}
		
		// Populate components
		bool is_prepopulated = this.calculate_perks();
		// A gacha advisor with no pending duplicate refund gets the level widget prepopulated,
		// with the prepopulated flag passed along; every other advisor is populated directly.
		if (Advisor.IsGacha && (AdvisorGacha.DuplicateRefund == null))
		{
			m_widget_level.prepopulate(Advisor, is_prepopulated);
		}
		else
		{
			m_widget_level.populate(Advisor);
		}
		
		for (int i = 0; i < Advisor.Perks.Length; ++i)
		{
			NGUITools.SetActive(m_label_perk_description[i], true);
			// When prepopulated, the text shows the previous level (Level - 1), so a later
			// increment_perk_value can switch it to the current level.
			UIHelper.set_value(m_label_perk_description[i], Advisor.Perks[i].get_description(Advisor.Level - (is_prepopulated ? 1 : 0)));
		}

        if (m_sprites_perks != null)
		{
			for (int i = 0; i < m_sprites_perks.Length; ++i)
			{
				if (m_sprites_perks[i]== null)
				{
					continue;
				}
				
				// Icons past the end of the advisor's perk list are hidden, and a null perk gets
				// an empty sprite name.
				NGUITools.SetActive(m_sprites_perks[i], Advisor.Perks.is_index_valid(i));
				if (Advisor.Perks.is_index_valid(i))
				{
					m_sprites_perks[i].change_sprite(Advisor.Perks[i] != null ? Advisor.Perks[i].SpriteName : string.Empty);
				}
			}
		}
        
		// Exactly one of the max-level and standard displays is active at a time;
		// on_xp_bar_complete repeats this once the bar finishes.
		NGUITools.SetActive(m_display_max_level, Advisor.IsMaxLevel);
		NGUITools.SetActive(m_display_standard, !Advisor.IsMaxLevel);
		
		// Reposition perks to reflect active count
		m_grid_perk_labels.Reposition();
		m_grid_perk_sprites.Reposition();
		
		// Load Resources
		this.load_resources();
	}

    public void refresh_portrait()
    {
        if (this.AdvisorPortrait == null)
        {
            return;
        }

        NGUITools.SetActive(this.AdvisorPortrait, true);
    }

    public void reset_portrait()
    {
        if (this.AdvisorPortrait != null)
        {
            this.AdvisorPortrait.return_to_pool();
        }
        this.AdvisorPortrait = null;
    }

    public void set_portrait(AdvisorPortrait portrait)
    {
        this.AdvisorPortrait = portrait;
        this.refresh_portrait();
    }
	
	/// <summary>
	/// Works in percent. For example, a level bonus of 0.10 at Level - 1 and 0.15 at Level, plus a
	/// passive perk total of 0.02, gives 12% rising to 17%, with a "+5%" delta label. Needs a
	/// populated Advisor, because nothing here checks for null.
	/// </summary>
	public void increment_passive_bonus()
	{
		double passive_bonus = Advisor.get_total_value(PerkType.AdvisorPassiveBonus, LineageType.Invalid, KingdomType.Invalid, null, TierType.Invalid);
		double count_bonus = (AdvisorManager.get_level_bonus(Advisor.Level - 1) + passive_bonus) * 100d;
		double count_max = (AdvisorManager.get_level_bonus(Advisor.Level) + passive_bonus) * 100d;
		
		// Both labels are set to their start text before the count-up begins.
		UIHelper.set_value(m_label_passive_delta, string.Format("+{0}%", StringDefinitions.double_to_string(count_max - count_bonus, 2, true)));
		UIHelper.set_value(m_label_passive, string.Format("{0}%", StringDefinitions.double_to_string(count_bonus, 2, true)));
		
		UIHelper.incrememnt_text(m_label_passive, count_bonus, count_max, "{0}%", m_frame_delta_passive);
	}
	
	/// <summary>
	/// Shows how much the perk at index changed between the previous and current level and updates
	/// its description. Returns early for an index outside either array or when the two values are
	/// equal. That is always the case when populate did not prepopulate.
	/// </summary>
	public void increment_perk_value(int index)
	{
		if (!m_perk_values_current.is_index_valid(index) || !m_perk_values_previous.is_index_valid(index))
		{
			return;
		}
		
		if (m_perk_values_current[index] == m_perk_values_previous[index])
		{
			return;
		}
		
		NGUITools.SetActive(m_label_perk_value_delta[index], true);
		
		double value_delta = m_perk_values_current[index] - m_perk_values_previous[index];
		// Positive deltas get an explicit "+" prefix; negative ones go through the numeric
		// overload, which shows the number's own minus sign.
		if (value_delta > 0)
		{
			UIHelper.set_value(m_label_perk_value_delta[index], string.Format("+{0}", StringDefinitions.double_to_string(value_delta, 2, true)));
		}
		else
		{
			UIHelper.set_value(m_label_perk_value_delta[index], value_delta, 2, true);
		}
		
		// Replaces the previous-level text that populate wrote with the text for the current
		// level.
		UIHelper.set_value(m_label_perk_description[index], Advisor.Perks[index].get_description(Advisor.Level));
		
		m_grid_perk_labels.Reposition();
		m_grid_perk_sprites.Reposition();
	}
	
	public void increment_xp_bar()
	{
		if (m_widget_level != null)
		{
			// on_xp_bar_complete re-checks max level when the bar finishes, since the animation
			// may carry the advisor to its cap.
			m_widget_level.increment_xp_bar(on_xp_bar_complete);
		}
	}
	
	public void increment_xp_label()
	{
		if (m_widget_level != null)
		{
			m_widget_level.increment_xp_label();
		}
	}
	
	/// <summary>
	/// Counts as prepopulated only for a gacha advisor above level 0 with zero level progress. In
	/// that case "previous" is the perk value at Level - 1; otherwise previous equals current. For
	/// example, a percent perk worth 0.04 at level 2 and 0.05 at level 3 is stored as 4 and 5.
	/// </summary>
	private bool calculate_perks()
	{
		// Calculate perk values (Favor against minimum ascended level)
		bool is_prepopulated = Advisor.Level > 0 && Advisor.LevelProgress == 0f && Advisor.IsGacha;
		int perks = Advisor.Perks.Length;
		
		m_perk_values_previous = new double[perks];
		m_perk_values_current = new double[perks];
		
		for (int i = 0; i < perks; ++i)
		{
			m_perk_values_previous[i] = Advisor.Perks[i].get_value(Advisor.Level - (is_prepopulated ? 1 : 0));
			m_perk_values_current[i] = Advisor.Perks[i].get_value(Advisor.Level);
			
			if (Advisor.Perks[i].IsPercent)
			{
				m_perk_values_previous[i] *= 100d;
				m_perk_values_current[i] *= 100d;
			}
		}
		return is_prepopulated;
	}
	
	private void on_xp_bar_complete()
	{
		NGUITools.SetActive(m_display_max_level, Advisor.IsMaxLevel);
		NGUITools.SetActive(m_display_standard, !Advisor.IsMaxLevel);
	}
	
	private void load_resources()
	{
		// The loader is created once and bound to this card, then reused on every later load.
		if (m_resource_loader == null)
		{
			m_resource_loader = new AdvisorResourceLoader();
			m_resource_loader.set_owner(this);
		}
		m_resource_loader.load();
	}
	#endregion

	#region Mono
	protected void OnEnable()
	{
		this.load_resources();
	}

	protected void OnDisable()
	{
		if (m_resource_loader != null)
		{
			m_resource_loader.reset();
		}
	}

	protected void Awake()
	{
		if (m_grid_perk_sprites != null)
		{
			// Cached once so populate can match icons to perk indices by sorted child order.
			m_sprites_perks = m_grid_perk_sprites.get_sorted_components_in_direct_children<WidgetIcon2D>(true);
		}
	}
	#endregion
}
