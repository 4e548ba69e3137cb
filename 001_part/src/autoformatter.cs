using UnityEngine;

/// <summary>
/// Put this on object a heirarchy of objects, they will get run through the formatter
/// and the settings will apply to all child objects.
/// </summary>
[ExecuteInEditMode]
public class AutoFormatter : MonoBehaviour 
{
}
