/*
 * Holds serialized settings for animating one float property on a Material from a start value to
 * an end value over a duration, shaped by a curve, and provides a coroutine that writes the value
 * on each unpaused frame.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class MaterialPropertyFloatInterpolationData
{
    [SerializeField] private string m_property_name;
    [SerializeField] private float m_start_value;
    [SerializeField] private float m_end_value;
    [SerializeField] private float m_duration;
    [SerializeField] private AnimationCurve m_curve;

    public string PropertyName { get { return m_property_name; } }
    public float StartValue { get { return m_start_value; } }
    public float EndValue { get { return m_end_value; } }
    public float Duration { get { return m_duration; } }
    public AnimationCurve Curve { get { return m_curve; } }


    public IEnumerator interpolate_coroutine(Material target)
    {
        if (target == null)
            yield break;

        // A zero or negative duration ends at once without writing anything, which also keeps time
        // / Duration from dividing by zero.
        if (Duration <= 0)
            yield break;

        float time = 0.0f;
        float t = 0.0f;

        // The curve is sampled before time advances, so the end value (t = 1) is applied after
        // the loop. Paused frames do not advance time.
        while (t < 1)
        {
            if (!Main.IsPaused)
            {
                if (target == null)
                    yield break;

                float value = Mathf.Lerp(StartValue, EndValue, Curve.Evaluate(t));
                target.SetFloat(PropertyName, value);

                time += Time.deltaTime;
                // With Duration 2 and a steady deltaTime of 0.5, values are written at t = 0,
                // 0.25, 0.5 and 0.75; t then reaches 1 and the loop ends.
                t = time / Duration;
            }

            yield return null;
        }

        if (target != null)
            target.SetFloat(PropertyName, Mathf.Lerp(StartValue, EndValue, Curve.Evaluate(1f)));
    }
}
