/*
 * A building whose franchise type comes from the serialized field, or, if that field is Invalid,
 * is parsed once from the object name with its prefix and leading underscores removed; Enum.Parse
 * throws if the rest is not an enum name. get_file_name builds the matching asset name.
 */
using System.Diagnostics;
using UnityEngine;



public class WorldObjectFranchise : WorldObjectBuilding
{
    [SerializeField]private FranchiseType m_franchise_type = global::FranchiseType.Invalid;


    public FranchiseType FranchiseType
    {
        get
        {
            if (m_franchise_type == global::FranchiseType.Invalid)
                m_franchise_type = (FranchiseType)System.Enum.Parse(typeof(global::FranchiseType), name.Replace("WorldObjectFranchise", string.Empty).TrimStart('_'));
            return m_franchise_type;
        }
    }


    public static string get_file_name(FranchiseType franchise_type)
    {
        return string.Format("WorldObjectFranchise_{0}", EnumCache.FRANCHISE_TYPE[franchise_type]);
    }


    [Conditional("UNITY_EDITOR")]
    public void editor_validate(string filename)
    {
    }
}
