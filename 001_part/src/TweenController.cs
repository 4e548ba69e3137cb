/*
 * Plays groups of particle systems and UI tweens whenever this object is enabled, each group
 * optionally delayed and limited to a single play. OnEnable stops any pending delayed play for
 * each group and starts a new one through exec, storing the coroutine at the group's index.
 * OnDisable records whether this object was disabled itself rather than through an inactive
 * parent, then stops each group's particles. That flag decides whether groups marked
 * LocalDisabledOnly play on the next enable. Awake hides particles up front, and reset disables
 * the component and rewinds every group.
 */
using UnityEngine;

public class TweenController : MonoBehaviour
{
    [System.Serializable]
    class Settings
    {
        [SerializeField]
        ParticleSystem[] m_particles;

        [SerializeField]
        UITweener[] m_tweens;

        [SerializeField]
        bool m_forward = true;

        [SerializeField]
        bool m_reset = true;

        [SerializeField]
        bool m_particle_clear;

        [SerializeField]
        bool m_particle_set_inactive = true;

        [SerializeField]
        bool m_play_once;

        [SerializeField]
        bool m_local_disabled_only = true;

        [SerializeField]
        float m_delay;

        /// <summary>
        /// Cleared on disable unless m_play_once is set, so a play-once group stays blocked until
        /// reset is called.
        /// </summary>
        bool m_has_played;

        public float Delay
        {
            get { return m_delay; }
        }

        public bool LocalDisabledOnly
        {
            get { return m_local_disabled_only; }
        }

        public bool PlayOnce
        {
            get { return m_play_once; }
        }

        public void init()
        {
            if (m_particle_set_inactive)
            {
                NGUITools.SetActive(m_particles, false);
            }
        }

        public void play()
        {
            if (m_play_once && m_has_played)
            {
                return;
            }

            NGUITools.SetActive(m_particles, true);
            UIHelper.play(m_particles);
            UIHelper.play(m_tweens, m_forward, m_reset);
            m_has_played = true;
        }

        public void on_disable()
        {
            if (!m_play_once)
            {
                m_has_played = false;
            }

            UIHelper.stop(m_particles, m_particle_clear);

            if (m_particle_set_inactive)
            {
                NGUITools.SetActive(m_particles, false);
            }
        }

        public void reset()
        {
            m_has_played = false;
            UIHelper.reset(m_tweens);
        }
    }

    [SerializeField]
    Settings[] m_settings;

    Coroutine[] m_coroutines;
    Transform m_transform;
    bool m_locally_disabled;

    public void reset()
    {
        // Setting enabled to false runs OnDisable, so particles are stopped before the coroutines
        // are cancelled and the tweens reset.
        enabled = false;

        for (var i = m_settings.Length - 1; i >= 0; --i)
        {
            var setting = m_settings.value_or_default(i);

            if (setting == null)
            {
                continue;
            }

            var coroutine = m_coroutines.value_or_default(i);

            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            setting.reset();
        }
    }

    Coroutine exec(Settings settings)
    {
        if (settings == null)
        {
            return null;
        }

        // A LocalDisabledOnly group is skipped unless the last disable was of this object itself;
        // on the very first enable the flag is still false, so such a group does not play then.
        if (settings.LocalDisabledOnly && !m_locally_disabled)
        {
            return null;
        }

        if (settings.Delay == 0f)
        {
            settings.play();
        }

        return GameHelper.wait_to_call(this, () => settings.play(), settings.Delay, false);
    }

    void OnEnable()
    {
        if (m_coroutines == null)
        {
            // Allocated once, sized from m_settings at the first enable.
            m_coroutines = new Coroutine[m_settings.Length];
        }

        for (var i = 0; i < m_settings.Length; ++i)
        {
            var setting = m_settings.value_or_default(i);

            if (setting == null)
            {
                continue;
            }

            var coroutine = m_coroutines.value_or_default(i);

            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            m_coroutines[i] = exec(setting);
        }

        // Cleared only after the loop so exec still sees the state left by the previous OnDisable.
        m_locally_disabled = false;
    }

    void OnDisable()
    {
        // An object with no parent counts as locally disabled; otherwise an active parent means
        // this object was switched off on its own, while an inactive parent means the disable came
        // from above.
        if (m_transform == null || m_transform.parent == null)
        {
            m_locally_disabled = true;
        }
        else
        {
            m_locally_disabled = m_transform.parent.gameObject.activeInHierarchy;
        }

        for (var i = 0; i < m_settings.Length; ++i)
        {
            var setting = m_settings.value_or_default(i);

            if (setting == null)
            {
                continue;
            }

            setting.on_disable();
        }
    }

    void Awake()
    {
        m_transform = transform;

        for (var i = 0; i < m_settings.Length; ++i)
        {
            var setting = m_settings.value_or_default(i);

            if (setting == null)
            {
                continue;
            }

            setting.init();
        }
    }
}
