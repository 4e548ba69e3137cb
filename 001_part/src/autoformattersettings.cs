/*
 * Holds per-object inspector toggles read through get-only properties. The class only exposes the
 * serialized values and applies none of them itself.
 */
using UnityEngine;

public class AutoFormatterSettings : MonoBehaviour 
{

    //==========================
    // inspector
    //==========================
    [SerializeField]
    private bool m_zero_out_z = false;
    [SerializeField]
    private bool m_scale_to_one = false;
    [SerializeField]
    private bool m_scale_rounding = false;
    /// <summary>
    /// Exposed as IgnoreChildren. The value is returned unchanged, with no logic attached here.
    /// </summary>
    [SerializeField]
    private bool m_ignore_children = false;

    //========================
    // parameterize
    //========================
    public bool ZeroOutZ
    {
        get { return m_zero_out_z; }
    }
    
    public bool ScaleToOne
    {
        get { return m_scale_to_one; }
    }
    
    public bool ScaleRounding
    {
        get { return m_scale_rounding; }
    }
    
    public bool IgnoreChildren
    {
        get { return m_ignore_children; }
    }
}
