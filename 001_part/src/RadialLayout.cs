/*
 * Rebuilds, in the editor only, a ring of children from the first child. Every other child is
 * removed, the first is cloned m_count minus one times, and each child is renamed with the prefix
 * and a two-digit index and turned about z by an even share of 360 degrees.
 */
using System.Diagnostics;
using UnityEngine;

public class RadialLayout : MonoBehaviour
{
    [SerializeField]
    [Range(4, 90)]
    private int m_count;

    [SerializeField]
    private string m_prefix;

    [SerializeField]
    private string m_collision_layer;
    
    [SerializeField]
    private bool m_clockwise;

    private Transform m_transform;

    [Conditional("UNITY_EDITOR")]
    public void editor_refresh()
    {
        if (this.m_transform == null)
            this.m_transform = transform;

        // Always removes index 1 so the later children shift down, running childCount minus one
        // times and leaving only child 0.
        for (int i = this.m_transform.childCount, icount = 1; icount < i; ++icount)
            DestroyImmediate(this.m_transform.GetChild(1).gameObject);

        // Create all the clones first
        for (int k = 1; k < m_count; ++k)
            GameHelper.clone(this.m_transform.GetChild(0), true);

        // Now rename and rotate them all
        for (int j = 0; j < m_count; ++j)
        {
            Transform t = this.m_transform.GetChild(j).transform;
            t.name = m_prefix + j.ToString("00");
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;
            t.rotation = Quaternion.identity;

            // The angle divides by the live child count, so four children get 0, 90, 180 and 270
            // degrees, negated when clockwise.
            t.Rotate(0f, 0f, ((float)j * 360f / (float)this.m_transform.childCount) * (m_clockwise ? -1 : 1));

            // if this is not empty we need to separate colliders from others at runtime
            if ( !string.IsNullOrEmpty(m_collision_layer) )
            {
                Collider col = t.GetComponentInChildren<Collider>();
                if(col != null)
                    col.gameObject.layer = LayerMask.NameToLayer(m_collision_layer);
            }
        }
    }
}
