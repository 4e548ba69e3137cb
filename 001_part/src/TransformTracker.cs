/*
 * Each frame places this object over Target's on-screen position, going through Main.Camera and
 * then the UI camera, and deactivates it once Target is null.
 */
using UnityEngine;

public class TransformTracker : MonoBehaviour
{
    public Transform Transform { get; private set; }

    public Transform Target { get; set; }

    void Update()
    {
        if (Target == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        var screen_position = Main.Camera.WorldToScreenPoint(Target.position);
        // The Vector2 cast sets z to zero.
        Transform.position = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(screen_position);
    }

    void Awake()
    {
        Transform = transform;
    }
}
