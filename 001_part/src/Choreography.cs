/*
 * Runs a staged UI animation. After a delay the target is shown and the child choreographies
 * start, then the show tweens play, then the bezier path plays with its path tweens, then the land
 * tweens play, and then the animation completes. Settings for each play are copied into one stored
 * Options instance, and on_finished resets it. Finish and destroy notices go out through static
 * events that every instance shares. A parent completes only when neither it nor any of its
 * children is still playing, and a destroyed child is dropped from its parent's list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Choreography : MonoBehaviour
{	
	#region Data
	protected Transform m_transform;
	protected bool m_playing;

	//Standard
	[SerializeField] protected UITweener[] m_tweens_show;
	[SerializeField] protected UITweener[] m_tweens_path;
	[SerializeField] protected UITweener[] m_tweens_land;
	[SerializeField] protected List<Choreography> m_sub_choreography;		//Level of choreography that will wait to play along with the parent.
	[SerializeField] protected BezierPath m_bezier;
	[SerializeField] protected UILabel m_label;
	[SerializeField] protected WidgetIcon2D m_icon;
	[SerializeField] protected Transform m_widget_attach;
	
	/// <summary>
	/// Fallback delay, used only when the options' ShowDelay is not positive.
	/// </summary>
	[SerializeField] protected float m_show_delay;
	[Range(0.01f, 10.0f)]
	[SerializeField] protected float m_min_scale = 1.0f;
	[Range(0.01f, 10.0f)]
	[SerializeField] protected float m_max_scale = 1.0f;
	[SerializeField] protected bool m_hide_target_after_land;
	[SerializeField] protected bool m_screen_space;
	/// <summary>
	/// Signed bound in degrees. For example, -30 gives a random starting rotation in [-30, 0] and
	/// 30 gives one in [0, 30].
	/// </summary>
	[Range(-179.0f, 179.0f)]
	[SerializeField] protected float m_random_rotation;
	
	[SerializeField] private SoundType m_on_bezier_play_sound 	= SoundType.Invalid;
	[SerializeField] private SoundType m_on_bezier_finish_sound = SoundType.Invalid;
	
	//Events
	protected static event System.Action<Choreography> on_finished_event;
	/// <summary>
	/// Both events are static, so every instance hears every other instance finish or be destroyed.
	/// Each listener filters by its own child list.
	/// </summary>
	protected static event System.Action<Choreography> on_destroy_event;
	
	//Support
	protected Options m_options = new Options();
	#endregion
	
	//Property
	public bool Playing 
	{ 
		// True while this instance, or any child at any depth, is still playing.
		get 
		{ 
			if(m_sub_choreography != null)
			{
				int count = m_sub_choreography.Count;
				for(int i = 0; i < count; ++i)
				{
					if (m_sub_choreography[i].Playing) 
						return true;
				}
			}
			return m_playing; 
		} 
	}

	public BezierPath BezierPath		{ get { return m_bezier; } set { m_bezier = value; } }
		
	//Interface
	public void play() 
	{
		// Replays with the stored options. Copying them onto themselves does nothing, so the
		// current settings carry over.
		play(m_options);
	}
	
	public virtual void play(System.Action on_bezier_finished_listener)
	{
		// Clears the stored settings first, so text, origin or delay from an earlier play do not
		// leak into this one.
		m_options.reset();
		m_options.BezierOptions.OnFinishedEvent += on_bezier_finished_listener;
		play(m_options);
	}
	
	public virtual void play(BezierPath.Options bezier_options)
	{
		m_options.reset();
		m_options.BezierOptions.copy(bezier_options);
		play(m_options);
	}
	
	/// <summary>
	/// Marks the instance as playing and activates it before resetting, so the coroutine can start
	/// on an active object.
	/// </summary>
	public virtual void play(Options options) 
	{		
		m_playing = true;
		gameObject.SetActive(true);

		reset_to_begining(options);

		StartCoroutine(wait_to_show_coroutine());
	}

	public void reset_to_begining()
	{
		m_options.reset();
		reset_to_begining(m_options);
	}

	public void reset_to_begining(Options options)
	{
		// The copy must run before anything reads m_options. Passing m_options itself leaves it
		// unchanged.
		m_options.copy(options);

		// Places only world-space choreographies. The origin plus its offset is projected to the
		// screen through the 2D camera for UI-layer origins, or through the 3D camera otherwise.
		// That point is then mapped back into 2D-camera world space, and the Vector2 cast sets z
		// to zero.
		if (!m_options.ScreenSpace && !m_screen_space && m_options.ChoreographyOrigin != null)
		{
			Vector3 screen_pos = Vector3.zero;
			if (m_options.ChoreographyOrigin.gameObject.layer == LayerDefinitions.UI)
			{
				screen_pos = UIManager.Camera2D.WorldToScreenPoint(m_options.ChoreographyOrigin.position + m_options.ChoreographyOriginOffset);
			}
			else
			{
				screen_pos = UIManager.Camera3D.WorldToScreenPoint(m_options.ChoreographyOrigin.position + m_options.ChoreographyOriginOffset);
			}
			gameObject.transform.position = (Vector2)UIManager.Camera2D.ScreenToWorldPoint(screen_pos);
		}

		if (m_label != null)
		{
			// Empty text hides the label through its alpha and leaves its old value in place.
			if(!string.IsNullOrEmpty(m_options.Text))
			{
				m_label.set_value(m_options.Text);
				m_label.alpha = 1.0f;
			}
			else
			{
				m_label.alpha = 0.0f;
			}
		}

		// Without a sprite name the icon keeps its previous sprite and alpha.
		if (m_icon != null && !string.IsNullOrEmpty(m_options.SpriteName))
		{
			m_icon.change_sprite(m_options.SpriteName, m_options.Atlas);
			m_icon.Sprite.alpha = 1.0f;
		}

		if (m_widget_attach != null)
		{
			UIHelper.attach_widget(m_options.WidgetID, m_widget_attach);
		}

		if (m_tweens_land != null)
		{
			int tween_count = m_tweens_land.Length;
			for(int i = 0; i < tween_count; ++i)
			{
				m_tweens_land[i].ResetToBeginning();
			}
		}
		
		if (m_tweens_path != null)
		{
			int tween_count = m_tweens_path.Length;
			for(int i = 0; i < tween_count; ++i)
			{
				m_tweens_path[i].ResetToBeginning();
			}
		}
		
		if (m_tweens_show != null)
		{
			int tween_count = m_tweens_show.Length;
			for(int i = 0; i < tween_count; ++i)
			{
				m_tweens_show[i].ResetToBeginning();
			}
		}
		
		m_bezier.reset_to_beginning(m_options.BezierOptions);
		
		// Hides the target when either delay is positive, and on_show turns it back on after the
		// wait.
		if (m_options.ShowDelay > 0.0f || m_show_delay > 0.0f)
		{
			m_bezier.Target.gameObject.SetActive(false);
		}
		
		if (m_random_rotation != 0.0f)
		{
			m_bezier.Target.transform.Rotate(0,0, m_random_rotation < 0 ? Random.Range(m_random_rotation, 0.0f) : Random.Range(0.0f, m_random_rotation));
		}	
		
		if (m_min_scale != 1.0f && m_max_scale != 1.0f)
		{
			m_bezier.Target.transform.localScale = Vector3.one * Random.Range(m_min_scale, m_max_scale);
		}
	}

	/// <summary>
	/// Delay plus show, land and path durations. Reads the delay from the given options, or from
	/// the stored ones when none are given.
	/// </summary>
	public float calculate_duration(Options options)
	{
		Options delay_options = options ?? m_options;
		// Path tweens are not counted. For example, a delay of 0.5, show tweens of 0.3, land
		// tweens of 0.2 and a bezier of 1.0 give 2.0.
		float duration = delay_options.ShowDelay > 0.0f ? delay_options.ShowDelay : m_show_delay;
		duration += UIHelper.get_duration(m_tweens_show);
		duration +=  UIHelper.get_duration(m_tweens_land);
		duration +=  m_bezier.Duration;
		
		return duration;
	}
	#region MonoBehaviour
	protected virtual void Awake()
	{
		m_transform = transform;
		// Subscribes this instance to the shared static events once, and OnDestroy removes the
		// subscription.
		set_listeners();
	}
	#endregion
	
	#region Listeners
	protected virtual void set_listeners()
	{
		on_finished_event += on_finished_listener;
		on_destroy_event += on_destroy_listener;
	}
	
	protected virtual void remove_listeners()
	{
		on_finished_event -= on_finished_listener;
		on_destroy_event  -= on_destroy_listener;
	}
    #endregion
        
	#region Events		
	protected virtual void on_show()
	{
		if (!GameHelperTycoon.is_active(m_bezier.Target))
		{
			m_bezier.Target.gameObject.SetActive(true);
		}
	}
	 
	protected virtual bool on_finished()
	{
		// Clears only this instance's flag. If a child is still playing, completion waits until
		// that child's finish event reaches on_finished_listener.
		m_playing = false;
		
		//check to see that this instance is completely finished
		if (Playing) return false;
		
		if (on_finished_event != null)
		{
			on_finished_event(this);
		}

		if (m_options.DestroyOnFinish)
		{
			// The object is destroyed one second later, after the options have been reset below.
			Object.Destroy(gameObject, 1.0f);
		}

		m_options.reset();
		
		return true;
	}
	#endregion
	
	#region Coroutines
	private IEnumerator wait_to_show_coroutine()
	{
		// Uses the same delay rule as calculate_duration: the options' ShowDelay if it is
		// positive, otherwise the serialized delay.
		yield return new WaitForSeconds(m_options.ShowDelay > 0.0f ? m_options.ShowDelay : m_show_delay);
		
		on_show();
		
		if (m_sub_choreography != null)
		{
			int count = m_sub_choreography.Count;
			for(int i = 0; i < count; ++i)
			{
				// Children without a matching SubOptions entry get fresh default options. For
				// example, with three children and one entry, the second and third children play
				// with defaults.
				Options options = m_options.SubOptions != null && i < m_options.SubOptions.Length 
									? m_options.SubOptions[i] : new Options();
				
				m_sub_choreography[i].play(options);
			}
		}
		
		// When show tweens exist, the path starts after the duration of the tween that
		// UIHelper.play returns. Otherwise the path starts at once.
		UITweener final_tween = UIHelper.play(m_tweens_show);
		if (final_tween != null)
		{
			GameHelper.wait_to_call(this, play_path, UIHelper.get_duration(final_tween));
		}
		else
		{
			play_path();
		}
	}

	private void play_path()
	{
		// Hooks the land phase onto the end of the bezier.
		m_options.BezierOptions.OnFinishedEvent += on_bezier_finished;
		SoundManager.play_sound(m_on_bezier_play_sound);
		
		m_bezier.play(m_options.BezierOptions);
		UIHelper.play(m_tweens_path);
		
		if (m_random_rotation != 0.0f)
		{
			// The rotation lasts as long as the bezier, running between the current angles and
			// zero.
			UIHelper.begin_rotation(m_bezier.Target, m_bezier.Duration, m_bezier.Target.transform.localRotation.eulerAngles, Vector3.zero);
		}
	}
	
	private void on_bezier_finished()
	{
		SoundManager.play_sound(m_on_bezier_finish_sound);
		// Land tweens follow the bezier. With none, the choreography finishes at once, and the
		// hide-after-land step in on_land_finished is skipped.
		UITweener final_tween = UIHelper.play(m_tweens_land);
		if (final_tween != null)
		{
			GameHelper.wait_to_call(this, on_land_finished, UIHelper.get_duration(final_tween));
		}
		else
		{
			on_finished();
		}		
	}

	private void on_land_finished()
	{
		// Hides the target if either the serialized flag or the option is set.
		if (m_hide_target_after_land || m_options.HideTargetAfterLand)
		{
			m_bezier.Target.gameObject.SetActive(false);
		}
        
		on_finished();
	}
	
    #endregion
    
    #region Callbacks
    private void on_finished_listener(Choreography choreography)
	{
		// Ignores the event while this instance is still playing or is inactive. Otherwise, a
		// finish from any child lets on_finished check again whether every child is done.
		if (m_playing || !gameObject.activeSelf) return;

		if (m_sub_choreography != null && m_sub_choreography.Contains(choreography))
		{
			on_finished();
		}
	}
	
	private void on_destroy_listener(Choreography choreography)
	{
		if (m_sub_choreography != null && m_sub_choreography.Contains(choreography))
		{
			m_sub_choreography.Remove(choreography);
		}
	}
    #endregion
	
	private void OnDestroy()
	{
		remove_listeners();
		// Raised after unsubscribing, so this instance does not handle its own destroy notice.
		if (on_destroy_event != null)
		{
			on_destroy_event(this);
		}
	}
	
	#region Support
	/// <summary>
	/// Settings for one play. Copying shares references such as the origin, atlas and widget ID,
	/// but builds new nested Options for each SubOptions entry.
	/// </summary>
	public class Options
	{
		public Options[] SubOptions;
		public Transform ChoreographyOrigin;
		public Vector3 ChoreographyOriginOffset = Vector3.zero;
		public BezierPath.Options BezierOptions = new BezierPath.Options();
		
		public UIAtlas Atlas;
		public ResourceID WidgetID;
		
		public string SpriteName;
		public string Text;
		
		public float ShowDelay;
		public bool HideTargetAfterLand;
		public bool ScreenSpace;
		public bool DestroyOnFinish;
			
		public Options(Options other)
		{
			copy(other);
		}
		
		public Options() { }
		
		public void copy(Options other)
		{
			// Copying from itself or from null does nothing, and play(m_options) depends on that.
			if (other == this || other == null) return;
			
			BezierOptions.copy(other.BezierOptions);
			ChoreographyOrigin = other.ChoreographyOrigin;
			ChoreographyOriginOffset = other.ChoreographyOriginOffset;
			Atlas = other.Atlas;
			WidgetID = other.WidgetID;
			SpriteName = other.SpriteName;
			Text = other.Text;
			ShowDelay = other.ShowDelay;
			HideTargetAfterLand = other.HideTargetAfterLand;
			ScreenSpace = other.ScreenSpace;
			DestroyOnFinish = other.DestroyOnFinish;

			if (other.SubOptions != null)
			{
				int count = other.SubOptions.Length;
				SubOptions = new Options[count];
				for(int i = 0; i < count; ++i)
				{
					SubOptions[i] = new Options(other.SubOptions[i]);
				}
			}
		}
		
		public void reset()
		{
			BezierOptions.reset();
			SubOptions = null;
			ChoreographyOrigin = null;
			ChoreographyOriginOffset = Vector3.zero;
			Atlas = null;
			WidgetID = null;
			SpriteName = null;
			Text = null;
			ShowDelay = 0.0f;
			HideTargetAfterLand = false;
			ScreenSpace = false;
			DestroyOnFinish = false;
		}
	}
	#endregion
}
