/*
 * Scales the reported clip length by a random factor of 1 plus or minus the adjustment, chosen in
 * init, which also sets Duration to that length.
 */
using UnityEngine;



public class AnimationControllerRandomSpeed : AnimationControllerSimple
{
    [SerializeField]private float m_max_speed_adjustment_factor;
    private float m_speed_factor;


    public override float AnimationClipLength  {get {return base.AnimationClipLength * m_speed_factor;}}


    public override void init()
    {
        m_speed_factor = 1f + Random.Range(-m_max_speed_adjustment_factor, m_max_speed_adjustment_factor);
        Duration = AnimationClipLength;
    }
}
