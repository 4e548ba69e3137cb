using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-clip switches for this object: an AnimClipGroup playing one of the listed clips shows the
/// object on start or hides it on stop.
/// </summary>
public class AnimClipSettings : MonoBehaviour
{
    [Serializable]
    public class Setting
    {
        [SerializeField] private AnimationClip m_animation_clip;
        [SerializeField] private bool m_activate_on_start;
        [SerializeField] private bool m_deactivate_on_stop;

        public AnimationClip AnimationClip { get { return m_animation_clip; } }
        public bool ActivateOnStart { get { return m_activate_on_start; } }
        public bool DeactivateOnStop { get { return m_deactivate_on_stop; } }
    }

    [SerializeField] private List<Setting> m_settings = new List<Setting>();

    /// <summary>
    /// Null when no setting names the clip.
    /// </summary>
    public Setting get_setting(AnimationClip animation_clip)
    {
        return m_settings.Find(x => x.AnimationClip == animation_clip);
    }
}
