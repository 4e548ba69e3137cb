using System;
using UnityEngine;

//============================================================================
// DECORATION DEFINITION
//============================================================================
[Serializable]
public class DecorationDefinition : DefinitionBase
{
  //============================================================================
  // MEMBERS
  //============================================================================
  [SerializeField]
  ResourceID m_resource_id;
  [SerializeField]
  DecorationType m_decoration_type = DecorationType.Invalid;

  //============================================================================
  // PROPERTIES
  //============================================================================
  /// <summary>
  /// Gets the identifier for this object.
  /// </summary>
  public override string UniqueID
  {
    get
    {
      // The identifier is the cached name of the decoration type, so two entries with the same
      // type share one identifier.
      return EnumCache.DECORATION_TYPE[m_decoration_type];
    }
  }

  /// <summary>
  /// Gets or sets the sorting weight.
  /// </summary>
  public override int SortWeight
  {
    get
    {
      // Sorting follows the enum order of the decoration type.
      return (int)m_decoration_type;
    }
    set
    {
    }
  }

  /// <summary>
  /// Gets the display name.
  /// </summary>
  public override string DisplayName
  {
    get
    {
      return UniqueID;
    }
  }

  /// <summary>
  /// Gets the type of the decoration.
  /// </summary>
  public DecorationType DecorationType
  {
    get { return m_decoration_type; }
  }

  /// <summary>
  /// Gets the resource identifier.
  /// </summary>
  public ResourceID ResourceID
  {
    get { return m_resource_id; }
  }

  //============================================================================
  // METHODS
  //============================================================================
  /// <summary>
  /// Editor only method for validations
  /// </summary>
  public void editor_validate(FestivalType festival_type)
  {
    // The festival type argument is not used here; it keeps the signature in line with the other
    // editor_validate calls.
    m_editor_display_name = DisplayName;
  }
}
