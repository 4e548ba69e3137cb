using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Displays information and controls for a building on the map widget
/// </summary>
public class WidgetMapBuildingInfo : WidgetMapSocketInfo
{
	public static event Action<BuildingBase,BuildingBase.UpgradeInfo> on_single_upgrade_event										= null;
	public static event Action<BuildingBase> on_multi_upgrade_begin_event											= null;
	public static event Action<BuildingBase> on_multi_upgrade_end_event												= null;
	private const string			SAVE_KEY_INFO_PERSISTANT															= "BuildingInfo::Expanded{0}";
	private const string			SAVE_KEY_BREAK_ON_MILESTONE		  													= "BuildingInfo::PurchasedMilestone";
	private const double			THRESHOLD_CURRENCY_PREMIUM															= 10.0;
	private const double			THRESHOLD_LABEL_BUY																	= 999999999.0;
	private const float				MULTI_PURCHASE_DELAY																= 0.2f;
	private static readonly YieldInstruction WAIT_FOR_MULTI_PURCHASE													= new WaitForSeconds(MULTI_PURCHASE_DELAY);
	
	[SerializeField] private WidgetMaturationBar		m_maturation_bar												= null;
	[SerializeField] private WidgetMaturationBar		m_maturation_circle												= null;
	[SerializeField] private GameObject[]				m_display_advisor_income										= null;
	[SerializeField] private GameObject[]				m_display_advisor_upgrade										= null;
	[SerializeField] private GameObject					m_display_for_sale												= null;
	[SerializeField] private GameObject					m_display_for_sale_effect										= null;
	[SerializeField] private GameObject					m_display_for_sale_icon											= null;
	[SerializeField] private GameObject					m_display_for_sale_lock											= null;
	[SerializeField] private GameObject					m_display_expanded												= null;
	[SerializeField] private GameObject					m_display_info													= null;
	[SerializeField] private GameObject					m_display_lucky_event											= null;
	[SerializeField] private GameObject					m_display_purchased												= null;
	[SerializeField] private GameObject					m_display_tier_bonus											= null;
	[SerializeField] private GameObject					m_display_upgrade_milestone										= null;
	[SerializeField] private GameObject					m_display_upgrade_milestone_unavailable							= null;
	[SerializeField] private GameObject					m_display_upgrade_standard										= null;
	[SerializeField] private UIButton					m_button_palette_select											= null;
	[SerializeField] private UIButton					m_button_upgrade												= null;
	[SerializeField] private UIButton					m_button_for_sale												= null;
	[SerializeField] private UILabel					m_label_name													= null;
	[SerializeField] private UILabel					m_label_level													= null;
	[SerializeField] private UILabel					m_label_sale_cost												= null;
	[SerializeField] private UILabel					m_label_tier_bonus												= null;
	[SerializeField] private UILabel					m_label_no_advisors												= null;
	[SerializeField] private UISprite					m_progress_bar_level											= null;
	[SerializeField] private UISprite					m_background_info												= null;
	[SerializeField] private UIGrid						m_grid_advisor_perks											= null;
	[SerializeField] private UITweener					m_tween_show													= null;
	[SerializeField] private UITweener					m_tween_hide													= null;
	[SerializeField] private UITweener[]				m_tweens_expand													= null;
	[SerializeField] private UITweener[]				m_tweens_info													= null;
	[SerializeField] private UITweener[]				m_tweens_lucky_event											= null;
	[SerializeField] private UITweener[]				m_tweens_tier_bonus												= null;
	[SerializeField] private UILabel[]					m_labels_advisor_perk											= null;
	[SerializeField] private UILabel[]					m_labels_upgrade_cost											= null;
	[SerializeField] private WidgetIcon2D[]				m_sprites_building_icon											= null;
	[SerializeField] private WidgetIcon2D[]				m_sprites_category_icon											= null;
	[SerializeField] private Transform[]				m_advisor_slots													= null;
	[SerializeField] private int						m_info_height_no_perks											= 0;
	[SerializeField] private float						m_multi_purchase_max_time			  								= 1.0f;
	[SerializeField] private float						m_multi_purchase_speed_min										= 0.1f;
	[SerializeField] private float						m_multi_purchase_speed_max				  						= 1.0f;
	[SerializeField] private float						m_tier_bonus_display_time										= 0.0f;
	[SerializeField] private AnimationCurve				m_multi_purchase_speed_curve									= null;
	
	private int											m_background_info_height_max									= 0;
	public bool											IsShowingInfo 													{ get; private set; }
	private BuildingBase.UpgradeInfo					m_previous_upgrade_info											= null;
	private AdvisorPortrait[]							m_advisor_portraits												= new AdvisorPortrait[3];
	private BuildingBase								m_building														= null;
	private bool										m_show_tier_reward												= false;
	private double										m_tier_reward													= 0.0;
	private static WidgetMapBuildingInfo				s_multi_upgrade_widget											= null;
	private Coroutine									m_coroutine_multi_purchase										= null;
	private Coroutine									m_coroutine_refresh												= null;
	private Action										m_show_building_name_callback									= null;
	private string										m_save_key_expanded												= string.Empty;
	
	/// <summary>Get the building that this widget shows info for</summary>
	public BuildingBase Building
	{
		get
		{
			return m_building;
		}
	}

	/// <summary>Get the upgrade button, only used to externally find the widget's position.</summary>
	public Transform ButtonUpgradeTransform
	{
		get
		{
			return m_button_upgrade != null ? m_button_upgrade.transform : null;
		}
	}

