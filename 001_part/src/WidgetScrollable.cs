/*
 * Base for scrollable list entries: subclasses supply sortable data, population and refresh, and
 * Center falls back to the own transform.
 */
using UnityEngine;

public abstract class WidgetScrollable : MonoBehaviour
{
    [SerializeField]
    private Transform m_center;

    public Transform Center { get { return (m_center != null ? m_center : transform); } }

    public abstract ISortable Data { get; }

    public abstract void populate( object data );
    public abstract void refresh();
}
