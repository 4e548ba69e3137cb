/*
 * Text flyoff that picks one of two prebuilt bezier paths before playing: the shifted path when
 * the destination transform sits at or above the choreography origin plus its offset, the default
 * path otherwise. Paths are built on first play.
 */
using UnityEngine;


/*==========================================================================*\
|* FlyoffTextDown
\*==========================================================================*/
public class FlyoffTextDown : FlyoffTextUp
{
#region Implementation
/*==========================================================================*\
|* Methods
\*==========================================================================*/
#region Methods
    #region Overrides
    public override void play(Choreography.Options options)
    {
        // A null default path means the paths have not been built yet.
        if (m_path_default == null)
        {
            build_paths();
        }

        // If End is not a Transform the cast gives null, and the default path is used.
        Transform transform_end = options.BezierOptions.End as Transform;

        if
        (
            (transform_end != null)
        &&  (transform_end.position.y >= options.ChoreographyOrigin.transform.position.y + options.ChoreographyOriginOffset.y)
        )
        {
            m_bezier.Points = m_path_shifted;
        }
        else
        {
            m_bezier.Points = m_path_default;
        }

        // Points must be set before the play runs; FlyoffTextUp.play would pick its own.
        play_on_set_path(options);
    }
    #endregion
#endregion
#endregion
}