	/// <summary>Returns true if the player is currently multi-upgrading</summary>
	public static bool IsMultiUpgradeActive
	{
		get
		{
			return s_multi_upgrade_widget != null;
		}
	}
	
	/// <summary>Is this widget currently being displayed on screen?  Needed when widgets are being recycled.</summary>
	/// <returns> True when the widget's y transform is between -1 and 1, inclusive</returns>
	public bool IsOnScreen
	{
		get
		{
			return (gameObject.activeInHierarchy && m_transform.position.y >= -1.0f && m_transform.position.y <= 1.0f);
		}
	}

	/// <summary>
	/// Is the building info panel expanded?
	/// </summary>
	public bool IsExpanded
	{
		get
		{
			return SaveSystem.get_bool(m_save_key_expanded);
		}

		private set
		{
			SaveSystem.set_bool(m_save_key_expanded, value);
		}
	}

	/// <summary>NGUI callback: Player has dragged out of a "multi" button, stop the coroutine.</summary>
	public void on_drag_out()
	{
		if (s_multi_upgrade_widget != this)
		{
			return;
		}

		// Stops the coroutine before its next frame check, so the streak end runs only here.
		if (m_coroutine_multi_purchase != null)
		{
			StopCoroutine(m_coroutine_multi_purchase);
		}

		on_multi_purchase_streak_end();
	}

	/// <summary>
	/// Called when user clicks the for sale button
	/// </summary>
	public void on_for_sale_click()
	{
		if (PlayerManager.IsPrestigeOccurring)
		{
			return;
		}

		if (purchase(m_building.get_upgrade_info()))
		{
			expand(true);
		}
	}
	
	/// <summary>
	/// Called when user clicks the gold empire palette swap button
	/// </summary>
	public void on_palette_swap_click()
	{
		if (PlayerManager.IsPrestigeOccurring)
		{
			return;
		}
		
		PopupManager.show<PopupGoldEmpirePaletteSelect>(new object[] {m_building as BuildingFranchise, UIShowSource.WidgetMapBuildingInfoButtonPalette});
	}

	/// <summary>
	/// NGUI callback: When a "multi" button is pressed, starts a coroutine to multi purchase.
	/// </summary>
	public void on_press()
	{
		// A new press replaces any running streak coroutine rather than running two at once.
		if (m_coroutine_multi_purchase != null)
		{
			StopCoroutine(m_coroutine_multi_purchase);
		}

		if (PlayerManager.IsPrestigeOccurring)
		{
			return;
		}

		m_coroutine_multi_purchase = StartCoroutine(multi_purchase_coroutine());
	}

	/// <summary>
	/// NGUI callback: When a "multi" button finishes, this actually stops the multi purchase coroutine.
	/// </summary>
	public void on_release()
	{
		if (PlayerManager.IsPrestigeOccurring)
		{
			return;
		}

		// Availability is refreshed first so IsAvailable below reflects the current currency.
		refresh_upgrade_info();

		if (m_coroutine_multi_purchase != null)
		{
			StopCoroutine(m_coroutine_multi_purchase);
		}
		
		// A press held past the delay has already been handled as a streak, so release only ends
		// it; a short tap falls through to a single purchase.
		if (s_multi_upgrade_widget == this)
		{
			on_multi_purchase_streak_end();
		}
		else if (m_button_upgrade.IsAvailable)
		{
			BuildingBase.UpgradeInfo		upgrade_info	= m_building.get_upgrade_info();
			// Read before purchase, because purchasing changes what get_upgrade_info and
			// IsMilestone report.
			bool							milestone		= upgrade_info.IsMilestone;

			if (purchase(upgrade_info))
			{
				SoundManager.play_sound((milestone ? SoundType.UIBuildMilestone : SoundType.UIUpgrade));
				
				if (on_single_upgrade_event != null)
				{
					on_single_upgrade_event(m_building, upgrade_info);
				}
			}
		}
		
		// m_show_tier_reward is set by purchase when maturation drops, which is taken as a tier
		// change.
		if (m_show_tier_reward)
		{
			show_tier_bonus();
		}
	}

	/// <summary>
	/// NGUI callback: When the user wants to access an unavailable button.  This is usually to trigger a helper.
	/// The game relies on this feature to tell how to unlock doors, purchase new houses, and build franchises.
	/// </summary>
	public void on_unavailable_click()
	{
		SoundManager.play_sound(SoundType.UIBuzzer);

		if (PlayerManager.IsPrestigeOccurring)
		{
			return;
		}

		if (!m_building.IsUnlocked)
		{
			return;
		}

		BuildingBase.UpgradeInfo	upgrade_info		= m_building.get_upgrade_info();
		// Positive values are the shortfall in soft currency; zero or less means the click was not
		// about cost, so no helper is shown.
		double						amount_required		= upgrade_info.Cost.Amount - PlayerResourceManager.get_amount(m_building.CurrencySoftType);

		if (amount_required <= 0)
		{
			return;
		}

		// Below the AB-tested level only a red flyoff is shown, and only until TutorialFranchise06
		// completes; milestone popups wait for the level.
		if (PlayerManager.Level < ABVariables.NOT_ENOUGH_CURRENCY_CURRENCY_SOFT_REQUIRED_LEVEL.Value)
		{
			if (!TutorialManager.is_complete<TutorialFranchise06>())
			{
				FlyoffManager.show_flyoff<FlyoffTextUpRed>(new Choreography.Options
				{
					ChoreographyOrigin = m_transform,
					Text = Localization.Get("LABEL_NOT_ENOUGH_MONEY_00"),
				});
				
				UIManager.HUDTop.play_currency_soft_background_tween();
			}
			
			return;
		}

		if (!upgrade_info.IsMilestone)
		{
			return;
		}

		if (!m_building.IsPurchased)
		{
			PopupManager.show<PopupNotEnoughCurrencySoft>(new object[] {this, upgrade_info.Cost, UIShowSource.WidgetMapBuildingInfoButtonPurchase});
			// The popup calls this back, so its result retries the same purchase path as a click.
			PopupNotEnoughCurrencySoft.Callback = on_for_sale_click;
		}
		else if (m_building.BuildingType == BuildingType.Franchise && upgrade_info.IsMilestone)
		{
			PopupManager.show<PopupNotEnoughCurrencySoft>(new object[] {this, upgrade_info.Cost, UIShowSource.WidgetMapBuildingInfoButtonUpgrade});
			PopupNotEnoughCurrencySoft.Callback = on_release;
		}
	}
	
