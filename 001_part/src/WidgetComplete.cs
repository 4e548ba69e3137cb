/*
 * Plays a completion effect made of tweens, a delayed sound and particles, then raises a static
 * event once the particles' longest play time has passed. An instant play only jumps the tweens to
 * their end, with no sound, particles or event.
 */
using UnityEngine;
using System;

public class WidgetComplete : MonoBehaviour
{
    public static event Action<WidgetComplete>  on_particles_complete_event = null;

    [SerializeField] private float m_sound_complete_delay = 0f;
    [SerializeField] private ParticleSystem[] m_particles_complete;
    [SerializeField] private UITweener[] m_tweens_complete;
    [SerializeField] private SoundType m_sound_complete = SoundType.Invalid;

    public void play(bool instant)
    {
        NGUITools.SetActive(gameObject, true);
        if (instant)
        {
            foreach (UITweener t in m_tweens_complete) { t.Sample(1f, true); }
            return;
        }

        SoundManager.play_sound(m_sound_complete, m_sound_complete_delay);
        UIHelper.play(m_tweens_complete, true, true);
        NGUITools.SetActive(m_particles_complete, true);
        // The value returned by UIHelper.play sets the wait before on_particles_complete. After
        // that wait the particles are hidden and the event fires with this widget as sender.
        float max_time = UIHelper.play(m_particles_complete);
        GameHelper.wait_to_call(this, on_particles_complete, max_time);
    }

    public void reset()
    {
        UIHelper.reset(m_tweens_complete);
    }

    private void on_particles_complete()
    {
        NGUITools.SetActive(m_particles_complete, false);
        if (on_particles_complete_event != null)
        {
            on_particles_complete_event(this);
        }
    }
}
