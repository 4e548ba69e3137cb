/*
 * Wraps a serialized ResourceID as a definition whose unique id is the resource file path; its
 * sort weight is fixed at 0.
 */
using System;
using UnityEngine;


[System.Serializable]
public class DefinitionResourceID : DefinitionBase
{
    [SerializeField]
    private ResourceID m_resource_id;

    public DefinitionResourceID() {}

    public override string UniqueID { get{ return m_resource_id.FilePath; } }
    public override int    SortWeight { get{ return 0; } set{} }
    public ResourceID      ResourceID { get{ return m_resource_id; } }
    public override void   editor_validate() {}
}