	/// <summary>Run when instantiating this widget</summary>
	protected override void Awake()
	{
		base.Awake();
		// The designed height is kept as the maximum; refresh_advisors shrinks from it per unused
		// perk label.
		m_background_info_height_max	= m_background_info.height;
		reset_previous_upgrade_info();
				
		foreach	(UITweener tween in m_tweens_expand)
		{
			tween.enabled = false;
		}

		BuildingBase.on_building_advisors_changed_event					+= on_building_advisors_changed_listener;
		BuildingBase.on_building_maxed_event							+= on_building_maxed_listener;
		BuildingBase.on_building_purchase_event							+= on_building_purchase_listener;
		BuildingBase.on_building_rebuild_event							+= on_building_rebuild_listener;
		BuildingFranchise.on_franchise_income_changed_event				+= on_franchise_income_changed_listener;
		BuildingFranchise.on_franchise_maturation_changed_event			+= on_franchise_maturation_changed_listener;

		LuckyEventManager.on_lucky_event_complete_event					+= on_lucky_event_complete_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		BuildingBase.on_building_advisors_changed_event					-= on_building_advisors_changed_listener;
		BuildingBase.on_building_maxed_event							-= on_building_maxed_listener;
		BuildingBase.on_building_purchase_event							-= on_building_purchase_listener;
		BuildingBase.on_building_rebuild_event							-= on_building_rebuild_listener;
		BuildingFranchise.on_franchise_income_changed_event				-= on_franchise_income_changed_listener;
		BuildingFranchise.on_franchise_maturation_changed_event			-= on_franchise_maturation_changed_listener;

		LuckyEventManager.on_lucky_event_complete_event					-= on_lucky_event_complete_listener;
	}

	/// <summary>
	/// Moves building info onto the widget.  Then syncs info to a building.
	/// </summary>
	/// <param name="socket"> The socket that represents where this widget should attach</param>
	/// <param name="anchor"> The transform anchor for this widget (Auto set by NGUI.  Used for tweens)</param>
	public override void populate(WidgetMapSocket socket, Transform anchor)
	{
		base.populate(socket, anchor);
		// Widgets are recycled between sockets, so coroutines from a previous building must not
		// keep running on the new one.
		StopAllCoroutines();
		NGUITools.SetActive(m_display_tier_bonus, false);
		NGUITools.SetActive(m_button_palette_select, GoldEmpireManager.IsAvailable);
		m_building = socket.Building;

		if (m_building == null)
		{
			// No building?
			NGUITools.SetActive(this, false);
			return;
		}

		m_show_building_name_callback	= socket.show_building_name;
		// The expanded state is saved per building, so it survives recycling and reloads.
		m_save_key_expanded				= string.Format(SAVE_KEY_INFO_PERSISTANT, m_building.SaveKeyBase);
		m_show_tier_reward				= false;
		NGUITools.SetActive(m_display_expanded, false);
		NGUITools.SetActive(m_display_info, false);
		NGUITools.SetActive(m_display_lucky_event, false);
		// Runs while IsShowingInfo may still be true from the previous building.
		dismiss_info(false);

		if (IsExpanded)
		{
			expand(true);
		}
		else
		{
			shrink(true);
		}

		// The hide tween is reset to its start so a recycled widget does not stay scaled down.
		m_tween_hide.ResetToBeginning();
		m_tween_hide.enabled = false;
		m_tween_show.enabled = false;
		refresh();
	}
	
	/// <summary>
	/// Refreshes the building info panel (when a building or its upgrade information changes
	/// </summary>
	public void refresh()
	{
		if (m_building == null)
		{
			return;
		}
		
		// Clears the cached info so refresh_upgrade_info cannot skip updating the labels.
		reset_previous_upgrade_info();
		refresh_displays();
		refresh_upgrade_info();
		start_refresh_coroutine();

		if (m_building.BuildingType != BuildingType.Franchise)
		{
			// Only refresh Franchises
			return;
		}

		BuildingFranchise		franchise		= m_building as BuildingFranchise;

		m_maturation_bar.populate(franchise);
		m_maturation_circle.populate(franchise);
		UIHelper.set_value(m_label_name, m_building.DisplayName);
		UIHelper.set_sprite(m_sprites_building_icon, m_building.DefinitionBase.SpriteName);
		UIHelper.set_sprite(m_sprites_category_icon, BuildingManager.get_sprite(franchise.Definition.FranchiseCategory));
		
		refresh_income();
		refresh_level();
	}

