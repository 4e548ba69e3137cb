/*
 * Jitters the singleton's transform around the local position it had at Awake, for a given time
 * and strength, and then puts it back. The step interval comes from m_shake_delay on the
 * singleton's Data.
 */
using System.Collections;
using UnityEngine;

public class CameraShaker : MonoBehaviourSingletonTycoon<CameraShaker>
{
    [SerializeField]
    private float m_shake_delay;

    private const float MAX_SHAKE_INTENSITY = 2f;

    private static Transform s_transform = null;
    private static Vector3 s_initial_position = Vector3.zero;

    public static void shake(float intensity, float duration)
    {
        // A delay of zero or less turns shaking off; with such a delay the loop would never count
        // duration down.
        if (Data.m_shake_delay <= 0f)
        {
            return;
        }

        // The running shake is stopped first so that two coroutines never move the transform at
        // once.
        stop_all_coroutines();
        start_coroutine(shake_coroutine(intensity, duration));
    }

    private static IEnumerator shake_coroutine(float intensity, float duration)
    {
        intensity = Mathf.Clamp(intensity, 0f, MAX_SHAKE_INTENSITY);
        float delay = Data.m_shake_delay;

        while (duration > 0f)
        {
            // Each axis gets an offset in [-intensity/2, intensity/2); at the maximum of 2 that is
            // up to one unit either way, and Z stays unchanged.
            Vector3 position = new Vector3(s_initial_position.x + ((Random.value - 0.5f) * intensity),
                                           s_initial_position.y + ((Random.value - 0.5f) * intensity),
                                           s_initial_position.z);
            s_transform.localPosition = position;
            // One delay is subtracted per step, so 0.5 s at 0.05 s gives ten positions.
            duration -= delay;
            yield return new WaitForSeconds(delay);
        }
        s_transform.localPosition = s_initial_position;
    }

    protected override void Awake()
    {
        base.Awake();
        s_transform = transform;
        s_initial_position = s_transform.localPosition;
    }
}
