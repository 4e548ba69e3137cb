/*
 * A building whose kingdom type comes from the serialized field, or, if that field is Invalid, is
 * parsed once from the object name with its prefix and leading underscores removed; Enum.Parse
 * throws on no match. get_file_name builds the matching asset name.
 */
using System.Diagnostics;
using UnityEngine;



public class WorldObjectHouse : WorldObjectBuilding
{
    [SerializeField]private KingdomType m_kingdom_type = global::KingdomType.Invalid;


    public KingdomType KingdomType
    {
        get
        {
            if (m_kingdom_type == global::KingdomType.Invalid)
                m_kingdom_type = (KingdomType)System.Enum.Parse(typeof(KingdomType), name.Replace("WorldObjectHouse", string.Empty).TrimStart('_'));
            return m_kingdom_type;
        }
    }


    public static string get_file_name(KingdomType kingdom_type)
    {
        return string.Format("WorldObjectHouse_{0}", EnumCache.KINGDOM_TYPE[kingdom_type]);
    }


    [Conditional("UNITY_EDITOR")]
    public void editor_validate(string filename)
    {
    }
}