	/// <summary>Assigns the custom scroll view used to drag the map</summary>
	public void assign_scroll_view(UIScrollView scroll_view)
	{
		UIDragScrollView[] drag_scroll_views = GetComponentsInChildren<UIDragScrollView>(true);
		
		for (int i = 0; i < drag_scroll_views.Length; ++i)
		{
			drag_scroll_views[i].scrollView = scroll_view;
		}
	}

	/// <summary>
	/// Begin tweening to a state where maturation and upgrade button are visible
	/// </summary>
	/// <param name="stop_tweens">When true, the tweens will stop first</param>
	public void expand(bool stop_tweens = false)
	{
		// Only purchased franchises expand; houses and unpurchased buildings never do.
		if (!m_building.IsPurchased || m_building.BuildingType != BuildingType.Franchise)
		{
			return;
		}

		if (stop_tweens)
		{
			Array.ForEach(m_tweens_expand, x=> x.enabled = false);
		}

		// Without stop_tweens, a call during a running expand or shrink is ignored, so rapid
		// toggles do not stack.
		if (UIHelper.is_any_playing(m_tweens_expand))
		{
			return;
		}

		reset_previous_upgrade_info();
		refresh_income();
		m_maturation_circle.show_bar((m_building as BuildingFranchise).IsConstant);
		m_maturation_bar.show_bar(true);
		NGUITools.SetActive(m_display_expanded, true);
		UIHelper.play(m_tweens_expand, true);
		IsExpanded				= true;
	}

	/// <summary>
	/// Refreshes an upgrade button's availability
	/// </summary>
	/// <param name="button">The button to refresh</param>
	/// <param name="upgrade_info_valid">The upgrade info to get valid state from</param>
	private void refresh_button_availability(UIButton button, bool upgrade_info_valid)
	{
		if (button.DisableRequests != null && button.DisableRequests.Count > 0)
		{
			button.IsAvailable		= false;
		}
		else
		{
			button.IsAvailable = upgrade_info_valid && m_building.IsUnlocked;
		}
	}

	/// <summary>
	/// Refreshes the building's upgrade cost and perk labels and availability state
	/// </summary>
	public void refresh_upgrade_info()
	{
		if (m_building == null)
		{
			return;
		}

		BuildingBase.UpgradeInfo			upgrade_info		= m_building.get_upgrade_info();

		if (upgrade_info == null)
		{
			return;
		}

		// The for-sale button is used while unpurchased and the upgrade button after purchase.
		refresh_button_availability(m_display_for_sale.activeSelf ? m_button_for_sale : m_button_upgrade, upgrade_info.IsValid);

		// Labels only rebuild when the upgrade info changed; the refresh coroutine calls this ten
		// times a second while on screen.
		if (upgrade_info.is_equal(m_previous_upgrade_info))
		{
			return;
		}

		NGUITools.SetActive(m_display_for_sale_lock, !m_building.IsUnlocked);
		NGUITools.SetActive(m_display_upgrade_milestone, upgrade_info.IsMilestone && !m_display_for_sale.activeSelf && m_button_upgrade.IsAvailable);
		NGUITools.SetActive(m_display_upgrade_milestone_unavailable, upgrade_info.IsMilestone && !m_display_for_sale.activeSelf && !m_button_upgrade.IsAvailable);
		// Exactly one of the three upgrade displays is active; the standard one shows whenever
		// neither milestone display is.
		NGUITools.SetActive(m_display_upgrade_standard, !m_display_upgrade_milestone.activeSelf && !m_display_upgrade_milestone_unavailable.activeSelf);
		
		double							upgrade_cost		= upgrade_info.Cost.Amount;
		
		if (!m_building.IsPurchased)
		{
			// Above 999999999 the "buy for" phrase is dropped and only the amount is shown, to
			// keep the label short.
			if (upgrade_cost > THRESHOLD_LABEL_BUY)
			{
				UIHelper.set_value(m_label_sale_cost, m_building.CurrencySoftType, upgrade_cost);
			}
			else
			{
				UIHelper.set_loc(m_label_sale_cost, "LABEL_BUY_FOR_SOFT", StringDefinitions.build_string(m_building.CurrencySoftType, upgrade_cost, displayZeroAsWord:true));
			}
		}

		if (!m_building.IsUnlocked)
		{
			UIHelper.set_value(m_labels_upgrade_cost, Localization.Get("LABEL_BUY_HOUSE_UNLOCK"));
		}
		else if (m_building.IsMaxed)
		{	
			UIHelper.set_value(m_labels_upgrade_cost, Localization.Get("LABEL_MAX"));
		}
		else if (upgrade_cost != m_previous_upgrade_info.Cost.Amount)
		{
			if (upgrade_cost > THRESHOLD_LABEL_BUY)
			{
				UIHelper.set_value(m_labels_upgrade_cost, m_building.CurrencySoftType, upgrade_cost);
			}
			else
			{
				UIHelper.set_loc(m_labels_upgrade_cost, "LABEL_UPGRADE_FOR_SOFT", StringDefinitions.build_string(m_building.CurrencySoftType, upgrade_cost, displayZeroAsWord:true));
			}
		}

		NGUITools.SetActive(m_display_advisor_upgrade, (m_building.IsUnlocked && upgrade_info.IsMilestone) ? m_building.IsAffectedByAdvisorMilestone : m_building.IsAffectedByAdvisorUpgrade);
		// Copied into the cached object, not referenced, so later changes to the building's info
		// still compare as different.
		m_previous_upgrade_info.copy(upgrade_info);
	}
	
