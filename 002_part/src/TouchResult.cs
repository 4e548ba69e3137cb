using UnityEngine;

/// <summary>
/// One touch seen by the InputManager in a frame.
/// </summary>
public class TouchResult
{
    public Vector2 Position { get; private set; }
    public TouchPhase Phase { get; private set; }

    public TouchResult(Vector2 position, TouchPhase phase)
    {
        this.Position = position;
        this.Phase = phase;
    }
}
