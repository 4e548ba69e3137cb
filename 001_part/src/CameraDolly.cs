/*
 * Moves this object's local position toward a zoom-in point or back to its starting depth over
 * time, with the easing shaped by an animation curve. Awake records the starting local z as the
 * zoom-out depth, so Awake must run before either zoom call. Each zoom call first stops any
 * running zoom, so a new zoom starts from wherever the last one left the object.
 */
using UnityEngine;
using System.Collections;

public class CameraDolly : MonoBehaviour
{
	[SerializeField] private float m_zoom_in_distance = 0;
	[SerializeField] private float m_zoom_duration = 0;
	[SerializeField] private AnimationCurve m_zoom_curve = null;
	
	private Transform m_transform;
	private float m_zoom_out_distance = 0;
	
	//property
	public float ZoomDuration		{ get { return m_zoom_duration; } }
	
	//function
	public void zoom_in(float x_offset, float duration_override = 0, AnimationCurve zoom_curve = null)
	{
		StopAllCoroutines();
		// The zoom-in target sits at negative z. For example, an offset of 2 with a distance of 5
		// gives the target (2, 0, -5).
		Vector3 target = new Vector3(x_offset, 0, -m_zoom_in_distance);
		StartCoroutine(zoom_coroutine(target, duration_override, zoom_curve));
	}
    
    public void zoom_out(float duration_override = 0, AnimationCurve zoom_curve = null)
	{
		StopAllCoroutines();
		Vector3 target = new Vector3(0, 0, m_zoom_out_distance);
		StartCoroutine(zoom_coroutine(target, duration_override, zoom_curve));
	}
    
    private IEnumerator zoom_coroutine(Vector3 target, float duration_override, AnimationCurve zoom_curve)
    {
		if (zoom_curve == null)
		{
			zoom_curve = m_zoom_curve;
		}
        
		// A duration override of zero or less falls back to the serialized duration. If that is
		// also zero, the loop never runs and the object jumps straight to the target.
		float duration = (duration_override > 0.0f) ? duration_override : m_zoom_duration;
		Vector3 start_position = m_transform.localPosition;
		float time = 0;
		float t = 0;
		for(; time < duration; time += Time.deltaTime)
		{
			t = time / duration;
			if (zoom_curve != null)
			{
				t = zoom_curve.Evaluate(t);
			}
			m_transform.localPosition = Vector3.Lerp(start_position, target, t);
			yield return null;	
		}
		
		// Sets the exact target after the loop, because the last frame's t is usually a little
		// below 1.
		m_transform.localPosition = target;
	} 
    
	#region MonoBehaviour
	private void Awake()
	{
		m_transform = transform;
		m_zoom_out_distance = m_transform.localPosition.z;
	}
	#endregion
}