	/// <summary>
	/// Begins tweening towards this widget being visible (If not already visible).
	/// </summary>
	public void show()
	{
		m_tween_hide.enabled = false;

		// Already almost fully shown, so it snaps to full scale instead of replaying the tween
		// from the start.
		if (m_tween_hide.transform.localScale.x > 0.9f)
		{
			m_tween_show.enabled						= false;
			m_tween_show.transform.localScale			= Vector3.one;
		}
		else
		{			
			UIHelper.play(m_tween_show, true);
		}
	}

	/// <summary>
	/// Begins tweening towards this widget being hidden (If not already hidden).
	/// </summary>
	public void hide()
	{
		m_tween_show.enabled = false;
		
		// Already almost hidden, so it snaps to zero scale.
		if (m_tween_hide.transform.localScale.x < 0.1f)
		{
			m_tween_hide.enabled						= false;
			m_tween_hide.transform.localScale			= Vector3.zero;
		}
		else
		{			
			UIHelper.play(m_tween_hide, true);
		}

		dismiss_info(false);
	}

	/// <summary>
	/// Shows or hides the effect around the widget
	/// </summary>
	/// <param name="visible"> True if the effect should be shown</param>
	public void show_for_sale_effect(bool visible)
	{
		NGUITools.SetActive(m_display_for_sale_effect, visible);
	}

	/// <summary>
	/// Begin tweening to a state where maturation and upgrade button are hidden
	/// </summary>
	/// <param name="stop_tweens">When true, the tweens will stop first</param>
	public void shrink(bool stop_tweens = false)
	{
		if (stop_tweens)
		{
			Array.ForEach(m_tweens_expand, x=> x.enabled = false);
		}

		if (UIHelper.is_any_playing(m_tweens_expand))
		{
			return;
		}

		if (IsShowingInfo)
		{
			dismiss_info(true);
		}
		else
		{
			m_maturation_circle.show_bar(true);
			m_maturation_bar.show_bar(false);
			UITweener final_tween		= UIHelper.play(m_tweens_expand, false);
			// The extra 0.01 seconds makes the callback land after the last tween has finished.
			this.wait_to_call(on_shrink_tweens_finished, UIHelper.get_duration(final_tween) + 0.01f);
		}
	}
	
	/// <summary>Toggles the upgrade button between hidden and shown</summary>
	public void toggle_explanded()
	{
		if (IsExpanded)
		{
			shrink();
		}
		else
		{
			expand();
			
			if (m_show_building_name_callback != null)
			{
				m_show_building_name_callback();
			}
		}
	}

	/// <summary>Toggle visibility of the extended information panel</summary>
	public void toggle_info()
	{
		if (IsShowingInfo)
		{
			dismiss_info(false);
		}
		else
		{
			show_info();
		}
	}

	public bool upgrade_building_for_free()
	{
		if (!m_building.get_upgrade_info(UpgradeMode.One).IsMilestone)
		{
			return false;
		}

		// A zero-cost single-level milestone purchase; it is allowed only when the next single
		// upgrade is a milestone.
		BuildingBase.UpgradeInfo	upgrade_info	= new BuildingBase.UpgradeInfo
		{
			Cost		= new PlayerResourceDelta(KingdomManager.ActiveCurrencySoft, 0.0),
			Count		= 1,
			IsMilestone	= true,
			IsValid		= true,
			UpgradeMode	= UpgradeMode.One,
		};

		if (!purchase(upgrade_info))
		{
			return false;
		}
		
		expand(true);

		if (m_show_tier_reward)
		{
			show_tier_bonus();
		}

		return true;
	}

	/// <summary>
	/// Starts tweening to show the detailed information panel
	/// </summary>
	private void show_info()
	{
		if (IsShowingInfo)
		{
			return;
		}

		NGUITools.SetActive(m_display_info, true);
		NGUITools.SetActive(m_button_palette_select, GoldEmpireManager.IsAvailable);
		refresh_advisors();
		UIHelper.play(m_tweens_info, true, false);
		IsShowingInfo				= true;
	}

	/// <summary>
	/// Starts tweening to hide the detailed information panel
	/// </summary>
	/// <param name="shrink_when_finished">if True, will shrink the button and icons after dismissing information</param>
	private void dismiss_info(bool shrink_when_finished)
	{
		if (!IsShowingInfo)
		{
			return;
		}

		UITweener final_tween		= UIHelper.play(m_tweens_info, false, false);
		this.wait_to_call(() => on_dismiss_info_tweens_finished(shrink_when_finished), UIHelper.get_duration(final_tween) + 0.01f);
	}

	/// <summary>
	/// Refresh the objects showing building's display state
	/// </summary>
	private void refresh_displays()
	{
		if (m_building == null)
		{
			return;
		}

		bool		building_hidden_by_tutorial		= TutorialManager.is_building_hidden_by_tutorial(m_building);

		NGUITools.SetActive(m_display_tier_bonus,			false);
		NGUITools.SetActive(m_display_for_sale,				!building_hidden_by_tutorial && !m_building.IsPurchased);
		NGUITools.SetActive(m_display_for_sale_effect,		false);
		NGUITools.SetActive(m_display_for_sale_icon,		!m_building.IsPurchased && m_building.BuildingType == BuildingType.Franchise);
		NGUITools.SetActive(m_display_purchased,			m_building.IsPurchased && m_building.BuildingType == BuildingType.Franchise);
		NGUITools.SetActive(m_maturation_circle,			m_building.IsPurchased && m_building.BuildingType == BuildingType.Franchise);
		NGUITools.SetActive(m_display_lucky_event,			m_building.IsAffectedByLuckyEvent);
	}

