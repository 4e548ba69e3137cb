/*
 * Drives one animation clip as a group across every Animation component in this object's children
 * that holds a state with the clip's name. Awake collects those components, along with the child
 * clip settings that have an entry for this clip. blend, blend_partial, blend_backwards and stop
 * then act on all of them together, and switch the settings' game objects on at start or off at
 * stop. A partial blend records a target progress from 0 to 1 and points the speed toward it.
 * Update then polls each state until it reaches that target, and freezes it there at speed zero.
 */
using System.Collections.Generic;
using UnityEngine;



public class AnimClipGroup : MonoBehaviour
{
    [SerializeField]private AnimationClip m_animation_clip;
    [SerializeField]private float m_speed = 1f;
    private string m_name;
    private WrapMode m_wrap_mode;
    private bool m_check_target_value;
    /// <summary>
    /// Child clip settings that have an entry for this clip; filled once in Awake.
    /// </summary>
    private List<AnimClipSettings> m_anim_clip_settings;


    //list of animations containing the animation clip
    public List<Animation> Animations {get; private set;}
    public float TargetProgress  {get; private set;}
    public float CurrentProgress {get; private set;}
    public float AnimationStartProgress {get; private set;}


    public string Name
    {
        get
        {
            // Falls back to the clip's name lazily, so an unset name follows the assigned clip.
            if (string.IsNullOrEmpty(m_name) && m_animation_clip != null) m_name = m_animation_clip.name;
            return m_name;
        }
        set {m_name = value;}
    }


    public float Speed
    {
        get {return m_speed;}
        set
        {
            // An equal value skips the work; a new speed also rewrites each state's time to
            // CurrentProgress times its length.
            if (m_speed == value) return;
            m_speed = value;
            update_animation_states(true, true);
        }
    }


    public AnimationClip AnimationClip
    {
        get {return m_animation_clip;}
        set {m_animation_clip = value;}
    }


    public WrapMode WrapMode
    {
        get {return m_wrap_mode;}
        set
        {
            m_wrap_mode = value;
            for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
            {
                var anim = Animations[i];
                anim[Name].wrapMode = value;
            }
        }
    }


    public bool IsPlaying
    {
        get
        {
            for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
            {
                var anim = Animations[i];
                if (anim.isPlaying) return true;
            }
            return false;
        }
    }


    public float MaxAnimationTime
    {
        get
        {
            var result = 0f;
            for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
            {
                var anim = Animations[i];
                AnimationState state = anim[Name];
                if (state.length > result) result = state.length * Mathf.Abs(state.speed);
            }
            return result;
        }
    }



    public void scan_for_new_animations(AnimationClip clip = null)
    {
        var clip_name = clip == null? Name : clip.name;
        // Passing true includes inactive children, so components on objects that are hidden until
        // a blend starts are still found.
        var animations = GetComponentsInChildren<Animation>(true);
        for (int i = 0, iMax = animations.Length; i < iMax; ++i)
        {
            var anim_child = animations[i];
            var state = anim_child[Name];
            if (state != null && anim_child[Name].name == clip_name) add(anim_child);
        }
    }


    public void add(Animation target)
    {
        if (!Animations.Contains(target)) Animations.Add(target);
    }


    public void blend()
    {
        for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
        {
            var anim = Animations[i];
            apply_settings(anim, true);
            anim.Blend(Name);
        }
        // A full blend plays to the clip's end, so Update's target polling is switched off.
        m_check_target_value = false;
    }


    public void blend_partial(float percentage)
    {
        // Asking for the progress already reached does nothing.
        if (CurrentProgress == percentage) return;
        update_target_values(percentage);
        for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
        {
            var anim = Animations[i];
            apply_settings(anim, true);
            // Weight 1 with fade length 0 jumps straight to full weight, at the time set by
            // update_target_values.
            anim.Blend(Name, 1f, 0f);
        }
        m_check_target_value = true;
    }


