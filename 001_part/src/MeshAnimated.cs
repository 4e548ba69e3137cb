using UnityEngine;

/// <summary>
/// Marks a world mesh driven by an Animation component on itself or a child.
/// </summary>
public class MeshAnimated : MonoBehaviour
{
    [SerializeField] private Animation m_animation;

    public Animation Animation
    {
        get
        {
            // An unassigned reference is looked up once in the children.
            if (m_animation == null)
            {
                m_animation = GetComponentInChildren<Animation>(true);
            }
            return m_animation;
        }
    }
}
