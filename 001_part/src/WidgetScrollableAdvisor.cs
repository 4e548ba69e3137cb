/*
 * A scrollable list card for one advisor. populate(object) cancels work left from a previous
 * advisor, stores the new one and calls refresh. refresh fills the labels, perk icons, the level
 * and info widgets, the star displays and the resource loader. A second populate overload also
 * sets portrait body visibility and an optional localization key for the name, as used for mystery
 * advisors. Awake subscribes to the static count-changed and activation events, and OnDestroy
 * unsubscribes, so the card refreshes or updates its selected icon when its advisor changes
 * elsewhere. The show, hide and flavor helpers play tween groups and schedule follow-up actions
 * through wait_to_call.
 */
using UnityEngine;

#pragma warning disable 108 // new keyword hiding

public class WidgetScrollableAdvisor : WidgetScrollable, IWidgetAdvisor
{	
	#region Variables
	
	#region Unity Editor
	[SerializeField]
	protected WidgetAdvisorInfo m_widget_info;
	
	[SerializeField]
	protected WidgetAdvisorLevel m_widget_level;
	
	[SerializeField]
	protected WidgetStarRarity m_widget_star_rarity;
	
	[SerializeField]
	protected Transform m_portrait_attach;
    
    [SerializeField]
    protected GameObject m_display_flavor;

	[SerializeField]
	protected GameObject m_icon_selected;
	
	[SerializeField]
	protected UIGrid m_grid_perks;
	
	[SerializeField]
	protected UILabel m_label_name;
	
    [SerializeField]
    protected UILabel m_label_flavor;

    [SerializeField]
    protected UILabel m_label_perk_description;

	[SerializeField]
	protected UILabel m_debug_label;
	
	[SerializeField]
	protected GameObject m_debug_button;

    // Star Rarity
    [SerializeField]
    protected GameObject[] m_display_one_star;

    [SerializeField]
    protected GameObject[] m_display_two_star;

    [SerializeField]
    protected GameObject[] m_display_three_star;

    [SerializeField]
    protected GameObject[] m_display_four_star;
	
	[SerializeField]
	protected GameObject[] m_display_five_star;

    [SerializeField]
    protected UITweener[] m_tweens_show;

    [SerializeField]
    protected UITweener[] m_tweens_hide;

    [SerializeField]
    protected UITweener[] m_tweens_flavor;
	#endregion
	
	protected Animation m_animation;

    private AdvisorResourceLoader m_resource_loader;
    private WidgetIcon2D[] m_sprites_perks;
	private string m_obfuscate_loc_key;
    /// <summary>
    /// Defaults to visible. populate(object) never resets it or the localization key, so values
    /// from an earlier mystery populate carry over to later plain populates.
    /// </summary>
    private bool m_is_body_visible = true;
	#endregion

	#region Properties
	public AdvisorBase Advisor { get; private set; }

    public AdvisorPortrait AdvisorPortrait { get; set; }

	#region Overrides
	public override ISortable Data		{ get { return this.Advisor; } }
	#endregion
	
	public Transform PortraitAttach		{ get { return m_portrait_attach; } }
	#endregion
	
	#region Methods
	
