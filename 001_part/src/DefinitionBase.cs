using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The base for definitions: an abstract unique ID and sort weight, plus an editor label that
/// editor_validate copies from DisplayName.
/// </summary>
[Serializable]
public abstract class DefinitionBase : ISortable
{
	public const string DELETE_ME = "DELETE_ME";

	[SerializeField]
	[HideInInspector]
	protected string m_editor_display_name = string.Empty;

	public virtual string DisplayName => "TODO";

	public string EditorDisplayName => m_editor_display_name;

	public abstract string UniqueID
	{
		get;
	}

	public abstract int SortWeight
	{
		get;
		set;
	}

	[Conditional("UNITY_EDITOR")]
	public virtual void editor_validate()
	{
		m_editor_display_name = DisplayName;
	}
}
