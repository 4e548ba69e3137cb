/*
 * On Awake, enables the listed components while the game is playing and disables them otherwise,
 * such as when Awake runs in the editor.
 */
using System.Reflection;
using UnityEngine;

public class ConditionalEnabler : MonoBehaviour
{
    [SerializeField]
    private Component[] m_disable_in_edit_mode;

    private void Awake()
    {
        if (m_disable_in_edit_mode == null)
        {
            return;
        }

        for (int i = 0, count = m_disable_in_edit_mode.Length; i < count; ++i)
        {
            Component comp = m_disable_in_edit_mode[i];
            // Found by reflection because Component does not declare enabled; listed components
            // without that property are left alone.
            PropertyInfo enable_property = comp.GetType().GetProperty("enabled");
            if (enable_property != null)
            {
                enable_property.SetValue(comp, Application.isPlaying, null);
            }
        }
    }
}
