/*
 * Plays the base class's particle systems on spawn and keeps them running until stop is called.
 * Stop halts them through UIHelper, then calls on_complete after LifeSpan; resume replays them
 * only after a spawn.
 */
using UnityEngine;

public class VisualEffectLooping : VisualEffectBase
{
    public override bool on_spawned(float duration_override = -1)
    {
        float duration = UIHelper.play(m_particle_systems);

        // LifeSpan priority: a positive override, then a positive configured m_life_span, then the
        // duration returned by play.
        if (duration_override > 0)
            LifeSpan = duration_override;
        else if (m_life_span > 0)
            LifeSpan = m_life_span;
        else
            LifeSpan = duration;

        m_is_playing = true;

        return true;
    }

    public bool resume()
    {
        if (m_is_playing == false)
            return false;
        
        // Cancels this component's pending coroutines before replaying the particles.
        StopAllCoroutines();
        if (UIHelper.is_any_playing(m_particle_systems) == false)
            UIHelper.play(m_particle_systems);
        
        return true;
    }

    public void stop()
    {
        UIHelper.stop(m_particle_systems, false);
        GameHelper.wait_to_call(this, on_complete, LifeSpan, false);
    }
}
