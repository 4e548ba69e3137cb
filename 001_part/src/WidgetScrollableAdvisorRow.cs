/*
 * A scrollable row that groups several advisor collection widgets. Its WidgetData holds the row's
 * advisors and an index that doubles as the sort weight, display name and ID. populate hands the
 * advisor at each position to the child widget at the same position.
 */
using UnityEngine;
using System;

public class WidgetScrollableAdvisorRow : WidgetScrollable
{	
	#region Variables
	private WidgetScrollableAdvisorCollection[] m_widgets;
	
	private WidgetData m_data;
	#endregion
	
	#region Properties
	public override ISortable Data		{ get { return m_data; } }
	#endregion
	
	#region Methods
    public override void populate(object data)
    {
		// Data that is not a WidgetData hides the row.
		m_data = data as WidgetData;
		
		// If invalid, exit early
		if (m_data == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		// Populate subwidgets
		if (m_widgets == null)
		{
			// The child widgets are looked up once on the first valid populate; until then refresh
			// does nothing.
			m_widgets = this.get_components_in_direct_children<WidgetScrollableAdvisorCollection>(false);
		}
		
		for (int i = 0; i < m_data.Advisors.Length; ++i)
		{
			m_widgets[i].populate(m_data.Advisors[i]);
		}
    }
	
	public override void refresh()
	{
		if (m_widgets == null)
		{
			return;
		}
		
		for (int i = 0; i < m_widgets.Length; ++i)
		{
			m_widgets[i].refresh();
		}
	}
	#endregion

	#region Global
	public class WidgetData : ISortable
	{
		#region Properties
		public AdvisorBase[] Advisors { get; private set; }
		
		public int Index { get; private set; }
		#endregion

        #region ISortable
        public string DisplayName { get; private set; }

		public string UniqueID { get; private set; }
		
		public int SortWeight		{ get { return this.Index; } }
        #endregion
		
		#region Methods
		public WidgetData(int index, int num_advisors)
		{
			this.Index = index;
			// For example, index 3 gives both "3" as the name and "3" as the ID.
			this.DisplayName = this.UniqueID = this.Index.ToString();
			
			// Slots start null and are filled by the caller. populate passes each slot on, null or
			// not.
			this.Advisors = new AdvisorBase[num_advisors];
		}
		#endregion
	}
	#endregion
}
