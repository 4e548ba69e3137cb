using UnityEngine;

#region VisualEffectTimeScaled
/// <summary>
/// Uses an extreme hack to pass times beyond the maximum time limit of 1 sec for legacy
/// particle systems by using a custom update function with the MonoBehaviour to customize
/// :[time] field. When using this to pause the particle actually remain running but their
/// time is manipulated at each update pass.
/// </summary>
#endregion
public class VisualEffectTimeScaled : VisualEffectBase {
  float m_current_time       = 0f;
  float m_time_scale         = 1f;
  
  public override bool on_spawned(float duration_override = -1f) {
    // reset members
    m_current_time = 0f;
    m_time_scale = 1f;
    // determine parameters
    float max_life_span = 0f;
		float max_delay = 0f;
		for (int i = 0, n = m_particle_systems.Length; i < n; ++i) {
      ParticleSystem particle_system = m_particle_systems[i];
      if (particle_system == null) {
        continue;
      }
      if (particle_system.gameObject.activeInHierarchy) {
		    particle_system.time = 0f;
        // Delay plus one particle lifetime covers the last particle of the longest system; only
        // constant values are read, so curve or random ranges count as their constant.
        max_delay = Mathf.Max(max_delay, particle_system.main.startLifetime.constant + particle_system.main.startDelay.constant);
        max_life_span = Mathf.Max(max_life_span, particle_system.main.duration);
      }
    }
    LifeSpan = max_delay + max_life_span;
    // check for user override
    if (duration_override > 0f) {
      // A scale above 1 speeds playback up. A natural length of 2 s with an override of 4 s gives
      // a scale of 0.5, so LifeSpan is reached after 4 real seconds.
      m_time_scale = (max_life_span + max_delay) / duration_override;
		}
    return true;
  }
  
  void Update() {
    // skip when paused
    if (Main.IsPaused) {
      return;
    }
    // skip if too late
    if (m_current_time >= LifeSpan) {
      return;
    }
    // update time
    m_current_time += Time.deltaTime * m_time_scale;
    // customize the time mercilessly
    for (int i = 0, n = m_particle_systems.Length; i < n; ++i) {
      ParticleSystem particle_system = m_particle_systems[i];
      if (particle_system == null) {
        continue;
      }
      // A system whose own time has already passed its full length is no longer driven, so it is
      // not pulled back.
      if (particle_system.time < (particle_system.main.duration + particle_system.main.startDelay.constant +
                                  particle_system.main.startLifetime.constant)) {
        particle_system.time = m_current_time;
      }
    }
    // check for trigger
    if (m_current_time >= LifeSpan) {
      on_complete();
    }
  }
}
