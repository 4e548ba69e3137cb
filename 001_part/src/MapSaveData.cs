using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// This is the data structure that gets serialized and cached onto the map prefab. Its constructor takes in all the
/// information (decoration, socket positions and rotations, etc.), then caches it onto the map prefab.
/// </summary>
[Serializable]
public class MapSaveData
{
    [SerializeField]
    private List<DecorationSaveData> m_decorations;

    [SerializeField] 
    private List<SocketSaveData> m_sockets;
    
    [SerializeField] 
    private KingdomType m_kingdom_type = KingdomType.Invalid;

    /// <summary>
    /// Leaves both lists null; only editor_cache fills them, so code reading a freshly constructed
    /// instance must expect null.
    /// </summary>
    public MapSaveData(KingdomType kingdom_type)
    {
        m_kingdom_type = kingdom_type;
    }

    public KingdomType KingdomType
    {
        get { return m_kingdom_type; }
    }

    public List<DecorationSaveData> Decorations
    {
        get { return m_decorations; }
    }

    public List<SocketSaveData> Sockets
    {
        get { return m_sockets; }
    }

    /// <summary>
    /// Invoked by the editor tool that caches all the decoration information onto the map prefab.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void editor_cache(WorldObjectBase[] decorations)
    {
        // Calls to this method are compiled out when UNITY_EDITOR is not defined, so builds only
        // read what the editor stored. The list is replaced rather than appended to, which leaves
        // one entry per decoration passed in, in array order. A null array throws here.
        m_decorations = new List<DecorationSaveData>(decorations.Length);

        for (int i = 0, icount = decorations.Length; i < icount; ++i)
            m_decorations.Add(new DecorationSaveData(decorations[i]));
    }

    /// <summary>
    /// Invoked by the editor tool that caches all the socket information onto the map prefab.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void editor_cache(WidgetMapSocket[] sockets)
    {
        // Same rule as for decorations: the whole list is rebuilt from the given array, in its
        // order.
        m_sockets = new List<SocketSaveData>(sockets.Length);

        for (int i = 0, icount = sockets.Length; i < icount; ++i)
            m_sockets.Add(new SocketSaveData(sockets[i]));
    }
    
    /// <summary>
    /// Information about a particular decoration.
    /// </summary>
    [Serializable]
    public class DecorationSaveData
    {
        [SerializeField]
        private ResourceID m_resource_id;
        
        [SerializeField]
        private Vector3 m_position = Vector3.zero;
        
        [SerializeField]
        private Quaternion m_rotation = Quaternion.identity;

        [SerializeField] 
        private Vector3 m_scale = Vector3.one;

        public DecorationSaveData(WorldObjectBase decoration)
        {
            m_resource_id = new ResourceID(decoration.ResourceID);
            m_position = decoration.LocalPosition;
            m_rotation = decoration.Rotation;
            m_scale = decoration.Scale;
        }

        public Vector3 LocalPosition
        {
            get { return m_position; }
        }

        public Quaternion Rotation
        {
            get { return m_rotation; }
        }

        public Vector3 Scale
        {
            get { return m_scale; }
        }

        public ResourceID ResourceID
        {
            get { return m_resource_id; }
        }
    }
    
    /// <summary>
    /// Information about a particular socket.
    /// </summary>
    [Serializable]
    public class SocketSaveData
    {
        [SerializeField] 
        private Vector3 m_position = Vector3.zero;
        
        [SerializeField] 
        private Vector3 m_building_info_anchor_position = Vector3.zero;

        public SocketSaveData(WidgetMapSocket socket)
        {
            // localPosition is relative to the socket's parent transform, so the saved value only
            // matches under the same parent layout.
            m_position = socket.transform.localPosition;
            m_building_info_anchor_position = socket.BuildingInfoAnchorPosition;
        }

        public Vector3 Position
        {
            get { return m_position; }
        }

        public Vector3 BuildingInfoAnchorPosition
        {
            get { return m_building_info_anchor_position; }
        }
    }
}
