/*
 * Plays weighted random clips in sequence on one Animation component. Each pick sets the clip's
 * layer and blend mode, queues it with the branch's cross-fade, and replays it its minimum loop
 * count of extra times before a new branch is drawn. A branch that cannot repeat is left out of
 * the next draw. After every queue the method reschedules itself for the branch delay plus the
 * clip length, through a wait that either ignores or respects game pause. The pause events freeze
 * the state only in the second case.
 */
using System;
using UnityEngine;



public class AnimationRandom : MonoBehaviour
{
    [Serializable]
    public class AnimationBranch : IWeightedObject
    {
        [SerializeField]private AnimationClip m_clip;
        [SerializeField]private float m_cross_fade;
        [SerializeField]private float m_delay_min;
        [SerializeField]private float m_delay_max;
        [SerializeField]private int m_weight;
        [SerializeField]private int m_loops_min;
        [SerializeField]private bool m_can_repeat;
        [SerializeField]private AnimationBlendMode m_blend_mode;


        /// <summary>
        /// Extra plays left for the current pick; set from LoopMin when the branch is chosen and
        /// decremented on each repeat.
        /// </summary>
        public int LoopsRemaining {get; set;}
        public int Weight {get; private set;}
        public AnimationClip AnimationClip {get {return m_clip;}}
        public float CrossFade {get {return m_cross_fade;}}
        /// <summary>
        /// A max at or below the min gives the min as a fixed delay.
        /// </summary>
        public float Delay {get {return m_delay_max <= m_delay_min? m_delay_min : UnityEngine.Random.Range(m_delay_min, m_delay_max);}}
        public int LoopMin {get {return m_loops_min;}}
        public bool CanRepeat {get {return m_can_repeat;}}
        public AnimationBlendMode BlendMode {get {return m_blend_mode;}}


        public void cache_weight()
        {
            Weight = m_weight;
        }
    }


    [SerializeField]private Animation m_animation;
    [SerializeField]private AnimationBranch[] m_branches;
    [SerializeField]private int m_layer;
    [SerializeField]private bool m_play_on_enable = true;
    [SerializeField]private bool m_play_while_world_paused = true;
    private AnimationBranch m_current_branch;
    private AnimationState m_animation_state;
    

    public void play_random_animation()
    {
        if (m_animation == null) return; //no animation!
        if (m_current_branch != null && m_current_branch.LoopsRemaining > 0)
        {
            // A repeat queues the same clip again and reschedules.
            --m_current_branch.LoopsRemaining; //continue looping current branch
            m_animation.CrossFadeQueued(m_current_branch.AnimationClip.name, m_current_branch.CrossFade);
        }
        else
        {
            if (m_current_branch != null && !m_current_branch.CanRepeat)
            {
                // Example: with branches A, B and C, where A just played and cannot repeat, the
                // draw is made among B and C only.
                m_current_branch = WeightedObjectHelper.get_random_weighted_entry(
                    Array.FindAll(m_branches, x => x != m_current_branch));
            }
            else m_current_branch = WeightedObjectHelper.get_random_weighted_entry(m_branches);
            // A null pick or a missing clip or state ends the cycle, because no reschedule is
            // made.
            if (m_current_branch == null || m_current_branch.AnimationClip == null) return;
            m_animation_state = m_animation[m_current_branch.AnimationClip.name];
            if (m_animation_state == null) return;
            m_animation_state.layer = m_layer;
            m_animation_state.blendMode = m_current_branch.BlendMode;
            m_current_branch.LoopsRemaining = m_current_branch.LoopMin;
            m_animation.CrossFadeQueued(m_current_branch.AnimationClip.name, m_current_branch.CrossFade);
        }
        var delay = m_current_branch.Delay + m_current_branch.AnimationClip.length;
        if (m_play_while_world_paused) GameHelper.wait_to_call(this, play_random_animation, delay, false);
        else GameHelperTycoon.wait_while_paused(this, play_random_animation, delay, false);
    }


    public void stop()
    {
        // Ending this component's coroutines drops any pending reschedule run here; clearing the
        // branch makes the next play draw afresh.
        StopAllCoroutines();
        m_current_branch = null;
        m_animation_state = null;
    }


    private void on_game_pause_listener()
    {
        // When the animation plays through pause, the pause events are ignored.
        if (m_play_while_world_paused 
            || !gameObject.activeInHierarchy || m_animation_state == null) return;
        m_animation_state.speed = 0f;
    }


    private void on_game_unpause_listener()
    {
        if (m_play_while_world_paused 
            || !gameObject.activeInHierarchy || m_animation_state == null) return;
        // Restores speed 1, not whatever speed the state had before.
        m_animation_state.speed = 1f;
    }


    private void add_listeners()
    {
        Main.on_game_pause_event += on_game_pause_listener;
        Main.on_game_unpause_event += on_game_unpause_listener;
    }


    private void remove_listeners()
    {
        Main.on_game_pause_event -= on_game_pause_listener;
        Main.on_game_unpause_event -= on_game_unpause_listener;
    }


    private void OnEnable()
    {
        add_listeners();
        if (m_play_on_enable) play_random_animation();
    }


    private void OnDisable()
    {
        remove_listeners();
    }
}
