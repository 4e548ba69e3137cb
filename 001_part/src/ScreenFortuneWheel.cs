/*
 * Runs a two-ring prize wheel whose result is picked by FortuneWheelManager before the animation
 * starts. Showing the screen fetches the rewards and places them on the radial reward widgets. A
 * spin click claims the chosen reward, then spin_coroutine turns the inner and outer rings in
 * opposite directions, slowing them down, reverses them for an overshoot and snaps the inner ring
 * onto the winning slot. reward_coroutine then plays the won effects and flyoffs. m_coroutine_spin
 * blocks overlapping spins, and input stays disabled until the whole sequence ends. refresh
 * chooses among the spin, video and token buttons from token count and video event state.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ScreenFortuneWheel : ScreenBase
{
    #region Const

    /// <summary>
    /// Each reward slot spans 30 degrees, so slot index 3 sits 90 degrees around the inner ring.
    /// </summary>
    private const float DEGREES_PER_REWARD = 30;

    #endregion
	#region Fields

	[SerializeField] private WidgetPlayerResource m_widget_player_resource;
	[SerializeField] private WidgetPlayerResource m_widget_player_resource_festival;
	[SerializeField] private WidgetPlayerResource m_widget_player_resource_token;
	[SerializeField] private WidgetFeatureInfo m_widget_probability;
	[SerializeField] private WidgetProductIAP m_widget_product_iap;
	[SerializeField] private UIButton m_button_spin;
	[SerializeField] private UIButton m_button_token;
	[SerializeField] private UIButton m_button_video;
    [SerializeField] private GameObject m_display_product;
    [SerializeField] private GameObject m_display_radial_layout;
	[SerializeField] private GameObject m_display_video;
	[SerializeField] private GameObject m_display_video_event;
	[SerializeField] private GameObject m_display_video_event_max;
    [SerializeField] private GameObject m_display_won;
	[SerializeField] private GameObject m_display_won_jackpot;
	[SerializeField] private UILabel m_label_product;
	[SerializeField] private UILabel m_label_video_event;
    [SerializeField] private Transform m_flyoff_origin;
    [SerializeField] private Transform m_transform_inner;
    [SerializeField] private Transform m_transform_outer;
	[SerializeField] private UITweener[] m_tweens_jackpot_intro;
	[SerializeField] private UITweener[] m_tweens_player_resource;
	/// <summary>
	/// Starting inner-ring speed in degrees per second, since it is multiplied by Time.deltaTime
	/// each frame.
	/// </summary>
	[SerializeField, Range(100, 900)]   private float m_default_speed;
    /// <summary>
    /// Smallest per-frame step for the inner ring, and also the remaining distance at which that
    /// ring counts as stopped.
    /// </summary>
    [SerializeField, Range(0.01f, 2.0f)]private float m_min_delta_inner;
    [SerializeField, Range(1, 5)]   private int m_min_overshoot = 1;
    [SerializeField, Range(1, 5)]   private int m_max_overshoot = 1;
    [SerializeField, Range(1, 5)]   private int m_min_rotations = 1;
    [SerializeField, Range(1, 5)]   private int m_max_rotations = 1;
    /// <summary>
    /// The sign sets the inner ring's turning direction, and the outer ring always turns the
    /// opposite way.
    /// </summary>
    [SerializeField, Range(-1, 1)]  private int m_direction = 1;

    private List<RewardPlayerResource> m_rewards;

	/// <summary>
	/// Set by on_spin_click, read by reward_coroutine and cleared at the end of that coroutine or
	/// on dismissal.
	/// </summary>
	private RewardPlayerResource m_reward_won;

    private ParticleSystem[] m_particles_won;
    private ParticleSystem[] m_particles_won_jackpot;

    private UITweener[] m_tweens_won;
    private UITweener[] m_tweens_won_jackpot;
    
    private WidgetReward[] m_widgets_reward;

    /// <summary>
    /// Non-null while a spin is running; on_spin_click ignores clicks while it is set.
    /// </summary>
    private Coroutine m_coroutine_spin = null;

	public static event Action on_spin_start_event;
	public static event Action on_spin_complete_event;
	public static event Action on_spin_click_event;

	#endregion
	#region Properties

	public Transform ButtonSpinTransform { get { return m_button_spin.transform; } }
	public Transform DisplayVideoTransform { get { return m_display_video.transform; } }
	public WidgetPlayerResource WidgetPlayerResource { get { return m_widget_player_resource; } }
	public WidgetPlayerResource WidgetPlayerResourceFestival { get { return m_widget_player_resource_festival; } }
	public WidgetPlayerResource WidgetPlayerResourceToken { get { return m_widget_player_resource_token; } }

	#endregion
	#region Event Handlers

	public void on_probability_click()
	{
		m_widget_probability.set_info(FortuneWheelManager.get_probability_info());
	}

    public void on_spin_click()
    {
		if(m_coroutine_spin != null)
			return;

		// Fetch the next reward and get out of here if it's null (shouldn't be).
		m_reward_won = FortuneWheelManager.fetch_reward_won(PlayerResourceType.Invalid);

		if(m_reward_won == null)
			return;

		// Set up the player resource for unpurchased, partial, and purchased rewards.
		m_widget_player_resource.change_player_resource_type(m_reward_won.PlayerResourceType);
		m_widget_player_resource.pause(-1);
		UIHelper.reset(m_tweens_player_resource);

		// If we can't claim the reward, it's invalid. Bail out.
		if(!m_reward_won.claim())
			return;
		
		// Get on with it.
        m_coroutine_spin = StartCoroutine(spin_coroutine());

		// Event.
		if(on_spin_click_event != null)
			on_spin_click_event();
	}

	public override void on_watch_video_click()
	{
		// While the fortune wheel video event runs, only that event's video availability counts;
		// otherwise the wheel's own incent flag gates the click.
		if(VideoEventManager.is_active(VideoEventType.FortuneWheel))
		{
			if(!VideoEventManager.is_video_available(VideoEventType.FortuneWheel))
				return;
		}
		else if(!FortuneWheelManager.IsIncentAvailable)
		{
			return;
		}
		
		base.on_watch_video_click();
	}

	public override bool on_incent_complete(int points = 0)
	{
		if(points <= 0)
            return false;
		
		// Set the type of incent featured with the video event.
		RewardPlayerResource reward = null;

		// The reward source follows the same event check as on_watch_video_click. A null reward
		// returns false without showing anything.
		if(VideoEventManager.is_active(VideoEventType.FortuneWheel))
			reward = VideoEventManager.incent_video_successful();
		else
			reward = FortuneWheelManager.incent_video_successful();

		if(reward == null)
			return false;

		PopupManager.handle_reward(reward, false, UIShowSource.ScreenFortuneWheelButtonWatch);
        refresh();
        return true;
	}

	#endregion
	#region Screen Functionality

	public override void refresh()
    {
        base.refresh();

		NGUITools.SetActive(m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);
        NGUITools.SetActive(m_display_video_event, VideoEventManager.is_active(VideoEventType.FortuneWheel));
		NGUITools.SetActive(m_display_video_event_max, VideoEventManager.NumVideosRemaining == 0);

		// The video display shows when the event has a video available, or when no event is active
		// and the wheel's own incent is available. The product display shows whenever the video
		// display is hidden.
		NGUITools.SetActive(m_display_video, VideoEventManager.is_video_available(VideoEventType.FortuneWheel)
			|| !VideoEventManager.is_active(VideoEventType.FortuneWheel) && FortuneWheelManager.IsIncentAvailable);
		
		NGUITools.SetActive(m_display_product, !m_display_video.is_active(false));

		// The spin button needs at least one wheel token. The video button shows only when spin is
		// hidden and video is on offer, and the token button only when both are hidden.
		NGUITools.SetActive(m_button_spin, PlayerResourceManager.has_amount(PlayerResourceType.TokenFortuneWheel, 1));
		NGUITools.SetActive(m_button_video, !m_button_spin.is_active(false) && m_display_video.is_active(false));
		NGUITools.SetActive(m_button_token, !m_button_spin.is_active(false)
			&& !m_button_video.is_active(false));

		UIHelper.set_loc(m_label_product, "PHRASE_GET_SOMETHING",
            ProductManager.ProductFortuneWheel.get_amount(PlayerResourceType.TokenFortuneWheel, true, true),
            StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[PlayerResourceType.TokenFortuneWheel]);
		// Arguments are videos remaining and the total, remaining plus watched; for example 2
		// remaining and 3 watched gives 2 of 5.
		UIHelper.set_loc(m_label_video_event, "PHRASE_VIDEOS_REMAINING",
			VideoEventManager.NumVideosRemaining, VideoEventManager.NumVideosRemaining
			+ VideoEventManager.NumVideosWatched);

        start_timer();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

		// Set up the player resource for unpurchased UX.
		UIHelper.reset(m_tweens_player_resource);

		// Generate rewards.
		m_rewards = FortuneWheelManager.fetch_rewards();

		// Grab this stuff once. It gets transformed around.
		if(m_widgets_reward.is_null_empty())
			m_widgets_reward = m_display_radial_layout.get_sorted_components_in_direct_children<WidgetReward>(false);

		// Populate reward widgets.
		for(int i = 0; i < m_widgets_reward.Length; i++)
		{
			// Widgets are matched to rewards by position, so the sorted child order sets each
			// reward's slot. A slot index times 30 degrees is where spin_coroutine lands the inner
			// ring.
			RewardPlayerResource reward = m_rewards.value_or_default(i);
			m_widgets_reward[i].populate(reward);
		}

		// Get product template and populate widget.
		ProductManager.refresh();
		// Products are refreshed before the IAP widget is populated from the fortune wheel
		// product.
		m_widget_product_iap.populate(ProductManager.ProductFortuneWheel);

        reset_won_ux();
        refresh();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

		// Clearing the spin handle and rewards lets the next show fetch fresh rewards and accept a
		// new spin.
		m_coroutine_spin = null;
        m_rewards = null;
		m_reward_won = null;
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
	}

    protected override void fetch_seconds()
    {
        // The screen timer counts down the video event, not the wheel itself.
        m_seconds = VideoEventManager.SecondsRemaining;
    }

    #endregion
    #region Spin

    /// <summary>
    /// Stops and hides both the regular and jackpot won effects and rewinds their tweens, so each
    /// spin starts from a blank state.
    /// </summary>
    private void reset_won_ux()
    {
        m_particles_won.stop(true);
        m_particles_won_jackpot.stop(true);

		UIHelper.reset(m_tweens_jackpot_intro);
        UIHelper.reset(m_tweens_won);
        UIHelper.reset(m_tweens_won_jackpot);

		NGUITools.SetActive(m_display_won, false);
        NGUITools.SetActive(m_display_won_jackpot, false);
        NGUITools.SetActive(m_particles_won, false);
        NGUITools.SetActive(m_particles_won_jackpot, false);
    }

    private IEnumerator reward_coroutine()
    {
        // A jackpot switches to the jackpot particles, tweens and display, and adds an intro tween
        // that is played forward first and backward at the end.
        bool is_jackpot = FortuneWheelManager.is_jackpot(m_reward_won);

        ParticleSystem[] particles = is_jackpot ? m_particles_won_jackpot : m_particles_won;
        UITweener[] tweens         = is_jackpot ? m_tweens_won_jackpot    : m_tweens_won;
        GameObject display         = is_jackpot ? m_display_won_jackpot   : m_display_won;

        UITweener final_tween = null;

		// Turn on jackpot display.
        NGUITools.SetActive(display, true);

		// Jackpot.
        if(is_jackpot)
        {
			final_tween = m_tweens_jackpot_intro.play(true, true);
			// Waits for the length of the tween that play returns.
			yield return new WaitForSeconds(UIHelper.get_duration(final_tween));
        }

		// Turn on reward display.
		NGUITools.SetActive(particles, true);
		particles.play();
		tweens.play(true, true);

		// Bang out the player resource.
		final_tween = m_tweens_player_resource.play(true, true);
		yield return new WaitForSeconds(UIHelper.get_duration(final_tween));

		// Flyoffs.
        float delay = FlyoffManager.show_player_resource_flyoffs(this, m_reward_won.PlayerResourceDelta, 0.0f, m_flyoff_origin);

		// Flyoff any earnings from partial and purchased rewards.
		if(m_reward_won.CurrencyFestival != null)
			delay = Mathf.Max(delay, FlyoffManager.show_player_resource_flyoffs(this, m_reward_won.CurrencyFestival, 0.1f, m_button_spin.transform));

        // Stall the return.
        yield return new WaitForSeconds(delay);

		// Turn off jackpot UX.
        if(is_jackpot)
		{
			// Unanimate.
			final_tween = m_tweens_jackpot_intro.play(false, false);
			yield return new WaitForSeconds(UIHelper.get_duration(final_tween));
		}
		
		// Reset and refresh.
        m_reward_won = null;
		reset_won_ux();
        refresh();
    }

    private IEnumerator spin_coroutine()
    {
        // Input stays disabled through the spin and the reward sequence and is enabled again only
        // at the end of this coroutine.
        disable_input(this);

		// Event.
		if(on_spin_start_event != null)
			on_spin_start_event();

		// Sound.
		SoundManager.play_sound(SoundType.EventFortuneWheelSpin);

		// Clear won UX.
        reset_won_ux();

		// Reset rotations.
        m_transform_inner.rotation = MathHelper.QUATERNION_IDENTITY;
        // Both rings start from identity so all the distances below are measured from zero.
        m_transform_outer.rotation = MathHelper.QUATERNION_IDENTITY;
		
        // Determine these numbers once. AB Testing could change during runtime.
        int index = FortuneWheelManager.IndexOfReward;

		// Generate spin targets.
        bool overshoot_reached = false;
        float direction = m_direction;
        // With int arguments Random.Range excludes the maximum. Equal bounds yield that value, and
        // min 1 with max 3 yields 1 or 2.
        float overshoot = UnityEngine.Random.Range(m_min_overshoot, m_max_overshoot);
        float rotations = UnityEngine.Random.Range(m_min_rotations, m_max_rotations);

        // With rotations 2 and overshoot 1, the outer ring travels 720 + 30 = 750 degrees. With
        // direction 1 and index 3, the inner ring travels 750 + 90 = 840; with direction -1 and 12
        // widgets, 750 + 270 = 1020.
        float degrees_outer = (rotations * 360) + (overshoot * DEGREES_PER_REWARD);
        float degrees_inner = degrees_outer + ((m_direction > 0 ? index : m_widgets_reward.Length - index) * DEGREES_PER_REWARD);

		// Misc variables.
        float remaining_inner = degrees_inner;
        float remaining_outer = degrees_outer;
        
        float speed_inner = m_default_speed;
        // The outer speed is scaled by outer over inner distance so both rings run down at about
        // the same time; with 750 and 840 it is 750/840 of the inner speed.
        float speed_outer = m_default_speed * degrees_outer / degrees_inner;
        
        // The stop threshold is scaled by the same ratio so it keeps pace with the outer speed.
        float min_delta_outer = m_min_delta_inner * degrees_outer / degrees_inner;

        float current_speed_inner = speed_inner;
        float current_speed_outer = speed_outer;
        
        do
        {
			// Inner Wheel.
            if(remaining_inner > m_min_delta_inner)
            {
                // Each step is clamped between the minimum delta and 180 degrees and doubled
                // before the overshoot. At speed 600 and 1/60 s it is 10 degrees, doubled to 20.
                float delta = Mathf.Clamp(current_speed_inner*Time.deltaTime, m_min_delta_inner, 180) * (overshoot_reached ? 1 : 2);
                m_transform_inner.Rotate(0, 0, delta*direction);
                remaining_inner -= delta;

				// Speed falls linearly with the share of the original distance left, down to
				// m_min_delta_inner at zero. After the overshoot starts, 30 of 840 degrees leaves
				// it near that floor.
				current_speed_inner = Mathf.Lerp(m_min_delta_inner, speed_inner, remaining_inner/degrees_inner);
            }

			// Outer Wheel. (Slower rate than inner wheel.)
            if(remaining_outer > min_delta_outer)
            {
                float delta = Mathf.Clamp(current_speed_outer*Time.deltaTime, min_delta_outer, 180) * (overshoot_reached ? 1 : 2);
                m_transform_outer.Rotate(0, 0, delta*-direction);
                remaining_outer -= delta;
                
                current_speed_outer = Mathf.Lerp(min_delta_outer, speed_outer, remaining_outer/degrees_outer);
            }
            
            // Once both rings have run down, each gets overshoot × 30 degrees more, direction
            // flips so both turn back, and steps are no longer doubled.
            if(!overshoot_reached && remaining_inner <= m_min_delta_inner && remaining_outer <= min_delta_outer)
            {
                overshoot_reached = true;
                remaining_inner = overshoot * DEGREES_PER_REWARD;
                remaining_outer = overshoot * DEGREES_PER_REWARD;
                direction *= -1;
            }

            // One step per frame; the loop ends when both rings are within their thresholds.
            yield return null;
        }
        while(remaining_inner > m_min_delta_inner || remaining_outer > min_delta_outer);
        
        // Sanatize our results and award prizes.
        m_transform_outer.rotation = MathHelper.QUATERNION_IDENTITY;
        m_transform_inner.rotation = MathHelper.QUATERNION_IDENTITY;
        // The final pose is set directly so frame-step drift doesn't matter. The inner ring's net
        // travel matches: 840 forward minus 30 back is 810, which is 720 plus index 3 × 30.
        m_transform_inner.Rotate(0, 0, index * DEGREES_PER_REWARD);

        // The spin handle is cleared only after the reward sequence, so clicks during the won
        // display are still ignored.
        yield return StartCoroutine(reward_coroutine());

        m_coroutine_spin = null;

		// Event.
		if(on_spin_complete_event != null)
			on_spin_complete_event();

		enable_input(this);
	}

	#endregion
	#region Misc

	protected override void on_popup_dismiss_listener(PopupBase popup)
	{
        base.on_popup_dismiss_listener(popup);

		// A closed popup may have changed tokens or videos, so the buttons are recomputed if the
		// screen is up.
		if(IsShowing)
			refresh();
	}

	#endregion
	#region Event Listeners

	private void on_video_event_state_changed_listener()
	{
		if(IsShowing)
			refresh();
	}

	#endregion

	#region Overrides

	protected override void Awake()
	{
		base.Awake();

        // true includes inactive children, which is needed because reset_won_ux keeps these
        // displays hidden.
        m_particles_won = m_display_won.GetComponentsInChildren<ParticleSystem>(true);
        m_particles_won_jackpot = m_display_won_jackpot.GetComponentsInChildren<ParticleSystem>(true);

        m_tweens_won = m_display_won.GetComponentsInChildren<UITweener>(true);
        m_tweens_won_jackpot = m_display_won_jackpot.GetComponentsInChildren<UITweener>(true);
	}

	#endregion
}
