/*
 * A tri-state toggle that carries the AdvisorSortType set in the Unity editor, which can be read
 * or replaced through SortType.
 */
using UnityEngine;

#pragma warning disable 108 // new keyword hiding

public class WidgetAdvisorSortToggle : UIToggleTriState
{
	#region Variables
	
	#region Unity Editor
	[SerializeField]
	private AdvisorSortType m_sort_type;
	#endregion
	#endregion
	
	#region Properties
	public AdvisorSortType SortType
	{
		get		{ return m_sort_type; }
		set		{ m_sort_type = value; }
	}
	#endregion
}
