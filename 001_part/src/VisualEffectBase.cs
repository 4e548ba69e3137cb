using System;
using UnityEngine;

/// <summary>
/// A pooled particle effect. Subclasses start it in on_spawned and call on_complete when it ends,
/// which tells VisualEffectsManager to take it back.
/// </summary>
public abstract class VisualEffectBase : MonoBehaviour, IPoolResource
{
    public static event Action<VisualEffectBase> on_visual_effect_complete_event;

    [SerializeField] protected ParticleSystem[] m_particle_systems = new ParticleSystem[0];
    // Seconds the effect lives; 0 or less lets the particle systems decide.
    [SerializeField] protected float m_life_span;

    protected bool m_is_playing;

    public float LifeSpan { get; protected set; }
    public string ResourceFilePath { get; set; }

    // Reparenting keeps the world position.
    public Transform Parent
    {
        get { return transform.parent; }
        set { transform.parent = value; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>
    /// Starts the effect; false means it could not start and is not tracked.
    /// </summary>
    public abstract bool on_spawned(float duration_override = -1f);

    public void return_to_pool(bool send_to_recycling = false)
    {
        gameObject.SetActive(false);
        ResourceManager.return_to_pool(this, send_to_recycling);
    }

    protected void on_complete()
    {
        m_is_playing = false;

        if (on_visual_effect_complete_event != null)
        {
            on_visual_effect_complete_event(this);
        }
    }
}