	/// <summary>
	/// Refresh the advisor effects and income rate
	/// </summary>
	private void refresh_income()
	{
		if (!m_building.IsPurchased)
		{
			return;
		}

		if (m_building.BuildingType != BuildingType.Franchise)
		{
			NGUITools.SetActive(m_display_advisor_income, false);
			return;
		}

		BuildingFranchise			building		= m_building as BuildingFranchise;

		NGUITools.SetActive(m_display_advisor_income, building.IsIncomeBoostedByAdvisor);
		m_maturation_circle.show_bar(building.IsConstant);

		if (m_building.IsAffectedByLuckyEvent)
		{
			NGUITools.SetActive(m_display_lucky_event, true);
			UIHelper.play(m_tweens_lucky_event, true);
		}
	}


	/// <summary>
	/// Refreshes the display of the advisors and the perks they have.
	/// </summary>
	private void refresh_advisors()
	{
		for (int i = 0; i < m_advisor_portraits.Length; ++i)
		{
			if (m_advisor_portraits[i] != null)
			{
				m_advisor_portraits[i].return_to_pool(false);
				m_advisor_portraits[i]			= null;
			}
		}

		NGUITools.SetActive(m_label_no_advisors, true);
		NGUITools.SetActive(m_labels_advisor_perk, false);

		int		advisor_count		= 0;
		int		label_count			= 0;

		for (int i = 0; i < m_building.AffectingAdvisors.Count; ++i)
		{
			AdvisorBase		advisor		= m_building.AffectingAdvisors[i];

			if (advisor == null)
			{
				continue;
			}

			// Up to three portraits fit, matching the portrait array; assumes there are enough
			// slots and perk labels for the building's advisors.
			m_advisor_portraits[advisor_count]		= UIHelper.attach_advisor_portrait(m_advisor_slots[advisor_count], advisor);

			if (m_advisor_portraits[advisor_count] == null)
			{
				// When no portrait is attached, advisor_count does not advance, so the next
				// advisor reuses the slot.
				continue;
			}

			NGUITools.SetActive(m_label_no_advisors, false);
			m_advisor_portraits[advisor_count].gameObject.SetActive(true);
			m_advisor_portraits[advisor_count].show_body(true);
			
			for (int j = 0; j < advisor.Perks.Length; ++j)
			{
				AdvisorPerk				perk	= advisor.Perks[j];

				if (!m_building.is_affected_by_advisor_perk(perk))
				{
					continue;
				}
				
				NGUITools.SetActive(m_labels_advisor_perk[label_count], true);
				UIHelper.set_value(m_labels_advisor_perk[label_count], perk.get_description(advisor.Level));
				++label_count;
			}
			
			++advisor_count;
		}

		// Resize the info panel so that no extra padding is shown.
		m_background_info.height		= label_count == 0 ? m_info_height_no_perks : m_background_info_height_max - (m_labels_advisor_perk.Length - label_count) * (int)m_grid_advisor_perks.cellHeight;
		m_background_info.ResizeCollider();
	}

	/// <summary>
	/// Refreshes the building's level progress and progress bar
	/// </summary>
	private void refresh_level()
	{
		// Update Level
		UIHelper.set_value(m_label_level, m_building.Level.ToString("N0"));

		// Update progress bar.  Need to check for null because house buildings have no progress bar
		if (m_progress_bar_level != null)
		{
			// A maxed building shows an empty bar rather than a full one.
			m_progress_bar_level.fillAmount		= m_building.IsMaxed ? 0.0f : m_building.get_tier_progress();
		}

		int								building_tier		= m_building.Tier;
		int								next_tier			= building_tier + 1;
		bool							tier_available		= m_building.DefinitionBase.TiersBase.is_index_valid(next_tier);
		BuildingDefinitionBase.TierBase	next_tier_tier		= tier_available ? m_building.DefinitionBase.TiersBase[next_tier] : null;

		// Set up information about the next tier in case player unlocks it and we show a display popup
		if (tier_available)
		{
			BuildingDefinitionFranchise.TierFranchise	next_franchise_tier		= next_tier_tier as BuildingDefinitionFranchise.TierFranchise;
			// Stores the next tier's maturation bonus for show_tier_bonus. The cast assumes the
			// tier is a franchise tier.
			m_tier_reward													= next_franchise_tier.MaturationCoefficient;
		}
	}

	/// <summary>
	/// Resets the previous upgrade info to default.
	/// </summary>
	private void reset_previous_upgrade_info()
	{
		if (m_previous_upgrade_info == null)
		{
			m_previous_upgrade_info			= new BuildingBase.UpgradeInfo();
		}

		m_previous_upgrade_info.reset(KingdomManager.ActiveCurrencySoft);
	}
	
	/// <summary>Purchase an upgrade of an upgrade info and updated the widget</summary>
	private bool purchase(BuildingBase.UpgradeInfo upgrade_info)
	{
		if (upgrade_info == null || !upgrade_info.IsValid)
		{
			return false;
		}

		if (!PlayerResourceManager.has_amount(upgrade_info.Cost))
		{
			return false;
		}
		
		double				previous_maturation			= 0;
		BuildingFranchise	franchise					= m_building as BuildingFranchise;

		if (franchise != null)
		{
			previous_maturation			= franchise.Maturation;
		}

		// The first purchase, from level 1 or below, never triggers the tier bonus popup.
		bool				previous_level_ok			= m_building.Level > 1;

		if (m_building.upgrade(upgrade_info))
		{
			if (franchise != null)
			{
				// A drop in maturation after an upgrade is taken to mean a new tier was reached.
				m_show_tier_reward		= previous_level_ok && franchise.Maturation < previous_maturation;
			}
		}
		// Runs even when upgrade returns false, and the method still returns true in that case.
		refresh_displays();

		if (franchise != null)
		{
			refresh_level();
			refresh_income();
			refresh_upgrade_info();
		}

		return true;
	}

