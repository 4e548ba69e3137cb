/*
 * Plays swap-out and swap-in clips on a list of legacy Animation components and runs an optional
 * callback once the clip length has passed. Main's pause and unpause events freeze and resume
 * every animation state while the component is enabled in play mode. IsPlaying also re-applies the
 * pause speed whenever it is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This is used to control the animation transition for when an object is removed from a slot or added to a slot.
/// This as basically a facade for the animations since some slot based objects do not have animator controllers.
/// </summary>
public class SwapAnimationController : MonoBehaviour 
{
    [SerializeField]
    private AnimationClip m_swap_out_clip;
    [SerializeField]
    private AnimationClip m_swap_in_clip;

    [SerializeField]
    private List<Animation> m_animations;

    private Transform m_transform;

    //============================
    // Parameterize
    //============================
    public bool IsPlaying
    {
        // Reading this sets every state's speed to 0 or 1 from Main.IsPaused, so polling keeps
        // pause in sync. It returns true if any listed Animation is playing.
        get
        {
            bool exists = false;
            for (int index = 0; index < m_animations.Count; index++)
            {
                foreach (AnimationState state in m_animations[index])
                {
                    state.speed = Main.IsPaused ? 0 : 1;
                }
                exists |= m_animations[index].isPlaying;
            }
            return exists;
        }
    }

    /// <summary>
    /// Plays the swap out animation.
    /// </summary>
    public void play_swap_out_animation(Action callback = null)
    {
        play_animation_clip(m_swap_out_clip, callback);
    }

    /// <summary>
    /// Plays the swap in animation.
    /// </summary>
    public void play_swap_in_animation(Action callback = null)
    {
        // Uses the transform cached in Awake, so this must not run before Awake.
        VisualEffectsManager.spawn_visual_effect(VisualEffectType.WorldObjectSwap, m_transform.position);

        play_animation_clip(m_swap_in_clip, callback);
    }

    /// <summary>
    /// Plays the animation clip.
    /// </summary>
    /// <param name="clip">Clip.</param>
    /// <param name="callback">Callback.</param>
    private void play_animation_clip(AnimationClip clip, Action callback)
    {
        // With no animations or no clip, the callback runs at once, synchronously.
        if (m_animations.Count == 0 || clip == null)
        {
            if (callback != null)
            {
                callback();
            }

            return;
        }

        for (int index = 0, animation_count = m_animations.Count; index < animation_count; ++index)
        {
            Animation animation = m_animations[index];
            // Animations on inactive objects are skipped. Setting wrapMode changes the shared clip
            // asset for all its users.
            if (animation.gameObject.activeInHierarchy)
            {
                clip.wrapMode = WrapMode.Once;
                animation.Play(clip.name);
            }
        }

        if (callback != null)
        {
            // The delay is the clip length whether or not any animation started, so callers get
            // the same timing either way.
            GameHelper.wait_to_call(this, callback, clip.length);
        }
    }

    private void on_game_pause_listener()
    {
        // Skipped while this object is inactive; each animation's own active state is also checked
        // below.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        for (int index = 0, animation_count = m_animations.Count; index < animation_count; ++index)
        {
            Animation animation = m_animations[index];
            if (animation.gameObject.activeInHierarchy)
            {
                foreach (AnimationState state in animation)
                {
                    state.speed = 0;
                }
            }
        }
    }

    private void on_game_unpause_listener()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        for (int index = 0, animation_count = m_animations.Count; index < animation_count; ++index)
        {
            Animation animation = m_animations[index];
            if (animation.gameObject.activeInHierarchy)
            {
                foreach (AnimationState state in animation)
                {
                    state.speed = 1;
                }
            }
        }
    }

    private void add_listeners()
    {
        // Removing first keeps repeated enables from subscribing twice. Removing a handler that
        // was never added does nothing for C# events.
        remove_listeners();

        // Only play mode subscribes, but remove_listeners always runs.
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

        // Restores unit scale on each animated transform, so a clip interrupted by disabling does
        // not leave its scale behind.
        for (int index = 0, animations_count = m_animations.Count; index < animations_count; ++index)
        {
            m_animations[index].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Subclasses that override this must call the base so m_transform is cached.
    /// </summary>
    protected virtual void Awake()
    {
        m_transform = transform;
    }
}
