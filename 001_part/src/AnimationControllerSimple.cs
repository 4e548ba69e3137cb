/*
 * Plays one serialized clip on a given Animation component, changing its speed so that non-looping
 * clips, and looping movement clips, last exactly the requested duration. The clip either
 * cross-fades at once or is queued behind the clips already running. An optional callback fires
 * after the duration through a pause-aware wait. While enabled, the component follows the game's
 * pause and unpause events, freezing the state's speed and then restoring it.
 */
using System;
using UnityEngine;



public class AnimationControllerSimple : MonoBehaviour
{
    [SerializeField]private AnimationClip m_clip_animation;
    [SerializeField]private bool m_is_clip_fixed_position;
    [SerializeField]private bool m_is_clip_movement;
    [SerializeField]private bool m_use_queue;
    [SerializeField]private int m_layer;
    private AnimationState m_animation_state;
    [SerializeField]
    private float m_cross_fade_length = 0.3f;
    private float m_speed = 1f;


    public float Duration {get; protected set;}
    public string AnimationClipName {get {return m_clip_animation != null? m_clip_animation.name : string.Empty;}}
    public virtual float AnimationClipLength {get {return m_clip_animation != null? m_clip_animation.length : 0f;}}


    public virtual void init()
    {
        Duration = m_clip_animation.length;
    }


    public bool play_animation(Animation animation_component, 
        float duration_override = -1f, float start_time = 0f, Action callback = null)
    {
        // The component must already hold a state for the clip; otherwise nothing plays and false
        // is returned.
        if (animation_component[m_clip_animation.name] == null) return false; //no animation!
        Duration = duration_override > 0? duration_override : AnimationClipLength;
        m_speed = 1f;
        // Example: a 2 s non-looping clip with a 4 s duration gets speed 0.5, and the cross-fade
        // time is scaled by the same factor; looping non-movement clips keep speed 1.
        if ((m_is_clip_movement && m_clip_animation.wrapMode == WrapMode.Loop) || m_clip_animation.wrapMode != WrapMode.Loop)
        {
            m_speed = m_clip_animation.length / Duration;
        }
        if (m_use_queue)
        {
            m_animation_state = animation_component.CrossFadeQueued(
                m_clip_animation.name, m_cross_fade_length * m_speed, QueueMode.CompleteOthers);
            // CrossFadeQueued returns a new queued state, so the speed, time and layer are applied
            // to that state rather than to the component's own state for the clip.
            setup_animation_state(start_time);
        }
        else
        {
            m_animation_state = animation_component[m_clip_animation.name];
            setup_animation_state(start_time);
            animation_component.CrossFade(m_clip_animation.name, m_cross_fade_length * m_speed);
        }
        if (callback != null) GameHelperTycoon.wait_while_paused(this, callback, Duration, false);
        // The return value reports whether the clip is a fixed-position clip, not whether playback
        // started.
        return m_is_clip_fixed_position;
    }


    public void stop_animation(Animation animation_component)
    {
        // Ends any coroutine running on this component before stopping the clip.
        StopAllCoroutines();
        animation_component.Stop(m_clip_animation.name);
    }


    private void setup_animation_state(float start_time)
    {
        m_animation_state.speed = m_speed;
        m_animation_state.time = start_time;
        m_animation_state.layer = m_layer;
    }


    private void on_game_pause_listener()
    {
        if (!gameObject.activeInHierarchy || m_animation_state == null) return;
        m_animation_state.speed = 0f;
    }


    private void on_game_unpause_listener()
    {
        if (!gameObject.activeInHierarchy || m_animation_state == null) return;
        m_animation_state.speed = m_speed;
    }


    private void add_listeners()
    {
        // Removing the handlers first stops them from being subscribed twice.
        remove_listeners();
        if (Application.isPlaying)
        {
            Main.on_game_pause_event += on_game_pause_listener;
            Main.on_game_unpause_event += on_game_unpause_listener;
        }
    }


    private void remove_listeners()
    {
        Main.on_game_pause_event -= on_game_pause_listener;
        Main.on_game_unpause_event -= on_game_unpause_listener;
    }


    private void OnEnable()
    {
        add_listeners();
    }


    private void OnDisable()
    {
        remove_listeners();
    }
}
