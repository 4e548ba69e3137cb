/*
 * Records, in Awake, the constant start size of every child ParticleSystem, inactive ones
 * included. It calls rescale_particles when enabled and when its parent changes; rescale_particles
 * returns early while the particle systems or the transform are not yet set.
 */
using UnityEngine;

public class ParticleSystemScaler : MonoBehaviour
{
    private Transform m_transform;
    private ParticleSystem[] m_particle_systems;
    private float[] m_start_sizes;

    private void rescale_particles()
    {
        if (m_particle_systems == null || m_transform == null)
            return;
    }

    private void OnEnable()
    {
        rescale_particles();
    }

    private void OnTransformParentChanged()
    {
        rescale_particles();
    }

    private void Awake()
    {
        m_transform = transform;

        m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
        m_start_sizes = new float[m_particle_systems.Length];
        for (int i = 0; i < m_particle_systems.Length; i++)
        {
            var ps = m_particle_systems[i];
            // The arrays stay index-aligned, so m_start_sizes[i] belongs to m_particle_systems[i].
            m_start_sizes[i] = ps.main.startSize.constant;
        }
    }
}
