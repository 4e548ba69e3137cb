/*
 * Reveal popup for a newly obtained advisor, optionally with a resource reward. When shown, it
 * hides its displays and prepares reward flyoffs. It then runs a coroutine that plays an animation
 * clip chosen from the advisor's count and level state, and animation events call the anim_event_*
 * methods to step the reveal widget's values. If there is a reward, the coroutine then shows its
 * label and flyoffs. Input stays disabled throughout. Dismissing plays a "collected" tween before
 * the popup closes.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopupAdvisorReveal : PopupBase
{
	// Fields (With flags)
	[SerializeField]
	private WidgetAdvisorReveal m_widget_advisor_reveal;
	[SerializeField]
	private GameObject m_display_collected;
	[SerializeField]
	private GameObject m_display_player_resource;
	[SerializeField]
	private UILabel m_label_player_resource;
	[SerializeField]
	private Transform m_transform_advisor_portrait;
	[SerializeField]
	private Transform m_transform_advisor_stats;
	[SerializeField]
	private Transform m_transform_flyoff_origin;
	[SerializeField]
	private Animation m_animation_stars;
	[SerializeField]
	private AnimationClip m_animation_clip_duplicate;
	[SerializeField]
	private AnimationClip m_animation_clip_level_up;
	[SerializeField]
	private AnimationClip m_animation_clip_level_up_max;
	[SerializeField]
	private AnimationClip m_animation_clip_instant_max;
	[SerializeField]
	private AnimationClip m_animation_clip_new;
	[SerializeField]
	private AnimationClip[] m_animation_clip_stars;
	[SerializeField]
	private UITweener[] m_tweens_collected;
	[SerializeField]
	private UITweener[] m_tweens_show_advisor;
	[SerializeField]
	private UITweener[] m_tweens_show_button;

	/// <summary>
	/// Reward passed in with the advisor; may be absent, in which case no reward is shown.
	/// </summary>
	private PlayerResourceDelta m_player_resource;

	/// <summary>
	/// Flyoff widget prepared on show and unpaused on dismiss, then released.
	/// </summary>
	private WidgetPlayerResource m_widget_flyoffs;

	private Animation m_animation;

	// Properties
	public AdvisorBase Advisor
	{
		get;
		private set;
	}

	public Transform TransformAdvisorPortrait
	{
		get
		{
			return this.m_transform_advisor_portrait;
		}
	}

	public Transform TransformAdvisorStats
	{
		get
		{
			return this.m_transform_advisor_stats;
		}
	}

	// Methods
	public override void show(params object[] args)
	{
		if (0 < args.Length)
		{
			this.invoke_show(args.get<AdvisorBase>(), args.get<PlayerResourceDelta>(), args);
		}
		else
		{
		}
	}

	public void anim_event_play_stars()
	{
		if (null == this.m_animation_stars)
		{
			return;
		}
		// The rarity's numeric value indexes the star clips; a missing or null clip plays nothing.
		int num = (int)this.Advisor.Rarity;
		if (this.m_animation_clip_stars.is_index_valid(num) && null != this.m_animation_clip_stars[num])
		{
			this.m_animation_stars.Play(this.m_animation_clip_stars[num].name);
		}
	}

	public void anim_event_show_body(int offset)
	{
	}

	public void anim_event_increment_passive_bonus()
	{
		this.m_widget_advisor_reveal.increment_passive_bonus();
	}

	public void anim_event_increment_perk(int index)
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

	public override void on_dismiss_click()
	{
		// The popup first plays the collected tween; dismiss is called only once that tween has
		// finished.
		this.show_collected(new Action(this.dismiss));
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		NGUITools.SetActive(this.m_display_collected, false);
		NGUITools.SetActive(this.m_display_player_resource, false);
		NGUITools.SetActive(this.m_widget_advisor_reveal, false);
		NGUITools.SetActiveChildren(this.m_animation_stars.gameObject, false);
		UIHelper.reset(this.m_tweens_collected);
		// Flyoffs are prepared before the reveal so the coroutine can show them afterwards.
		this.m_widget_flyoffs = FlyoffManager.prep_popup_resource_flyoffs(this.m_player_resource);
		base.StartCoroutine(this.reveal_coroutine());
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		if (null != this.m_widget_flyoffs)
		{
			this.m_widget_flyoffs.unpause();
		}
		this.m_widget_flyoffs = null;
	}

	private void invoke_show(AdvisorBase advisor, PlayerResourceDelta player_resource, params object[] args)
	{
		this.Advisor = advisor;
		// The reveal widget is populated with the advisor before the show starts.
		this.m_widget_advisor_reveal.populate(this.Advisor);
		this.m_player_resource = player_resource;
		base.show(args);
	}

	/// <summary>
	/// Input stays disabled for the length of the collected tween; once it ends, input is
	/// re-enabled and the callback is called.
	/// </summary>
	private void show_collected(Action callback)
	{
		this.disable_input(this);
		NGUITools.SetActive(this.m_widget_advisor_reveal, false);
		NGUITools.SetActive(this.m_display_collected, true);
		SoundManager.play_sound(SoundType.UIAdvisorCollectedSlam, 0f);
		float num = 0f;
		UITweener tween_out = UIHelper.play(this.m_tweens_collected, true, true);
		num = UIHelper.get_duration(tween_out, true);
		GameHelper.wait_to_call(this, delegate
		{
			this.enable_input(this);
		}, num, false);
		GameHelper.wait_to_call(this, callback, num, false);
	}

	/// <summary>
	/// Checked in order: a first copy uses the new clip; partial level progress uses the duplicate
	/// clip; no progress below max level means a level-up. At max level, gold empire advisors and
	/// festival advisors that are not gacha use instant max, and all others use level-up max. E.g.
	/// a second copy that leaves progress at zero below max plays the level-up clip.
	/// </summary>
	private string get_animation_name()
	{
		if (this.Advisor.CurrentCount == 1)
		{
			return this.m_animation_clip_new.name;
		}
		if (this.Advisor.LevelProgress != 0f)
		{
			return this.m_animation_clip_duplicate.name;
		}
		if (!this.Advisor.IsMaxLevel)
		{
			return this.m_animation_clip_level_up.name;
		}
		if (this.Advisor.UnlockType == AdvisorUnlockType.GoldEmpire || (this.Advisor.FestivalType != FestivalType.Invalid && !this.Advisor.IsGacha))
		{
			return this.m_animation_clip_instant_max.name;
		}
		return this.m_animation_clip_level_up_max.name;
	}

	private IEnumerator reveal_coroutine()
	{
		this.disable_input(this);
		UIHelper.play(this.m_tweens_show_advisor, true, true);
		UIHelper.play(this.m_tweens_show_button, true, true);
		// Waits one frame after starting the tweens before revealing the widget and choosing the
		// clip.
		yield return null;
		this.m_widget_advisor_reveal.reveal();
		string clip_name = this.get_animation_name();
		this.m_animation.Play(clip_name);
		AnimationState anim_state = this.m_animation[clip_name];
		if (null != anim_state)
		{
			// Waits for the whole clip plus 0.1 seconds; if the clip has no state, there is no
			// wait.
			yield return new WaitForSeconds(anim_state.length + 0.1f);
		}
		if (this.m_player_resource != null)
		{
			NGUITools.SetActive(this.m_display_player_resource, true);
			UIHelper.set_value(this.m_label_player_resource, StringDefinitions.build_string(this.m_player_resource, 0, 2, true));
			// Returns how long the flyoffs take, and input stays disabled for that time.
			float delay = FlyoffManager.show_player_resource_flyoffs(this, this.m_player_resource, 0.1f, this.m_transform_flyoff_origin);
			yield return new WaitForSeconds(delay);
		}
		this.enable_input(this);
		yield break;
	}

	protected override void Awake()
	{
		base.Awake();
		// The reveal clips are played on the Animation component of this same GameObject.
		this.m_animation = base.GetComponent<Animation>();
	}
}
