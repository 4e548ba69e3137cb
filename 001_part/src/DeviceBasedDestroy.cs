/*
 * Destroys its own GameObject in Awake according to the whitelist flag; with editor testing on and
 * running in the editor, the rule inverts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Profiling;

public class DeviceBasedDestroy : MonoBehaviour
{
    static bool TEST_IN_EDITOR = false;

    [HideInInspector]
    [SerializeField]
    private List<int> m_cache = null;
    [SerializeField]
    private bool m_test_in_editor = false;
    [SerializeField]
    private bool m_is_whitelist = false;

    private void Awake()
    {
        // Example: with m_is_whitelist false, the object survives on device but is destroyed
        // during an editor test.
        if (TEST_IN_EDITOR || m_test_in_editor)
        {
            if (Application.isEditor)
            {
                if (!m_is_whitelist)
                    Destroy(gameObject);
                return;
            }
        }

        if (m_is_whitelist)
        {
            Destroy(gameObject);
        }
    }
}