    public void blend_backwards()
    {
        stop(true);
        // Negative speed runs the clip from its end toward time zero. If the sign changes, the
        // Speed setter also rewrites each state's time from the CurrentProgress of 1 that
        // stop(true) just set.
        Speed = -Mathf.Abs(Speed);
        for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
        {
            var anim = Animations[i];
            apply_settings(anim, true);
            anim[Name].time = anim[Name].length;
            anim.Blend(Name);
        }
        m_check_target_value = false;
    }


    public void stop(bool reset_time_to_max = false)
    {
        for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
        {
            var anim = Animations[i];
            anim.Stop(Name);
            apply_settings(anim, false);
            if (reset_time_to_max) 
            {
                var state = anim[Name];
                // Parking at full length leaves the clip on its last frame, which matches a
                // CurrentProgress of 1.
                state.time = state.length;
            }
        }
        CurrentProgress = reset_time_to_max? 1f : 0f;
    }


    private void apply_settings(Animation anim, bool activate_game_object)
    {
        for (int i = 0, iMax = m_anim_clip_settings.Count; i < iMax; ++i)
        {
            var setting = m_anim_clip_settings[i].get_setting(AnimationClip);
            if (activate_game_object)
            {
                if (setting.ActivateOnStart) m_anim_clip_settings[i].gameObject.SetActive(true);
            }
            else
            {
                if (setting.DeactivateOnStop) m_anim_clip_settings[i].gameObject.SetActive(false);
            }
        }
    }


    private void Update()
    {
        // Each state freezes on its own; polling ends only once no state is playing with a
        // non-zero speed.
        if (m_check_target_value)
        {
            bool any_animation_playing = false;
            for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
            {
                var anim = Animations[i];
                var anim_state = anim[Name];
                if (anim.isPlaying && anim_state.speed != 0f) any_animation_playing = true;

                if (!anim.isPlaying || anim_state.speed == 0f)
                {
                    CurrentProgress = TargetProgress;
                    continue;
                }

                // Example: a target of 0.5 on a 2 s clip gives a stop time of 1 s. Playing
                // forward, the state freezes once time reaches 1; playing backward, it freezes
                // once time drops to 1.
                var animation_length_to_reach_target = TargetProgress * anim_state.length;

                if (anim_state.length != 0f) CurrentProgress = anim_state.time / anim_state.length;

                if ((Speed > 0f && anim_state.time >= animation_length_to_reach_target) 
                    || (Speed < 0f && anim_state.time <= animation_length_to_reach_target))
                {
                    anim_state.speed = 0f;
                    CurrentProgress = TargetProgress;
                }
            }
            if (!any_animation_playing) m_check_target_value = false;
        }
    }


    private void update_target_values(float percentage)
    {
        // Values outside 0 to 1 are ignored, leaving the targets and speed unchanged.
        if (!MathHelper.within_inclusive(percentage, 0f, 1f)) return;
        AnimationStartProgress = CurrentProgress;
        TargetProgress = percentage;
        // Example: moving from progress 0.8 to a target of 0.3 makes the speed negative, so the
        // clip plays backward.
        Speed = AnimationStartProgress > TargetProgress? -Mathf.Abs(Speed) : Mathf.Abs(Speed);
        update_animation_states();
    }


    private void update_animation_states(bool update_speed = true, bool update_time = true)
    {
        for (int i = 0, iMax = Animations.Count; i < iMax; ++i)
        {
            var anim = Animations[i];
            var anim_state = anim[Name];
            if (update_speed) anim_state.speed = Speed;
            if (update_time) anim_state.time = CurrentProgress * anim_state.length;
        }
    }


    private void Awake()
    {
        TargetProgress = 1f;
        Animations = new List<Animation>(10);
        m_anim_clip_settings = new List<AnimClipSettings>(GetComponentsInChildren<AnimClipSettings>(true));
        // Settings without an entry for this clip are dropped, so apply_settings can read
        // get_setting results without null checks.
        m_anim_clip_settings.RemoveAll(x => x.get_setting(AnimationClip) == null);
        if (m_animation_clip != null)
        {
            Name = m_animation_clip.name;
            scan_for_new_animations(m_animation_clip);
        }
        // Only speeds are set here; times stay where they are until a blend sets them.
        update_animation_states(true, false);
    }
}
