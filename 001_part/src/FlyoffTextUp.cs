/*
 * Before playing, picks either the bezier's authored points or a copy of them shifted by the
 * start-minus-end offset. The shifted path is used when the end transform sits at or below the
 * origin's height plus its offset. Both paths are built once, from the current points, on the
 * first play.
 */
using UnityEngine;

public class FlyoffTextUp : FlyoffBase
{
	protected Vector3[] m_path_default;
	protected Vector3[] m_path_shifted;
	
	public override void play(Choreography.Options options)
	{
		if (m_path_default == null)
		{
			build_paths();
		}
		
		// An end that is not a Transform always takes the default path.
		Transform end = options.BezierOptions.End as Transform;
		if (end != null &&
			end.position.y <= options.ChoreographyOrigin.transform.position.y + options.ChoreographyOriginOffset.y)
		{
			m_bezier.Points = m_path_shifted;
		}
		else
		{
			m_bezier.Points = m_path_default;
		}
		
		base.play(options);
	}
	
	/// <summary>
	/// Plays with the path already set, for subclasses that pick their own.
	/// </summary>
	protected void play_on_set_path(Choreography.Options options)
	{
		base.play(options);
	}
	
	protected void build_paths()
	{
		// For example, a start of (0,2,0) and an end of (0,5,0) give a diff of (0,-3,0), which
		// moves every shifted point down by 3.
		Vector3 diff = m_bezier.Points[0] - m_bezier.Points[m_bezier.Points.Length - 1];
		m_path_default = new Vector3[m_bezier.Points.Length];
		m_path_shifted = new Vector3[m_bezier.Points.Length];
		
		for (int i = 0; i < m_bezier.Points.Length; ++i)
		{
			m_path_default[i] = m_bezier.Points[i];
			m_path_shifted[i] = m_bezier.Points[i] + diff;
		}
	}
}
