/*
 * Sets up friend widgets under numbered child slots in the editor, and later moves them out of the
 * layout. editor_refresh_widgets renames the children in name order and fills each slot with a
 * clone of the widget in the first slot. editor_finalize moves the cached widgets to this object's
 * parent, deactivates them and destroys this component. Calls to both methods are kept only when
 * UNITY_EDITOR is defined.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookFriendLayout : MonoBehaviour
{
	#region Data
	[SerializeField] private string m_prefix_position;

	private Transform m_transform;
	private List<WidgetFacebookFriend> m_widgets = new List<WidgetFacebookFriend>(30);
	#endregion
	
	#region Property
	private Transform Transform
	{
		get
		{
			if(m_transform == null) m_transform = transform;
			return m_transform;
		}
	}
	
	private List<WidgetFacebookFriend> Widgets
	{
		get
		{
			// Drops destroyed widgets, then rebuilds the list from the children only when it is
			// empty. A partly emptied list is therefore not refilled.
			m_widgets.RemoveAll(x => x == null);
			if (m_widgets.Count == 0)
			{
				m_widgets.AddRange(GameHelper.get_sorted_components_in_children<WidgetFacebookFriend>(Transform));
			}
			return m_widgets;
		}
	}
	#endregion

	#region Interface
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_refresh_widgets()
	{
		List<Transform> children = new List<Transform>();
		
		foreach (Transform t in Transform)
		{
			if (t == Transform) continue;
			children.Add(t);
		}
		
		children.Sort(
		(x , y) =>
		{
			return x.name.CompareTo(y.name);
		});
		
		m_widgets.Clear();
		
		WidgetFacebookFriend facebook_button = null;
		WidgetFacebookFriend cloned_widget = null;
		for(int i = 0; i < children.Count; ++i)
		{
			// Names follow the sorted order with a two-digit index; for example, a prefix of
			// "slot" gives slot00, slot01 and so on.
			children[i].name = m_prefix_position + i.ToString("00");
			
			if (i == 0)
			{
				facebook_button = children[i].GetComponentInChildren<WidgetFacebookFriend>();
				cloned_widget = facebook_button;
			}
			else if (facebook_button != null)
			{
				// Later slots lose their existing children and get a clone of the first slot's
				// widget. If the first slot has no widget, the later slots are left alone.
				GameHelper.destroy_children(children[i]);
				cloned_widget = GameHelper.clone<WidgetFacebookFriend>(facebook_button);
			}
			
			if (cloned_widget != null)
			{
				cloned_widget.name = cloned_widget.GetType().ToString() + i.ToString("00");
				cloned_widget.transform.parent = children[i].transform;
				GameHelper.reset_locals(cloned_widget.transform);
			}	
		}
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_finalize()
	{
		Transform parent = Transform.parent;
		// Clearing the list first makes the Widgets property rescan the children before they are
		// moved.
		m_widgets.Clear();
		for(int i = 0; i < Widgets.Count; ++i)
		{
			Widgets[i].transform.parent = parent;
			NGUITools.SetActive(Widgets[i], false);
		}
		
		GameHelper.destroy_object(this);
	}
	#endregion
}