	/// <summary>
	/// Shows the tier bonus for leveling up the building after it leveled up.
	/// </summary>
	private void show_tier_bonus()
	{
		// Does not restack on a bonus already showing, and does not show while the upgrade button
		// is hidden; the pending reward stays flagged.
		if (m_display_tier_bonus.activeSelf || !m_button_upgrade.gameObject.activeInHierarchy)
		{
			return;
		}

		UIHelper.set_loc(m_label_tier_bonus, "LABEL_SPEED", StringDefinitions.double_to_string(m_tier_reward));
		m_tier_reward				= 0.0;
		m_show_tier_reward			= false;
		NGUITools.SetActive(m_display_tier_bonus, true);
		// Run on the label, so StopAllCoroutines in populate does not cut the bonus display short.
		m_label_tier_bonus.StartCoroutine(show_tier_bonus_coroutine());
	}

	/// <summary>Called when multi-upgrading finishes</summary>
	private void on_multi_purchase_streak_end(bool clear_static_ref = true)
	{
		SoundManager.stop_sound(SoundType.UIRapidUpgrade);

		// clear_static_ref false keeps ownership so the hold can continue in the second phase.
		if (clear_static_ref && s_multi_upgrade_widget == this)
		{
			s_multi_upgrade_widget				= null;
		}

		if (on_multi_upgrade_end_event != null)
		{
			on_multi_upgrade_end_event(m_building);
		}
	}

	private void start_refresh_coroutine()
	{
		// StartCoroutine cannot run on an inactive object; OnEnable calls refresh again later.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		
		if (m_coroutine_refresh != null)
		{
			StopCoroutine(m_coroutine_refresh);
		}
		
		m_coroutine_refresh				= StartCoroutine(refresh_coroutine());
	}

	/// <summary>
	/// Waits for a predefined time before instructing the widget to multiuprgrade.
	/// </summary>
	/// <returns></returns>
	private IEnumerator multi_purchase_coroutine()
	{
		// Cleared before the delay so a press that is released within MULTI_PURCHASE_DELAY is
		// treated by on_release as a single purchase rather than a streak end.
		s_multi_upgrade_widget			= null;
		yield return WAIT_FOR_MULTI_PURCHASE;
		// Only after the 0.2 second hold does this widget become the multi-upgrade owner; setting
		// it takes ownership from any other widget, whose loop then ends on its next frame check.
		s_multi_upgrade_widget			= this;

		if (on_multi_upgrade_begin_event != null)
		{
			on_multi_upgrade_begin_event(m_building);
		}

		SoundManager.play_sound(SoundType.UIRapidUpgrade);

		BuildingBase.UpgradeInfo	upgrade_info				= null;
		float						time						= 0.0f;
		float						purchase_counter			= 0.0f;
		bool						successful_purchase_streak	= true;
		
		// First phase: accelerating purchases for up to m_multi_purchase_max_time seconds, or
		// until a purchase fails.
		while (successful_purchase_streak && time < m_multi_purchase_max_time)
		{
			yield return null;
			
			if (s_multi_upgrade_widget != this)
			{
				on_multi_purchase_streak_end();
				yield break;
			}

			// No touches or mouse buttons down means the press ended without on_release reaching
			// this widget, so ownership is dropped and both phases are skipped.
			if (UICamera.CountInputSources() == 0)
			{
				s_multi_upgrade_widget			= null;
				break;
			}

			time									+= Time.deltaTime;
			// Purchases per second ramp from speed_min to speed_max along the curve over the max
			// time. The counter accumulates fractional purchases; with speed 5 and a 0.1 second
			// frame it gains 0.5, so a purchase happens every second frame.
			float			speed					= Mathf.Lerp(m_multi_purchase_speed_min, m_multi_purchase_speed_max, m_multi_purchase_speed_curve.Evaluate(time / m_multi_purchase_max_time));
			purchase_counter						+= speed * Time.deltaTime;

			if (purchase_counter < 1.0f)
			{
				continue;
			}

			bool			break_on_milestone		= false;
			// Whole purchases are taken and the fraction is carried over, e.g. a counter of 2.3
			// buys 2 levels and keeps 0.3.
			int				upgrade_count			= (int)purchase_counter;
			purchase_counter						-= upgrade_count;
			upgrade_info							= m_building.get_upgrade_info(upgrade_count, false);

			// The milestone stop happens only until the save flag is set, so it applies once per
			// save and only for the FireworkFoundry franchise type. The cast assumes a milestone
			// building here is a franchise.
			if (upgrade_info != null && upgrade_info.IsMilestone && !SaveSystem.get_bool(SAVE_KEY_BREAK_ON_MILESTONE))
			{
				BuildingFranchise			franchise		= m_building as BuildingFranchise;
				break_on_milestone							= franchise.FranchiseType == FranchiseType.FireworkFoundry;

				if (break_on_milestone)
				{
					while ((upgrade_info = m_building.get_upgrade_info(--upgrade_count, false)) != null && (upgrade_info.IsMilestone && upgrade_count > 0));
				}
			}

			successful_purchase_streak				= purchase(upgrade_info);

			// The flag is stored even if the purchase failed, so the stop is not repeated.
			if (break_on_milestone)
			{
				SaveSystem.set_bool(SAVE_KEY_BREAK_ON_MILESTONE, true);
				on_multi_purchase_streak_end();
				yield break;
			}
		}

		// A failed purchase ends the streak sound and event, but keeps the static reference so the
		// second phase can still run while the button is held.
		if (!successful_purchase_streak)
		{
			on_multi_purchase_streak_end(false);
		}

		// Second phase: while still held, retries a Max-mode purchase every tenth of a second.
		while (s_multi_upgrade_widget == this)
		{
			yield return GameHelper.WAIT_FOR_DECISECOND;

			if (UICamera.CountInputSources() == 0)
			{
				break;
			}
			
			upgrade_info							= m_building.get_upgrade_info(UpgradeMode.Max);

			if (upgrade_info == null)
			{
				break;
			}
			
			bool		is_milestone				= upgrade_info.IsMilestone;

			// Sound and event fire only when this purchase succeeds after an earlier failure,
			// which marks the moment the player could afford another upgrade.
			if (purchase(upgrade_info) && !successful_purchase_streak)
			{
				SoundManager.play_sound(is_milestone ? SoundType.UIBuildMilestone : SoundType.UIUpgrade);

				if (on_single_upgrade_event != null)
				{
					on_single_upgrade_event(m_building, upgrade_info);
				}
			}
			else
			{
				// After a failure, successful_purchase_streak is false; it is reset here so the
				// next success is reported again.
				on_multi_purchase_streak_end(false);
				successful_purchase_streak				= false;
			}
		}

		// Ends the streak and clears the static reference if this widget still owns it.
		on_multi_purchase_streak_end();
	}

