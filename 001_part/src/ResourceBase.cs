/*
 * A pooled resource component that exposes its serialized ResourceID; when it is returned, it
 * deactivates its GameObject and hands itself to ResourceManager.
 */
using UnityEngine;


public class ResourceBase : MonoBehaviour, IPoolResource
{
    [SerializeField]
    protected ResourceID m_resource_id;
    public string ResourceFilePath
    {
        get{ return m_resource_id.FilePath; }
        // Assigned values are discarded; the path comes only from the serialized ResourceID.
        set{}
    }
    public ResourceID ResourceID
    {
        get{ return m_resource_id; }
    }
#region IPoolResource interface
    public virtual void return_to_pool( bool send_to_recycling = false )
    {
        gameObject.SetActive( false );
        ResourceManager.return_to_pool( this, send_to_recycling );
    }
#endregion
}
