/*
 * When enabled, resets the animation and plays it after a random delay between min and max. With
 * random repeat set, it plays once per round and schedules the next round after that delay plus
 * the clip length.
 */
using UnityEngine;


public class AnimationDelayed : MonoBehaviour
{
    [SerializeField]private Animation m_animation;
    [SerializeField]private float m_delay_min;
    [SerializeField]private float m_delay_max;
    [SerializeField]private bool m_random_repeat;


    public Animation Animation {get {return m_animation;}}


    private void play_delayed_animation()
    {
        if (m_animation == null || m_animation.clip == null) return;
        // Setting both delays to zero disables the behaviour.
        if (m_delay_min == 0f && m_delay_max == 0f) return;
        UIHelper.reset(m_animation);
        var wait_duration = Random.Range(m_delay_min, m_delay_max);
        GameHelper.wait_to_call(this, () => m_animation.Play(), wait_duration, false);
        if (m_random_repeat)
        {
            m_animation.wrapMode = WrapMode.Once;
            GameHelper.wait_to_call(this, play_delayed_animation, wait_duration + m_animation.clip.length, false);
        }
    }


    public void OnEnable()
    {
        play_delayed_animation();
    }
}