	#region Overrides
	/// <summary>
	/// Stops running coroutines and resets the loader before taking the new data. Data that is not
	/// an AdvisorBase hides the card.
	/// </summary>
	public override void populate(object data)
	{
        this.StopAllCoroutines();
        if (m_resource_loader != null)
        {
            m_resource_loader.reset();
        }

		this.Advisor = data as AdvisorBase;
		if (this.Advisor == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		// Toggle visibility
		NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(m_display_flavor, false);
        
		// Populate components
		this.refresh();
	}
	#endregion

    /// <summary>
    /// Populate method for mystery advisors
    /// </summary>
    /// <param name="advisor"></param>
    /// <param name="is_body_visible"></param>
    public void populate(AdvisorBase advisor, bool is_body_visible, string obfuscate_loc_key = null)
    {
		m_obfuscate_loc_key = obfuscate_loc_key;
        m_is_body_visible = is_body_visible;
        // The AdvisorBase argument binds to the populate(object) override, after the two fields
        // above are stored.
        populate(advisor);
    }

    /// <summary>
    /// Does nothing while the card is inactive in the hierarchy; OnEnable calls it again, so a
    /// hidden card catches up when it is shown.
    /// </summary>
    public override void refresh()
    {
        if (this.Advisor == null || !gameObject.activeInHierarchy)
        {
            return;
        }

		if (string.IsNullOrEmpty(m_obfuscate_loc_key))
		{
			UIHelper.set_value(m_label_name, this.Advisor.DisplayName);
		}
		else
		{
			// With a localization key present, the name comes from that key, formatted with the
			// localized display name of the advisor's rarity, instead of the real display name.
			UIHelper.set_loc(m_label_name, m_obfuscate_loc_key, Localization.Get(StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_RARITY[this.Advisor.Rarity]));
		}
        UIHelper.set_value(m_label_flavor, this.Advisor.FlavorText);
		UIHelper.set_value(m_label_perk_description, this.Advisor.PerkDescription);

		if (m_icon_selected != null)
		{
			NGUITools.SetActive(m_icon_selected, AdvisorManager.is_active(this.Advisor));
		}
		
		if (m_debug_button != null && m_debug_label != null)
		{
			// The debug button appears only in debug builds for advisors below max level. Its
			// label reads add for unlocked advisors and unlock otherwise.
			NGUITools.SetActive(m_debug_button, DebugManager.IsDebugBuild && !this.Advisor.IsMaxLevel);
			UIHelper.set_value(m_debug_label, this.Advisor.IsUnlocked ? Localization.Get("LABEL_ADD") : Localization.Get("LABEL_UNLOCK"));
		}

        if (m_sprites_perks != null)
        {
            for (int i = 0; i < m_sprites_perks.Length; ++i)
            {
                if (m_sprites_perks[i] == null)
                {
                    continue;
                }

                NGUITools.SetActive(m_sprites_perks[i], Advisor.Perks.is_index_valid(i));
				if (Advisor.Perks.is_index_valid(i))
				{
					m_sprites_perks[i].change_sprite(Advisor.Perks[i] != null ? Advisor.Perks[i].SpriteName : string.Empty);
				}
            }
        }

		if (m_grid_perks != null)
		{
			m_grid_perks.Reposition();
		}

		if (m_widget_info != null)
		{
			m_widget_info.populate(this.Advisor);
		}
		
		if (m_widget_level != null)
		{
			m_widget_level.populate(this.Advisor);
		}
		
		if (m_widget_star_rarity != null)
		{
			m_widget_star_rarity.populate(this.Advisor.Rarity);
		}

        // The loader is created once per card and loaded again on every refresh, after populate or
        // OnDisable has reset it.
        if (m_resource_loader == null)
        {
            m_resource_loader = new AdvisorResourceLoader();
            m_resource_loader.set_owner(this);
        }
        m_resource_loader.load();

        // Toggle star ranking
        NGUITools.SetActive(m_display_one_star, this.Advisor.Rarity == AdvisorRarity.OneStar);
        NGUITools.SetActive(m_display_two_star, this.Advisor.Rarity == AdvisorRarity.TwoStar);
        NGUITools.SetActive(m_display_three_star, this.Advisor.Rarity == AdvisorRarity.ThreeStar);
        NGUITools.SetActive(m_display_four_star, this.Advisor.Rarity == AdvisorRarity.FourStar);
		NGUITools.SetActive(m_display_five_star, this.Advisor.Rarity == AdvisorRarity.FiveStar);
    }

    public virtual void refresh_portrait()
    {
        if (this.AdvisorPortrait == null)
        {
            return;
        }

        NGUITools.SetActive(this.AdvisorPortrait, true);
        // Reapplies the stored body visibility so a newly attached portrait matches the mode set
        // by populate.
        this.show_portrait_body(m_is_body_visible);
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
    /// The flag is stored even without a portrait, so set_portrait applies it later.
    /// </summary>
    public void show_portrait_body(bool is_body_visible)
    {
        m_is_body_visible = is_body_visible;

        if (this.AdvisorPortrait != null)
        {
            this.AdvisorPortrait.show_body(m_is_body_visible);
        }
    }

    public void show_flavor_text()
    {
        // Returns if the flavor display is already showing, so repeated calls do not restart the
        // tween.
        if (GameHelperTycoon.is_active(m_display_flavor, false))
        {
            return;
        }
        
        NGUITools.SetActive(m_display_flavor, true);

        UITweener tween = UIHelper.play(m_tweens_flavor, true, true);
        // Hides the flavor display once the flavor tween ends, or straight away when no tween
        // played and the duration is 0.
        this.wait_to_call(() => NGUITools.SetActive(m_display_flavor, false), tween != null ? tween.get_duration(true) : 0f);
    }

    public void play_show_tweens(float delay)
    {
        UIHelper.reset(m_tweens_show);
        // The show tweens are reset now, and the float overload plays them after the delay.
        this.wait_to_call(() => this.play_show_tweens(), delay);
    }

    /// <summary>
    /// Returns the played tween's duration, or 0 when none played, so callers can schedule what
    /// comes after.
    /// </summary>
    public float play_show_tweens()
    {
		NGUITools.SetActive(this, true);
        UITweener tween = UIHelper.play(m_tweens_show, true, true);
        return tween != null ? tween.get_duration(true) : 0f;
    }

    public void play_hide_tweens(float delay)
    {
        // Resets the transform's local values and the show tweens before the delayed hide.
        GameHelper.reset_locals(this.transform);
        UIHelper.reset(m_tweens_show);
        this.wait_to_call(() => this.play_hide_tweens(), delay);
    }

    public float play_hide_tweens()
    {
        NGUITools.SetActive(m_display_flavor, false);
        UITweener tween = UIHelper.play(m_tweens_hide, true, true);
        return tween != null ? tween.get_duration(true) : 0f;
    }

    /// <summary>
    /// Calls to this method are compiled away unless DEBUG or UNITY_EDITOR is defined. When kept,
    /// it adds one of the advisor with the debug source and redraws.
    /// </summary>
    [System.Diagnostics.ConditionalAttribute("DEBUG"), System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
    public void on_debug_click()
    {
        if (this.Advisor == null)
        {
            return;
        }

        this.Advisor.increment_count(1, AdvisorSource.Debug);
        this.refresh();
    }
	
	private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		// Shows the icon when this card's advisor is newly activated, and clears it when another
		// advisor takes the slot.
		if (new_advisor == this.Advisor && m_icon_selected != null)
		{
			// When both advisors are null this hides the icon.
			NGUITools.SetActive(m_icon_selected, new_advisor != null);
		}
		else if (old_advisor == this.Advisor && this.Advisor != null && m_icon_selected != null)
		{
			NGUITools.SetActive(m_icon_selected, false);
		}
	}
	
	private void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
	{
		// The event fires for every advisor, so only changes to this card's advisor trigger a
		// refresh.
		if (advisor != this.Advisor)
		{
			return;
		}
		
		this.refresh();
	}
	#endregion

    #region Mono
    protected void OnEnable()
    {
        this.refresh();
    }

    protected void OnDisable()
    {
        if (m_resource_loader != null)
        {
            m_resource_loader.reset();
        }
    }
	
	protected void OnDestroy()
	{
		// Removes the handlers added in Awake so the static events stop calling a destroyed card.
		AdvisorBase.on_advisor_count_changed_event -= this.on_advisor_count_changed_listener;
		AdvisorManager.on_advisor_activated_event -= this.on_advisor_activated_listener;
	}

    protected virtual void Awake()
    {
        m_animation = GetComponent<Animation>();
		
		if (m_grid_perks != null)
		{
			// Perk icons are cached once in sorted child order, so icon i shows perk i.
			m_sprites_perks = m_grid_perks.get_sorted_components_in_direct_children<WidgetIcon2D>(true);
		}
		
        NGUITools.SetActive(m_display_flavor, false);
		
		AdvisorBase.on_advisor_count_changed_event += this.on_advisor_count_changed_listener;
		AdvisorManager.on_advisor_activated_event += this.on_advisor_activated_listener;
    }
    #endregion
}
