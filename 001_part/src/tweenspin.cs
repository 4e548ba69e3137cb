/*
 * A UITweener that spins its transform about the local Z axis at one full turn per duration,
 * scaled by factor. m_clockwise negates the angle.
 */
using UnityEngine;

public class TweenSpin : UITweener
{
    [SerializeField]
    private bool m_clockwise = false;
    
    private Transform m_transform;
    
    public override void ResetToBeginning()
    {
        base.ResetToBeginning();
        // ResetToBeginning can run before Awake, so the transform is cached here as well.
        if (m_transform == null)
        {
            m_transform = transform;
        }
        m_transform.localRotation = Quaternion.identity;
    }
    
    protected override void OnUpdate(float factor, bool is_finished)
    {
        if (is_finished == false && m_transform != null)
        {
            // Example: duration 2 and factor 1 give 180 degrees per second. A duration of zero or
            // less is treated as 1 second.
            m_transform.Rotate(0, 0, (m_clockwise ? -1 : 1) * 360 * Time.deltaTime / (duration > 0 ? duration : 1) * factor);
        }
    }
    
    private void Awake()
    {
        m_transform = transform;
    }
}
