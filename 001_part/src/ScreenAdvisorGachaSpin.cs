/*
 * Runs an advisor gacha screen that fills a scrolling wheel with a random advisor sequence, spins
 * it to land on the winner, waits for a tap or a timeout, then reveals the winner and offers
 * another spin. on_show_start calls spin_gacha, which rebuilds the wheel from fetch_data and then
 * runs gacha_prep_coroutine, gacha_spin_coroutine and gacha_idle_coroutine in turn.
 * on_reveal_click starts gacha_reveal_coroutine, which ends in show_spin_again. The GachaState in
 * m_state carries the tier, neighbours, winner, spin count and the player's choice across these
 * steps and is passed to the static events. Dismissing and buying another spin both go through
 * show_collected before dismiss or spin_gacha runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class ScreenAdvisorGachaSpin : ScreenScrollable
{
	[SerializeField] private WidgetProductAdvisorGachaSpin m_widget_product;
	[SerializeField] private WidgetAdvisorReveal m_widget_advisor_reveal;
	[SerializeField] private Animation m_animation_stars;
	[SerializeField] private AnimationClip m_animation_clip_duplicate;
	[SerializeField] private AnimationClip m_animation_clip_level_up;
	[SerializeField] private AnimationClip m_animation_clip_level_up_max;
	[SerializeField] private AnimationClip m_animation_clip_new;
	[SerializeField] private AnimationClip m_animation_clip_open;
	[SerializeField] private AnimationClip m_animation_clip_prep;
	[SerializeField] private AnimationClip[] m_animation_clip_stars;
	[SerializeField] private UILabel m_label_status;
	[SerializeField] private UIPanel m_reveal_panel;
	[SerializeField] private UIButton m_button_dismiss;
	[SerializeField] private UIButton m_button_repeat_spin;
	[SerializeField] private UIButton m_button_reveal;
	[SerializeField] private Transform m_transform_advisor_stats;
	[SerializeField] private Transform m_transform_flyoff_origin;
	[SerializeField] private GameObject m_overlay;
	[SerializeField] private GameObject m_display_collected;
	[SerializeField] private GameObject m_display_interaction;
	[SerializeField] private GameObject m_display_spin_again;
	[SerializeField] private GameObject[] m_display_frame;
	[SerializeField] private GameObject[] m_display_center_indicator;
	[SerializeField] private UITweener[] m_tweens_collected;
	[SerializeField] private UITweener[] m_tweens_idle;
	[SerializeField] private UITweener[] m_tweens_spin_again;
	[SerializeField] private Single m_widget_tween_delay;
	[SerializeField] private Single m_idle_seconds_interaction;
	[SerializeField] private Single m_idle_seconds_reveal;
	/// <summary>
	/// t advances by this amount per second, so a value of 0.1 takes ten seconds to run the curve
	/// from 0 to 1.
	/// </summary>
	[SerializeField][Range(0.001f, 0.25f)] private Single m_spin_speed = 1f;
	[SerializeField] private AnimationCurve m_animation_curve;
	/// <summary>
	/// This is the largest random landing offset as a fraction of a cell height: with 0.25 and
	/// 100-unit cells, the stop moves by up to 25 units either way.
	/// </summary>
	[SerializeField][Range(0.01f, 0.45f)] private Single m_final_offset_percent;
	[SerializeField][Range(0.01f, 2f)] private Single m_final_offset_exponent;
	/// <summary>
	/// This is the length of the sequence built by fetch_data, and the spin covers cell height
	/// times this value minus 10.
	/// </summary>
	[SerializeField][Range(20, 80)] private Int32 m_desired_array_count;
	/// <summary>
	/// This slot in m_gacha_advisors always holds the winner, and spin_gacha reads its neighbours
	/// from slots 2 and 4.
	/// </summary>
	private const Int32 FINAL_INDEX = 3;
	private const Int32 FINAL_WIDGET_INDEX = 4;
	private const Int32 NUM_VISIBLE_WIDGETS = 5;
	private ProductAdvisorGachaSpin m_product;
	private WidgetScrollableAdvisor m_final_scrollable_widget;
	private AdvisorBase[] m_gacha_advisors;
	private Animation m_animation;
	private GachaState m_state;
	/// <summary>
	/// Holds the winner widget's local position inside the grid, saved before it moves to the
	/// reveal panel and restored by spin_gacha on the next spin.
	/// </summary>
	private Vector3 m_widget_position = Vector3.zero;
	/// <summary>
	/// Holds the largest delay seen on the winner's TweenPosition, kept because
	/// gacha_reveal_coroutine sets that delay to zero after using it.
	/// </summary>
	private Single m_final_tween_delay;
	/// <summary>
	/// Holds the winner's position in Widgets, found by gacha_idle_coroutine and used by
	/// anim_event_show_body.
	/// </summary>
	private Int32 m_final_widget_index;
	
	public Transform TransformAdvisorPortrait
	{
		get { return this.m_final_scrollable_widget.transform; }
	}
	
	public Transform TransformAdvisorStats
	{
		get { return this.m_transform_advisor_stats; }
	}
	
	public Transform TransformButtonDismiss
	{
		get { return this.m_button_dismiss.transform; }
	}
	
	public static event Action<GachaState> on_advisor_reveal_event;
	
	public static event Action<GachaState> on_gacha_user_choice_event;
	
	public static event Action on_show_spin_again_event;
	
	/// <summary>
	/// Back navigation is refused until the spin-again panel is visible, so a spin or reveal that
	/// is running cannot be left this way.
	/// </summary>
	public override Boolean navigate_backwards()
	{
		if (!this.m_display_spin_again.activeInHierarchy)
		{
			return false;
		}
		
		return base.navigate_backwards();
	}
	
	/// <summary>
	/// This animation event picks the star clip by the winner's rarity cast to an index, and does
	/// nothing when no clip exists for that rarity.
	/// </summary>
	public void anim_event_play_stars()
	{
		if (this.m_animation_stars == null)
		{
			return;
		}
		
		Int32 advisor_index = (Int32)(this.m_gacha_advisors[ScreenAdvisorGachaSpin.FINAL_INDEX].Rarity);
		
		if (this.m_animation_clip_stars.is_index_valid(advisor_index) && this.m_animation_clip_stars[advisor_index] != null)
		{
			this.m_animation_stars.Play(this.m_animation_clip_stars[advisor_index].name);
		}
	}
	
	/// <summary>
	/// This animation event shows the portrait body of the widget offset slots away from the
	/// winner, for example -1 and 1 for its neighbours, and ignores indices out of range.
	/// </summary>
	public void anim_event_show_body(Int32 offset)
	{
		if (!this.m_scrollable_base.Widgets.is_index_valid(this.m_final_widget_index + offset))
		{
			return;
		}
		
		WidgetScrollableAdvisor widget_scrollable_advisor = (this.m_scrollable_base.Widgets[this.m_final_widget_index + offset] as WidgetScrollableAdvisor);
		
		if (widget_scrollable_advisor != null)
		{
			widget_scrollable_advisor.show_portrait_body(true);
		}
	}
	
	public void anim_event_increment_passive_bonus()
	{
		this.m_widget_advisor_reveal.increment_passive_bonus();
	}
	
	public void anim_event_increment_perk(Int32 index)
	{
		this.m_widget_advisor_reveal.increment_perk_value(index);
	}
	
	public void anim_event_increment_xp_bar()
	{
		this.m_widget_advisor_reveal.increment_xp_bar();
	}
	
	public void anim_event_increment_xp_label()
	{
		this.m_widget_advisor_reveal.increment_xp_label();
	}
	
	public void on_reveal_click()
	{
		if (!UIHelper.is_any_playing(this.m_tweens_idle))
		{
			// Abort if tweens are no longer playing
			return;
		}
		
		// Resetting the idle tweens stops them, which ends the wait loop in gacha_idle_coroutine,
		// so a tap and the timeout cannot both start a reveal.
		UIHelper.reset(this.m_tweens_idle);
		this.StartCoroutine(this.gacha_reveal_coroutine());
	}
	
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public void debug_repeat_spin()
	{
		PlayerResourceManager.add_amount(this.m_product.Price, PlayerResourceSource.Debug);
		this.send_user_choice_event(true);
		this.m_product.finalize_purchase(ProductSource.Gacha);
	}
	
	public override void on_dismiss_click()
	{
		// The choice is recorded before show_collected, so listeners see SpinAgain as false, and
		// dismiss runs only after the collected tweens have finished.
		this.send_user_choice_event(false);
		this.show_collected(new Action(this.dismiss));
	}
	
	public void on_purchase_click()
	{
		// Only records the choice here; the new spin starts from on_purchased_listener once a
		// purchase event arrives.
		this.send_user_choice_event(true);
		this.m_widget_product.on_purchase_click();
	}
	
	protected override void Awake()
	{
		base.Awake();
		this.m_animation = this.GetComponent<Animation>();
		UIHelper.reset(this.m_animation, this.m_animation_clip_open.name);
	}
	
	protected override void on_show_start()
	{
		base.on_show_start();
		UIManager.HUDBottom.dismiss();
		this.m_button_reveal.IsAvailable = true;
		
		// Shows only the frame and centre indicator for the current tier, so both arrays need at
		// least three entries.
		for (Int32 i = 0; i < 3; ++i)
		{
			Boolean is_current_tier = (i == (Int32)(AdvisorGacha.CurrentTierType));
			NGUITools.SetActive(this.m_display_frame[i], is_current_tier);
			NGUITools.SetActive(this.m_display_center_indicator[i], is_current_tier);
		}
		
		if (this.m_state != null && (this.m_state.Winner == AdvisorGacha.SelectedAdvisor))
		{
			// New advisor was not selected, ignore
			return;
		}
		
		if (this.m_state != null && this.m_state.SpinAgain)
		{
			// Player decides to spin gacha again
			this.show_collected(new Action(this.spin_gacha));
		}
		else
		{
			// Overall new gacha
			this.m_state = new GachaState();
			
			UIHelper.reset(this.m_animation, this.m_animation_clip_open.name);
			// The repeat-spin button appears only in debug builds.
			NGUITools.SetActive(this.m_button_repeat_spin, DebugManager.IsDebugBuild);
			NGUITools.SetActive(this.m_display_collected, false);
			NGUITools.SetActive(this.m_display_interaction, false);
			NGUITools.SetActive(this.m_display_spin_again, false);
			NGUITools.SetActive(this.m_widget_advisor_reveal, false);
			// Star children are hidden here, and again before each spin in gacha_prep_coroutine.
			NGUITools.SetActiveChildren(this.m_animation_stars.gameObject, false);
			
			this.spin_gacha();
		}
	}
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		UIManager.HUDBottom.show();
		// Clearing m_state makes the next show start a fresh gacha, rather than a spin-again or
		// the early return.
		this.m_gacha_advisors = null;
		this.m_state = null;
		
		for (Int32 i = 0; i < this.m_scrollable_base.Data.Length; ++i)
		{
			AdvisorBase data = (this.m_scrollable_base.Data[i] as AdvisorBase);
			
			// Portraits are unloaded only for advisors that are locked or not active, so those the
			// player has unlocked and made active stay loaded.
			if (data != null && (!data.IsUnlocked || !AdvisorManager.is_active(data)))
			{
				ResourceManager.unload(data.PortraitID);
			}
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		// Purchases of any product arrive here, and on_purchased_listener keeps only gacha spins.
		ProductBase.on_product_purchased_event += this.on_purchased_listener;
	}
	
	/// <summary>
	/// Builds the wheel sequence by putting the winner at FINAL_INDEX and giving every other slot
	/// an advisor that differs from a reference advisor and from its rarity. Slots before
	/// FINAL_INDEX compare against the winner, and later slots compare against the slot just before
	/// them.
	/// </summary>
	protected override ISortable[] fetch_data()
	{
		Int32 final_advisor_index;
		AdvisorBase[] tiered_advisors = AdvisorGacha.get_gacha_advisors(out final_advisor_index);
		this.m_desired_array_count = Mathf.Max(ScreenAdvisorGachaSpin.FINAL_INDEX, this.m_desired_array_count);
		this.m_gacha_advisors = new AdvisorBase[this.m_desired_array_count];
		// The winner is taken before the shuffle, because final_advisor_index refers to the order
		// before shuffling.
		this.m_gacha_advisors[ScreenAdvisorGachaSpin.FINAL_INDEX] = tiered_advisors[final_advisor_index];
		tiered_advisors.shuffle();
		
		// Counts how often each shuffled advisor has been used, and an advisor whose count equals
		// the current round number is skipped, which spreads picks across the pool.
		Int32[] track_advisor_counts = new Int32[tiered_advisors.Length];
		// Trace: the offset starts at 3 and drops by one after each slot below FINAL_INDEX, so
		// slots 0, 1 and 2 all read slot 3, the winner. From FINAL_INDEX on it is -1, so slot 4
		// reads slot 3 and slot 5 reads slot 4.
		Int32 secondary_index_offset = (ScreenAdvisorGachaSpin.FINAL_INDEX);
		
		for (Int32 i = 0, index = 0; i < this.m_gacha_advisors.Length; ++i)
		{
			if (i == ScreenAdvisorGachaSpin.FINAL_INDEX)
			{
				// Don't calculate for FINAL_INDEX
				secondary_index_offset = -1; 
				continue;
			}
			
			// The round number goes up each time i reaches a multiple of the pool size, so with 4
			// advisors new rounds start at i = 0, 4 and 8.
			if ((i % track_advisor_counts.Length) == 0)
			{
				// New unique set of advisors
				++index;
			}
			
			AdvisorBase previous = this.m_gacha_advisors[i + secondary_index_offset];
			// Scanning from a randomly chosen end keeps the picks from favouring the front of the
			// shuffled array.
			Boolean forward = (UnityEngine.Random.value > 0.5f);
			Int32 search_index = (forward ? 0 : tiered_advisors.Length - 1);
			
			while (forward ? search_index < tiered_advisors.Length : search_index >= 0)
			{
				// Search for same tier, unlocked advisors without a shared rairty
				AdvisorBase current = tiered_advisors[search_index];
				
				if (current == previous || track_advisor_counts[search_index] == index)
				{
					// Search for uniqueness
					search_index += (forward ? 1 : -1);
					continue;
				}
				else if (previous == null || current.Rarity != previous.Rarity)
				{
					// Found unique advisor
					this.m_gacha_advisors[i] = current;
					++track_advisor_counts[search_index];
					break;
				}
				
				search_index += (forward ? 1 : -1);
			}
			
			// Used when no advisor with a different rarity is found: the rarity rule is dropped,
			// but advisors already used this round or equal to a neighbour are still skipped.
			if (this.m_gacha_advisors[i] == null)
			{
				// Duplicate pull because tier is too low to have enough advisors
				for (Int32 j = 0; j < tiered_advisors.Length; ++j)
				{
					AdvisorBase current = tiered_advisors[j];
					
					if (current == null || track_advisor_counts[j] == index)
					{
						// Search for uniqueness
						continue;
					}
					if ((i > 0) && (current == this.m_gacha_advisors[i - 1]))
					{
						// Don't allow duplicates next-to-each-other
						continue;
					}
					// Later slots are still null at this point, so this check only matters for
					// slot FINAL_INDEX - 1, which sits beside the winner already placed.
					if ((i < (this.m_gacha_advisors.Length - 1)) && (current == this.m_gacha_advisors[i + 1]))
					{
						// Don't allow duplicates next-to-each-other
						continue;
					}
					
					// Found unique advisor
					this.m_gacha_advisors[i] = current;
					++track_advisor_counts[j];
					break;
				}
			}
			
			if (i < ScreenAdvisorGachaSpin.FINAL_INDEX)
			{
				--secondary_index_offset;
			}
		}
		
		// Return gacha advisors array
		return this.m_gacha_advisors;
	}
	
	private void spin_gacha()
	{
		// The winner widget was moved under the reveal panel on the last spin, so it must go back
		// to the grid with its old position and unit scale before the rebuild.
		if (this.m_final_scrollable_widget != null)
		{
			// Move old widget back to scrollable parent
			this.m_final_scrollable_widget.reparent(this.m_scrollable_base.GridTransform, false);
			this.m_final_scrollable_widget.transform.localPosition = this.m_widget_position;
			this.m_final_scrollable_widget.transform.localScale = Vector3.one;
			this.m_final_scrollable_widget = null;
		}
		
		this.populate();
		
		// The neighbours and winner are read by fixed slot, so they match what fetch_data placed
		// around FINAL_INDEX.
		this.m_state.TierType = AdvisorGacha.CurrentTierType;
		this.m_state.NeigborA = this.m_gacha_advisors[ScreenAdvisorGachaSpin.FINAL_INDEX - 1];
		this.m_state.NeigborB = this.m_gacha_advisors[ScreenAdvisorGachaSpin.FINAL_INDEX + 1];
		this.m_state.Winner = this.m_gacha_advisors[ScreenAdvisorGachaSpin.FINAL_INDEX];
		// A SpinCount above one makes gacha_prep_coroutine skip the opening clip.
		++this.m_state.SpinCount;
		
		this.StartCoroutine(this.gacha_prep_coroutine());
	}
	
	private void populate()
	{
		this.m_scrollable_base.rebuild(this.fetch_data());
		
		for (Int32 i = 0; i < this.m_scrollable_base.Widgets.Length; ++i)
		{
			WidgetScrollableAdvisor widget = (this.m_scrollable_base.Widgets[i] as WidgetScrollableAdvisor);
			
			if (widget != null)
			{
				// Bodies start hidden, and anim_event_show_body later shows them for the winner
				// and its neighbours.
				widget.show_portrait_body(false);
			}
		}
	}
	
	private void show_spin_again()
	{
		this.disable_input(this);
		// Chooses which gacha product to offer: from Bronze it stays Bronze only while one Bronze
		// token is held and otherwise moves to Silver. Silver and Gold map to themselves, and any
		// other tier falls back to Silver.
		TierType tier_type = TierType.Silver;
		switch (AdvisorGacha.CurrentTierType)
		{
			case TierType.Bronze:
				tier_type = PlayerResourceManager.has_amount(PlayerResourceType.TokenGachaBronze, 1) ? TierType.Bronze : TierType.Silver;
				break;
			case TierType.Silver:
				tier_type = PlayerResourceManager.has_amount(PlayerResourceType.TokenGachaSilver, 1) ? TierType.Silver : TierType.Silver;
				break;
			case TierType.Gold:
				tier_type = PlayerResourceManager.has_amount(PlayerResourceType.TokenGachaGold, 1) ? TierType.Gold : TierType.Gold;
				break;
		}
		
		ProductAdvisorGachaSpin[] products = ProductManager.ProductsAdvisorGachaSpin;
		this.m_product = Array.Find(products, delegate (ProductAdvisorGachaSpin x)
		{
			return (x.TierType == tier_type);
		});
		this.m_widget_product.populate(this.m_product);
		NGUITools.SetActive(this.m_display_spin_again, true);
		UITweener first_tween = UIHelper.play(this.m_tweens_spin_again, true, true);
		Single tween_duration = UIHelper.get_duration(first_tween, true);
		// Input is enabled again, and the event raised, only once the first spin-again tween has
		// finished.
		GameHelper.wait_to_call(this, this.show_spin_again_complete, tween_duration);
	}
	
	private void show_spin_again_complete()
	{
		this.enable_input(this);
		this.m_widget_product.refresh();
		
		if (ScreenAdvisorGachaSpin.on_show_spin_again_event != null)
		{
			ScreenAdvisorGachaSpin.on_show_spin_again_event();
		}
	}
	
	/// <summary>
	/// Plays the collected slam, then after the first collected tween's duration enables input
	/// again and runs callback, which is either dismiss or spin_gacha.
	/// </summary>
	private void show_collected(Action callback)
	{
		this.disable_input(this);
		UIHelper.play(this.m_tweens_spin_again, false);
		NGUITools.SetActive(this.m_widget_advisor_reveal, false);
		NGUITools.SetActive(this.m_display_collected, true);
		SoundManager.play_sound(SoundType.UIAdvisorCollectedSlam);
		
		UITweener first_tween = UIHelper.play(this.m_tweens_collected, true, true);
		Single tween_duration = UIHelper.get_duration(first_tween, true);
		GameHelper.wait_to_call(this, delegate
		{
			this.enable_input(this);
		}, tween_duration);
		GameHelper.wait_to_call(this, callback, tween_duration);
	}
	
	private void send_user_choice_event(Boolean spin_again)
	{
		// m_product is assigned in show_spin_again, so this needs a reveal to have offered a
		// product first.
		this.m_state.SpinAgain = spin_again;
		this.m_state.PriceStatus = PlayerResourceManager.has_amount(this.m_product.Price) ? PriceStatus.Affordable : PriceStatus.NotAffordable;
		
		if (ScreenAdvisorGachaSpin.on_gacha_user_choice_event != null)
		{
			ScreenAdvisorGachaSpin.on_gacha_user_choice_event(this.m_state);
		}
	}
	
	private IEnumerator gacha_prep_coroutine()
	{
		NGUITools.SetActive(this.m_overlay, true);
		// Squashing the grid to zero width hides the widgets while they rebuild and snap, and the
		// scale is restored once the show tweens start.
		this.m_scrollable_base.GridTransform.localScale = new Vector3(0, 1, 1);
		yield return null;
		this.m_widget_advisor_reveal.populate(this.m_state.Winner);
		NGUITools.SetActive(this.m_display_collected, false);
		NGUITools.SetActive(this.m_display_spin_again, false);
		NGUITools.SetActive(this.m_widget_advisor_reveal, false);
		NGUITools.SetActiveChildren(this.m_animation_stars.gameObject, false);
		
		// Move grid parent instantly up the desired amount
		yield return this.m_scrollable_base.snap_to_index(this.m_gacha_advisors.Length - 10);
		yield return null;
		
		// Wait for other widgets to finish loading resources
		Int32 load_counter = UIManager.ResourceLoadCounter;
		do
		{
			yield return null;
		}
		while ((--load_counter) > 0);
		
		// Play opening animation
		if (this.m_state.SpinCount <= 1)
		{
			// Prevent opening animation from playing when user selects "Spin Again"
			this.m_animation.Play(this.m_animation_clip_open.name);
			yield return new WaitForSeconds(this.m_animation_clip_open.length);
		}
		
		// Play widget show tweens
		Single delay = 0;
		
		// Show tweens run from the last widget to the first, each starting m_widget_tween_delay
		// later. With 0.05 and 10 widgets, the last starts at 0.45 s and delay ends at 0.5 s,
		// which is then waited out.
		for (Int32 i = this.m_scrollable_base.Widgets.Length - 1; i >= 0; --i)
		{
			(this.m_scrollable_base.Widgets[i] as WidgetScrollableAdvisor).play_show_tweens(delay);
			SoundManager.play_sound(SoundType.UIAdvisorWheelPop, delay);
			delay += this.m_widget_tween_delay;
		}
		
		yield return null;
		this.m_scrollable_base.GridTransform.localScale = Vector3.one;
		NGUITools.SetActive(this.m_overlay, false);
		yield return new WaitForSeconds(delay);
		
		// Start gacha spin coroutine
		yield return this.StartCoroutine(this.gacha_spin_coroutine());
	}
	
	private IEnumerator gacha_spin_coroutine()
	{
		Single t = 0;
		Single y_current = 0;
		Single cell_height = this.m_scrollable_base.CellHeight;
		// Example: 100-unit cells and 40 advisors give 3000 units, then plus or minus a biased
		// random amount of up to m_final_offset_percent of a cell.
		Single total_distance = cell_height * (this.m_gacha_advisors.Length - 10);
		total_distance += (MathHelperTycoon.random_biased_lerp(0, cell_height * this.m_final_offset_percent, this.m_final_offset_exponent) * ((UnityEngine.Random.value < 0.5f) ? 1f : -1f));
		WidgetScrollable closest_widget = null;
		
		// Move offset until reach total distance
		while (y_current < total_distance)
		{
			# region Calculate Dy Accounting Overshoot
			
			// Curve controls overall speed, Widget Height forces error-correction
			Single dy = (total_distance * this.m_animation_curve.Evaluate(t) - y_current);
			dy = Mathf.Clamp(dy, -cell_height * 0.5f, cell_height * 0.5f);
			
			#endregion
			
			// Speed modifier
			t = Mathf.Clamp01(t + this.m_spin_speed * Time.deltaTime);
			y_current += dy;
			
			// Offset required, but didn't move offset value by dy
			if (!this.m_scrollable_base.move_scroll_view_transform(-dy, true, true))
			{
				// Stops if the scroll view refuses the move, instead of looping toward a distance
				// it cannot reach.
				break;
			}
			
			# region Beep Optimization
			
			// Beeps once each time the closest widget changes, not once per frame.
			if (closest_widget != this.m_scrollable_base.ClosestWidget)
			{
				SoundManager.play_sound(SoundType.UIAdvisorWheelBeep);
			}
			
			closest_widget = this.m_scrollable_base.ClosestWidget;
			
			#endregion
			
			// Wait for resources to load
			Int32 load_counter = UIManager.ResourceLoadCounter;
			do
			{
				yield return null;
			}
			while ((--load_counter) > 0);
		}
		
		// Transition into idle
		yield return this.StartCoroutine(this.gacha_idle_coroutine());
	}
	
	private IEnumerator gacha_idle_coroutine()
	{
		// Await for bounce back tween to finish
		yield return null;
		
		// Find widget to select
		for (Int32 i = 0; i < this.m_scrollable_base.Widgets.Length; ++i)
		{
			// Matches by data reference and takes the first widget that holds the winner.
			if (this.m_scrollable_base.Widgets[i].Data == this.m_state.Winner)
			{
				this.m_final_widget_index = i;
				this.m_final_scrollable_widget = (this.m_scrollable_base.Widgets[i] as WidgetScrollableAdvisor);
				break;
			}
		}
		
		this.m_animation.Play(this.m_animation_clip_prep.name);
		yield return new WaitForSeconds(this.m_animation_clip_prep.length);
		
		// The position is saved so that spin_gacha can put the widget back in the grid.
		this.m_widget_position = this.m_final_scrollable_widget.transform.localPosition;
		this.m_final_scrollable_widget.reparent(this.m_reveal_panel.transform, false);
		UIHelper.play(this.m_tweens_idle, true, true);
		this.m_button_reveal.IsAvailable = true;
		
		// Wait for user input, or forced tween interaction
		Single idle_timer = 0;
		
		// The loop ends when the idle tweens stop, which on_reveal_click causes by resetting them.
		while (UIHelper.is_any_playing(this.m_tweens_idle))
		{
			yield return GameHelper.WAIT_FOR_SECOND;
			
			// The timer counts whole seconds, and the hint check uses the value before the
			// increment. So with m_idle_seconds_interaction set to 3 the hint appears after the
			// fourth second, while the reveal check uses the new value and fires after
			// m_idle_seconds_reveal seconds.
			if ((idle_timer++) >= this.m_idle_seconds_interaction && !this.m_display_interaction.activeSelf)
			{
				NGUITools.SetActive(this.m_display_interaction, true);
				// Places the hint at the winner widget's world position.
				this.m_display_interaction.transform.position = this.m_final_scrollable_widget.transform.position;
			}
			if (idle_timer >= this.m_idle_seconds_reveal)
			{
				this.on_reveal_click();
				break;
			}
		}
		
		NGUITools.SetActive(this.m_display_interaction, false);
	}
	
	private IEnumerator gacha_reveal_coroutine()
	{
		this.m_button_reveal.IsAvailable = false;
		this.m_widget_advisor_reveal.reveal();
		this.m_label_status.set_loc("LABEL_ADDED_TO_COLLECTION");
		// The refund is read and cleared together, so it applies to this reveal only.
		PlayerResourceDelta duplicate_refund = AdvisorGacha.DuplicateRefund;
		AdvisorGacha.clear_duplicate_refund();
		String clip_name = this.m_animation_clip_new.name;
		
		// Determine clip name
		if (this.m_state.Winner.CurrentCount > 1)
		{
			if (this.m_state.Winner.LevelProgress == 0 && duplicate_refund == null)
			{
				clip_name = this.m_state.Winner.IsMaxLevel ? this.m_animation_clip_level_up_max.name : this.m_animation_clip_level_up.name;
			}
			else
			{
				clip_name = this.m_animation_clip_duplicate.name;
			}
		}
		
		// Play animation clip
		this.m_animation.Play(clip_name);
		
		// Delay for longer transition tween
		TweenPosition tween_position = this.m_final_scrollable_widget.GetComponent<TweenPosition>();
		// Keeps the largest delay seen, because the tween's delay is set to zero below and would
		// otherwise be lost for later spins.
		this.m_final_tween_delay = Mathf.Max(this.m_final_tween_delay, tween_position.delay);
		yield return new WaitForSeconds(this.m_final_tween_delay);
		
		// Extend from widget to reveal panel
		tween_position.from = this.m_final_scrollable_widget.transform.localPosition;
		tween_position.delay = 0;
		UIHelper.play(tween_position);
		
		// Exchange reward if necessary
		if (duplicate_refund != null)
		{
			this.m_label_status.set_loc("DESCRIPTION_EXCHANGED", StringDefinitions.build_string(duplicate_refund));
			// Waits for the refund flyoffs to finish before offering another spin.
			Single exchange_delay = FlyoffManager.show_player_resource_flyoffs(this, duplicate_refund, 1, this.m_transform_flyoff_origin);
			yield return new WaitForSeconds(exchange_delay);
		}
		
		this.show_spin_again();
		
		// Reveal listeners receive m_state after show_spin_again has started, not after its tweens
		// have ended.
		if (ScreenAdvisorGachaSpin.on_advisor_reveal_event != null)
		{
			ScreenAdvisorGachaSpin.on_advisor_reveal_event(this.m_state);
		}
	}
	
	private void on_purchased_listener(ProductBase product, ProductSource source)
	{
		// Ignores other products, a screen that is not showing and a cleared state, and starts a
		// new spin only when SpinAgain was set by a purchase choice.
		if (!(product is ProductAdvisorGachaSpin) || !this.IsShowing || this.m_state == null)
		{
			return;
		}
		
		if (this.m_state.SpinAgain)
		{
			this.show_collected(new Action(this.spin_gacha));
		}
	}
	
	/// <summary>
	/// This per-gacha record is passed to the static events. It holds the tier, the advisors at
	/// FINAL_INDEX - 1 and + 1, the winner, whether another spin was affordable, the number of
	/// spins since the state was created, and the last spin-again choice.
	/// </summary>
	public class GachaState
	{
		public TierType TierType;
		public AdvisorBase NeigborA;
		public AdvisorBase NeigborB;
		public AdvisorBase Winner;
		/// <summary>
		/// Stays Invalid until send_user_choice_event sets it.
		/// </summary>
		public PriceStatus PriceStatus = PriceStatus.Invalid;
		public Int32 SpinCount;
		public Boolean SpinAgain;
	}
}