	private IEnumerator refresh_coroutine()
	{
		while (true)
		{
			YieldInstruction		wait_for		= GameHelper.WAIT_FOR_SECOND;

			// Off-screen recycled widgets poll once per second instead of ten times.
			if (IsOnScreen)
			{
				refresh_upgrade_info();
				wait_for					= GameHelper.WAIT_FOR_DECISECOND;
			}

			yield return wait_for;
		}
	}
	
	/// <summary>
	/// Tweens the tier bonus onto the screen and off again
	/// </summary>
	private IEnumerator show_tier_bonus_coroutine()
	{
		UITweener				final_tween			= UIHelper.play(m_tweens_tier_bonus, true);
		yield return new WaitForSeconds(UIHelper.get_duration(final_tween) + m_tier_bonus_display_time);
		
		final_tween										= UIHelper.play(m_tweens_tier_bonus, false);
		yield return new WaitForSeconds(UIHelper.get_duration(final_tween));
		NGUITools.SetActive(m_display_tier_bonus, false);
	}

	/// <summary>
	/// Toggles the display states of the maturation bar and upgrade button
	/// </summary>
	private void on_shrink_tweens_finished()
	{
		Array.ForEach(m_tweens_expand, x=> x.enabled = false);
		NGUITools.SetActive(m_display_expanded, false);
		IsExpanded				= false;
	}

	private void on_dismiss_info_tweens_finished(bool shrink_when_finished)
	{
		NGUITools.SetActive(m_display_info, false);
		IsShowingInfo			= false;
		
		if (shrink_when_finished)
		{
			shrink();
		}
	}

	/// <summary>Fired when a building's advisors change</summary>
	private void on_building_advisors_changed_listener(BuildingBase building)
	{
		if (building != m_building || !IsExpanded)
		{
			return;
		}
		
		reset_previous_upgrade_info();
		refresh_income();
		refresh_advisors();
	}

	/// <summary>Fired when a building's max is changed</summary>
	private void on_building_maxed_listener(BuildingBase building)
	{
		if (building != m_building)
		{
			return;
		}
		
		reset_previous_upgrade_info();
	}

	/// <summary>Fired when a building is upgraded</summary>
	private void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		// Any house purchase resets the cache, whichever building this widget shows.
		if (building.BuildingType != BuildingType.House)
		{
			return;
		}
		
		reset_previous_upgrade_info();
	}

	/// <summary>Fired when a building is rebuilt</summary>
	private void on_building_rebuild_listener(BuildingBase building)
	{
		if (building.BuildingType != BuildingType.House)
		{
			return;
		}
		
		reset_previous_upgrade_info();
	}

	/// <summary>Fired when the income changes for a franchise</summary>
	private void on_franchise_income_changed_listener(BuildingFranchise building)
	{
		if (building != m_building || !IsExpanded)
		{
			return;
		}
		
		reset_previous_upgrade_info();
		refresh_income();
	}

	/// <summary>Fired when a franchise's maturation changes</summary>
	private void on_franchise_maturation_changed_listener(BuildingFranchise building)
	{
		if (building != m_building || !IsExpanded)
		{
			return;
		}
		
		reset_previous_upgrade_info();
		refresh_income();
	}

	/// <summary>Fired when a lucky effect completes.</summary>
	private void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event_effect)
	{
		// Plays on every widget, whatever building the event affected.
		UITweener		tween		= UIHelper.play(m_tweens_lucky_event, false, true);
		this.wait_to_call(() => NGUITools.SetActive(m_display_lucky_event, false), UIHelper.get_duration(tween));
	}

	/// <summary>Real-time refresh display when the number format changes</summary>
	private void on_number_format_change()
	{
		refresh();
	}

	/// <summary>Refresh widget upon becoming enabled (i.e. after a recent switch)</summary>
	private void OnEnable()
	{
		// Covers changes that happened while the widget was disabled.
		refresh();
	}
}
