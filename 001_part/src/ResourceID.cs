/*
 * A serializable description of a loadable resource: its file path, extension, preload count,
 * async flag and source asset bundle. IsValid needs only a non-empty path, and == compares the
 * bundle type, extension and path. The editor-only validators are compiled in only where
 * UNITY_EDITOR is defined.
 */
using UnityEngine;
using System.Diagnostics;


[System.Serializable]
public class ResourceID
{
    [SerializeField]
    private string              m_file_extension;
    [SerializeField]
    private string              m_file_path;
    [SerializeField]
    private int                 m_preload_count;
    [SerializeField]
    private bool                m_is_loaded_async;
    [SerializeField]
    private AssetBundleType     m_asset_bundle_type = AssetBundleType.Invalid;

    public ResourceID()
    {
    }

    public ResourceID( string file_path, string file_extension )
    {
        m_file_path         = file_path;
        m_file_extension    = file_extension;
    }

    /// <summary>
    /// Copies only the extension and path. The preload count, async flag and bundle type keep their
    /// defaults of 0, false and Invalid, and a null source leaves all of them at their defaults.
    /// </summary>
    public ResourceID( ResourceID source )
    {
        if( source == null )
        {
            return;
        }
        m_file_extension    = source.FileExtension;
        m_file_path         = source.FilePath;
    }

    public AssetBundleType AssetBundleType { get{ return m_asset_bundle_type; } }
    public string FileExtension { get{ return m_file_extension; } }
    public string FilePath { get{ return m_file_path; } }
    public int    PreloadCount{ get{ return m_preload_count; } }
    public bool   IsLoadedAsync
    {
        get{ return m_is_loaded_async; }
        set{ m_is_loaded_async = value; }
    }
    public bool   IsValid
    {
        get{ return !string.IsNullOrEmpty( m_file_path ); }
    }

    /// <summary>
    /// The two null checks handle null operands without calling members on them. Two nulls are
    /// equal, and a null and a non-null are unequal in either order.
    /// </summary>
    public static bool operator == ( ResourceID left_side, ResourceID right_side )
    {
        if( object.ReferenceEquals( left_side, null ) )
        {
            return object.ReferenceEquals( right_side, null ) ? true : false;
        }
        if( object.ReferenceEquals( right_side, null ) )
        {
            return object.ReferenceEquals( left_side, null ) ? true : false;
        }
        // The preload count and async flag are ignored, so two ids that differ only in those
        // compare equal.
        return left_side.AssetBundleType == right_side.AssetBundleType &&
               left_side.FileExtension   == right_side.FileExtension   &&
               left_side.FilePath        == right_side.FilePath;
    }

    public static bool operator != ( ResourceID left_side, ResourceID right_side )
    {
        return !( left_side == right_side );
    }

    /// <summary>
    /// Calls to this method are removed where UNITY_EDITOR is not defined, and their argument
    /// expressions are not evaluated either.
    /// </summary>
    [Conditional( "UNITY_EDITOR" )]
    public void editor_validate( string filename, string[] substrings )
    {
        if( substrings.is_null_or_empty() ||
            string.IsNullOrEmpty( m_file_path ) )
        {
            return;
        }
        for( int i = 0; i < substrings.Length; ++i )
        {
            string substring = substrings[i];
            if( string.IsNullOrEmpty( substring ) ||
                substring == "TODO" )
            {
                continue;
            }
        }
    }

    [Conditional( "UNITY_EDITOR" )]
    public void editor_validate( string filename )
    {
        GameObject asset_prefab = null;
        if( filename == "TODO" )
        {
            return;
        }
        if(!m_file_path.Contains(filename))
        {
            return;
        }
        if( asset_prefab == null )
        {
            return;
        }
        ResourceBase resource_component = asset_prefab.GetComponent<ResourceBase>();
        if( resource_component == null )
        {
            return;
        }
        if( resource_component.ResourceID.AssetBundleType != this.AssetBundleType )
        {
            return;
        }
        if( resource_component.ResourceID.FileExtension != this.FileExtension )
        {
            return;
        }
        if( resource_component.ResourceID != this )
        {
            return;
        }
    }
}
